/*
 * Holds the shape R and rate Alpha of a gamma distribution and moves them in and out of XML
 * attributes and a binary stream.
 */
using System;
using System.Xml;
using cylerel.Files;

namespace cylerel.Modelling.Probabililty_Distributions
{
    [Serializable]
    [ProbabilityDistributionParameters("GammaParameters")]
    public class GammaParameters : DistributionParameters
    {
        float m_r;
        float m_alpha;

        public GammaParameters() { }
        public GammaParameters(float r, float alpha) { m_r = r; m_alpha = alpha; }

        public float R
        {
            get { return m_r; }
            set { m_r = value; }
        }

        public float Alpha
        {
            get { return m_alpha; }
            set { m_alpha = value; }
        }

        #region I/O
        /// <summary>
        /// Reads the "R" and "Alpha" attributes. If a conversion throws, the exception is swallowed
        /// and the fields keep whatever they held, so R may be updated while Alpha is not.
        /// </summary>
        public override void ReadXml(XmlReader reader)
        {
            try
            {
                m_r = Convert.ToSingle(reader["R"]);
                m_alpha = Convert.ToSingle(reader["Alpha"]);
            }
            catch { }
        }
        public override void WriteXml(XmlWriter writer)
        {
            writer.WriteAttributeString("type", GetType().ToString());
            writer.WriteAttributeString("R", R.ToString());
            writer.WriteAttributeString("Alpha", Alpha.ToString());
        }

        /// <summary>
        /// Writes R before Alpha as two floats, so any reader must take them in that order.
        /// </summary>
        public override void Write(ref EndianBinaryWriter writer)
        {
            writer.Write(m_r);
            writer.Write(m_alpha);
            writer.AlignToWord(4);
        }
        #endregion
    }
}
