using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using cylerel;
using cylerel.DSP;
using cylerel.Modelling.Curve_Fitting;

namespace cylerel
{
    /// <summary>
    /// This class represent a signal spectrum and some common procedures
    /// that might be useful for multimedia signal analysis. Common signals
    /// are magnitude and power scales in both linear and decibel representation.
    /// Phase is represented in radians and it can be set to zero if it is not
    /// available.
    /// </summary>
    public class Spectrum
    {
        /// <summary>
        /// Magnitude holds |X|; Power holds |X|^2, as set by ToPowerSpectrum.
        /// </summary>
        public enum SpectrumType
        {
            Magnitude = 0,
            Power
        }

        /// <summary>
        /// Logarithmic means dB values, which the operators and IsNormalized treat differently from
        /// linear values.
        /// </summary>
        public enum SpectrumScale
        {
            Linear = 0,
            Logarithmic
        }

        public enum PeakPickingMethod
        {
            FirstPeaks = 0,
            HighestPeaks
        }

        /// <summary>
        /// Represent a spectral peak with its properties.
        /// </summary>
        public struct SpectralPeak
        {
            public float magnitude;
            public float frequency;
            public float phase;
            public float binPos;
            public float binWidth;

            /// <summary>
            /// Overriden method to format the structure as string.
            /// </summary>
            /// <returns>Formatted string.</returns>
            public override string ToString()
            {
                string outp = "(";
                outp += this.frequency.ToString("N3");
                outp += ",";
                outp += this.magnitude.ToString("N3");
                outp += ")";

                return outp;
            }
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public Spectrum()
            : this(0)
        {
        }

        /// <summary>
        /// Plain storage behind the Offset property; nothing in this class reads it.
        /// </summary>
        private uint m_offset = 0;
        /// <summary>
        /// Creates an instance of a spectrum with a given size.
        /// </summary>
        /// <param name="size">Size of the spectrum.</param>
        public Spectrum(int size)
        {
            // Phases always get the same length as magnitudes, and the per-bin loops rely on that.
            // Type and scale start at their zero values, Magnitude and Linear.
            m_magnitudes = new float[size];
            m_phases = new float[size];
        }

        /// <summary>
        /// Creates an instance of a spectrum with the given magnitudes
        /// and phases
        /// </summary>
        /// <param name="magnitudes">Array of magnitudes.</param>
        /// <param name="phases">Array of phases.</param>
        public Spectrum(float[] magnitudes, float[] phases)
        {
            Debug.Assert(magnitudes != null);
            Debug.Assert(phases != null);
            Debug.Assert(magnitudes.Length == phases.Length);

            // The arrays are kept by reference, not copied, so later changes by the caller show up
            // in this spectrum and the other way round.
            m_magnitudes = magnitudes;
            m_phases = phases;
        }

        /// <summary>
        /// Specifies its magnitude and phases of the given signal data.
        /// </summary>
        /// <param name="data">Signal data.</param>
        public Spectrum(float[] data)
        {
            Debug.Assert(data != null);

            // The input is zero-padded up to the next power of two before the transform, so the
            // bin count depends on that padded length. The caller's array reference may be
            // replaced.
            MathUtils.ZeroPad(ref data, (int)MathUtils.NextPowerOf2(data.Length));

            Spectrum specData = Fourier.MagnitudeSpectrum(data);
            m_magnitudes = specData.Magnitudes;
            // The sample rate is not taken from the data and stays 0 until it is set. Until then
            // the frequency helpers divide by zero.
            m_phases = specData.m_phases;
        }

        /// <summary>
        /// Overriden operator to sum two spectral signals.
        /// </summary>
        /// <param name="x">LHS operand.</param>
        /// <param name="y">RHS Operand.</param>
        /// <returns>Spectrum Result of sum.</returns>
        public static Spectrum operator +(Spectrum x, Spectrum y)
        {
            Debug.Assert(x != null && y != null);
            Debug.Assert(x.Magnitudes.Length == y.Magnitudes.Length);
            Debug.Assert(x.SampleRate == y.SampleRate);
            Debug.Assert(x.Type == y.Type);
            Debug.Assert(x.Scale == y.Scale);

            Spectrum spec = new Spectrum(x.Magnitudes.Length);
            for (int i = 0; i < x.Magnitudes.Length; i++)
            {
                // dB magnitudes are added in the linear domain and converted back, because adding
                // dB values would multiply the amplitudes.
                if (x.Scale == SpectrumScale.Logarithmic)
                    spec.Magnitudes[i] = Converter.LinearToDB(Converter.DBToLinear(x.Magnitudes[i]) + Converter.DBToLinear(y.Magnitudes[i]));
                else
                    spec.Magnitudes[i] = x.Magnitudes[i] + y.Magnitudes[i];

                // Phases are simply added per bin with no wrapping, so results can leave the range
                // -pi..pi.
                spec.Phases[i] = x.Phases[i] + y.Phases[i];
            }

            spec.m_type = x.m_type;
            spec.m_scale = x.m_scale;
            spec.m_sampleRate = x.m_sampleRate;

            return spec;
        }

