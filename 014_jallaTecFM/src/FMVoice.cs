/*
 * Renders one note of a six-operator FM synth into an interleaved stereo float buffer. Init takes
 * the FMPatch and fixes the note length in frames. Start then reads pitch and velocity and keys on
 * the patch's twenty envelopes. Process ticks every envelope once per frame, maps the frequency
 * envelopes into each operator's min–max range, and combines six sine operators according to the
 * patch's algorithm number 1 to 32. The result is scaled by patch gain and velocity, panned with a
 * quadratic -3 dB curve, and added onto the buffer. A "sound finished" event is raised on the
 * patch at the end, and a per-voice feedback value carries one operator's output from each frame
 * to the next.
 */
using System;
using System.Linq;
using zenroVik;
using System.Diagnostics;

namespace jallaTec.FM
{
    /// <summary>
    /// Two-state flag with the default underlying values, Off as 0 and On as 1.
    /// </summary>
    public enum Switch
    {
        Off,
        On
    }

    /// <summary>
    /// Voice that synthesizes one note of an FMPatch; Init must run before Start and Process, since
    /// every other method reaches the patch through m_patch.
    /// </summary>
    public class FMVoice : Voice
    {
        /// <summary>
        /// Length of the note in sample frames, set in Init from the patch duration; for example 2
        /// seconds at a sample rate of 48000 gives 96000.
        /// </summary>
        int m_numSamples;
        /// <summary>
        /// Frames rendered since Start, used both as the time base of every operator's phase and to
        /// detect the end. It keeps counting past m_numSamples, so the end check in Process matches
        /// on one frame only.
        /// </summary>
        uint m_index;

        /// <summary>
        /// Linear gain from the "Velocity" start parameter, multiplied into every output sample; it
        /// stays 1.0 until Start overwrites it.
        /// </summary>
        float m_startVelocity = 1.0f;
        /// <summary>
        /// Pitch offset in cents from the "Pitch" start parameter, added to the patch tuning in
        /// Process; a value of 1200 raises every operator by one octave.
        /// </summary>
        float m_startPitch;
        /// <summary>
        /// Multiplier on all six modulation index envelopes. It starts at 1.0 and is not reassigned
        /// in this class, so index values pass through unchanged.
        /// </summary>
        float m_indexScale = 1.0f;

        /// <summary>
        /// Output of the feedback operator from the previous frame, which enters that operator's
        /// phase on the next frame. Start resets it to 0 so a new note does not inherit the
        /// previous note's state.
        /// </summary>
        float m_feedback;

        /// <summary>
        /// The patch from this voice's Init. Voices of the same patch share its envelopes, so
        /// every voice that ticks them advances the same envelope state.
        /// </summary>
        FMPatch m_patch = null;

        /// <summary>
        /// Target level in dB of each side when the pan sits in the middle.
        /// </summary>
        static float PAN_LAW_ATTENUATION = -3;

        /// <summary>
        /// Quadratic coefficient of the pan curve, chosen so the gain is 0 at one end, 1 at the
        /// other and 10^(-3/20) at the centre. Solving a*0.25 + (1-a)*0.5 = g gives a = 2 - 4g;
        /// with g ≈ 0.708 this is about -0.832.
        /// </summary>
        static float m_panScale = 2.0f - 4.0f * (float)Math.Pow(10.0, PAN_LAW_ATTENUATION / 20.0);

        /// <summary>
        /// Stores the patch and sizes the note. The cast throws InvalidCastException if the patch
        /// is not an FMPatch.
        /// </summary>
        public override void Init(Patch patch)
        {
            m_patch = (FMPatch)patch;
            // The product is truncated to whole frames, so 0.5 s at 44100 gives 22050, and a zero
            // duration gives a note of no frames.
            m_numSamples = (int)(Settings.SampleRate * m_patch.Duration);
        }

