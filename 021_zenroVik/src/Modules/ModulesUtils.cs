/*
 * Two small numeric helpers. One flushes subnormal floats to zero by testing the IEEE 754 exponent
 * bits. The other draws an exponentially distributed interval with mean 1/frequency, by inverse
 * transform of a uniform sample.
 */
using System;

namespace zenroVik.Modules
{
    public static class ModulesUtils
    {
        public static unsafe float Undenormalise(float sample)
        {           
            if (((*(uint*)&sample) & 0x7f800000) == 0)
                sample = 0.0f;
            return sample;
        }

        public static float NextInterval(ref Random random, float frequency)
        {
            float D = (float)random.NextDouble();
            float K = -1.0f / frequency;
            float nextInterval = K * (float)Math.Log(D);

            return nextInterval;
        }
    }
}
