/*
 * Bundles the ranges from which ImpactsVoice.GenerateModes draws a material's modes: how many
 * there are, and each one's frequency, amplitude and damping.
 */
using zenroVik;
using zenroVik.Modules;

namespace jallaTec.Impacts
{
    public class ModalSettings
    {
        public bool m_bNoiseOn = false;

        /// <summary>
        /// The mode count is drawn from m_minModes up to m_maxModes − 1. If m_maxModes is below
        /// m_minModes, the difference is negative and Random.Next throws.
        /// </summary>
        public ushort m_minModes = 2;
        public ushort m_maxModes = 30;

        public ushort m_minFreq = 10;
        public ushort m_maxFreq = 10000;

        public float m_minAmp = 0.001f;
        public float m_maxAmp = 1.0f;

        public ushort m_minDamp = 1;
        public ushort m_maxDamp = 100;

        public float m_noiseAmplitude = 1.0f;
        public ushort m_noiseAttenuation = 4;
        public float m_noiseDuration = 0.2f;
        public ushort m_noiseCenterFrequency = 500;
        public float m_noiseResonance = 1.0f;

        public ModalSettings()
        {
        }

        /// <summary>
        /// The argument order differs from the field order: noiseDuration comes before noiseAmp.
        /// </summary>
        public ModalSettings(ushort minModes, ushort maxModes,
            ushort minFreq, ushort maxFreq,
            float minAmp, float maxAmp,
            ushort minDamp, ushort maxDamp, bool bNoiseOn, float noiseDuration, float noiseAmp, ushort noiseAttenuation, ushort noiseCenterFreq, float noiseResonance)
        {
            m_minModes = minModes;
            m_maxModes = maxModes;

            m_minFreq = minFreq;
            m_maxFreq = maxFreq;

            m_minAmp = minAmp;
            m_maxAmp = maxAmp;

            m_minDamp = minDamp;
            m_maxDamp = maxDamp;


            m_bNoiseOn = bNoiseOn;

            m_noiseAmplitude = noiseAmp;
            m_noiseAttenuation = noiseAttenuation;
            m_noiseDuration = noiseDuration;
            m_noiseCenterFrequency = noiseCenterFreq;
            m_noiseResonance = noiseResonance;
        }
    }
}
