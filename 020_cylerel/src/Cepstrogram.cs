/*
 * Splits a sample buffer into overlapping, windowed frames and turns each into a Cepstrum of
 * coefficients from the MFCC class, kept in time order. The analysis constructor steps through the
 * data by the slide and copies fftSize samples per frame, padding with zeros past the end. It
 * windows each frame, hands it to Cepstrum, and then records the settings it used. Normalize later
 * rescales every coefficient of every frame together into 0 to 1, so it needs the frames to exist
 * first.
 */
using System;

using cylerel.DSP;
using cylerel.Modelling.Curve_Fitting;

namespace cylerel
{
    public class Cepstrogram
    {
        /// <summary>
        /// Null until a constructor that takes frame arguments runs or Frames is set; Normalize
        /// asserts it is non-null.
        /// </summary>
        private Cepstrum[] m_frames = null;
        private float m_power = 1.0f;
        private uint m_windowSlide = 1024;
        private uint m_fftSize = 2048;
        private uint m_numCoeffs = 20;
        private float m_lowFreq = 100;
        private float m_highFreq = 8000;
        private float m_sampleRate = 44100;

        #region Properties

        public Cepstrum[] Frames
        {
            get { return m_frames; }
            set { m_frames = value; }
        }

        public float SampleRate
        {
            get { return m_sampleRate; }
            set { m_sampleRate = value; }
        }

        public float LowFrequency
        {
            get { return m_lowFreq; }
            set { m_lowFreq = value; }
        }

        public float HighFrequency
        {
            get { return m_highFreq; }
            set { m_highFreq = value; }
        }

        public float Power
        {
            get { return m_power; }
            set { m_power = value; }
        }

        public uint WindowSlide
        {
            get { return m_windowSlide; }
            set { m_windowSlide = value; }
        }

        public uint NumCoeffs
        {
            get { return m_numCoeffs; }
            set { m_numCoeffs = value; }
        }

        public uint FFTSize
        {
            get { return m_fftSize; }
            set { m_fftSize = value; }
        }

        #endregion

        #region Constructors

        public Cepstrogram()
        {

        }

        /// <summary>
        /// Builds numFrames cepstra, each with numCoeffs zeroed magnitudes for the caller to fill;
        /// the settings fields, NumCoeffs included, keep their defaults.
        /// </summary>
        public Cepstrogram(uint numFrames, uint numCoeffs)
        {
            System.Diagnostics.Debug.Assert(numFrames != 0);
            System.Diagnostics.Debug.Assert(numCoeffs != 0);

            m_frames = new Cepstrum[numFrames];

            for (int f = 0; f < numFrames; ++f)
            {
                m_frames[f] = new Cepstrum(numCoeffs);
            }
        }

        public Cepstrogram(float[] data, uint fftSize, uint numCoeffs, float lowFreq, float highFreq, 
                            float power, uint slide, DSP.Window.WindowType type, float sampleRate) 
        {
            System.Diagnostics.Debug.Assert(data != null);
            System.Diagnostics.Debug.Assert(MathUtils.IsPowerOf2((int)fftSize));
            System.Diagnostics.Debug.Assert(numCoeffs >= 4 && numCoeffs <= 40);
            System.Diagnostics.Debug.Assert(slide != 0);
            System.Diagnostics.Debug.Assert(lowFreq >= 0.0f && lowFreq < highFreq && highFreq < (sampleRate / 2.0f));

            // Example: 10000 samples with a slide of 1024 give ceil(9.77) = 10 frames; the last
            // starts at 9216, so with fftSize 2048 its samples from index 10000 on are zero.
            uint numFrames = (uint)Math.Ceiling(data.Length / (float)slide);
            m_frames = new Cepstrum[numFrames];

            uint start = 0;
            // One buffer of fftSize samples is refilled for every frame; when fftSize exceeds the
            // slide, consecutive frames share samples.
            float[] frame = new float[fftSize];

            for (uint f = 0; f < numFrames; ++f)
            {
                // Every position is written on each pass, so the padding zeros replace any samples
                // left from the previous frame.
                for (int i = 0; i < fftSize; ++i)
                    if (i + start < data.Length)
                        frame[i] = data[start + i];
                    else
                        frame[i] = 0.0f;
                        
                DSP.Window.ApplyWindow(frame, type, new float[0]);
                m_frames[f] = new Cepstrum(frame, numCoeffs, lowFreq, highFreq, sampleRate, power);
                start += slide;
            }

            // Settings are stored after the loop so the properties describe how these frames were
            // made.
            m_windowSlide = slide;
            m_sampleRate = sampleRate;
            m_numCoeffs = numCoeffs;
            m_lowFreq = lowFreq;
            m_highFreq = highFreq;
            m_power = power;
            m_fftSize = fftSize;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Uses one minimum and one maximum across all frames rather than per frame, so relative
        /// levels between frames survive. Example: a minimum of -2 and a maximum of 6 map a value
        /// of 2 to (2 + 2) / 8 = 0.5.
        /// </summary>
        public void Normalize()
        {
            System.Diagnostics.Debug.Assert(m_frames != null);

            float minValue = float.MaxValue;
            float maxValue = float.MinValue;

            foreach (Cepstrum frame in m_frames)
            {
                for (int i = 0; i < frame.Magnitudes.Length; ++i)
                {
                    if (frame.Magnitudes[i] < minValue) minValue = frame.Magnitudes[i];
                    if (frame.Magnitudes[i] > maxValue) maxValue = frame.Magnitudes[i];
                }
            }

            // If every magnitude is equal, as for quiet frames whose coefficients are all 0, there
            // is no range to scale and the magnitudes are left as they are.
            if (maxValue == minValue) return;

            foreach (Cepstrum frame in m_frames)
            {
                for (int i = 0; i < frame.Magnitudes.Length; ++i)
                {
                    frame.Magnitudes[i] = (frame.Magnitudes[i] - minValue) / (maxValue - minValue);
                }
            }
        }

        #endregion
    }
}