        /// <summary>
        /// Overriden operator to substract two spectral signals.
        /// </summary>
        /// <param name="x">LHS operand.</param>
        /// <param name="y">RHS Operand.</param>
        /// <returns>Spectrum Result of substraction.</returns>
        public static Spectrum operator -(Spectrum x, Spectrum y)
        {
            Debug.Assert(x != null && y != null);
            Debug.Assert(x.Magnitudes.Length == y.Magnitudes.Length);
            Debug.Assert(x.SampleRate == y.SampleRate);
            Debug.Assert(x.Type == y.Type);
            Debug.Assert(x.Scale == y.Scale);

            Spectrum spec = new Spectrum(x.Magnitudes.Length);

            for (int i = 0; i < x.Magnitudes.Length; i++)
            {
                if (x.Scale == SpectrumScale.Logarithmic)
                    spec.Magnitudes[i] = Converter.LinearToDB(Converter.DBToLinear(x.Magnitudes[i]) - Converter.DBToLinear(y.Magnitudes[i]));
                else
                    spec.Magnitudes[i] = x.Magnitudes[i] - y.Magnitudes[i];

                spec.Phases[i] = x.Phases[i] - y.Phases[i];
            }


            spec.m_type = x.m_type;
            spec.m_scale = x.m_scale;
            spec.m_sampleRate = x.m_sampleRate;

            return spec;
        }

        /// <summary>
        /// Overriden operator to multiply by a scalar. In case of a spectum based
        /// on linear magnitudes, we can attribute gains to work as equalizers. 
        /// </summary>
        /// <param name="x">LHS operand.</param>
        /// <param name="s">RHS Operand.</param>
        /// <returns>Spectrum Result of multiplication.</returns>
        public static Spectrum operator *(Spectrum x, float s)
        {
            Debug.Assert(x != null);
            Debug.Assert(s != 0);

            // The result works on copies of x's arrays, so x is left as it is.
            Spectrum spec = new Spectrum((float[])x.m_magnitudes.Clone(), (float[])x.m_phases.Clone());

            for (int i = 0; i < x.m_magnitudes.Length; i++)
            {
                // Magnitudes are scaled whatever the scale, so for a dB spectrum this multiplies
                // dB values.
                spec.m_magnitudes[i] = spec.m_magnitudes[i] *= s;
            }

            spec.m_type = x.m_type;
            spec.m_scale = x.m_scale;
            spec.m_sampleRate = x.m_sampleRate;

            return spec;
        }

        public static Spectrum operator *(Spectrum x, Spectrum y)
        {
             Debug.Assert(x != null && y != null);
            Debug.Assert(x.Magnitudes.Length == y.Magnitudes.Length);
            Debug.Assert(x.SampleRate == y.SampleRate);
            Debug.Assert(x.Type == y.Type);
            Debug.Assert(x.Scale == y.Scale);

            // The result takes copies of x's arrays; its phases are x's phases.
            Spectrum spec = new Spectrum((float[])x.m_magnitudes.Clone(), (float[])x.m_phases.Clone());

            for (int i = 0; i < x.m_magnitudes.Length; i++)
            {
                spec.m_magnitudes[i] = spec.m_magnitudes[i] *= y.m_magnitudes[i];
            }

            spec.m_type = x.m_type;
            spec.m_scale = x.m_scale;
            spec.m_sampleRate = x.m_sampleRate;

            return spec;
        }

        /// <summary>
        /// Overriden operator to divide by a scalar. In case of a spectum based
        /// on linear magnitudes, we can attribute gains to work as equalizers. 
        /// </summary>
        /// <param name="x">LHS operand.</param>
        /// <param name="s">RHS Operand.</param>
        /// <returns>Spectrum Result of division.</returns>
        public static Spectrum operator /(Spectrum x, float s)
        {
            Debug.Assert(x !=null);
            Debug.Assert(s != 0);

            Spectrum spec = new Spectrum((float[])x.m_magnitudes.Clone(), (float[])x.m_phases.Clone());

            for (int i = 0; i < x.m_magnitudes.Length; i++)
            {
                spec.m_magnitudes[i] = spec.m_magnitudes[i] /= s;
            }

            spec.m_type = x.m_type;
            spec.m_scale = x.m_scale;
            spec.m_sampleRate = x.m_sampleRate;

            return spec;
        }

