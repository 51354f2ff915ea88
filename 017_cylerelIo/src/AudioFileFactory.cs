using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace cylerel.Io
{
	/// <summary>
	/// Static helpers that map between formats, extensions, descriptions and concrete AudioFile
	/// types. The class holds no state, and without an access modifier it is internal;
	/// AudioFileWriter exposes its public surface by delegating here.
	/// </summary>
	class AudioFileFactory : IDisposable
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="AudioFileFactory"/> class.
		/// </summary>
		public AudioFileFactory()
		{
		}
		
		/// <summary>
		/// Creates an AudioFile using the Factory Pattern.  Used for writing an AudioFile.
		/// </summary>
		/// <param name="stream">A writable stream for writing the AudioFile</param>
		/// <param name="targetInfo">The AudioFileInfo that is required</param>
		/// <param name="multichannelBehaviour">Specifieds the behaviour the file should have when encountering multichannel audio</param>
		/// <returns>A new AudioFile object that is based on the cylerel.Io.AudioFile abstract base class</returns>
		public static AudioFile CreateAudioFile(Stream stream, AudioFileInfo targetInfo, MultichannelBehaviour multichannelBehaviour)
		{
			if (stream == null)
				throw new ArgumentNullException("AudioFileWriter::AudioFileWriter - stream is null");
			if (!stream.CanWrite)
				throw new ArgumentException("AudioFileWriter::AudioFileWriter - stream is not writable");
			if (targetInfo == null)
				throw new ArgumentNullException("AudioFileWriter::AudioFileWriter - targetInfo is null");
			if (targetInfo.Format == AudioFormat.Unknown)
				throw new ArgumentException("AudioFileWriter::AudioFileWriter - invalid write format specified");
			
			if (targetInfo.Format == AudioFormat.Wave)
				return new AudioFileWave(stream, FileAccess.Write, targetInfo, multichannelBehaviour);
			else if (targetInfo.Format == AudioFormat.Aiff)
				return new AudioFileAiff(stream, FileAccess.Write, targetInfo, multichannelBehaviour);
			else if (targetInfo.Format == AudioFormat.Mp3)
				return new AudioFileMp3(stream, FileAccess.Write, targetInfo, multichannelBehaviour);
			else if (targetInfo.Format == AudioFormat.OggVorbis)
				return new AudioFileOggVorbis(stream, FileAccess.Write, targetInfo, multichannelBehaviour);
			else if (targetInfo.Format == AudioFormat.Flac)
				return new AudioFileFlac(stream, FileAccess.Write, targetInfo, multichannelBehaviour);
			else if (targetInfo.Format == AudioFormat.Raw)
				return new AudioFileRaw(stream, FileAccess.Write, targetInfo, multichannelBehaviour);
			
			// Reached only for a Format value not listed above, since Unknown is rejected earlier.
			return null;
		}
		
		/// <summary>
		/// Creates an AudioFile using the Factory Pattern.  Used for reading an AudioFile.
		/// </summary>
		/// <param name="stream">A readable stream for reading the AudioFile</param>
		/// <param name="readerBehaviour">Specifies the behaviour to use when reading the AudioFile</param>
		/// <returns>A new AudioFile object that is based on the cylerel.Io.AudioFile abstract base class</returns>
		public static AudioFile CreateAudioFile(Stream stream, ReaderBehaviour readerBehaviour)
		{
			if (stream == null)
				throw new ArgumentNullException("AudioFileFactory::CreateAudioFile - stream is null");
			if (!stream.CanRead)
				throw new ArgumentException("AudioFileFactory::CreateAudioFile - stream is not readable");

			// The first probe that accepts the stream wins, so this order decides the type when
			// more than one probe matches. MP3 is tried after the container formats. This order
			// matches IdentifyFileFormat, so identification agrees with what would be opened.
			if (AudioFileWave.IsStreamOfAudioFileType(stream) == true)
				return new AudioFileWave(stream, FileAccess.Read, readerBehaviour.MultichannelBehaviour);
			else if (AudioFileAiff.IsStreamOfAudioFileType(stream) == true)
				return new AudioFileAiff(stream, FileAccess.Read, readerBehaviour.MultichannelBehaviour);
			else if (AudioFileOggVorbis.IsStreamOfAudioFileType(stream) == true)
				return new AudioFileOggVorbis(stream, FileAccess.Read, readerBehaviour.MultichannelBehaviour);
			else if (AudioFileFlac.IsStreamOfAudioFileType(stream) == true)
				return new AudioFileFlac(stream, FileAccess.Read, readerBehaviour.MultichannelBehaviour);
			else if (AudioFileMp3.IsStreamOfAudioFileType(stream) == true)
				return new AudioFileMp3(stream, FileAccess.Read, readerBehaviour.MultichannelBehaviour);
			else if (readerBehaviour.OpenUnidentifiedFileAsRaw == true && readerBehaviour.RawFileParameters != null)
				return new AudioFileRaw(stream, FileAccess.Read, readerBehaviour);

			// Callers must check for null. AudioFileWriter and GetAudioFileInfoQuick turn it into
			// an exception.
			return null;
		}
		
		/// <summary>
		/// Identifies the format of the audio file consumed
		/// </summary>
		/// <param name="stream">A readable and seekable stream for reading the AudioFile</param>
		/// <param name="allowRaw">Specifies whether or not the file should be identified as RAW if it cannot be identified as any other file type</param>
		/// <returns>The AudioFormat of the file</returns>
		public static AudioFormat IdentifyFileFormat(Stream stream, bool allowRaw)
		{
			if (stream == null)
				throw new ArgumentNullException("AudioFileReader::IdentifyFileFormat - stream is null");
			if (!stream.CanRead)
				throw new ArgumentException("AudioFileReader::IdentifyFileFormat - stream must be readable");
			// Seeking is required here but not in CreateAudioFile, although both run the same
			// probe sequence on one stream.
			if (!stream.CanSeek)
				throw new ArgumentException("AudioFileReader::IdentifyFileFormat - stream must be seekable");

			if (AudioFileWave.IsStreamOfAudioFileType(stream) == true)
				return AudioFormat.Wave;
			else if (AudioFileAiff.IsStreamOfAudioFileType(stream) == true)
				return AudioFormat.Aiff;
			else if (AudioFileOggVorbis.IsStreamOfAudioFileType(stream) == true)
				return AudioFormat.OggVorbis;
			else if (AudioFileFlac.IsStreamOfAudioFileType(stream) == true)
				return AudioFormat.Flac;
			else if (AudioFileMp3.IsStreamOfAudioFileType(stream) == true)
				return AudioFormat.Mp3;
			else if (allowRaw == true && AudioFileRaw.IsStreamOfAudioFileType(stream) == true)
				return AudioFormat.Raw;

			return AudioFormat.Unknown;
		}
		
		/// <summary>
		/// Retrieves the list of formats that can be read from
		/// </summary>
		/// <returns>An array containing formats that can be read from</returns>
		public static AudioFormat[] GetSupportedAudioFormatsRead()
		{
			// A new array is built on every call, so a caller may modify the result without
			// affecting later calls. Its order sets the order of entries in the read dialog
			// filter.
			AudioFormat[] retVal = { AudioFormat.Aiff,
									 AudioFormat.Flac,
									 AudioFormat.Mp3,
									 AudioFormat.OggVorbis,
									 AudioFormat.Wave,
									 AudioFormat.Raw
								   };
			return retVal;
		}
		
		/// <summary>
		/// Retrieves the list of formats that can be saved into
		/// </summary>
		/// <returns>An array containing formats that can be saved into</returns>
		public static AudioFormat[] GetSupportedAudioFormatsWrite()
		{
			// Same contents and order as the read list. It is kept separate so the two can differ.
			AudioFormat[] retVal = { AudioFormat.Aiff,
									 AudioFormat.Flac,
									 AudioFormat.Mp3,
									 AudioFormat.OggVorbis,
									 AudioFormat.Wave,
									 AudioFormat.Raw
								   };
			return retVal;
		}
		
		/// <summary>
		/// Generates a dialog filter appropriate for the file types that can be read from by this SDK.
		/// </summary>
		/// <returns>A string containing the dialog filter</returns>
		public static string GenerateFileFilterRead()
		{
			return BuildFilterString(GetSupportedAudioFormatsRead());
		}
		
		/// <summary>
		/// Generates a dialog filter appropriate for the file types that can be saved into by this SDK.
		/// </summary>
		/// <returns>A string containing the dialog filter</returns>
		public static string GenerateFileFilterWrite()
		{
			return BuildFilterString(GetSupportedAudioFormatsWrite());
		}
		
		/// <summary>
		/// Determines if the file extension passed in is a recognised read file type
		/// </summary>
		/// <param name="extension">The extension of the file including the period e.g. ".wav", ".mp3"</param>
		/// <param name="allowRaw">Should RAW files be supported</param>
		/// <returns>True if the extension can be read from</returns>
		public static bool IsExtensionSupportedRead(string extension, bool allowRaw)
		{
			// Matching is case-insensitive and needs the leading period. Only ".aif" is accepted
			// for AIFF, not ".aiff". A null extension throws NullReferenceException, because
			// Equals is called on it.
			if (	!extension.Equals(".aif", StringComparison.InvariantCultureIgnoreCase)
				&&	!extension.Equals(".mp3", StringComparison.InvariantCultureIgnoreCase)
				&&	!extension.Equals(".ogg", StringComparison.InvariantCultureIgnoreCase)
				&&	!extension.Equals(".wav", StringComparison.InvariantCultureIgnoreCase)
				&&	!extension.Equals(".flac", StringComparison.InvariantCultureIgnoreCase) )
			{
				// Reached only for an extension outside the five fixed ones. ".raw" passes only
				// when allowRaw is true.
				if (	(	!extension.Equals(".raw", StringComparison.InvariantCultureIgnoreCase)
						||	allowRaw != true )	)
					return false;
			}
			return true;
		}
		
		/// <summary>
		/// Determines if the file extension passed in is a recognised save file type
		/// </summary>
		/// <param name="extension">The extension of the file including the period e.g. ".wav", ".mp3"</param>
		/// <param name="allowRaw">Should RAW files be supported</param>
		/// <returns>True if the extension can be saved into</returns>
		public static bool IsExtensionSupportedWrite(string extension, bool allowRaw)
		{
			if (	!extension.Equals(".aif", StringComparison.InvariantCultureIgnoreCase)
				&&	!extension.Equals(".mp3", StringComparison.InvariantCultureIgnoreCase)
				&&	!extension.Equals(".ogg", StringComparison.InvariantCultureIgnoreCase)
				&&	!extension.Equals(".wav", StringComparison.InvariantCultureIgnoreCase)
				&&	!extension.Equals(".flac", StringComparison.InvariantCultureIgnoreCase) )
			{
				if (	(	!extension.Equals(".raw", StringComparison.InvariantCultureIgnoreCase)
						||	allowRaw != true )	)
					return false;
			}
			return true;
		}
		
		/// <summary>
		/// Returns the correct AudioFormat enum value using the file extension
		/// </summary>
		/// <param name="extension">The extension of the file including the period e.g. ".wav", ".mp3"</param>
		/// <returns>The correct AudioFormat based on the extension</returns>
		public static AudioFormat GetAudioFormatUsingExtension(string extension)
		{
			// Null or empty gives Unknown, unlike IsExtensionSupportedRead/Write, which throw on
			// null.
			if (String.IsNullOrEmpty(extension))
				return AudioFormat.Unknown;
			
			if (extension.Equals(".aif", StringComparison.InvariantCultureIgnoreCase) == true)
				return AudioFormat.Aiff;
			else if (extension.Equals(".mp3", StringComparison.InvariantCultureIgnoreCase) == true)
				return AudioFormat.Mp3;
			else if (extension.Equals(".ogg", StringComparison.InvariantCultureIgnoreCase) == true)
				return AudioFormat.OggVorbis;
			else if (extension.Equals(".wav", StringComparison.InvariantCultureIgnoreCase) == true)
				return AudioFormat.Wave;
			else if (extension.Equals(".flac", StringComparison.InvariantCultureIgnoreCase) == true)
				return AudioFormat.Flac;
			else if (extension.Equals(".raw", StringComparison.InvariantCultureIgnoreCase) == true)
				return AudioFormat.Raw;
			
			return AudioFormat.Unknown;
		}
		
		/// <summary>
		/// Returns the correct extension associated with the AudioFormat enum value
		/// </summary>
		/// <param name="format">The AudioFormat requested</param>
		/// <returns>The correct extension associated with the AudioFormat enum value</returns>
		public static string GetExtensionUsingAudioFormat(AudioFormat format)
		{
			switch (format)
			{
			case AudioFormat.Aiff:
				return ".aif";
			case AudioFormat.Flac:
				return ".flac";
			case AudioFormat.Mp3:
				return ".mp3";
			case AudioFormat.OggVorbis:
				return ".ogg";
			case AudioFormat.Wave:
				return ".wav";
			case AudioFormat.Raw:
				return ".raw";
			// Unknown and any unlisted value give an empty extension.
			default:
				return "";
			}
		}
		
		/// <summary>
		/// Returns the correct description associated with the AudioFormat enum value
		/// </summary>
		/// <param name="format">The AudioFormat requested</param>
		/// <returns>The correct description associated with the AudioFormat enum value</returns>
		public static string GetDescriptionUsingAudioFormat(AudioFormat format)
		{
			switch (format)
			{
			case AudioFormat.Unknown:
				return "Unknown file type";
			case AudioFormat.Aiff:
				return "AIFF File";
			case AudioFormat.Flac:
				return "FLAC File";
			case AudioFormat.Mp3:
				return "MP3 File";
			case AudioFormat.OggVorbis:
				return "OGG/Vorbis File";
			case AudioFormat.Wave:
				return "WAVE File";
			case AudioFormat.Raw:
				return "RAW File";
			default:
				return "";
			}
		}
		
		/// <summary>
		/// Quicker way of retrieving file information compared to using the AudioFile abstract base class
		/// </summary>
		/// <param name="stream">The stream containing the audio file</param>
		/// <param name="populateMetadataProperty">Specifies whether or not the AudioFileMetadata should be included in the AudioFileInfo object</param>
		/// <returns>The information of the audio file</returns>
		public static AudioFileInfo GetAudioFileInfoQuick(Stream stream, bool populateMetadataProperty)
		{
			AudioFileInfo retVal = null;
			string extension = "";
			
			// Only a stream whose runtime type is exactly FileStream yields an extension. Any
			// other stream keeps the empty extension and takes the general branch below.
			if (stream.GetType().IsAssignableFrom(typeof(FileStream)) == true)
				extension = Path.GetExtension(((FileStream)stream).Name);
			
			// Only a ".wav" name takes the lightweight reader, and only that path honours
			// populateMetadataProperty. A .wav name on non-wave content throws instead of falling
			// back to the other probes.
			if (extension.Equals(GetExtensionUsingAudioFormat(AudioFormat.Wave), StringComparison.InvariantCultureIgnoreCase) == true)
			{
				if (AudioFileWave.IsStreamOfAudioFileType(stream) == true)
					retVal = AudioFileWaveQuick.GetAudioFileInfoQuick(stream, populateMetadataProperty);
				else
					throw new AudioFileInvalidFormatException("AudioFileFactory::GetAudioFileInfoQuick - File had a .wav extension but was not a wave file");
			}
			else
			{
				AudioFile audioFile = null;
				// Every failure here, including the null result and the exception for it, comes
				// out as AudioFileInvalidFormatException with the cause as inner exception.
				// FileInfo is read before the finally block closes the AudioFile.
				try
				{
					audioFile = AudioFileFactory.CreateAudioFile(stream, new ReaderBehaviour());
					if (audioFile == null)
						throw new Exception("AudioFileFactory::GetAudioFileInfoQuick - failed to initialise an AudioFile object");
					retVal = audioFile.FileInfo;
				}
				catch (Exception e)
				{
					throw new AudioFileInvalidFormatException("AudioFileFactory::GetAudioFileInfoQuick - invalid format", e);
				}
				finally
				{
					if (audioFile != null)
						audioFile.Close();
				}
			}
			
			return retVal;
		}
		
		/// <summary>
		/// Determines if an AudioFormat supports a specific sample rate
		/// </summary>
		/// <param name="format">The AudioFormat to check</param>
		/// <param name="sampleRate">The sample rate to check</param>
		public static bool DoesAudioFormatSupportSampleRate(AudioFormat format, float sampleRate)
		{
			switch (format)
			{
			case cylerel.Io.AudioFormat.Unknown:
				return false;
			case cylerel.Io.AudioFormat.Aiff:
				return AudioFileAiff.DoesAudioFormatSupportSampleRate(sampleRate);
			case cylerel.Io.AudioFormat.Flac:
				return AudioFileFlac.DoesAudioFormatSupportSampleRate(sampleRate);
			case cylerel.Io.AudioFormat.Mp3:
				return AudioFileMp3.DoesAudioFormatSupportSampleRate(sampleRate);
			case cylerel.Io.AudioFormat.OggVorbis:
				return AudioFileOggVorbis.DoesAudioFormatSupportSampleRate(sampleRate);
			case cylerel.Io.AudioFormat.Wave:
				return AudioFileWave.DoesAudioFormatSupportSampleRate(sampleRate);
			case cylerel.Io.AudioFormat.Raw:
				// Raw accepts any rate, including zero or negative values.
				return true;
			default:
				return false;
			}
		}
		
		/// <summary>
		/// Generates a default AudioFileMetadata object
		/// </summary>
		/// <param name="format">Specifies the format of the AudioFileMetadata object (note that not all formats can support all Metadata).
		/// Use GetMetadataAsGenericMetadataFormat() to retrieve the supported metadata from the generic object.</param>
		/// <returns>The default generic metadata, or null if the format has none</returns>
		public static cylerel.Io.Metadata.AudioFileMetadataFormat GenerateDefaultGenericMetadataFormatUsingAudioFormat(AudioFormat format)
		{
			// Raw and Unknown have no metadata format and give null.
			if (format == cylerel.Io.AudioFormat.Wave)
				return AudioFileWave.GenerateDefaultGenericMetadataFormat();
			else if (format == cylerel.Io.AudioFormat.Aiff)
				return AudioFileAiff.GenerateDefaultGenericMetadataFormat();
			else if (format == cylerel.Io.AudioFormat.Mp3)
				return AudioFileMp3.GenerateDefaultGenericMetadataFormat();
			else if (format == cylerel.Io.AudioFormat.OggVorbis)
				return AudioFileOggVorbis.GenerateDefaultGenericMetadataFormat();
			else if (format == cylerel.Io.AudioFormat.Flac)
				return AudioFileFlac.GenerateDefaultGenericMetadataFormat();
			else
				return null;
		}
		
		/// <summary>
		/// Retrieves supported metadata from an AudioFileMetadata object into an AudioFileMetadataFormat object.
		/// </summary>
		/// <param name="format">Specifies the AudioFormat of the AudioFileMetadata object.</param>
		/// <param name="metadata">AudioFileMetadata object to read from</param>
		/// <returns>The generic metadata, or null if the format has none</returns>
		public static cylerel.Io.Metadata.AudioFileMetadataFormat GetMetadataAsGenericMetadataFormat(AudioFormat format, cylerel.Io.Metadata.AudioFileMetadata metadata)
		{
			if (format == cylerel.Io.AudioFormat.Wave)
				return AudioFileWave.GetMetadataAsGenericMetadataFormat(metadata);
			else if (format == cylerel.Io.AudioFormat.Aiff)
				return AudioFileAiff.GetMetadataAsGenericMetadataFormat(metadata);
			else if (format == cylerel.Io.AudioFormat.Mp3)
				return AudioFileMp3.GetMetadataAsGenericMetadataFormat(metadata);
			else if (format == cylerel.Io.AudioFormat.OggVorbis)
				return AudioFileOggVorbis.GetMetadataAsGenericMetadataFormat(metadata);
			else if (format == cylerel.Io.AudioFormat.Flac)
				return AudioFileFlac.GetMetadataAsGenericMetadataFormat(metadata);
			else
				return null;
		}
		
		/// <summary>
		/// Retrieves metadata from an AudioFileMetadataFormat object into an AudioFileMetadata object.
		/// </summary>
		/// <param name="metadata">AudioFileMetadata object to write into</param>
		/// <param name="genericMetadataFormat">AudioFileMetadataFormat object to read from</param>
		public static void SetMetadataUsingGenericMetadataFormat(ref cylerel.Io.Metadata.AudioFileMetadata metadata, cylerel.Io.Metadata.AudioFileMetadataFormat genericMetadataFormat)
		{
			// Dispatch is by exact class name, not by type. A subclass or a renamed class matches
			// no branch, and the call then does nothing. A null genericMetadataFormat throws
			// NullReferenceException on GetType.
			string className = genericMetadataFormat.GetType().Name;
			if (className == "AudioFileMetadataFormatGenericWav")
				AudioFileWave.SetMetadataUsingGenericMetadataFormat(metadata, genericMetadataFormat);
			else if (className == "AudioFileMetadataFormatGenericAiff")
				AudioFileAiff.SetMetadataUsingGenericMetadataFormat(metadata, genericMetadataFormat);
			else if (className == "AudioFileMetadataFormatGenericFlac")
				AudioFileFlac.SetMetadataUsingGenericMetadataFormat(metadata, genericMetadataFormat);
			else if (className == "AudioFileMetadataFormatGenericMp3")
				AudioFileMp3.SetMetadataUsingGenericMetadataFormat(metadata, genericMetadataFormat);
			else if (className == "AudioFileMetadataFormatGenericOggVorbis")
				AudioFileOggVorbis.SetMetadataUsingGenericMetadataFormat(metadata, genericMetadataFormat);
		}
		
		/// <summary>
		/// Builds a formatted filter string out of a list of AudioFormats
		/// </summary>
		/// <param name="formats">List of AudioFormats to build a filter string out of</param>
		/// <returns>A formatted filter string</returns>
		private static string BuildFilterString(AudioFormat[] formats)
		{
			// Output is "description|pattern" pairs joined by '|', the common file dialog filter
			// layout. First comes one combined entry, then one per format. For { Wave, Mp3 } it
			// gives "All supported file types (*.wav;*.mp3)|*.wav;*.mp3|WAVE File
			// (*.wav)|*.wav|MP3 File (*.mp3)|*.mp3".
			string retVal = "";
			
			// Add "All supported" filter
			retVal += "All supported file types (";
			for (int i = 0; i < formats.Length; ++i)
			{
				retVal += "*" + GetExtensionUsingAudioFormat(formats[i]);
				if (i < formats.Length - 1)
					retVal += ";";
			}
			retVal += ")|";
			for (int i = 0; i < formats.Length; ++i)
			{
				retVal += "*" + GetExtensionUsingAudioFormat(formats[i]);
				if (i < formats.Length - 1)
					retVal += ";";
			}
			retVal += "|";
			
			for (int i = 0; i < formats.Length; ++i)
			{
				retVal += GetDescriptionUsingAudioFormat(formats[i]);
				retVal += " (*" + GetExtensionUsingAudioFormat(formats[i]) + ")|*";
				retVal += GetExtensionUsingAudioFormat(formats[i]);
				if (i < formats.Length - 1)
					retVal += "|";
			}
			
			return retVal;
		}
		
		protected virtual void Dispose(bool disposing)
		{
			if (disposing == true)
				ReleaseResources();
		}
		private void ReleaseResources()
		{
		}
		
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
