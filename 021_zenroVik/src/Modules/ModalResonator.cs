/*
 * Models a resonating body as a bank of independent two-state oscillators, one per mode. All modes
 * are excited by the same input and summed into one output sample. Coefficients come from each
 * mode's frequency, damping and amplitude together with global scale factors. Changing a scale
 * only raises a flag; the next Tick recomputes all coefficients through processControlInput before
 * it runs the oscillators. Assigning Modes, or using the list constructor, sizes the coefficient
 * and state arrays to the mode count and zeroes the states.
 */
using System;
using System.Collections.Generic;

namespace zenroVik.Modules
{
    public class ModalResonator
    {
        /// <summary>
        /// sets the modes of the resonator
        /// </summary>
        private List<Mode> m_modes = new List<Mode>();
        public List<Mode> Modes
        {
            get { return m_modes; }
            set
            {
                // Replacing the list reallocates every array and restarts all modes from silence.
                // Adding items to the list returned by the getter does not resize the arrays.
                m_modes = value;
                m_numActiveModes = m_modes.Count;

                // assign memory
                m_cplus = new float[m_modes.Count];
                m_cminus = new float[m_modes.Count];
                m_aa = new float[m_modes.Count];
                m_u = new float[m_modes.Count];
                m_v = new float[m_modes.Count];

                // recalc all
                m_recalcAll = true;
                calcCoefficients();

                // zero internal states
                for (int i = 0; i < m_modes.Count; i++)
                {
                    m_u[i] = 0.0f;
                    m_v[i] = 0.0f;
                }
            }
        }

        /// <summary>
        /// Number of modes processed by calcCoefficients and Tick, counted from the start of the
        /// list. It is reset to the mode count whenever modes are assigned.
        /// </summary>
        private int m_numActiveModes;
        public int ActiveModes
        {
            get { return m_numActiveModes; }
            set { m_numActiveModes = value; }
        }
        /// <summary>
        /// Per-mode arrays, indexed like Modes: two feedback terms, the input gain, and the two
        /// oscillator states u and v.
        /// </summary>
        private float[] m_cplus;
        private float[] m_cminus;
        private float[] m_aa;
        private float[] m_u;
        private float[] m_v;

        private float m_auxFreqScale;
        private float m_auxDampScale;
        private float m_auxAmpScale;
        /// <summary>
        /// Raised by the aux setters and by a change in contact damping; processControlInput
        /// consumes it and clears it.
        /// </summary>
        private bool m_recalcAll;

        /// <summary>
        /// the damping factor along the primary axis ("super alpha" parameter) - global modulation
        /// </summary>        
        private float m_contactDamping;
        public float ContactDamping
        {
            get { return m_contactDamping; }
            set { m_contactDamping = value; }
        }
        /// <summary>
        /// Last applied contact damping. It is compared on every control pass, because the
        /// ContactDamping setter raises no flag itself.
        /// </summary>
        private float m_contactDampingOld;
        private float m_maxContactDamping;

        /// <summary>
        /// aux amplitude (can be used to modulate 'pressure' parameter, do not set directly) - global modulation
        /// </summary>
        public float AuxAmpScale
        {
            get { return m_auxAmpScale; }
            set
            {
                // Assigning the current value again is ignored, so it does not force a
                // recalculation.
                if (value != m_auxAmpScale)
                {
                    m_auxAmpScale = value;
                    m_recalcAll = true;
                }
            }
        }
        /// <summary>
        /// aux frequency scalar (can be used to do 'pitch bend', do not set directly) - global modulation
        /// </summary>
        public float AuxFreqScale
        {
            get { return m_auxFreqScale; }
            set
            {
                if (value != m_auxFreqScale)
                {
                    m_auxFreqScale = value;
                    m_recalcAll = true;
                }
            }
        }
        /// <summary>
        /// aux damping scalar (allows dynamic damping, do not set directly) - global modulation
        /// </summary>
        public float AuxDampScale
        {
            get { return m_auxDampScale; }
            set
            {
                if (value != m_auxDampScale)
                {
                    m_auxDampScale = value;
                    m_recalcAll = true;
                }
            }
        }

        public ModalResonator()
        {
            m_auxFreqScale = 1.0f;
            m_auxAmpScale = 1.0f;
            m_auxDampScale = 1.0f;
            m_contactDampingOld = 1.0f;
            m_contactDamping = 1.0f;
            m_maxContactDamping = 100.0f;
        }

