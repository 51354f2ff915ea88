/*
 * Base for distribution parameter sets. It holds a bin factor and provides empty XML and binary
 * I/O hooks, which subclasses such as the gamma parameters override to handle their own values.
 */
using System;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Xml;
using cylerel.Files;


namespace cylerel.Modelling.Probabililty_Distributions
{
    [Serializable]
    public class DistributionParameters : IXmlSerializable
    {
        int m_binFactor = 0;
        public int BinFactor
        {
            get { return m_binFactor; }
            set { m_binFactor = value; }
        }

        #region I/O
        public XmlSchema GetSchema()
        {
            return null;
        }

        public virtual void ReadXml(XmlReader reader)
        {

        }

        public virtual void WriteXml(XmlWriter writer)
        {
          
        }

        /// <summary>
        /// Does nothing here, so a parameter set without an override writes no bytes.
        /// </summary>
        public virtual void Write(ref EndianBinaryWriter writer)
        {

        }
        #endregion
    }
}
