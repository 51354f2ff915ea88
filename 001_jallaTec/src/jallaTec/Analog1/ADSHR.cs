namespace jallaTec.Analog1
{
    /// <summary>
    /// ADSR whose sustain lasts the hold time, after which it releases by itself.
    /// </summary>
    public class ADSHR : ADSR
    {
        private int m_holdSamples = 0;

        public void SetHoldRate(float seconds)
        {
            m_holdSamples = Samples(seconds);
        }

        public override float Process()
        {
            float output = base.Process();
            if (m_state == State.ADSR_ENV_SUSTAIN && m_index >= m_holdSamples)
            {
                Gate(false);
            }
            return output;
        }
    }
}