        public ModalResonator(List<Mode> modes)
        {
            // set modes
            m_modes = modes;

            // set number of active modes
            m_numActiveModes = modes.Count;

            // assign memory
            m_cplus = new float[modes.Count];
            m_cminus = new float[modes.Count];
            m_aa = new float[modes.Count];
            m_u = new float[modes.Count];
            m_v = new float[modes.Count];

            // aux variables
            m_auxFreqScale = 1.0f;
            m_auxAmpScale = 1.0f;
            m_auxDampScale = 1.0f;
            m_contactDampingOld = 1.0f;
            m_contactDamping = 1.0f;
            m_maxContactDamping = 100.0f;

            // recalc all
            m_recalcAll = true;
            calcCoefficients();

            // zero internal states
            for (int i = 0; i < modes.Count; i++)
            {
                m_u[i] = 0.0f;
                m_v[i] = 0.0f;
            }
        }

        private void calcCoefficients()
        {
            float b, f, tmpD, cosF, sinF;
            float dampScaleNew;
            float freqScaleNew;

            // calculate some (optional) scalar terms, set to 1.0 if disabled (default)
            dampScaleNew = m_contactDamping * m_auxDampScale / Settings.SampleRate;
            // Dividing by the sample rate turns Hz into cycles per sample; for example, 1000 Hz at
            // 48000 Hz gives fv ≈ 0.0208.
            freqScaleNew = m_auxFreqScale / Settings.SampleRate;

            for (int i = 0; i < m_numActiveModes; ++i)
            {
                float fv = (float)Modes[i].Frequency * freqScaleNew;
                // Above 0.5 cycles per sample the mode is past Nyquist, so its input gain is set
                // to zero and it receives no new excitation.
                if (fv > 0.5f)
                {
                    m_aa[i] = 0.0f;
                }
                else
                {
                    // b is the per-sample decay, and both trig terms are scaled by it so each mode
                    // rings down. Example: damping 48 with unit scales at 48000 Hz gives b =
                    // exp(-0.001) ≈ 0.999.
                    b = (float)Math.Exp(-Modes[i].Damping * dampScaleNew);
                    f = 2.0f * (float)Math.PI * fv;
                    cosF = (float)Math.Cos(f) * b;
                    sinF = (float)Math.Sin(f) * b;
                    tmpD = (float)Math.Sqrt(1.0f - sinF * sinF);
                    m_cplus[i] = cosF + tmpD;
                    m_cminus[i] = cosF - tmpD;

                    // The input gain combines the mode's amplitude, the decayed sine term and the
                    // global amplitude scale.
                    m_aa[i] = Modes[i].Amplitude * sinF * m_auxAmpScale;
                }
            }
        }

        public void processControlInput()
        {
            // if contact damping is changed, recalculate the whole thing
            if (m_contactDamping > m_maxContactDamping) m_contactDamping = m_maxContactDamping;
            // The clamp to m_maxContactDamping runs before this comparison, so a value over the
            // limit is compared, stored and used as 100.
            if (m_contactDamping != m_contactDampingOld)
            {
                // store current value for next iteration.
                m_contactDampingOld = m_contactDamping;

                m_recalcAll = true;
            }

            if (m_recalcAll)
            {
                calcCoefficients();
                m_recalcAll = false;
            }
        }

        /// <summary>
        /// Applies any pending coefficient update, then advances every active mode by one sample
        /// and returns the sum of their v states.
        /// </summary>
        public float Tick(float input)
        {
            processControlInput();

            float retVal = 0.0f;

            for (int i = 0; i < m_numActiveModes; ++i)
            {
                // The new u depends on the old u and v, so it is held in temp until v has been
                // updated from the old u. The tiny epsilon added here keeps the states from
                // settling into subnormal values.
                float temp = (m_cminus[i] * m_u[i]) - m_v[i] + (m_aa[i] * input) + DENORMALISATION_EPSILON;
                m_v[i] = m_cplus[i] * m_v[i] + m_u[i];
                retVal += m_v[i];

                m_u[i] = temp;
            }

            return retVal;
        }

        private const float DENORMALISATION_EPSILON = 0.00000000000000000001f;
    }
}
