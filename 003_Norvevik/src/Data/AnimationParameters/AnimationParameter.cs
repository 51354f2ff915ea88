/*
 * Common base for the parameter types. Each subclass constructor fills the protected frame count
 * and start offset, and AnimationData adds the two to find the animation's total length.
 */
namespace Norvevik.Data.AnimationParameters
{
    public abstract class AnimationParameter
    {
        /// <summary>
        /// アニメーションのフレーム数
        /// </summary>
        protected int m_numberOfFrames;
        public int NumberOfFrames { get { return m_numberOfFrames; } }

        /// <summary>
        /// アニメーションをコメントに対して表示する開始フレーム数
        /// </summary>
        protected int m_offsetFrames;
        public int OffsetFrmaes { get { return m_offsetFrames; } }

        protected AnimationParameter()
        {
        }
    }
}
