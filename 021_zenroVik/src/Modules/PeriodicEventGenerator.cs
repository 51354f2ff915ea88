namespace zenroVik.Modules
{
    using System;
    using System.Linq;

    public class PeriodicEventGenerator : IEventGenerator
    {
        static PeriodicEventGenerator()
        {
        }
        /// <summary>
        /// Static: every constructor replaces the one generator shared by all instances.
        /// </summary>
        private static Random m_random;

        /// <summary>
        /// Variation for the period from 0 to 1, the more the variation is used the more the period can vary between 2 successive events.
        /// </summary>
        public float Variation
        {
            set
            {
                m_variation = value;
            }
            get
            {
                return m_variation;
            }
        }
        private float m_variation;

        /// <summary>
        ///  Default constructor
        /// </summary>
        public PeriodicEventGenerator()
        {
            m_random = new Random();
        }


        /// <summary>
        /// Constructor which initializes the random number generator with a seed
        /// </summary>
        /// <param name="seed"></param>
        public PeriodicEventGenerator(int seed)
        {
            m_random = new Random(seed);
        }

        /// <summary>
        /// Uniform spacing within period * (1 ± variation). Example: frequency 4 and variation 0.25
        /// give [0.1875, 0.3125]. Variation 0, the default, gives exactly the period.
        /// </summary>
        public float NextInterval(float frequency)
        {
            float period = 1.0f / frequency;
            float minPeriod = period - (period * m_variation);
            float maxPeriod = period + (period * m_variation);
            float spacing = minPeriod + (maxPeriod - minPeriod) * (float)m_random.NextDouble();
            return spacing;
        }
    }
}
