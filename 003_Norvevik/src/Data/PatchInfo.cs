/*
 * Holds parallel tables of category names and of sound names per category, in Japanese and
 * English. It builds default file names and a genre string for the entry chosen by CurrentCategory
 * and CurrentSound. Initialize must run before any getter, because the lists start as null.
 */
using System.Collections.Generic;

namespace Norvevik.Data
{
    /// <summary>
    /// パッチ情報
    /// </summary>
    static class PatchInfo
    {
        /// <summary>
        /// Both indexes are 1-based, and the getters subtract 1. Categories 1, 2, 3 and 9 have four
        /// sounds and the others have five. An index out of range throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static int CurrentCategory = 1;
        public static int CurrentSound = 1;

        private static List<string> m_categories = null;
        private static List<List<string>> m_sounds = null;
        private static List<List<string>> m_soundsEN = null;

        public static void Initialize()
        {
            m_categories = new List<string> { "Magic", "Fighting", "Event", "Face", "Moves", "Pets", "Locations", "Elements", "Foley"};
            m_sounds = new List<List<string>>();
            m_sounds.Add(new List<string> { "キララ", "キイィン", "パァ", "キラリン" });
            m_sounds.Add(new List<string> { "ドッ", "ドドド", "ガッ", "ギュイン" });
            m_sounds.Add(new List<string> { "ドォン", "ピイィン", "オォン", "びっくり" });
            m_sounds.Add(new List<string> { "ぱちぱち", "しょぼーん", "ほっ", "びっくり", "あたふた" });
            m_sounds.Add(new List<string> { "ゴオオオ", "ピコピコ", "トトト", "バッ", "サササ" });
            m_sounds.Add(new List<string> { "タルト", "ショコラ", "ゴーダ", "リエット", "ロボ" });
            m_sounds.Add(new List<string> { "教室", "オフィス", "公園", "ラーメン屋", "駅" });
            m_sounds.Add(new List<string> { "電気", "炎", "岩", "水", "風" });
            m_sounds.Add(new List<string> { "衝撃音", "接触音", "足音", "布擦れ" });

            // Positions match m_sounds entry for entry, so the same indexes pick the English
            // counterpart.
            m_soundsEN = new List<List<string>>();
            m_soundsEN.Add(new List<string> { "Spell", "Protection", "Transformation", "Event" });
            m_soundsEN.Add(new List<string> { "Punch", "Combo", "Block", "Skill" });
            m_soundsEN.Add(new List<string> { "Turnabout", "Insight", "Climax", "Comical" });
            m_soundsEN.Add(new List<string> { "Blink", "Disappointment", "Relief", "Surprise", "Upset" });
            m_soundsEN.Add(new List<string> { "Big Move", "Tiny Move", "Run", "Dodge", "Vanish" });
            m_soundsEN.Add(new List<string> { "Tart", "Chocolat", "Gouda", "Rillette", "Droid" });
            m_soundsEN.Add(new List<string> { "Classroom", "Office", "Park", "Ramen", "Station" });
            m_soundsEN.Add(new List<string> { "Electricity", "Fire", "Rock", "Water", "Wind" });
            m_soundsEN.Add(new List<string> { "Impact", "Contact", "Footsteps", "Clothing" });
        }

        public static string GetDefaultNameFileName()
        {
            // With CurrentCategory 2 and CurrentSound 3, this gives Fighting_ガッ.
            return m_categories[CurrentCategory - 1] + "_" + m_sounds[CurrentCategory - 1][CurrentSound - 1];
        }

        public static string GetDefaultNameFileNameEN()
        {
            // The same indexes give Fighting_Block.
            return m_categories[CurrentCategory - 1] + "_" + m_soundsEN[CurrentCategory - 1][CurrentSound - 1];
        }
        public static string GetWaveFileGenre()
        {
            // The same indexes give Fighting - ガッ.
            return m_categories[CurrentCategory - 1] + " - " + m_sounds[CurrentCategory - 1][CurrentSound - 1];
        }
    }

}
