/*
 * Turns a total move into a constant velocity per frame.
 */
using System.Drawing;

namespace Norvevik.Data.AnimationParameters
{
    public class MovingParameter : AnimationParameter
    {
        private PointF m_velocity;

        public PointF Velocity
        {
            get { return m_velocity; }
        }

        public MovingParameter(int numOfFrames, int offsetFrames, float amountX, float amountY)
        {
            m_numberOfFrames = numOfFrames;
            m_offsetFrames = offsetFrames;
            // Moving 100 by -50 over 20 frames gives (5, -2.5) per frame. The division is in
            // float, so 0 frames gives infinite or NaN values.
            m_velocity = new PointF(amountX / numOfFrames, amountY / numOfFrames);
        }
    }
}