        /// <summary>
        /// Reads the per-note parameters and keys on the patch envelopes; it must follow Init,
        /// because every step goes through m_patch.
        /// </summary>
        public override void Start(StartVoiceParams startParams)
        {
            object param;

            // Both keys must exist and hold boxed floats. A missing key leaves param null and the
            // unboxing cast throws NullReferenceException; a boxed double or int throws
            // InvalidCastException.
            startParams.StartParameters.TryGetValue("Pitch", out param);
            m_startPitch = (float)param;
            startParams.StartParameters.TryGetValue("Velocity", out param);
            m_startVelocity = (float)param;

            // Resetting the counter restarts every operator's phase at 0 and reopens the frame
            // range that Process synthesizes.
            m_index = 0;
            m_feedback = 0.0f;

            // Keys on twenty envelopes: amplitude, modulation index and frequency for each of the
            // six operators, plus feedback and pan.
            m_patch.Osc1AmpEnvelope.KeyOn = true;
            m_patch.Osc1ModIndexEnvelope.KeyOn = true;
            m_patch.Osc1FreqEnvelope.KeyOn = true;
            m_patch.Osc2AmpEnvelope.KeyOn = true;
            m_patch.Osc2ModIndexEnvelope.KeyOn = true;
            m_patch.Osc2FreqEnvelope.KeyOn = true;
            m_patch.Osc3AmpEnvelope.KeyOn = true;
            m_patch.Osc3ModIndexEnvelope.KeyOn = true;
            m_patch.Osc3FreqEnvelope.KeyOn = true;
            m_patch.Osc4AmpEnvelope.KeyOn = true;
            m_patch.Osc4ModIndexEnvelope.KeyOn = true;
            m_patch.Osc4FreqEnvelope.KeyOn = true;
            m_patch.Osc5AmpEnvelope.KeyOn = true;
            m_patch.Osc5ModIndexEnvelope.KeyOn = true;
            m_patch.Osc5FreqEnvelope.KeyOn = true;
            m_patch.Osc6AmpEnvelope.KeyOn = true;
            m_patch.Osc6ModIndexEnvelope.KeyOn = true;
            m_patch.Osc6FreqEnvelope.KeyOn = true;
            m_patch.FeedbackEnvelope.KeyOn = true;
            m_patch.PanEnvelope.KeyOn = true;

            // Each envelope receives the same Duration that Init used to compute m_numSamples.
            m_patch.Osc1AmpEnvelope.Duration = m_patch.Duration;
            m_patch.Osc1ModIndexEnvelope.Duration = m_patch.Duration;
            m_patch.Osc1FreqEnvelope.Duration = m_patch.Duration;
            m_patch.Osc2AmpEnvelope.Duration = m_patch.Duration;
            m_patch.Osc2ModIndexEnvelope.Duration = m_patch.Duration;
            m_patch.Osc2FreqEnvelope.Duration = m_patch.Duration;
            m_patch.Osc3AmpEnvelope.Duration = m_patch.Duration;
            m_patch.Osc3ModIndexEnvelope.Duration = m_patch.Duration;
            m_patch.Osc3FreqEnvelope.Duration = m_patch.Duration;
            m_patch.Osc4AmpEnvelope.Duration = m_patch.Duration;
            m_patch.Osc4ModIndexEnvelope.Duration = m_patch.Duration;
            m_patch.Osc4FreqEnvelope.Duration = m_patch.Duration;
            m_patch.Osc5AmpEnvelope.Duration = m_patch.Duration;
            m_patch.Osc5ModIndexEnvelope.Duration = m_patch.Duration;
            m_patch.Osc5FreqEnvelope.Duration = m_patch.Duration;
            m_patch.Osc6AmpEnvelope.Duration = m_patch.Duration;
            m_patch.Osc6ModIndexEnvelope.Duration = m_patch.Duration;
            m_patch.Osc6FreqEnvelope.Duration = m_patch.Duration;
            m_patch.FeedbackEnvelope.Duration = m_patch.Duration;
            m_patch.PanEnvelope.Duration = m_patch.Duration;
        }

        /// <summary>
        /// Has no body; all per-frame values are computed inside Process.
        /// </summary>
        public override void UpdateInternals()
        {
        }

