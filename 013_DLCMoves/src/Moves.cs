/*
 * Declares a sound category named "Moves" with five sound slots and an animation preset for each.
 * The constructor passes its runtime type and the category name to the base GetSounds, then sets
 * two signature colors. Each sound property has an attribute giving the category, a sound key and
 * an ordinal from 1 to 5. Each static ...Parameter method builds AnimationData under the same key,
 * pairing it with a shaking, blinking or moving parameter set.
 */
using System;
using System.Drawing;
using Norvevik.Data;
using AnimationParameters = Norvevik.Data.AnimationParameters;

[module: NorvevikDll("DLC_Moves")]

namespace DLC_Moves
{
    [NorvevikCategoryAttribute("Moves", 5)]
    public class Moves : NorvevikCategory
    {
        public Moves()
        {
            // GetType() returns the runtime type, so a derived class would pass its own type here,
            // not Moves.
            base.GetSounds(GetType(), "Moves");

            // Each channel is parsed from base-16 text, so "4b", "95" and "6f" give RGB 75, 149
            // and 111.
            m_signatureColor = Color.FromArgb(Convert.ToInt32("4b", 16), Convert.ToInt32("95", 16), Convert.ToInt32("6f", 16));
            // The same parsing gives RGB 42, 235 and 60.
            m_signatureRandomRangeColor = Color.FromArgb(Convert.ToInt32("2a", 16), Convert.ToInt32("eb", 16), Convert.ToInt32("3c", 16));
        }

        #region Properties

        private NorvevikSound m_bigMoves;

        [NorvevikSoundAttribute("Moves", "Bigmoves", 1)]
        public NorvevikSound BigMoves
        {
            get { return m_bigMoves; }
            set { m_bigMoves = value; }
        }

        private NorvevikSound m_tinyMoves;

        [NorvevikSoundAttribute("Moves", "Tinymoves", 2)]
        public NorvevikSound TinyMoves
        {
            get { return m_tinyMoves; }
            set { m_tinyMoves = value; }
        }

        private NorvevikSound m_run;

        [NorvevikSoundAttribute("Moves", "Run", 3)]
        public NorvevikSound Run
        {
            get { return m_run; }
            set { m_run = value; }
        }

        private NorvevikSound m_dodge;

        [NorvevikSoundAttribute("Moves", "Dodge", 4)]
        public NorvevikSound Dodge
        {
            get { return m_dodge; }
            set { m_dodge = value; }
        }

        private NorvevikSound m_vanish;

        [NorvevikSoundAttribute("Moves", "Vanish", 5)]
        public NorvevikSound Vanish
        {
            get { return m_vanish; }
            set { m_vanish = value; }
        }

        #endregion


        #region Datas

        /// <summary>
        /// The key "Bigmoves" matches the second argument of the BigMoves sound attribute.
        /// </summary>
        static AnimationData BigmovesParameter()
        {
            AnimationParameters.ShakingParameter param1 = new AnimationParameters.ShakingParameter(30, 0, 1);
            return new AnimationData(typeof(Moves), "Bigmoves", param1);

        }

        static AnimationData TinymovesParameter()
        {
            AnimationParameters.BlinkingParameter param1 = new AnimationParameters.BlinkingParameter(0, 1, 10, 0);
            return new AnimationData(typeof(Moves), "Tinymoves", param1);

        }

        /// <summary>
        /// Dodge and Vanish both use MovingParameter. They differ in the first and third arguments:
        /// 10 and -24 here, 40 and 24 for Vanish.
        /// </summary>
        static AnimationData DodgeParameter()
        {
            AnimationParameters.MovingParameter param1 = new AnimationParameters.MovingParameter(10, 0, -24, -12);
            return new AnimationData(typeof(Moves), "Dodge", param1);

        }

        static AnimationData RunParameter()
        {
            AnimationParameters.ShakingParameter param1 = new AnimationParameters.ShakingParameter(50, 0, 3);
            return new AnimationData(typeof(Moves), "Run", param1);

        }

        static AnimationData VanishParameter()
        {
            AnimationParameters.MovingParameter param1 = new AnimationParameters.MovingParameter(40,0,24,-12);
            return new AnimationData(typeof(Moves), "Vanish", param1);
        }
        #endregion
    }
}
