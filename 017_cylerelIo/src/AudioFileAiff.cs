using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using cylerel.Io.Metadata;

namespace cylerel.Io
{
	//=============================================================================
	// CLASS:
	// AudioFileAiff
	//
	// Audio file type for working with Apple's standard audio file format - AIFF.
    // This class uses libsndfile to read and write it's file format.
	//=============================================================================
	internal sealed class AudioFileAiff : AudioFileLibSndFile
	{
        //=============================================================================
        // Constructors

		protected AudioFileAiff () :
			base ()
		{
		}

        /// <summary>
        /// Opens an AIFF file over a caller-supplied stream using the given file info; the stream
        /// and its access mode are handed straight to the libsndfile base.
        /// </summary>
        public AudioFileAiff (Stream stream, FileAccess fileAccess, AudioFileInfo newFileInfo, MultichannelBehaviour __unnamed003) :
			base (stream, fileAccess, newFileInfo, __unnamed003)
		{
		}

        /// <summary>
        /// Opens an existing AIFF stream without supplying file info, so the base is left to take
        /// the format from the stream.
        /// </summary>
        public AudioFileAiff (Stream stream, FileAccess fileAccess, MultichannelBehaviour __unnamed002) :
			base (stream, fileAccess, __unnamed002)
		{
		}

        //=============================================================================
        // Public Overrides

        //-----------------------------------------------------------------------------
        // Global AudioFileBase / IAudioFileInterface Functions

        
        [return: MarshalAs(UnmanagedType.U1)]
        public override sealed bool ValidateAudioFileInfo ()
		{
			// A file with no info cannot be judged, so it is rejected rather than treated as AIFF.
			if (FileInfo == null)
				return false;

            // Only the Aiff format is accepted here; any other format, even another IFF-based one,
            // fails validation.
            return ((FileInfo.Format == AudioFormat.Aiff) ? true : false);
		}

        //-----------------------------------------------------------------------------
        // IAudioFileFormat Functions

        [return: MarshalAs(UnmanagedType.U1)]
        public new static bool IsStreamOfAudioFileType (Stream stream)
		{
			// Null, unreadable and unseekable streams throw instead of returning false, because
			// the check must read from offset 0 and then seek back.
			if (stream == null)
				throw new ArgumentNullException ("AudioFileAiff::IsStreamOfAudioFileType - stream is null");

			if (!stream.CanRead)
				throw new ArgumentException ("AudioFileAiff::IsStreamOfAudioFileType - stream must be readable");

            if (!stream.CanSeek)
                throw new ArgumentException("AudioFileAiff::IsStreamOfAudioFileType - stream must be seekable");

			// To determine if a audioFileStream is of a specific audio file type we will read
			// the bytes we need to determine this, and then restore the audioFileStream position
			// state, thereby leaving the audioFileStream state unchanged to the caller.

			// We need 12 bytes to determine if the stream data is of AIFF file type

			bool isAiff = false;
			// Saved so the caller's position is the same afterwards whatever the header holds.
			long currentPosition = stream.Position;

			// The header test always starts at offset 0, whatever position the caller had left the
			// stream at.
			stream.Seek (0, SeekOrigin.Begin);

			// Bytes 0..3 hold the 'FORM' magic, 4..7 the form size (not checked), and 8..11 the
			// form type.
			byte[] checkBytes = new byte[12];

			// A single Read may return fewer than 12 bytes; a short read, such as a stream under
			// 12 bytes long, yields false and is not retried.
			int bytesRead = stream.Read (checkBytes, 0, 12);

			// Validate we have 12 bytes to check
			if (bytesRead == 12)
                // Validate that the 'FORM' magic is present
                if (checkBytes[0] == (byte)'F'
                    && checkBytes[1] == (byte)'O'
                    && checkBytes[2] == (byte)'R'
                    && checkBytes[3] == (byte)'M')
                {
                    // Bytes 8..11 must spell 'AIFF', 'AIFX' or 'AIFC'; any other form type inside
                    // a 'FORM' container is not taken as AIFF.
                    byte firstType = checkBytes[8];

                    // 'AIFF', 'AIFC', 'AIFX' will identify an Aiff file
                    if ((firstType == (byte)'A'
                            && checkBytes[9] == (byte)'I'
                            && checkBytes[10] == (byte)'F'
                            && checkBytes[11] == (byte)'F')
                        ||
                        (firstType == (byte)'A'
                            && checkBytes[9] == (byte)'I'
                            && checkBytes[10] == (byte)'F'
                            && checkBytes[11] == (byte)'X')
                        ||
                        (firstType == (byte)'A'
                            && checkBytes[9] == (byte)'I'
                            && checkBytes[10] == (byte)'F'
                            && checkBytes[11] == (byte)'C'))
                            isAiff = true;
                }

			// Restored on every path that gets this far, so a false result also leaves the stream
			// where it was found.
			stream.Position = currentPosition;

			return isAiff;
		}
		
