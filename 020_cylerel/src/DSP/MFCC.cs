namespace cylerel.DSP
{
    /// <summary>
    /// Turns one power-of-two audio frame into mel cepstral coefficients, one per band. Filter
    /// state is rebuilt on every call, so one instance should not be shared across threads.
    /// </summary>
    public class MFCC
    {
        /// <summary>
        /// Compute Mel Frequency Cepstral Coefficients
        /// </summary>
        /// <param name="data">audio data</param>
        /// <param name="bands">numbers of bands in comb filter (4..40)</param>
        /// <param name="lowFreq">low end of comb filter in Hz</param>
        /// <param name="highFreq">high end of comb filter in Hz</param>
        /// <param name="srate">sample rate of audio file</param>
        /// <param name="power">slope of filter</param>
        /// <returns></returns>
        public float[] CalculateCoefficients(float[] data, int bands, float lowFreq, float highFreq, float srate, float power)
        {
            // These checks run only in debug builds; release builds pass bad input straight
            // through.
            System.Diagnostics.Debug.Assert(data != null);
            System.Diagnostics.Debug.Assert(MathUtils.IsPowerOf2(data.Length));
            System.Diagnostics.Debug.Assert(bands >= 4 && bands <= 40);
            System.Diagnostics.Debug.Assert(srate > 0);
            // The filter bank must sit between zero and the Nyquist frequency, e.g. 0..8000 Hz at
            // a 16000 Hz rate.
            System.Diagnostics.Debug.Assert(lowFreq >= 0 && lowFreq < highFreq && highFreq <= (srate / 2));
            System.Diagnostics.Debug.Assert(power >= 1);

            // store values
            m_numBands = bands;
            m_lowFreq = lowFreq;
            m_highFreq = highFreq;

            // compute magnitude spectrum
            m_spectrum = Fourier.MagnitudeSpectrum(data);
            // Set before the filters are built, because the bin spacing comes from this rate.
            m_spectrum.SampleRate = srate;

            // create the filters
            CreateMelTriangularFilters();

            // compute coefficients
            float[] melCoeffs = SpectrumToMelSpectrum(m_spectrum.Magnitudes, power);
            // The result has exactly as many entries as there are bands.
            float[] cepCoeffs = MelSpectrumToMelCepstrum(melCoeffs);
            return cepCoeffs;
        }

        /// <summary>
        /// convert mel spectrum to mel cepstrum
        /// </summary>
        /// <param name="melCoeffs">mel coefficients</param>
        /// <returns>mel cepstrum</returns>
        private float[] MelSpectrumToMelCepstrum(float[] melCoeffs)
            {
            // numBands
            int numBands = melCoeffs.Length;

            // ceps coefficients
            float[] coeffs = new float[numBands];

            // convert to log scale
            int logLength = melCoeffs.Length;
            // Any mel energy below 1 is clamped to 1, so the log is never negative and zero energy
            // never gives minus infinity.
            float epsilon = 1;
            float[] log_mag = new float[logLength];

            // convert to log domain
            for (int u = 0; u < logLength; u++)
                {
                if (melCoeffs[u] < epsilon)
                    log_mag[u] = (float)System.Math.Log10((float)epsilon);
                else
                    log_mag[u] = (float)System.Math.Log10((float)melCoeffs[u]);
                }

            // do DCT
            float pi_n_uPlus05_over_numBands = (float)System.Math.PI / logLength;
            // Orthonormal DCT scale; with 20 bands it is sqrt(2/20), about 0.316.
            float pi_n_uPlus05_over_numBands_alpha = (float)System.Math.Sqrt(2.0 / (float)logLength);
            float pi_n_uPlus05;

            // for each ceps coefficient
            for (int u = 1; u < numBands; u++)
                {
                // Term u of a DCT-II: the cosine argument is pi*u*(k+0.5)/N, written here as
                // k+1-0.5.
                pi_n_uPlus05 = u * pi_n_uPlus05_over_numBands;
                coeffs[u] = 0;

                // sum over all coefficients
                for (int k = 0; k < logLength; k++)
                    coeffs[u] += log_mag[k] * (float)System.Math.Cos(
                        pi_n_uPlus05 * (float)(k + 1 - 0.5));

                coeffs[u] *= pi_n_uPlus05_over_numBands_alpha;
                }

            // calculate first coefficient
            for (int k = 0; k < logLength; k++)
                coeffs[0] += log_mag[k];
            // Coefficient 0 is the plain sum of log energies, scaled by the same sqrt(2/N) rather
            // than sqrt(1/N).
            coeffs[0] *= pi_n_uPlus05_over_numBands_alpha;

            return coeffs;
            }// MelSpectrumToMelCepstrum

        /// <summary>
        /// Converts spectrum data to mel spectrum
        /// </summary>
        /// <param name="specMag">Spectrum magnitudes</param>
        /// <param name="power">power increase slope</param>
        /// <returns></returns>
        private float[] SpectrumToMelSpectrum(float[] specMag, float power)
            {
            // new mel spectrum magnitudes
            float[] destSpect = new float[m_numBands];

            // sum spectrum magnitudes scaled by the weighting function
            for (int j = m_lowIndex; j <= m_highIndex; j++)
                {
                // grab magnitude at this j
                float mag = specMag[j];

                // scale magnitude if power != 1
                if (power != 1)
                    mag = (float)System.Math.Pow(mag, power);

                // apply filter weight
                int i = m_melBand[j];
                // Each bin splits its magnitude between two neighbouring bands: the weight goes to
                // band i and the rest to band i+1.
                float temp1 = m_filterWeights[j] * mag;

                // store in destination spectrum if within lower limit
                if (i >= 0)
                    destSpect[i] += temp1;

                // store in destination spectrum if within upper limit
                if ((i + 1) < m_numBands)
                    destSpect[i + 1] += mag - temp1;
                }

            // Bins outside the low and high index add nothing, so edge bands can stay at zero.
            return destSpect;
            }// SpectrumToMelSpectrum

        /// <summary>
        /// Generates the mel triangular filters
        /// </summary>
        private void CreateMelTriangularFilters()
        {
            // store lower and upper mel frequency limits
            float melLowFreq = Converter.HertzToMel(m_lowFreq);
            float melHighFreq = Converter.HertzToMel(m_highFreq);
            // The band edges are spaced evenly in mel, not in Hz.
            float melFreqDelta = melHighFreq - melLowFreq;

            // get the size of the spectrum
            int specSize = (int)(m_spectrum.Size);

            // sample rate
            float sampleRate = m_spectrum.SampleRate;

            // delta frequency: the bins run from 0 Hz to Nyquist
            float deltaFreq = (sampleRate / 2) / (specSize - 1);

            // lower index
            m_lowIndex = (int)((m_lowFreq / deltaFreq) + 1.5f);

            // Bin 0 (DC) is always left out of the filters.
            if (m_lowIndex < 1)
                m_lowIndex = 1;

            // upper index
            m_highIndex = (int)((m_highFreq / deltaFreq) - 0.5f);

            // Keeps the high index inside the spectrum even when the high frequency rounds past
            // its end.
            if (m_highIndex >= specSize)
                m_highIndex = specSize - 1;

            // one more than the number of bands
            int numMel = m_numBands + 1;

            // allocate array to hold triangular mel bands upper
            // and lower limits
            float[] melX = new float[numMel];

            // create all the boundary frequencies
            for (int i = 0; i < numMel; i++)
                {
                // compute the mel frequency band limits
                melX[i] = ((float)(i + 1) / (float)numMel) * melFreqDelta + melLowFreq;
                }

            // allocate mel band lookup             
            m_melBand = new int[specSize];

            // currnt mel frequency
            float melFreq = 0;

            // current mel index
            int ii = 0;

            // generate mel filter weights
            for (int j = 0; j < specSize; j++)
                {
                // job description 1 
                // set j to zero if outside of lower and upper limits
                if (j < m_lowIndex || j > m_highIndex)
                    m_melBand[j] = -1;
                else
                    {
                    // job description 2
                    // calculate mel band center frequency
                    melFreq = Converter.HertzToMel(j * deltaFreq);
                    // Walks forward monotonically, since j grows and the mel value grows with it,
                    // so ii is never reset between bins.
                    while (ii < numMel && melX[ii] < melFreq)
                        ii++;

                    // Minus one means the bin lies below the first edge and feeds only band 0,
                    // through the upper-limit branch.
                    m_melBand[j] = ii - 1;
                    }
                }

            // compute triangular filter weights
            m_filterWeights = new float[specSize];

            // computed the lookup table of mel filter weights
            for (int j = 0; j < specSize; j++)
                {
                // mel band 
                ii = m_melBand[j];

                // job description 1
                // set weight to zero if outside of the lower and upper limits
                if (j < m_lowIndex || j > m_highIndex)
                    {
                    // Out-of-range bins get zero weight and are skipped by the summing loop
                    // anyway.
                    m_filterWeights[j] = 0;
                    continue;
                    }// if

                // job description 2
                if (ii >= 0)
                    // if j inside the mel band
                    m_filterWeights[j] = (melX[ii + 1] - Converter.HertzToMel(j * deltaFreq)) / (melX[ii + 1] - melX[ii]);
                else
                    // if j inside the first mel band
                    m_filterWeights[j] = (melX[0] - Converter.HertzToMel(j * deltaFreq)) / (melX[0] - melLowFreq);
                }// for j    
        }// createMelTriFilter
        
        // Number of bands
        private int m_numBands;

        /// <summary>
        /// Inclusive range of spectrum bins covered by the filter bank; set by
        /// CreateMelTriangularFilters.
        /// </summary>
        private int m_lowIndex = 0;
        private int m_highIndex = 0;

        // Saved parameters
        private float m_lowFreq, m_highFreq;

        /// <summary>
        /// Kept from the last call; it holds the frame's magnitudes and sample rate.
        /// </summary>
        private Spectrum m_spectrum;

        /// <summary>
        /// Keep a lookup table of where each spectral component is allocated
        /// to each of the Mel coefficients.
        /// </summary>
        private int[] m_melBand;
        /// <summary>
        /// Keep a lookup table of how much each spectral component contributes
        /// to each of the Mel coefficients.
        /// </summary>
        private float[] m_filterWeights;
    }// class MFCC

}
