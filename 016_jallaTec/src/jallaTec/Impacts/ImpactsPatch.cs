/*
 * Holds the settings of an impact sound and builds the voices that play it. Each property is
 * exposed through its PatchParameter attribute. The voices created by CreateNewVoice read those
 * same properties, some once in their Init and some on every sample. GetPatchDuration turns the
 * settings into a length in seconds: the contact duration when contact is on, otherwise a decay
 * time taken from the slowest-decaying mode. Randomize writes random values through the base class
 * indexer, walking ParameterDefinitions in order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using zenroVik;
using zenroVik.Modules;

namespace jallaTec.Impacts
{
    [SynthPatch("ImpactsPatch", 1)]
    public class ImpactsPatch:Patch
    {
        /// <summary>
        /// The defaults give a Metal1 impact with damping and level at 1 and variation 1. Contact
        /// starts Off, and its length is 3 s once contact is switched on.
        /// </summary>
        ModalShape m_modalShape = ModalShape.Metal1;
     
        float m_modalTuning;
        float m_modalDamping = 1.0f;
        float m_modalModulation;
        float m_modalLevel = 1.0f;
        /// <summary>
        /// Feeds the random seed in ImpactsVoice.GenerateModes, so each value always gives the same
        /// set of modes.
        /// </summary>
        int m_modalVariation = 1;

        Switch m_contactSwitch;
        ContactType m_contactType;
        float m_contactDuration = 3.0f;
        MovementType m_movementType;

        [PatchParameter("ModalShape", "Impact", "Modal", "", ParameterType.Enumerated, 1, 0, 4, new string[] { "Plastic", "Metal1", "Metal2", "Wood1", "Glass1" })]
        public ModalShape Mod1Shape
        {
            get { return m_modalShape; }
            set { m_modalShape = value; }
        }

        [PatchParameter("ModalVariation", "Impact", "Modal", "[1...100]", ParameterType.Int, 1, 1, 100)]
        public int ModalVariation
        {
            get { return m_modalVariation; }
            set { m_modalVariation = value; }
        }

        /// <summary>
        /// The value is in cents. A voice turns it into a frequency factor of 2^(-cents/1200), so
        /// +1200 halves the mode frequencies.
        /// </summary>
        [PatchParameter("ModalTuning", "Impact", "Modal", "cents", ParameterType.Float, 0, -4800, 4800)]
        public float ModalTuning
        {
            get { return m_modalTuning; }
            set { m_modalTuning = value; }
        }

        /// <summary>
        /// Scales mode damping; the impact duration is inversely proportional to it.
        /// </summary>
        // Damping 0 would ring forever: the modes decay at least this fast.
        public const float MinModalDamping = 0.1f;

        /// <summary>
        /// Multiplies every mode's damping in the resonator and divides the decay time in
        /// GetPatchDuration. Both places clamp it to MinModalDamping first.
        /// </summary>
        [PatchParameter("ModalDamping", "Impact", "Modal", "[0...4]", ParameterType.Float, 1, 0, 4)]
        public float ModalDamping
        {
            get { return m_modalDamping; }
            set { m_modalDamping = value; }
        }

        [PatchParameter("ModalModulation", "Impact", "Modal", "[0...1]", ParameterType.Float, 0, 0, 1)]
        public float ModalModulation
        {
            get { return m_modalModulation; }
            set { m_modalModulation = value; }
        }

        [PatchParameter("ModalLevel", "Impact", "Modal", "[0...1]", ParameterType.Float, 0, 0, 1)]
        public float ModalLevel
        {
            get { return m_modalLevel; }
            set { m_modalLevel = value; }
        }

        [PatchParameter("ContactSwitch", "Contact", "Modal", "", ParameterType.Enumerated, 0, 0, 1, new string[] { "Off", "On" })]
        public Switch ContactSwitch
        {
            get { return m_contactSwitch; }
            set { m_contactSwitch = value; }
        }

        [PatchParameter("ContactType", "Contact", "Modal", "", ParameterType.Enumerated, 0, 0, 5, new string[] { "Flat1", "Flat2", "Flat3", "Bumpy1", "Bumpy2", "Bumpy3" })]
        public ContactType ContactType
        {
            get { return m_contactType; }
            set { m_contactType = value; }
        }

        /// <summary>
        /// Used directly as the sound length in seconds while ContactSwitch is On, and ignored
        /// otherwise.
        /// </summary>
        [PatchParameter("ContactDuration", "Contact", "Modal", "[0.1...10]", ParameterType.Float, 3.0f, 0.1f, 10.0f)]
        public float ContactDuration
        {
            get { return m_contactDuration; }
            set { m_contactDuration = value; }
        }

        /// <summary>
        /// Only applies while contact is on; impacts always play centred.
        /// </summary>
        [PatchParameter("Movement", "Contact", "Modal", "", ParameterType.Enumerated, 0, 0, 2, new string[] { "Center", "LeftToRight", "RightToLeft" })]
        public MovementType Movement
        {
            get { return m_movementType; }
            set { m_movementType = value; }
        }


        /// <summary>
        /// m_events is cleared here so a new patch starts with it empty.
        /// </summary>
        public ImpactsPatch()
        {
            InitEvents();
            BuildResources();
        }

        private void BuildResources()
        {

        }

        public override void Init()
        {
            ProcessVoiceTriggers();
        }

        public override void Close()
        {
            
        }

        public override bool Playing()
        {
            return true;
        }

        public override void ProcessVoiceTriggers()
        {
        }

        public override void ProcessEffects(ref float[] data, int channels)
        {
        }

        public override void KillEffects()
        {
            
        }


        /// <summary>
        /// The new voice fixes its modes, damping scale, duration and contact generator from the
        /// patch's current settings in Init. Later changes to shape, variation, damping, contact
        /// type or contact duration only reach voices created afterwards.
        /// </summary>
        public override Voice CreateNewVoice()
        {
            var voice = new ImpactsVoice();
            voice.Init(this);
            return voice;
        }

        public override void ReleaseVoice(Voice voice)
        {
            voice.Close();
        }

        /// <summary>
        /// Walks ParameterDefinitions with a running index and writes through this[index], so the
        /// indexer must number parameters in that same order. The index also advances for
        /// parameters that are not selected.
        /// </summary>
        public override void Randomize(List<string> parameterNames, float randomFactor)
        {
            System.Random random = new System.Random();
            UInt16 index = 0;
            foreach (PatchParameter paramter in ParameterDefinitions)
            {
                if (parameterNames.Contains(paramter.m_name))
                {
                    if (paramter.m_type == ParameterType.Int)
                    {
                        // Random.Next excludes its upper bound, so an Int range of 1 to 100 yields
                        // 1 to 99.
                        this[index] = random.Next((int)paramter.m_minValue, (int)paramter.m_maxValue);
                    }
                    else if (paramter.m_type == ParameterType.Float)
                    {
                        float min = paramter.m_minValue;
                        float max = paramter.m_maxValue;

                        // Float maxima are lowered for names ending in Attack, Release or Delay
                        // (to 6) and for Osc…Pitch names (to 1000). A uniform value in [min, max)
                        // is then drawn.
                        if (paramter.m_name.EndsWith("Attack") ||
                            paramter.m_name.EndsWith("Release") ||
                            paramter.m_name.EndsWith("Delay"))   
                        {
                            max = 6;
                        }

                        if (paramter.m_name.StartsWith("Osc") &&
                            paramter.m_name.EndsWith("Pitch"))
                        {
                            max = 1000;
                        }

                        this[index] = (float)(random.NextDouble() * (max - min) + min);
                    }
                    else if (paramter.m_type == ParameterType.Enumerated)
                    {
                        if (paramter.m_name == "MultiTapDelay")
                        {
                            // don't touch this - it breaks stuff
                            this[index] = 0;
                        }
                        else
                        {                            
                            // Picks any index from 0 to the number of value names minus 1, e.g. 0
                            // to 4 for ModalShape.
                            this[index] = random.Next(paramter.m_valueNames.Length);
                        }
                    }
                }

                index++;
            }
        }



        /// <summary>
        /// Returns seconds. Example with contact off: a slowest mode damping of 5 and ModalDamping
        /// 1 give 5 / (5 × 1) = 1 s. ModalDamping 0 is clamped to 0.1, which gives 10 s.
        /// </summary>
        public float GetPatchDuration(List<Mode> modes)
        {
            float dur = 0;


            if (m_contactSwitch == Switch.On)
            {
                dur = m_contactDuration;             
            }
            else
            {
                // GetDurations
                float minDamping = float.MaxValue;
                // An empty list leaves minDamping at float.MaxValue, so the result comes out at or
                // near zero.
                foreach (Mode mode in modes)
                {
                    if (mode.Damping < minDamping)
                        minDamping = mode.Damping;
                }

                // 5s / damping gives the t60
                // dur = 1/Damping * 5

                dur = (float)(1.0 / (minDamping * Math.Max(m_modalDamping, MinModalDamping))) * 5;
            }

            return dur;
        }


        public override float GetPatchDuration()
        {
            // GenerateModes is seeded from ModalVariation, so this rebuilds the same modes a voice
            // would get for the current settings.
            List<Mode> modes = ImpactsVoice.GenerateModes(this);
            return GetPatchDuration(modes);
        }



        private void InitEvents()
        {
            m_events.Clear();
        }
    }

   
}
