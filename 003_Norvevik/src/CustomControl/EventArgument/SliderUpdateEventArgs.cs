/*
 * Carries one slider update to event handlers. It holds the value parameter object and the current
 * random range minimum and maximum percentages. All three are fixed when the object is built and
 * are read back through get-only properties.
 */
using System;

namespace Norvevik.CustomControl.EventArgument
{
    public class SliderUpdateEventArgs : EventArgs
    {
        private Norvevik.CustomControl.ValueParameter.MRRSValueParameter m_parameter;

        private float m_currentRnadomRangeMinParcentage;
        private float m_currentRandomRangeMaxParcentage;

        public Norvevik.CustomControl.ValueParameter.MRRSValueParameter Parameter
        {
            get { return m_parameter; }
        }

        public float CurrentRandomRangeMinimumParcentage
        {
            get { return m_currentRnadomRangeMinParcentage; }
        }

        public float CurrentRandomRangeMaximumParcentage
        {
            get { return m_currentRandomRangeMaxParcentage; }
        }

        /// <summary>
        /// Stores the arguments exactly as given, with no range checks and no check that the
        /// minimum is below the maximum.
        /// </summary>
        public SliderUpdateEventArgs(Norvevik.CustomControl.ValueParameter.MRRSValueParameter parameter, float currentRRMinP, float currentRRMaxP)
        {
            m_parameter = parameter;
            m_currentRnadomRangeMinParcentage = currentRRMinP;
            m_currentRandomRangeMaxParcentage = currentRRMaxP;
        }
    }
}
