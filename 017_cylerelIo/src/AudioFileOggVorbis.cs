/*
 * Adapts Ogg Vorbis files to the AudioFileLibSndFile base class. Opening for writing turns the
 * requested bit rate into a libsndfile compression level. Metadata exists only as Vorbis comments,
 * loaded into FileInfo.Metadata and saved back at the end. Static methods detect the OggS page
 * signature, build an empty generic metadata type and convert between it and the stored Vorbis
 * format, and the instance overrides apply them to FileInfo.Metadata. Seeking throws, appending is
 * not offered, and only nine sample rates are accepted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using cylerel;
using cylerel.Io.Metadata;
using static cylerel.Io.Metadata.AudioFileMetadataFormatGeneric;
namespace cylerel.Io
{
	/// <summary>
	/// Sealed, so every override here is final and the protected constructor is reachable only from
	/// inside the class.
	/// </summary>
	internal sealed class AudioFileOggVorbis : AudioFileLibSndFile
	{
		/// <summary>
		/// Sets all eight native pointers to null, clears both flags and creates the float list. If
		/// creating the list throws, the finally block disposes the base part before the exception
		/// escapes.
		/// </summary>
		protected unsafe AudioFileOggVorbis()
			: base()
		{
			m_oy =			null;
			m_os =			null;
			m_og =			null;
			m_op =			null;
			m_vi =			null;
			m_vc =			null;
			m_vd =			null;
			m_vb =			null;
			m_obtainedHeader =	false;
			m_writing =		false;
			
			bool ret =			false;
			
			try
			{
				m_decodeLeftOver = new List<float>();
				
				ret = true;
			}
			finally
			{
				if (!ret)
					base.Dispose(true);
			}
		}
		
		/// <summary>
		/// Opens for writing. The bit rate sets libsndfile's Vorbis quality (0 to 1) by the
		/// nominal rates of 44.1 kHz stereo at qualities 0, 0.1 .. 1 (160 kbit/s is 0.5).
		/// </summary>
		public AudioFileOggVorbis(Stream stream, FileAccess fileAccess, AudioFileInfo newFileInfo, MultichannelBehaviour multichannelBehaviour)
			: base(stream, fileAccess, newFileInfo, multichannelBehaviour)
		{
			// Nominal rates in ascending order. Reaching the rate at index i gives quality i/10,
			// from 0 at 64000 up to 1 at 500000.
			double[] nominalBitRates = { 64000, 80000, 96000, 112000, 128000, 160000, 192000, 224000, 256000, 320000, 500000 };
			double quality = 1.0;
			// The first nominal rate not below BitRate picks the segment, and quality is
			// interpolated linearly within it. Example: 144000 falls in 128000..160000 at index 5,
			// giving (4 + 16000/32000)/10 = 0.45 and a compression level of 0.55. Rates at or
			// below 64000 clamp to 0 through Math.Max. Rates above 500000 never break the loop, so
			// quality stays 1.0.
			for (int index = 1; index < nominalBitRates.Length; index++)
			{
				if (FileInfo.BitRate <= nominalBitRates[index])
				{
					quality = (index - 1 + Math.Max(0.0, FileInfo.BitRate - nominalBitRates[index - 1]) / (nominalBitRates[index] - nominalBitRates[index - 1])) / 10.0;
					break;
				}
			}
			// libsndfile takes a compression level, the inverse of the quality.
			double compressionLevel = 1.0 - quality;
			// Passed to libsndfile through sf_command on m_sndFile by reference, with the size of
			// one double.
			sf_command(m_sndFile, SfcSetCompressionLevel, ref compressionLevel, sizeof(double));
		}

		/// <summary>
		/// Opens without a new file info, so no compression level is set.
		/// </summary>
		public AudioFileOggVorbis(Stream stream, FileAccess fileAccess, MultichannelBehaviour multichannelBehaviour)
			: base(stream, fileAccess, multichannelBehaviour)
		{
		}

		private unsafe void CleanUp()
		{
		}

		/// <summary>
		/// Only Vorbis comments are read, tagged with the Vorbis type alone; no second metadata
		/// format is added.
		/// </summary>
		protected override void LoadMetadata()
		{
			LoadVorbisComments(AudioFileMetadataFormatType.Vorbis);
		}

		protected override void SaveMetadataFileStart()
		{
		}

		/// <summary>
		/// Vorbis comments are saved at the end; nothing is written at the start.
		/// </summary>
		protected override void SaveMetadataFileEnd()
		{
			SaveVorbisComments();
		}

		/// <summary>
		/// Always throws NotSupportedException, matching CanSeek reporting false.
		/// </summary>
		public sealed override Int64 Seek(Int64 offset, SeekOrigin origin)
		{
			throw new NotSupportedException("AudioFileOggVorbis::Seek - seek not supported for oggvorbis");
		}

		/// <summary>
		/// True only for non-null file info whose Format is OggVorbis.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public sealed override bool ValidateAudioFileInfo()
		{
			if (FileInfo == null)
				return false;
			if (FileInfo.Format != AudioFormat.OggVorbis)
				return false;
			
			return true;
		}
		
		/// <summary>
		/// Compares the first four bytes at offset 0 with the OggS signature and restores the
		/// caller's position afterwards. A null, unreadable or unseekable stream throws instead of
		/// returning false.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool IsStreamOfAudioFileType(Stream stream)
		{
			if (stream == null)
				throw new ArgumentNullException("AudioFileOggVorbis::IsStreamOfAudioFileType - stream is null");
			if (!stream.CanRead)
				throw new ArgumentException("AudioFileOggVorbis::IsStreamOfAudioFileType - stream must be readable");
			if (!stream.CanSeek)
				throw new ArgumentException("AudioFileOggVorbis::IsStreamOfAudioFileType - stream must be seekable");
			
			bool ret =	false;
			
			Int64 currentPos =	stream.Position;
			stream.Seek(0, SeekOrigin.Begin);
			
			byte[] buf =	new byte[4];
			// A stream shorter than four bytes fails the read-count check and is reported as not
			// Ogg.
			if (stream.Read(buf, 0, 4) == 4)
			{
				if (	buf[0] == 0x4F &&	// O
					buf[1] == 0x67 &&	// g
					buf[2] == 0x67 &&	// g
					buf[3] == 0x53)		// S
				{
					ret =	true;
				}
			}
			
			stream.Position =	currentPos;
			
			return ret;
		}
		
		/// <summary>
		/// Has the same text and user-data fields as the FLAC generic type but no markers. Its
		/// name, AudioFileMetadataFormatGenericOggVorbis, is the one
		/// SetMetadataUsingGenericMetadataFormat requires.
		/// </summary>
		public static AudioFileMetadataFormat GenerateDefaultGenericMetadataFormat()
		{
			List<CustomMetadataTypeBuilder.PropertySpecifier> properties =	new List<CustomMetadataTypeBuilder.PropertySpecifier>();
			
			// All six text fields are UTF-8 strings whose value arguments are the empty string.
			string artist =		"";
			properties.Add(	new CustomMetadataTypeBuilder.PropertySpecifier(	"Artist",
												new AudioFileMetadataStringAttribute("Artist", artist, StringEncoding.Utf8, artist, artist),
												typeof(AudioFileMetadataValue<String>)));
			string title =		"";
			properties.Add(	new CustomMetadataTypeBuilder.PropertySpecifier(	"Title",
												new AudioFileMetadataStringAttribute("Title", title, StringEncoding.Utf8, title, title),
												typeof(AudioFileMetadataValue<String>)));
			string _album =		"";
			properties.Add(	new CustomMetadataTypeBuilder.PropertySpecifier(	"Album",
												new AudioFileMetadataStringAttribute("Album", _album, StringEncoding.Utf8, _album, _album),
												typeof(AudioFileMetadataValue<String>)));
			string _date =		"";
			properties.Add(	new CustomMetadataTypeBuilder.PropertySpecifier(	"Date",
												new AudioFileMetadataStringAttribute("Date", _date, StringEncoding.Utf8, _date, _date),
												typeof(AudioFileMetadataValue<String>)));
			string comment =	"";
			properties.Add(	new CustomMetadataTypeBuilder.PropertySpecifier(	"Comment",
												new AudioFileMetadataStringAttribute("Comment", comment, StringEncoding.Utf8, comment, comment),
												typeof(AudioFileMetadataValue<String>)));
			string _track =		"";
			properties.Add(	new CustomMetadataTypeBuilder.PropertySpecifier(	"Track",
												new AudioFileMetadataStringAttribute("Track", _track, StringEncoding.Utf8, _track, _track),
												typeof(AudioFileMetadataValue<String>)));
			
			// Both user-data lists allow 0 to Int32.MaxValue entries.
			properties.Add(	new CustomMetadataTypeBuilder.PropertySpecifier(	"UserDataText",
												new AudioFileMetadataListAttribute(	"User Data Text",
																	typeof(AudioFileMetadataFormatUserDataText),
																	0, Int32.MaxValue, "", new string[] { }),
												typeof(List<AudioFileMetadataFormatUserDataText>)));
			properties.Add(	new CustomMetadataTypeBuilder.PropertySpecifier(	"UserDataBinary",
												new AudioFileMetadataListAttribute(	"User Data Binary",
																	typeof(AudioFileMetadataFormatUserDataBinary),
																	0, Int32.MaxValue, "", new string[] { }),
												typeof(List<AudioFileMetadataFormatUserDataBinary>)));
			
			AudioFileMetadataFormat defaultInstance =	(AudioFileMetadataFormat)CustomMetadataTypeBuilder.Create(	"AudioFileMetadataFormatGenericOggVorbis",
																	typeof(AudioFileMetadataFormat),
																	"Audio File Metadata Format Generic OggVorbis",
																	properties);
			return defaultInstance;
		}
		
		/// <summary>
		/// Uses the stored Vorbis format's own conversion when that format exists and is enabled.
		/// If it is absent or disabled, the empty default type is returned.
		/// </summary>
		public static AudioFileMetadataFormat GetMetadataAsGenericMetadataFormat(AudioFileMetadata metadata)
		{
			AudioFileMetadataFormat genericMetadataFormat;
			
			if (metadata.ContainsMetadataFormat(AudioFileMetadataFormatType.Vorbis))
			{
				AudioFileMetadataFormat vorbisFormat =	metadata.GetMetadataFormat(AudioFileMetadataFormatType.Vorbis);
				if (vorbisFormat.Enabled)
					genericMetadataFormat =		vorbisFormat.GetAsGenericMetadataFormat();
				else
					genericMetadataFormat =		GenerateDefaultGenericMetadataFormat();
			}
			else
				genericMetadataFormat =		GenerateDefaultGenericMetadataFormat();
			
			return genericMetadataFormat;
		}
		
		public sealed override AudioFileMetadataFormat GetMetadataAsGenericMetadataFormat()
		{
			return GetMetadataAsGenericMetadataFormat(FileInfo.Metadata);
		}
		
		/// <summary>
		/// Rejects a null input, one whose runtime type name differs from the OggVorbis generic
		/// name, or one that fails Validate. It then fills the stored Vorbis format, creating and
		/// adding it if missing. The metadata is marked loaded only once the result validates.
		/// </summary>
		public static void SetMetadataUsingGenericMetadataFormat(AudioFileMetadata metadata, AudioFileMetadataFormat genericMetadataFormat)
		{
			if (genericMetadataFormat == null)
				throw new ArgumentNullException("AudioFileOggVorbis::SetMetadataUsingGenericMetadataFormat - genericMetadataFormat is null");
			if (genericMetadataFormat.GetType().Name != "AudioFileMetadataFormatGenericOggVorbis")
				throw new ArgumentException("AudioFileOggVorbis::SetMetadataUsingGenericMetadataFormat - genericMetadataFormat is not compatible with OggVorbis");
			if (!genericMetadataFormat.Validate())
				throw new Exception("AudioFileOggVorbis::SetMetadataUsingGenericMetadataFormat - genericMetadataFormat is invalid");
			
			AudioFileMetadataFormat vorbisFormat;
			if (metadata.ContainsMetadataFormat(AudioFileMetadataFormatType.Vorbis))
				vorbisFormat =	metadata.GetMetadataFormat(AudioFileMetadataFormatType.Vorbis);
			else
			{
				vorbisFormat =	new AudioFileMetadataFormatVorbis();
				metadata.AddMetadataFormat(vorbisFormat);
			}
			vorbisFormat.SetUsingGenericMetadataFormat(genericMetadataFormat);
			if (!vorbisFormat.Validate())
				throw new Exception("AudioFileOggVorbis::SetMetadataUsingGenericMetadataFormat - new AudioFileMetadataFormatVorbis is invalid!");
			
			metadata.IsLoaded =	true;
		}

		public sealed override void SetMetadataUsingGenericMetadataFormat(AudioFileMetadataFormat genericMetadataFormat)
		{
			AudioFileOggVorbis.SetMetadataUsingGenericMetadataFormat(FileInfo.Metadata, genericMetadataFormat);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static bool DoesAudioFormatSupportSampleRate(Single sampleRate)
		{
			// The rate is truncated to an integer before matching. So 44100.9 passes as 44100,
			// while 44099.5 becomes 44099 and fails.
			Int32 _sampleRate =	(Int32)sampleRate;
			switch (_sampleRate)
			{
			case 8000:
			case 11025:
			case 12000:
			case 16000:
			case 22050:
			case 24000:
			case 32000:
			case 44100:
			case 48000:
				return true;
			}
			return false;
		}

		/// <summary>
		/// Neither appending nor seeking is offered.
		/// </summary>
		public override bool CanAppend { [return: MarshalAs(UnmanagedType.U1)] get { return false; } }
		public override bool CanSeek { [return: MarshalAs(UnmanagedType.U1)] get { return false; } }
		
		/// <summary>
		/// Explicit disposal runs CleanUp, then base.Dispose(true) even if CleanUp throws.
		/// Finalization goes straight to base.Dispose(false).
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected sealed override void Dispose([MarshalAs(UnmanagedType.U1)] bool explicitDisposing)
		{
			if (explicitDisposing)
			{
				try
				{
					this.CleanUp();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
				base.Dispose(false);
		}
		
		/// <summary>
		/// Native pointers; the parameterless constructor sets all eight to null.
		/// </summary>
		private unsafe void *	m_oy;
		private unsafe void *	m_os;
		private unsafe void *	m_og;
		private unsafe void *	m_op;
		private unsafe void *	m_vi;
		private unsafe void *	m_vc;
		private unsafe void *	m_vd;
		private unsafe void *	m_vb;
		
		/// <summary>
		/// The parameterless constructor sets both flags to false and creates the list empty.
		/// </summary>
		private bool			m_obtainedHeader;
		private List<float>		m_decodeLeftOver;
		
		private bool			m_writing;
	}
}
