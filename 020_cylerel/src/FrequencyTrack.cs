/*
 * Stores a time-ordered list of spectral points, each giving an offset in frames, a frequency, a
 * magnitude and a width. AddPoint keeps the list sorted by offset, which StartOffset, EndOffset
 * and GetClosestFrame rely on. The smoothing methods replace one field of every point in place
 * with a running mean. On an empty track or an out-of-range index, the accessors return null, -1
 * or 0 and RemovePoint(int) does nothing.
 */
using System;
using System.Collections.Generic;

using cylerel.Modelling.Curve_Fitting;

namespace cylerel
{
    public class FrequencyTrack
    {
        /// <summary>
        /// A plain holder of four values; the track's smoothing changes these fields in place, so a
        /// point fetched with GetPoint sees those changes.
        /// </summary>
        public class FrequencyTrackPoint
        {
            private float m_offset = 0.0f; // in frames
            private float m_magnitude = 0.0f; // no units
            private float m_frequency = 0.0f; // Hz
            private float m_width = 0.0f; // Hz

            public FrequencyTrackPoint()
            {
                m_offset = 0.0f;
                m_magnitude = 0.0f;
                m_frequency = 0.0f;
                m_width = 0.0f;
            }

            public FrequencyTrackPoint(float offset, float frequency, float magnitude, float width)
            {
                m_offset = offset;
                m_magnitude = magnitude;
                m_frequency = frequency;
                m_width = width;
            }

            #region Properties

            public float Offset
            {
                get { return m_offset; }
                set { m_offset = value; }
            }

            public float Magnitude
            {
                get { return m_magnitude; }
                set { m_magnitude = value; }
            }

            public float Frequency
            {
                get { return m_frequency; }
                set { m_frequency = value; }
            }

            public float Width
            {
                get { return m_width; }
                set { m_width = value; }
            }

            #endregion

            #region IO

            public override string ToString()
            {
                return string.Format("Freq: {0}; Mag: {1}; Width {2}; Offset {3}", Frequency, Magnitude, Width, Offset);
            }

            #endregion
        }

        public enum MagnitudeScale
        {
            Linear,
            Logarithmic,
        }

        private List<FrequencyTrackPoint> m_points = new List<FrequencyTrackPoint>();
        private MagnitudeScale m_magnitudeScale = MagnitudeScale.Linear;

        #region Properties

        public int Length
        {
            get { return m_points.Count; }
        }

        public MagnitudeScale Scale
        {
            get { return m_magnitudeScale; }
            set { m_magnitudeScale = value; }
        }


        /// <summary>
        /// Correct as the start only because AddPoint keeps points in offset order; the same holds
        /// for EndOffset.
        /// </summary>
        public float StartOffset
        {
            get { if (m_points.Count == 0) return 0.0f; else return m_points[0].Offset; }
        }

        public float EndOffset
        {
            get { if (m_points.Count == 0) return 0.0f; else return m_points[m_points.Count - 1].Offset; }
        }

