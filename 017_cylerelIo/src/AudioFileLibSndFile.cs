/*
 * Reads and writes audio through libsndfile, using the file's .NET stream as storage.
 * sf_open_virtual gets a table of static callbacks plus a GCHandle to this object as context, and
 * each callback resolves that handle back to the stream. The reading constructor fills FileInfo
 * from what libsndfile reports, the writing constructor builds libsndfile's format code from
 * FileInfo, and both close and rethrow on failure. Read and Write move float frames in blocks,
 * converting channel counts through the MultichannelAdapter. Derived types load and save metadata,
 * and Close saves the closing metadata only after the native close.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using cylerel.Io.Metadata;

namespace cylerel.Io
{
    /// <summary>
    /// The base of the file types that libsndfile reads and writes. libsndfile works on the .NET
    /// stream through its virtual I/O callbacks; the context handed to them is m_gcHandleToThis.
    /// </summary>
    internal abstract class AudioFileLibSndFile : AudioFile
    {
        private const string SndFile = "libsndfile.so.1";
        /// <summary>
        /// Only these two modes are passed to sf_open_virtual, one for each constructor.
        /// </summary>
        private const int SfmRead = 0x10, SfmWrite = 0x20;
        /// <summary>
        /// The major format types: ToAudioFormat compares a format's masked type part against them,
        /// and ToSndFileFormat ORs one with a sub-format.
        /// </summary>
        protected const int SfFormatWav = 0x010000, SfFormatAiff = 0x020000, SfFormatFlac = 0x170000, SfFormatOgg = 0x200000, SfFormatMpeg = 0x230000;
        /// <summary>
        /// The type mask keeps a format's major type and the sub mask keeps its encoding; for
        /// example, 0x170003 splits into type 0x170000 and sub-format 3.
        /// </summary>
        private const int SfFormatVorbis = 0x0060, SfFormatTypeMask = 0x0FFF0000, SfFormatSubMask = 0xFFFF;
        protected const int SfcSetCompressionLevel = 0x1301;
        /// <summary>
        /// Frames per native call, so the progress callback runs between blocks: 10000 frames go as
        /// 4096, 4096 and 1808 and report 40, 81 and 100.
        /// </summary>
        private const uint BlockFrames = 4096;

        /// <summary>
        /// Mirrors libsndfile's SF_INFO field for field in sequential layout, with frames as a
        /// long. On read, sf_open_virtual fills it; on write, it carries the rate, channels and
        /// format in.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct SF_INFO
        {
            public long frames;
            public int samplerate, channels, format, sections, seekable;
        }

        private delegate long VirtualGetLengthProc(IntPtr context);
        private delegate long VirtualSeekProc(long offset, int whence, IntPtr context);
        private delegate long VirtualReadProc(IntPtr buffer, long count, IntPtr context);
        private delegate long VirtualWriteProc(IntPtr buffer, long count, IntPtr context);
        private delegate long VirtualTellProc(IntPtr context);

        /// <summary>
        /// A function-pointer table in the field order libsndfile expects (length, seek, read,
        /// write, tell); each delegate is marshalled as a native callback.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct SF_VIRTUAL_IO
        {
            public VirtualGetLengthProc getLength;
            public VirtualSeekProc seek;
            public VirtualReadProc read;
            public VirtualWriteProc write;
            public VirtualTellProc tell;
        }

        // Held in a static so the callbacks outlive every native handle.
        private static readonly SF_VIRTUAL_IO VirtualIo = new SF_VIRTUAL_IO { getLength = VirtualGetLength, seek = VirtualSeek, read = VirtualRead, write = VirtualWrite, tell = VirtualTell };

        [DllImport(SndFile, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr sf_open_virtual(ref SF_VIRTUAL_IO virtualIo, int mode, ref SF_INFO info, IntPtr context);
        [DllImport(SndFile, CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe long sf_readf_float(IntPtr sndFile, float* buffer, long frames);
        [DllImport(SndFile, CallingConvention = CallingConvention.Cdecl)]
        private static extern unsafe long sf_writef_float(IntPtr sndFile, float* buffer, long frames);
        [DllImport(SndFile, CallingConvention = CallingConvention.Cdecl)]
        private static extern long sf_seek(IntPtr sndFile, long frames, int whence);
        [DllImport(SndFile, CallingConvention = CallingConvention.Cdecl)]
        private static extern int sf_close(IntPtr sndFile);
        [DllImport(SndFile, CallingConvention = CallingConvention.Cdecl)]
        protected static extern int sf_command(IntPtr sndFile, int command, ref double data, int dataSize);
        [DllImport(SndFile, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr sf_strerror(IntPtr sndFile);

        /// <summary>
        /// The native handle from sf_open_virtual; it is zero when nothing is open, which Close
        /// uses to skip the native close.
        /// </summary>
        protected IntPtr m_sndFile;

        protected AudioFileLibSndFile()
        {
        }

        protected AudioFileLibSndFile(Stream stream, AudioFileInfo newFileInfo, MultichannelAdapter multichannelAdapter)
            : base(stream, newFileInfo, multichannelAdapter)
        {
        }

        /// <summary>
        /// Opens the stream for writing the format and bit depth of newFileInfo.
        /// </summary>
        protected AudioFileLibSndFile(Stream stream, FileAccess fileAccess, AudioFileInfo newFileInfo, MultichannelBehaviour multichannelBehaviour)
            : base(stream, newFileInfo, new MultichannelAdapter(multichannelBehaviour, 1, 8))
        {
            // Any failure after base construction closes what was opened and rethrows, so the
            // half-built object releases its handle and stream.
            try
            {
                if (fileAccess == FileAccess.Read)
                    throw new ArgumentException("AudioFileLibSndFile::AudioFileLibSndFile - fileAccess must be write, or readwrite");
                // Seeking is required because libsndfile positions the stream through VirtualSeek,
                // which does nothing on a stream that cannot seek.
                if (!stream.CanWrite || !stream.CanSeek)
                    throw new ArgumentException("AudioFileLibSndFile::AudioFileLibSndFile - stream must be writable and seekable");
                if (!ValidateAudioFileInfo())
                    throw new ArgumentException("AudioFileLibSndFile::AudioFileLibSndFile - newFileInfo does not suit this file type");
                // The native channel count comes from the adapter and is what libsndfile writes;
                // FileInfo.NumChannels stays the caller's count.
                m_numChannelsNative = m_multichannelAdapter.GetNumChannelsWhenWriting(FileInfo.NumChannels);
                SF_INFO info = new SF_INFO { samplerate = (int)FileInfo.SampleRate, channels = (int)m_numChannelsNative, format = ToSndFileFormat(FileInfo) };
                Open(SfmWrite, ref info);
                // SaveMetadataFileStart runs only once the native file is open, while
                // SaveMetadataFileEnd waits for Close.
                SaveMetadataFileStart();
            }
            catch
            {
                Close();
                throw;
            }
        }

        /// <summary>
        /// Opens the stream for reading; the file info comes from the stream.
        /// </summary>
        protected AudioFileLibSndFile(Stream stream, FileAccess fileAccess, MultichannelBehaviour multichannelBehaviour)
            : base(stream, new MultichannelAdapter(multichannelBehaviour, 1, 8))
        {
            try
            {
                if (!stream.CanRead || !stream.CanSeek)
                    throw new ArgumentException("AudioFileLibSndFile::AudioFileLibSndFile - stream must be readable and seekable");
                // Left zeroed; on read, sf_open_virtual fills it with the stream's rate, channels,
                // frames and format.
                SF_INFO info = new SF_INFO();
                Open(SfmRead, ref info);
                FileInfo = new AudioFileInfo(ToAudioFormat(info.format));
                if (stream is FileStream)
                    FileInfo.FilePath = ((FileStream)stream).Name;
                m_numChannelsNative = (uint)info.channels;
                FileInfo.NumChannels = m_multichannelAdapter.GetNumChannelsWhenReading(m_numChannelsNative);
                // A negative frame count from libsndfile becomes 0.
                FileInfo.NumFrames = (ulong)Math.Max(info.frames, 0);
                FileInfo.SampleRate = info.samplerate;
                FileInfo.BitDepth = ToBitDepth(info.format);
                // Checked only after FileInfo is filled, so the derived type can reject a stream
                // whose detected format is not its own.
                if (!ValidateAudioFileInfo())
                    throw new AudioFileInvalidFormatException("AudioFileLibSndFile::AudioFileLibSndFile - the stream holds another file type");
                // Metadata is loaded last, once FileInfo and the handle are ready.
                LoadMetadata();
            }
            catch
            {
                Close();
                throw;
            }
        }

        protected abstract void LoadMetadata();

        protected abstract void SaveMetadataFileStart();

        protected abstract void SaveMetadataFileEnd();

        public static bool IsStreamOfAudioFileType(Stream stream)
        {
            return false;
        }

        public override unsafe uint Read(ref float[] audio, uint offsetInFrames, uint dataRequiredInFrames, Progress progressCallback, out bool wasCancelled)
        {
            if (audio == null)
                throw new ArgumentNullException("AudioFileLibSndFile::Read - audio is null");
            wasCancelled = false;
            m_multichannelAdapter.CanReadIntoBuffer(m_numChannelsNative, audio.Length, (int)offsetInFrames, (int)dataRequiredInFrames);
            uint numFramesRead = 0;
            // Pins the array at offsetInFrames so libsndfile writes straight into it; blocks
            // advance by the native channel count because libsndfile fills native frames, and
            // Adapt converts them afterwards.
            fixed (float* buffer = &audio[FileInfo.NumChannels * offsetInFrames])
            {
                while (numFramesRead < dataRequiredInFrames)
                {
                    long read = sf_readf_float(m_sndFile, buffer + numFramesRead * m_numChannelsNative, Math.Min(BlockFrames, dataRequiredInFrames - numFramesRead));
                    // A result of 0 or less means end of file or an error; the loop stops and the
                    // shorter count is returned.
                    if (read <= 0)
                        break;
                    numFramesRead += (uint)read;
                    if (progressCallback != null && progressCallback(numFramesRead * 100 / dataRequiredInFrames, ""))
                    {
                        wasCancelled = true;
                        // A true answer from the progress callback cancels: wasCancelled is set
                        // and 0 frames are reported, even though some were read.
                        return 0;
                    }
                }
            }
            // Converts the frames read from the native channel count to FileInfo.NumChannels,
            // starting at offsetInFrames.
            m_multichannelAdapter.Adapt(audio, m_numChannelsNative, FileInfo.NumChannels, offsetInFrames, numFramesRead);
            return numFramesRead;
        }

        public override unsafe uint Write(float[] audio, uint numFrames, Progress progressCallback, out bool wasCancelled)
        {
            wasCancelled = false;
            m_multichannelAdapter.CanWriteFromBuffer(FileInfo.NumChannels, audio.Length, (int)numFrames);
            // Adapt turns the caller's frames of FileInfo.NumChannels into native ones; its return
            // value becomes the frame count to write, and the buffer is then stepped by the native
            // channel count.
            numFrames = m_multichannelAdapter.Adapt(audio, FileInfo.NumChannels, m_numChannelsNative, 0, numFrames);
            uint numFramesWritten = 0;
            fixed (float* buffer = audio)
            {
                while (numFramesWritten < numFrames)
                {
                    long written = sf_writef_float(m_sndFile, buffer + numFramesWritten * m_numChannelsNative, Math.Min(BlockFrames, numFrames - numFramesWritten));
                    // A failed native write throws with libsndfile's message for this handle
                    // instead of returning a short count.
                    if (written <= 0)
                        throw new IOException("AudioFileLibSndFile::Write - " + Marshal.PtrToStringAnsi(sf_strerror(m_sndFile)));
                    numFramesWritten += (uint)written;
                    // FileInfo.NumFrames grows with each block, so it counts every frame already
                    // written, even after a cancel.
                    FileInfo.NumFrames += (ulong)written;
                    if (progressCallback != null && progressCallback(numFramesWritten * 100 / numFrames, ""))
                    {
                        wasCancelled = true;
                        return 0;
                    }
                }
            }
            return numFramesWritten;
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            // The offset counts frames, as sf_seek does; SeekOrigin's Begin, Current and End
            // values 0, 1 and 2 pass through as whence.
            return sf_seek(m_sndFile, offset, (int)origin);
        }

        /// <summary>
        /// Closes the native handle (libsndfile then finishes the header), appends the metadata
        /// of a written file, then releases the stream and the info.
        /// </summary>
        public override void Close()
        {
            if (m_sndFile != IntPtr.Zero)
            {
                sf_close(m_sndFile);
                // Cleared before the metadata step, so a second Close repeats neither the native
                // close nor SaveMetadataFileEnd.
                m_sndFile = IntPtr.Zero;
                if (m_isWriting && FileInfo != null)
                    SaveMetadataFileEnd();
            }
            // Runs whether or not a native handle was open, as when Open failed in a constructor.
            base.Close();
        }

        /// <summary>
        /// Loads the Vorbis comments of a FLAC or Ogg file.
        /// </summary>
        protected void LoadVorbisComments(AudioFileMetadataFormatType supportedFormatTypes)
        {
            FileInfo.Metadata.SupportedFormatTypes = supportedFormatTypes;
            AudioFileMetadataFormatVorbis vorbis = new AudioFileMetadataFormatVorbis();
            vorbis.LoadMetadata(m_underlyingStream);
            // An empty comment set is not added as a format, but IsLoaded is set either way.
            if (vorbis.Comments.Count > 0)
                FileInfo.Metadata.AddMetadataFormat(vorbis);
            FileInfo.Metadata.IsLoaded = true;
        }

        /// <summary>
        /// Puts the Vorbis comments into the finished file, once libsndfile has closed it.
        /// </summary>
        protected void SaveVorbisComments()
        {
            // Nothing is written unless Vorbis metadata is present.
            if (FileInfo.Metadata != null && FileInfo.Metadata.ContainsMetadataFormat(AudioFileMetadataFormatType.Vorbis))
                FileInfo.Metadata.GetMetadataFormat(AudioFileMetadataFormatType.Vorbis).SaveMetadata(m_underlyingStream, FileInfo);
        }

        private void Open(int mode, ref SF_INFO info)
        {
            // A readonly static field cannot be passed by ref, so it is copied to a local; the
            // copy refers to the same delegates, which the static keeps alive.
            SF_VIRTUAL_IO virtualIo = VirtualIo;
            // The handle's address is the context every callback receives, which lets StreamOf
            // find this object's stream.
            m_gcHandleToThis = GCHandle.Alloc(this);
            m_sndFile = sf_open_virtual(ref virtualIo, mode, ref info, GCHandle.ToIntPtr(m_gcHandleToThis));
            if (m_sndFile == IntPtr.Zero)
                throw new AudioFileInvalidFormatException("AudioFileLibSndFile::Open - " + Marshal.PtrToStringAnsi(sf_strerror(IntPtr.Zero)));
        }

        /// <summary>
        /// Examples: FLAC at Signed24 gives 0x170000 OR 3 = 0x170003, and WAV at Float gives
        /// 0x010000 OR 6 = 0x010006.
        /// </summary>
        private static int ToSndFileFormat(AudioFileInfo fileInfo)
        {
            switch (fileInfo.Format)
            {
                case AudioFormat.OggVorbis:
                    return SfFormatOgg | SfFormatVorbis;
                // Any depth other than Unsigned8 and Signed16, Float and Double included, takes
                // sub-format 3.
                case AudioFormat.Flac:
                    // FLAC holds integers of at most 24 bits.
                    return SfFormatFlac | (fileInfo.BitDepth == UncompressedBitDepth.Unsigned8 ? 1 : fileInfo.BitDepth == UncompressedBitDepth.Signed16 ? 2 : 3);
                case AudioFormat.Aiff:
                    // AIFF holds signed 8-bit samples.
                    return SfFormatAiff | (fileInfo.BitDepth == UncompressedBitDepth.Unsigned8 ? 1 : ToSubFormat(fileInfo.BitDepth));
                // Any other format, Wave or not, is written as WAV.
                default:
                    return SfFormatWav | ToSubFormat(fileInfo.BitDepth);
            }
        }

        private static int ToSubFormat(UncompressedBitDepth bitDepth)
        {
            switch (bitDepth)
            {
                // Unsigned8 maps to 5 here, but FLAC and AIFF choose 1 instead; ToBitDepth reads
                // both back as Unsigned8.
                case UncompressedBitDepth.Unsigned8: return 5;
                case UncompressedBitDepth.Signed24: return 3;
                case UncompressedBitDepth.Signed32: return 4;
                case UncompressedBitDepth.Float: return 6;
                case UncompressedBitDepth.Double: return 7;
                // Signed16 and any unlisted depth use 2.
                default: return 2;
            }
        }

        private static UncompressedBitDepth ToBitDepth(int format)
        {
            // Example: Ogg Vorbis, 0x200060, masks to 0x60, which no case matches, so it is
            // reported as Signed16.
            switch (format & SfFormatSubMask)
            {
                case 1:
                case 5: return UncompressedBitDepth.Unsigned8;
                case 3: return UncompressedBitDepth.Signed24;
                case 4: return UncompressedBitDepth.Signed32;
                case 6: return UncompressedBitDepth.Float;
                case 7: return UncompressedBitDepth.Double;
                default: return UncompressedBitDepth.Signed16;
            }
        }

        private static AudioFormat ToAudioFormat(int format)
        {
            switch (format & SfFormatTypeMask)
            {
                case SfFormatWav: return AudioFormat.Wave;
                case SfFormatAiff: return AudioFormat.Aiff;
                case SfFormatFlac: return AudioFormat.Flac;
                case SfFormatOgg: return AudioFormat.OggVorbis;
                case SfFormatMpeg: return AudioFormat.Mp3;
                // Any other major type becomes AudioFormat.Unknown.
                default: return AudioFormat.Unknown;
            }
        }

        // The virtual I/O callbacks. Each answers 0 when the context no longer leads to a stream,
        // so no exception crosses into native code.
        private static Stream StreamOf(IntPtr context)
        {
            // A zero context, a freed handle or a target that is not an AudioFile all yield null.
            if (context == IntPtr.Zero)
                return null;
            GCHandle gcHandle = GCHandle.FromIntPtr(context);
            return gcHandle.IsAllocated ? (gcHandle.Target as AudioFile)?.BaseStream : null;
        }

        private static long VirtualGetLength(IntPtr context)
        {
            Stream stream = StreamOf(context);
            return stream == null ? 0 : stream.Length;
        }

        private static long VirtualSeek(long offset, int whence, IntPtr context)
        {
            Stream stream = StreamOf(context);
            // A whence outside 0..2 is refused with 0; otherwise it maps to SeekOrigin by value
            // and the new position is returned.
            return stream == null || !stream.CanSeek || whence < 0 || whence > 2 ? 0 : stream.Seek(offset, (SeekOrigin)whence);
        }

        private static long VirtualRead(IntPtr buffer, long count, IntPtr context)
        {
            Stream stream = StreamOf(context);
            if (stream == null || !stream.CanRead)
                return 0;
            // Reads through a managed array of count bytes and copies only the bytes actually read
            // to the native buffer; a result of 0 signals the end of the stream.
            byte[] bytes = new byte[count];
            int read = stream.Read(bytes, 0, (int)count);
            if (read > 0)
                Marshal.Copy(bytes, 0, buffer, read);
            return read;
        }

        private static long VirtualWrite(IntPtr buffer, long count, IntPtr context)
        {
            Stream stream = StreamOf(context);
            if (stream == null || !stream.CanWrite)
                return 0;
            byte[] bytes = new byte[count];
            Marshal.Copy(buffer, bytes, 0, (int)count);
            stream.Write(bytes, 0, (int)count);
            // Reports the whole count, since Stream.Write takes all the bytes in one call.
            return count;
        }

        private static long VirtualTell(IntPtr context)
        {
            Stream stream = StreamOf(context);
            return stream == null ? 0 : stream.Position;
        }
    }
}
