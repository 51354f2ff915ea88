/*
 * Holds an interpolation method byte, an identification string and a list of
 * EqualisationAdjustmentPoint entries, with copy support that duplicates each point. Because
 * op_Assign builds a new EqualisationAdjustmentPoint per entry, editing a point on the copy does
 * not change the source.
 */
using System.Collections.Generic;

namespace cylerel.Io.Metadata
{
    public class Equalisation
    {
        public Equalisation(Equalisation other)
        {
            op_Assign(other);
        }
        public Equalisation()
        {
        }
        public Equalisation op_Assign(Equalisation rhs)
        {
            if (this != rhs)
            {
                m_InterpolationMethod = rhs.m_InterpolationMethod;
                m_Identification = rhs.m_Identification;
                // Clears the current list in place rather than replacing it, so a reference
                // obtained earlier from AdjustmentPoints sees the new contents; e.g. three source
                // points yield three new point objects here.
                AdjustmentPoints.Clear();
                foreach (var point in rhs.AdjustmentPoints)
                    AdjustmentPoints.Add(new EqualisationAdjustmentPoint(point));
            }
            return this;
        }
        public byte InterpolationMethod
        {
            get
            {
                return m_InterpolationMethod;
            }

            set
            {
                m_InterpolationMethod = value;
            }
        }
        public string Identification
        {
            get
            {
                return m_Identification;
            }

            set
            {
                m_Identification = value;
            }
        }
        public List<EqualisationAdjustmentPoint> AdjustmentPoints
        {
            get
            {
                return m_AdjustmentPoints;
            }

            set
            {
                m_AdjustmentPoints = value;
            }
        }
        byte m_InterpolationMethod;
        string m_Identification;
        List<EqualisationAdjustmentPoint> m_AdjustmentPoints = new List<EqualisationAdjustmentPoint>();
    }
}
