/*
 * Adapts a shared audio file base class to wave files, and converts their metadata to and from a
 * generic format built at runtime. IsStreamOfAudioFileType detects a wave stream from its first
 * twelve bytes, and LoadMetadata calls it before reading metadata. The static Get and Set methods
 * work on any AudioFileMetadata, and the instance overrides forward FileInfo.Metadata to them.
 * Every stream check saves the stream position and restores it, so callers keep their place.
 * Metadata is written only by SaveMetadataFileEnd, and only while writing.
 */
namespace cylerel.Io {
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.IO;
    using System.Runtime.InteropServices;
    using cylerel;
    using cylerel.Io.Metadata;

    sealed internal class AudioFileWave : AudioFileLibSndFile
    {
        /// <summary>
        /// Protected parameterless constructor; it does no setup and the class is sealed, so only
        /// code inside this class can call it.
        /// </summary>
        protected AudioFileWave() { }

        /// <summary>
        /// One constructor passes a caller-supplied AudioFileInfo to the base; the other leaves the
        /// base to obtain it from the stream.
        /// </summary>
        public AudioFileWave(System.IO.Stream stream, System.IO.FileAccess fileAccess, AudioFileInfo newFileInfo, MultichannelBehaviour multichannelBehaviour) : base(stream, fileAccess, newFileInfo, multichannelBehaviour) { }

        public AudioFileWave(System.IO.Stream stream, System.IO.FileAccess fileAccess, MultichannelBehaviour multichannelBehaviour) : base(stream, fileAccess, multichannelBehaviour) { }

