/*
 * Describes a fade in percent, stored as a start alpha plus a fixed change per frame worked out
 * from the start and end values.
 */
namespace Norvevik.Data.AnimationParameters
{
    public class FadingParameter:AnimationParameter
    {
        private float m_startAlpha;
        public float StartAlphaPercent { get { return m_startAlpha; } }

        /// <summary>
        /// フレームごとのアルファの増加量
        /// </summary>
        private float m_alphaIncrement;
        public float AlphaIncrementPercent { get { return m_alphaIncrement; } }

        /// <summary>
        /// パーセント単位で、フェードさせるパラメータを作る
        /// </summary>
        /// <param name="numOfFrames"></param>
        /// <param name="offsetFrames"></param>
        /// <param name="startAlphaPer">例）：30％なら30.0fと入力する</param>
        /// <param name="distinationAlphaPer">例）：30％なら30.0fと入力する</param>
        public FadingParameter(int numOfFrames, int offsetFrames, float startAlphaPer, float distinationAlphaPer)
        {
            m_numberOfFrames = numOfFrames;
            m_offsetFrames = offsetFrames;
            m_startAlpha = startAlphaPer;
            // From 30.0 to 90.0 over 20 frames the step is (90 - 30) / 20 = 3.0 per frame. The
            // division is in float, so 0 frames gives an infinite or NaN step instead of an
            // exception.
            m_alphaIncrement = (distinationAlphaPer - startAlphaPer) / numOfFrames;
        }
    }
}