		// Return a new AudioFileMetadataFormatGenericAiff with sensible defaults
        public static AudioFileMetadataFormat GenerateDefaultGenericMetadataFormat ()
        {
            // Builds a new generic format type at run time: Artist, Title, Markers, Loops,
            // RootNote, UserDataText and UserDataBinary, each with its own default and range.
            var properties = new List<CustomMetadataTypeBuilder.PropertySpecifier>();

            // Name and its related string defaults are empty, so a new marker starts with no name.
            String stringDefault = "";

            // AudioFileMarkerAiff object 'AudioFileMarkerAiff'
            var audioMetadataFormatMakerPropertiesAiff = new List<CustomMetadataTypeBuilder.PropertySpecifier>();

            // MARKER NAME
            // MetadataString 'Name'
            audioMetadataFormatMakerPropertiesAiff.Add(new CustomMetadataTypeBuilder.PropertySpecifier("Name", new AudioFileMetadataStringAttribute("Name", stringDefault, StringEncoding.Ascii, stringDefault, stringDefault), typeof(String)));
            // MARKER OFFSET
            // MetadataUInt32 'Offset'
            audioMetadataFormatMakerPropertiesAiff.Add(new CustomMetadataTypeBuilder.PropertySpecifier("Offset", new AudioFileMetadataUInt32Attribute("Offset", 0, 0, UInt32.MaxValue), typeof(UInt32)));

            // MARKER
            //
            // Although identical to the generic metadata logic, this unique object is needed
            // to capture that a AudioFileMarkerAiff has been defined.
            //
            var audioMetadataMarkerAiff = CustomMetadataTypeBuilder.Create("AudioFileMarkerAiff", null, "Audio File Marker", audioMetadataFormatMakerPropertiesAiff);

            // AudioFileLoopAiff object 'AudioFileLoopAiff'
            var audioMetadataFormatLoopPropertiesAiff = new List<CustomMetadataTypeBuilder.PropertySpecifier>();

            // LOOP START OFFSET
            // MetadataUInt32 'StartOffset'
            audioMetadataFormatLoopPropertiesAiff.Add(new CustomMetadataTypeBuilder.PropertySpecifier("StartOffset", new AudioFileMetadataUInt32Attribute("Start Offset", 0, 0, UInt32.MaxValue), typeof(UInt32)));
            // LOOP END OFFSET
            // MetadataUInt32 'EndOffset'
            audioMetadataFormatLoopPropertiesAiff.Add(new CustomMetadataTypeBuilder.PropertySpecifier("EndOffset", new AudioFileMetadataUInt32Attribute("End Offset", 0, 0, UInt32.MaxValue), typeof(UInt32)));
            // LOOP MODE
            // MetadataEnum 'Mode'
            audioMetadataFormatLoopPropertiesAiff.Add(new CustomMetadataTypeBuilder.PropertySpecifier("Mode", new AudioFileMetadataEnumAttribute("Mode", typeof(LoopMode), LoopMode.Forward.ToString()), typeof(LoopMode)));
            // LOOP TYPE
            // MetadataEnum 'LoopType'
            audioMetadataFormatLoopPropertiesAiff.Add(new CustomMetadataTypeBuilder.PropertySpecifier("LoopType", new AudioFileMetadataEnumAttribute("Loop Type", typeof(LoopType), LoopType.Sustain.ToString()), typeof(LoopType)));

            // LOOP OPERATION
            //
            // Although identical to the generic metadata logic, this unique object is needed
            // to capture that a AudioFileLoopAiff has been defined.
            //
            var audioMetadataLoopAiff = CustomMetadataTypeBuilder.Create("AudioFileLoopAiff", null, "Audio File Loop", audioMetadataFormatLoopPropertiesAiff);


            // Load up the genericMetadataFormat with appropriate marker and loop lists
            //
            var genericMetadataFormatProperties = new List<CustomMetadataTypeBuilder.PropertySpecifier>();

            // Artist and Title both default to empty ASCII strings.
            String defaultAuthor = "";

            // CODING AUTHOR/ARTIST NAME
            // MetadataString 'Artist'
            genericMetadataFormatProperties.Add(new CustomMetadataTypeBuilder.PropertySpecifier(
                "Artist",
                new AudioFileMetadataStringAttribute(
                    "Artist",
                    defaultAuthor,
                    StringEncoding.Ascii,
                    defaultAuthor,
                    defaultAuthor),
                typeof(AudioFileMetadataValue<String>)));

            String defaultTitle = "";
            // SAMPLE NAME
            // MetadataString 'Title'
            genericMetadataFormatProperties.Add(new CustomMetadataTypeBuilder.PropertySpecifier(
                "Title",
                new AudioFileMetadataStringAttribute(
                    "Title",
                    defaultTitle,
                    StringEncoding.Ascii,
                    defaultTitle,
                    defaultTitle),
                typeof(AudioFileMetadataValue<String>)));

            // MARK OPERATION
            // MetadataList 'List of Markers'
            Type[] makertypeArray1 = { audioMetadataMarkerAiff.GetType() };
            // Marker and loop lists allow anywhere from 0 to Int32.MaxValue items, so an empty
            // list is valid.
            genericMetadataFormatProperties.Add(new CustomMetadataTypeBuilder.PropertySpecifier(
                "Markers",
                new AudioFileMetadataListAttribute(
                    "Markers",
                    audioMetadataMarkerAiff.GetType(),
                    0,
                    Int32.MaxValue,
                    String.Empty,
                    new String[] { }),
                typeof(List<>).MakeGenericType(makertypeArray1)));

            // LOOP OPERATION
            // MetadataList 'List of Loops'
            Type[] looptypeArray1 = { audioMetadataLoopAiff.GetType() };
            // The list element type is the run-time type built above, so the Loops list only holds
            // AudioFileLoopAiff objects.
            genericMetadataFormatProperties.Add(new CustomMetadataTypeBuilder.PropertySpecifier(
                "Loops",
                new AudioFileMetadataListAttribute(
                    "Loops",
                    audioMetadataLoopAiff.GetType(),
                    0,
                    Int32.MaxValue,
                    String.Empty,
                    new String[] { }),
                typeof(List<>).MakeGenericType(looptypeArray1)));

            // ROOT NOTE
            // MetadataUInt32 'RootNote'
            genericMetadataFormatProperties.Add(new CustomMetadataTypeBuilder.PropertySpecifier("RootNote", new AudioFileMetadataUInt32Attribute("RootNote", 60, 0, 127), typeof(AudioFileMetadataValue<UInt32>)));

            // TEXT CHUNKS
            // MetadataList 'List of UserDataTexts'
            Type[] usertexttypeArray1 = { typeof(AudioFileMetadataFormatGeneric.AudioFileMetadataFormatUserDataText) };
            // User text and binary entries reuse the shared generic element types rather than
            // types built here.
            genericMetadataFormatProperties.Add(new CustomMetadataTypeBuilder.PropertySpecifier(
                "UserDataText",
                new AudioFileMetadataListAttribute(
                    "User Data Text",
                    typeof(AudioFileMetadataFormatGeneric.AudioFileMetadataFormatUserDataText),
                    0,
                    Int32.MaxValue,
                    String.Empty,
                    new String[] { }),
                typeof(List<>).MakeGenericType(usertexttypeArray1)));

            // USER DATA CHUNKS
            // MetadataList 'List of UserDataChunks'
            Type[] userbintypeArray1 = { typeof(AudioFileMetadataFormatGeneric.AudioFileMetadataFormatUserDataBinary) };
            // Together with UserDataText, this property name is part of the generic format that
            // the setter checks by its type name.
            genericMetadataFormatProperties.Add(new CustomMetadataTypeBuilder.PropertySpecifier(
                "UserDataBinary",
                new AudioFileMetadataListAttribute(
                    "User Data Binary",
                    typeof(AudioFileMetadataFormatGeneric.AudioFileMetadataFormatUserDataBinary),
                    0,
                    Int32.MaxValue,
                    String.Empty,
                    new String[] { }),
                typeof(List<>).MakeGenericType(userbintypeArray1)));

            // Create an audio file metadata format 'AudioFileMetadataFormatGenericAiff'
            return (AudioFileMetadataFormat)CustomMetadataTypeBuilder.Create("AudioFileMetadataFormatGenericAiff", typeof(AudioFileMetadataFormat), "Audio File Metadata Format Generic Aiff", genericMetadataFormatProperties);
		}
		
