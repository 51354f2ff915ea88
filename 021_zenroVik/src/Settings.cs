namespace zenroVik
{
    /// <summary>
    /// Holds the global sample rate, 44100 until changed, read and set statically.
    /// </summary>
    public static class Settings
    {
        private static float m_sampleRate = 44100f;

        public static float SampleRate
        {
            get { return m_sampleRate; }
            set { m_sampleRate = value; }
        }
    }
}
