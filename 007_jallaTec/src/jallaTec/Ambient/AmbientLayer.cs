using System;
using System.Collections.Generic;
using zenroVik;
using zenroVik.Modules;

namespace jallaTec.Ambient
{
    /// <summary>
    /// Plays a random, non-repeating sequence of stereo samples, crossfades each one into the next,
    /// and scales the mix by an envelope. With an empty sample list the layer stays silent and
    /// leaves the outputs untouched.
    /// </summary>
    public class AmbientLayer
    {
        private int m_indexCurrent;
        /// <summary>
        /// -1 means no crossfade is running. Otherwise this is the frame position in the next
        /// sample.
        /// </summary>
        private int m_indexNext = -1;
        private uint m_crossfadeSize;
        private uint m_currentSampleSize;
        private int m_currentSampleIndex = -1;
        private int m_nextSampleIndex = -1;
        private Random m_random = new Random();
        private List<LayerSample> m_validSamplesIndices = new List<LayerSample>();
        private List<LayerSample> m_currentlyAvailableSamples = new List<LayerSample>();
        private MultiSegmentEnvelope m_ampEnv;

        public AmbientLayer(List<LayerSample> sampleIndices, float crossfadeDuration, MultiSegmentEnvelope ampEnv)
        {
            m_validSamplesIndices = new List<LayerSample>(sampleIndices);

            if (m_validSamplesIndices.Count == 0)
                return;

            // Crossfade length in frames. For example, 0.5 s at 44100 Hz gives 22050 frames. Zero
            // switches samples with a hard cut.
            m_crossfadeSize = (uint)(crossfadeDuration * Settings.SampleRate);
            // A crossfade runs inside one sample and the next continues where it ended, so it
            // stays shorter than the shortest sample of the layer.
            foreach (LayerSample sample in m_validSamplesIndices)
                m_crossfadeSize = Math.Min(m_crossfadeSize, (uint)AmbientPatch.LayersSampleData[(int)sample - 1].Length / 2 - 1);
            m_ampEnv = ampEnv;

            // When we start we have a current and a next sample both have to added here because the getNextSample
            // only returns one value each time.
            m_currentSampleIndex = GetNextSample();
            m_currentSampleSize = (uint)AmbientPatch.LayersSampleData[m_currentSampleIndex].Length / 2; // Divided by two: There are twice as many values in the sample array because they are stereo.

            // Pick next sample.
            m_nextSampleIndex = GetNextSample();
        }

        public void Tick(ref float outL, ref float outR)
        {
            if (m_validSamplesIndices.Count == 0)
                return;
            
            float currentL = 0.0f, currentR = 0.0f, nextL = 0.0f, nextR = 0.0f;

            currentL = AmbientPatch.LayersSampleData[m_currentSampleIndex][m_indexCurrent * 2];            // *2 because of double values.
            currentR = AmbientPatch.LayersSampleData[m_currentSampleIndex][m_indexCurrent * 2 + 1];        // +1 for the right channel.
            m_indexCurrent++;

            // Only when we are crossfading we also have to get values from the next sample.
            if (m_indexNext != -1 && m_crossfadeSize != 0)
            {
                nextL = AmbientPatch.LayersSampleData[m_nextSampleIndex][m_indexNext * 2];
                nextR = AmbientPatch.LayersSampleData[m_nextSampleIndex][m_indexNext * 2 + 1];
                m_indexNext++;

                // Rises from 1/N to 1 over a crossfade of N frames.
                var fadeD = ((float)m_indexNext) / m_crossfadeSize;
                // The current sample fades from 1 to 0 while the next fades in. The squared gains
                // always sum to 1, so the power stays level. At the midpoint both gains are about
                // 0.707.
                var upGain = (float)Math.Sqrt(0.5 + 0.5 * Math.Cos(Math.PI * fadeD));
                var downGain = (float)Math.Sqrt(0.5 - 0.5 * Math.Cos(Math.PI * fadeD));

                currentL *= upGain; currentR *= upGain;
                nextL *= downGain; nextR *= downGain;
            }
            
            float envelopeAmp = m_ampEnv.Tick();
            outL = (currentL + nextL) * envelopeAmp;
            outR = (currentR + nextR) * envelopeAmp;

            // Check index for next Tick.
            // When we are at the end of the sample, switch to the next.
            if (m_indexCurrent == m_currentSampleSize)
            {
                if (m_crossfadeSize != 0)
                {
                    // This equals the crossfade length, so the frames already faded in are not
                    // played again.
                    m_indexCurrent = m_indexNext;                                                           // Continue the next sample at the position the crossfade has reached.
                    m_currentSampleIndex = m_nextSampleIndex;
                    m_currentSampleSize = (uint)AmbientPatch.LayersSampleData[m_currentSampleIndex].Length / 2;

                    m_nextSampleIndex = GetNextSample();
                    m_indexNext = -1;
                }
                else
                {
                    m_indexCurrent = 0;
                    m_currentSampleIndex = m_nextSampleIndex;
                    m_currentSampleSize = (uint)AmbientPatch.LayersSampleData[m_currentSampleIndex].Length / 2;

                    m_nextSampleIndex = GetNextSample();
                }
            }

            // Starts the crossfade so that it ends just as the current sample runs out. For
            // example, a 100000-frame sample with a 22050-frame crossfade starts the next sample
            // at frame 77950.
            if (m_indexCurrent >= (m_currentSampleSize - m_crossfadeSize) && m_indexNext == -1)
                m_indexNext = 0;
        }


        private int GetNextSample()
        {
            // Refills only after every sample has been used, so none repeats before all have
            // played. With a single sample, every pick returns that sample.
            if (m_currentlyAvailableSamples.Count == 0)
                m_currentlyAvailableSamples = new List<LayerSample>(m_validSamplesIndices);

            // Pick a random entry from the available samples and return it and remove it in the list.
            int randomIndex = m_random.Next(m_currentlyAvailableSamples.Count);
            // None value is the same as the data index. Therefore subtract one to use better readable indexers.
            int result = (int)m_currentlyAvailableSamples[randomIndex] - 1;            
            m_currentlyAvailableSamples.RemoveAt(randomIndex);

            return result;
        }
    }
}