		// Return the current Metadata as AudioFileMetadataFormatGenericAiff
		//
		// At this point the metadata is unlikely to be loaded since a call to this 
		// function is similar to inspecting the tags, and since it is possible there 
		// isn't even an exiting metadata object at this point, this function will
		// return a new AudioFileMetadataFormatGenericAiff with sensible defaults
        public static AudioFileMetadataFormat GetMetadataAsGenericMetadataFormat (AudioFileMetadata metadata)
        {
            // A stored Aiff format is used only when it exists and is enabled; otherwise defaults
            // are returned and the metadata is left unchanged.
            if (metadata.ContainsMetadataFormat(AudioFileMetadataFormatType.Aiff))
            {
                // Only the metadata read here; nothing in it is changed.
                var audioMetadataFormatAiff = metadata.GetMetadataFormat(AudioFileMetadataFormatType.Aiff);

                if (audioMetadataFormatAiff.Enabled)
                    return audioMetadataFormatAiff.GetAsGenericMetadataFormat();
            }
			
			// Reached when the format is missing or disabled; returns a fresh default object that
			// is not tied to the metadata.
			return GenerateDefaultGenericMetadataFormat();
		}
		
		// Return the current Metadata as AudioFileMetadataFormatGenericAiff
		//
		// At this point the metadata is unlikely to be loaded since a call to this 
		// function is similar to inspecting the tags, and since it is possible there 
		// isn't even an exiting metadata object at this point, this function will
		// return a new AudioFileMetadataFormatGenericAiff with sensible defaults
        public override sealed AudioFileMetadataFormat GetMetadataAsGenericMetadataFormat ()
        {
            // Throws if FileInfo is null, because the static overload dereferences the metadata.
            return GetMetadataAsGenericMetadataFormat(FileInfo.Metadata);
        }

