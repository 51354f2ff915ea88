/*
 * Stores the start and length of an indexed data region, a declared point count, a bits-per-point
 * value and a list of 16-bit points, with a copy constructor and op_Assign that share one copy
 * routine. op_Assign copies NumIndexPoints as it stands rather than deriving it from Points.Count,
 * so callers keep the count and the list consistent themselves.
 */
using System.Collections.Generic;

namespace cylerel.Io.Metadata
{
    public class AudioSeekPointIndex
    {
        public AudioSeekPointIndex(AudioSeekPointIndex other)
        {
            op_Assign(other);
        }
        public AudioSeekPointIndex()
        {
        }
        public AudioSeekPointIndex op_Assign(AudioSeekPointIndex rhs)
        {
            if (this != rhs)
            {
                m_IndexedDataStart = rhs.m_IndexedDataStart;
                m_IndexedDataLength = rhs.m_IndexedDataLength;
                m_NumIndexPoints = rhs.m_NumIndexPoints;
                m_BitsPerPoint = rhs.m_BitsPerPoint;
                // Clears this instance's own list and refills it with rhs's values, so the two
                // keep separate lists; shorts are values, so each point is copied, e.g. points {3,
                // 7} on rhs leave this with its own {3, 7}.
                Points.Clear();
                foreach (var point in rhs.Points)
                    Points.Add(point);
            }
            return this;
        }
        public int IndexedDataStart
        {
            get
            {
                return m_IndexedDataStart;
            }

            set
            {
                m_IndexedDataStart = value;
            }
        }
        public int IndexedDataLength
        {
            get
            {
                return m_IndexedDataLength;
            }

            set
            {
                m_IndexedDataLength = value;
            }
        }
        public short NumIndexPoints
        {
            get
            {
                return m_NumIndexPoints;
            }

            set
            {
                m_NumIndexPoints = value;
            }
        }
        public byte BitsPerPoint
        {
            get
            {
                return m_BitsPerPoint;
            }

            set
            {
                m_BitsPerPoint = value;
            }
        }
        /// <summary>
        /// The getter returns the live list, so changes made through it alter this instance
        /// directly; the setter replaces the list reference.
        /// </summary>
        public List<short> Points
        {
            get
            {
                return m_Points;
            }

            set
            {
                m_Points = value;
            }
        }
        int m_IndexedDataStart;
        int m_IndexedDataLength;
        short m_NumIndexPoints;
        byte m_BitsPerPoint;
        List<short> m_Points = new List<short>();
    }
}
