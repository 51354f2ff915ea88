/*
 * Declares a sound category called "Events" with four sounds: Turnabout, Insight, Climax and
 * Action. Each sound is a property backed by a field and tagged with the category, its name and an
 * ordinal. The constructor registers these sounds by passing the class's own type to GetSounds,
 * then sets two signature colors. Private static builders create AnimationData for each sound name
 * from shaking or moving parameters.
 */
using System;
using System.Drawing;
using Norvevik.Data;
using Norvevik.Data.AnimationParameters;

[module: NorvevikDll("DLC_Events")]

namespace DLC_Events {
    [NorvevikCategory("Events", 3, 1, 0)]
    public class Events : NorvevikCategory {
        #region Norvevik attributes
        private NorvevikSound m_turnabout;
        /// <summary>
        /// The third attribute argument runs from 1 to 4 across the four sounds, in declaration
        /// order.
        /// </summary>
        [NorvevikSound("Events", "Turnabout", 1)]
        public NorvevikSound Turnabout {
            get { return m_turnabout; }
            set { m_turnabout = value; }
        }

        private NorvevikSound m_insight;
        [NorvevikSound("Events", "Insight", 2)]
        public NorvevikSound Insight {
            get { return m_insight; }
            set { m_insight = value; }
        }

        private NorvevikSound m_climax;
        [NorvevikSound("Events", "Climax", 3)]
        public NorvevikSound Climax {
            get { return m_climax; }
            set { m_climax = value; }
        }

        private NorvevikSound m_action;
        [NorvevikSound("Events", "Action", 4)]
        public NorvevikSound Action {
            get { return m_action; }
            set { m_action = value; }
        }
        #endregion

        public Events() {
            // Passes the same "Events" category name that every NorvevikSound attribute on this class
            // carries.
            GetSounds(GetType(), "Events");
            // Each hex pair is parsed in base 16, so "ba", "95" and "24" become RGB(186, 149, 36).
            m_signatureColor = Color.FromArgb(Convert.ToInt32("ba", 16), Convert.ToInt32("95", 16), Convert.ToInt32("24", 16));
            // Likewise, "ff", "e4" and "91" give RGB(255, 228, 145).
            m_signatureRandomRangeColor = Color.FromArgb(Convert.ToInt32("ff", 16), Convert.ToInt32("e4", 16), Convert.ToInt32("91", 16));
        }

        #region Animation
        #region Parameters
        private static AnimationData InsightParameter() {
            ShakingParameter p1 = new ShakingParameter(30, 0, 3);

            // The name string matches the one in the Insight sound attribute.
            return new AnimationData(typeof(Events), "Insight", new AnimationParameter[] { p1 });
        }

        private static AnimationData ActionParameter() {
            MovingParameter p1 = new MovingParameter(30, 0, 0f, -20f);
            MovingParameter p2 = new MovingParameter(80, 0, 0f, 0f);

            // The two moving parameters go into the array in order: p1 with -20f as its last
            // argument, then p2 with 0f.
            return new AnimationData(typeof(Events), "Action", new AnimationParameter[] { p1, p2 });
        }

        private static AnimationData ClimaxParameter() {
            // Same arguments as Turnabout; it differs from Insight only in the third value, 1
            // instead of 3.
            ShakingParameter p1 = new ShakingParameter(30, 0, 1);

            return new AnimationData(typeof(Events), "Climax", new AnimationParameter[] { p1 });
        }

        private static AnimationData TurnaboutParameter() {
            ShakingParameter p1 = new ShakingParameter(30, 0, 1);

            return new AnimationData(typeof(Events), "Turnabout", new AnimationParameter[] { p1 });
        }
        #endregion
        #endregion
    }
}
