/*
 * Maps raw PCM sample bytes to floats by dividing by each format's full scale. Floats are mapped
 * back by multiplying, rounding and clamping in Scale.
 */
using System;

namespace cylerel.Io
{
    /// <summary>
    /// Converts little-endian PCM samples to and from floats in -1..1. Integer encodings are
    /// clamped to their range.
    /// </summary>
    internal static class SampleConverter
    {
        /// <summary>
        /// Unsigned 8-bit audio is centred on 128: byte 0 gives -1, 128 gives 0 and 255 gives
        /// 0.9921875.
        /// </summary>
        public static float ToFloatFromByte(byte[] bytes, int offset) { return (bytes[offset] - 128) / 128.0f; }

        public static float ToFloatFromInt16(byte[] bytes, int offset) { return BitConverter.ToInt16(bytes, offset) / 32768.0f; }

        public static float ToFloatFromInt24(byte[] bytes, int offset)
        {
            // The (sbyte) cast sign-extends the top byte, so bytes 00 00 80 give -8388608, which
            // is -1.
            return (bytes[offset] | (bytes[offset + 1] << 8) | ((sbyte)bytes[offset + 2] << 16)) / 8388608.0f;
        }

        public static float ToFloatFromInt32(byte[] bytes, int offset) { return (float)(BitConverter.ToInt32(bytes, offset) / 2147483648.0); }

        public static float ToFloatFromFloat(byte[] bytes, int offset) { return BitConverter.ToSingle(bytes, offset); }

        public static float ToFloatFromDouble(byte[] bytes, int offset) { return (float)BitConverter.ToDouble(bytes, offset); }

        /// <summary>
        /// Scale yields -128..127, so adding 128 lands in 0..255.
        /// </summary>
        public static byte[] ToByteAsBytesFromFloat(float value) { return new byte[] { (byte)(Scale(value, 128) + 128) }; }

        public static byte[] ToInt16AsBytesFromFloat(float value) { return BitConverter.GetBytes((short)Scale(value, 32768)); }

        public static byte[] ToInt24AsBytesFromFloat(float value)
        {
            long sample = Scale(value, 8388608);
            // These are the low three bytes of the two's-complement value, least significant
            // first.
            return new byte[] { (byte)sample, (byte)(sample >> 8), (byte)(sample >> 16) };
        }

        public static byte[] ToInt32AsBytesFromFloat(float value) { return BitConverter.GetBytes((int)Scale(value, 2147483648L)); }

        public static byte[] ToFloatAsBytesFromFloat(float value) { return BitConverter.GetBytes(value); }

        public static byte[] ToDoubleAsBytesFromFloat(float value) { return BitConverter.GetBytes((double)value); }

        // Scales to the integer range -fullScale .. fullScale - 1, clamping values outside -1..1.
        private static long Scale(float value, long fullScale)
        {
            // For 16 bits, 1.0 gives 32768, which is clamped to 32767, and 0.5 gives 16384;
            // Math.Round rounds halves to even.
            return Math.Max(-fullScale, Math.Min(fullScale - 1, (long)Math.Round(value * (double)fullScale)));
        }
    }
}
