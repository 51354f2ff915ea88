/*
 * Reads the header chunks of a RIFF/WAVE stream to fill an AudioFileInfo with channel count, bit
 * depth, sample rate, bit rate and frame count, without decoding any samples.
 * GetAudioFileInfoQuick walks the chunks in order, requiring the WAVE tag before fmt and fmt
 * before data, and keeps a running count of the bytes left. It skips data and unknown chunk bodies
 * by moving the stream position, then can pass the stream to LoadMetadata. Both methods put the
 * caller's stream position back before returning, so the stream is left where it was found.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using cylerel.Io.Metadata;

namespace cylerel.Io
{
    /// <summary>
    /// Holds no state: its constructors and dispose methods are empty, and all parsing is done by
    /// the static members.
    /// </summary>
    internal sealed class AudioFileWaveQuick : IDisposable
    {
        protected AudioFileWaveQuick()
        {
        }

        public AudioFileWaveQuick(Stream stream)
        {
        }

        private void ReleaseResources()
        {
        }

        /// <summary>
        /// Requires a readable, seekable stream and parses from its current position, treating
        /// everything from there to the end as the file. An error is swallowed, and the partly
        /// filled info returned, only when every tracked field, including the file path, was
        /// already found; otherwise the error propagates. populateMetadataProperty is marshalled as
        /// a one-byte bool and decides whether LoadMetadata runs after the chunk walk.
        /// </summary>
        public static AudioFileInfo GetAudioFileInfoQuick(System.IO.Stream stream, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool populateMetadataProperty)
        {
            // Format tags accepted in the fmt chunk; any other value fails the parse.
            const ushort formatPcm = 1;
            const ushort formatIeeeFloat = 3;
            const ushort formatIbmMuLaw = 0x101;
            const ushort formatIbmALaw = 0x102;
            const ushort formatIbmAdpcm = 0x103;
            const ushort formatExtensible = 0xfffe;
            if (stream == null)
            {
                throw new ArgumentNullException("AudioFileWaveQuick::GetAudioFileInfoQuick - stream is null");
            }
            if (!stream.CanRead)
            {
                throw new ArgumentException("AudioFileWaveQuick::GetAudioFileInfoQuick - stream must be readable");
            }
            if (!stream.CanSeek)
            {
                throw new ArgumentException("AudioFileWaveQuick::GetAudioFileInfoQuick - stream must be seekable");
            }
            AudioFileInfo fileInfo = new AudioFileInfo(AudioFormat.Wave);
            BinaryReader reader = new BinaryReader(stream);
            bool channelsFound = false;
            bool bitDepthFound = false;
            bool framesFound = false;
            bool sampleRateFound = false;
            bool bitRateFound = false;
            bool filePathFound = false;
            // The path is recorded only when the stream's runtime type is one that FileStream can
            // be assigned to; for other streams filePathFound stays false, so any later error is
            // rethrown.
            if (stream.GetType().IsAssignableFrom(typeof(FileStream)))
            {
                fileInfo.FilePath = ((FileStream) stream).Name;
                filePathFound = true;
            }
            // position is restored in the finally block; remaining counts the unread bytes and
            // must reach exactly zero for the loop to end normally.
            long position = stream.Position;
            long remaining = stream.Length - position;
            try
            {
                try
                {
                    // Sizes of the unmanaged struct layouts, used both to bound each read and to
                    // reduce remaining.
                    uint riffHeaderSize = (uint) Marshal.SizeOf(typeof(RiffHeader));
                    uint fmtChunkSize = (uint) Marshal.SizeOf(typeof(FmtChunk));
                    uint waveHeaderSize = (uint) Marshal.SizeOf(typeof(WaveHeader));
                    bool waveTagFound = false;
                    bool fmtFound = false;
                    if (remaining < waveHeaderSize)
                    {
                        throw new Exception("AudioFileWaveQuick::GetAudioFileInfoQuick - Not enough data to read WAVE tag");
                    }
                    // Each pass reads one chunk header and dispatches on its four-character tag;
                    // every branch subtracts exactly what it read or skipped from remaining.
                    while (remaining != 0L)
                    {
                        if (remaining < riffHeaderSize)
                        {
                            throw new Exception("AudioFileWaveQuick::GetAudioFileInfoQuick - Not enough data to read next riff header");
                        }
                        byte[] buffer = reader.ReadBytes((int) riffHeaderSize);
                        if (buffer.Length != riffHeaderSize)
                        {
                            throw new Exception("AudioFileWaveQuick::GetAudioFileInfoQuick - Failed to read RIFF header");
                        }
                        remaining -= riffHeaderSize;
                        // The buffer is pinned so Marshal.PtrToStructure can copy its bytes into
                        // the struct layout, and the handle is released straight after.
                        GCHandle handle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
                        RiffHeader header = (RiffHeader) Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(RiffHeader));
                        handle.Free();
                        byte[] fourCC = header.riffTag;
                        // RIFF tag: the next four bytes must be the WAVE form type, and
                        // waveTagFound is what a later fmt chunk checks for.
                        if ((fourCC[0] == 0x52) && (fourCC[1] == 0x49) && (fourCC[2] == 0x46) && (fourCC[3] == 0x46))
                        {
                            if (remaining < 4L)
                            {
                                throw new Exception("AudioFileWaveQuick::GetAudioFileInfoQuick - Not enough data to read WAVE tag");
                            }
                            buffer = reader.ReadBytes(4);
                            if (buffer.Length != 4)
                            {
                                throw new Exception("AudioFileWaveQuick::GetAudioFileInfoQuick - Failed to read WAVE tag");
                            }
                            remaining -= 4L;
                            // An odd RIFF length over an odd byte count means the last chunk lacks
                            // its pad byte, so that byte is counted as if it were there.
                            if (((header.riffChunkLen & 1) != 0) && ((remaining & 1L) != 0))
                            {
                                remaining += 1L;
                            }
                            if ((buffer[0] != 0x57) || (buffer[1] != 0x41) || (buffer[2] != 0x56) || (buffer[3] != 0x45))
                            {
                                throw new Exception("AudioFileWaveQuick::GetAudioFileInfoQuick - WAVE tag was incorrect");
                            }
                            waveTagFound = true;
                        }
                        else if ((fourCC[0] == 0x66) && (fourCC[1] == 0x6d) && (fourCC[2] == 0x74) && (fourCC[3] == 0x20))
                        {
                            // fmt chunk: only accepted after the WAVE tag has been read.
                            if (!waveTagFound)
                            {
                                throw new Exception("AudioFileWaveQuick::GetAudioFileInfoQuick - fmt tag found before WAVE tag");
                            }
                            if (remaining < fmtChunkSize)
                            {
                                throw new Exception("AudioFileWaveQuick::GetAudioFileInfoQuick - Not enough data to read fmt tag");
                            }
                            buffer = reader.ReadBytes((int) fmtChunkSize);
                            if (buffer.Length != fmtChunkSize)
                            {
                                throw new Exception("AudioFileWaveQuick::GetAudioFileInfoQuick - Failed to read fmt header");
                            }
                            remaining -= fmtChunkSize;
                            handle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
                            FmtChunk chunk = (FmtChunk) Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(FmtChunk));
                            handle.Free();
                            ushort format = chunk.format;
                            if ((format != formatPcm) && (format != formatIeeeFloat) && (format != formatIbmALaw) && (format != formatIbmMuLaw) && (format != formatIbmAdpcm) && (format != formatExtensible))
                            {
                                throw new Exception("AudioFileWaveQuick::GetAudioFileInfoQuick - an invalid fmt format was encountered");
                            }
                            if (chunk.numberOfChannels == 0)
                            {
                                throw new Exception("AudioFileWaveQuick::GetAudioFileInfoQuick - an invalid channel count was encountered");
                            }
                            fileInfo.NumChannels = chunk.numberOfChannels;
                            channelsFound = true;
                            ushort bitsPerSample = chunk.bitsPerSample;
                            // Maps the stored bit count to a depth: 8 is unsigned, 16 and 24 are
                            // signed, 32 is Float for IEEE float and Signed32 for every other
                            // accepted format, and 64 is accepted only for IEEE float; any other
                            // count fails the parse.
                            if (bitsPerSample == 8)
                            {
                                fileInfo.BitDepth = UncompressedBitDepth.Unsigned8;
                            }
                            else if (bitsPerSample == 0x10)
                            {
                                fileInfo.BitDepth = UncompressedBitDepth.Signed16;
                            }
                            else if (bitsPerSample == 0x18)
                            {
                                fileInfo.BitDepth = UncompressedBitDepth.Signed24;
                            }
                            else if (bitsPerSample == 0x20)
                            {
                                fileInfo.BitDepth = format == formatIeeeFloat ? UncompressedBitDepth.Float : UncompressedBitDepth.Signed32;
                            }
                            else if (bitsPerSample == 0x40 && format == formatIeeeFloat)
                            {
                                fileInfo.BitDepth = UncompressedBitDepth.Double;
                            }
                            else
                            {
                                throw new Exception("AudioFileWaveQuick::GetAudioFileInfoQuick - an invalid bit depth was encountered");
                            }
                            bitDepthFound = true;
                            // Bytes per second times 8 gives bits per second; for example, 176400
                            // << 3 = 1411200 for 16-bit stereo at 44100 Hz.
                            fileInfo.BitRate = (float) (chunk.averageBytesPerSecond << 3);
                            bitRateFound = true;
                            fileInfo.SampleRate = (float) chunk.sampleFrequency;
                            sampleRateFound = true;
                            // A chunk length larger than the fixed FmtChunk layout means an
                            // extension follows: a two-byte size is read and rounded up to even,
                            // and that many bytes are consumed so the stream lands on the next
                            // chunk header.
                            if (header.riffChunkLen > fmtChunkSize)
                            {
                                if (remaining < 2L)
                                {
                                    throw new Exception("AudioFileWaveQuick::GetAudioFileInfoQuick - Not enough data to read extended format chunk size");
                                }
                                short extensionSize = reader.ReadInt16();
                                remaining -= 2L;
                                if ((extensionSize & 1) != 0)
                                {
                                    extensionSize = (short) (extensionSize + 1);
                                }
                                // Also catches a raw size of 32767, which rounds up to 32768 and
                                // wraps to -32768 in a short.
                                if (extensionSize < 0)
                                {
                                    throw new Exception("AudioFileWaveQuick::GetAudioFileInfoQuick - an invalid extended format chunk size was encountered");
                                }
                                if (remaining < extensionSize)
                                {
                                    throw new Exception("AudioFileWaveQuick::GetAudioFileInfoQuick - Not enough data to read extended format chunk");
                                }
                                buffer = reader.ReadBytes(extensionSize);
                                if (buffer.Length != extensionSize)
                                {
                                    throw new Exception("AudioFileWaveQuick::GetAudioFileInfoQuick - Failed to read extended format chunk");
                                }
                                remaining -= extensionSize;
                            }
                            fmtFound = true;
                        }
                        else if ((fourCC[0] == 100) && (fourCC[1] == 0x61) && (fourCC[2] == 0x74) && (fourCC[3] == 0x61))
                        {
                            // data chunk: needs a prior fmt chunk, because the frame count below
                            // divides by the bit depth and channel count taken from it.
                            if (!fmtFound)
                            {
                                throw new Exception("AudioFileWaveQuick::GetAudioFileInfoQuick - data tag found before fmt tag");
                            }
                            uint chunkLength = header.riffChunkLen;
                            // Here the pad byte is added before the bounds check, so an odd-length
                            // data chunk must be followed by its pad byte or covered by the
                            // RIFF-length adjustment above.
                            if ((chunkLength & 1) != 0)
                            {
                                header.riffChunkLen = chunkLength + 1;
                            }
                            if (remaining < header.riffChunkLen)
                            {
                                throw new Exception("AudioFileWaveQuick::GetAudioFileInfoQuick - Not enough data to skip data body");
                            }
                            // Frame count comes from the padded body length: if BitDepthAsUInt is
                            // 16, bytesPerSample is 2, so a 176400-byte body gives 88200 samples
                            // and, with 2 channels, 44100 frames.
                            uint bytesPerSample = fileInfo.BitDepthAsUInt >> 3;
                            uint sampleCount = header.riffChunkLen / bytesPerSample;
                            fileInfo.NumFrames = sampleCount / fileInfo.NumChannels;
                            framesFound = true;
                            // The body is skipped by seeking rather than reading, so sample data
                            // is never loaded.
                            stream.Position += header.riffChunkLen;
                            remaining -= header.riffChunkLen;
                        }
                        else
                        {
                            // Any other chunk is skipped; unlike the data branch, its length is
                            // bounds-checked before the pad byte is added.
                            uint chunkLength = header.riffChunkLen;
                            if (remaining < chunkLength)
                            {
                                throw new Exception("AudioFileWaveQuick::GetAudioFileInfoQuick - Not enough data to skip body of riff chunk");
                            }
                            if ((chunkLength & 1) != 0)
                            {
                                header.riffChunkLen = chunkLength + 1;
                            }
                            stream.Position += header.riffChunkLen;
                            remaining -= header.riffChunkLen;
                        }
                    }
                    // Runs only after the chunk walk has used up the stream without error.
                    if (populateMetadataProperty)
                    {
                        LoadMetadata(stream, fileInfo);
                    }
                }
                catch (Exception)
                {
                    // Partial success is tolerated only when every field has been set; if any is
                    // missing, the original exception is rethrown unchanged.
                    if (!(channelsFound && bitDepthFound && framesFound && sampleRateFound && bitRateFound && filePathFound))
                    {
                        throw;
                    }
                }
            }
            finally
            {
                if (stream != null)
                {
                    // Runs on success and on failure, so the caller's position is restored either
                    // way.
                    stream.Position = position;
                }
            }
            return fileInfo;
        }

        /// <summary>
        /// Seeks to the start so the metadata reader sees the whole file no matter where the quick
        /// parse began, then restores the caller's position. The wave format is added only when it
        /// holds data, but IsLoaded is set in both cases.
        /// </summary>
        protected static void LoadMetadata(Stream stream, AudioFileInfo fileInfo)
        {
            fileInfo.Metadata.SupportedFormatTypes = AudioFileMetadataFormatType.Wave;
            long position = stream.Position;
            stream.Seek(0L, SeekOrigin.Begin);
            AudioFileMetadataFormatWave wave = new AudioFileMetadataFormatWave();
            wave.LoadMetadata(stream);
            if (wave.ContainsData())
            {
                fileInfo.Metadata.AddMetadataFormat(wave);
            }
            fileInfo.Metadata.IsLoaded = true;
            stream.Position = position;
        }

        protected void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        }

        /// <summary>
        /// Dispose(true) does no work here; finalization is suppressed as the standard dispose
        /// pattern requires.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
