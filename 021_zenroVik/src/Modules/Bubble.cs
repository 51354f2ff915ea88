/*
 * Synthesizes one decaying sine burst whose pitch glides upward. The radius sets the start
 * frequency and the decay rate. Each Tick advances a sample counter until the amplitude falls
 * below a floor, and after that it outputs silence.
 */
using System;

namespace zenroVik.Modules
{
    public class Bubble
    {
        private float r;
        private float f0;
        private float d;
        private float rising;

        private uint ticks;

        private bool bDone;
        public bool Done
        {
            get { return bDone; }
            set { bDone = value; }
        }

        private float damping;
        private float dampingScale;

        public Bubble(float radius, float rise)
        {
            r = radius;
            f0 = 3.0f / r;
            // The decay rate grows as the radius shrinks: for r = 0.001, d ≈ 130 + 0.0072·31623 ≈
            // 358, and f0 = 3000.
            d = (0.13f / r) + (0.0072f * (float)Math.Pow(r, -1.5));
            rising = 2.0f * rise;

            ticks = 0;

            bDone = false;

            damping = 1.0f;
            // This per-sample multiplier makes damping follow exp(-d·t). With d ≈ 358 it reaches
            // the 0.00001 floor after about ln(100000)/358 ≈ 0.032 s.
            dampingScale = (float)Math.Exp(-d / Settings.SampleRate);
        }

        public float Tick()
        {
            if (!bDone)
            {
                float time = (float)ticks / Settings.SampleRate;             

                float freq = f0 * (1.0f + (rising * time));
                float signal = 0.01f * (float)Math.Sin(2.0f * Math.PI * freq * time) * damping;

                ticks++;

                // protection
                if (damping < 0.00001f)
                {
                    // The sample computed on this tick is still returned; only later calls return
                    // zero.
                    bDone = true;
                }

                damping *= dampingScale;

                return signal * 2.0f;
            }
            else
            {
                return 0.0f;
            }
        }
    }
}
