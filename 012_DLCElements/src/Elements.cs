/*
 * Defines a sound category called Elements with five sounds: electricity, fire, rock, water and
 * wind. Each sound sits in a backing field behind a property tagged with the category, its name
 * and a position from 1 to 5. The constructor calls GetSounds and then sets two signature colours.
 * Five static helpers pair each sound name with an animation parameter: blinking for electricity
 * and fire, shaking for rock, and moving for water and wind.
 */
using System;
using MAA = Norvevik.Data.AnimationData;
using MAP = Norvevik.Data.AnimationParameters;
using System.Drawing;
using Norvevik.Data;

[module: NorvevikDll("DLC_Elements")]

namespace DLC_Elements
{
    [NorvevikCategory("Elements", 8, 1, 1)]
    public class Elements : NorvevikCategory
    {
        public Elements()
        {
            // GetSounds receives the runtime type and the same "Elements" string that every
            // NorvevikSound attribute below uses.
            GetSounds(GetType(), "Elements");

            // Each two-character string is parsed in base 16 into one colour channel, and the
            // three-argument FromArgb leaves alpha fully opaque.
            m_signatureColor = Color.FromArgb(Convert.ToInt32("ba", 16), Convert.ToInt32("95", 16), Convert.ToInt32("24", 16));
            // The three arguments mean red, green and blue, so red is given directly as 255 and
            // only green and blue come from hex.
            m_signatureRandomRangeColor = Color.FromArgb(255, Convert.ToInt32("e4", 16), Convert.ToInt32("91", 16));
        }

        private NorvevikSound m_electricity;
        
        [NorvevikSound("Elements", "Electricity", 1)]
        public NorvevikSound Electricity
        {
            get { return m_electricity; }
            set { m_electricity = value; }
        }
        private NorvevikSound m_fire;
        
        [NorvevikSound("Elements", "Fire", 2)]
        public NorvevikSound Fire
        {
            get { return m_fire; }
            set { m_fire = value; }
        }
        private NorvevikSound m_rock;
        
        [NorvevikSound("Elements", "Rock", 3)]
        public NorvevikSound Rock
        {
            get { return m_rock; }
            set { m_rock = value; }
        }
        private NorvevikSound m_water;
        
        [NorvevikSound("Elements", "Water", 4)]
        public NorvevikSound Water
        {
            get { return m_water; }
            set { m_water = value; }
        }
        private NorvevikSound m_wind;
        
        [NorvevikSound("Elements", "Wind", 5)]
        public NorvevikSound Wind
        {
            get { return m_wind; }
            set { m_wind = value; }
        }


        private static MAA ElectricityParameter()
        {
            MAP.BlinkingParameter bliking = new MAP.BlinkingParameter(0, 10, 1, 1);
            // The type and name here match the Electricity property, which ties this animation to
            // that sound.
            return new MAA(typeof(Elements), "Electricity", bliking);
        }
        
        private static MAA FireParameter()
        {
            MAP.BlinkingParameter bliking = new MAP.BlinkingParameter(0, 3, 5, 5);
            return new MAA(typeof(Elements), "Fire", bliking);
        }

        private static MAA RockParameter()
        {
            MAP.ShakingParameter shake = new MAP.ShakingParameter(30, 0, 3);
            return new MAA(typeof(Elements), "Rock", shake);
        }
        
        private static MAA WaterParameter()
        {
            MAP.MovingParameter move = new MAP.MovingParameter(25, 0, 0, -60);
            return new MAA(typeof(Elements), "Water", move);
        }
        
        private static MAA WindParameter()
        {
            MAP.MovingParameter move = new MAP.MovingParameter(15, 0, -60, -60);
            return new MAA(typeof(Elements), "Wind", move);
        }
    }
}
