using System;
using System.IO;

namespace cylerel.Io
{
	/// <summary>
	/// Class AudioFileReader, acts as an interface for instances of classes inheriting from AudioFile.
	/// </summary>
	/// <remarks>
	/// There are two methods of reading from an audio file using this interface.
	/// 1) Initialise an AudioFileReader with the file path (via the constructor). 
	/// Initialise a buffer to the correct size (required buffer ength = npuber of frames * number of channels) e.g: float[] buffer = new float[numFrames * numChannels];
	/// this assumes that you allocate a stereo (2-channel) buffer.
	/// Call Read() repeatedly, supplying an offset into the buffer (should incrememnt each time you call it). 
	/// When you are finished reading, call Close() to relinquish the file handle. Failure to do so will result in a handle leak.
	/// 2) Call the helper method ReadAll to read from the file into a buffer. This will make the required function calls and return the read-back buffer.
	/// </remarks>
	public class AudioFileReader : IDisposable
	{
		/// <summary>
		/// Constructor AudioFileReader
		/// </summary>
		/// <param name="stream">The stream to read from, view-only</param>
		/// <param name="readerBehaviour">A settings object indicating how the AudioFileReader should read from the file</param>
		public AudioFileReader(Stream stream, ReaderBehaviour readerBehaviour)
		{
			// create a new AudioFile with the correct derived type
			try
			{
				// A null result from the factory becomes an exception, so a constructed reader
				// always starts with an audio file.
				m_audioFile = AudioFileFactory.CreateAudioFile(stream, readerBehaviour);
				if(m_audioFile == null)
				{
					throw new Exception("AudioFileReader::AudioFileReader - failed to initialise an AudioFile object");
				}
			}
			catch (Exception)
			{
				// throw; rethrows with the original stack trace; this catch adds no handling of
				// its own.
				throw;
			}
		}
		
		/// <summary>
		/// Constructor AudioFileReader
		/// </summary>
		/// <param name="stream">The stream to read from, view-only</param>
		public AudioFileReader(Stream stream)
		{
			// create a new AudioFile with the correct derived type
			try
			{
				m_audioFile = AudioFileFactory.CreateAudioFile(stream, new ReaderBehaviour());
				if(m_audioFile == null)
				{
					throw new Exception("AudioFileReader::AudioFileReader - failed to initialise an AudioFile object");
				}
			}
			catch (Exception)
			{
				throw;
			}
		}
		
		/// <summary>
		/// Helper method used by Dispose(bool)
		/// </summary>
		private void Cleanup()
		{
			// call Close to ensure the file is closed
			Close();
		}
		
		/// <summary>
		/// Read from the audio file
		/// </summary>
		/// <param name="buffer">An array to write the audio into</param>
		/// <param name="offsetInFrames">An offset, in frames, with which to write the audio into buffer</param>
		/// <param name="dataRequiredInFrames">The amount of data required to be read, in frames</param>
		/// <param name="progressCallback">A Progress object</param> 
		/// <param name="wasCancelled">set to whether the operation was cancelled by the user</param>
		/// <returns>The number of frames read</returns>
		public uint Read(ref float[] buffer, uint offsetInFrames, uint dataRequiredInFrames, Progress progressCallback, out bool wasCancelled)
		{
			wasCancelled = false;

			// perform null pointer check
			AudioFile audioFile = m_audioFile;
			if (audioFile == null)
			{
				// After Close this returns 0 instead of throwing, and wasCancelled stays false.
				return 0;
			}
			
			// read the required data
			int framesRead = 0;
			// A request for zero frames never reaches the audio file and reports 0 frames read.
			if(dataRequiredInFrames > 0)
			{
				// buffer is passed by ref, so if the audio file replaces the array the caller sees
				// the new one.
				framesRead = (int)audioFile.Read(ref buffer, offsetInFrames, dataRequiredInFrames, progressCallback, out wasCancelled );
			}
			return (uint)(framesRead);
		}
		