		// Set the current Metadata to that which is defined in the specified
		// AudioFileMetadataFormatGenericAiff.
		//
		// At this point the metadata is unlikely to be loaded since a call to this 
		// function is similar to setting the tags, and since it is possible there 
		// isn't even an exiting metadata object at this point, this function will
		// create a new AudioFileMetadataFormatAiff and update it as is
		// appropriate.
        public static void SetMetadataUsingGenericMetadataFormat (AudioFileMetadata metadata, AudioFileMetadataFormat genericMetadataFormat)
        {
            // The metadata argument is not checked for null; only the generic format is.
            if (genericMetadataFormat == null)
                throw new ArgumentNullException("AudioFileAiff::SetMetadataUsingGenericMetadataFormat - genericMetadataFormat is null");

            // Validate that genericMetadataFormat really is a AudioFileMetadataFormatGenericAiff
            if (genericMetadataFormat.GetType().Name != "AudioFileMetadataFormatGenericAiff")
            {
                // The check goes by type name alone, because the generic type is built at run time
                // with no fixed compile-time type to test against.
                throw new ArgumentException("AudioFileAiff::SetMetadataUsingGenericMetadataFormat - genericMetadataFormat is not compatible with AIFF");
            }

            // Validate that genericMetadataFormat really is valid
            if (genericMetadataFormat.Validate() != true)
            {
                // Validation runs before anything is added, so invalid input never leaves a new
                // empty Aiff format inside the metadata.
                throw new Exception("AudioFileAiff::SetMetadataUsingGenericMetadataFormat - genericMetadataFormat is invalid");
            }

            // If the generic format passed is valid set the corresponding specific format.

            AudioFileMetadataFormat audioMetadataFormatAiff;

            // Update the metadata for the same format type otherwise add a new format
            if (metadata.ContainsMetadataFormat(AudioFileMetadataFormatType.Aiff))
            {
                // An existing Aiff format is overwritten in place, so there is never more than one
                // Aiff format added by this method.
                audioMetadataFormatAiff = metadata.GetMetadataFormat(AudioFileMetadataFormatType.Aiff);
            }
            else
            {
                // The new format is added before it is filled; if the later validation throws, it
                // stays in the metadata anyway.
                audioMetadataFormatAiff = new AudioFileMetadataFormatAiff();
                // The format is registered before its values are set, so it is already reachable
                // when the copy begins.
                metadata.AddMetadataFormat(audioMetadataFormatAiff);
            }

            // Copies the generic values into the AIFF-specific format before that result is
            // checked below.
            audioMetadataFormatAiff.SetUsingGenericMetadataFormat(genericMetadataFormat);
            
            // The specific format is validated again, because the conversion can produce values
            // the generic check did not cover.
            if (audioMetadataFormatAiff.Validate() != true)
                throw new Exception("AudioFileAiff::SetMetadataUsingGenericMetadataFormat - new AudioFileMetadataFormatAiff is invalid!");
			
            // with a new metadata object this object is loaded
            metadata.IsLoaded = true;
        }

