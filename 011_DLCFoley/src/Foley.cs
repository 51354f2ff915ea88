/*
 * Defines a sound category that holds four sound slots, each a field behind a property tagged with
 * a sound attribute that names the category and gives a number from 1 to 4. The constructor asks
 * the base class to gather sounds for the runtime type under the name "Foley", then sets two
 * colors from hex pairs. Four private static methods each build animation data for one sound name
 * with the same blinking parameter.
 */
using System;
using System.Drawing;
using Norvevik.Data;
using AnimationParameters = Norvevik.Data.AnimationParameters;

[module: NorvevikDll("DLC_Foley")]

namespace DLC_Foley
{
    /// <summary>
    /// The <strong>Foley</strong> category.
    /// </summary>
    [NorvevikCategoryAttribute("Foley", 9, 1, 2)]
    public class Foley : NorvevikCategory
    {
        #region Sounds
        /// <summary>
        /// The property attributes number Impacts 1, Contact 2, Footsteps 3 and Clothing 4, so the
        /// declaration order of these fields does not follow that numbering.
        /// </summary>
        private NorvevikSound m_clothing;
        private NorvevikSound m_footsteps;
        private NorvevikSound m_impacts;
        private NorvevikSound m_contact;

        [NorvevikSoundAttribute("Foley", "Impacts", 1)]
        public NorvevikSound Impacts
        {
            get { return m_impacts; }
            set { m_impacts = value; }
        }

        [NorvevikSoundAttribute("Foley", "Contact", 2)]
        public NorvevikSound Contact
        {
            get { return m_contact; }
            set { m_contact = value; }
        }

        [NorvevikSoundAttribute("Foley", "Footsteps", 3)]
        public NorvevikSound Footsteps
        {
            get { return m_footsteps; }
            set { m_footsteps = value; }
        }

        [NorvevikSoundAttribute("Foley", "Clothing", 4)]
        public NorvevikSound Clothing
        {
            get { return m_clothing; }
            set { m_clothing = value; }
        }
        #endregion

        public Foley()
            : base()
        {
            // GetType() returns the runtime type, so a derived class would pass its own type here
            // rather than Foley.
            this.GetSounds(this.GetType(), "Foley");

            // Each two-character string parses as base 16, giving red 186, green 149 and blue 36;
            // FromArgb with three values sets alpha to 255.
            m_signatureColor = Color.FromArgb(Convert.ToInt32("ba", 16), Convert.ToInt32("95", 16), Convert.ToInt32("24", 16));
            // The same parsing gives red 255, green 228 and blue 145, again with alpha 255.
            m_signatureRandomRangeColor = Color.FromArgb(Convert.ToInt32("ff", 16), Convert.ToInt32("e4", 16), Convert.ToInt32("91", 16));
        }

        private static AnimationData ClothingParameter()
        {
            // The four methods differ only in the sound name string. Each uses the same blinking
            // arguments and always passes Foley as the type, whatever the caller.
            AnimationParameters.BlinkingParameter ClothingParameter = new AnimationParameters.BlinkingParameter(0, 2, 2, 2);
            return new AnimationData(typeof(DLC_Foley.Foley), "Clothing", new AnimationParameters.AnimationParameter[] { ClothingParameter });
        }

        private static AnimationData FootstepsParameter()
        {
            AnimationParameters.BlinkingParameter FootstepsParameter = new AnimationParameters.BlinkingParameter(0, 2, 2, 2);
            return new AnimationData(typeof(DLC_Foley.Foley), "Footsteps", new AnimationParameters.AnimationParameter[] { FootstepsParameter });
        }

        private static AnimationData ImpactsParameter()
        {
            AnimationParameters.BlinkingParameter ImpactsParameter = new AnimationParameters.BlinkingParameter(0, 2, 2, 2);
            return new AnimationData(typeof(DLC_Foley.Foley), "Impacts", new AnimationParameters.AnimationParameter[] { ImpactsParameter });
        }

        private static AnimationData ContactParameter()
        {
            AnimationParameters.BlinkingParameter ContactParameter = new AnimationParameters.BlinkingParameter(0, 2, 2, 2);
            return new AnimationData(typeof(DLC_Foley.Foley), "Contact", new AnimationParameters.AnimationParameter[] { ContactParameter });
        }
    }
}
