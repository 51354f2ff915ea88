/*
 * Reverberates one sample (Tick, left banks only) or an interleaved stereo buffer (Process)
 * through comb and allpass banks built once for the current sample rate. The RoomSize and Damp
 * setters push feedback and damping into every comb, so changing either takes effect on the next
 * sample. Mute clears the delay lines and keeps the settings.
 */
using System;

namespace zenroVik.Modules
{
    /// <summary>
    /// Freeverb-style reverb: per channel, eight parallel damped combs (CombFilter) into four
    /// series allpasses, the right channel's delays spread a little longer than the left's.
    /// RoomSize is the decay time in seconds (the combs fall by 60 dB in that time), which is the
    /// tail the patches add to their duration. Damp runs from 0 to 10.
    /// </summary>
    public class Reverb
    {
        /// <summary>
        /// Delay lengths in samples at 44100 Hz; the constructor rescales them to
        /// Settings.SampleRate.
        /// </summary>
        private static readonly int[] combTuning = { 1116, 1188, 1277, 1356, 1422, 1491, 1557, 1617 };
        private static readonly int[] allpassTuning = { 556, 441, 341, 225 };
        private const int stereoSpread = 23;
        private const float fixedGain = 0.015f;
        private const float scaleWet = 3.0f;
        private const float scaleDry = 2.0f;
        private const float scaleDamp = 0.4f;

        private CombFilter[] m_combL = new CombFilter[combTuning.Length];
        private CombFilter[] m_combR = new CombFilter[combTuning.Length];
        private Allpass[] m_allpassL = new Allpass[allpassTuning.Length];
        private Allpass[] m_allpassR = new Allpass[allpassTuning.Length];

        private float m_dry = 0.5f;
        private float m_wet = 0.5f;
        private float m_roomSize = 1.0f;
        private float m_damp = 0.0f;
        private float m_width = 1.0f;

        public Reverb()
        {
            // At 48000 Hz, scale is about 1.0884, so the 1116 comb gets 1214 samples on the left
            // and (1116 + 23) * 1.0884 = 1239 on the right.
            float scale = Settings.SampleRate / 44100.0f;
            for (int i = 0; i < combTuning.Length; i++)
            {
                m_combL[i] = NewComb((int)(combTuning[i] * scale));
                m_combR[i] = NewComb((int)((combTuning[i] + stereoSpread) * scale));
            }
            for (int i = 0; i < allpassTuning.Length; i++)
            {
                m_allpassL[i] = new Allpass((int)(allpassTuning[i] * scale));
                m_allpassR[i] = new Allpass((int)((allpassTuning[i] + stereoSpread) * scale));
            }
            // Runs the setters on the initial fields so the new combs get their feedback and
            // damping.
            RoomSize = m_roomSize;
            Damp = m_damp;
        }

        private static CombFilter NewComb(int size)
        {
            CombFilter comb = new CombFilter();
            comb.SetBuffer(new float[size], size);
            return comb;
        }

        public float Dry { get { return m_dry; } set { m_dry = value; } }
        public float Wet { get { return m_wet; } set { m_wet = value; } }
        public float Width { get { return m_width; } set { m_width = value; } }

        public float RoomSize
        {
            get { return m_roomSize; }
            set
            {
                m_roomSize = value;
                SetFeedback(m_combL, combTuning, 0);
                SetFeedback(m_combR, combTuning, stereoSpread);
            }
        }

        public float Damp
        {
            get { return m_damp; }
            set
            {
                m_damp = value;
                // Damp 5 gives 0.5 * 0.4 = 0.2; values outside 0..10 clamp to 0 or 0.4.
                float damping = Math.Min(Math.Max(value / 10.0f, 0.0f), 1.0f) * scaleDamp;
                for (int i = 0; i < combTuning.Length; i++)
                {
                    m_combL[i].Damping = damping;
                    m_combR[i].Damping = damping;
                }
            }
        }

        private void SetFeedback(CombFilter[] combs, int[] tuning, int spread)
        {
            for (int i = 0; i < combs.Length; i++)
            {
                // Uses the 44100 Hz tuning: tuning / 44100 matches the rescaled buffer over the
                // real rate, apart from truncation.
                float delay = (tuning[i] + spread) / 44100.0f;
                // A signal passes the comb roomSize / delay times in roomSize seconds, so the gain
                // is 10^-3, which is -60 dB. For 1116 samples and RoomSize 1: 10^(-3 * 0.0253) is
                // about 0.84. RoomSize 0 or less gives no feedback.
                combs[i].Feedback = m_roomSize > 0 ? (float)Math.Pow(10.0, -3.0 * delay / m_roomSize) : 0.0f;
            }
        }

        /// <summary>
        /// Combs in parallel, summed, then the allpasses in series.
        /// </summary>
        private static float Reverberate(CombFilter[] combs, Allpass[] allpasses, float input)
        {
            float output = 0.0f;
            foreach (CombFilter comb in combs)
                output += comb.Tick(input);
            foreach (Allpass allpass in allpasses)
                output = allpass.Tick(output);
            return output;
        }

        /// <summary>
        /// Mono: one sample in, the dry and reverberated sample out.
        /// </summary>
        public float Tick(float input)
        {
            // The input is scaled by fixedGain before the combs and the wet result scaled back by
            // scaleWet.
            return input * m_dry * scaleDry + Reverberate(m_combL, m_allpassL, input * fixedGain) * m_wet * scaleWet;
        }

        /// <summary>
        /// Stereo, interleaved left/right, in place.
        /// </summary>
        public void Process(ref float[] data)
        {
            // Width 1 gives wet1 = 3 * wet and wet2 = 0, keeping the channels apart; width 0 gives
            // both 1.5 * wet, so each side gets the same mix.
            float wet1 = m_wet * scaleWet * (m_width / 2.0f + 0.5f);
            float wet2 = m_wet * scaleWet * ((1.0f - m_width) / 2.0f);
            float dry = m_dry * scaleDry;
            // With an odd length the last sample is left unchanged.
            for (int i = 0; i + 1 < data.Length; i += 2)
            {
                // Both channels feed one mono input; the stereo image comes from the longer right
                // delays.
                float input = (data[i] + data[i + 1]) * fixedGain;
                float outL = Reverberate(m_combL, m_allpassL, input);
                float outR = Reverberate(m_combR, m_allpassR, input);
                // data[i] is still the dry input here, since it is only overwritten by this
                // assignment.
                data[i] = outL * wet1 + outR * wet2 + data[i] * dry;
                data[i + 1] = outR * wet1 + outL * wet2 + data[i + 1] * dry;
            }
        }

        public void Mute()
        {
            for (int i = 0; i < combTuning.Length; i++)
            {
                m_combL[i].Mute();
                m_combR[i].Mute();
            }
            for (int i = 0; i < allpassTuning.Length; i++)
            {
                m_allpassL[i].Mute();
                m_allpassR[i].Mute();
            }
        }

        /// <summary>
        /// Schroeder allpass with a feedback of 0.5.
        /// </summary>
        private class Allpass
        {
            private float[] m_buffer;
            private int m_index = 0;

            public Allpass(int size)
            {
                m_buffer = new float[size];
            }

            public float Tick(float input)
            {
                // The delayed sample feeds back at half gain and the output subtracts the input.
                float buffered = ModulesUtils.Undenormalise(m_buffer[m_index]);
                m_buffer[m_index] = input + buffered * 0.5f;
                if (++m_index >= m_buffer.Length) m_index = 0;
                return buffered - input;
            }

            public void Mute()
            {
                Array.Clear(m_buffer, 0, m_buffer.Length);
            }
        }
    }
}
