/*
 * Holds a voice's named start values in a string-keyed dictionary, created empty and replaceable
 * as a whole.
 */
using System.Collections.Generic;

namespace zenroVik
{
    public class StartVoiceParams
    {
        private Dictionary<string, object> m_startParameters = new Dictionary<string, object>();
        public Dictionary<string, object> StartParameters
        {
            get { return m_startParameters; }
            set { m_startParameters = value; }
        }
    }
}