        /// <summary>
        /// Arithmetic mean of the point frequencies, or 0 for an empty track. Example: 200, 300 and
        /// 400 Hz give 300 Hz.
        /// </summary>
        public float AverageFreq
        {
            get { if (m_points.Count == 0) return 0.0f; else
                    {
                        float val = 0.0f;
                        foreach (FrequencyTrackPoint frame in m_points)
                            val += frame.Frequency;

                        val /= m_points.Count;
                        return val;
                    }
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Returns null instead of throwing for an index outside 0 to Length - 1.
        /// </summary>
        public FrequencyTrackPoint GetPoint(int index)
        {
            if (index < 0 || index >= m_points.Count) return null;
            return m_points[index];
        }

        public void AddPoint(uint offset, float frequency, float magnitude, float width)
        {
            AddPoint(new FrequencyTrackPoint(offset, frequency, magnitude, width));
        }

        /// <summary>
        /// Keeps points sorted by Offset. An offset at or after the last one is appended, and one
        /// before the first goes to the front. Any other offset goes right after the last point
        /// whose offset is equal or smaller, so equal offsets keep their insertion order. Example:
        /// offsets [0, 2, 5] plus 3 match f = 2 (2 &lt;= 3 &lt; 5) and become [0, 2, 3, 5].
        /// </summary>
        public void AddPoint(FrequencyTrackPoint frequencyTrackPoint)
        {
            int index = 0;

            if ((m_points.Count == 0) ||
                (m_points.Count > 0 && m_points[m_points.Count - 1].Offset <= frequencyTrackPoint.Offset))
            {
                m_points.Add(frequencyTrackPoint);
            }
            else
            {
                if (m_points[0].Offset > frequencyTrackPoint.Offset)
                {
                    index = 0;
                }
                else
                {
                    for (int f = 1; f < m_points.Count; ++f)
                    {
                        if (frequencyTrackPoint.Offset >= m_points[f - 1].Offset &&
                            frequencyTrackPoint.Offset < m_points[f].Offset)
                        {
                            index = f;
                            break;
                        }
                    }
                }

                m_points.Insert(index, frequencyTrackPoint);
            }
        }

        public void RemovePoint(int index)
        {
            if (index < 0 || index >= m_points.Count) return;
            m_points.RemoveAt(index);
        }

        /// <summary>
        /// Removes the first match; FrequencyTrackPoint does not override Equals, so matching is by
        /// reference and a new point with the same values is not found.
        /// </summary>
        public void RemovePoint(FrequencyTrackPoint frequencyTrackPoint)
        {
            m_points.Remove(frequencyTrackPoint);
        }

        /// <summary>
        /// Returns the index of the first point whose offset is at or after the given one, clamped
        /// to the first and last points, and -1 for an empty track. Example: offsets [0, 2, 5] and
        /// 3 give 2, the point at 5.
        /// </summary>
        public int GetClosestFrame(float offset)
        {
            if (m_points.Count == 0) return -1;
            if (offset <= m_points[0].Offset) return 0;
            if (offset >= m_points[m_points.Count - 1].Offset) return m_points.Count - 1;

            for (int f = 1; f < Length; ++f)
                if (offset <= m_points[f].Offset) return f;

            return -1;
        }

        /// <summary>
        /// Replaces each frequency with the mean of the last n original values ending at that
        /// point; the first n points average only the values up to them. The queue holds values
        /// read before they are overwritten, so smoothed results never feed later means. Example: n
        /// = 3 on [3, 6, 9, 12] gives [3, 4.5, 6, 9]. A track with n or fewer points is left
        /// unchanged.
        /// </summary>
        public void SmoothFrequencies(int n)
        {
            if (!(m_points.Count > n))
                return;

            List<float> queue = new List<float>(n);

            float sum = 0.0f;

            for (int f = 0; f < m_points.Count; ++f)
            {
                if (f < n)
                {
                    queue.Add(m_points[f].Frequency);
                    sum += m_points[f].Frequency;
                    m_points[f].Frequency = sum / (f + 1);
                }
                else
                {
                    // Drops the oldest value from the sum and shifts the window left by one,
                    // freeing queue[n - 1] for the current point.
                    sum -= queue[0];
                    for (int i = 0; i < n - 1; ++i)
                        queue[i] = queue[i + 1];

                    queue[n - 1] = m_points[f].Frequency;
                    sum += m_points[f].Frequency;
                    m_points[f].Frequency = sum / n;
                }
            }
        }

        /// <summary>
        /// Same running mean as SmoothFrequencies, applied to Magnitude.
        /// </summary>
        public void SmoothMagnitudes(int n)
        {
            if (!(m_points.Count > n))
                return;

            List<float> queue = new List<float>(n);

            float sum = 0.0f;

            for (int f = 0; f < m_points.Count; ++f)
            {
                if (f < n)
                {
                    queue.Add(m_points[f].Magnitude);
                    sum += m_points[f].Magnitude;
                    m_points[f].Magnitude = sum / (f + 1);
                }
                else
                {
                    sum -= queue[0];
                    for (int i = 0; i < n - 1; ++i)
                        queue[i] = queue[i + 1];

                    queue[n - 1] = m_points[f].Magnitude;
                    sum += m_points[f].Magnitude;
                    m_points[f].Magnitude = sum / n;
                }
            }
        }

        /// <summary>
        /// Same running mean as SmoothFrequencies, applied to Width.
        /// </summary>
        public void SmoothWidths(int n)
        {
            if (!(m_points.Count > n))
                return;

            List<float> queue = new List<float>(n);

            float sum = 0.0f;

            for (int f = 0; f < m_points.Count; ++f)
            {
                if (f < n)
                {
                    queue.Add(m_points[f].Width);
                    sum += m_points[f].Width;
                    m_points[f].Width = sum / (f + 1);
                }
                else
                {
                    sum -= queue[0];
                    for (int i = 0; i < n - 1; ++i)
                        queue[i] = queue[i + 1];

                    queue[n - 1] = m_points[f].Width;
                    sum += m_points[f].Width;
                    m_points[f].Width = sum / n;
                }
            }
        }

        #region IO

        public override string ToString()
        {
            return String.Format("Length = {0}; Start = {1}; End = {2}", Length, StartOffset, EndOffset);
        }

        #endregion

        #endregion
    }
}
