/*
 * Produces a bounded random control signal in [0, 1]. Every period ticks it picks a new target a
 * random step away from the current value. Tick then either holds the current value or ramps
 * linearly toward the target. A target that would leave the range is reflected back by taking the
 * opposite step instead.
 */
using System;

namespace zenroVik.Modules
{
    public class DrunkenWalk
    {
        public enum Interpolation
        {
            None,
            Linear
        };

        private bool m_bStarted;
        private float m_currentValue;
        private float m_nextValue;
        private float m_minStep;
        private float m_maxStep;
        private uint m_period;
        private uint m_index;
        private Interpolation m_interpolation;
        private Random m_random = new Random();

        public DrunkenWalk(float start, float minStep, float maxStep, uint period, Interpolation interpolation)
        {
            // The constructor requires minStep ≤ maxStep, both in [0, 1], maxStep above zero,
            // period of at least 1 and start in [0, 1]; any violation throws a plain Exception.
            if (minStep > maxStep) throw new Exception("minStep must be greater than or equal to maxStep");
            if (minStep < 0.0f || maxStep < 0.0f || minStep > 1.0f || maxStep > 1.0f) throw new Exception("minStep and maxStep must be in the range [0...1]");
            if (maxStep == 0.00f) throw new Exception("maxStep must be greater than 0");
            if (period < 1) throw new Exception("period must be positive and not zero");
            if (start < 0.0f || start > 1.0f) throw new Exception("start must be in the range [0...1]");

            m_currentValue = start;
            m_minStep = minStep;
            m_maxStep = maxStep;
            m_period = period;
            m_bStarted = false;
            m_index = 0;
            m_interpolation = interpolation;            
        }
        
        public float Tick()
        {
            // The first call returns the start value unchanged, draws the first target and sets
            // the index to 1, so the ramp goes on from its second step.
            if (!m_bStarted)
            {
                m_bStarted = true;
                m_index++;
                m_nextValue = GetNextValue();
                return m_currentValue;
            }
            
            float value = 0.0f;
            if (m_interpolation == Interpolation.Linear)
            {
                // Example with period 4, moving from 0.5 to a target of 0.7: successive calls
                // return 0.5, 0.55, 0.6, 0.65, then 0.7 once the target has become current.
                value = m_currentValue + (m_nextValue - m_currentValue) * (float)m_index / (float)m_period;
            }
            else
            {
                value = m_currentValue;
            }

            m_index++;
            // At the end of a period the target becomes the current value and a fresh target is
            // drawn, so the ramp continues without a jump.
            if (m_index >= m_period)
            {
                m_currentValue = m_nextValue;
                m_nextValue = GetNextValue();
                m_index = 0;
            }
            return value;
        }

        private float GetNextValue()
        {
            // get the current value
            float nextValue = m_currentValue;

            // calculate the step size, choose random floating-point number 
            // in the range [m_minStep...m_maxStep]
            float step = m_minStep + ((m_maxStep - m_minStep) * (float)m_random.NextDouble());

            // go up or down by step size
            int direction = m_random.Next(2);
            // A coin flip picks the direction. For example, from 0.9 an upward step of 0.2
            // overshoots to 1.1 and is turned into 0.7.
            if (direction == 0)
            {
                nextValue += step;
                if (nextValue > 1.0f)
                {
                    // reflect off the boundary
                    nextValue -= (step * 2.0f);
                }
            }
            else
            {
                nextValue -= step;
                if (nextValue < 0.0f)
                {
                    // reflect off the boundary
                    nextValue += (2.0f * step);
                }
            }

            return nextValue;
        }

    }
}
