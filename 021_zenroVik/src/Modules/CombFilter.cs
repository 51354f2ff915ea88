/*
 * Runs a feedback comb filter over a circular buffer supplied by the caller, with a one-pole
 * lowpass in the feedback path. SetBuffer must be called before Tick or Mute, and the size set
 * there is the delay in samples.
 */
namespace zenroVik.Modules
{
    public class CombFilter
    {
        public float Feedback {
            get {
                return feedback;
            }
            set {
                feedback = value;
            }
        }

        public float Damping {
            get {
                return damp1;
            }
            set {
                damp1 = value;
                // damp1 weights the previous filter value and damp2 weights the new delayed
                // sample. Damping 0 gives no smoothing, and values near 1 darken the feedback.
                damp2 = 1.0f - value;
            }
        }

        public CombFilter() {
            filterstore = 0;
            bufidx = 0;
        }

        public void SetBuffer(float [] buf, int size) {
            buffer = buf;
            bufsize = size;
        }

        public void Mute() {
            for(int i=0; i<bufsize; i++) 
                buffer[i] = 0;
            filterstore = 0;
        }

        public float Tick(float input) {
            float output;
            // The sample read here is the one written bufsize ticks ago. The newly written value
            // is the input plus the lowpassed delay output times Feedback.
            output = buffer[bufidx];
            output = ModulesUtils.Undenormalise(output);
            filterstore = output*damp2 + filterstore*damp1;
            filterstore = ModulesUtils.Undenormalise(filterstore);
            buffer[bufidx] = input + (filterstore*feedback);
            if(++bufidx>=bufsize) bufidx = 0;
            return output;
        }

        private float feedback;
        private float filterstore;
        private float damp1;
        private float damp2;
        private float [] buffer;
        private int bufsize;
        private int bufidx;
    }
}
