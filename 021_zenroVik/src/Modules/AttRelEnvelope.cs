/*
 * Smooths a level with separate attack and release speeds. Each sample goes to one of two one-pole
 * EnvelopeDetector instances: the attack detector while the input is above the running state, the
 * release detector otherwise. The state belongs to the caller and is passed by reference, so the
 * object keeps only the two time constants and the sample rate.
 */
namespace zenroVik.Modules
{
    public class AttRelEnvelope
    {
        protected const double DC_OFFSET = 1.0E-25;     // Add to state to avoid denormals

        EnvelopeDetector attack,    // Envelopes
                       release;
 
        public AttRelEnvelope(double att_ms, double rel_ms, double sampleRate)
        {
            attack = new EnvelopeDetector(att_ms, sampleRate);
            release = new EnvelopeDetector(rel_ms, sampleRate);
        }

        public double Attack
        {
            get { return attack.TimeConstant; }
            set { attack.TimeConstant = value; }
        }

        public double Release
        {
            get { return release.TimeConstant; }
            set { release.TimeConstant = value; }
        }

        public double SampleRate
        {
            get { return attack.SampleRate; }
            // The getter reads only the attack detector. The setter puts both detectors on the
            // same rate, and each one recomputes its coefficient.
            set { attack.SampleRate = release.SampleRate = value; }
        }

        public void Run(double inValue, ref double state)
        {
            if (inValue > state)
            {
                attack.run(inValue, ref state);
            }
            else
            {
                release.run(inValue, ref state);
            }
        }
    }
}
