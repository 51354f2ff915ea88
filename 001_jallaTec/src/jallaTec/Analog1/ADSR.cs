/*
 * Produces a straight-line envelope from 0 to 1, one value per Process call, moving from idle to
 * attack, decay, sustain, release and back to idle. Segment lengths are whole sample counts made
 * by Samples. m_index counts the samples spent in the current segment. SetState zeroes that count
 * and raises ADSREvent on every change of state. Gate starts or ends the cycle, and a subclass can
 * read m_state and m_index to end the sustain itself.
 */
using System;
using zenroVik;

namespace jallaTec.Analog1
{
    /// <summary>
    /// Linear attack, decay, sustain and release envelope from 0 to 1, one value per sample.
    /// Times are given in seconds and taken at the current sample rate.
    /// </summary>
    public class ADSR
    {
        public enum State
        {
            ADSR_ENV_IDLE,
            ADSR_ENV_ATTACK,
            ADSR_ENV_DECAY,
            ADSR_ENV_SUSTAIN,
            ADSR_ENV_RELEASE,
        }

        public string Name = "";

        /// <summary>
        /// Protected so a subclass can watch the state and the sample count and close the gate on
        /// its own.
        /// </summary>
        protected State m_state = State.ADSR_ENV_IDLE;
        protected int m_index = 0;		// samples spent in the current state
        private float m_output = 0f;
        /// <summary>
        /// Captured when the gate closes, so the release ramps down from wherever the envelope was,
        /// not from the sustain level.
        /// </summary>
        private float m_releaseLevel = 0f;
        private int m_attackSamples = 0;
        private int m_decaySamples = 0;
        private int m_releaseSamples = 0;
        /// <summary>
        /// Defaults to 1, so with no sustain setting the envelope stays at full level once the
        /// attack ends.
        /// </summary>
        private float m_sustainLevel = 1f;

        protected static int Samples(float seconds)
        {
            // Truncates and clamps at 0. At a rate of 44100, 0.01 s gives 441 samples, and a
            // negative time gives 0.
            return Math.Max(0, (int)(seconds * Settings.SampleRate));
        }

        public void SetAttackRate(float seconds)
        {
            m_attackSamples = Samples(seconds);
        }

        public void SetDecayRate(float seconds)
        {
            m_decaySamples = Samples(seconds);
        }

        public void SetReleaseRate(float seconds)
        {
            m_releaseSamples = Samples(seconds);
        }

        public void SetSustainLevel(float level)
        {
            m_sustainLevel = level;
        }

        public State GetState()
        {
            return m_state;
        }

        /// <summary>
        /// Opening restarts the attack from 0; closing releases from the current level, and an idle
        /// envelope stays idle.
        /// </summary>
        public void Gate(bool open)
        {
            if (open)
                SetState(State.ADSR_ENV_ATTACK);
            else if (m_state != State.ADSR_ENV_IDLE)
            {
                // For example, closing the gate at 0.4 in the middle of the attack releases from
                // 0.4 down to 0.
                m_releaseLevel = m_output;
                SetState(State.ADSR_ENV_RELEASE);
            }
        }

        public void Reset()
        {
            // Sets the fields directly instead of calling SetState, so no event is raised.
            m_state = State.ADSR_ENV_IDLE;
            m_index = 0;
            m_output = 0f;
        }

        public virtual float Process()
        {
            switch (m_state)
            {
                case State.ADSR_ENV_ATTACK:
                    // A length of 0 passes the test on the first sample, so the segment is skipped
                    // in one step and the division below never sees zero. With 4 attack samples
                    // the output is 0.25, 0.5 and 0.75, then 1, and decay begins.
                    m_index++;
                    if (m_index >= m_attackSamples)
                    {
                        m_output = 1f;
                        SetState(State.ADSR_ENV_DECAY);
                    }
                    else
                        m_output = (float)m_index / m_attackSamples;
                    break;
                case State.ADSR_ENV_DECAY:
                    m_index++;
                    // With sustain 0.5 and 4 decay samples the output is 0.875, 0.75 and 0.625,
                    // then 0.5, and sustain begins.
                    if (m_index >= m_decaySamples)
                    {
                        m_output = m_sustainLevel;
                        SetState(State.ADSR_ENV_SUSTAIN);
                    }
                    else
                        m_output = 1f - (1f - m_sustainLevel) * m_index / m_decaySamples;
                    break;
                case State.ADSR_ENV_SUSTAIN:
                    // The count keeps running during sustain so a subclass can time how long
                    // sustain has lasted.
                    m_index++;
                    m_output = m_sustainLevel;
                    break;
                case State.ADSR_ENV_RELEASE:
                    m_index++;
                    // From a release level of 0.5 over 4 samples the output is 0.375, 0.25 and
                    // 0.125, then 0, and the envelope goes idle.
                    if (m_index >= m_releaseSamples)
                    {
                        m_output = 0f;
                        SetState(State.ADSR_ENV_IDLE);
                    }
                    else
                        m_output = m_releaseLevel * (1f - (float)m_index / m_releaseSamples);
                    break;
            }
            // In idle no case matches, so the last output repeats; that value is 0 after a release
            // or after Reset.
            return m_output;
        }

        public event Patch.PatchEventHandler ADSREvent;

        public void SetEventHandler(string name, Patch.PatchEventHandler handler)
        {
            // Handlers add up across calls, while Name keeps only the last name given.
            ADSREvent += handler;
            Name = name;
        }

        /// <summary>
        /// Raises "new segment" with the new state, or "finished" when the envelope falls idle.
        /// </summary>
        protected void SetState(State state)
        {
            m_state = state;
            // Every segment starts counting from 0, and the ratios in Process depend on that.
            m_index = 0;
            if (ADSREvent != null)
            {
                ADSREvent(this, new Patch.PatchEventArgs(Name, state == State.ADSR_ENV_IDLE ? "finished" : "new segment", state));
            }
        }
    }
}