        /// <summary>
        /// Overriden operator to divide by another spectrum bin by bin.
        /// </summary>
        /// <param name="x">LHS operand.</param>
        /// <param name="y">RHS Operand.</param>
        /// <returns>Spectrum Result of division.</returns>
        public static Spectrum operator /(Spectrum x, Spectrum y)
        {
            Debug.Assert(x != null && y != null);
            Debug.Assert(x.Magnitudes.Length == y.Magnitudes.Length);
            Debug.Assert(x.SampleRate == y.SampleRate);
            Debug.Assert(x.Type == y.Type);
            Debug.Assert(x.Scale == y.Scale);

            Spectrum spec = new Spectrum((float[])x.m_magnitudes.Clone(), (float[])x.m_phases.Clone());

            for (int i = 0; i < x.m_magnitudes.Length; i++)
            {
                // Bins where the divisor is zero are set to 0 instead of producing infinity or
                // NaN.
                if (y.m_magnitudes[i] == 0)
                    spec.m_magnitudes[i] = 0;
                else
                    spec.m_magnitudes[i] = spec.m_magnitudes[i] /= y.m_magnitudes[i];
            }

            spec.m_type = x.m_type;
            spec.m_scale = x.m_scale;
            spec.m_sampleRate = x.m_sampleRate;

            return spec;
        }

        /// <summary>
        /// Property for the size of the spectrum. When resizing calls memory reallocation.
        /// </summary>
        public uint Size
        {
            get
            {
                return (uint)m_magnitudes.Length;
            }
            set
            {
                // Resizing discards all existing magnitudes and phases and leaves zeroed arrays.
                // Setting the same size keeps the data.
                if (value != m_magnitudes.Length)
                {
                    m_magnitudes =  new float[value];
                    m_phases = new float[value];
                }
            }
        }

        /// <summary>
        /// Property for the sample rate of the spectrum.
        /// </summary>
        public float SampleRate
        {
            get
            {
                return m_sampleRate;
            }
            set
            {
                m_sampleRate = value;
            }
        }

        /// <summary>
        /// Access to the magnitudes.
        /// </summary>
        public float[] Magnitudes
        {
            get
            {
                return m_magnitudes;
            }
        }


        /// <summary>
        /// Access to the phases.
        /// </summary>
        public float[] Phases
        {
            get
            {
                return m_phases;
            }
        }

        /// <summary>
        /// Property for the spectrum type: magnitude or power.
        /// </summary>
        public SpectrumType Type
        {
            get
            {
                return m_type;
            }
        }

        /// <summary>
        /// Property to get the scale of the magnitude spectrum:
        /// linear or logarithmic.
        /// </summary>
        public SpectrumScale Scale
        {
            get
            {
                return m_scale;
            }
        }

        /// <summary>
        /// A frame triggered by onset may not contain all the spectral
        /// energy distribution that a signal has. For example, consider
        /// an impulse signal that is completely silent besides samples -1.0 and 1.0.
        /// If an onset has been triggered by a given sample, all the spectral distribution is spread
        /// around the local region of the spectrogram. In this case we could search
        /// for a time distribution round this point. We have then the concept of an 
        /// offset that is translation from the point of onset considering the integral
        /// of the spectral energy distribution.
        /// </summary>
        public uint Offset
        {
            get
            {
                return m_offset;
            }
            set
            {
                m_offset = value;
            }
        }

        /// <summary>
        /// Method to scale the spectrum to logarithmic magnitude scale all along
        /// the frequency range available.
        /// </summary>
        public void ToLogScale()
        {
            Debug.Assert(m_magnitudes != null);

            // The search starts at 0, so an all-negative or all-zero input takes the -96 branch.
            float maxMagn = 0;
            for (uint i = 0; i < m_magnitudes.Length; i++)
            {
                if (m_magnitudes[i] > maxMagn)
                    maxMagn = m_magnitudes[i];
            }

            for (uint i = 0; i < m_magnitudes.Length; i++)
            {
                // Values are divided by the peak first, so the maximum maps to 0 dB and the rest
                // are negative. Because this normalization runs, ToLinearScale afterwards does not
                // restore the original levels.
                if (maxMagn != 0)
                    m_magnitudes[i] = Converter.LinearToDB(m_magnitudes[i] / maxMagn);
                else
                    m_magnitudes[i] = -96;
            }

            m_scale = SpectrumScale.Logarithmic;

        }