        /// <summary>
        /// Renders from frame offset to the end of the buffer, treating data as interleaved left
        /// and right pairs, so 1024 floats hold 512 frames. Results are added with +=, so existing
        /// buffer contents and other voices mix in.
        /// </summary>
        public override void Process(uint offset, ref float[] data, int channels)
        {
            int i;
            //add silence before sound start
            for (i = 0; i < offset; i++)
            {
                // Adding zero leaves the frames before offset as they were; only frames from
                // offset onward receive this voice's sound.
                data[i * 2] += 0;
                data[i * 2 + 1] += 0;
            }

            // Total tuning in cents is the patch tuning plus the start pitch.
            float tuning = m_patch.MainTuning;
            tuning += m_startPitch;

            // 2^(tuning/1200) turns cents into a frequency ratio, and dividing by the sample rate
            // turns Hz into cycles per frame. With tuning 0 at 44100, a 441 Hz operator advances
            // 0.01 cycles per frame. It is computed once per call, so a tuning change takes effect
            // at the next buffer.
            float conversionRate = (float)(Math.Pow(2.0, tuning / 1200.0)) / Settings.SampleRate;

            for (i = (int)offset; i < data.Length / 2; i++)
            {
                // Frames below m_numSamples are synthesized; after that the voice only counts. The
                // uint counter and int length compare as long, so a negative length synthesizes
                // nothing.
                if (m_index < m_numSamples)
                {
                    // Every one of the twenty envelopes is ticked exactly once per synthesized
                    // frame, in this fixed order.
                    float amp1 = m_patch.Osc1AmpEnvelope.Tick();
                    float modIndex1 = m_patch.Osc1ModIndexEnvelope.Tick() * m_indexScale;
                    float freq1 = m_patch.Osc1FreqEnvelope.Tick();

                    float amp2 = m_patch.Osc2AmpEnvelope.Tick();
                    float modIndex2 = m_patch.Osc2ModIndexEnvelope.Tick() * m_indexScale;
                    float freq2 = m_patch.Osc2FreqEnvelope.Tick();

                    float amp3 = m_patch.Osc3AmpEnvelope.Tick();
                    float modIndex3 = m_patch.Osc3ModIndexEnvelope.Tick() * m_indexScale;
                    float freq3 = m_patch.Osc3FreqEnvelope.Tick();

                    float amp4 = m_patch.Osc4AmpEnvelope.Tick();
                    float modIndex4 = m_patch.Osc4ModIndexEnvelope.Tick() * m_indexScale;
                    float freq4 = m_patch.Osc4FreqEnvelope.Tick();

                    float amp5 = m_patch.Osc5AmpEnvelope.Tick();
                    float modIndex5 = m_patch.Osc5ModIndexEnvelope.Tick() * m_indexScale;
                    float freq5 = m_patch.Osc5FreqEnvelope.Tick();

                    float amp6 = m_patch.Osc6AmpEnvelope.Tick();
                    float modIndex6 = m_patch.Osc6ModIndexEnvelope.Tick() * m_indexScale;
                    float freq6 = m_patch.Osc6FreqEnvelope.Tick();

                    float feedback = m_patch.FeedbackEnvelope.Tick();
                    float pan = m_patch.PanEnvelope.Tick();
                    
                    //Ensure frequencies are correct wrt min & max frequency parameters
                    float finalFreq1 = Math.Min(m_patch.Osc1MinFreq, m_patch.Osc1MaxFreq) + freq1 * Math.Abs(m_patch.Osc1MaxFreq - m_patch.Osc1MinFreq);
                    // The envelope value interpolates between the two bounds, whichever order they
                    // are given in. With MinFreq 100, MaxFreq 500 and an envelope value of 0.25,
                    // the result is 100 + 0.25*400 = 200 Hz; swapping the bounds gives the same
                    // 200.
                    float finalFreq2 = Math.Min(m_patch.Osc2MinFreq, m_patch.Osc2MaxFreq) + freq2 * Math.Abs(m_patch.Osc2MaxFreq - m_patch.Osc2MinFreq);
                    float finalFreq3 = Math.Min(m_patch.Osc3MinFreq, m_patch.Osc3MaxFreq) + freq3 * Math.Abs(m_patch.Osc3MaxFreq - m_patch.Osc3MinFreq);
                    float finalFreq4 = Math.Min(m_patch.Osc4MinFreq, m_patch.Osc4MaxFreq) + freq4 * Math.Abs(m_patch.Osc4MaxFreq - m_patch.Osc4MinFreq);
                    float finalFreq5 = Math.Min(m_patch.Osc5MinFreq, m_patch.Osc5MaxFreq) + freq5 * Math.Abs(m_patch.Osc5MaxFreq - m_patch.Osc5MinFreq);
                    float finalFreq6 = Math.Min(m_patch.Osc6MinFreq, m_patch.Osc6MaxFreq) + freq6 * Math.Abs(m_patch.Osc6MaxFreq - m_patch.Osc6MinFreq);

                    //Apply the conversion rate to convert frequency to samples
                    finalFreq1 *= conversionRate;
                    // Each frequency, now in cycles per frame, is clamped to 0..1. A value of 0
                    // stops the operator's own phase advance, leaving only its modulation input in
                    // the sine.
                    if (finalFreq1 < 0) finalFreq1 = 0;
                    if (finalFreq1 > 1) finalFreq1 = 1;
                    finalFreq2 *= conversionRate;
                    if (finalFreq2 < 0) finalFreq2 = 0;
                    if (finalFreq2 > 1) finalFreq2 = 1;
                    finalFreq3 *= conversionRate;
                    if (finalFreq3 < 0) finalFreq3 = 0;
                    if (finalFreq3 > 1) finalFreq3 = 1;
                    finalFreq4 *= conversionRate;
                    if (finalFreq4 < 0) finalFreq4 = 0;
                    if (finalFreq4 > 1) finalFreq4 = 1;
                    finalFreq5 *= conversionRate;
                    if (finalFreq5 < 0) finalFreq5 = 0;
                    if (finalFreq5 > 1) finalFreq5 = 1;
                    finalFreq6 *= conversionRate;
                    if (finalFreq6 < 0) finalFreq6 = 0;
                    if (finalFreq6 > 1) finalFreq6 = 1;

                    // The phase ramp m_index * 2π is shared by all operators, and each multiplies
                    // it by its cycles per frame. At 0.01 cycles per frame, 100 frames give 2π,
                    // one full cycle.
                    float pi = (float)m_index * 2 * (float)Math.PI;
                    float ret = 0;

                    // The feedback envelope value, scaled by FeedbackScale, becomes the gain on
                    // the previous frame's feedback output inside the feedback operator's phase.
                    feedback *= m_patch.FeedbackScale;

                    //switch between algorithms
                    switch (m_patch.Algorithm)
                    {
                        // Every term has the form amp*modIndex*sin(freq*phase + input), so
                        // carriers and modulators both scale by their amplitude and index
                        // envelopes. Each case first updates m_feedback, then sums carrier terms
                        // into ret with modulators nested in carrier phases. An Algorithm outside
                        // 1..32 matches no case: ret stays 0 and m_feedback is unchanged, while
                        // envelopes and m_index still advance.
                        case 1:
                            // Operator 6 feeds back on itself through the feedback gain. Its new
                            // output modulates 5, which modulates 4, which modulates carrier 3;
                            // operator 2 modulates carrier 1.
                            m_feedback = (float)(amp6 * modIndex6 * Math.Sin(finalFreq6 * pi + feedback * m_feedback));
                            ret = amp1 * modIndex1 * (float)Math.Sin(finalFreq1 * pi + amp2 * modIndex2 * (float)Math.Sin(finalFreq2 * pi)) + amp3 * modIndex3 * (float)Math.Sin(finalFreq3 * pi + amp4 * modIndex4 * (float)Math.Sin(finalFreq4 * pi + amp5 * modIndex5 * (float)Math.Sin(finalFreq5 * pi + m_feedback)));
                            break;
                        case 2:
                            // Same two stacks as case 1, but operator 2 carries the self-feedback
                            // into carrier 1, and operator 6 at the bottom of the 3-4-5-6 chain
                            // has none.
                            m_feedback = (float)(amp2 * modIndex2 * Math.Sin(finalFreq2 * pi + feedback * m_feedback));
                            ret = amp1 * modIndex1 * (float)Math.Sin(finalFreq1 * pi + m_feedback) + amp3 * modIndex3 * (float)Math.Sin(finalFreq3 * pi + amp4 * modIndex4 * (float)Math.Sin(finalFreq4 * pi + amp5 * modIndex5 * (float)Math.Sin(finalFreq5 * pi + amp6 * modIndex6 * (float)Math.Sin(finalFreq6 * pi))));
                            break;
                        case 3:
                            // Two three-operator stacks: 1 modulated by 2 modulated by 3, and 4
                            // modulated by 5 modulated by the self-feedback operator 6.
                            m_feedback = (float)(amp6 * modIndex6 * Math.Sin(finalFreq6 * pi + feedback * m_feedback));
                            ret = amp1 * modIndex1 * (float)Math.Sin(finalFreq1 * pi + amp2 * modIndex2 * (float)Math.Sin(finalFreq2 * pi + amp3 * modIndex3 * (float)Math.Sin(finalFreq3 * pi))) + amp4 * modIndex4 * (float)Math.Sin(finalFreq4 * pi + amp5 * modIndex5 * (float)Math.Sin(finalFreq5 * pi + m_feedback));
                            break;
                        case 4:
                            // Here m_feedback stores the output of the whole 4-5-6 chain. On the
                            // next frame that value enters operator 6's phase without the feedback
                            // envelope gain, and the chain output is added directly as a carrier
                            // beside the 1-2-3 stack.
                            m_feedback = (float)(amp4 * modIndex4 * (float)Math.Sin(finalFreq4 * pi + amp5 * modIndex5 * (float)Math.Sin(finalFreq5 * pi + amp6 * modIndex6 * (float)Math.Sin(finalFreq6 * pi + m_feedback))));
                            ret = amp1 * modIndex1 * (float)Math.Sin(finalFreq1 * pi + amp2 * modIndex2 * (float)Math.Sin(finalFreq2 * pi + amp3 * modIndex3 * (float)Math.Sin(finalFreq3 * pi))) + m_feedback;
                            break;
                        case 5:
                            // Three pairs: 2 into carrier 1, 4 into carrier 3, and the
                            // self-feedback operator 6 into carrier 5.
                            m_feedback = (float)(amp6 * modIndex6 * Math.Sin(finalFreq6 * pi + feedback * m_feedback));
                            ret = amp1 * modIndex1 * (float)Math.Sin(finalFreq1 * pi + amp2 * modIndex2 * (float)Math.Sin(finalFreq2 * pi)) + amp3 * modIndex3 * (float)Math.Sin(finalFreq3 * pi + amp4 * modIndex4 * (float)Math.Sin(finalFreq4 * pi)) + amp5 * modIndex5 * (float)Math.Sin(finalFreq5 * pi + m_feedback);
                            break;
                        case 6:
                            // m_feedback is operator 6 modulated by operator 5, whose phase takes
                            // the previous frame's m_feedback without the feedback gain. Operator
                            // 6 is then summed as a carrier with the pairs 2 into 1 and 4 into 3.
                            m_feedback = (float)(amp6 * modIndex6 * Math.Sin(finalFreq6 * pi + amp5 * modIndex5 * (float)Math.Sin(finalFreq5 * pi + m_feedback)));
                            ret = amp1 * modIndex1 * (float)Math.Sin(finalFreq1 * pi + amp2 * modIndex2 * (float)Math.Sin(finalFreq2 * pi)) + amp3 * modIndex3 * (float)Math.Sin(finalFreq3 * pi + amp4 * modIndex4 * (float)Math.Sin(finalFreq4 * pi)) + m_feedback;
                            break;
                        case 7:
                            // Carrier 3 takes the sum of two modulators: operator 4, and operator
                            // 5, which is itself modulated by the feedback operator 6.
                            m_feedback = (float)(amp6 * modIndex6 * Math.Sin(finalFreq6 * pi + feedback * m_feedback));
                            ret = amp1 * modIndex1 * (float)Math.Sin(finalFreq1 * pi + amp2 * modIndex2 * (float)Math.Sin(finalFreq2 * pi)) + amp3 * modIndex3 * (float)Math.Sin(finalFreq3 * pi + amp4 * modIndex4 * (float)Math.Sin(finalFreq4 * pi) + amp5 * modIndex5 * (float)Math.Sin(finalFreq5 * pi + m_feedback));
                            break;
                        case 8:
                            // Operator 4 holds the feedback and is summed with operator 5,
                            // modulated by 6, as the modulation input of carrier 3.
                            m_feedback = (float)(amp4 * modIndex4 * Math.Sin(finalFreq4 * pi + feedback * m_feedback));
                            ret = amp1 * modIndex1 * (float)Math.Sin(finalFreq1 * pi + amp2 * modIndex2 * (float)Math.Sin(finalFreq2 * pi)) + amp3 * modIndex3 * (float)Math.Sin(finalFreq3 * pi + m_feedback + amp5 * modIndex5 * (float)Math.Sin(finalFreq5 * pi + amp6 * modIndex6 * (float)Math.Sin(finalFreq6 * pi)));
                            break;
                        case 9:
                            m_feedback = (float)(amp2 * modIndex2 * Math.Sin(finalFreq2 * pi + feedback * m_feedback));
                            ret = amp1 * modIndex1 * (float)Math.Sin(finalFreq1 * pi + m_feedback) + amp3 * modIndex3 * (float)Math.Sin(finalFreq3 * pi + amp4 * modIndex4 * (float)Math.Sin(finalFreq4 * pi) + amp5 * modIndex5 * (float)Math.Sin(finalFreq5 * pi + amp6 * modIndex6 * (float)Math.Sin(finalFreq6 * pi)));
                            break;
                        case 10:
                            m_feedback = (float)(amp3 * modIndex3 * Math.Sin(finalFreq3 * pi + feedback * m_feedback));
                            ret = amp1 * modIndex1 * (float)Math.Sin(finalFreq1 * pi + amp2 * modIndex2 * (float)Math.Sin(finalFreq2 * pi + m_feedback)) + amp4 * modIndex4 * (float)Math.Sin(finalFreq4 * pi + amp5 * modIndex5 * (float)Math.Sin(finalFreq5 * pi) + amp6 * modIndex6 * (float)Math.Sin(finalFreq6 * pi));
                            break;
                        case 11:
                            m_feedback = (float)(amp6 * modIndex6 * Math.Sin(finalFreq6 * pi + feedback * m_feedback));
                            ret = amp1 * modIndex1 * (float)Math.Sin(finalFreq1 * pi + amp2 * modIndex2 * (float)Math.Sin(finalFreq2 * pi + amp3 * modIndex3 * (float)Math.Sin(finalFreq3 * pi)) + amp4 * modIndex4 * (float)Math.Sin(finalFreq4 * pi + amp5 * modIndex5 * (float)Math.Sin(finalFreq5 * pi) + m_feedback));
                            break;
                        case 12:
                            m_feedback = (float)(amp2 * modIndex2 * Math.Sin(finalFreq2 * pi + feedback * m_feedback));
                            ret = amp1 * modIndex1 * (float)Math.Sin(finalFreq1 * pi + m_feedback) + amp3 * modIndex3 * (float)Math.Sin(finalFreq3 * pi + amp4 * modIndex4 * (float)Math.Sin(finalFreq4 * pi) + amp5 * modIndex5 * (float)Math.Sin(finalFreq5 * pi) + amp6 * modIndex6 * (float)Math.Sin(finalFreq6 * pi));
                            break;
                        case 13:
                            m_feedback = (float)(amp6 * modIndex6 * Math.Sin(finalFreq6 * pi + feedback * m_feedback));
                            ret = amp1 * modIndex1 * (float)Math.Sin(finalFreq1 * pi + amp2 * modIndex2 * Math.Sin(finalFreq2 * pi)) + amp3 * modIndex3 * (float)Math.Sin(finalFreq3 * pi + amp4 * modIndex4 * (float)Math.Sin(finalFreq4 * pi) + amp5 * modIndex5 * (float)Math.Sin(finalFreq5 * pi) + m_feedback);
                            break;
                        case 14:
                            m_feedback = (float)(amp6 * modIndex6 * Math.Sin(finalFreq6 * pi + feedback * m_feedback));
                            ret = amp1 * modIndex1 * (float)Math.Sin(finalFreq1 * pi + amp2 * modIndex2 * Math.Sin(finalFreq2 * pi)) + amp3 * modIndex3 * (float)Math.Sin(finalFreq3 * pi + amp4 * modIndex4 * (float)Math.Sin(finalFreq4 * pi + amp5 * modIndex5 * (float)Math.Sin(finalFreq5 * pi) + m_feedback));
                            break;
                        case 15:
                            m_feedback = (float)(amp2 * modIndex2 * Math.Sin(finalFreq2 * pi + feedback * m_feedback));
                            ret = amp1 * modIndex1 * (float)Math.Sin(finalFreq1 * pi + m_feedback) + amp3 * modIndex3 * (float)Math.Sin(finalFreq3 * pi + amp4 * modIndex4 * (float)Math.Sin(finalFreq4 * pi + amp5 * modIndex5 * (float)Math.Sin(finalFreq5 * pi) + amp6 * modIndex6 * Math.Sin(finalFreq6 * pi)));
                            break;
                        case 16:
                            m_feedback = (float)(amp6 * modIndex6 * Math.Sin(finalFreq6 * pi + feedback * m_feedback));
                            ret = amp1 * modIndex1 * (float)Math.Sin(finalFreq1 * pi + amp2 * modIndex2 * (float)Math.Sin(finalFreq2 * pi) + amp3 * modIndex3 * (float)Math.Sin(finalFreq3 * pi + amp4 * modIndex4 * (float)Math.Sin(finalFreq4 * pi)) + amp5 * modIndex5 * (float)Math.Sin(finalFreq5 * pi + m_feedback));
                            break;
                        case 17:
                            m_feedback = (float)(amp2 * modIndex2 * Math.Sin(finalFreq2 * pi + feedback * m_feedback));
                            ret = amp1 * modIndex1 * (float)Math.Sin(finalFreq1 * pi + m_feedback + amp3 * modIndex3 * (float)Math.Sin(finalFreq3 * pi + amp4 * modIndex4 * (float)Math.Sin(finalFreq4 * pi)) + amp5 * modIndex5 * (float)Math.Sin(finalFreq5 * pi + amp6 * modIndex6 * Math.Sin(finalFreq6 * pi)));
                            break;
                        case 18:
                            m_feedback = (float)(amp3 * modIndex3 * Math.Sin(finalFreq3 * pi + feedback * m_feedback));
                            ret = amp1 * modIndex1 * (float)Math.Sin(finalFreq1 * pi + amp2 * modIndex2 * (float)Math.Sin(finalFreq2 * pi) + m_feedback + amp4 * modIndex4 * (float)Math.Sin(finalFreq4 * pi + amp5 * modIndex5 * (float)Math.Sin(finalFreq5 * pi + amp6 * modIndex6 * Math.Sin(finalFreq6 * pi))));
                            break;
                        case 19:
                            // A single feedback output feeds two carriers: operator 6's value
                            // modulates both 4 and 5, next to the 1-2-3 stack.
                            m_feedback = (float)(amp6 * modIndex6 * Math.Sin(finalFreq6 * pi + feedback * m_feedback));
                            ret = amp1 * modIndex1 * (float)Math.Sin(finalFreq1 * pi + amp2 * modIndex2 * (float)Math.Sin(finalFreq2 * pi + amp3 * modIndex3 * (float)Math.Sin(finalFreq3 * pi))) + amp4 * modIndex4 * (float)Math.Sin(finalFreq4 * pi + m_feedback) + amp5 * modIndex5 * (float)Math.Sin(finalFreq5 * pi + m_feedback);
                            break;
                        case 20:
                            m_feedback = (float)(amp3 * modIndex3 * Math.Sin(finalFreq3 * pi + feedback * m_feedback));
                            ret = amp1 * modIndex1 * (float)Math.Sin(finalFreq1 * pi + m_feedback) + amp2 * modIndex2 * (float)Math.Sin(finalFreq2 * pi + m_feedback) + amp4 * modIndex4 * (float)Math.Sin(finalFreq4 * pi + amp5 * modIndex5 * (float)Math.Sin(finalFreq5 * pi) + amp6 * modIndex6 * Math.Sin(finalFreq6 * pi));
                            break;
                        case 21:
                            // Operator 6 is evaluated twice without feedback and modulates both 4
                            // and 5, while the feedback operator 3 modulates carriers 1 and 2.
                            m_feedback = (float)(amp3 * modIndex3 * Math.Sin(finalFreq3 * pi + feedback * m_feedback));
                            ret = amp1 * modIndex1 * (float)Math.Sin(finalFreq1 * pi + m_feedback) + amp2 * modIndex2 * (float)Math.Sin(finalFreq2 * pi + m_feedback) + amp4 * modIndex4 * (float)Math.Sin(finalFreq4 * pi + amp6 * modIndex6 * Math.Sin(finalFreq6 * pi)) + amp5 * modIndex5 * (float)Math.Sin(finalFreq5 * pi + amp6 * modIndex6 * Math.Sin(finalFreq6 * pi));
                            break;
                        case 22:
                            // The feedback operator 6 modulates 3, 4 and 5 directly, and modulates
                            // 2, which in turn modulates carrier 1.
                            m_feedback = (float)(amp6 * modIndex6 * Math.Sin(finalFreq6 * pi + feedback * m_feedback));
                            ret = amp1 * modIndex1 * (float)Math.Sin(finalFreq1 * pi + amp2 * modIndex2 * (float)Math.Sin(finalFreq2 * pi + m_feedback)) + amp3 * modIndex3 * (float)Math.Sin(finalFreq3 * pi + m_feedback) + amp4 * modIndex4 * (float)Math.Sin(finalFreq4 * pi + m_feedback) + amp5 * modIndex5 * (float)Math.Sin(finalFreq5 * pi + m_feedback);
                            break;
                        case 23:
                            m_feedback = (float)(amp6 * modIndex6 * Math.Sin(finalFreq6 * pi + feedback * m_feedback));
                            ret = amp1 * modIndex1 * (float)Math.Sin(finalFreq1 * pi) + amp2 * modIndex2 * (float)Math.Sin(finalFreq2 * pi + amp3 * modIndex3 * (float)Math.Sin(finalFreq3 * pi)) + amp4 * modIndex4 * (float)Math.Sin(finalFreq4 * pi + m_feedback) + amp5 * modIndex5 * (float)Math.Sin(finalFreq5 * pi + m_feedback);
                            break;
                        case 24:
                            m_feedback = (float)(amp6 * modIndex6 * Math.Sin(finalFreq6 * pi + feedback * m_feedback));
                            ret = amp1 * modIndex1 * (float)Math.Sin(finalFreq1 * pi) + amp2 * modIndex2 * (float)Math.Sin(finalFreq2 * pi) + amp3 * modIndex3 * (float)Math.Sin(finalFreq3 * pi + m_feedback) + amp4 * modIndex4 * (float)Math.Sin(finalFreq4 * pi + m_feedback) + amp5 * modIndex5 * (float)Math.Sin(finalFreq5 * pi + m_feedback);
                            break;
                        case 25:
                            m_feedback = (float)(amp6 * modIndex6 * Math.Sin(finalFreq6 * pi + feedback * m_feedback));
                            ret = amp1 * modIndex1 * (float)Math.Sin(finalFreq1 * pi) + amp2 * modIndex2 * (float)Math.Sin(finalFreq2 * pi) + amp3 * modIndex3 * (float)Math.Sin(finalFreq3 * pi) + amp4 * modIndex4 * (float)Math.Sin(finalFreq4 * pi + m_feedback) + amp5 * modIndex5 * (float)Math.Sin(finalFreq5 * pi + m_feedback);
                            break;
                        case 26:
                            m_feedback = (float)(amp6 * modIndex6 * Math.Sin(finalFreq6 * pi + feedback * m_feedback));
                            ret = amp1 * modIndex1 * (float)Math.Sin(finalFreq1 * pi) + amp2 * modIndex2 * (float)Math.Sin(finalFreq2 * pi + amp3 * modIndex3 * (float)Math.Sin(finalFreq3 * pi)) + amp4 * modIndex4 * (float)Math.Sin(finalFreq4 * pi + amp5 * modIndex5 * (float)Math.Sin(finalFreq5 * pi) + m_feedback);
                            break;
                        case 27:
                            m_feedback = (float)(amp3 * modIndex3 * Math.Sin(finalFreq3 * pi + feedback * m_feedback));
                            ret = amp1 * modIndex1 * (float)Math.Sin(finalFreq1 * pi) + amp2 * modIndex2 * (float)Math.Sin(finalFreq2 * pi + m_feedback) + amp4 * modIndex4 * (float)Math.Sin(finalFreq4 * pi + amp5 * modIndex5 * (float)Math.Sin(finalFreq5 * pi) + amp6 * modIndex6 * Math.Sin(finalFreq6 * pi));
                            break;
                        case 28:
                            // Operator 5 holds the feedback and modulates 4, which modulates
                            // carrier 3; 2 modulates 1, and 6 is an unmodulated carrier.
                            m_feedback = (float)(amp5 * modIndex5 * Math.Sin(finalFreq5 * pi + feedback * m_feedback));
                            ret = amp1 * modIndex1 * (float)Math.Sin(finalFreq1 * pi + amp2 * modIndex2 * (float)Math.Sin(finalFreq2 * pi)) + amp3 * modIndex3 * (float)Math.Sin(finalFreq3 * pi + amp4 * modIndex4 * (float)Math.Sin(finalFreq4 * pi + m_feedback)) + amp6 * modIndex6 * (float)Math.Sin(finalFreq6 * pi);
                            break;
                        case 29:
                            m_feedback = (float)(amp6 * modIndex6 * Math.Sin(finalFreq6 * pi + feedback * m_feedback));
                            ret = amp1 * modIndex1 * (float)Math.Sin(finalFreq1 * pi) + amp2 * modIndex2 * (float)Math.Sin(finalFreq2 * pi) + amp3 * modIndex3 * (float)Math.Sin(finalFreq3 * pi + amp4 * modIndex4 * (float)Math.Sin(finalFreq4 * pi)) + amp5 * modIndex5 * (float)Math.Sin(finalFreq5 * pi + m_feedback);
                            break;
                        case 30:
                            m_feedback = (float)(amp5 * modIndex5 * Math.Sin(finalFreq5 * pi + feedback * m_feedback));
                            ret = amp1 * modIndex1 * (float)Math.Sin(finalFreq1 * pi) + amp2 * modIndex2 * (float)Math.Sin(finalFreq2 * pi) + amp3 * modIndex3 * (float)Math.Sin(finalFreq3 * pi + amp4 * modIndex4 * (float)Math.Sin(finalFreq4 * pi + m_feedback)) + amp6 * modIndex6 * (float)Math.Sin(finalFreq6 * pi);
                            break;
                        case 31:
                            m_feedback = (float)(amp6 * modIndex6 * Math.Sin(finalFreq6 * pi + feedback * m_feedback));
                            ret = amp1 * modIndex1 * (float)Math.Sin(finalFreq1 * pi) + amp2 * modIndex2 * (float)Math.Sin(finalFreq2 * pi) + amp3 * modIndex3 * (float)Math.Sin(finalFreq3 * pi) + amp4 * modIndex4 * (float)Math.Sin(finalFreq4 * pi) + amp5 * modIndex5 * (float)Math.Sin(finalFreq5 * pi + m_feedback);
                            break;
                        case 32:
                            // All six operators are carriers: 1 to 5 unmodulated, plus the
                            // self-feedback operator 6, whose output is added as it stands.
                            m_feedback = (float)(amp6 * modIndex6 * Math.Sin(finalFreq6 * pi + feedback * m_feedback));
                            ret = amp1 * modIndex1 * (float)Math.Sin(finalFreq1 * pi) + amp2 * modIndex2 * (float)Math.Sin(finalFreq2 * pi) + amp3 * modIndex3 * (float)Math.Sin(finalFreq3 * pi) + amp4 * modIndex4 * (float)Math.Sin(finalFreq4 * pi) + amp5 * modIndex5 * (float)Math.Sin(finalFreq5 * pi) + m_feedback;
                            break;
                    }

                    float final = ret;

                    //pan the signal; exponent 2 for law 3dB
                    float val = pan;
                    // The pan envelope is clamped to 0..1; 1 sends everything to the left channel
                    // and 0 to the right.
                    if (val < 0) val = 0;
                    if (val > 1) val = 1;
                    float tempLeft = val;
                    float tempRight = 1.0f - val;
                    // At val 0.5 each side gets -0.832*0.25 + 1.832*0.5 ≈ 0.708, about -3 dB. At
                    // val 1 the left gain is exactly 1 and the right 0.
                    float amplitudeLeft = m_panScale * tempLeft * tempLeft + (1 - m_panScale) * tempLeft;
                    float amplitudeRight = m_panScale * tempRight * tempRight + (1 - m_panScale) * tempRight;

                    float sample = 0;

                    //mix signals and multiply by master gain
                    sample = final * m_patch.FinalGain * m_startVelocity;

                    // Left goes to the even index and right to the odd one, and both are added, so
                    // several voices sum into one buffer; no limiting is applied here.
                    data[i * 2] += sample * amplitudeLeft;
                    data[i * 2 + 1] += sample * amplitudeRight;

                    // The counter advances only after the frame is written, keeping phase and end
                    // detection in step.
                    m_index++;
                }
                else
                {
                    // After the end the voice adds nothing but keeps counting frames.
                    data[i * 2] += 0;
                    data[i * 2 + 1] += 0;

                    // The event fires on the single frame where m_index equals m_numSamples, so a
                    // zero-length note raises it on its first frame. Because m_index keeps rising,
                    // later buffers do not raise it again unless the uint counter wraps after 2^32
                    // frames.
                    if (m_index == m_numSamples) m_patch.RaiseEvent("patch", "sound finished", null);
                    m_index++;
                }
            }
        }


