using System;

namespace cylerel
{
	//! \brief 
    /*! \ingroup evriNiaAPI
    * \class SignalPeaks
    * 
    * This class manages peaks for a given signal. Peaks use a min / max algorithm,
    * which computes the min and max value of a buffer / portion of a signal.
    */
    [System.Serializable]
    public class SignalPeaks
    {
        #region Private Members
        private float[] m_min;
        private float[] m_max;
        #endregion
        #region Public Members
        public float[] Min 
        {
            get { return m_min; }
            set { m_min = value; }
        } //!< min value

        public float[] Max 
        {
            get { return m_max; }
            set { m_max = value; }
        } //!< max value
        #endregion
        #region Constructors
        //! default constructor
        public SignalPeaks()
        {
        }

	/// <param name="numPeaks">number of peaks to be computed</param>
	public SignalPeaks(uint numPeaks)
	{
		m_min = new float[numPeaks];
		m_max = new float[numPeaks];
	}
        /// <summary>
        /// builds peaks for a given signal
        /// </summary>
        /// <param name="signal">signal to build peaks for</param>
        /// <param name="numPeaks">number of peaks to be computed</param>
        public SignalPeaks(Signal signal, uint numPeaks )
        {
            uint offsetStart = 0;
            uint offsetEnd = signal.Length;
            if ( !InitFromSignalRange( new Signal [] {signal}, numPeaks, ref offsetStart, ref offsetEnd ) )
            {
                m_min = new float[numPeaks];
                m_max = new float[numPeaks];
            }
        }

        //! same as the above signature but computes partial peaks for a given range
        /// <param name="offsetStart">start offset of data for which peaks are to be computed</param>
        /// <param name="offsetEnd">end offset of data for which peaks are to be computed</param>
        public SignalPeaks(Signal signal, uint numPeaks, ref uint offsetStart, ref uint offsetEnd)
        {
            if (!InitFromSignalRange(new Signal[] { signal }, numPeaks, ref offsetStart, ref offsetEnd))
            {
                m_min = new float[numPeaks];
                m_max = new float[numPeaks];
            }
            
        }
        //! also builds peaks, but works on multiple input signals in parallel
        public SignalPeaks(Signal[] signals, uint numPeaks, ref uint offsetStart, ref uint offsetEnd)
        {
            if (!InitFromSignalRange(signals, numPeaks, ref offsetStart, ref offsetEnd))
            {
                m_min = new float[numPeaks];
                m_max = new float[numPeaks];
            }
        }

        private bool InitFromSignalRange(Signal[] signals, uint numPeaks, ref uint offsetStart, ref uint offsetEnd)
        {
            // Offsets are checked against the first signal only. Every signal is later required to
            // match its length.
            if (signals == null || signals.Length == 0 || numPeaks == 0 || offsetStart > signals[0].Length || offsetEnd > signals[0].Length || offsetStart > offsetEnd)
                return false;

            //verify all signals have the same sample rate and the same length
            foreach (Signal s1 in signals)
            {
                if (s1 == null)
                    return false;
                foreach (Signal s2 in signals)
                {
                    if ( s2 == null || s1.SampleRate != s2.SampleRate || s1.Length != s2.Length )
                        return false;
                }
            }

            // An empty range with a non-zero start is rejected. The range 0..0 instead means the
            // whole signal.
            if (offsetStart > 0 && offsetStart == offsetEnd )
                return false;
            if (offsetStart == 0 && offsetEnd == 0)
                offsetEnd = signals[0].Length;
            

            uint numPeaksClamped = numPeaks;
            uint peakResolution = 0;
            uint startSample = 0;
            //if we have less bytes than numPeaks, adjust numPeaks
            if (offsetEnd - offsetStart < numPeaksClamped)
            {
                numPeaksClamped = offsetEnd - offsetStart;
                m_min = new float[numPeaksClamped];
                m_max = new float[numPeaksClamped];
                startSample = offsetStart;
            }

            else
            {
                m_min = new float[numPeaksClamped];
                m_max = new float[numPeaksClamped];
                if (offsetStart != 0 || offsetEnd != signals[0].Length)
                {
                    //adjust peakResolution accordingly
                    peakResolution = (uint) System.Math.Ceiling((float)(offsetEnd - offsetStart) / (float)(numPeaks));
                    // For a partial range, the start snaps down to a multiple of the bucket width.
                    // This keeps bucket boundaries aligned across different ranges, e.g. a width
                    // of 4 and a start of 10 give 8. The caller receives the adjusted offsets
                    // through ref.
                    startSample = (offsetStart / peakResolution) * peakResolution;
                    offsetStart = startSample;
                    offsetEnd = offsetStart + (peakResolution * numPeaks);
                    //make sure data is within bounds
                    if (offsetEnd > (signals[0].Length))
                        offsetEnd = signals[0].Length;
                }

            }


            for (uint numPeak = 0; numPeak < numPeaksClamped; ++numPeak)
            {
                float minPeak = float.MaxValue;
                float maxPeak = float.MinValue;
                float data = 0;
                // Each peak takes its share of the range, e.g. 3 or 4 of 1000 samples over 300 peaks,
                // so the last peak ends at offsetEnd.
                uint peakEnd = offsetStart + (uint)((ulong)(numPeak + 1) * (offsetEnd - offsetStart) / numPeaksClamped);

                while (startSample < peakEnd)
                {
                    foreach (Signal sig in signals)
                    {
                        // do some bounds checking
                        if (startSample < sig.Data.Length)
                            data = sig.Data[startSample];
                    
                        if (data > maxPeak)
                            maxPeak = data;
                        if (data < minPeak)
                            minPeak = data;
                    }
                    ++startSample;
                }

                m_min[numPeak] = minPeak;
                m_max[numPeak] = maxPeak;
            }
            return true;
        }
        #endregion
    }



}
