/*
 * Produces an envelope, sample by sample, from a list of segments. Each segment has a level, a
 * duration given as a fraction of the whole envelope, and a curve type. The constructors fill the
 * list with a fixed shape, a caller's list, random values, or a curve that rises, falls or stays
 * level. Setting KeyOn to true restarts playback, and each Tick call then moves through the
 * segments and blends from one level to the next. Event handlers receive "new segment" and
 * "finished" notices, and Write and Read store the segment list as XML.
 */
using System.Collections.Generic;
using System.Xml;
using System;
using System.Xml.Serialization;
using System.Linq;

namespace zenroVik.Modules
{
    public class MultiSegmentEnvelope : IEnvelope
    {
        private bool m_bKeyOn = false;
        /// <summary>
        /// Counts the samples produced since KeyOn was last set to true, and Tick turns it into
        /// time by dividing by m_srate.
        /// </summary>
        private int m_ticks = 0;
        private int m_currentSegment = 0;

        /// <summary>
        /// Position on the 0-to-1 envelope scale where the current segment began, built up by
        /// adding each finished segment's Duration.
        /// </summary>
        private float m_startCurrentSegment = 0.0f;

        private List<Segment> m_segments = new List<Segment>();
        /// <summary>
        /// Total length, in the units of m_ticks / m_srate, over which the segment fractions are
        /// spread.
        /// </summary>
        private float m_duration = 1.0f;
        /// <summary>
        /// Read from Settings once, when the object is built, so a later change to
        /// Settings.SampleRate does not reach this instance.
        /// </summary>
        private float m_srate = Settings.SampleRate;
        public string Name = "";

        public bool KeyOn
        {
            get { return m_bKeyOn; }
            // Setting true restarts from segment 0, even if playback is already running. Setting
            // false marks the segment as -1 and reports "finished".
            set
            {
                m_bKeyOn = value;
                if (m_bKeyOn)
                {
                    m_ticks = 0;
                    m_startCurrentSegment = 0.0f;
                    m_currentSegment = 0;
                    RaiseEvent("new segment", m_currentSegment);
                }
                else
                {
                    m_currentSegment = -1;
                    RaiseEvent("finished", m_currentSegment);
                }
            }
        }

        public float Duration { get { return m_duration; } set { m_duration = value; } }
        /// <summary>
        /// Replacing the list does not reset m_currentSegment, so the index may not fit the new
        /// list while playback is running.
        /// </summary>
        public List<Segment> Segments { get { return m_segments; } set { m_segments = value; } }

        //! Constructor. Builds a default four-segment envelope
        public MultiSegmentEnvelope()
        {
            // Arguments are (type, level, duration). The durations add up to 1.09, so the End
            // segment is reached at position 0.99 and the envelope stays silent after that.
            m_segments.Add(new Segment(Segment.SegmentType.Linear, 0.5f, 0.33f));
            m_segments.Add(new Segment(Segment.SegmentType.Linear, 0.75f, 0.33f));
            m_segments.Add(new Segment(Segment.SegmentType.Linear, 0.25f, 0.33f));
            m_segments.Add(new Segment(Segment.SegmentType.End, 0.5f, 0.1f));
        }
        
        //! Constructor. Builds an envelope from a list of segments
        /*! \param segments a list of segments */
        public MultiSegmentEnvelope(List<Segment> segments)
        {
            // Keeps a reference to the caller's list, so later changes made by the caller show up
            // here.
            m_segments = segments;
        }