        /// <summary>
        /// Method to convert the spectrum from logarithmic (dB) to linear
        /// magnitude scale along all the frequency range available.
        /// </summary>
        public void ToLinearScale()
        {
            Debug.Assert(m_magnitudes != null);
            
            for (uint i = 0; i < m_magnitudes.Length; i++)
            {
                // The scale flag is not checked, so calling this on a linear spectrum converts
                // values that are not dB.
                m_magnitudes[i] = Converter.DBToLinear(m_magnitudes[i]);
            }

            m_scale = SpectrumScale.Linear;
        }

        /// <summary>
        /// Manually convert to a power spectrum.
        /// </summary>
        public void ToPowerSpectrum()
        {
            Debug.Assert(m_magnitudes != null);

            for (uint i = 0; i < m_magnitudes.Length; i++)
            {
                // Squares in place without checking the type or scale; calling it twice gives the
                // fourth power.
                m_magnitudes[i] = m_magnitudes[i] * m_magnitudes[i];
            }

            m_type = SpectrumType.Power;
        }

        /// <summary>
        /// Return the frequency range for each bin of the spectrum.
        /// </summary>
        public float GetBinFrequencyRange()
        {
            // Treats the array as bins 0..N-1 spanning 0..Nyquist. For example, 44100 Hz with 513
            // bins gives 22050/512 ≈ 43.07 Hz per bin. A single-bin spectrum divides by zero.
            return (m_sampleRate / 2) / (m_magnitudes.Length - 1);
        }

        /// <summary>
        /// Returns the frequency bin position of a given frequency.
        /// </summary>
        /// <param name="frequency">Frequency to be searched.</param>
        /// <returns>Integer with the bin position.</returns>
        public int GetFrequencyBin(float frequency)
        {
            // Truncates toward zero, so a frequency inside a bin maps to its lower index.
            // Frequencies above Nyquist or below zero give indexes outside the array.
            return (int)(frequency * (m_magnitudes.Length - 1) / (m_sampleRate / 2));
        }


        /// <summary>
        /// Returns the center frequency of a given bin.
        /// </summary>
        /// <param name="bin">Bin of the spectrum.</param>
        /// <returns>Frequency of the bin.</returns>
        public float GetBinCenterFrequency(int bin)
        {
            // Adds half a bin width, so this is the bin's midpoint, whereas GetFrequencyBin treats
            // bin k as starting at k times the width. For example, with 43.07 Hz bins, bin 2
            // returns ≈ 107.7 Hz.
            return bin * GetBinFrequencyRange() + GetBinFrequencyRange() / 2;
        }

        /// <summary>
        /// Method to retrieve a specific magnitude of a given frequency.
        /// </summary>
        /// <param name="frequency">Frequency to be searched.</param>
        /// <returns>Magnitude with the given frequency.</returns>
        public float GetMagnitude(float frequency)
        {
            int bin = GetFrequencyBin(frequency);

            // There is no bounds check, so out-of-range frequencies throw
            // IndexOutOfRangeException.
            return m_magnitudes[bin];
        }

        /// <summary>
        /// Method to retrieve a specific phase of a given frequency.
        /// </summary>
        /// <param name="frequency">Frequency to be searched.</param>
        /// <returns>Phase with the given frequency.</returns>
        public float GetPhase(float frequency)
        {
            int bin = GetFrequencyBin(frequency);

            return m_phases[bin];
        }

