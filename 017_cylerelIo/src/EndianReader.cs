using System;
using System.IO;
using System.Text;

namespace cylerel.Io
{
    /// <summary>
    /// Reads numbers of a chosen byte order (big-endian unless littleEndian) and strings from a
    /// stream. Every read subtracts the bytes it consumed from the caller's remaining count.
    /// </summary>
    internal class EndianReader
    {
        private readonly Stream m_stream;
        private readonly bool m_littleEndian;

        public EndianReader(Stream stream, bool littleEndian = false)
        {
            m_stream = stream;
            m_littleEndian = littleEndian;
        }

        public int ReadInt32(ref int remaining) { return BitConverter.ToInt32(ReadNumber(4, ref remaining), 0); }

        public uint ReadUInt32(ref int remaining) { return BitConverter.ToUInt32(ReadNumber(4, ref remaining), 0); }

        public short ReadInt16(ref int remaining) { return BitConverter.ToInt16(ReadNumber(2, ref remaining), 0); }

        public ushort ReadUInt16(ref int remaining) { return BitConverter.ToUInt16(ReadNumber(2, ref remaining), 0); }

        public byte ReadByte(ref int remaining) { return ReadNumber(1, ref remaining)[0]; }

        /// <summary>
        /// Returns fewer bytes than asked for at the end of the stream.
        /// </summary>
        public byte[] ReadBytes(int count, ref int remaining)
        {
            byte[] bytes = new byte[Math.Max(count, 0)];
            int read = 0, got;
            while (read < bytes.Length && (got = m_stream.Read(bytes, read, bytes.Length - read)) > 0)
            {
                read += got;
            }
            remaining -= read;
            if (read < bytes.Length)
            {
                Array.Resize(ref bytes, read);
            }
            return bytes;
        }

        /// <summary>
        /// Reads length bytes of text. With pad, a pad byte follows when the bytes read since
        /// startRemaining are odd in number, as IFF strings are padded to an even length.
        /// </summary>
        public string ReadString(TextEncoding encoding, int length, int startRemaining, bool pad, ref int remaining)
        {
            string text = GetEncoding(encoding).GetString(ReadBytes(length, ref remaining)).TrimEnd('\0');
            if (pad && ((startRemaining - remaining) & 1) != 0)
            {
                ReadByte(ref remaining);
            }
            return text;
        }

        /// <summary>
        /// Reads a count byte and that many bytes of text, padded like ReadString.
        /// </summary>
        public string ReadPascalString(TextEncoding encoding, int startRemaining, bool pad, ref int remaining)
        {
            return ReadString(encoding, ReadByte(ref remaining), startRemaining, pad, ref remaining);
        }

        /// <summary>
        /// Reads up to a zero byte (consumed, not returned), at most maxBytes bytes.
        /// </summary>
        public string ReadNullTerminatedString(TextEncoding encoding, int maxBytes, ref int remaining)
        {
            MemoryStream text = new MemoryStream();
            int value;
            while (maxBytes-- > 0 && (value = m_stream.ReadByte()) >= 0)
            {
                remaining--;
                if (value == 0)
                {
                    break;
                }
                text.WriteByte((byte)value);
            }
            return GetEncoding(encoding).GetString(text.ToArray());
        }

        private byte[] ReadNumber(int size, ref int remaining)
        {
            byte[] bytes = ReadBytes(size, ref remaining);
            if (bytes.Length < size)
            {
                throw new EndOfStreamException("EndianReader - unexpected end of stream");
            }
            if (BitConverter.IsLittleEndian != m_littleEndian)
            {
                Array.Reverse(bytes);
            }
            return bytes;
        }

        internal static Encoding GetEncoding(TextEncoding encoding)
        {
            switch (encoding)
            {
                case TextEncoding.UnicodeEncodedString:
                    return Encoding.Unicode;
                case TextEncoding.UnicodeBeEncodedString:
                    return Encoding.BigEndianUnicode;
                case TextEncoding.Utf8EncodedString:
                    return new UTF8Encoding(false);
                default:
                    return Encoding.ASCII;
            }
        }
    }

    /// <summary>
    /// Writes what EndianReader reads. Every write returns the number of bytes it wrote.
    /// </summary>
    internal class EndianWriter
    {
        private readonly Stream m_stream;
        private readonly bool m_littleEndian;

        public EndianWriter(Stream stream, bool littleEndian = false)
        {
            m_stream = stream;
            m_littleEndian = littleEndian;
        }

        public int WriteInt32(int value) { return WriteNumber(BitConverter.GetBytes(value)); }

        public int WriteUInt32(uint value) { return WriteNumber(BitConverter.GetBytes(value)); }

        public int WriteInt16(short value) { return WriteNumber(BitConverter.GetBytes(value)); }

        public int WriteUInt16(ushort value) { return WriteNumber(BitConverter.GetBytes(value)); }

        public int WriteByte(byte value)
        {
            m_stream.WriteByte(value);
            return 1;
        }

        public int WriteBytes(byte[] bytes)
        {
            if (bytes == null)
            {
                return 0;
            }
            m_stream.Write(bytes, 0, bytes.Length);
            return bytes.Length;
        }

        /// <summary>
        /// Writes the text in exactly length bytes (cut or zero-filled), or whole when length is
        /// negative; with pad, adds a zero byte when the count is odd.
        /// </summary>
        public int WriteString(TextEncoding encoding, string text, int length, bool pad)
        {
            byte[] bytes = EndianReader.GetEncoding(encoding).GetBytes(text ?? "");
            if (length >= 0)
            {
                Array.Resize(ref bytes, length);
            }
            int written = WriteBytes(bytes);
            return pad && (written & 1) != 0 ? written + WriteByte(0) : written;
        }

        /// <summary>
        /// Writes a count byte and up to 255 bytes of ASCII text, padded like WriteString.
        /// </summary>
        public int WritePascalString(string text, bool pad)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(text ?? "");
            int length = Math.Min(bytes.Length, 255);
            int written = WriteByte((byte)length);
            written += WriteString(TextEncoding.AsciiEncodedString, text ?? "", length, false);
            return pad && (written & 1) != 0 ? written + WriteByte(0) : written;
        }

        /// <summary>
        /// Writes the text and a zero byte, at most maxBytes bytes in all.
        /// </summary>
        public int WriteNullTerminatedString(TextEncoding encoding, string text, int maxBytes)
        {
            byte[] bytes = EndianReader.GetEncoding(encoding).GetBytes(text ?? "");
            return WriteString(encoding, text, Math.Min(bytes.Length, maxBytes - 1), false) + WriteByte(0);
        }

        private int WriteNumber(byte[] bytes)
        {
            if (BitConverter.IsLittleEndian != m_littleEndian)
            {
                Array.Reverse(bytes);
            }
            return WriteBytes(bytes);
        }
    }
}