        //! Private method that builds a random generated Multi Segment Envelope
        /*! Responds to the constructors that do not specify direction
            \param minSegments minimum number of segments
            \param maxSegments maximum number of segments */
        private void RandomGeneration(int minSegments, int maxSegments)
        {
            int iNumSegments;
            float[] durations;
            float totalDuration = 0.0f;
            int i;
            
            // Random.Next excludes its upper bound, hence the +1, so the count is anywhere from
            // minSegments to maxSegments.
            iNumSegments = m_random.Next(minSegments, maxSegments + 1);

            durations = new float[iNumSegments];
            for (i = 0; i < iNumSegments; i++)
            {
                durations[i] = (float)m_random.NextDouble();
                totalDuration += durations[i];
            }

            for (i = 0; i < iNumSegments; i++)
            {
                // Scales the durations so they add up to 1. For example, draws of 0.6, 0.3, 0.3
                // add up to 1.2 and become 0.5, 0.25, 0.25.
                durations[i] = durations[i] / totalDuration;
            }

            m_segments.Clear();

            Segment s;
            for (i = 0; i < iNumSegments; i++)
            {
                s = new Segment();
                s.Duration = durations[i];
                s.Level = (float)m_random.NextDouble();
                // Next(5) gives 0 to 4, so the cast uses the enum values 1 through 5.
                s.Type = (Segment.SegmentType)(1 + m_random.Next(5));
                m_segments.Add(s);
            }
            // The End segment added at the close makes the list one longer than iNumSegments, and
            // its level is the target the last real segment moves toward.
            s = new Segment(Segment.SegmentType.End, (float)m_random.NextDouble(), (float)m_random.NextDouble());
            m_segments.Add(s);
        }


        //! Constructor. Random generates a Multi Segment Envelope 
        /*! \param minSegments minimum number of segments
            \param maxSegments maximum number of segments */
        public MultiSegmentEnvelope(int minSegments, int maxSegments)
        {
        	RandomGeneration(minSegments, maxSegments);
        }

        //! Constructor. Random generates a Multi Segment Envelope Start and End amplitudes
        /*! \param minSegments minimum number of segments
            \param maxSegments maximum number of segments
            \param startLevel initial level
            \param endLevel final level */
        public MultiSegmentEnvelope(int minSegments, int maxSegments, float startLevel, float endLevel)
        {
       		RandomGeneration(minSegments, maxSegments);

            // The last element is the End segment added by RandomGeneration.
            m_segments[0].Level = startLevel;
            m_segments[m_segments.Count -1].Level = endLevel;
        }

        //! Constructor. Random generates a Multi Segment Envelope upwards, downwards or stable 
        /*! \param numSegments number of segments
            \param direction direction of the envelope */
        public MultiSegmentEnvelope(int numSegments, Direction direction)
        {
            int i;

            Segment s;
            // Builds numSegments + 1 points, with the End segment as the last one.
            for (i = 0; i <= numSegments; i++)
            {
                s = new Segment();
                
                if (i == numSegments)
                {
                    s.Type = Segment.SegmentType.End;
                }
                else
                {
                    s.Type = Segment.SegmentType.Linear;
                }
                m_segments.Add(s);
            }

            // These track the lowest and highest levels so the levels can be rescaled to 0 to 1 at
            // the end.
            float minVal = float.MaxValue;
            float maxVal = float.MinValue;

            switch (direction)
            {
                case Direction.Up:
                    m_segments[0].Level = minVal = 0.0f;
                    m_segments[numSegments].Level = maxVal = 1.0f;
                    break;
                case Direction.Down:
                    m_segments[0].Level = maxVal = 1.0f;
                    m_segments[numSegments].Level = minVal = 0.0f;
                    break;
                case Direction.Stable:
                    m_segments[0].Level = minVal = 0.5f;
                    m_segments[numSegments].Level = maxVal = 0.5f;
                    break;
            }
            // The whole length starts in segment 0 and is halved each time a point is split off
            // from it.
            m_segments[0].Duration = 1.0f;

            // Midpoint displacement. With numSegments 4, the first pass sets point 2 from points 0
            // and 4 and splits durations to 0.5/0.5. The next pass sets points 1 and 3, giving
            // four durations of 0.25.
            int half = numSegments / 2;
            int exp = 2;
            for (; half != 0; half /= 2)
            {
                int j = half;
                while (j < numSegments)
                {
                    // A level of exactly 0 counts as not yet set, so points filled in an earlier
                    // pass are skipped.
                    if (m_segments[j].Level == 0.0f)
                    {
                        m_segments[j].Level = (m_segments[j - half].Level + m_segments[j + half].Level) / 2.0f;
                        // The random offset lies between -1/exp and 1/exp, so it shrinks as exp
                        // grows from 2: ±0.5, then ±1/3, and so on.
                        m_segments[j].Level += (float)(m_random.NextDouble() * 2.0f - 1.0f) / exp;
                        m_segments[j - half].Duration /= 2.0f;
                        m_segments[j].Duration = m_segments[j - half].Duration;
                        if (m_segments[j].Level < minVal)
                        {
                            minVal = m_segments[j].Level;
                        }
                        if (m_segments[j].Level > maxVal)
                        {
                            maxVal = m_segments[j].Level;
                        }
                    }
                    j += half;
                }
                exp++;
            }

            // Rescales all points into 0 to 1. For Stable, the ends at 0.5 are moved too: with one
            // midpoint at 0.7, the ends become 0 and the midpoint 1.
            if (maxVal > minVal)
            for (i = 0; i <= numSegments; i++)
            {
                m_segments[i].Level -= minVal;
                m_segments[i].Level = m_segments[i].Level / (maxVal - minVal);
            }
        }

