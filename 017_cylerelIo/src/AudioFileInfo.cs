using System;
using cylerel.Io.Metadata;

namespace cylerel.Io
{
	/// <summary>
	/// This contains the properties of an audio file, to be used with the AudioFileFactory.
	/// </summary>
	public class AudioFileInfo : IDisposable
	{
		// private constructor as data must be set externally
		private AudioFileInfo()
		{
			m_metadata = new AudioFileMetadata ();
		}
		
		/// <summary>
		/// Initialises a new instance of the <see cref="cylerel.Io.AudioFileInfo"/> class.
		/// </summary>
		/// <param name="other">The other AudioFileInfo to copy</param>
		/// <param name="targetFormat">The target format to convert to</param>
		/// <seealso cref="cylerel.Io.AudioFileInfo.AudioFileInfo(AudioFileInfo)"/>
		public AudioFileInfo(AudioFileInfo other, AudioFormat targetFormat)
		{
			// check if call to copy constructor is unnecessary
			if (other.m_format == targetFormat)
			{
				// the AudioFileInfo is the expected format, so there is no need to convert
				op_Assign(other);
			}
			else
			{
				// convert to target format
				if (targetFormat == AudioFormat.Wave)
				{
					this.m_format = AudioFormat.Wave;
					this.m_bitDepth = other.m_bitDepth;
					this.m_sampleRate = other.m_sampleRate;
					this.m_numChannels = other.m_numChannels;
				}
				else if (targetFormat == AudioFormat.Aiff)
				{
					this.m_format = AudioFormat.Aiff;
					this.m_bitDepth = other.m_bitDepth;
					this.m_sampleRate = other.m_sampleRate;
					this.m_numChannels = other.m_numChannels;
				}
				else if (targetFormat == AudioFormat.Mp3)
				{
					this.m_format = AudioFormat.Mp3;
					this.m_bitDepth = other.m_bitDepth;
					this.m_sampleRate = other.m_sampleRate;
					this.m_numChannels = other.m_numChannels;
					// MP3 targets always start as joint stereo at a constant 320000 bits per
					// second, whatever the source's bit rate was.
					this.m_mp3Mode = Mp3Modes.Joint;
					this.m_vbrMode = VbrModes.Constant;
					this.m_bitRate = 320000.0f;
				}
				else if (targetFormat == AudioFormat.OggVorbis)
				{
					this.m_format = AudioFormat.OggVorbis;
					this.m_bitDepth = other.m_bitDepth;
					this.m_sampleRate = other.m_sampleRate;
					this.m_numChannels = other.m_numChannels;
					this.m_vbrMode = VbrModes.Constant;
					// Ogg bit rate is a fixed per-channel figure chosen by sample rate, e.g.
					// stereo at 44100 Hz gives 2 × 128000 = 256000 bps. Comparisons are exact, so
					// a rate not listed leaves m_bitRate at zero; the lower and upper rates also
					// stay zero on this path.
					if(this.m_sampleRate == 8000.0f)
					{
						this.m_bitRate = other.m_numChannels * 16000.0f;
					}
					else if(this.m_sampleRate == 11025.0f)
					{
						this.m_bitRate = other.m_numChannels * 40000.0f;
					}
					else if(this.m_sampleRate == 12000.0f)
					{
						this.m_bitRate = other.m_numChannels * 40000.0f;
					}
					else if(this.m_sampleRate == 16000.0f)
					{
						this.m_bitRate = other.m_numChannels * 80000.0f;
					}
					else if(this.m_sampleRate == 22050.0f)
					{
						this.m_bitRate = other.m_numChannels * 80000.0f;
					}
					else if(this.m_sampleRate == 24000.0f)
					{
						this.m_bitRate = other.m_numChannels * 80000.0f;
					}
					else if(this.m_sampleRate == 32000.0f)
					{
						this.m_bitRate = other.m_numChannels * 112000.0f;
					}
					else if(this.m_sampleRate == 44100.0f)
					{
						this.m_bitRate = other.m_numChannels * 128000.0f;
					}
					else if(this.m_sampleRate == 48000.0f)
					{
						this.m_bitRate = other.m_numChannels * 160000.0f;
					}
				}
				else if (targetFormat == AudioFormat.Flac)
				{
					this.m_format = AudioFormat.Flac;
					this.m_bitDepth = other.m_bitDepth;
					this.m_sampleRate = other.m_sampleRate;
					this.m_numChannels = other.m_numChannels;
				}

				// Frame count and file path are not carried over on this path, so they keep their
				// defaults of 0 and null.
				this.m_metadata = AudioFileMetadataFormatConverter.CreateConvertedMetadata(other, targetFormat);
			}
		}