        /// <summary>
        /// MarshalAs U1 marshals the bool return as a single byte for interop callers; the same
        /// attribute is used on the other bool members here.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public sealed override bool ValidateAudioFileInfo()
        {
            // With no FileInfo there is nothing to validate, so the result is false rather than an
            // exception.
            if (FileInfo == null) {
                return false;
            }

            return FileInfo.Format == AudioFormat.Wave;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool IsStreamOfAudioFileType(System.IO.Stream stream)
        {
            if (stream == null) {
                throw new System.ArgumentNullException("AudioFileWave::IsStreamOfAudioFileType - stream is null");
            }

            // The stream must be readable and seekable because the check seeks to the start and
            // then restores the caller's position.
            if (!stream.CanRead) {
                throw new System.ArgumentException("AudioFileWave::IsStreamOfAudioFileType - stream must be readable");
            }

            if (!stream.CanSeek) {
                throw new System.ArgumentException("AudioFileWave::IsStreamOfAudioFileType - stream must be seekable");
            }

            byte[] bytes;

            bool isWaveFile = false;

            byte b;

            // The position is saved so the check leaves the stream where the caller had it.
            Int64 oldPosition = stream.Position;

            stream.Seek(0, SeekOrigin.Begin);

            bytes = new byte[12];

            // A stream shorter than twelve bytes fails this test, so isWaveFile stays false.
            if ((stream.Read(bytes, 0, 12)) == 12) {
                b = bytes[0];

                // Bytes 0–3 may match either of two signatures that differ only in byte 3, and
                // bytes 8–11 must also match a fixed tag; bytes 4–7 are not inspected.
                if ((b == 82 && bytes[1] == 73 && bytes[2] == 70 && bytes[3] == 70 || b == 82 && bytes[1] == 73 && bytes[2] == 70 && bytes[3] == 88) && bytes[8] == 87 && bytes[9] == 65 && bytes[10] == 86 && bytes[11] == 69) {
                    isWaveFile = true;
                }
            }

            // Restored on both the matching and non-matching paths.
            stream.Position = oldPosition;

            return isWaveFile;
        }

        public static AudioFileMetadataFormat GenerateDefaultGenericMetadataFormat()
        {
            List<CustomMetadataTypeBuilder.PropertySpecifier> propertySpecifiersMetadata;

            List<CustomMetadataTypeBuilder.PropertySpecifier> propertySpecifiersMarker;

            List<CustomMetadataTypeBuilder.PropertySpecifier> propertySpecifiersRegion;

            List<CustomMetadataTypeBuilder.PropertySpecifier> propertySpecifiersLoop;

            object marker;

            object region;

            object loop;

            string markerName;

            string regionText;

            string artist;

            string title;

            string comment;

            // The marker, region and loop element types are built first, because the Markers,
            // Regions and Loops list properties below need their runtime types via GetType().
            propertySpecifiersMarker = new List<CustomMetadataTypeBuilder.PropertySpecifier>();

            markerName = "";

            // For these string attributes the same empty string is passed as the default and as
            // the last two arguments; the Date property below passes a pattern and a format string
            // in those places instead.
            propertySpecifiersMarker.Add(new CustomMetadataTypeBuilder.PropertySpecifier("Name", new AudioFileMetadataStringAttribute("Name", markerName, StringEncoding.Ascii, markerName, markerName), typeof(string)));

            // Like region and loop offsets, a marker offset spans the full unsigned 32-bit range.
            propertySpecifiersMarker.Add(new CustomMetadataTypeBuilder.PropertySpecifier("Offset", new AudioFileMetadataUInt32Attribute("Offset", 0u, 0u, uint.MaxValue), typeof(uint)));

            marker = CustomMetadataTypeBuilder.Create("AudioFileMarkerWav", null, "Audio File Marker", propertySpecifiersMarker);

            propertySpecifiersRegion = new List<CustomMetadataTypeBuilder.PropertySpecifier>();

            propertySpecifiersRegion.Add(new CustomMetadataTypeBuilder.PropertySpecifier("StartOffset", new AudioFileMetadataUInt32Attribute("Start Offset", 0u, 0u, uint.MaxValue), typeof(uint)));

            propertySpecifiersRegion.Add(new CustomMetadataTypeBuilder.PropertySpecifier("EndOffset", new AudioFileMetadataUInt32Attribute("End Offset", 0u, 0u, uint.MaxValue), typeof(uint)));

            regionText = "";

            propertySpecifiersRegion.Add(new CustomMetadataTypeBuilder.PropertySpecifier("Text", new AudioFileMetadataStringAttribute("Text", regionText, StringEncoding.Ascii, regionText, regionText), typeof(string)));

            region = CustomMetadataTypeBuilder.Create("AudioFileRegionWav", null, "Audio File Region", propertySpecifiersRegion);

            propertySpecifiersLoop = new List<CustomMetadataTypeBuilder.PropertySpecifier>();

            propertySpecifiersLoop.Add(new CustomMetadataTypeBuilder.PropertySpecifier("StartOffset", new AudioFileMetadataUInt32Attribute("Start Offset", 0u, 0u, uint.MaxValue), typeof(uint)));

            propertySpecifiersLoop.Add(new CustomMetadataTypeBuilder.PropertySpecifier("EndOffset", new AudioFileMetadataUInt32Attribute("End Offset", 0u, 0u, uint.MaxValue), typeof(uint)));

            // Loop mode defaults to LoopMode.Forward, passed by enum name.
            propertySpecifiersLoop.Add(new CustomMetadataTypeBuilder.PropertySpecifier("Mode", new AudioFileMetadataEnumAttribute("Mode", typeof(LoopMode), LoopMode.Forward.ToString()), typeof(LoopMode)));

            propertySpecifiersLoop.Add(new CustomMetadataTypeBuilder.PropertySpecifier("Count", new AudioFileMetadataUInt32Attribute("Count", 0u, 0u, uint.MaxValue), typeof(uint)));

            loop = CustomMetadataTypeBuilder.Create("AudioFileLoopWav", null, "Audio File Loop", propertySpecifiersLoop);

            propertySpecifiersMetadata = new List<CustomMetadataTypeBuilder.PropertySpecifier>();

            artist = "";

            // Top-level scalar properties are typed AudioFileMetadataValue<T>, while the marker,
            // region and loop element properties use plain string and uint.
            propertySpecifiersMetadata.Add(new CustomMetadataTypeBuilder.PropertySpecifier("Artist", new AudioFileMetadataStringAttribute("Artist", artist, StringEncoding.Ascii, artist, artist), typeof(AudioFileMetadataValue<string>)));

            title = "";

            propertySpecifiersMetadata.Add(new CustomMetadataTypeBuilder.PropertySpecifier("Title", new AudioFileMetadataStringAttribute("Title", title, StringEncoding.Ascii, title, title), typeof(AudioFileMetadataValue<string>)));

            // The pattern accepts a year from 1900 to 2099, optionally followed by a month 01–12
            // and then optionally a day 01–31, for example "2010", "2010-07" or "2010-07-15"; a
            // month cannot be omitted when a day is given.
            propertySpecifiersMetadata.Add(new CustomMetadataTypeBuilder.PropertySpecifier("Date", new AudioFileMetadataStringAttribute("Date", "", StringEncoding.Ascii, "^(19|20)\\d\\d(-(0[1-9]|1[012])(-(0[1-9]|[12]\\d|3[01])))?$", "yyyy-MM-dd"), typeof(AudioFileMetadataValue<string>)));

            comment = "";

            propertySpecifiersMetadata.Add(new CustomMetadataTypeBuilder.PropertySpecifier("Comment", new AudioFileMetadataStringAttribute("Comment", comment, StringEncoding.Ascii, comment, comment), typeof(AudioFileMetadataValue<string>)));

            // Each list allows zero to int.MaxValue entries, and its property type is List<T>
            // closed over the element type created above.
            propertySpecifiersMetadata.Add(new CustomMetadataTypeBuilder.PropertySpecifier("Markers", new AudioFileMetadataListAttribute("Markers", marker.GetType(), 0, int.MaxValue, "", new string[0]), typeof(List<>).MakeGenericType(marker.GetType())));

            propertySpecifiersMetadata.Add(new CustomMetadataTypeBuilder.PropertySpecifier("Regions", new AudioFileMetadataListAttribute("Regions", region.GetType(), 0, int.MaxValue, "", new string[0]), typeof(List<>).MakeGenericType(region.GetType())));

            propertySpecifiersMetadata.Add(new CustomMetadataTypeBuilder.PropertySpecifier("Loops", new AudioFileMetadataListAttribute("Loops", loop.GetType(), 0, int.MaxValue, "", new string[0]), typeof(List<>).MakeGenericType(loop.GetType())));

            // RootNote defaults to 60 and is limited to the range 0–127.
            propertySpecifiersMetadata.Add(new CustomMetadataTypeBuilder.PropertySpecifier("RootNote", new AudioFileMetadataUInt32Attribute("RootNote", 60u, 0u, 127u), typeof(AudioFileMetadataValue<uint>)));

            propertySpecifiersMetadata.Add(new CustomMetadataTypeBuilder.PropertySpecifier("UserDataText", new AudioFileMetadataListAttribute("User Data Text", typeof(AudioFileMetadataFormatGeneric.AudioFileMetadataFormatUserDataText), 0, int.MaxValue, "", new string[0]), typeof(List<>).MakeGenericType(typeof(AudioFileMetadataFormatGeneric.AudioFileMetadataFormatUserDataText))));

            propertySpecifiersMetadata.Add(new CustomMetadataTypeBuilder.PropertySpecifier("UserDataBinary", new AudioFileMetadataListAttribute("User Data Binary", typeof(AudioFileMetadataFormatGeneric.AudioFileMetadataFormatUserDataBinary), 0, int.MaxValue, "", new string[0]), typeof(List<>).MakeGenericType(typeof(AudioFileMetadataFormatGeneric.AudioFileMetadataFormatUserDataBinary))));

            // The name given here is the one SetMetadataUsingGenericMetadataFormat checks, so
            // objects from this method pass that check.
            return (AudioFileMetadataFormat)CustomMetadataTypeBuilder.Create("AudioFileMetadataFormatGenericWav", typeof(AudioFileMetadataFormat), "Audio File Metadata Format Generic Wave", propertySpecifiersMetadata);
        }

        public static AudioFileMetadataFormat GetMetadataAsGenericMetadataFormat(AudioFileMetadata metadata)
        {
            AudioFileMetadataFormat format;

            // A missing or disabled wave format yields a fresh default format instead of null, so
            // callers always receive an object to fill in.
            if (metadata.ContainsMetadataFormat(AudioFileMetadataFormatType.Wave)) {
                format = metadata.GetMetadataFormat(AudioFileMetadataFormatType.Wave);

                if (format.Enabled) {
                    return format.GetAsGenericMetadataFormat();
                }
                else {
                    return GenerateDefaultGenericMetadataFormat();
                }
            }
            else {
                return GenerateDefaultGenericMetadataFormat();
            }
        }

        public sealed override AudioFileMetadataFormat GetMetadataAsGenericMetadataFormat()
        {
            return GetMetadataAsGenericMetadataFormat(FileInfo.Metadata);
        }

        public static void SetMetadataUsingGenericMetadataFormat(AudioFileMetadata metadata, AudioFileMetadataFormat genericMetadataFormat)
        {
            if ((genericMetadataFormat == null)) {
                throw new System.ArgumentNullException("AudioFileWave::SetMetadataUsingGenericMetadataFormat - genericMetadataFormat is null");
            }

            // Compatibility is decided by comparing the runtime type name with the name used in
            // GenerateDefaultGenericMetadataFormat, not by type identity.
            if ((genericMetadataFormat.GetType().Name) != ("AudioFileMetadataFormatGenericWav")) {
                throw new System.ArgumentException("AudioFileWave::SetMetadataUsingGenericMetadataFormat - genericMetadataFormat is not compatible with WAV");
            }

            // The input is validated before any metadata is touched, so a bad input throws without
            // adding or changing a wave format.
            if ((!(genericMetadataFormat.Validate()))) {
                throw new System.Exception("AudioFileWave::SetMetadataUsingGenericMetadataFormat - genericMetadataFormat is invalid");
            }

            AudioFileMetadataFormat format;

            if (metadata.ContainsMetadataFormat(AudioFileMetadataFormatType.Wave)) {
                format = metadata.GetMetadataFormat(AudioFileMetadataFormatType.Wave);
            }
            else {
                // When no wave format exists yet, one is created and added before being filled, so
                // later calls reuse it.
                format = new AudioFileMetadataFormatWave();

                metadata.AddMetadataFormat(format);
            }

            format.SetUsingGenericMetadataFormat(genericMetadataFormat);

            // The converted format is validated again because values that passed the generic check
            // might still not form a valid wave format.
            if ((!(format.Validate()))) {
                throw new System.Exception("AudioFileWave::SetMetadataUsingGenericMetadataFormat - new AudioFileMetadataFormatWave is invalid!");
            }

            // Marking the metadata loaded records that it now holds content, even if nothing was
            // read from the stream.
            metadata.IsLoaded = true;
        }

        public sealed override void SetMetadataUsingGenericMetadataFormat(AudioFileMetadataFormat genericMetadataFormat)
        {
            SetMetadataUsingGenericMetadataFormat(FileInfo.Metadata, genericMetadataFormat);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool DoesAudioFormatSupportSampleRate(float sampleRate)
        {
            // Any sample rate is accepted; the argument is not examined.
            return true;
        }

        public override Boolean CanAppend {
            [return: MarshalAs(UnmanagedType.U1)]
            get {
                return true;
            }
        }

        public override Boolean CanSeek {
            [return: MarshalAs(UnmanagedType.U1)]
            get {
                return true;
            }
        }

        protected sealed override void LoadMetadata()
        {
            // The supported format type is set before the stream checks, so it is recorded even
            // when a check below throws.
            FileInfo.Metadata.SupportedFormatTypes = AudioFileMetadataFormatType.Wave;

            AudioFileMetadataFormatWave format;

            if (m_underlyingStream == null) {
                throw new System.ArgumentNullException("AudioFileWave::LoadMetadata - stream is null");
            }

            if (!m_underlyingStream.CanRead) {
                throw new System.ArgumentException("AudioFileWave::LoadMetadata - stream must be readable");
            }

            if (!m_underlyingStream.CanSeek) {
                throw new System.ArgumentException("AudioFileWave::LoadMetadata - stream must be seekable");
            }

            // This call restores the position itself, so the oldPosition saved next is still the
            // caller's position.
            if ((!(AudioFileWave.IsStreamOfAudioFileType(m_underlyingStream)))) {
                throw new System.ArgumentException("AudioFileWave::LoadMetadata - stream must contain a wave file");
            }

            Int64 oldPosition = m_underlyingStream.Position;

            m_underlyingStream.Seek(0, SeekOrigin.Begin);

            format = new AudioFileMetadataFormatWave();

            // Reading starts at offset zero because of the seek above.
            format.LoadMetadata(m_underlyingStream);

            // The format is added only if something was read, so a wave file without metadata
            // leaves the collection without a wave entry.
            if (format.ContainsData()) {
                FileInfo.Metadata.AddMetadataFormat(format);
            }

            // IsLoaded is set even when nothing was added, which marks that loading has been
            // attempted.
            FileInfo.Metadata.IsLoaded = true;

            m_underlyingStream.Position = oldPosition;
        }

        /// <summary>
        /// Nothing is written at the start of the file; wave metadata is written only in
        /// SaveMetadataFileEnd.
        /// </summary>
        protected sealed override void SaveMetadataFileStart()
        {
        }

        protected sealed override void SaveMetadataFileEnd()
        {
            // Metadata is written only when the file is being written, metadata exists, a wave
            // format is present and that format is enabled; in any other case nothing is written.
            if (m_isWriting) {
                if (FileInfo.Metadata != null) {
                    if (FileInfo.Metadata.ContainsMetadataFormat(AudioFileMetadataFormatType.Wave)) {
                        AudioFileMetadataFormat format;

                        format = FileInfo.Metadata.GetMetadataFormat(AudioFileMetadataFormatType.Wave);

                        if (format.Enabled) {
                            // FileInfo is passed along with the stream so the format's
                            // SaveMetadata can use the file's details while writing.
                            format.SaveMetadata(m_underlyingStream, FileInfo);
                        }
                    }
                }
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool ValidateStreamForWriting(System.IO.Stream stream)
        {
            return true;
        }
    }
}