        public override string ToString()
        {
            string s = "";
            for (int i = 0; i < m_segments.Count; i++)
            {
                Segment current = m_segments[i];
                // Floats use the current culture here, unlike Write. Each entry ends with " - ",
                // for example "#0 (0.33,0.5,Linear) - ".
                s += "#" + i + " (" + current.Duration + "," + current.Level + "," + current.Type + ") - ";
            }
            return s;
        }

        public MultiSegmentEnvelope Clone()
        {
            // The default constructor's segments are replaced below. Name and event subscribers
            // are not copied.
            MultiSegmentEnvelope clone = new MultiSegmentEnvelope();
            clone.m_bKeyOn = this.m_bKeyOn;
            clone.m_currentSegment = this.m_currentSegment;
            clone.m_duration = this.m_duration;
            clone.m_srate = this.m_srate;
            clone.m_startCurrentSegment = this.m_startCurrentSegment;
            clone.m_ticks = this.m_ticks;
            clone.m_segments = new List<Segment>();
            foreach (Segment s in m_segments)
            {
                // Each segment is rebuilt, so changing the clone's segments leaves this envelope
                // unchanged.
                clone.m_segments.Add(new Segment(s.Type, s.Level, s.Duration));
            }
            return clone;
        }

        public void Write(ref XmlTextWriter writer)
        {
            // Writes only the Segment elements, so the caller must open and close the parent
            // element. Duration and Name are not stored.
            foreach (Segment s in m_segments)
            {
                writer.WriteStartElement("Segment");
                writer.WriteAttributeString("duration", s.Duration.ToString(System.Globalization.CultureInfo.InvariantCulture));
                writer.WriteAttributeString("level", s.Level.ToString(System.Globalization.CultureInfo.InvariantCulture));
                writer.WriteAttributeString("type", s.Type.ToString());
                writer.WriteEndElement();
            }
        }

        public void Read(XmlNode node)
        {
            // Clears the current segments first, then loads them from the Segment child elements
            // of node in document order.
            m_segments.Clear();

            XmlNodeList segments = node.SelectNodes("Segment");
            Segment s;
            foreach (XmlNode segment in segments)
            {
                s = new Segment();
                s.Level = (float)Convert.ToSingle(segment.Attributes["level"].Value,
                    System.Globalization.CultureInfo.InvariantCulture);
                s.Duration = (float)Convert.ToSingle(segment.Attributes["duration"].Value,
                    System.Globalization.CultureInfo.InvariantCulture);
                // Type is parsed by its enum name, which matches the Type.ToString() text that
                // Write stores.
                s.Type = (Segment.SegmentType)Enum.Parse(typeof(Segment.SegmentType),
                    segment.Attributes["type"].Value);
                m_segments.Add(s);
            }
        }

