/*
 * Holds the lambda rate of the Poisson distribution and writes it as an XML attribute or as a
 * binary float.
 */
using System;
using System.Xml;

using cylerel.Files;
namespace cylerel.Modelling.Probabililty_Distributions
{
    [ProbabilityDistributionParameters("PoissonParameters")]
    [Serializable()]
    public class PoissonParameters : DistributionParameters
    {
        public PoissonParameters() : base() { }
        public PoissonParameters(float lambda) : base()
        {
            m_lambda = lambda;
        }

        private float m_lambda;

        public float Lambda
        {
            get { return m_lambda; }
            set { m_lambda = value; }
        }

        public override void ReadXml(XmlReader reader)
        {
            try
            {
                // A Lambda value that fails to convert raises an exception that is swallowed,
                // leaving m_lambda as it was.
                m_lambda = Convert.ToSingle(reader["Lambda"]);
            }
            catch { }
        }

        public override void WriteXml(XmlWriter writer)
        {
            // Attributes of the current element, where ReadXml reads them.
            writer.WriteAttributeString("type", GetType().ToString());
            writer.WriteAttributeString("Lambda", Lambda.ToString());
        }

        public override void Write(ref EndianBinaryWriter writer)
        {
            // Only lambda is written here; unlike the XML form, no type name goes into the binary
            // form.
            writer.Write(m_lambda);
            writer.AlignToWord(4); //4 bytes per WORD
        }
    }
}
