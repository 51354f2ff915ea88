/*
 * One-pole smoother that moves a caller-owned state toward each input by a fixed fraction per
 * sample. The coefficient comes from a time constant in milliseconds and the sample rate, and is
 * recomputed whenever either one changes.
 */
using System;

namespace zenroVik.Modules
{
    public class EnvelopeDetector 
    {
        double sampleRate;      // what it sounds like
        double ms,              // Time constant
               coeff;   

        public EnvelopeDetector() : this(1.0, (double)Settings.SampleRate)
        {
        }

        public EnvelopeDetector(double ms, double sampleRate)
        {
            this.sampleRate = sampleRate;
            this.ms = ms;        
            setCoef();
        }

        public double TimeConstant
        {
            get { return ms; }
            set { ms = value; setCoef(); }
        }
        public double SampleRate
        {
            get { return sampleRate; }
            set { sampleRate = value; setCoef(); }
        }
        public void run(double inValue, ref double state)
        {

            state = inValue + coeff * (state - inValue);
        }

        private void setCoef()
        {
            // Example: 10 ms at 48000 Hz spans 480 samples, so coeff = exp(-1/480) ≈ 0.9979. A 0
            // ms constant gives coeff 0, and the state jumps straight to the input.
            coeff = System.Math.Exp(-1.0 / (0.001 * ms * sampleRate));
        }
    }
}
