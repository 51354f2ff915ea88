/*
 * Declares a Filter subclass that holds an enum of three analog filter families.
 */
using cylerel.DSP;

namespace cylerel.DSP
{
    public class IIR : Filter
    {
        #region Enums

        public enum AnalogType
        {
            Butterworth,
            Chebyshev,
            Elliptic,
        }

        #endregion
    }
}
