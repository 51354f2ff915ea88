/*
 * Describes how one named parameter may vary: a numeric range with a mapping curve, a set of
 * allowed enum values, and a list of envelope objects. Clone copies it. Write stores it as a
 * variation XML element whose attributes hold the scalars and a comma-separated enum list. A
 * nested objects element holds one object element per envelope, and Read parses that same layout
 * back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Globalization;
using zenroVik.Modules;

namespace zenroVik
{
    public class ParameterVariation
    {
        public enum Mapping
        {
            Linear,
            Exponential,
            ExponentialInverse,
            HalfSine,
            HalfSineInverse,
        };

        private string m_parameterName;
        public string ParameterName
        {
            get { return m_parameterName; }
            set { m_parameterName = value; }
        }

        private float m_minRange;
        public float MinRange
        {
            get { return m_minRange; }
            set { m_minRange = value; }
        }

        private float m_maxRange;
        public float MaxRange
        {
            get { return m_maxRange; }
            set { m_maxRange = value; }
        }

        private Mapping m_mapping;
        public Mapping ParameterMapping
        {
            get { return m_mapping; }
            set { m_mapping = value; }
        }

        private List<short> m_validEnumValues = new List<short>();
        public List<short> ValidEnumValues
        {
            get { return m_validEnumValues; }
            set { m_validEnumValues = value; }
        }

        private List<object> m_validObjects = new List<object>();
        public List<object> ValidObjects
        {
            get { return m_validObjects; }
            set { m_validObjects = value; }
        }

        /// <summary>
        /// The scalars are copied and each object is replaced by its own envelope Clone. The enum
        /// value list, however, is shared by reference with the original.
        /// </summary>
        public ParameterVariation Clone()
        {
            ParameterVariation clone = new ParameterVariation();

            clone.m_mapping = m_mapping;
            clone.m_maxRange = m_maxRange;
            clone.m_minRange = m_minRange;
            clone.m_parameterName = m_parameterName;
            clone.m_validEnumValues = m_validEnumValues;
            clone.m_validObjects = new List<object>();

            foreach (object obj in m_validObjects)
            {
                // Every object is cast to MultiSegmentEnvelope, so an object of any other type
                // throws InvalidCastException here.
                MultiSegmentEnvelope env = (MultiSegmentEnvelope)obj;
                MultiSegmentEnvelope envelope = env.Clone();

                clone.m_validObjects.Add(envelope);
            }
            return clone;
        }

        public void Write(ref XmlTextWriter writer)
        {
            // write "variation" nodes
            writer.WriteStartElement("variation");
            writer.WriteAttributeString("parameter", m_parameterName);
            writer.WriteAttributeString("minRange", m_minRange.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("maxRange", m_maxRange.ToString(CultureInfo.InvariantCulture));
            // The mapping is written as its enum name, which Read turns back into the value with
            // Enum.Parse.
            writer.WriteAttributeString("mapping", m_mapping.ToString());

            // create a string from "validEnumValues"
            string str = "";
            // Joins the values with commas and no trailing comma: [1, 3, 4] becomes "1,3,4", and
            // an empty list becomes an empty string.
            for (int i = 0; i < m_validEnumValues.Count; i++)
            {
                str += m_validEnumValues[i].ToString();

                if (i != m_validEnumValues.Count - 1)
                {
                    str += ",";
                }
            }
            writer.WriteAttributeString("enumValues", str);

            // write "objects" nodes
            writer.WriteStartElement("objects");

            // write one "object" node for each
            foreach (object obj in m_validObjects)
            {
                // MultiSegmentEnvelope objects
                if (obj is MultiSegmentEnvelope)
                {
                    // Only MultiSegmentEnvelope objects are written; objects of other types are
                    // skipped.
                    writer.WriteStartElement("object");
                    writer.WriteAttributeString("type", "MultiSegmentEnvelope");
                    ((MultiSegmentEnvelope)obj).Write(ref writer);
                    writer.WriteEndElement();
                }
            }
            writer.WriteEndElement();   // objects
            writer.WriteEndElement();   // variation
        }

        /// <summary>
        /// All five attributes must be present, because a missing one makes the indexer return null
        /// before Value is read.
        /// </summary>
        public void Read(XmlNode node)
        {
            m_parameterName = node.Attributes["parameter"].Value;
            m_minRange = Convert.ToSingle(node.Attributes["minRange"].Value, CultureInfo.InvariantCulture);
            m_maxRange = Convert.ToSingle(node.Attributes["maxRange"].Value, CultureInfo.InvariantCulture);
            m_mapping = (Mapping)Enum.Parse(typeof(Mapping), node.Attributes["mapping"].Value);

            // parse the actual enum values from ',' separated text
            string strEnums = node.Attributes["enumValues"].Value;
            List<string> strEnumList = strEnums.Split(',').ToList<string>();
            // Splitting an empty string yields a single empty item. It is cleared, so an empty
            // attribute gives an empty list.
            if (strEnumList.Count == 1 && strEnumList[0] == "")
            {
                strEnumList.Clear();
            }
            m_validEnumValues = new List<short>();
            foreach (string enumValue in strEnumList)
            {
                m_validEnumValues.Add(Convert.ToInt16(enumValue));
            }

            // get the "objects" node
            XmlNodeList objectsNodes = node.SelectNodes("objects");
            // Exactly one objects child is required; having none or several throws.
            if (objectsNodes.Count != 1) throw new Exception();
            XmlNode objectsNode = objectsNodes[0];

            // valid objects
            m_validObjects = new List<object>();

            // get the "object" nodes
            XmlNodeList objectNodes = objectsNode.SelectNodes("object");
            // Every object node is read as a MultiSegmentEnvelope; the type attribute that Write
            // emits is never checked.
            foreach (XmlNode objectNode in objectNodes)
            {
                // MultiSegmentEnvelope object
                MultiSegmentEnvelope env = new MultiSegmentEnvelope();
                env.Read(objectNode);

                m_validObjects.Add(env);
            }
        }
    }
}
