/*
 * Records a shake that lasts a given number of frames after an offset, with a pixel range. Unlike
 * the other parameters, every input is stored as given and nothing is derived.
 */
namespace Norvevik.Data.AnimationParameters
{
    public class ShakingParameter : AnimationParameter
    {
        private int m_randomRange;
        public int RandomRange { get { return m_randomRange; } }

        /// <summary>
        /// 指定したフレーム数と範囲でアニメーションさせるパラメータを作る
        /// </summary>
        /// <param name="numOfFrames"></param>
        /// <param name="offsetFrams"></param>
        /// <param name="randomRange">揺れの範囲(ピクセル）</param>
        public ShakingParameter(int numOfFrames, int offsetFrams, int randomRange)
        {
            m_numberOfFrames = numOfFrames;
            m_offsetFrames = offsetFrams;
            m_randomRange = randomRange;
        }
    }
}
