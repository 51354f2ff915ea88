/*
 * Runs four cascaded nonlinear one-pole stages with tanh saturation, with resonance fed back from
 * the last stage to the input. All stage states are updated only after the new output has been
 * computed.
 */
using System;

namespace zenroVik.Modules
{
    public class MoogFilter
    {
        public MoogFilter()
        {
            m_freq = 0;
            m_res = 0;

            v = 2;
            ya1 = 0;
            wa1 = 0;           
            yb1 = 0;
            wb1 = 0;
            yc1 = 0;
            wc1 = 0;
            yd1 = 0;
            
        }

        public float Cutoff
        {
            set
            {
                m_freq = value;
            }
            get
            {
                return m_freq;
            }
        }

        public float Resonance
        {
            set
            {
                m_res = value;
            }
            get
            {
                return m_res;
            }
        }

        public float Tick(float input)
        {
        double  inp = input;
        // Cutoff is a fraction of the sample rate: wc = 1 - exp(-2π·Cutoff). Cutoff is 0 after
        // construction, which gives wc = 0 and a silent output until it is set.
        double  wc = 1 - Math.Exp(-2 * Math.PI * m_freq);

        // Resonance subtracts 4 × Resonance times the previous output from the input, and v = 2
        // scales every tanh argument.
        double xa = ya1 + v * wc * (Math.Tanh((inp - 4f * m_res * yd1) / v) - wa1);
        // Stage outputs are rounded to float precision before being stored.
        double wa = (float) Math.Tanh(xa/v);

        double xb = yb1 + v * wc * (wa - wb1);
        double wb = (float) Math.Tanh(xb/v);

        double xc = yc1 + v * wc * (wb - wc1);
        double wcStage = (float) Math.Tanh(xc/v);

        double xd = yd1 + v * wc * (wcStage - Math.Tanh(yd1/v));
        
        float output = (float)xd;

        ya1 = xa;
        wa1 = wa;
        yb1 = xb;
        wb1 = wb;
        yc1 = xc;
        wc1 = wcStage;
        yd1 = xd;

        return output;
      }

        #region Private, inner

        private float m_freq;
        private float m_res;

        private double v;
        private double ya1;
        private double wa1;
        private double yb1;
        private double wb1;
        private double yc1;
        private double wc1;
        private double yd1;

        #endregion

    }
}
