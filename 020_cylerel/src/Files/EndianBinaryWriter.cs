using System.IO;

namespace cylerel.Files
{
    /// <summary>
    /// Writes values to a stream in the byte order of its converter.
    /// </summary>
    public class EndianBinaryWriter
    {
        private LittleEndianBitConverter m_converter;
        private Stream m_stream;

        public EndianBinaryWriter(LittleEndianBitConverter converter, Stream stream)
        {
            m_converter = converter;
            m_stream = stream;
        }

        public Stream BaseStream
        {
            get { return m_stream; }
        }

        public void Seek(int offset, SeekOrigin origin)
        {
            m_stream.Seek(offset, origin);
        }

        public void Close()
        {
            m_stream.Close();
        }

        /// <summary>
        /// One ASCII byte per char, as for chunk ids.
        /// </summary>
        public void Write(char[] chars)
        {
            foreach (char ch in chars) m_stream.WriteByte((byte)ch);
        }

        public void Write(byte value)
        {
            m_stream.WriteByte(value);
        }

        public void Write(ushort value)
        {
            WriteBytes(m_converter.GetBytes(value, 2));
        }

        public void Write(int value)
        {
            WriteBytes(m_converter.GetBytes(value, 4));
        }

        public void Write(uint value)
        {
            WriteBytes(m_converter.GetBytes(value, 4));
        }

        public void Write(float value)
        {
            WriteBytes(m_converter.GetBytes(value));
        }

        /// <summary>
        /// The string in ASCII followed by a NUL.
        /// </summary>
        public void WriteZString(string value)
        {
            Write(value.ToCharArray());
            m_stream.WriteByte(0);
        }

        /// <summary>
        /// Pads with zeros up to the next multiple of n bytes.
        /// </summary>
        public void AlignToWord(int n)
        {
            while (m_stream.Position % n != 0) m_stream.WriteByte(0);
        }

        private void WriteBytes(byte[] bytes)
        {
            m_stream.Write(bytes, 0, bytes.Length);
        }
    }
}
