using System;
using System.Linq;
using System.Diagnostics;
using cylerel.Files;
using cylerel.DSP;

namespace cylerel
{
    /// <summary>
    /// Class to hold the signal.
    /// </summary>
    public class Signal
    {
        #region Data Members
        float[] m_data;
        float m_sampleRate = 0;
        uint m_offset = 0;
        #endregion

        #region constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public Signal() : this(0) { }

        /// <summary>
        /// Constructor
        /// 
        /// Create a signal of length.
        /// </summary>
        /// <param name="length">number of samples</param>
        public Signal(uint length)
        {
            m_data = new float[length];
        }

        /// <summary>
        /// Constructor
        /// 
        /// Creates a signal of length(number of samples) with a sample rate.
        /// </summary>
        /// <param name="length">number of samples</param>
        /// <param name="sampleRate">Sample rate in Hz</param>
        public Signal(uint length, float sampleRate)
        {
            m_data = new float[length];
            m_sampleRate = sampleRate;
        }

        /// <summary>
        /// Constructor 
        /// 
        /// Build a signal from a float array and a sample rate.
        /// </summary>
        /// <param name="data">data</param>
        /// <param name="sampleRate">sampleRate Hz</param>
        public Signal(float[] data, float sampleRate)
        {
            // The caller's array is stored by reference, so later changes on either side are
            // shared.
            m_data = data;
            m_sampleRate = sampleRate;
        }

        /// <summary>
        /// Constructor 
        /// 
        /// Build a mono signal out of a wav file.
        /// </summary>
        /// <param name="waveFile">WaveFile object</param>
        /// <param name="channel">Which channel</param>
        public Signal(WaveFile waveFile, int channel)
        {
            // The channel argument is not used here. Channel 0 is always read.
            m_data = waveFile.GetChannelData(0);
            m_sampleRate = (float)waveFile.SampleRate;
        }

        /// <summary>
        /// Constructor 
        /// 
        /// Build a mono signal out of a WaveFile.
        /// </summary>
        /// <param name="waveFile">WaveFile</param>
        /// <param name="channel">Channel of the WaveFile</param>
        /// <param name="startOffset">The offset at which to start</param>
        /// <param name="endOffset">The offset at which to end</param>
        public Signal(WaveFile waveFile, int channel, uint startOffset, uint endOffset)
        {
            float[] allData = waveFile.GetChannelData(0);
            
            // endOffset is inclusive, so 100..199 yields 100 samples. endOffset < startOffset
            // wraps the unsigned size.
            m_data = new float[endOffset - startOffset + 1];

            // Indexes the full channel buffer, so endOffset must be below its length or this
            // throws.
            for (uint i = startOffset; i <= endOffset; i++)
            {
                m_data[i - startOffset] = allData[i];
            }
            
            m_sampleRate = (float)waveFile.SampleRate;
        }

        /// <summary>
        /// Copy Constructor
        /// </summary>
        /// <param name="other"></param>
        public Signal(Signal other)
        {
            // Deep copy: the new signal owns its own buffer, unlike the float[] constructor.
            m_data = new float[other.Length];
            Array.Copy(other.Data, m_data, m_data.Length);
            m_sampleRate = other.SampleRate;
            m_offset = other.Offset;
        }

        #endregion

        #region operators

        /// <summary>
        /// Addition operator.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public static Signal operator +(Signal x, Signal y)
        {
            Debug.Assert(x != null && y != null);
            Debug.Assert(x.Length == y.Length);
            Debug.Assert(x.SampleRate == y.SampleRate);

            // Addition and subtraction do not carry Offset over, but scaling, multiplication and
            // division do. The result's Offset stays 0.
            Signal result = new Signal(x.Length, x.SampleRate);
            for (int i = 0; i < x.Length; i++)
                result.Data[i] = x.Data[i] + y.Data[i];
            return result;
        }

        /// <summary>
        /// Subtraction operator.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public static Signal operator -(Signal x, Signal y)
        {
            Debug.Assert(x != null && y != null);
            Debug.Assert(x.Length == y.Length);
            Debug.Assert(x.SampleRate == y.SampleRate);

            Signal result = new Signal(x.Length, x.SampleRate);
            for (int i = 0; i < x.Length; i++)
                result.Data[i] = x.Data[i] - y.Data[i];
            return result;
        }

        /// <summary>
        /// Scaling operator.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="s"></param>
        /// <returns></returns>
        public static Signal operator *(Signal x, float s)
        {
            Debug.Assert(x != null);

            Signal result = new Signal(x.Length, x.SampleRate);
            for (int i = 0; i < x.Length; i++)
                result.Data[i] = x.Data[i] * s;
            result.Offset = x.Offset;
            return result;
        }

