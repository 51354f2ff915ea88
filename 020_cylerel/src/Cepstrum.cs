/*
 * Holds one frame's coefficient vector, computed by the MFCC class from a power-of-two block of
 * samples, together with the band, sample rate and power used to make it. The sized and empty
 * constructors only allocate a zeroed array, and Normalize scales the vector in place by its
 * largest value.
 */
using cylerel.DSP;
using cylerel.Modelling.Curve_Fitting;

namespace cylerel
{
    public class Cepstrum
    {
        private float m_lowFreq = 0;
        private float m_highFreq = 8000;
        private float m_sampleRate = 44100;
        private float m_power = 1.0f;
        private uint m_numCoeffs = 20;
        /// <summary>
        /// Set by every constructor: zeroed by the sized ones, the MFCC result otherwise.
        /// </summary>
        private float[] m_magnitudes = null;


        #region Properties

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

        public uint NumCoeffs
        {
            get { return m_numCoeffs; }
            set { m_numCoeffs = value; }
        }

        public float[] Magnitudes
        {
            get { return m_magnitudes; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Gives a zero-length array, so Normalize finds no maximum above 0 and returns without
        /// change.
        /// </summary>
        public Cepstrum() : this(0) { }

        public Cepstrum(uint size)
        {
            m_magnitudes = new float[size];
        }

        public Cepstrum(float[] data, uint numCoeffs, float lowFreq, float highFreq, float sampleRate, float power)
        {
            System.Diagnostics.Debug.Assert(data != null);
            System.Diagnostics.Debug.Assert(MathUtils.IsPowerOf2(data.Length));
            System.Diagnostics.Debug.Assert(numCoeffs >= 4 && numCoeffs <= 40);
            System.Diagnostics.Debug.Assert(lowFreq >= 0.0f && lowFreq < highFreq && highFreq < (sampleRate / 2.0f));

            MFCC mfcc = new MFCC();
            // The array returned by CalculateCoefficients is stored as Magnitudes, and the
            // settings recorded afterwards describe it.
            m_magnitudes = mfcc.CalculateCoefficients(data, (int)numCoeffs, lowFreq, highFreq, sampleRate, power);

            m_sampleRate = sampleRate;
            m_numCoeffs = numCoeffs;
            m_lowFreq = lowFreq;
            m_highFreq = highFreq;
            m_power = power;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Divides by the largest value so that it becomes 1, while smaller and negative values
        /// keep their sign. Example: [2, 4, -1] becomes [0.5, 1, -0.25].
        /// </summary>
        public void Normalize()
        {
            float maxValue = float.MinValue;

            for (int i = 0; i < m_magnitudes.Length; ++i)
            {
                if (m_magnitudes[i] > maxValue) maxValue = m_magnitudes[i];
            }

            // A zero or negative maximum cannot be scaled to 1 without infinities, NaN or flipped signs.
            if (maxValue <= 0.0f) return;

            for (int i = 0; i < m_magnitudes.Length; ++i)
            {
                m_magnitudes[i] /= maxValue;
            }
        }

        #endregion
    }
}
