/*
 * Declares a "Pets" category with five sound slots. Each slot is a property over a private field
 * that starts null and is tagged with "Pets", a name and a number. The constructor passes this
 * type and "Pets" to the inherited GetSounds and sets two signature colors. Five static methods
 * each wrap one animation parameter in an AnimationData keyed by typeof(Pets) and one of the same
 * five names.
 */
using System;
using System.Drawing;
using Norvevik.Data;
using Norvevik.Data.AnimationParameters;

[module: NorvevikDll("DLC_Pets")]

namespace DLC_Pets
{
    //===============================
    [NorvevikCategory("Pets", 6, 1, 0)]
    public class Pets : Norvevik.Data.NorvevikCategory
    {
        #region NorvevikSound
        //=============================
        NorvevikSound m_chocolat = null;
        /// <summary>
        /// The property is named Angry, but its attribute and ChocolatParameter both use the name
        /// "Chocolat".
        /// </summary>
        [NorvevikSound("Pets", "Chocolat", 2)]
        public NorvevikSound Angry
        {
            get
            {
                return m_chocolat;
            }

            set
            {
                m_chocolat = value;
            }
        }

        //=============================
        NorvevikSound m_tart = null;
        [NorvevikSound("Pets", "Tart", 1)]
        public NorvevikSound Tart
        {
            get
            {
                return m_tart;
            }

            set
            {
                m_tart = value;
            }
        }
                //=============================
        NorvevikSound m_mouse = null;
        /// <summary>
        /// The attribute numbers do not follow declaration order: Tart is 1, Chocolat 2, Mouse 3,
        /// Rillette 4 and Robot 5.
        /// </summary>
        [NorvevikSound("Pets", "Mouse", 3)]
        public NorvevikSound Mouse
        {
            get
            {
                return m_mouse;
            }

            set
            {
                m_mouse = value;
            }
        }
        //=============================
        NorvevikSound m_robot = null;
        [NorvevikSound("Pets", "Robot", 5)]
        public NorvevikSound Robot
        {
            get
            {
                return m_robot;
            }

            set
            {
                m_robot = value;
            }
        }
        //=============================
        NorvevikSound m_rillette = null;
        [NorvevikSound("Pets", "Rillette", 4)]
        public NorvevikSound Rillette
        {
            get
            {
                return m_rillette;
            }

            set
            {
                m_rillette = value;
            }
        }
        #endregion

        public Pets()
        {

            // Sounds:
            GetSounds(this.GetType(), "Pets");
            // Each channel is parsed from a two-digit hex string in base 16, so "99", "00" and
            // "b4" give RGB 153, 0 and 180; the three-int Color.FromArgb overload makes the color
            // fully opaque.
            m_signatureColor = Color.FromArgb(Convert.ToInt32("99", 16), Convert.ToInt32("00", 16), Convert.ToInt32("b4", 16));
            // The same parsing turns "fb", "ff" and "91" into 251, 255 and 145.
            m_signatureRandomRangeColor = Color.FromArgb(Convert.ToInt32("fb", 16), Convert.ToInt32("ff", 16), Convert.ToInt32("91", 16));

        }

        //=============================
        static AnimationData ChocolatParameter()
        {
            // The array holds a single shaking parameter, and RobotParameter uses the same values
            // (30, 0, 3).
            AnimationParameter[] parameters = { new ShakingParameter(30, 0, 3) };
            // typeof(Pets) ties the data to this category rather than to an instance, so the
            // method needs no object.
            return new AnimationData(typeof(Pets), "Chocolat", parameters);
        }

        //=============================
        static AnimationData TartParameter()
        {
            // Tart, Mouse and Rillette use identical blinking values (0, 2, 10, 10), but each
            // method builds its own instance, so editing one leaves the others unchanged.
            AnimationParameter[] parameters = { new BlinkingParameter(0, 2, 10, 10) };
            return new AnimationData(typeof(Pets), "Tart", parameters);
        }
        //=============================
        static AnimationData MouseParameter()
        {
            AnimationParameter[] parameters = { new BlinkingParameter(0, 2, 10, 10) };
            return new AnimationData(typeof(Pets), "Mouse", parameters);
        }
        //=============================
        static AnimationData RobotParameter()
        {
            AnimationParameter[] parameters = { new ShakingParameter(30, 0, 3) };
            return new AnimationData(typeof(Pets), "Robot", parameters);
        }
        //=============================
        static AnimationData RilletteParameter()
        {
            AnimationParameter[] parameters = { new BlinkingParameter(0, 2, 10, 10) };
            // Like the other four methods, this one pairs typeof(Pets) with the same name string
            // its sound attribute uses.
            return new AnimationData(typeof(Pets), "Rillette", parameters);
        }


    }
}