        /// <summary>
        /// Method to find if the spectrum is normalized considering the current
        /// scaling selected.
        /// </summary>
        public bool IsNormalized()
        {
            // A null or empty spectrum counts as not normalized.
            if (m_magnitudes == null || m_magnitudes.Length == 0)
                return false;

            if (m_scale == SpectrumScale.Linear)
            {
                for (int i = 0; i < m_magnitudes.Length; i++)
                {
                    if (m_magnitudes[i] < 0 || m_magnitudes[i] > 1)
                        return false;
                }
            }
            else
            {
                for (int i = 0; i < m_magnitudes.Length; i++)
                {
                    // In dB, "normalized" means every value lies between -96 and 0, matching the
                    // output range of ToLogScale.
                    if (m_magnitudes[i] < -96 || m_magnitudes[i] > 0)
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Automatically normalizes the spectrum in the logarithmic scale.
        /// </summary>
        public void Normalize()
        {
            bool logScale = false;

            // Normalization is done on linear values. A dB spectrum is converted first and
            // converted back at the end.
            if (m_scale == SpectrumScale.Logarithmic)
            {
                logScale = true;
                this.ToLinearScale();
            }

            float maxMag = float.MinValue;
            for (int i = 0; i < m_magnitudes.Length; i++)
            {
                if (m_magnitudes[i] > maxMag)
                    maxMag = m_magnitudes[i];
            }

            // A zero peak would divide by zero, so the spectrum is left as it is. If a dB input
            // was converted, this early return leaves it in linear scale.
            if (maxMag == 0)
                return;

            for (int i = 0; i < m_magnitudes.Length; i++)
            {
                m_magnitudes[i] /= maxMag;
            }

            if (logScale)
                this.ToLogScale();
        }

        /// <summary>
        /// Method to find spectral peaks using a magnitude threshold and maximum frequency allowed. In addition, the method
        /// looks if the peak is edge and performs an quadratic interpolation to search for the
        /// mathematical peak.
        /// </summary>
        /// <param name="magThreshold">Peak magnitude threshold.</param>
        /// <param name="maxFreq">Maximum frequency allowed.</param>
        /// <returns>Returns the list containing all the peaks.</returns>
        public List<SpectralPeak> GetPeaks(float magThreshold, float maxFreq, int maxPeaks, PeakPickingMethod method)
        {
            List<SpectralPeak> peaks = new List<SpectralPeak>();

            // use left, middle and right bin as reference
            float left;
            float middle;
            float right;

            int size = m_magnitudes.Length;

            int widthCount = 0;
            int width = 0;
            int i = 0;
            
            // loop over all magnitude bins
            for (i = 0; i < size - 2; i++)
            {
                // get magnitudes
                left = m_magnitudes[i];
                middle = m_magnitudes[i + 1];
                right = m_magnitudes[i + 2];

                // check if magitudes are equal, increase width
                if ((left == middle) && (middle == right))
                {
                    // if first peak set its width
                    if (widthCount > 0 && peaks[widthCount - 1].binWidth == 0)
                    {
                        // SpectralPeak is a struct, so the changed copy is stored back.
                        SpectralPeak p = peaks[widthCount - 1];
                        p.binWidth = width;
                        peaks[widthCount - 1] = p;
                    }

                    // increase width
                    width = 1;
                }
                // check if the middle is greater than left and right
                else
                {
                    // if first peak set its width
                    if (middle <= left && middle <= right)
                    {
                        if (widthCount > 0 && peaks[widthCount - 1].binWidth == 0)
                        {
                            SpectralPeak p = peaks[widthCount - 1];
                            p.binWidth = width;
                            peaks[widthCount - 1] = p;
                        }

                        width = 0;
                    }

                    // if middle bin has greater magnitude than left and right bin
                    // and is magnitude is above threshold, this is a local peak
                    if (middle >= left &&
                        middle >= right &&
                        middle > magThreshold)
                    {
                        int tempWidth;
                        int lastCompBin;
                        float binPosL;
                        float fi;
                        float fiPrime;
                        float magPeak = 0;
                        SpectralPeak peakL;

                        lastCompBin = i + 1;

                        // if first peak set its width
                        if (widthCount > 0 && peaks[widthCount - 1].binWidth == 0)
                        {
                            SpectralPeak p = peaks[widthCount - 1];
                            // Converts the previous peak's frequency back to a bin index, using
                            // size-1 bins across Nyquist like GetFrequencyBin.
                            int subsBin = (int)(p.frequency * 2 * (size - 1) / m_sampleRate);
                            tempWidth = width - (int)((lastCompBin - subsBin) / 2.0);
                            p.binWidth = tempWidth;
                            peaks[widthCount - 1] = p;
                            width = (int)((lastCompBin - subsBin) / 2.0);
                        }

                        if ((middle == left) && (middle > right) && (widthCount > 0))
                        {
                            // split the peak width in halves

                            peakL = peaks[widthCount - 1];

                            // For a flat top (middle equals left), the previous peak's position is
                            // moved to the midpoint between it and the current bin.
                            binPosL = (float)(peakL.binPos + 0.5 * (i + 1 - peakL.binPos));

                            peakL.frequency = binPosL * m_sampleRate / 2 / (size - 1);
                            peakL.magnitude = GetMagnitude(peakL.frequency);
                            peakL.phase = GetPhase(peakL.frequency);
                            peakL.binWidth = (int)(lastCompBin - peakL.binPos);
                            peakL.binPos = binPosL;
                            peaks[widthCount - 1] = peakL;
                        }
                        // quadratic interpolation can be performed
                        else
                        {
                            
                            // fit a parabola over left, middle and right bin
                            // this bin is the maximum, i is the index shifted by half a bin
                            fi = 0.5f * ((left - right) /
                                         (left - 2.0f * middle + right));

                            // new peak position
                            fiPrime = (float)(lastCompBin + fi);

                            // store peak magnitude and frequency (converted from bins)
                            magPeak = (float)(m_magnitudes[i + 1] - 0.25 *
                                               (left - right) * fi);

                            float peakFreqHz;
                            
                            peakFreqHz = fiPrime * m_sampleRate / 2 / (size - 1);

                            float peakPhase;
                            // Phase is interpolated linearly between the two bins that bracket the
                            // fractional peak position: the middle and right bins when fi >= 0,
                            // otherwise the left and middle bins.
                            if (fi >= 0)
                            {
                                left = m_phases[i + 1];
                                right = m_phases[i + 2];
                            }
                            else
                            {
                                left = m_phases[i + 0];
                                right = m_phases[i + 1];
                            }

                            // Unwraps a jump larger than pi by adding 2*pi to the lower side, so
                            // the interpolation does not cross the ±pi cut. The result can
                            // therefore exceed pi.
                            if (Math.Abs(right - left) > Math.PI)
                            {
                                if (right > 0)
                                    left = left + (float)MathUtils.TwoPi;
                                else
                                    right = right + (float)MathUtils.TwoPi;
                            }

                            if (fi >= 0)
                                peakPhase = left + fi * (right - left);
                            else
                                peakPhase = left + (1 + fi) * (right - left);

                            // Peaks are found in rising frequency, so the first one past maxFreq
                            // stops the whole scan.
                            if (peakFreqHz > maxFreq)
                            {
                                break;
                            }

                            // temporarily store peak
                            SpectralPeak peak;
                            peak.frequency = peakFreqHz;
                            peak.magnitude = (float)(magPeak);
                            peak.phase = peakPhase;
                            peak.binPos = fiPrime;
                            peak.binWidth = 0;

                            // Peaks start with binWidth 0, which the width logic uses to mean
                            // "width not set yet".
                            peaks.Add(peak);

                            widthCount++;
                        }
                    }

                    width++;
                }
            }

            if (widthCount > 0 && peaks[widthCount - 1].binWidth == 0) 
            {
                // Unlike the loop above, this uses size, not size-1, for the bin conversion.
                int lastCompBin = (int)(peaks[widthCount - 1].frequency * 2 * size / (float)m_sampleRate);
                
                int tempWidth = width - (int)((i - lastCompBin) / 2f);
                
                var peaksToEdit = peaks[widthCount - 1];
                peaksToEdit.binWidth = tempWidth;
                peaks[widthCount - 1] = peaksToEdit;
                width = (int)((i - lastCompBin) / 2f);
            }

            List<SpectralPeak> returnPeaks = new List<SpectralPeak>();

            switch (method)
            {
                case PeakPickingMethod.FirstPeaks:
                    {
                        // FirstPeaks keeps the lowest-frequency peaks in the order they were
                        // found. A negative maxPeaks makes RemoveRange throw.
                        if (peaks.Count > maxPeaks)
                            peaks.RemoveRange(maxPeaks, peaks.Count - maxPeaks);

                        returnPeaks = peaks;

                        break;
                    }

                case PeakPickingMethod.HighestPeaks:
                    {
                        if (peaks.Count <= maxPeaks)
                        {
                            returnPeaks = peaks;
                        }
                        else
                        {
                            if (peaks.Count > maxPeaks)
                            {
                                foreach (SpectralPeak sp in peaks)
                                {
                                    if (returnPeaks.Count == 0)
                                        returnPeaks.Add(sp);
                                    else
                                    {
                                        // The candidate list is kept in ascending magnitude with
                                        // the smallest at index 0, despite the inline note. A new
                                        // peak enters while there is room or when it beats the
                                        // smallest, and the overflow drops index 0. The result is
                                        // therefore sorted by magnitude, not by frequency.
                                        if (returnPeaks.Count < maxPeaks || sp.magnitude > returnPeaks[0].magnitude)
                                        {
                                            int j = 0;
                                            // insert sorted in descending order
                                            while (j < returnPeaks.Count && sp.magnitude > returnPeaks[j].magnitude)
                                                j++;

                                            returnPeaks.Insert(j, sp);

                                            // if too many, then remove smallest
                                            if (returnPeaks.Count > maxPeaks)
                                                returnPeaks.RemoveAt(0);
                                        }
                                    }
                                }
                            }
                        }

                        break;
                    }

                default:
                    {
                        // Any other method value returns an empty list.
                        break;
                    }
            }

            return returnPeaks;
        }

        /// <summary>
        /// Method to find if a given amplitude is close to a certain peak.
        /// </summary>
        /// <param name="amp">Amplitude to be searched.</param>
        /// <param name="peak">Peak to check.</param>
        /// <param name="ampScale">Amplitude scale of the amplitude value: linear or log.</param>
        public float[] GetFreqOfAmpCloseToPeak(float amp, SpectralPeak peak, SpectrumScale ampScale)
        {
            int peakIndex = GetFrequencyBin(peak.frequency);

            float ampDB = Converter.LinearToDB(peak.magnitude);
            // Target level 3 dB below the peak magnitude, which assumes linear magnitudes. The amp
            // and ampScale arguments are not used.
            float ampLin3db = Converter.DBToLinear(ampDB - 3);

            int left = peakIndex - 1;
            int right = peakIndex + 1;

            if (left < 0)
            {
                if (m_magnitudes[peakIndex + 1] > m_magnitudes[peakIndex])
                {
                    left = 0;
                }
            }

            // Walks down from the peak to the nearest local minimum, which becomes the left fit
            // point. If none is found, peakIndex - 1 is kept.
            for (int i = peakIndex; i > 0; i--)
			{
                if (m_magnitudes[i - 1] > m_magnitudes[i] &&
                    m_magnitudes[i + 1] > m_magnitudes[i])
                {
                   left = i;
                   break;
                }
			}

            // The right fit point is the first local minimum after left.
            for (int i = left + 1; i < m_magnitudes.Length -1; i++)
            {
                if (m_magnitudes[i - 1] > m_magnitudes[i] &&
                    m_magnitudes[i + 1] > m_magnitudes[i])
                {
                   right = i;
                   break;
                }
            }

            // The quadratic fit needs three distinct points; fewer points returns null.
            if (right - left < 2)
            {
                Debug.Assert(false); // min 3 points
                return null;
            }

            Debug.Assert(m_magnitudes[left] < peak.magnitude && m_magnitudes[right] < peak.magnitude);

            double[] binFreqs = new double[3];
            double[] binMags = new double[3];
            
            binFreqs[0] = GetBinCenterFrequency(left);
            binFreqs[1] = peak.frequency;
            binFreqs[2] = GetBinCenterFrequency(right);

            binMags[0] = m_magnitudes[left];
            binMags[1] = peak.magnitude;
            binMags[2] = m_magnitudes[right];

            PolynomialModel polModel = new PolynomialModel();
            Regression regRes = new BestFit();

            // Fits a second-order polynomial through the left minimum, the peak and the right
            // minimum, using frequencies in Hz as x.
            regRes = polModel.Regress(ref binFreqs, ref binMags, 2);

            float interMag = 0;
            float x = 0;

            // Steps up in 1 Hz increments until the fitted curve falls to the -3 dB level,
            // stopping below 20000 Hz. The half-width found is applied to both sides, assuming the
            // curve is symmetric.
            for (float tsam = peak.frequency; tsam < 20000; tsam++)
            {
                polModel.FittedValue(tsam, ref interMag);
                if (interMag <= ampLin3db)
                {
                    x = tsam - peak.frequency;
                    break;
                }
            }

            // If no crossing is found below 20000 Hz, x stays 0 and null is returned.
            if (x == 0)  //there are no values > 0
                return null;

            float[] retVal = new float[2];
            retVal[0] = peak.frequency - x;
            retVal[1] = peak.frequency + x;

            return retVal;
        }

        /// <summary>
        /// Method to translate a point that is above a threshold to a given frequency.
        /// This could be used for querying by magnitude some specific part of the spectrum.
        /// </summary>
        /// <param name="threshold">Magnitude point to be searched.</param>
        /// <returns>Frequency where the magnitude can be found.</returns>
        public float GetMinExtent(float threshold)
        {
            float[] freqs = new float[3];
            float[] magnitudes = new float[3];
            float[] y2 = new float[3];

            float val = 0;
            int len = m_magnitudes.Length;

            // If the first bin is already at or above the threshold, the lower extent is 0 Hz.
            if (m_magnitudes[0] >= threshold)
                return 0;

            for (int i = 1; i < len; i++)
            {
                if ((m_magnitudes[i - 1] < threshold) && (m_magnitudes[i] >= threshold))
                {
                    // Linear interpolation between bin centres at the first upward crossing. For
                    // example, magnitudes 0.2 and 0.6 with threshold 0.5 give a position
                    // three-quarters of the way from bin i-1 to bin i.
                    val = (this.GetBinCenterFrequency(i) - this.GetBinCenterFrequency(i - 1)) * 
                        ((threshold - m_magnitudes[i - 1]) / (m_magnitudes[i] - m_magnitudes[i - 1]));
                    val = val + this.GetBinCenterFrequency(i - 1);

                    return val;
                }
            }
            // If the threshold is never reached, 0 is returned, the same value as when bin 0 is
            // above it.
            return val;
        }

        /// <summary>
        /// Method to translate a point that is above a threshold to a given frequency.
        /// This could be used for querying by magnitude some specific part of the spectrum.
        /// </summary>
        /// <param name="threshold">Magnitude point to be searched.</param>
        /// <returns>Frequency where the magnitude can be found.</returns>
        public float GetMaxExtent(float threshold)
        {
            float[] freqs = new float[3];
            float[] magnitudes = new float[3];
            float[] y2 = new float[3];

            float val = 0;
            int len = m_magnitudes.Length;

            // If the last bin is at or above the threshold, the extent is Nyquist.
            if (m_magnitudes[len - 1] >= threshold)
                return m_sampleRate / 2;

            for (int i = len - 2; i >= 0; i--)
            {
                if ((m_magnitudes[i] >= threshold) && (m_magnitudes[i + 1] < threshold))
                {
                    // Scans down from the top for the last downward crossing and interpolates
                    // linearly from bin i towards bin i+1.
                    val = (this.GetBinCenterFrequency(i + 1) - this.GetBinCenterFrequency(i)) * 
                        ((m_magnitudes[i] - threshold) / (m_magnitudes[i] - m_magnitudes[i + 1]));
                    val = val + this.GetBinCenterFrequency(i);

                    return val;
                }
            }

            // If the threshold is never reached, 0 Hz is returned.
            return val;
        }

        /// <summary>
        /// Delegates to the given distance metric with this spectrum first; the argument order may
        /// matter for asymmetric measures.
        /// </summary>
        public float Compare(ref Spectrum otherSpectrum, ISpectralDistance spectralDistance)
        {
            return spectralDistance.Calculate(this, otherSpectrum);
        }

        /// <summary>
        /// Smooths the curve using Natural Cubic Splines (y2[0] = y2[size] = 0).
        /// </summary>
        private void Spline(float[] x, float[] y, ref float[] y2)
        {
            int i, k;
            int size = x.Length;
            float sig, p, qn, un;
            float[] u = new float[size];

            y2[0] = u[0] = 0; //Natural

            for (i = 1; i < size - 1; ++i)
            {
                //This is the decomposition loop of the tridiagonal algorithm.  
                //y2 and u are used for temporary
                //storage of the decomposed factors.
                sig = (x[i] - x[i - 1]) / (x[i + 1] - x[i - 1]);
                p = sig * y2[i - 1] + 2.0f;
                y2[i] = (sig - 1.0f) / p;

                u[i] = (y[i + 1] - y[i]) / (x[i + 1] - x[i]) -
                    (y[i] - y[i - 1]) / (x[i] - x[i - 1]);
                u[i] = (6.0f * u[i] / (x[i + 1] - x[i - 1]) - sig * u[i - 1]) / p;
            }

            qn = un = 0.0f;  //Natural


            // With qn = un = 0 this sets y2 at the last point to zero, giving the natural
            // boundary.
            y2[size - 1] = (un - qn * u[size - 2]) / (qn * y2[size - 2] + 1.0f);

            // Back-substitution of the tridiagonal system, running from high indexes to low.
            for (k = size - 2; k > 0; k--)
                y2[k] = y2[k] * y2[k + 1] + u[k];
        }

        /// <summary>
        /// Finds new points and interpolate using the smoothed curve.
        /// </summary>
        private void Splint(float[] xa, float[] ya, float[] y2a, float x, ref float y)
        {
            int lo, hi, k;
            int size = xa.Length;
            float h, b, a;

            // float.MaxValue is returned when the bracketing interval has zero width.
            y = float.MaxValue;

            lo = 0;
            hi = size - 1;
            // Binary search for the interval lo..hi containing x; it needs xa in ascending order.
            // x outside the range extrapolates from the end interval.
            while (hi - lo > 1)
            {
                k = (hi + lo) >> 1;

                if (xa[k] > x) hi = k;
                else lo = k;
            }

            h = xa[hi] - xa[lo];

            if (h == 0.0)  // if sorting correct this will never equal zero
                return;


            a = (xa[hi] - x) / h;
            b = (x - xa[lo]) / h;

            // Cubic spline value: the linear interpolation plus corrections from the second
            // derivatives at both ends of the interval.
            y = a * ya[lo] + b * ya[hi] + ((a * a * a - a) * y2a[lo] +
                (b * b * b - b) * y2a[hi]) * (h * h) / 6.0f;
        }

        private float[] m_magnitudes;
        private float[] m_phases;
        private float m_sampleRate;
        private SpectrumType m_type;
        private SpectrumScale m_scale;
    }

}
