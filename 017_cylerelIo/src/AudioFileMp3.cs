/*
 * Writes MP3 files by encoding float audio with the LAME library, and detects MP3 streams and maps
 * their ID3v1/ID3v2 metadata to and from a generic metadata format. Decoding is left to the
 * libsndfile base class through the three-argument constructor. For writing, the constructor
 * checks the settings and writes any enabled ID3v2 tag at the start of the stream, then configures
 * a LAME encoder whose handle is kept in m_lameHandle. Write encodes in blocks and records where
 * the first audio byte went. Close flushes LAME, writes the LAME tag frame back over that
 * position, and appends ID3v1. The calls must therefore run constructor, then Write any number of
 * times, then Close.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Security;
using System.Security.Permissions;
using Microsoft.Win32.SafeHandles;
using cylerel.Io.Metadata;

namespace cylerel.Io
{
    sealed class AudioFileMp3 : AudioFileLibSndFile
    {
        /// <summary>
        /// Sets up only the native handles, flags and decode leftover list; if allocating the list
        /// throws, cont stays false and Dispose(true) releases what the base class holds before the
        /// exception continues.
        /// </summary>
        protected AudioFileMp3()
        {
            m_mpg123Handle = IntPtr.Zero;
            m_obtainedHeader = false;

            bool cont = false;
            
            try
            {
                m_decodeLeftOver = new List<float>();

                cont = true;
            }

            finally
            {
                if (!cont) Dispose(true);
            }
        }

        /// <summary>
        /// Encoding constructor: accepts only Write or ReadWrite access on an empty, writable
        /// stream, and passes the base class a MultichannelAdapter built with the values 1 and 2.
        /// Whether the encoder was set up is tracked in cont2: a LAME init failure leaves it false,
        /// so the code after the try closes the file and throws, while an out-of-range bitrate sets
        /// it true and is rejected by the check that follows.
        /// </summary>
        public unsafe AudioFileMp3(Stream stream, FileAccess fileAccess, AudioFileInfo newFileInfo, MultichannelBehaviour multichannelBehaviour) : base(stream, newFileInfo, new MultichannelAdapter(multichannelBehaviour, 1u, 2u))
        {
            bool cont = false;
            bool cont2 = false;
            try
            {
                switch (fileAccess)
                {
                    case FileAccess.Write:
                    case FileAccess.ReadWrite:
                        // The stream must be empty because the ID3v2 tag and the MP3 frames are
                        // written from its start.
                        if (!stream.CanWrite)
                            throw new ArgumentException("AudioFileMp3::AudioFileMp3 - cannot write to stream");
                        if (m_underlyingStream.Length > 0)
                            throw new ArgumentException("AudioFileMp3::AudioFileMp3 - stream must be empty");

                        m_multichannelAdapter.CanWriteNumChannels(FileInfo.NumChannels);

                        uint sampleRate = (uint)FileInfo.SampleRate;
                        // BitRate is in bits per second, so the accepted range is 8000 to 320000;
                        // a value outside it breaks out with cont2 set, and the invalid-bitrate
                        // check after the try throws.
                        if (FileInfo.BitRate < 8000.0f || FileInfo.BitRate > 320000.0f)
                        {
                            cont2 = true;
                            break;
                        }
                        else if (sampleRate != 32000 && sampleRate != 44100 && sampleRate != 48000)
                            throw new ArgumentException("AudioFileMp3::AudioFileMp3 - Sample rate must be 32KHz, 44.1KHz, or 48KHz");
                        else
                        {
                            m_gcHandleToThis = GCHandle.Alloc(this);
                            IntPtr z = GCHandle.ToIntPtr(m_gcHandleToThis);

                            // The ID3v2 tag goes first so that it comes before every MP3 frame;
                            // Write later takes the stream position after it as the place for the
                            // LAME tag frame.
                            if (FileInfo.Metadata != null)
                            {
                                if (FileInfo.Metadata.ContainsMetadataFormat(AudioFileMetadataFormatType.Id3v2))
                                {
                                    AudioFileMetadataFormat id3v2 = FileInfo.Metadata.GetMetadataFormat(AudioFileMetadataFormatType.Id3v2);
                                    if (id3v2.Enabled)
                                    {
                                        Stream stream1 = m_underlyingStream;
                                        id3v2.SaveMetadata(stream1, FileInfo);
                                    }
                                }
                            }

                            // If lame_init fails, the code breaks out with cont2 still false, so
                            // Close runs and the generic open failure is thrown.
                            lame_global_struct* gf = LameMachineCode.lame_init();
                            m_lameHandle = (IntPtr)gf;
                            if (gf == null)
                            {
                                break;
                            }

                            // The adapter chooses the channel count that LAME encodes, and Write
                            // uses the stored m_numChannelsNative to deinterleave the adapted
                            // buffer.
                            uint lameNumChannels = m_multichannelAdapter.GetNumChannelsWhenWriting(FileInfo.NumChannels);
                            m_numChannelsNative = lameNumChannels;
                            LameMachineCode.lame_set_num_channels(gf, (int)lameNumChannels);
                            LameMachineCode.lame_set_in_samplerate(gf, (int)FileInfo.SampleRate);
                            uint numChannels = m_numChannelsNative;
                            // One channel always forces MONO and records it in FileInfo; for two
                            // channels, an Mp3Mode other than Dual, Joint or Stereo falls back to
                            // joint stereo and is written back so FileInfo matches the encoder.
                            if (numChannels != 1)
                            {
                                if (numChannels == 2)
                                {
                                    if (FileInfo.Mp3Mode == Mp3Modes.Dual)
                                        LameMachineCode.lame_set_mode(gf, MPEG_mode_e.DUAL_CHANNEL);
                                    else if (FileInfo.Mp3Mode == Mp3Modes.Joint)
                                        LameMachineCode.lame_set_mode(gf, MPEG_mode_e.JOINT_STEREO);
                                    else if (FileInfo.Mp3Mode == Mp3Modes.Stereo)
                                        LameMachineCode.lame_set_mode(gf, MPEG_mode_e.STEREO);
                                    else
                                    {
                                        LameMachineCode.lame_set_mode(gf, MPEG_mode_e.JOINT_STEREO);
                                        FileInfo.Mp3Mode = Mp3Modes.Joint;
                                    }
                                }
                            }
                            else
                            {
                                LameMachineCode.lame_set_mode(gf, MPEG_mode_e.MONO);
                                FileInfo.Mp3Mode = Mp3Modes.Mono;
                            }
                            LameMachineCode.lame_set_quality(gf, 3);
                            // LAME takes bitrates in kbps, so 128000.0 becomes 128. Bitrate mode
                            // sets only the constant bitrate, and a VbrMode not listed here leaves
                            // LAME's default rate control in place.
                            if (FileInfo.VbrMode == VbrModes.Bitrate)
                                LameMachineCode.lame_set_brate(gf, (int)FileInfo.BitRate/1000);
                            else if (FileInfo.VbrMode == VbrModes.Variable || FileInfo.VbrMode == VbrModes.Average)
                            {
                                vbr_mode_e lameVbrMode;
                                if (FileInfo.VbrMode == VbrModes.Variable)
                                    lameVbrMode = vbr_mode_e.vbr_default;
                                else
                                    lameVbrMode = vbr_mode_e.vbr_abr;
                                LameMachineCode.lame_set_VBR(gf, lameVbrMode);
                                LameMachineCode.lame_set_brate(gf, (int)FileInfo.BitRate/1000);
                                // For ABR the mean bitrate is also set, e.g. 192000 gives a mean
                                // of 192 kbps; the integer division means any value under 1000
                                // would be skipped, though the range check above already excludes
                                // such values.
                                if (FileInfo.VbrMode == VbrModes.Average && ((int)FileInfo.BitRate/1000) > 0)
                                    LameMachineCode.lame_set_VBR_mean_bitrate_kbps(gf, (int)FileInfo.BitRate/1000);
                            }
                            // LAME's own ID3 writing is turned off, because this class writes
                            // ID3v2 itself at the start and ID3v1 in Close.
                            LameMachineCode.lame_set_write_id3tag_automatic(gf, 0);
                            // lame_init_params applies every setter above and must come after
                            // them.
                            LameMachineCode.lame_init_params(gf);

                            cont2 = true;

                            break;
                        }

                  default:
                      throw new ArgumentException("AudioFileMp3::AudioFileMp3 - fileAccess must be write, or readwrite");
                }

                // Reached only when nothing in the switch threw; otherwise the finally block
                // disposes the partly built object before the exception leaves the constructor.
                cont = true;

            }

            finally
            {
                if (!cont) Dispose(true);
            }

            // cont2 is false only when lame_init returned null. Close runs first, then the
            // exception is thrown and the finally block disposes.
            if (!cont2)
            {

                bool cont3 = false;
                try
                {
                    Close();
                    throw new Exception("AudioFileMp3::AudioFileMp3 - Unable to open audio file");
                }

                finally
                {
                    if (!cont3) Dispose(true);
                }

            }
            else if (!(FileInfo.BitRate >= 8000.0f && FileInfo.BitRate <= 320000.0f))
            {

                bool cont3 = false;
                try
                {
                    throw new ArgumentException("AudioFileMp3::AudioFileMp3 - invalid bitrate");
                }
            
                finally
                {
                    if (!cont3) Dispose(true);
                }
            
            }

            bool cont4 = false;
            try
            {

                cont4 = true;
            }
            
            finally
            {
                if (!cont4) Dispose(true);
            }

        }

        /// <summary>
        /// Opens an MP3 stream for decoding, which libsndfile does.
        /// </summary>
        public AudioFileMp3(Stream stream, FileAccess fileAccess, MultichannelBehaviour multichannelBehaviour) : base(stream, fileAccess, multichannelBehaviour)
        {
        }

        /// <summary>
        /// Encodes with LAME in blocks; the left and right channels go in separate halves of the
        /// work buffer (mono passes its one channel twice).
        /// </summary>
        public override unsafe uint Write(float[] audio, uint numFrames, Progress progressCallback, out bool wasCancelled)
        {
            const uint blockFrames = 4096;
            wasCancelled = false;
            // The buffer is checked and adapted in place to the native channel count before any
            // encoding; the adapted frame count replaces numFrames.
            m_multichannelAdapter.CanWriteFromBuffer(FileInfo.NumChannels, audio.Length, (int)numFrames);
            numFrames = m_multichannelAdapter.Adapt(audio, FileInfo.NumChannels, m_numChannelsNative, 0, numFrames);
            // The position is recorded only on the first Write. After the constructor it is just
            // past any ID3v2 tag, which is where LAME's first, placeholder frame lands and where
            // Close rewrites the LAME tag.
            if (m_lameTagPosition < 0)
                m_lameTagPosition = m_underlyingStream.Position;
            m_multichannelWorkBuffer = new float[2 * blockFrames];
            // The output size follows LAME's worst-case rule of 1.25 bytes per sample plus 7200
            // bytes: 4096 * 5 / 4 + 7200 = 12320 bytes per block.
            byte[] mp3Buffer = new byte[blockFrames * 5 / 4 + 7200];
            uint numFramesWritten = 0;
            fixed (float* left = m_multichannelWorkBuffer)
            fixed (byte* mp3 = mp3Buffer)
            {
                // Each pass encodes at most 4096 frames; for 10000 frames the passes take 4096,
                // 4096 and 1808.
                while (numFramesWritten < numFrames)
                {
                    uint count = Math.Min(blockFrames, numFrames - numFramesWritten);
                    for (uint frame = 0; frame < count; frame++)
                    {
                        // The left half of the work buffer takes the first channel and the right
                        // half takes the last. For stereo at overall frame 3, sample is 6, so left
                        // gets audio[6] and right gets audio[7]; for mono both halves read the
                        // same sample.
                        uint sample = (numFramesWritten + frame) * m_numChannelsNative;
                        left[frame] = audio[sample];
                        left[blockFrames + frame] = audio[sample + m_numChannelsNative - 1];
                    }
                    // LAME may buffer input and return 0 bytes for a block; those samples come out
                    // in later calls or in the flush in Close. A negative result is a LAME error
                    // code.
                    int encoded = LameMachineCode.lame_encode_buffer_ieee_float((lame_global_struct*)m_lameHandle, left, left + blockFrames, (int)count, mp3, mp3Buffer.Length);
                    if (encoded < 0)
                        throw new IOException("AudioFileMp3::Write - LAME failed with " + encoded);
                    m_underlyingStream.Write(mp3Buffer, 0, encoded);
                    numFramesWritten += count;
                    // NumFrames grows by each encoded block, so on cancellation the blocks already
                    // written remain in the stream and in the count, while the method returns 0.
                    FileInfo.NumFrames += count;
                    // Progress is the integer percentage of adapted frames done, e.g. 4096 of
                    // 10000 gives 40.
                    if (progressCallback != null && progressCallback(numFramesWritten * 100 / numFrames, ""))
                    {
                        wasCancelled = true;
                        return 0;
                    }
                }
            }
            return numFramesWritten;
        }

        /// <summary>
        /// Flushes LAME, puts the LAME tag (frame count, gapless data) into the first frame that
        /// LAME left for it, then appends the ID3v1 tag.
        /// </summary>
        public override unsafe void Close()
        {
            // Only files opened for encoding have a LAME handle, so for decoded files this skips
            // to base.Close.
            if (m_lameHandle != IntPtr.Zero)
            {
                lame_global_struct* gf = (lame_global_struct*)m_lameHandle;
                byte[] buffer = new byte[7200];
                fixed (byte* bytes = buffer)
                {
                    // The flush emits the MP3 data LAME still buffers and must come before
                    // lame_get_lametag_frame, which describes the finished stream.
                    int flushed = LameMachineCode.lame_encode_flush(gf, bytes, buffer.Length);
                    if (flushed > 0)
                        m_underlyingStream.Write(buffer, 0, flushed);
                    int tagSize = (int)LameMachineCode.lame_get_lametag_frame(gf, bytes, (ulong)buffer.Length);
                    // The tag is written back only if it fits the buffer and Write recorded a
                    // position; the stream position is restored to the end afterwards so that
                    // ID3v1 is appended after the last frame.
                    if (tagSize > 0 && tagSize <= buffer.Length && m_lameTagPosition >= 0)
                    {
                        long end = m_underlyingStream.Position;
                        m_underlyingStream.Position = m_lameTagPosition;
                        m_underlyingStream.Write(buffer, 0, tagSize);
                        m_underlyingStream.Position = end;
                    }
                }
                // The handle is cleared after closing so that a second Close does not flush,
                // rewrite or append ID3v1 again.
                LameMachineCode.lame_close(gf);
                m_lameHandle = IntPtr.Zero;
                SaveMetadataFileEnd();
            }
            base.Close();
        }

        /// <summary>
        /// The leading ID3v2 tag is written by the constructor, so there is nothing to do here.
        /// </summary>
        protected override void SaveMetadataFileStart()
        {
        }

        protected override void SaveMetadataFileEnd()
        {
            // Appends ID3v1 only when metadata exists and the format returned for ID3v1 is
            // non-null and enabled.
            AudioFileMetadataFormat id3v1 = FileInfo.Metadata == null ? null : FileInfo.Metadata.GetMetadataFormat(AudioFileMetadataFormatType.Id3v1);
            if (id3v1 != null && id3v1.Enabled)
                id3v1.SaveMetadata(m_underlyingStream, FileInfo);
        }

        /// <summary>
        /// -1 means Write has not run yet, and Close then leaves the LAME tag frame unwritten.
        /// </summary>
        private long m_lameTagPosition = -1;
        private IntPtr m_mpg123Handle;
        private IntPtr m_lameHandle;
        private bool m_obtainedHeader;
        private List<float> m_decodeLeftOver;
        private IntPtr m_inBuffer;
        private IntPtr m_outBuffer;
        private float[] m_multichannelWorkBuffer;
        private const uint DecodeInputBufferLength = 1024u;
        private const uint DecodeOutputBufferLength = 32768u;

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException("AudioFileMp3::Seek - seek not supported for mp3");
        }

        public override bool ValidateAudioFileInfo()
        {
            if (FileInfo == null)
                return false;
            return (FileInfo.Format == AudioFormat.Mp3);
        }

        /// <summary>
        /// Checks for an MP3 by looking for an MPEG-1 Layer III frame sync after any ID3v2 header,
        /// and restores the caller's stream position in every case that returns. A stream shorter
        /// than three bytes is never an MP3 here.
        /// </summary>
        public static bool IsStreamOfAudioFileType(Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException("AudioFileMp3::IsStreamOfAudioFileType - stream is null");
            if (!stream.CanRead)
                throw new ArgumentException("AudioFileMp3::IsStreamOfAudioFileType - stream must be readable");
            if (!stream.CanSeek)
                throw new ArgumentException("AudioFileMp3::IsStreamOfAudioFileType - stream must be seekable");

            long savedPos = stream.Position;

            bool ret = false;

            stream.Seek(0, SeekOrigin.Begin);
            Byte[] readBuffer = new Byte[3];


            if (stream.Read(readBuffer, 0, 3) == 3)
            {
                AudioFileMetadataFormatId3v2.SkipId3v2Header(stream);

                // The scan is limited to 5000 attempts. Each attempt that reads three bytes steps
                // back one byte, so the window moves forward two bytes per attempt; a short read
                // at the end of the stream just uses up attempts.
                for (int iReadAttempts = 0; iReadAttempts < 5000; iReadAttempts++)
                {
                    if (stream.Read(readBuffer, 0, 3) == 3)
                    {
                        // 0xFF followed by 0xFA or 0xFB is the MPEG-1 Layer III sync, with the low
                        // bit (the CRC flag) ignored. The third byte is rejected if its bitrate
                        // index is all ones or its sample-rate index is the reserved value 3.
                        if (readBuffer[0] == 0xFF && (readBuffer[1] & 0xFE) == 0xFA)
                        {
                            byte byte0 = readBuffer[2];
                            if ((byte0 & 0xF0) != 0xF0 && (byte0 & 0x0C) != 0x0C)
                            {
                                ret = true;
                                break;
                            }
                        }

                        stream.Seek(-1, SeekOrigin.Current);
                    }
                }
            }

            stream.Position = savedPos;

            return ret;
        }


        /// <summary>
        /// Builds two runtime types through CustomMetadataTypeBuilder: a comment entry type, and a
        /// format type with string fields plus lists of comments and user data. The type name must
        /// stay AudioFileMetadataFormatGenericMp3, because SetMetadataUsingGenericMetadataFormat
        /// accepts a format only by that name.
        /// </summary>
        public static AudioFileMetadataFormat GenerateDefaultGenericMetadataFormat()
        {
            var typeBuilderProperties = new List<CustomMetadataTypeBuilder.PropertySpecifier>();

            {

                string defaultString = "";

                // The comment description is ASCII while the comment text is UTF-8.
                typeBuilderProperties.Add(new CustomMetadataTypeBuilder.PropertySpecifier(
                    "CommentDescription", new AudioFileMetadataStringAttribute("Comment Description", defaultString, StringEncoding.Ascii, defaultString, defaultString), typeof(string)));

                defaultString = "";

                typeBuilderProperties.Add(new CustomMetadataTypeBuilder.PropertySpecifier(
                    "CommentText", new AudioFileMetadataStringAttribute("Comment Text", defaultString, StringEncoding.Utf8, defaultString, defaultString), typeof(string)));

            }

            var commentMetadataFormatType = CustomMetadataTypeBuilder.Create("AudioFileCommentMp3", null, "Audio File Comment", typeBuilderProperties);

            typeBuilderProperties = new List<CustomMetadataTypeBuilder.PropertySpecifier>();

            {

                string defaultString = "";

                typeBuilderProperties.Add(new CustomMetadataTypeBuilder.PropertySpecifier(
                    "Artist", new AudioFileMetadataStringAttribute("Artist", defaultString, StringEncoding.Utf8, defaultString, defaultString), typeof(AudioFileMetadataValue<string>)));

                defaultString = "";

                typeBuilderProperties.Add(new CustomMetadataTypeBuilder.PropertySpecifier(
                    "Title", new AudioFileMetadataStringAttribute("Title", defaultString, StringEncoding.Utf8, defaultString, defaultString), typeof(AudioFileMetadataValue<string>)));

                defaultString = "";

                typeBuilderProperties.Add(new CustomMetadataTypeBuilder.PropertySpecifier(
                    "Album", new AudioFileMetadataStringAttribute("Album", defaultString, StringEncoding.Utf8, defaultString, defaultString), typeof(AudioFileMetadataValue<string>)));

                // The pattern accepts a year from 1900 to 2099, optionally followed in order by
                // -month, -day, Thour, :minute and :second, each with range-checked digits; the
                // last argument is the full format string.
                typeBuilderProperties.Add(new CustomMetadataTypeBuilder.PropertySpecifier(
                    "Date", new AudioFileMetadataStringAttribute("Date", "", StringEncoding.Utf8, @"^(19|20)\d\d(-(0[1-9]|1[012])(-(0[1-9]|[12]\d|3[01])(T{1}([01]\d|2[0-3])(:[0-5]\d(:[0-5]\d)?)?)?)?)?$", "yyyy-MM-ddTHH:mm:ss"), typeof(AudioFileMetadataValue<string>)));

                // Each list allows 0 to Int32.MaxValue entries; the comment list is typed by the
                // generated comment type and is passed CommentDescription in its string array.
                typeBuilderProperties.Add(new CustomMetadataTypeBuilder.PropertySpecifier(
                    "Comments", new AudioFileMetadataListAttribute("Comments", commentMetadataFormatType.GetType(), 0, Int32.MaxValue, "", new string[] { "CommentDescription" }), typeof(List<>).MakeGenericType(new Type[] { commentMetadataFormatType.GetType() })));

                string empty = "";

                typeBuilderProperties.Add(new CustomMetadataTypeBuilder.PropertySpecifier(
                    "Track", new AudioFileMetadataStringAttribute("Track", empty, StringEncoding.Utf8, empty, empty), typeof(AudioFileMetadataValue<string>)));

                typeBuilderProperties.Add(new CustomMetadataTypeBuilder.PropertySpecifier(
                    "UserDataText", new AudioFileMetadataListAttribute("User Data Text", typeof(AudioFileMetadataFormatGeneric.AudioFileMetadataFormatUserDataText), 0, Int32.MaxValue, "", new string[] { }), typeof(List<>).MakeGenericType(new Type[] { typeof(AudioFileMetadataFormatGeneric.AudioFileMetadataFormatUserDataText) })));

                typeBuilderProperties.Add(new CustomMetadataTypeBuilder.PropertySpecifier(
                    "UserDataBinary", new AudioFileMetadataListAttribute("User Data Binary", typeof(AudioFileMetadataFormatGeneric.AudioFileMetadataFormatUserDataBinary), 0, Int32.MaxValue, "", new string[] { }), typeof(List<>).MakeGenericType(new Type[] { typeof(AudioFileMetadataFormatGeneric.AudioFileMetadataFormatUserDataBinary) })));
            }

            return (AudioFileMetadataFormat)CustomMetadataTypeBuilder.Create("AudioFileMetadataFormatGenericMp3", typeof(AudioFileMetadataFormat), "Audio File Metadata Format Generic Mp3", typeBuilderProperties);
        }

        /// <summary>
        /// Prefers an enabled ID3v2 tag, then an enabled ID3v1 tag, and otherwise returns a freshly
        /// built default format.
        /// </summary>
        public static AudioFileMetadataFormat GetMetadataAsGenericMetadataFormat(AudioFileMetadata metadata)
        {
            AudioFileMetadataFormat ret;

            if (metadata.ContainsMetadataFormat(AudioFileMetadataFormatType.Id3v2))
            {
                AudioFileMetadataFormat id3v2Format = metadata.GetMetadataFormat(AudioFileMetadataFormatType.Id3v2);
                if (id3v2Format.Enabled)
                    ret = id3v2Format.GetAsGenericMetadataFormat();
                else
                {
                    // ID3v1 may be absent here, which gives the default format.
                    AudioFileMetadataFormat id3v1Format = metadata.GetMetadataFormat(AudioFileMetadataFormatType.Id3v1);
                    if (id3v1Format != null && id3v1Format.Enabled)
                        ret = id3v1Format.GetAsGenericMetadataFormat();
                    else
                        ret = GenerateDefaultGenericMetadataFormat();
                }
            }
            else if (metadata.ContainsMetadataFormat(AudioFileMetadataFormatType.Id3v1))
            {
                AudioFileMetadataFormat id3v1Format = metadata.GetMetadataFormat(AudioFileMetadataFormatType.Id3v1);
                if (id3v1Format.Enabled)
                    ret = id3v1Format.GetAsGenericMetadataFormat();
                else
                    ret = GenerateDefaultGenericMetadataFormat();
            }
            else
                ret = GenerateDefaultGenericMetadataFormat();

            return ret;
        }

        public override AudioFileMetadataFormat GetMetadataAsGenericMetadataFormat()
        {
            return GetMetadataAsGenericMetadataFormat(FileInfo.Metadata);
        }

        /// <summary>
        /// Checks the format's type name and validity, then always writes it into ID3v2, creating
        /// and adding an ID3v2 format if none exists. ID3v1 is updated only when it is already
        /// present.
        /// </summary>
        public static void SetMetadataUsingGenericMetadataFormat(AudioFileMetadata metadata, AudioFileMetadataFormat genericMetadataFormat)
        {
            if (genericMetadataFormat == null)
                throw new ArgumentNullException("AudioFileMp3::SetMetadataUsingGenericMetadataFormat - genericMetadataFormat is null");
            if (genericMetadataFormat.GetType().Name != "AudioFileMetadataFormatGenericMp3")
                throw new ArgumentException("AudioFileMp3::SetMetadataUsingGenericMetadataFormat - genericMetadataFormat is not compatible with MP3");
            if (!genericMetadataFormat.Validate())
                throw new Exception("AudioFileMp3::SetMetadataUsingGenericMetadataFormat - genericMetadataFormat is invalid");

            AudioFileMetadataFormat id3v2Format;
            if (metadata.ContainsMetadataFormat(AudioFileMetadataFormatType.Id3v2))
                id3v2Format = metadata.GetMetadataFormat(AudioFileMetadataFormatType.Id3v2);
            else
            {
                id3v2Format = new AudioFileMetadataFormatId3v2();
                metadata.AddMetadataFormat(id3v2Format);
            }

            id3v2Format.SetUsingGenericMetadataFormat(genericMetadataFormat);

            if(metadata.ContainsMetadataFormat(AudioFileMetadataFormatType.Id3v1))
                metadata.GetMetadataFormat(AudioFileMetadataFormatType.Id3v1).SetUsingGenericMetadataFormat(genericMetadataFormat);

            // ID3v2 is checked again after conversion, because the generic values may not fit its
            // rules; metadata already changed by then stays changed.
            if(!id3v2Format.Validate())
                throw new Exception("AudioFileMp3::SetMetadataUsingGenericMetadataFormat - new AudioFileMetadataFormatId3v2 is invalid!");

            // Marking the metadata as loaded keeps it from being replaced by a later load from the
            // stream.
            metadata.IsLoaded = true;
        }

        public override void SetMetadataUsingGenericMetadataFormat(AudioFileMetadataFormat genericMetadataFormat)
        {
            SetMetadataUsingGenericMetadataFormat(FileInfo.Metadata, genericMetadataFormat);
        }

        /// <summary>
        /// The rate is truncated to an integer before the match, so 44100.7 passes as 44100. This
        /// matches the rates the encoding constructor accepts.
        /// </summary>
        public new static bool DoesAudioFormatSupportSampleRate(float sampleRate)
        {
            uint sampleRateNum = (uint)sampleRate;
            switch (sampleRateNum)
            {
                case 32000:
                case 44100:
                case 48000:
                    return true;
                default:
                    return false;
            }
        }

        public override bool CanAppend { get { return false; } }

        public override bool CanSeek { get { return false; } }

        /// <summary>
        /// Loads ID3v1 from the last 128 bytes and ID3v2 from the start of the stream, adding each
        /// one found to FileInfo.Metadata, and then restores the stream position.
        /// </summary>
        protected override void LoadMetadata()
        {
            FileInfo.Metadata.SupportedFormatTypes = AudioFileMetadataFormatType.Id3v1 | AudioFileMetadataFormatType.Id3v2;

            Stream stream = m_underlyingStream;
            if (stream == null)
                throw new ArgumentNullException("AudioFileMp3::LoadMetadata - stream is null");
            if (!stream.CanRead)
                throw new ArgumentException("AudioFileMp3::LoadMetadata - stream must be readable");
            if (!m_underlyingStream.CanSeek)
                throw new ArgumentException("AudioFileMp3::LoadMetadata - stream must be seekable");

            if (!IsStreamOfAudioFileType(m_underlyingStream))
                throw new ArgumentException("AudioFileMp3::LoadMetadata - stream must contain an mp3 file");
            
            long initStreamPos = m_underlyingStream.Position;

            // The reader is left undisposed, because disposing a BinaryReader also closes the
            // stream it wraps.
            BinaryReader br = new BinaryReader(m_underlyingStream);

            m_underlyingStream.Seek(-128, SeekOrigin.End);

            byte[] readBuffer = br.ReadBytes(3);
            // When the three-byte ID3v1 marker is found, the stream moves back three bytes so that
            // the ID3v1 loader reads the whole 128-byte block.
            if (readBuffer[0] == 0x54 && readBuffer[1] == 0x41 && readBuffer[2] == 0x47)
            {
                m_underlyingStream.Seek(-3, SeekOrigin.Current);
                AudioFileMetadataFormatId3v1 id3v1 = new AudioFileMetadataFormatId3v1();
                id3v1.LoadMetadata(m_underlyingStream);
                FileInfo.Metadata.AddMetadataFormat(id3v1);
            }

            m_underlyingStream.Seek(0, SeekOrigin.Begin);

            readBuffer = br.ReadBytes(3);
            // The ID3v2 loader also starts at the marker, so the stream moves back over the three
            // bytes just read.
            if (readBuffer[0] == 0x49 && readBuffer[1] == 0x44 && readBuffer[2] == 0x33)
            {
                m_underlyingStream.Seek(-3, SeekOrigin.Current);
                AudioFileMetadataFormatId3v2 id3v2 = new AudioFileMetadataFormatId3v2();
                id3v2.LoadMetadata(m_underlyingStream);
                FileInfo.Metadata.AddMetadataFormat(id3v2);
            }

            FileInfo.Metadata.IsLoaded = true;

            m_underlyingStream.Position = initStreamPos;
        }

        void soundTouch_flush()
        {
        }

        /// <summary>
        /// Disposing always reaches base.Dispose(true), even if the flush call throws, because that
        /// call sits in a finally block.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    soundTouch_flush();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }


    }
}