		/// <summary>
		/// Initialises a new instance of the <see cref="cylerel.Io.AudioFileInfo"/> class.
		/// </summary>
		/// <param name="other">The other AudioFileInfo to copy</param>
		/// <seealso cref="cylerel.Io.AudioFileInfo.AudioFileInfo(AudioFileInfo, AudioFormat)"/>
		public AudioFileInfo(AudioFileInfo other)
		{
			// copy the state from the other object
			op_Assign(other);
		}
		
		/// <summary>
		/// Constructor AudioFileInfo
		/// </summary>
		/// <param name="format">The audio file format</param>
		public AudioFileInfo(AudioFormat format)
		{
			this.m_format = format;
			this.m_metadata = new AudioFileMetadata();
		}
		
		/// <summary>
		/// Helper method used by Dispose(bool)
		/// </summary>
		private void Cleanup()
		{
			// Only drops the reference; the metadata object itself is not disposed here.
			m_metadata = null;
		}

		/// <summary>
		/// Copy the passed in AudioFileInfo to this
		/// </summary>
		/// <param name="rhs">The AudioFileInfo to copy the state from</param>
		/// <returns>This AudioFileInfo</returns>
		public AudioFileInfo op_Assign(AudioFileInfo rhs)
		{
			// No equality operator is defined on this class, so this is a reference comparison and
			// self-assignment is skipped.
			if (this != rhs)
			{
				// clone member variables
				this.m_format = rhs.m_format;
				this.m_numFrames = rhs.m_numFrames;
				this.m_numChannels = rhs.m_numChannels;
				this.m_sampleRate = rhs.m_sampleRate;
				this.m_bitRate = rhs.m_bitRate;
				this.m_filePath = rhs.m_filePath;
				this.m_bitDepth = rhs.m_bitDepth;
				this.m_mp3Mode = rhs.m_mp3Mode;
				this.m_lowerBitRate = rhs.m_lowerBitRate;
				this.m_upperBitRate = rhs.m_upperBitRate;
				this.m_vbrMode = rhs.m_vbrMode;

				// convert the other object's metadata to this object's format, as this is probably what the caller expected if performing a power-assign
				AudioFormat format = this.m_format;
				// m_format was just copied from rhs, so the target format here always equals rhs's
				// own format.
				this.m_metadata = AudioFileMetadataFormatConverter.CreateConvertedMetadata(rhs, format);
			}

			return this;
		}
		
		/// <summary>
		/// Get / Set the file format (property)
		/// </summary>
		/// <returns>The file format</returns>
		public AudioFormat Format
		{
			get { return m_format; }
			set { m_format = value; }
		}
		
		/// <summary>
		/// Get / Set the number of frames in the audio (property)
		/// </summary>
		/// <returns>Number of frames</returns>
		public UInt64 NumFrames
		{
			get { return m_numFrames; }
			set { m_numFrames = value; }
		}
		
		/// <summary>
		/// Get / Set the number of channels in the audio (property)
		/// </summary>
		/// <returns>Number of channels</returns>
		public UInt32 NumChannels
		{
			get { return m_numChannels; }
			set { m_numChannels = value; }
		}
		
		/// <summary>
		/// Get / Set the sample rate of audio in the file (property)
		/// </summary>
		/// <returns>Sample rate in Hz</returns>
		public float SampleRate
		{
			get { return m_sampleRate; }
			set { m_sampleRate = value; }
		}
		
		/// <summary>
		/// Get / Set the bit rate of audio in the file (property)
		/// </summary>
		/// <returns>bit rate in bits per second</returns>
		public float BitRate
		{
			get { return m_bitRate; }
			set { m_bitRate = value; }
		}
		
		/// <summary>
		/// Get / Set the file path (property)
		/// </summary>
		/// <returns>The file path</returns>
		public string FilePath
		{
			get { return m_filePath; }
			set { m_filePath = value; }
		}
		
