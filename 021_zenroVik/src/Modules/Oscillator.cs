using System;

namespace zenroVik.Modules
{
	public class Oscillator
	{
		/**
		 * Private members.
		 */
		private float m_index;
		private float m_inc;
		private float[] m_table;
		private int m_tableLength;

		private System.Random m_random = new System.Random ();

		// Some getters and setters. Excuse my C++ habit of having these be functions instead of public vars whose setters and getters I have to define.
	
		public float[] Shape {
			get{ return m_table; }
			set {
				m_table = value;
				m_tableLength = m_table.Length;
				m_index %= m_tableLength;
				// Phase increment in table samples per output sample; e.g. 440 Hz, 2048 samples at
				// 44100 Hz gives about 20.43.
				m_inc = m_frequency * m_tableLength / Settings.SampleRate;
			}
		}

		/**
		 * Level (amplitude).
		 */
		public float Level {
			get{ return m_level; }
			set{ m_level = value; }
		}
	
		private float m_level = 1f;

		/**
		 * Frequency/pitch.
		 */
		public float Frequency {
			get{ return m_frequency; }

			set {
				m_frequency = value;
				m_inc = m_frequency * m_tableLength / Settings.SampleRate;
			}
		}

		private float m_frequency = 440f;

		/**
		 * Constructor.
		 */
		public Oscillator (float[] table)
		{
			m_index = 0f;
			m_table = table;
			// Throws on a null table, although Tick and the Shape setter would accept null later.
			// m_inc stays 0 until Frequency or Shape is set, so the oscillator holds its first
			// sample.
			m_tableLength = m_table.Length;
		}

		/**
		 * Ticking function.
		 */
		public float Tick ()
		{
			// Return 0 if no wavetable.
			if (m_table == null) {
				return 0f;
			}
		
			// Truncates the index with no interpolation between samples.
			float currentSample = m_table [(int)m_index];
		
			// Keep ticking.
			m_index += m_inc;
			// Loop if necessary.
			while (m_index >= m_tableLength) {
				m_index -= m_tableLength;
			}
			// Wraps negative indices so negative frequencies also play backwards.
			while (m_index < 0f) {
				m_index += m_tableLength;
			}
		
			// Done.
			return currentSample;
		}
	}

}
