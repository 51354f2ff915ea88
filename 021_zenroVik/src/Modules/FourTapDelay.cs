/*
 * Stereo multi-tap delay that works on interleaved left/right sample buffers. Initialize sizes two
 * ring buffers from the total delay time and places four read taps behind the write position. For
 * each frame, Process mixes the dry input with the four taps into the output. It then writes the
 * input plus feedback from the oldest stored sample back into the ring. Both channels share the
 * same settings but keep separate buffers and pointers. Initialize must run before Process or
 * Flush, because the arrays are created there.
 */
namespace zenroVik.Modules
{
    public class FourTapDelay
    {
        /// <summary>
        /// All times are in milliseconds; Initialize converts them to sample counts using
        /// Settings.SampleRate.
        /// </summary>
        private float totalDelayTime;
        private float feedbackGain;

        private float tap1DelayTime;
        private float tap1Level;

        private float tap2DelayTime;
        private float tap2Level;

        private float tap3DelayTime;
        private float tap3Level;

        private float tap4DelayTime;
        private float tap4Level;

        /// <summary>
        /// Per-frame scratch value holding the sample about to be overwritten; it feeds the
        /// feedback path.
        /// </summary>
        private float delayLineOutput;
        private float dryLevel;

        private int m_bufferLength;
        private float[] m_delayLineL;
        private float[] m_delayLineR;

        private int delayLineStartL;
        private int delayLineEndL;
        private int writePtrL;
        private int tap1PtrL;
        private int tap2PtrL;
        private int tap3PtrL;
        private int tap4PtrL;

        private int delayLineStartR;
        private int delayLineEndR;
        private int writePtrR;
        private int tap1PtrR;
        private int tap2PtrR;
        private int tap3PtrR;
        private int tap4PtrR;

        public FourTapDelay(
            float time, float feedback,

            float tap1Time, float tap1Mix,
            float tap2Time, float tap2Mix,
            float tap3Time, float tap3Mix,
            float tap4Time, float tap4Mix,

            float dryMix)
        {
            totalDelayTime = time;
            feedbackGain = feedback;

            tap1DelayTime = tap1Time;
            tap1Level = tap1Mix;

            tap2DelayTime = tap2Time;
            tap2Level = tap2Mix;

            tap3DelayTime = tap3Time;
            tap3Level = tap3Mix;

            tap4DelayTime = tap4Time;
            tap4Level = tap4Mix;

            dryLevel = dryMix;
        }

        public void Initialize()
        {
            float sampleRate = Settings.SampleRate;

            // Ring length in samples, truncated; for example, 500 ms at 48000 Hz gives 24000.
            m_bufferLength = (int)(totalDelayTime * sampleRate / 1000.0f);
            m_delayLineL = new float[m_bufferLength];
            m_delayLineR = new float[m_bufferLength];

            delayLineStartL = delayLineStartR = 0;
            delayLineEndL = delayLineStartL + m_bufferLength;
            delayLineEndR = delayLineStartR + m_bufferLength;

            writePtrL = delayLineStartL;
            writePtrR = delayLineStartR;

            // Each tap starts its delay, in samples, behind the write pointer at 0. With a
            // 24000-sample ring, a 125 ms tap (6000 samples) starts at 18000. Because both
            // pointers advance together, the tap reads what was written 6000 frames earlier.
            tap1PtrL = delayLineStartL + m_bufferLength - (int)((tap1DelayTime * sampleRate) / 1000.0f);
            tap2PtrL = delayLineStartL + m_bufferLength - (int)((tap2DelayTime * sampleRate) / 1000.0f);
            tap3PtrL = delayLineStartL + m_bufferLength - (int)((tap3DelayTime * sampleRate) / 1000.0f);
            tap4PtrL = delayLineStartL + m_bufferLength - (int)((tap4DelayTime * sampleRate) / 1000.0f);

            tap1PtrR = delayLineStartR + m_bufferLength - (int)((tap1DelayTime * sampleRate) / 1000.0f);
            tap2PtrR = delayLineStartR + m_bufferLength - (int)((tap2DelayTime * sampleRate) / 1000.0f);
            tap3PtrR = delayLineStartR + m_bufferLength - (int)((tap3DelayTime * sampleRate) / 1000.0f);
            tap4PtrR = delayLineStartR + m_bufferLength - (int)((tap4DelayTime * sampleRate) / 1000.0f);
        }