		/// <summary>
		/// Get / Set the bit depth of audio in the file as a UncompressedBitDepth type (property)
		/// </summary>
		/// <returns>The bit depth as a UncompressedBitDepth type </returns>
		public UncompressedBitDepth BitDepth
		{
			get { return m_bitDepth; }
			set { m_bitDepth = value; }
		}
		
		/// <summary>
		/// Get the bit depth of audio in the file as a UInt (property)
		/// </summary>
		/// <returns>The bit depth as a UInt</returns>
		public UInt32 BitDepthAsUInt
		{
			get 
			{ 
				switch(m_bitDepth)
				{
				case UncompressedBitDepth.BitDepth8Uint :
					return 8;
				case UncompressedBitDepth.BitDepth16Int :
					return 16;
				case UncompressedBitDepth.BitDepth24Int :
					return 24;
				case UncompressedBitDepth.BitDepth32Int :
					return 32;
				// 32-bit integer and 32-bit float both report 32, so this value cannot tell them
				// apart; use BitDepth for that.
				case UncompressedBitDepth.BitDepth32Float :
					return 32;
				case UncompressedBitDepth.BitDepth64Float :
					return 64;
				default :
					throw new Exception("AudioFileInfo::BitDepthAsUInt::get - Unhandled UncompressedBitDepth");
				}
			}
		}
		
		/// <summary>
		/// Get / Set MP3 the encoding mode e.g. dual mono or joint stereo (property)
		/// </summary>
		/// <returns>Indicates dual, joint, etc. (MP3 only)</returns>
		public Mp3Modes Mp3Mode
		{
			get { return m_mp3Mode; }
			set { m_mp3Mode = value; }
		}

		/// <summary>
		/// Get / Set the Ogg Vorbis lower bit rate (property)
		/// </summary>
		/// <returns>Bit rate lower bound (Ogg Vorbis only)</returns>
		public float OggLowerBitRate
		{
			get { return m_lowerBitRate; }
			set { m_lowerBitRate = value; }
		}
		
		/// <summary>
		/// Get / Set the Ogg Vorbis upper bit rate (property)
		/// </summary>
		/// <returns>Bit rate upper bound (Ogg Vorbis only)</returns>
		public float OggUpperBitRate
		{
			get { return m_upperBitRate; }
			set { m_upperBitRate = value; }
		}
		
		/// <summary>
		/// Get / Set the mode the bit rate should be interpreted as e.g hard, soft, etc. (MP3 and Ogg Vorbis only) (property)
		/// </summary>
		/// <returns>The variable bit rate mode</returns>
		public VbrModes VbrMode
		{
			get { return m_vbrMode; }
			set { m_vbrMode = value; }
		}

		/// <summary>
		/// Get / Set the metadata (property)
		/// </summary>
		/// <returns>The metadata</returns>
		public AudioFileMetadata Metadata
		{
			get { return m_metadata; }
			set { m_metadata = value; }
		}

		/// <summary>
		/// Generates a default metadata format
		/// </summary>
		/// <returns>The metadata format</returns>
		public AudioFileMetadataFormat GenerateDefaultGenericMetadataFormat()
		{
			AudioFormat format = m_format;

			return AudioFileFactory.GenerateDefaultGenericMetadataFormatUsingAudioFormat(format);
		}

		/// <summary>
		/// Returns a metadata format containing a merged and flattened result from the supported formats
		/// </summary>
		/// <returns>The metadata format</returns>
		public AudioFileMetadataFormat GetMetadataAsGenericMetadataFormat()
		{
			AudioFileMetadata metadata = m_metadata;
			AudioFormat format = m_format;

			return AudioFileFactory.GetMetadataAsGenericMetadataFormat(format, metadata);
		}

		/// <summary>
		/// Sets the metadata internally using the specified AudioFileMetadataFormat
		/// </summary>
		/// <param name="metadataFormat">An AudioFileMetadataFormat object with the metadata to set</param>
		public void SetMetadataUsingGenericMetadataFormat(AudioFileMetadataFormat metadataFormat)
		{
			AudioFileMetadata metadata = m_metadata;
			// metadata is a local copy of the reference; if the factory assigns a different object
			// through ref, it stays in the local and m_metadata keeps the old one.
			AudioFileFactory.SetMetadataUsingGenericMetadataFormat(ref metadata, metadataFormat);
		}
		
