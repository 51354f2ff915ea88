/*
 * White-noise source that returns uniform random values in [-1, 1) from its own Random instance.
 */
using System;

namespace zenroVik.Modules
{
    public class Noise
    {
        public Noise()
        {
        }

        private Random m_random = new Random();

        public float Tick()
        {
            return ((float)m_random.NextDouble() * 2.0f) - 1.0f;
        }
    }
}