        //! Generates an output
        /*! \return an output. 0 if the envelope has finished */
        public float Tick()
        {
            float tickOutput = 0.0f;

            if (KeyOn)
            {
                // Example: at a rate of 44100, tick 22050 with m_duration 1 gives position 0.5. In
                // the default envelope that is r = (0.5-0.33)/0.33 ≈ 0.515 in segment 1, so the
                // output is 0.75 + (0.25-0.75)·0.515 ≈ 0.49.
                float currentTime = (float)m_ticks / m_srate;
                if (currentTime < m_duration)
                {
                    float currentPos = currentTime / m_duration;
                    // Moves forward at most one segment per tick once the position passes the
                    // current segment's end.
                    if ((currentPos - m_startCurrentSegment) > m_segments[m_currentSegment].Duration)
                    {
                        m_startCurrentSegment += m_segments[m_currentSegment].Duration;
                        
                        m_currentSegment++;

                        // Reaching the last index means the End segment. It reports -1, and the
                        // output from here on is 0.
                        if (m_currentSegment == m_segments.Count - 1)
                        {
                        	RaiseEvent("finished", -1);
                        }
                        else
                        {
                        	RaiseEvent("new segment", m_currentSegment);
                        }
                    }

                    float transitionInSegment;
                    int currentSegment = m_currentSegment;

                    transitionInSegment = (currentPos - m_startCurrentSegment);

                    // Fraction through the current segment, where 0 is its start and 1 its end,
                    // before the curve is applied.
                    float r = ((float)transitionInSegment / (float)m_segments[currentSegment].Duration);
                    float rLin = 0.0f;
                    switch (m_segments[currentSegment].Type)
                    {
                        case Segment.SegmentType.None:
                            tickOutput = 0.0f;
                            break;
                        case Segment.SegmentType.Linear:
                            rLin = r;
                            break;
                        case Segment.SegmentType.Exponential:
                            // Cubic ease-in: r = 0.5 gives 0.125. The inverse below gives 0.875.
                            rLin = (float)System.Math.Pow(r, 3);
                            break;
                        case Segment.SegmentType.InverseExponential:
                            rLin = 1.0f - (float)System.Math.Pow(1.0f - r, 3);
                            break;
                        case Segment.SegmentType.HalfSine:
                            // Shifted sine running from 0 to 1: r = 0.25 gives about 0.146, and r
                            // = 0.5 gives 0.5.
                            rLin = 0.5f + 0.5f * (float)System.Math.Sin(System.Math.PI * r - System.Math.PI / 2.0f);
                            break;
                        case Segment.SegmentType.InverseHalfSine:
                            // Arcsine curve from 0 to 1: r = 0.25 gives asin(-0.5) = -π/6, so (π -
                            // π/3)/(2π) = 1/3.
                            rLin = (float)(System.Math.PI + 2.0f * System.Math.Asin((r - 0.5f) / 0.5f)) / (2.0f * (float)System.Math.PI);
                            break;
                        case Segment.SegmentType.End:
                            break;
                    }

                    // For None and End, rLin stays 0, so when a next segment exists the output
                    // holds the current segment's level.
                    if (currentSegment + 1 < m_segments.Count)
                    {
                        tickOutput = m_segments[currentSegment].Level + ((m_segments[currentSegment + 1].Level - m_segments[currentSegment].Level) * rLin);
                    }
                    
                    // The counter only moves while time is left, so it stops at the first tick
                    // that reaches m_duration.
                    m_ticks++;
                }
                else
                {
                    // Writes the fields directly, and reports "finished" unless the End segment
                    // already reported it.
                    m_bKeyOn = false;
                    if (m_currentSegment != m_segments.Count - 1)
                    {
                        RaiseEvent("finished", -1);
                    }
                    m_currentSegment = -1;
                     
                }
            }
            return tickOutput;
        }

        public event Patch.PatchEventHandler MSEnvelopeEvent;
        /// <summary>
        /// Each call adds another handler and replaces Name, which is passed with every event.
        /// </summary>
        public void SetEventHandler(string name, Patch.PatchEventHandler handler)
        {
            MSEnvelopeEvent += new Patch.PatchEventHandler(handler);
            Name = name;
        }

        /// <summary>
        /// extraInfo carries the new segment index, or -1 when the envelope finishes.
        /// </summary>
        private void RaiseEvent(String eventName, object extraInfo)
        {
            if (MSEnvelopeEvent != null)
            {
                MSEnvelopeEvent(this, new Patch.PatchEventArgs(Name, eventName, extraInfo));
            }
        }

        public enum Direction { Up, Down, Stable };
        //! Static member to allow random generation
        static Random m_random = new Random();
    }
}
