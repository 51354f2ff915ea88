/*
 * Mirrors the start of a WAV file as packed structs. With Pack = 1 there are no gaps between
 * fields, so RiffHeader spans 8 bytes, WaveHeader 12 and FmtChunk 16.
 */
using System.Runtime.InteropServices;

namespace cylerel.Io
{
    /// <summary>
    /// The byte layouts that the quick WAV reader maps a RIFF file onto.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct RiffHeader
    {
        /// <summary>
        /// ByValArray with SizeConst 4 marshals the tag as four inline bytes rather than as a
        /// reference.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] riffTag;
        public uint riffChunkLen;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct FmtChunk
    {
        public ushort format;
        public ushort numberOfChannels;
        public uint sampleFrequency;
        public uint averageBytesPerSecond;
        public ushort blockAlign;
        public ushort bitsPerSample;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct WaveHeader
    {
        public RiffHeader riffHeader;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] waveTag;
    }
}