		// Set the current Metadata to that which is defined in the specified
		// AudioFileMetadataFormatGenericAiff.
		//
		// At this point the metadata is unlikely to be loaded since a call to this 
		// function is similar to setting the tags, and since it is possible there 
		// isn't even an exiting metadata object at this point, this function will
		// create a new AudioFileMetadataFormatAiff and update it as is
		// appropriate.
        public override sealed void SetMetadataUsingGenericMetadataFormat (AudioFileMetadataFormat genericMetadataFormat)
        {
            // Throws if FileInfo is null, because the static overload dereferences the metadata.
            SetMetadataUsingGenericMetadataFormat(FileInfo.Metadata, genericMetadataFormat);
        }

        //-----------------------------------------------------------------------------
        // Format Specific Functions

        [return: MarshalAs(UnmanagedType.U1)]
        public static bool DoesAudioFormatSupportSampleRate (float sampleRate)
		{
			// Every sample rate is accepted here; no rate is rejected at this level.
			return true;
		}

        /// <summary>
        /// Reports that appending to an existing AIFF file is supported.
        /// </summary>
        public override bool CanAppend
		{
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
			    return true;
		    }
		}
		
        /// <summary>
        /// Reports that the format supports seeking.
        /// </summary>
        public override bool CanSeek
		{
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
			    return true;
		    }
		}

        //=============================================================================
        // Protected Overrides

        //-----------------------------------------------------------------------------
        // IAudioFileMetadata Functions

        protected sealed override void LoadMetadata ()
        {
            // We are about to open the metadata so...
            FileInfo.Metadata.SupportedFormatTypes = AudioFileMetadataFormatType.Aiff;

            if (m_underlyingStream == null)
            	throw new ArgumentNullException ("AudioFileAiff::LoadMetadata - stream is null");

            if (m_underlyingStream.CanRead != true)
            	throw new ArgumentException ("AudioFileAiff::LoadMetadata - stream must be readable");

            if (m_underlyingStream.CanSeek != true)
            	throw new ArgumentException ("AudioFileAiff::LoadMetadata - stream must be seekable");

            // Make sure the data is actually in Aiff format
            if (IsStreamOfAudioFileType(m_underlyingStream) != true)
                throw new ArgumentException("AudioFileAiff::LoadMetadata - stream must contain a aiff file");
			
			// Since this function is a standalone entry-point we need to save and restore the current position to maintain a consistent external view.
			long currentPos = m_underlyingStream.Position;

            // The parser is given the stream from offset 0, which IsStreamOfAudioFileType has just
            // restored to the saved position.
            m_underlyingStream.Seek(0, SeekOrigin.Begin);

			// A fresh format object is parsed each time rather than reusing any format already in
			// the metadata.
			AudioFileMetadataFormatAiff audioMetadataFormatAiff = new AudioFileMetadataFormatAiff();

            // Parses directly from the underlying stream, so the libsndfile layer never sees this
            // read.
            audioMetadataFormatAiff.LoadMetadata(m_underlyingStream);

            // An empty result is dropped, so a file with no metadata chunks adds no Aiff format.
            if (audioMetadataFormatAiff.ContainsData())
				FileInfo.Metadata.AddMetadataFormat(audioMetadataFormatAiff);

            // Marks the metadata as loaded whether or not any format was added.
            FileInfo.Metadata.IsLoaded = true;
			
            // Not reached if parsing throws, so the position is then left wherever the parser
            // stopped.
            m_underlyingStream.Position = currentPos;
        }

        /// <summary>
        /// Nothing is written at the start of a save; AIFF metadata is only written by
        /// SaveMetadataFileEnd.
        /// </summary>
        protected sealed override void SaveMetadataFileStart ()
        {
        }
		
        /// <summary>
        /// Only writes when m_isWriting is set and an enabled Aiff format exists; the null test
        /// lets this run twice without failing.
        /// </summary>
        protected sealed override void SaveMetadataFileEnd ()
        {
            // We are in writing mode when close-configuring otherwise we don't want metadata handling here
            if (m_isWriting)
            {
                // Have to test because close-configuration may happen twice
                if (FileInfo.Metadata != null && FileInfo.Metadata.ContainsMetadataFormat(AudioFileMetadataFormatType.Aiff))
                {
                    // This format is only looked up here; nothing is created when saving.
                    var audioMetadataFormatAiff = FileInfo.Metadata.GetMetadataFormat(AudioFileMetadataFormatType.Aiff);

                    if (audioMetadataFormatAiff.Enabled)
                    {
                        // Metadata is written straight to the raw stream that libsndfile also
                        // writes to.
                        Stream destinationStream = m_underlyingStream;

                        // FileInfo is passed in as well, so the writer has the file details
                        // alongside the metadata.
                        audioMetadataFormatAiff.SaveMetadata(destinationStream, FileInfo);
                    }
                }
            }
        }

        //-----------------------------------------------------------------------------
        // Lifetime Management Overrides :: Object / MarshalByRefObject

        [global::System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Both paths only call the base class; this class adds no cleanup of its own.
            if (disposing)
            {
                // The empty try keeps the base call in a finally block, so it still runs if
                // cleanup is ever added above it.
                try
                {
                }
                finally
                {
                    // Call the base class
				    base.Dispose (disposing);
                }
			}
            else
            {
                // Call the base class
                base.Dispose(disposing);
            }
        }
    }
}
