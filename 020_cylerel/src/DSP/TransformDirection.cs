/*
 * Declares transform directions, with forward and backwards given opposite signs.
 */
namespace cylerel.DSP
{
    public enum TransformDirection
    {
        Forward = 1,
        Backwards = -1
    }
}
