using Norvevik.CustomControl.EventArgument;

namespace Norvevik.CustomControl
{
    /// <summary>
    /// スライダーの値またはランダムレンジが更新されたことを通知します。
    /// </summary>
    public delegate void SliderUpdateEventHandler(SliderUpdateEventArgs e);

    /// <summary>
    /// スライダーのマウスアップなど、引数のない通知です。
    /// </summary>
    public delegate void SliderEventHandler();
}
