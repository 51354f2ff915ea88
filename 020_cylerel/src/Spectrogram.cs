/*
 * Turns a sample buffer into a series of magnitude spectra by sliding a window of numBins samples
 * forward by slide samples per frame, padding with zeros past the end. Each frame records its
 * sample rate and its start offset. Normalize scales every magnitude by the largest one across all
 * frames. Compare averages per-frame spectrum comparisons between two spectrograms with the same
 * number of frames.
 */
using System;
using cylerel.DSP;
using System.Diagnostics;

namespace cylerel
{
    public class Spectrogram
    {
        public Spectrogram() { }

        /// <summary>
        /// Asserts are checked only in debug builds. Each of the numFrames spectra is allocated
        /// with numBins bins.
        /// </summary>
        public Spectrogram(int numFrames, int numBins)
        {
            Debug.Assert(numFrames != 0);
            Debug.Assert(numBins != 0);
            
            m_frames = new Spectrum[numFrames];
            for (int i = 0; i < numFrames; i++)
            {
                m_frames[i] = new Spectrum(numBins);
            }
        }
        public Spectrogram(float[] data, int numBins, UInt32 slide, DSP.Window.WindowType type, float sampleRate)
        {
            Debug.Assert(data != null);
            Debug.Assert(MathUtils.IsPowerOf2(numBins));
            Debug.Assert(slide != 0);

            // One frame starts at every multiple of slide below the data length. For example,
            // 10000 samples with a slide of 1024 give ceil(9.77) = 10 frames, and the last one
            // starts at 9216. Windows overlap whenever slide is smaller than numBins.
            UInt32 numFrames = (UInt32)Math.Ceiling(data.Length / (float)slide);
            m_frames = new Spectrum[numFrames];

            UInt32 offset = 0;
            for (UInt32 frameId = 0; frameId < numFrames; frameId++)
            {
                float[] pWindow = new float[numBins];

                for (int i = 0; i < numBins; i++)
                {
                    // Samples past the end of data become zero, so the last frames are zero-padded
                    // to the full window length.
                    if (i + offset < data.Length) pWindow[i] = data[offset + i];
                    else pWindow[i] = 0;
                }

                DSP.Window.ApplyWindow(pWindow, type, new float[0]);

                m_frames[frameId] = DSP.Fourier.MagnitudeSpectrum(pWindow);
                m_frames[frameId].SampleRate = sampleRate;
                m_frames[frameId].Offset = offset;
                offset += slide;
            }

            m_windowSlide = slide;
            m_sampleRate = sampleRate;
        }

        #region accessor
        public Spectrum[] Frames
        {
            get { return m_frames; }
            set { m_frames = value; }
        }
        public float SampleRate
        {
            get { return m_sampleRate; }
            set { m_sampleRate = value; }
        }
        public UInt32 WindowSlide
        {
            get { return m_windowSlide; }
            set { m_windowSlide = value; }
        }
        #endregion

        private Spectrum[] m_frames = null;
        private float m_sampleRate = 44100f;
        UInt32 m_windowSlide = 1024;

        public void Normalize()
        {
            Debug.Assert(m_frames != null);
            int numFrames = m_frames.Length;
            // Takes the bin count from the first frame, so all frames must share it, and an empty
            // frame array throws here.
            int numBins = m_frames[0].Magnitudes.Length;
            float max = 0;
            for (int i = 0; i < numFrames; i++)
            {
                for (int j = 0; j < numBins; j++)
                {
                    if (m_frames[i].Magnitudes[j] > max) max = m_frames[i].Magnitudes[j];
                }
            }

            if (max == 0) // avoid divide by 0
                return;

            for (int i = 0; i < numFrames; i++)
            {
                for (int j = 0; j < numBins; j++)
                {
                    m_frames[i].Magnitudes[j] /= max;
                }
            }
        }


        public float Compare(ref Spectrogram otherSpectrogram, cylerel.DSP.ISpectralDistance spectralDistance)
        {
            // Frame counts that differ give 0 rather than a comparison.
            if (otherSpectrogram.Frames.Length != Frames.Length)
                return 0;
            
            float decibelSpectrogramSimilarity = 0;
            for (int j = 0; j < Frames.Length; j++)
                decibelSpectrogramSimilarity += Frames[j].Compare(ref otherSpectrogram.Frames[j], spectralDistance);
            
            // With no frames on either side this divides zero by zero and returns NaN.
            decibelSpectrogramSimilarity /= Frames.Length;
            return decibelSpectrogramSimilarity;
        }
    }
}
