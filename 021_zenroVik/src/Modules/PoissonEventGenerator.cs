/*
 * Draws exponentially distributed intervals, the gaps of a Poisson process, from one Random shared
 * by all instances. Each constructor replaces that Random, so the most recently constructed
 * instance's seed applies to all.
 */
using System;

namespace zenroVik.Modules
{
    public class PoissonEventGenerator : IEventGenerator
    {
        static PoissonEventGenerator()
        {
        }
        private static Random m_random;

        public PoissonEventGenerator()
        {
            m_random = new Random();
        }

        /// <summary>
        /// Constructor which initializes the random number generator with a seed
        /// </summary>
        /// <param name="seed"></param>
        public PoissonEventGenerator(int seed)
        {
            m_random = new Random(seed);
        }

        public float NextInterval(float frequency)
        {
            float next = (float)m_random.NextDouble();
            float t = -1.0f / frequency;
            // spacing = -ln(U) / frequency, with mean 1/frequency; frequency 10 and U = 0.5 give
            // about 0.0693. U = 0 gives an infinite interval.
            float spacing = t * (float)Math.Log(next);
            return spacing;
        }


    }
}