        /// <summary>
        /// Keys off the same twenty envelopes and sets each Duration to 1. It leaves m_index
        /// untouched, so Process keeps synthesizing with the envelopes in key-off state until
        /// m_numSamples is reached.
        /// </summary>
        public override void Stop(StopVoiceParams stopParams)
        {
            m_patch.Osc1AmpEnvelope.KeyOn = false;
            m_patch.Osc1ModIndexEnvelope.KeyOn = false;
            m_patch.Osc1FreqEnvelope.KeyOn = false;
            m_patch.Osc2AmpEnvelope.KeyOn = false;
            m_patch.Osc2ModIndexEnvelope.KeyOn = false;
            m_patch.Osc2FreqEnvelope.KeyOn = false;
            m_patch.Osc3AmpEnvelope.KeyOn = false;
            m_patch.Osc3ModIndexEnvelope.KeyOn = false;
            m_patch.Osc3FreqEnvelope.KeyOn = false;
            m_patch.Osc4AmpEnvelope.KeyOn = false;
            m_patch.Osc4ModIndexEnvelope.KeyOn = false;
            m_patch.Osc4FreqEnvelope.KeyOn = false;
            m_patch.Osc5AmpEnvelope.KeyOn = false;
            m_patch.Osc5ModIndexEnvelope.KeyOn = false;
            m_patch.Osc5FreqEnvelope.KeyOn = false;
            m_patch.Osc6AmpEnvelope.KeyOn = false;
            m_patch.Osc6ModIndexEnvelope.KeyOn = false;
            m_patch.Osc6FreqEnvelope.KeyOn = false;
            m_patch.FeedbackEnvelope.KeyOn = false;
            m_patch.PanEnvelope.KeyOn = false;

            m_patch.Osc1AmpEnvelope.Duration = 1;
            m_patch.Osc1ModIndexEnvelope.Duration = 1;
            m_patch.Osc1FreqEnvelope.Duration = 1;
            m_patch.Osc2AmpEnvelope.Duration = 1;
            m_patch.Osc2ModIndexEnvelope.Duration = 1;
            m_patch.Osc2FreqEnvelope.Duration = 1;
            m_patch.Osc3AmpEnvelope.Duration = 1;
            m_patch.Osc3ModIndexEnvelope.Duration = 1;
            m_patch.Osc3FreqEnvelope.Duration = 1;
            m_patch.Osc4AmpEnvelope.Duration = 1;
            m_patch.Osc4ModIndexEnvelope.Duration = 1;
            m_patch.Osc4FreqEnvelope.Duration = 1;
            m_patch.Osc5AmpEnvelope.Duration = 1;
            m_patch.Osc5ModIndexEnvelope.Duration = 1;
            m_patch.Osc5FreqEnvelope.Duration = 1;
            m_patch.Osc6AmpEnvelope.Duration = 1;
            m_patch.Osc6ModIndexEnvelope.Duration = 1;
            m_patch.Osc6FreqEnvelope.Duration = 1;
            m_patch.FeedbackEnvelope.Duration = 1;
            m_patch.PanEnvelope.Duration = 1;
        }

        public override void Close()
        {

        }

        /// <summary>
        /// Always reports 0.0; no level is measured from the rendered output.
        /// </summary>
        public override float GetLevel()
        {
            return 0.0f;
        }

        //Returns true if the voice has stopped producing audio
        public override bool IsFinished()
        {
            // Becomes true while the last frame is still to be rendered: with m_numSamples 100 it
            // turns true once m_index reaches 99, one frame before the event at 100. The
            // comparison is done as long, so a length of 0 gives -1 and the voice counts as
            // finished at once.
            return (m_index >= (m_numSamples-1));
        }

        /// <summary>
        /// Reads consecutive 8-byte groups as doubles in the machine's byte order via BitConverter.
        /// Trailing bytes that do not fill a group are ignored, so 20 bytes yield 2 values; a null
        /// array throws NullReferenceException.
        /// </summary>
        public static double[] ConvertByteToDouble(byte[] array)
        {
            double[] result = new double[array.Length / 8];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = BitConverter.ToDouble(array, i * 8);
            }
            return result;
        }
    }
}