        /// <summary>
        /// Multiplication operator.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public static Signal operator *(Signal x, Signal y)
        {
            Debug.Assert(x != null && y != null);
            Debug.Assert(x.Length == y.Length);
            Debug.Assert(x.SampleRate == y.SampleRate);

            Signal result = new Signal(x.Length, x.SampleRate);
            for (int i = 0; i < x.Length; i++)
                result.Data[i] = x.Data[i] * y.Data[i];
            result.Offset = x.Offset;
            return result;
        }

        /// <summary>
        /// Scaling division operator.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="s"></param>
        /// <returns></returns>
        public static Signal operator /(Signal x, float s)
        {
            Debug.Assert(x != null);
            Debug.Assert(s != 0);

            Signal result = new Signal(x.Length, x.SampleRate);
            for (int i = 0; i < x.Length; i++)
                result.Data[i] = x.Data[i] / s;
            result.Offset = x.Offset;
            return result;
        }

        /// <summary>
        /// Division operator.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public static Signal operator /(Signal x, Signal y)
        {
            Debug.Assert(x != null && y != null);
            Debug.Assert(x.Length == y.Length);
            Debug.Assert(x.SampleRate == y.SampleRate);

            Signal result = new Signal(x.Length, x.SampleRate);
            for (int i = 0; i < x.Length; i++)
            {
                // Samples where the divisor is exactly 0 become 0 instead of infinity or NaN.
                if (y.Data[i] == 0)
                    result.Data[i] = 0;
                else
                    result.Data[i] = x.Data[i] / y.Data[i];
            }
            result.Offset = x.Offset;
            return result;
        }
        #endregion

        #region properties

        /// <summary>
        /// Gets and sets the length(number of samples) of this Signal.
        /// </summary>
        public uint Length
        {
            get { return (uint)m_data.Length; }
            set 
            {
                // Changing the length discards the old samples and leaves an all-zero buffer.
                // Setting the same length keeps the data.
                if (value != m_data.Length)
                    m_data = new float[value];
            }
        }

        /// <summary>
        /// Gets the data of this Signal.
        /// </summary>
        public float[] Data
        {
            // Returns the live buffer. Writes through it change this signal.
            get { return m_data; }
        }

        /// <summary>
        /// Indexer.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public float this[int index]
        {
            get
            {
                return m_data[index];
            }
            set
            {
                m_data[index] = value;
            }
        }

        /// <summary>
        /// Gets and Sets the sample rate(the number of samples per second) of this Signal.
        /// </summary>
        public float SampleRate
        {
            get { return m_sampleRate; }
            set { m_sampleRate = value; }
        }

        /// <summary>
        /// Gets and Sets the offset of this Signal.
        /// 
        /// This variable is useful when cutting signals from a larger signal 
        /// and keeping track of where they come from in the larger signal.
        /// </summary>
        public uint Offset
        {
            get { return m_offset; }
            set { m_offset = value; }
        }

        #endregion

        #region member functions

        /// <summary>
        /// Normalize: Normalize the Signal data
        /// </summary>
        /// <returns>the amount that the signal has been amplified.</returns>
        public float Normalize()
        {
            // Peak normalisation: divides by the largest absolute sample so the peak becomes ±1.
            // For samples {0.5, -2}, maxValue is 2, giving {0.25, -1}.
            float maxValue = 0;
            for (int i = 0; i < m_data.Length; i++)
            {
                if (Math.Abs(m_data[i]) > maxValue)
                    maxValue = Math.Abs(m_data[i]);
            }
            // An all-zero or empty signal is left untouched and 0 is returned.
            if (maxValue != 0)
            {
                for (int i = 0; i < m_data.Length; i++)
                    m_data[i] /= maxValue;
            }   
            // The returned value is the divisor, i.e. the old peak, not a gain factor.
            return maxValue;
        }

        /// <summary>
        /// Normalize the Signal to a given RMS target value.
        /// </summary>
        /// <param name="targetRMSLevel">RMS target value</param>
        /// <returns>amount the signal has been amplified</returns>
        public float NormalizeRMS( float targetRMSLevel )
        {
            float currentRMSLevel = CalculateRMSLevel();
            // A silent signal gives an RMS of 0, so it is left untouched with a gain of 1.
            if (currentRMSLevel == 0)
                return 1f;
            float amplification = targetRMSLevel / currentRMSLevel;
            for (int i = 0; i < m_data.Length; i++)
                m_data[i] *= amplification;
            float newRMSLevel = CalculateRMSLevel();

            return amplification;
        }

        /// <summary>
        /// Calculates the Root Mean Squared of this signal.
        /// </summary>
        /// <returns>RMSLevel</returns>
        public float CalculateRMSLevel()
        {
            float rmsLevel = 0f;

            for( int i = 0; i < m_data.Length; i++ )
                rmsLevel +=  m_data[i] * m_data[i];
            // An empty signal divides 0 by 0, so the result is NaN.
            rmsLevel /= m_data.Length;
            return (float)Math.Sqrt( rmsLevel );
        }
        #endregion
    }
}
