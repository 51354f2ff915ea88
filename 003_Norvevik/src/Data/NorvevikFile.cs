/*
 * Groups a name, a sound string and a list of MetaParameterValue entries. Each entry holds a name,
 * a value, and a minimum and maximum random value as floats.
 */
using System.Collections.Generic;

namespace Norvevik.Data
{
    public class NorvevikFile
    {
        private string m_name;
        private string m_sound;
        private List<MetaParameterValue> m_metaparameters;
        public class MetaParameterValue
        {
            private string m_name;
            private string m_value;
            private float m_minRandom;
            private float m_maxRandom;

        }

        public void Read()
        {

        }

        public void Write()
        {

        }
    }
}
