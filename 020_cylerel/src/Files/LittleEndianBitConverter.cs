namespace cylerel.Files
{
    /// <summary>
    /// Turns values into their little-endian bytes, whatever the machine's own order.
    /// </summary>
    public class LittleEndianBitConverter
    {
        public byte[] GetBytes(long value, int count)
        {
            byte[] bytes = new byte[count];
            for (int i = 0; i < count; i++) bytes[i] = (byte)(value >> (8 * i));
            return bytes;
        }

        public byte[] GetBytes(float value)
        {
            return GetBytes(System.BitConverter.ToInt32(System.BitConverter.GetBytes(value), 0), 4);
        }
    }
}
