/*
 * Plays a set of sample tables through once: the phasor starts at 0, UpdatePhase adds the
 * SetFrequency increment each sample, and GetOutput reads the table chosen for that increment
 * until the phasor reaches 1 and stays there. Tables are loaded beforehand with AddWaveTable into
 * fixed slots, and Clone makes an independent deep copy.
 */
namespace zenroVik.Modules
{
    public class SampleOsc
    {
        /// <summary>
        /// When false, GetOutput returns the nearest lower sample instead of interpolating.
        /// </summary>
        bool doLinearInterp = true;
        int numWaveTableSlots = 32;

        private double m_phasor = 1.0;
        private double m_phaseInc;
        private int m_numWaveTables;

        private SampleOsc.WaveTable[] m_waveTables;

        public SampleOsc()
        {
            m_phasor = 0.0;
            m_phaseInc = 0.0;
            m_numWaveTables = 0;
            m_waveTables = new WaveTable[numWaveTableSlots];

            // Every slot gets an empty WaveTable so AddWaveTable can fill it in place.
            for (int t = 0; t < numWaveTableSlots; t++)
            {
                m_waveTables[t] = new WaveTable();
                m_waveTables[t].TopFreq = 0.0;
                m_waveTables[t].TableLen = 0;
                m_waveTables[t].Table = null;
            }
        }

        /// <summary>
        /// The argument is a per-sample step as a fraction of the table, not hertz; GetOutput also
        /// compares it against each TopFreq.
        /// </summary>
        public void SetFrequency(double inc)
        {
            m_phaseInc = inc;
        }

        // must call this at the audio rate
        public void UpdatePhase()
        {
            // At the end the phasor is pinned at 1, so playback stops instead of wrapping and
            // GetOutput returns silence.
            if (m_phasor >= 1.0)
            {
                m_phasor = 1.0;
            }
            else
            {
                m_phasor += m_phaseInc;
            }
        }

        // create a copy of the object 
        // return reference to the copy
        public SampleOsc Clone()
        {
            SampleOsc newObj = new SampleOsc();

            // first copy class data
            newObj.doLinearInterp = this.doLinearInterp;
            newObj.m_numWaveTables = this.m_numWaveTables;
            newObj.m_phaseInc = this.m_phaseInc;
            newObj.m_phasor = this.m_phasor;
            newObj.m_waveTables = new WaveTable[this.m_waveTables.Length];
            newObj.numWaveTableSlots = this.numWaveTableSlots;


            // now copy wavetables
            for (int i = 0; i < this.numWaveTableSlots; i++)
            {
                newObj.m_waveTables[i] = new WaveTable();
                newObj.m_waveTables[i].TopFreq = this.m_waveTables[i].TopFreq;
                newObj.m_waveTables[i].TableLen = this.m_waveTables[i].TableLen;
                // Each sample array is rebuilt, so the copy shares no buffers with the original;
                // unused slots come out as zero-length arrays rather than null.
                newObj.m_waveTables[i].Table = new float[this.m_waveTables[i].TableLen];

                for (int j = 0; j < this.m_waveTables[i].TableLen; j++)
                {
                    newObj.m_waveTables[i].Table[j] = this.m_waveTables[i].Table[j];
                }
            }
            return newObj;
        }

        // returns 0 - ok, 
        // otherwise the number of wavetables already stored (no free slot left)
        public int AddWaveTable(int len, float[] waveTableIn, double topFreq)
        {
            // With 32 slots, a 33rd call stores nothing and returns 32.
            if (m_numWaveTables < numWaveTableSlots)
            {
                m_waveTables[m_numWaveTables].TableLen = len;
                m_waveTables[m_numWaveTables].TopFreq = topFreq;
                m_waveTables[m_numWaveTables].Table = new float[len];

                // waveTableIn must hold at least len samples.
                for (long i = 0; i < len; i++)
                {
                    m_waveTables[m_numWaveTables].Table[i] = waveTableIn[i];
                }

                m_numWaveTables++;
                return 0;
            }
            else
            {
                return m_numWaveTables;
            }
        }

        public float GetOutput()
        {
            int index = 0;

            // Picks the first table whose TopFreq exceeds the increment, else the last loaded one,
            // so tables are expected in ascending TopFreq. E.g. TopFreq 0.01, 0.05, 0.2 with
            // increment 0.03 select table 1. At least one table must be added first, since slot 0
            // otherwise has no array.
            while ((m_phaseInc >= m_waveTables[index].TopFreq) && (index < (m_numWaveTables - 1)))
            {
                index++;
            }

            WaveTable wt = m_waveTables[index];

            // This check also keeps phasor * TableLen below TableLen for the reads below.
            if (m_phasor >= 1.0)
            {
                return 0.0f;
            }

            if (!doLinearInterp)
            {
                return wt.Table[(int) (m_phasor * wt.TableLen)];
            }

            // using linear interpolation
            else
            {
                double temp = m_phasor * wt.TableLen;
                int preInd = (int)temp;
                int postInd = (preInd + 1);

                // The last sample interpolates toward the first. E.g. length 4, phasor 0.8: temp
                // 3.2, indexes 3 and 0, frac 0.2.
                if (postInd >= wt.TableLen)
                {
                    postInd = 0;
                }

                float preVal = wt.Table[preInd];
                float postVal = wt.Table[postInd];

                double frac = temp - preInd;

                float outval = (float)(preVal + frac * (postVal - preVal));
                 
                return outval;
            }
        }

        // a class to store attributes that belong to each wavetable
        public class WaveTable
        {
            // frequency above which this wavetable will be used
            private double m_topFreq;
            /// <summary>
            /// GetOutput scales the phasor by this value, not by the array length.
            /// </summary>
            private int m_waveTableLen;
            private float[] m_waveTable;


            public double TopFreq
            {
                get { return m_topFreq; }
                set { m_topFreq = value; }
            }

            public int TableLen
            {
                get { return m_waveTableLen; }
                set { m_waveTableLen = value; }
            }

            public float[] Table
            {
                get { return m_waveTable; }
                set { m_waveTable = value; }
            }
        }
    }
}
