using System;
using System.Linq;
using System.IO;

namespace cylerel.Io
{
	/// <summary>
	/// Class used for writing and modifying audio files.
	/// Writing and Reading for the same file at once is not yet supported.
	/// Please close this class first before using AudioFileWriter for writing.
	/// </summary>
	public class AudioFileWriter : IDisposable
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="AudioFileWriter"/> class.
		/// </summary>
		/// <param name="stream">A writable stream for writing to.</param>
		/// <param name="targetInfo">The target file format</param>
		/// <param name="multichannelBehaviour">The behaviour to use when encountering multichannel audio</param>
		public AudioFileWriter(Stream stream, AudioFileInfo targetInfo, MultichannelBehaviour multichannelBehaviour)
		{
			// Any failure, including the factory's ArgumentNullException or ArgumentException, is
			// rethrown as a plain Exception. Callers must inspect InnerException for the cause.
			try
			{
				m_audioFile = AudioFileFactory.CreateAudioFile(stream, targetInfo, multichannelBehaviour);
				if (m_audioFile == null)
					throw new Exception("AudioFileWriter::AudioFileWriter - failed to initialise an AudioFile object");
			}
			catch (Exception e)
			{
				throw new Exception("AudioFileWriter::AudioFileWriter - see inner exception", e);
			}
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="AudioFileWriter"/> class with default multichannel behaviour.
		/// </summary>
		/// <param name="stream">A writable stream for writing to.</param>
		/// <param name="targetInfo">The target file format</param>
		public AudioFileWriter(Stream stream, AudioFileInfo targetInfo)
		{
			try
			{
				// The default MultichannelBehaviour comes from its parameterless constructor.
				m_audioFile = AudioFileFactory.CreateAudioFile(stream, targetInfo, new MultichannelBehaviour());
				if (m_audioFile == null)
					throw new Exception("AudioFileWriter::AudioFileWriter - failed to initialise an AudioFile object");
			}
			catch (Exception e)
			{
				throw new Exception("AudioFileWriter::AudioFileWriter - see inner exception", e);
			}
		}
		
		/// <summary>
		/// Writes audio sample data to the audio file.
		/// </summary>
		/// <param name="buffer">Buffer for writing audio sample data from.</param>
		/// <param name="numFrames">Number of frames of audio to write to file.</param>
		/// <param name="progressCallback">Callback for reporting progress.  Parameters are the number of frames written, and the total number of frames to write.</param>
		/// <param name="wasCancelled">Specifies whether or not the Write operation was cancelled by the user</param>
		public uint Write(float[] buffer, uint numFrames, Progress progressCallback, out bool wasCancelled)
		{
			// After Close, Write returns 0 with wasCancelled false instead of throwing.
			if (m_audioFile == null)
			{
				wasCancelled = false;
				return 0;
			}
			
			// Zero frames return before the file is touched, so the progress callback is never
			// invoked.
			if (numFrames == 0)
			{
				wasCancelled = false;
				return 0;
			}
			
			return m_audioFile.Write(buffer, numFrames, progressCallback, out wasCancelled);
		}
		
		/// <summary>
		/// Closes the <see cref="AudioFileWriter"/>.  Also used to free up internal resources.
		/// </summary>
		public void Close()
		{
			// Setting the field to null makes Close repeatable and turns every later instance call
			// into a no-op returning 0 or null.
			if (m_audioFile != null)
			{
				m_audioFile.Close();
				m_audioFile = null;
			}
		}
		
		/// <summary>
		/// Retrieves the minimum buffer length to use when writing data using the Write function
		/// </summary>
		/// <param name="dataRequiredInFrames">Number of frames to be written</param>
		public int GetRequiredBufferLength(uint dataRequiredInFrames)
		{
			// Returns 0 once closed or if never opened.
			if (m_audioFile == null)
				return 0;
			
			return m_audioFile.GetRequiredBufferLength(dataRequiredInFrames);
		}
		
		/// <summary>
		/// Determines if the file extension passed in is a recognised save file type
		/// </summary>
		/// <param name="extension">The extension of the file including the period e.g. ".wav", ".mp3"</param>
		/// <param name="allowRaw">Should RAW files be supported</param>
		/// <returns>True if the extension can be saved into</returns>
		public static bool IsExtensionSupported(string extension, bool allowRaw)
		{
			return AudioFileFactory.IsExtensionSupportedWrite(extension, allowRaw);
		}
		
		/// <summary>
		/// Returns the correct AudioFormat enum value using the file extension
		/// </summary>
		/// <param name="extension">The extension of the file including the period e.g. ".wav", ".mp3"</param>
		/// <returns>The correct AudioFormat based on the extension</returns>
		public static AudioFormat GetAudioFormatUsingExtension(string extension)
		{
			return AudioFileFactory.GetAudioFormatUsingExtension(extension);
		}
		
		/// <summary>
		/// Returns the correct extension associated with the AudioFormat enum value
		/// </summary>
		/// <param name="format">The AudioFormat requested</param>
		/// <returns>The correct extension associated with the AudioFormat enum value</returns>
		public static string GetExtensionUsingAudioFormat(AudioFormat format)
		{
			return AudioFileFactory.GetExtensionUsingAudioFormat(format);
		}
		
		/// <summary>
		/// Returns the correct description associated with the AudioFormat enum value
		/// </summary>
		/// <param name="format">The AudioFormat requested</param>
		/// <returns>The correct description associated with the AudioFormat enum value</returns>
		public static string GetDescriptionUsingAudioFormat(AudioFormat format)
		{
			return AudioFileFactory.GetDescriptionUsingAudioFormat(format);
		}
		
		/// <summary>
		/// Generates a default AudioFileMetadata object
		/// </summary>
		/// <param name="format">Specifies the format of the AudioFileMetadata object (note that not all formats can support all Metadata).
		/// Use GetMetadataAsGenericMetadataFormat() to retrieve the supported metadata from the generic object.</param>
		/// <returns>The default generic metadata, or null if the format has none</returns>
		public static cylerel.Io.Metadata.AudioFileMetadataFormat GenerateDefaultGenericMetadataFormatUsingAudioFormat(AudioFormat format)
		{
			return AudioFileFactory.GenerateDefaultGenericMetadataFormatUsingAudioFormat(format);
		}
		
		/// <summary>
		/// Retrieves supported metadata from an AudioFileMetadata object into an AudioFileMetadataFormat object.
		/// </summary>
		/// <returns>The generic metadata, or null if no file is open</returns>
		public cylerel.Io.Metadata.AudioFileMetadataFormat GetMetadataAsGenericMetadataFormat()
		{
			cylerel.Io.Metadata.AudioFileMetadataFormat retVal = null;
			
			if (m_audioFile != null)
				retVal = m_audioFile.GetMetadataAsGenericMetadataFormat();
			
			return retVal;
		}
		
		/// <summary>
		/// Determines if the audio file format supports a specific sample rate
		/// </summary>
		/// <param name="format">The AudioFormat to check</param>
		/// <param name="sampleRate">The sample rate to check</param>
		/// <returns>True if the sample rate is supported</returns>
		public static bool DoesAudioFormatSupportSampleRate(AudioFormat format, float sampleRate)
		{
			return AudioFileFactory.DoesAudioFormatSupportSampleRate(format, sampleRate);
		}
		
		/// <summary>
		/// Retrieves the Audio Formats supported by this class for writing
		/// </summary>
		public static AudioFormat[] SupportedAudioFormats
		{
			// A fresh array is returned on each access.
			get { return AudioFileFactory.GetSupportedAudioFormatsWrite(); }
		}
		
		/// <summary>
		/// Retrieves the dialog filter appropriate for the formats writable by this class
		/// </summary>
		public static string FileFilterSave
		{
			get { return AudioFileFactory.GenerateFileFilterWrite(); }
		}
		
		/// <summary>
		/// Retrieves the audio file properties
		/// </summary>
		public AudioFileInfo FileInfo
		{
			get
			{
				if (m_audioFile != null)
					return m_audioFile.FileInfo;
				return null;
			}
		}
		
		/// <summary>
		/// Only the disposing path closes the file. No finalizer exists, so an undisposed writer is
		/// closed only by an explicit Close or Dispose.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing == true)
				Close();
		}
		
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		
		private AudioFile m_audioFile;
	}
}