        /// <summary>
        /// Clears the stored audio in both rings without moving any pointer, so the tap spacing is
        /// kept.
        /// </summary>
        public void Flush()
        {
            for (int i = 0; i < m_delayLineL.Length; i++)
            {
                m_delayLineL[i] = m_delayLineR[i] = 0.0f;
            }
        }

        /// <summary>
        /// process a 2-channel interleaved pair of buffers
        /// </summary>
        public void Process(ref float[] buffer)
        {
            // for each stereo pair of buffers
            for (int i = 0; i < buffer.Length / 2; i++)
            {
                // LEFT CHANNEL PROCESSING

                delayLineOutput = m_delayLineL[writePtrL];
                // The dry signal and the taps are summed before the write below, so the output
                // uses only samples stored in earlier frames.
                float outputL = dryLevel * buffer[(i * 2) + 0] +
                                (tap1Level * m_delayLineL[tap1PtrL]) +
                                (tap2Level * m_delayLineL[tap2PtrL]) +
                                (tap3Level * m_delayLineL[tap3PtrL]) +
                                (tap4Level * m_delayLineL[tap4PtrL]);

                // The write slot holds the oldest sample, so feedback recirculates with the full
                // ring length as its delay, scaled by feedbackGain.
                m_delayLineL[writePtrL] = buffer[(i * 2) + 0] + (feedbackGain * delayLineOutput);

                // The input is overwritten in place only after it has been stored in the ring.
                buffer[(i * 2) + 0] = outputL;

                // advance all pointers
                if (++writePtrL >= delayLineEndL)
                {
                    // Each pointer wraps from delayLineEnd back to delayLineStart, which keeps the
                    // distance between the write pointer and every tap fixed.
                    writePtrL = delayLineStartL;
                }
                if (++tap1PtrL >= delayLineEndL)
                {
                    tap1PtrL = delayLineStartL;
                }
                if (++tap2PtrL >= delayLineEndL)
                {
                    tap2PtrL = delayLineStartL;
                }
                if (++tap3PtrL >= delayLineEndL)
                {
                    tap3PtrL = delayLineStartL;
                }
                if (++tap4PtrL >= delayLineEndL)
                {
                    tap4PtrL = delayLineStartL;
                }

                // RIGHT CHANNEL PROCESSING

                delayLineOutput = m_delayLineR[writePtrR];
                // The right channel repeats the same steps on the odd buffer positions, using its
                // own ring and pointers.
                float outputR = dryLevel * buffer[(i * 2) + 1] +
                                (tap1Level * m_delayLineR[tap1PtrR]) +
                                (tap2Level * m_delayLineR[tap2PtrR]) +
                                (tap3Level * m_delayLineR[tap3PtrR]) +
                                (tap4Level * m_delayLineR[tap4PtrR]);

                m_delayLineR[writePtrR] = buffer[(i * 2) + 1] + (feedbackGain * delayLineOutput);

                buffer[(i * 2) + 1] = outputR;

                // advance all pointers
                if (++writePtrR >= delayLineEndR)
                {
                    writePtrR = delayLineStartR;
                }
                if (++tap1PtrR >= delayLineEndR)
                {
                    tap1PtrR = delayLineStartR;
                }
                if (++tap2PtrR >= delayLineEndR)
                {
                    tap2PtrR = delayLineStartR;
                }
                if (++tap3PtrR >= delayLineEndR)
                {
                    tap3PtrR = delayLineStartR;
                }
                if (++tap4PtrR >= delayLineEndR)
                {
                    tap4PtrR = delayLineStartR;
                }
            }
        }
    }
}
