using System;

namespace zenroVik.Modules
{
    public class Electricity
    {
        /// <summary>
        /// Static, so all instances draw from one generator.
        /// </summary>
        private static Random m_random = new Random();

        private WaveTableOsc m_phasor1 = WaveUtils.sawOsc();
        private WaveTableOsc m_phasor2 = WaveUtils.sawOsc();

        private Lowpass m_mainLP1;
        private Lowpass m_mainLP2;

        /// <summary>
        /// Default constructor, filters at 1 Hz and oscillators not yet tuned
        /// </summary>
        public Electricity()
        {
            // The oscillators keep a zero increment here, so each saw holds one value until Update
            // sets a pitch.
            m_mainLP1 = new Lowpass(1.0f);
            m_mainLP2 = new Lowpass(1.0f);
        }


        /// <summary>
        /// Constructor which will create the buzz arround frequency "pitch" at the speed "speed"
        /// Pitch should be slightly lower than the frequency since we will be +/- 0.2 around pitch
        /// </summary>
        /// <param name="speed"></param>
        /// <param name="pitch"></param>
        public Electricity(float speed, float pitch)
        {
            m_phasor1.SetFrequency(pitch / Settings.SampleRate);
            // The second saw runs 0.4 Hz higher, so the pair beats at 0.4 Hz, one cycle every 2.5
            // s.
            m_phasor2.SetFrequency( (pitch + 0.4f ) / Settings.SampleRate);

            m_mainLP1 = new Lowpass(speed);
            m_mainLP2 = new Lowpass(speed);
        }

        /// <summary>
        /// Updates the buzz arround frequency "pitch" at the speed "speed"
        /// Pitch should be slightly lower than the frequency since we will be +/- 0.2 around pitch
        /// </summary>
        /// <param name="speed"></param>
        /// <param name="pitch"></param>
        public void Update(float speed, float pitch)
        {
            m_phasor1.SetFrequency(pitch / Settings.SampleRate);
            m_phasor2.SetFrequency((pitch + 0.4f) / Settings.SampleRate);

            m_mainLP1.SetFrequency(speed);
            m_mainLP2.SetFrequency(speed);
        }

        public float Tick()
        {
            // Draw first sawtooth
            float sawDown1 = m_phasor1.GetOutput();

            // Second sawtooth
            float sawDown2 = m_phasor2.GetOutput();

            // Generate white noise in the desired range; range = [-1,1]
            float sample = (float)m_random.NextDouble() * 2.0f - 1.0f;

            // Filters at speed
            sample = m_mainLP2.Tick(m_mainLP1.Tick(sample));
            
            // Not too loud + Tampering value
            sample *= sample;
            // Squaring makes the noise envelope non-negative, so the sign of buzz follows the saw
            // average.
            sample *= 500.0f;

            // Multiplies saw signal with white noise
            float buzz = 0.5f * (sawDown1 + sawDown2);
            buzz *= sample;

            // Clip signal
            if (buzz < -0.9f)
                buzz = -0.9f;

            // The clip is asymmetric: the output stays within [-0.9, 0.1].
            if (buzz > 0.1)
                buzz = 0.1f;

            // Phases advance after reading, so the first call reads the initial phase.
            m_phasor1.UpdatePhase();
            m_phasor2.UpdatePhase();

            return buzz;
        }
    }
}
