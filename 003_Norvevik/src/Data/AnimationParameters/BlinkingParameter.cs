/*
 * Describes blinking as a number of cycles after a start offset. Each cycle shows the image for a
 * set number of frames and then hides it for another.
 */
namespace Norvevik.Data.AnimationParameters
{
    public class BlinkingParameter : AnimationParameter
    {
        /// <summary>
        /// アニメーションを繰り返す回数
        /// </summary>
        private int m_numberOfBlinking;
        public int NumberOfBlinking { get { return m_numberOfBlinking; } }

        /// <summary>
        /// アニメーションする間隔
        /// </summary>
        private int m_numberOfDisplayFrames;
        public int NumberOfDisplayFrames { get { return m_numberOfDisplayFrames; } }

        private int m_numberOfHideFrames;
        public int NumberOfHideFrames { get { return m_numberOfHideFrames; } }

        /// <summary>
        /// 指定したフレーム数を繰り返してアニメーションするパラメータを作る
        /// </summary>
        /// <param name="offsetFrame">コメントと同時に表示しないフレーム数</param>
        /// <param name="numOfBlinking">繰り返す回数</param>
        /// <param name="numOfDisplayFrames">表示するフレーム数</param>
        /// <param name="numOfHideFrames">非表示にするフレーム数</param>
        public BlinkingParameter(int offsetFrame, int numOfBlinking, int numOfDisplayFrames, int numOfHideFrames)
        {
            // The length is one cycle times the count: 3 blinks of 4 shown and 2 hidden frames
            // give (4 + 2) * 3 = 18 frames. A zero count, or zero shown and hidden frames, gives a
            // length of 0.
            m_numberOfFrames = (numOfDisplayFrames + numOfHideFrames) * numOfBlinking;
            m_offsetFrames = offsetFrame;
            m_numberOfBlinking = numOfBlinking;
            m_numberOfDisplayFrames = numOfDisplayFrames;
            m_numberOfHideFrames = numOfHideFrames;
        }
    }
}