		/// <summary>
		/// Reinitialize the AudioFileInfo with new settings
		/// </summary>
		/// <param name="numChannels">The new number of channels</param>
		/// <param name="sampleRate">The new sample rate</param>
		/// <param name="bitDepth">The new bit depth</param>
		public void Reinitialize(UInt32 numChannels, float sampleRate, UncompressedBitDepth bitDepth) 
		{ 
			// Only Ogg Vorbis recalculates bit rates; for other formats the stored rates are left
			// as they are.
			if(this.m_format == cylerel.Io.AudioFormat.OggVorbis)
			{
				// if the sample rate is changed, Ogg must re-calculate the bitrate and adjust it accordingly
				if(this.m_sampleRate != sampleRate)
				{
					// Same per-channel table as the converting constructor, using the new channel
					// count; an unlisted rate throws before any field has changed.
					if(sampleRate == 8000.0f)
					{
						this.m_bitRate = numChannels * 16000.0f;
					}
					else if(sampleRate == 11025.0f)
					{
						this.m_bitRate = numChannels * 40000.0f;
					}
					else if(sampleRate == 12000.0f)
					{
						this.m_bitRate = numChannels * 40000.0f;
					}
					else if(sampleRate == 16000.0f)
					{
						this.m_bitRate = numChannels * 80000.0f;
					}
					else if(sampleRate == 22050.0f)
					{
						this.m_bitRate = numChannels * 80000.0f;
					}
					else if(sampleRate == 24000.0f)
					{
						this.m_bitRate = numChannels * 80000.0f;
					}
					else if(sampleRate == 32000.0f)
					{
						this.m_bitRate = numChannels * 112000.0f;
					}
					else if(sampleRate == 44100.0f)
					{
						this.m_bitRate = numChannels * 128000.0f;
					}
					else if(sampleRate == 48000.0f)
					{
						this.m_bitRate = numChannels * 160000.0f;
					}
					else
					{
						throw new ArgumentException("AudioFileInfo::Reinitialize - Invalid sample rate for Ogg.");
					}

					// A new sample rate collapses the range, so nominal, lower and upper bit rates
					// become equal.
					this.m_lowerBitRate = this.m_upperBitRate = this.m_bitRate;
				}
				else
				{
					// if the channels are changed, Ogg must re-calculate the bitrate and adjust it accordingly
					UInt32 numChannelsOld = this.m_numChannels;
					if(numChannels != numChannelsOld)
					{
						// A channel change alone scales all three rates proportionally, e.g.
						// 256000 bps at 2 channels becomes 128000 bps at 1 channel. When the
						// sample rate also changes, the branch above runs instead.
						double ratio = ((double)((float)(numChannels))) / ((double)((float)(numChannelsOld)));
						this.m_bitRate = (float)(this.m_bitRate * ratio);
						this.m_lowerBitRate = (float)(this.m_lowerBitRate * ratio);
						this.m_upperBitRate = (float)(this.m_upperBitRate * ratio);
					}
				}
			}

			// Fields are written last because the branches above compare against the old sample
			// rate and channel count.
			this.m_numChannels = numChannels; 
			this.m_sampleRate = sampleRate; 
			this.m_bitDepth = bitDepth; 
		}
		
		/// <summary>
		/// Produce a human readable representation of this object
		/// </summary>
		/// <returns>A string representation of this object</returns>
		public override string ToString()
		{
			UInt64 numFrames = this.m_numFrames;
			UInt32 numChannels = this.m_numChannels;
			string filePath = this.m_filePath;
			// The embedded tabs indent the second and third lines under the file path.
			return String.Format ("File: {0}\n \t\t\t\t\t\t  Num Channels: {1}\n \t\t\t\t\t\t  Num Frames: {2}\n", filePath, numChannels, numFrames);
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

		// file info
		private AudioFormat m_format;
		private UInt64 m_numFrames;
		private UInt32 m_numChannels;
		private float m_sampleRate;
		private float m_bitRate;
		private float m_upperBitRate;
		private float m_lowerBitRate;
		private string m_filePath;
		private UncompressedBitDepth m_bitDepth;
		private Mp3Modes m_mp3Mode;
		private VbrModes m_vbrMode;

		// contains embedded metadata and user data
		private AudioFileMetadata m_metadata;
	}
}
