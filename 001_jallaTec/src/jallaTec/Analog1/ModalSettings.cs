/*
 * Holds the ranges for mode count, frequency, amplitude and damping, plus the noise settings, as
 * public fields. The parameterless constructor keeps the field defaults, while the other
 * constructor replaces every field with its arguments.
 */
namespace jallaTec.Analog1
{
	public class ModalSettings
	{
		public ushort m_minModes = 2;
		public ushort m_maxModes = 30;
		public ushort m_minFreq = 10;
		public ushort m_maxFreq = 10000;
		public float m_minAmp = .001F;
		public float m_maxAmp = 1;
		public ushort m_minDamp = 1;
		public ushort m_maxDamp = 100;
		
		/// <summary>
		/// Defaults to false, so noise stays off unless it is set.
		/// </summary>
		public bool m_bNoiseOn;
		public float m_noiseAmplitude = 1;
		public ushort m_noiseAttenuation = 4;
		public float m_noiseDuration = .2F;
		public ushort m_noiseCenterFrequency = 500;
		public float m_noiseResonance = 1;
		
		
		public ModalSettings(){}
		
		/// <summary>
		/// The argument order differs from the field order: noiseDuration comes before noiseAmp, so
		/// positional calls must pass the duration first.
		/// </summary>
		public ModalSettings(	ushort minModes, ushort maxModes, ushort minFreq, ushort maxFreq, float minAmp, float maxAmp,
								ushort minDamp, ushort maxDamp, 

								bool bNoiseOn, float noiseDuration, float noiseAmp, ushort noiseAttenuation, ushort noiseCenterFreq, float noiseResonance
								)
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
