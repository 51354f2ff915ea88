/*
 * Builds a sound-and-animation category called "Facialexpression" for the module that the
 * module-level attribute registers. It holds five expression sounds. Each sound sits in a private
 * field and is exposed through a property whose attribute gives the category, the display name and
 * an order from 1 to 5. The constructor passes the class's own type and the category name to the
 * inherited GetSounds and sets the two inherited signature colors. Static methods pair each
 * expression name with an animation parameter object, wrapped in AnimationData.
 */
using System;
using System.Drawing;
using Norvevik;

//Add Namespace Reference
using Norvevik.Data;
using Norvevik.Data.AnimationParameters;

[module: NorvevikDll("DLC_Facialexpression")]

namespace DLC_Facialexpression
{
    [NorvevikCategory("Facialexpression", 4)]
    public class Facialexpression : NorvevikCategory //Must inherit NorvevikCategory Class
    {
        /// <summary>
        /// Each field backs one sound property below and starts null, so code that reads the
        /// properties must allow for a sound that was never set.
        /// </summary>
        private NorvevikSound m_blink = null;
        private NorvevikSound m_disappointment = null;
        private NorvevikSound m_relief = null;
        private NorvevikSound m_surprise = null;
        private NorvevikSound m_upset = null;

        [NorvevikSound("Facialexpression", "Blink", 1)] //Create category in main window "Sounds"
        public NorvevikSound Blink
        {
            get { return m_blink; }
            set { m_blink = value; }
        }

        [NorvevikSound("Facialexpression", "Disappointment", 2)] //Create category in main window "Sounds"
        public NorvevikSound Dissapointment
        {
            get { return m_disappointment; }
            set { m_disappointment = value; }
        }

        [NorvevikSound("Facialexpression", "Relief", 3)] //Create category in main window "Sounds"
        public NorvevikSound Relief
        {
            get { return m_relief; }
            set { m_relief = value; }
        }

        [NorvevikSound("Facialexpression", "Surprise", 4)] //Create category in main window "Sounds"
        public NorvevikSound Surprise
        {
            get { return m_surprise; }
            set { m_surprise = value; }
        }

        [NorvevikSound("Facialexpression", "Upset", 5)] //Create category in main window "Sounds"
        public NorvevikSound Upset
        {
            get { return m_upset; }
            set { m_upset = value; }
        }

        public Facialexpression()
        {
            // GetType() returns the runtime type, so a subclass would pass its own type here while
            // keeping the "Facialexpression" name.
            GetSounds(GetType(), "Facialexpression"); //Must create matching directory + file name ("sounds/" )

            // Each hex pair is parsed in base 16, so "ba" gives 186 and this color becomes RGB
            // (186, 158, 71).
            m_signatureColor = System.Drawing.Color.FromArgb(
                System.Convert.ToInt32("ba", 16),
                System.Convert.ToInt32("9e", 16),
                System.Convert.ToInt32("47", 16));
            // The same parsing gives RGB (254, 255, 133).
            m_signatureRandomRangeColor = System.Drawing.Color.FromArgb(
                System.Convert.ToInt32("fe", 16),
                System.Convert.ToInt32("ff", 16),
                System.Convert.ToInt32("85", 16));
        }


        static AnimationData SurpriseParameter()
        {
            ShakingParameter Surprise = new ShakingParameter(15,0,3);

            // A static method has no instance to call GetType() on, so the type is fixed with
            // typeof here.
            return new AnimationData(typeof(Facialexpression), "Surprise", Surprise); ;
        }

        static AnimationData UpsetParameter()
        {
            // Same shape as Surprise, but the first argument is 30 instead of 15.
            ShakingParameter Upset = new ShakingParameter(30,0,3);

            return new AnimationData(typeof(Facialexpression), "Upset", Upset); ;
        }

        static AnimationData ReliefParameter()
        {
            MovingParameter Relief = new MovingParameter(25,0,0.0f,12.0f);
            return new AnimationData(typeof(Facialexpression), "Relief", Relief); ;
        }

        static AnimationData BlinkParameter()
        {
            BlinkingParameter Blink = new BlinkingParameter(0,1,20,0);

            return new AnimationData(typeof(Facialexpression), "Blink", Blink); ;
        }

        static AnimationData DisappointmentParameter()
        {
            // Differs from Blink only in the third argument, which is 10 instead of 20.
            BlinkingParameter Disappointment = new BlinkingParameter(0, 1, 10, 0);

            return new AnimationData(typeof(Facialexpression), "Disappointment", Disappointment); ;
        }
    }

}
