/*
 * Holds a list of offset/amplitude points and reads it as a piecewise-linear curve. The
 * constructor and the Points setter run Validate, which needs a first offset of 0 and strictly
 * increasing non-negative offsets; GetAmplitude relies on that order, and GetLength takes the last
 * point's offset as the length. Normalize and Scale change the EnvelopePoint objects in place, so
 * a list the caller passed in is edited too, and neither runs Validate again.
 */
using System;
using System.Collections.Generic;

namespace cylerel
{
    public class Envelope
    {
        private List<EnvelopePoint> m_points = new List<EnvelopePoint>();
        public List<EnvelopePoint> Points
        {
            get { return m_points; }

            set { Validate(value); m_points = value; }
        }

        /// <summary>
        /// Starts with no points, so GetLength and Normalize, which index the last point, throw
        /// ArgumentOutOfRangeException until points are set.
        /// </summary>
        public Envelope(){}
        public Envelope(List<EnvelopePoint> points)
        {
            Validate(points);
            m_points = points;
        }

        /// <summary>
        /// Divides offsets by the last (largest) offset and amplitudes by the largest absolute
        /// amplitude, so offsets end in [0, 1] and amplitudes in [-1, 1]; for example (0, 2), (4,
        /// -5) becomes (0, 0.4), (1, -1). Nothing changes if either divisor is 0.
        /// </summary>
        public void Normalize()
        {
            float maxAmp = GetMaxAmplitude();
            float maxOffset = m_points[m_points.Count - 1].Offset;
            if (maxOffset != 0 && maxAmp != 0)
            {
                foreach (EnvelopePoint p in m_points)
                {
                    p.Offset /= maxOffset;
                    p.Amplitude /= maxAmp;
                }
            }
        }

        public float GetAmplitude(float offset)
        {
            if (offset < 0 || offset > GetLength())
                return 0;
            else if (offset == 0)
                return m_points[0].Amplitude;
            else
            {
                // Scans for the first point whose offset reaches the requested one and
                // interpolates linearly from the point before it; with points (0, 0), (2, 1), (4,
                // 3) and offset 3 the scan stops at i = 2 and gives 1 + 2 * 1 / 2 = 2.
                int i = 0;
                while (offset > m_points[i].Offset)
                {
                    ++i;
                    if (offset <= m_points[i].Offset)
                    {
                        float amp = m_points[i - 1].Amplitude + (m_points[i].Amplitude - m_points[i - 1].Amplitude) * (offset - m_points[i - 1].Offset) / (m_points[i].Offset - m_points[i - 1].Offset);
                        return amp;
                    }
                }
                // Reached for a NaN offset, which fails every comparison above.
                return 0;
            }
        }

        public float GetMaxAmplitude()
        {
            float amp = 0;
            foreach (EnvelopePoint p in m_points)
            {
                if (Math.Abs(p.Amplitude) > amp) amp = Math.Abs(p.Amplitude);
            }

            return amp;
        }

        public float GetLength()
        {
            return m_points[m_points.Count - 1].Offset;
        }

        public void Scale(float offsetScale, float amplitudeScale)
        {
            // The assert is checked only in debug builds, and offsets are not validated again, so
            // the increasing order holds only for a positive offsetScale.
            System.Diagnostics.Debug.Assert(offsetScale != 0 && amplitudeScale != 0);

            foreach (EnvelopePoint p in m_points)
            {
                p.Offset *= offsetScale;
                p.Amplitude *= amplitudeScale;
            }
        }

        private void Validate(List<EnvelopePoint> points)
        {
            if (points == null)
                throw new Exception("There are no points in this envelope");
            // An empty list fails here with the List indexer's ArgumentOutOfRangeException rather
            // than one of these messages.
            if (points[0].Offset != 0)
                throw new Exception("The first point of an envelope must have an offset of 0.");

            float currOffset = -1;
            foreach (EnvelopePoint p in points)
            {
                // Equal offsets are rejected as well as decreasing ones.
                if (p.Offset >= 0 && p.Offset > currOffset)
                    currOffset = p.Offset;
                else
                    throw new Exception("The envelope is not valid because the points are not sorted by increasing offsets.");
            }

        }

        public class EnvelopePoint
        {
            private float m_offset;
            private float m_amplitude;
            private object m_data;

            public EnvelopePoint()
            {
                m_offset = 0;
                m_amplitude = 0;
                m_data = null;
            }

            public EnvelopePoint(float offset, float amplitude)
            {
                m_offset = offset;
                m_amplitude = amplitude;
                m_data = null;
            }

            public EnvelopePoint(float offset, float amplitude, object data)
            {
                m_offset = offset;
                m_amplitude = amplitude;
                m_data = data;
            }

            public float Offset
            {
                get
                {
                    return m_offset;
                }

                set
                {
                    m_offset = value;
                }
            }

            public float Amplitude
            {
                get
                {
                    return m_amplitude;
                }

                set
                {
                    m_amplitude = value;
                }
            }

            public object Data
            {
                get { return m_data; }
                set { m_data = value; }
            }

            public override string ToString()
            {
                return String.Format("Offset: {0}; Amp: {1}; Data: {2}", Offset, Amplitude, Data);
            }
        }
    }
}
