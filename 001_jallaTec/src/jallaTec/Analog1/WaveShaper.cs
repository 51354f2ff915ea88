using System;

namespace jallaTec.Analog1
{
    public enum WaveShapeType
    {
        None,
        SoftClip,
        HardClip,
        Fold,
    }

    /// <summary>
    /// Memoryless distortion of one sample by a fixed curve.
    /// </summary>
    public class WaveShaper
    {
        private WaveShapeType m_type;

        public WaveShaper(WaveShapeType type)
        {
            m_type = type;
        }

        public float Process(float input)
        {
            switch (m_type)
            {
                case WaveShapeType.SoftClip:
                    return (float)Math.Tanh(2 * input);
                case WaveShapeType.HardClip:
                    return Math.Max(-0.5f, Math.Min(0.5f, input)) * 2;
                case WaveShapeType.Fold:
                    // Inputs beyond 0.5 fold back, e.g. 1 gives 0; the output stays within -1..1.
                    return (float)Math.Sin(Math.PI * input);
                default:
                    return input;
            }
        }
    }
}