		/// <summary>
		/// Close the audio file and free alloated memory
		/// </summary>
		public void Close()
		{
			// ensure null pointer references are handled
			AudioFile audioFile = m_audioFile;
			// Clearing m_audioFile makes Close repeatable; afterwards Read and
			// GetRequiredBufferLength return 0, and FileInfo and
			// GetMetadataAsGenericMetadataFormat return null. Dispose reaches the same state
			// through Cleanup.
			if (audioFile != null)
			{
				// close the file
				audioFile.Close();
				// free the memory 
				m_audioFile = null;
			}
		}
		
		/// <summary>
		/// Get the required length of the buffer 
		/// </summary>
		/// <param name="dataRequiredInFrames">The number of frames</param>
		/// <returns>length of required buffer</returns>
		public int GetRequiredBufferLength(uint dataRequiredInFrames) 
		{
			// perform null pointer check
			AudioFile audioFile = m_audioFile;
			if (audioFile == null)
			{
				return 0;
			}

			// Allocate with this value; the length is decided by the concrete audio file, not by
			// this class.
			return audioFile.GetRequiredBufferLength(dataRequiredInFrames);
		}

		/// <summary>
		/// Read an entire file into a buffer.
		/// There is no guarantee that this file is compatible with the factory. If opening fails, an exception is thrown.
		/// </summary>
		/// <param name="stream">The stream to read from, view-only</param>
		/// <param name="readerBehaviour">a settings object indicating how the AudioFileReader should read from the file</param>
		/// <param name="info">out, contains the file info</param>
		/// <param name="progressCallback">a Progress object</param>
		/// <param name="wasCancelled">out, set to whether the operation was cancelled by the user</param>
		/// <returns>The entire file stored in a float array</returns>
		public static float[] ReadAll(Stream stream, ReaderBehaviour readerBehaviour, out AudioFileInfo info, Progress progressCallback, out bool wasCancelled)
		{
			wasCancelled = false;
			AudioFile audioFile;
			float[] buffer = null;
			// create an AudioFile using the factory
			audioFile = AudioFileFactory.CreateAudioFile(stream, readerBehaviour);
			if (audioFile == null)
			{ 
				// if the audioFile fails to open correctly an internal error has occurred.
				throw new Exception("AudioFileReader::ReadAll - failed to initialise an AudioFile object");
			}
			// This check runs before the try, so the file is closed here by hand; the finally
			// below only covers what happens after it.
			if (audioFile.ValidateAudioFileInfo() == false)
			{
				// close the file
				audioFile.Close();
				throw new Exception("AudioFileReader::ReadAll - failed to initialise an AudioFile object");
			}
			try
			{
				// read the file info from the AudioFile object 
				info = audioFile.FileInfo;
			
				// allocate memory in the buffer according to the settings given by audioFile
				buffer = new float[audioFile.GetRequiredBufferLength((uint)(audioFile.FileInfo.NumFrames))];

				// read the entire file into the buffer
				int framesRead = 0;
				// A file with no frames skips Read and returns the buffer unread, with
				// wasCancelled false.
				if(audioFile.FileInfo.NumFrames > 0)
				{
					framesRead = (int)audioFile.Read(ref buffer, 0, (uint)(audioFile.FileInfo.NumFrames), progressCallback, out wasCancelled );
				}

				// if the process was cancelled by the user, return NULL for the buffer
				if(wasCancelled == true)
				{
					// A cancelled read returns null rather than a partial buffer, while info is
					// still set; the forced collection lets the large buffer be reclaimed at once.
					buffer = null;
					GC.Collect();
				}
			}
			catch (Exception exception)
			{
				// The buffer is released the same way on failure; the finally still closes the
				// audio file before the exception leaves.
				buffer = null;
				GC.Collect();
				throw exception;
			}
			finally
			{
				// close the file
				audioFile.Close();
			}
			
			return buffer;
		}
		
		/// <summary>
		/// Identifies the format suggested by the specified data stream
		/// </summary>
		/// <param name="stream">The stream to read from, view-only</param>
		/// <param name="allowRaw">whether AudioFileReader should allow RAW files</param>
		/// <returns>The AudioFormat identified, or the unsupported format if the format is not recognised</returns>
		public static AudioFormat IdentifyFileFormat(Stream stream, bool allowRaw)
		{
			return AudioFileFactory.IdentifyFileFormat(stream, allowRaw);
		}
		
