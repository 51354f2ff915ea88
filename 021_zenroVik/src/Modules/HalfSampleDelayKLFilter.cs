/*
 * Simulates an acoustic tube as a chain of Kelly-Lochbaum scattering junctions. Section areas set
 * through the radius methods give the reflection coefficients r. Tick pushes one input sample
 * through the forward and backward wave arrays held in State, reflecting at the glottal end and
 * the lip end. Arrays are sized at construction to twice the requested section count, so setEnd
 * can later use more sections without reallocating.
 */
using System;


namespace zenroVik.Modules
{
    /// <summary>
    /// Represents kellyLochbaum scattering with delay that models waveguide at half-sample
    /// steps which requires fewer delays at corresponding points in waveguide yielding 
    /// smaller description of the acoustic tube [Liljencrants, Drioli].
    /// </summary>
    public class HalfSampleDelayKLFilter
    {
        protected HalfSampleDelayKLFilter.State state;
        private double[] r;
        protected float srate;

        /// <summary>
        /// Every area starts at 1, so all reflection coefficients start at 0 and the tube is
        /// uniform until radii are set.
        /// </summary>
        protected void allocate()
        {
            state.area = new double[state.nTubeSections];
            r = new double[state.nTubeSections - 1];

            state.f = new double[state.nTubeSections];
            state.b = new double[state.nTubeSections];

            for (int i = 0; i < state.nTubeSections; i++)
                state.area[i] = 1.0;
            computeReflectionCoeff();
        }

        public void resetFilter()
        {
            for (int i = 0; i < state.nTubeSections; i++)
            {
                state.f[i] = 0.0;
                state.b[i] = 0.0;
            }
        }

        /// <summary>
        /// An end above capacity is clamped to capacity. An end of 2 or less, or one equal to the
        /// current count, leaves the used count unchanged. Coefficients are recomputed in every
        /// case.
        /// </summary>
        public void setEnd(int end)
        {
            if (end > state.nTubeSections)
                state.nSectionsUsed = state.nTubeSections;
            else if (end > 2 && end != state.nSectionsUsed)
                state.nSectionsUsed = end;
            computeReflectionCoeff();
        }

        protected void computeReflectionCoeff()
        {
            // Each coefficient is (A_i - A_{i+1}) / (A_i + A_{i+1}); areas 1 and 4 give -3/5 =
            // -0.6, and equal areas give 0.
            for (int i = 0; i < state.nSectionsUsed - 1; i++)
            {
                r[i] = (state.area[i] - state.area[i + 1]) / (state.area[i] + state.area[i + 1]);
            }
            // Junctions beyond the used sections are zeroed so that values left from a longer tube
            // do not linger.
            for (int i = state.nSectionsUsed; i < state.nTubeSections - 1; i++)
            {
                r[i] = 0.0;
            }
        }

        public void setGlottalReflectionCoeff(double val)
        {
            state.glottalRefl = val;
        }

        public void setLipReflectionCoeff(double val)
        {
            // The value is stored negated, so passing 0.99 gives the default -0.99, an inverting
            // reflection at the open end.
            state.lipRefl = -val;
        }

        public void setDampingCoeff(double val)
        {
            state.dampingCoeff = val;
        }

        /// <summary>
        /// The order matters: allocate must create the arrays before setEnd and resetFilter touch
        /// them.
        /// </summary>
        public HalfSampleDelayKLFilter(float srate, int nTubeSections)
        {
            state = new HalfSampleDelayKLFilter.State();
            this.srate = srate;
            this.state.nTubeSections = nTubeSections * 2; // Double-sampled
            this.state.nSectionsUsed = nTubeSections;
            allocate();    // Does everything
            setEnd(state.nSectionsUsed);
            resetFilter();
        }

        public HalfSampleDelayKLFilter()
        {

        }

        public void setCylinderRadius(int k, double r)
        {
            // The squared radius stands in for the area; the factor pi cancels in the reflection
            // ratio.
            state.area[k] = r * r;    // Force areas to avoid sqrt
            computeReflectionCoeff();
        }

        public void setAllCylinderRadii(double[] r)
        {
            for (int i = 0; i < state.nSectionsUsed; i++)
                state.area[i] = r[i] * r[i];
            computeReflectionCoeff();
        }

        public float Tick(float input)
        {
            double delta;
            int end = state.nSectionsUsed - 1;
            double damp = state.dampingCoeff;
            // With an even section count the last junction index is used - 1. An odd count adds
            // one more so that the alternating passes cover the final junction.
            if (state.nSectionsUsed % 2 == 1)
            {
                // Doing this opens better potentialities of control.
                end++;
            }

            // This avoids dereferencing
            double[] f = state.f;
            double[] b = state.b;
            // Input enters scaled by the first area, plus the glottal reflection of the returning
            // backward wave.
            f[0] = input / state.area[0] + state.glottalRefl * b[0];
            int i;
            // Junctions are updated in two interleaved passes, odd then even; with 4 sections, the
            // first pass does junction 1 and the second does junctions 0 and 2. Each junction
            // scatters by r[i] and multiplies both outgoing waves by the damping coefficient.
            for (i = 1; i < end - 1; i += 2)
            {
                delta = r[i] * (f[i] - b[i + 1]);
                f[i + 1] = damp * (f[i] + delta);
                b[i] = damp * (b[i + 1] + delta);
            }
            for (i = 0; i < end; i += 2)
            {
                delta = r[i] * (f[i] - b[i + 1]);
                f[i + 1] = damp * (f[i] + delta);
                b[i] = damp * (b[i + 1] + delta);
            }
            // The lip end reflects the forward wave back, and the output is the sum of both waves
            // there.
            b[state.nSectionsUsed - 1] = state.lipRefl * f[state.nSectionsUsed - 1];
            float output = (float)(f[state.nSectionsUsed - 1] + b[state.nSectionsUsed - 1]);
            return output;

        }

        public class State
        {
            public int nTubeSections;
            public int nSectionsUsed;
            public double[] area;    // Areas at section endpoints
            public double[] f;
            public double[] b;    // Forward/Backward delays
            public double glottalRefl = 0.99;    // Glottal reflection & termination.
            public double lipRefl = -0.99;	// Lip reflection & termination.
            public double dampingCoeff = 1.0;
        }
    }
}
