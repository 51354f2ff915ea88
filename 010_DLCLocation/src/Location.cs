/*
 * Defines the "Location" sound category of five sounds (classroom, office, park, restaurant and
 * station) and registers this assembly as the "DLC_Location" module. The constructor loads the
 * sounds and sets the category's two signature colours. Each sound is a property with a backing
 * field and a NorvevikSound attribute whose third argument numbers it 1 to 5. Each sound also has
 * a private static method that builds blinking animation data under that same sound name.
 */
using System;
using System.Drawing;
using Norvevik.Data;
using AnimationParameters = Norvevik.Data.AnimationParameters;

[module: NorvevikDll("DLC_Location")]

namespace DLC_Location
{
    [NorvevikCategoryAttribute("Location", 7, 1, 1)]
    public class Location : NorvevikCategory
    {
        

        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
        public Location()
        {
            // GetType() returns the runtime type, so an instance of a derived class would pass
            // that derived type here rather than Location.
            GetSounds(this.GetType(), "Location");
            // シグネチャのカラーを変更
            m_signatureColor = Color.FromArgb(Convert.ToInt32("0d", 16), Convert.ToInt32("88", 16), Convert.ToInt32("af", 16));
            // Each channel is parsed from a two-digit hexadecimal string, which gives a value from
            // 0 to 255 as FromArgb requires. The three-argument FromArgb leaves alpha fully
            // opaque.
            m_signatureRandomRangeColor = Color.FromArgb(Convert.ToInt32("df", 16), Convert.ToInt32("ff", 16), Convert.ToInt32("28", 16));
        }

        #region NorvevikSound

        // 教室
        [NorvevikSound("Location", "ClassRoom", 1)]
        public NorvevikSound ClassRoom
        {
            get { return m_classRoom; }
            set { m_classRoom = value; }
        }
        NorvevikSound m_classRoom;

        private static AnimationData ClassRoomParameter()
        {
            // All five sounds use these same four blinking arguments; only the name passed to
            // AnimationData differs.
            AnimationParameters.BlinkingParameter blinkingParameter = new AnimationParameters.BlinkingParameter(0, 1, 300, 0);
            // typeof(Location) is fixed at compile time, so this data names Location even where
            // the constructor's GetType() would give a derived type.
            return new AnimationData((typeof(Location)), "ClassRoom", blinkingParameter);
        }
        
        // オフィス
        [NorvevikSound("Location", "Office", 2)]
        public NorvevikSound Office
        {
            get { return m_office; }
            set { m_office = value; }
        }
        NorvevikSound m_office;


        private static AnimationData OfficeParameter()
        {
            AnimationParameters.BlinkingParameter blinkingParameter = new AnimationParameters.BlinkingParameter(0, 1, 300, 0);
            return new AnimationData((typeof(Location)), "Office", blinkingParameter);
        }

        // 公園
        [NorvevikSound("Location", "Park", 3)]
        public NorvevikSound Park
        {
            get { return m_park; }
            set { m_park = value; }
        }
        NorvevikSound m_park;

        private static AnimationData ParkParameter()
        {
            AnimationParameters.BlinkingParameter blinkingParameter = new AnimationParameters.BlinkingParameter(0, 1, 300, 0);
            return new AnimationData((typeof(Location)), "Park", blinkingParameter);
        }

        // レストラン
        [NorvevikSound("Location", "Restaurant", 4)]
        public NorvevikSound Restaurant
        {
            get { return m_restaurant; }
            set { m_restaurant = value; }
        }
        NorvevikSound m_restaurant;

        private static AnimationData RestaurantParameter()
        {
            AnimationParameters.BlinkingParameter blinkingParameter = new AnimationParameters.BlinkingParameter(0, 1, 300, 0);
            // The name string matches the second argument of this sound's attribute.
            return new AnimationData((typeof(Location)), "Restaurant", blinkingParameter);
        }
        
        // 駅
        [NorvevikSound("Location", "Station", 5)]
        public NorvevikSound Station
        {
            get { return m_station; }
            set { m_station = value; }
        }
        NorvevikSound m_station;

        private static AnimationData StationParameter()
        {
            AnimationParameters.BlinkingParameter blinkingParameter = new AnimationParameters.BlinkingParameter(0, 1, 300, 0);
            // Last of the five; a new sound would follow the same property, field and parameter
            // pattern.
            return new AnimationData((typeof(Location)), "Station", blinkingParameter);
        }


        #endregion

    }
}
