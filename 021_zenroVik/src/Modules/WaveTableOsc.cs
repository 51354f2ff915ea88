/*
 * Generates a periodic waveform by reading up to 32 stored wave tables with a phase accumulator
 * that runs from 0 to 1. GetOutput and GetOutputMinusOffset pick the table whose TopFreq lies
 * above the current phase increment, then read at the phase plus an offset. UpdatePhase advances
 * the phase and is called once per sample after reading. At least one table must be added through
 * AddWaveTable before any output is read.
 */
namespace zenroVik.Modules
{
    public class WaveTableOsc
    {
        public class WaveTable
        {
            #region Public

            /// <summary>
            /// TopFreq is compared directly with the phase increment when a table is chosen, so it
            /// is in the same units: a fraction of the sample rate per sample.
            /// </summary>
            public double TopFreq
            {
                set
                {
                    m_topFreq = value;
                }
                get
                {
                    return m_topFreq;
                }

            }

            public int TableLen
            {
                set
                {
                    m_waveTableLen = value;
                }
                get
                {
                    return m_waveTableLen;
                }
            }

            public float[] Table
            {
                set
                {
                    m_waveTable = value;
                }
                get
                {
                    return m_waveTable;
                }
            }

            #endregion

            #region Private, inner

            private double m_topFreq;  // up to and including the table (Hz)
            private int m_waveTableLen; // length of table
            private float[] m_waveTable;

            #endregion
        }

        #region Public

        public void SetDucyCycle(double dutyCycle)
        {
            m_dutyCycle = dutyCycle;
        }
        /// <summary>
        /// Takes the phase increment per sample, which is the frequency divided by the sample rate,
        /// not a frequency in Hz; 440 Hz at 44100 Hz is about 0.009977.
        /// </summary>
        public void SetFrequency(double inc)
        {
            m_phaseInc = inc;
        }
        /// <summary>
        /// The offset is added to the phase when reading, so with the default 0.5, GetOutput starts
        /// half a cycle into the table.
        /// </summary>
        public void SetPhaseOffset(double offset)
        {
            m_phaseOfs = offset;
        }

        public void UpdatePhase()
        {
            // Adds the increment and wraps by subtracting 1 once, which keeps the phase in [0, 1)
            // for increments below 1.
            m_phasor += m_phaseInc;

            // checking boundaries
            if (m_phasor >= 1.0)
                m_phasor -= 1.0;
        }

        private bool doLinearInterp = true;
        private int numWaveTableSlots = 32;

        private double m_dutyCycle = .5;

        public WaveTableOsc()
            : base()
        {
            m_phasor = 0.0;
            m_phaseInc = 0.0;
            // Every slot gets an empty table so that the selection loop can read the TopFreq of
            // any slot.
            m_phaseOfs = 0.5;
            m_numWaveTables = 0;
            m_waveTables = new WaveTableOsc.WaveTable[numWaveTableSlots];
            for (int i = 0; i < numWaveTableSlots; i++)
            {
                m_waveTables[i] = new WaveTableOsc.WaveTable();
                m_waveTables[i].TopFreq = 0.0;
                m_waveTables[i].TableLen = 0;
                m_waveTables[i].Table = null;
            }
        }
        /// <summary>
        /// Makes a deep copy with new table arrays, so the copy can be changed without affecting
        /// this oscillator; the phase, increment and offset carry over.
        /// </summary>
        public WaveTableOsc Clone()
        {
            WaveTableOsc dup = new WaveTableOsc();
            dup.doLinearInterp = this.doLinearInterp;
            dup.m_numWaveTables = this.m_numWaveTables;

            dup.m_phaseInc = this.m_phaseInc;
            dup.m_phaseOfs = this.m_phaseOfs;
            dup.m_phasor = this.m_phasor;
            dup.m_waveTables = new WaveTable[this.m_waveTables.Length];
            dup.numWaveTableSlots = this.numWaveTableSlots;
            for (int i = 0; i < numWaveTableSlots; i++)
            {
                dup.m_waveTables[i] = new WaveTable();
                dup.m_waveTables[i].TopFreq = this.m_waveTables[i].TopFreq;
                dup.m_waveTables[i].TableLen = this.m_waveTables[i].TableLen;
                dup.m_waveTables[i].Table = new float[this.m_waveTables[i].TableLen];
                for (int j = 0; j < this.m_waveTables[i].TableLen; j++)
                {
                    dup.m_waveTables[i].Table[j] = this.m_waveTables[i].Table[j];
                }
            }
            return dup;
        }
        /// <summary>
        /// Adds the wave table.
        /// </summary>
        /// <param name="len">The len.</param>
        /// <param name="waveTableIn">The wave table in.</param>
        /// <param name="topFreq">The top freq.</param>
        /// <returns>If an error occurs will return a number greater that 0, otherwise 0.
        /// Currently the only error is reaching the maximum of waveTables that can be stored.</returns>
        public int AddWaveTable(int len, float[] waveTableIn, double topFreq)
        {
            // Tables fill slots in call order and are never sorted, so they must be added from
            // lowest to highest TopFreq for selection to work. The input is copied, so the caller
            // may reuse its array.
            if (m_numWaveTables < numWaveTableSlots)
            {
                m_waveTables[m_numWaveTables].TableLen = len;
                m_waveTables[m_numWaveTables].TopFreq = topFreq;
                m_waveTables[m_numWaveTables].Table = new float[len];
                for (long i = 0; i < len; i++)
                {
                    m_waveTables[m_numWaveTables].Table[i] = waveTableIn[i];
                }
                m_numWaveTables++;
                return 0;
            }
            else
            {
                // When the bank is full, returns the current count, 32, and stores nothing.
                return m_numWaveTables;
            }
        }