		/// <summary>
		/// Check whether the factory supports the extension
		/// </summary>
		/// <param name="extension">An extension (excluding the dot)</param>
		/// <param name="allowRaw">whether AudioFileReader should support RAW files</param>
		/// <returns>whether the factory supports the extension</returns>
		public static bool IsExtensionSupported(string extension, bool allowRaw)
		{
			return AudioFileFactory.IsExtensionSupportedRead(extension, allowRaw);
		}

		/// <summary>
		/// Get the AudioFormat associated with the specified extension
		/// </summary>
		/// <param name="extension">The file extension</param>
		/// <returns>The AudioFormat, or undefined if the extension is not supported</returns>
		public static AudioFormat GetAudioFormatUsingExtension(string extension)
		{
			return AudioFileFactory.GetAudioFormatUsingExtension(extension);
		}
				
		/// <summary>
		/// Get the file extension associated with the specified AudioFormat
		/// </summary>
		/// <param name="format">The file format</param>
		/// <returns>The file extension, or the empty string if the format is undefined or unsupported</returns>
		public static string GetExtensionUsingAudioFormat(AudioFormat format)
		{
			return AudioFileFactory.GetExtensionUsingAudioFormat(format);
		}
		
		/// <summary>
		/// Get a short description of the format
		/// </summary>
		/// <param name="format">The AudioFormat</param>
		/// <returns>A string describing/summarizing the AudioFormat for human readers</returns>
		public static string GetDescriptionUsingAudioFormat(AudioFormat format)
		{
			return AudioFileFactory.GetDescriptionUsingAudioFormat(format);
		}
		
		/// <summary>
		/// Get quick access to the audio file info
		/// </summary>
		/// <param name="stream">The stream to read from, view-only</param>
		/// <param name="populateMetadataProperty">true to read the metadata</param>
		/// <returns>The audio file info object, do not forget to manage the memory</returns>
		public static AudioFileInfo GetAudioFileInfoQuick(Stream stream, bool populateMetadataProperty)
		{
			return AudioFileFactory.GetAudioFileInfoQuick(stream, populateMetadataProperty);
		}
		
		/// <summary>
		/// Returns a metadata format containing a merged and flattened result from the supported formats
		/// </summary>
		/// <returns>The metadata format</returns>
		public Metadata.AudioFileMetadataFormat GetMetadataAsGenericMetadataFormat()
		{
			Metadata.AudioFileMetadataFormat result = null;
			
			AudioFile audioFile = m_audioFile;
			if (audioFile != null)
			{
				result = audioFile.GetMetadataAsGenericMetadataFormat();
			}

			return result;
		}
		
		// array of supported audio formats
		public static AudioFormat[] SupportedAudioFormats 
		{ 
			get { return AudioFileFactory.GetSupportedAudioFormatsRead(); } 
		} 
		/// <summary>
		/// Get the file filter string that should be used to filter the user to support file.
		/// </summary>
		/// <returns>The string</returns>
		public static string FileFilterOpen
		{
			get { return AudioFileFactory.GenerateFileFilterRead(); }
		}
		/// <summary>
		/// Get the AudioFileInfo associated with the AudioFile object
		/// </summary>
		/// <returns>The AudioFileInfo, or null if not AudioFile object is not yet initialised</returns>
		public AudioFileInfo FileInfo
		{
			get 
			{ 
				// perform null pointer check
				AudioFile audioFile = m_audioFile;
				if (audioFile == null)
				{
					return null;
				}
				
				// This is the audio file's own info object; once the reader is closed this
				// property gives null.
				return audioFile.FileInfo;
			}
		}

		/// <summary>
		/// Dispose the object
		/// </summary>
		/// <param name="disposing">Whether we are disposing ourselves</param>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Free other state (managed objects).
				Cleanup();
			}
		}

		/// <summary>
		/// Dispose the object
		/// </summary>
		public void Dispose()
		{
		    Dispose(true);
			GC.SuppressFinalize(this);
		}

		// polymorphic AudioFile object
		private AudioFile m_audioFile; 
	}
}
