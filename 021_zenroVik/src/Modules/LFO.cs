/*
 * Produces one low-frequency control value per Tick from a chosen shape, rate, amplitude, polarity
 * and fade-in, and raises LFOEvent as periods begin. Tick advances a tick counter that wraps every
 * Settings.SampleRate / Pitch ticks. Retrigger resets the counters, restarting the waveform and
 * the fade-in. Each shape first yields a unipolar value (0 to 1 at Amplitude 1), which the
 * polarity switch then remaps.
 */
using System;

using zenroVik;

namespace zenroVik.Modules
{
	public class LFO
	{
		public enum Shape
		{
			Pulse,
			Random,
			SampleAndHold,
			SawDown,
			SawUp,
			Sine,
			Triangle}

		;

		public enum Polarity
		{
			Both,
			Negative,
			Positive,
			/// <summary>
			/// BiPolar and Bipolar are aliases of Both, so they compare equal to it and take the
			/// same case in Tick.
			/// </summary>
			BiPolar = Both, Bipolar = Both}

		;

		public string Name = "";

		public Shape Waveform {
			get{ return m_shape; }
			set{ m_shape = value; }
		}

		public Polarity Pol {
			get{ return m_polarity; }
			set { m_polarity = value;}
		}

		public float Pitch {
			get{ return m_pitch; }
			set{ m_pitch = value; }
		}

		public float Amplitude {
			get{ return m_amp; }
			set { m_amp = value;}
		}

		public float Phase {
			get{ return m_phase; }
			set{ m_phase = value; }
		}

		public float FadeIn {
			get{ return m_fadeIn; }
			set{ m_fadeIn = value; }
		}


		private float m_index = 0;
		private float m_fadeIndex = 0;
		private float m_sineIndex = 0;
		private float m_period = 0;
		private float m_phaseAsRatio = 0;
		private float m_phaseAsAngle = 0;
		private float m_lastSHValue = 0;
		private float m_phase = 0;
		private float m_amp = 1;
		private float m_pitch = 1;
		private float m_fadeIn = 0;
		private Shape m_shape = Shape.Sine;
		private Polarity m_polarity = Polarity.Both;
		private Random m_random = new Random ();
		private uint m_numPeriods = 0;

		public void Retrigger ()
		{
			m_index = 0;
			m_fadeIndex = 0;
			m_sineIndex = 0;
			// Gives SampleAndHold a random starting level rather than the previously held one.
			m_lastSHValue = (float)m_random.NextDouble ();
			m_numPeriods = 0;
		}

		public event Patch.PatchEventHandler LFOEvent;

		/// <summary>
		/// Adds with +=, so calling again keeps earlier handlers subscribed while Name is
		/// overwritten.
		/// </summary>
		public void SetEventHandler (String name, Patch.PatchEventHandler handler)
		{
			LFOEvent += handler;
			Name = name;
		}

		private void RaiseEvent (string eventName, object extraInfo)
		{
			if (LFOEvent != null) {
				LFOEvent (this, new Patch.PatchEventArgs (Name, eventName, extraInfo));
			}
		}




		public float Tick ()
		{
			float output = 0;
		
			m_phaseAsAngle = (float)(2 * Math.PI * m_phase / 360.0);
			m_phaseAsRatio = (float)m_phase / 360;
			// Recomputed every tick so Pitch changes apply at once; 44100 Hz and Pitch 2 give
			// 22050 ticks.
			m_period = Settings.SampleRate / m_pitch;

			// m_index is 0 only on the first tick after construction or Retrigger, announcing
			// period 1; later periods are announced where each shape wraps.
			if (m_index == 0) {
				RaiseEvent ("new period", ++m_numPeriods);
			}

			switch (m_shape) {
			case Shape.Sine:
				// Sine uses m_sineIndex, which wraps each period and also tracks periods for the
				// event.
				output = m_amp * (float)Math.Sin (2 * Math.PI * m_sineIndex * m_pitch / Settings.SampleRate + m_phaseAsAngle);
				// Maps -1..1 to 0..1 (at Amplitude 1), matching the unipolar range of the other
				// shapes.
				output = (float)0.5 * (output + 1);
				if (m_sineIndex > m_period) {
					m_sineIndex -= m_period;
					RaiseEvent ("new period", ++m_numPeriods);
				}
				m_sineIndex++;
				break; 
			case Shape.SawUp:
				if (m_index > m_period) {
					m_index -= m_period;
					RaiseEvent ("new period", ++m_numPeriods);
				}
				output = m_amp * m_index / m_period;
				break;
			case Shape.SawDown:
				if (m_index > m_period) {
					m_index -= m_period;
					RaiseEvent ("new period", ++m_numPeriods);
				}
				output = m_amp * (1 - m_index / m_period);
				break;
			case Shape.Pulse:
				if (m_index > m_period) {
					m_index -= m_period;
					RaiseEvent ("new period", ++m_numPeriods);
				}
				if (m_index > m_period / 2) {
					output = m_amp;
				} else {
					output = 0;
				}
				break; 
			case Shape.Random:
				// A fresh value every tick; m_index is never wrapped here, so no later period
				// events fire.
				output = (float)(m_amp * m_random.NextDouble ());
				break;
			case Shape.Triangle:
				if (m_index > m_period) {
					m_index -= m_period;
					RaiseEvent ("new period", ++m_numPeriods);
				}
				// Rises to Amplitude at mid-period, then falls; period 100 and index 75 give 1 -
				// 25/50 = 0.5 times Amplitude.
				if (m_index < m_period / 2) {
					output = m_amp * m_index / (m_period / 2);
				} else {
					output = m_amp * (1 - (m_index - m_period / 2) / (m_period / 2));
				}
				break;
			case Shape.SampleAndHold:
				if (m_index > m_period) {
					m_index -= m_period;
					output = m_lastSHValue = (float)m_random.NextDouble ();
					RaiseEvent ("new period", ++m_numPeriods);
				} else {
					output = m_lastSHValue;
				}
				break;
			}

			switch (m_polarity) {
			case Polarity.Both:
				// Maps 0..1 to -1..1; Negative gives -1..0 and Positive leaves it.
				output = 2 * output - 1;
				break;
			case Polarity.Negative:
				output = output - 1;
				break;
			case Polarity.Positive:
			default:
				break;
			}

			// Fade-in ramps linearly over m_fadeIn seconds, measured by m_fadeIndex, which counts
			// every tick since construction or Retrigger, so the fade runs once.
			if (m_fadeIn > 0 && m_fadeIndex < m_fadeIn * Settings.SampleRate) {
				// FadeIn 0.5 s at 44100 Hz spans 22050 ticks, so tick 11025 is halved.
				output *= m_fadeIndex / (m_fadeIn * Settings.SampleRate);
			}

			m_index++;
			m_fadeIndex++;

			return output;
		}
	}
}