        public float GetOutput()
        {
            // determine which wave table has right frequency range
            int whichTable = 0;
            // Moves to the next table while the increment is at or above its TopFreq, stopping at
            // the last filled table. With TopFreq 0.01, 0.02 and 0.5 and an increment of 0.015,
            // the second table is selected.
            while ((m_phaseInc >= m_waveTables[whichTable].TopFreq) &&
                    (whichTable < m_numWaveTables - 1))
            {
                whichTable++;
            }

            // setup 
            WaveTable pwt = m_waveTables[whichTable];

            // get fractional part of phase
            double f_index = m_phasor + m_phaseOfs;
            // The phase and the offset each lie below 1, so one subtraction is enough to wrap.
            if (f_index >= 1.0)
            {
                f_index -= 1.0;
            }
            // optionally do simple linear interpolation
            if (doLinearInterp == false)
            {
                return pwt.Table[(int)(f_index * pwt.TableLen)];
            }
            else
            {
                double findex;
                int iIndex;
                double fFrac;
                float fV0;
                float fV1;

                // Linear interpolation: with 256 entries and an index of 0.3, findex is 76.8, so
                // the output is T[76] + 0.8·(T[77] - T[76]).
                findex = f_index * pwt.TableLen;
                iIndex = (int)findex;
                fFrac = findex - iIndex;

                fV0 = pwt.Table[iIndex];
                // The neighbour wraps to entry 0, so an index of 255.7 blends the last and first
                // entries.
                if ((++iIndex) >= pwt.TableLen)
                {
                    iIndex = 0;
                }

                fV1 = (pwt.Table[iIndex]);
                return (float)(fV0 + (fV1 - fV0) * fFrac);
            }
        }

        /// <summary>
        /// Returns the table value at the phase minus the value at the phase plus the offset. For a
        /// sawtooth table, this difference is a pulse whose width follows the offset.
        /// </summary>
        public float GetOutputMinusOffset()
        {
            // determine which wave table has right frequency range
            int whichTable = 0;
            while ((m_phaseInc >= m_waveTables[whichTable].TopFreq) &&
                    (whichTable < m_numWaveTables - 1))
            {
                whichTable++;
            }

            // setup 
            WaveTable pwt = m_waveTables[whichTable];
            if (doLinearInterp == false)
            {
                double fIndex = m_phasor + m_phaseOfs;
                if (fIndex >= 1.0)
                {
                    fIndex -= 1.0;
                }

                return (pwt.Table[(int)(m_phasor * pwt.TableLen)] -
                        pwt.Table[(int)(fIndex * pwt.TableLen)]);
            }
            else
            {
                {
                    double findex;
                    int iIndex;
                    double fFrac;
                    float fV0;
                    float fV1;
                    float result;

                    findex = m_phasor * pwt.TableLen;
                    iIndex = (int)findex;
                    fFrac = findex - iIndex;

                    fV0 = pwt.Table[iIndex];
                    if ((++iIndex) >= pwt.TableLen)
                    {
                        iIndex = 0;
                    }

                    fV1 = (pwt.Table[iIndex]);
                    result = (float)(fV0 + (fV1 - fV0) * fFrac);

                    double fIndex = m_phasor + m_phaseOfs;
                    if (fIndex >= 1.0)
                    {
                        fIndex -= 1.0;
                    }

                    findex = fIndex * pwt.TableLen;
                    iIndex = (int)findex;
                    fFrac = findex - iIndex;

                    fV0 = pwt.Table[iIndex];
                    if ((++iIndex) >= pwt.TableLen)
                    {
                        iIndex = 0;
                    }

                    fV1 = (pwt.Table[iIndex]);
                    return (float)(result - (fV0 + (fV1 - fV0) * fFrac));
                }
            }
        }



        #endregion

        #region Private, inner
        /// <summary>
        /// The current position within one cycle, in [0, 1).
        /// </summary>
        private double m_phasor;
        private double m_phaseInc;
        private double m_phaseOfs;
        private int m_numWaveTables;

        private WaveTable[] m_waveTables;

        #endregion
    }
}
