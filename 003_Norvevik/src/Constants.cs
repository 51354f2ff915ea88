/*
 * Holds constants shared across the program; MaskColor lists mask image colors, with None first so
 * that an unset value is None.
 */
namespace Norvevik
{
    /// <summary>
    /// 定数を表します。
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// クリック用マスク画像の色。赤はカテゴリ、緑はサウンド、青はシステムメニューを表します。
        /// </summary>
        public enum MaskColor
        {
            None,
            Red,
            Green,
            Blue,
            Yellow,
            Magenta,
            Cyan
        }
    }
}
