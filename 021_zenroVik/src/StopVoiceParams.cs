/*
 * Holds a voice's named stop values in a string-keyed dictionary, created empty and replaceable as
 * a whole.
 */
using System.Collections.Generic;

namespace zenroVik
{
    public class StopVoiceParams
    {
        private Dictionary<string, object> m_stopParameters = new Dictionary<string, object>();
        public Dictionary<string, object> StopParameters
        {
            get { return m_stopParameters; }
            set { m_stopParameters = value; }
        }
    }
}
