/*
 * Adapts FLAC files to the AudioFileLibSndFile base class. It adds format detection from the
 * stream's first bytes, metadata handling and a fixed capability profile with no append and no
 * seek. LoadMetadata fills FileInfo.Metadata from two sources: Vorbis comments, and a FLAC
 * metadata format parsed from the underlying stream. SaveMetadataFileEnd writes them back, FLAC
 * first. The static Get/Set...GenericMetadataFormat pair converts between those stored formats and
 * a generic type built at run time, and the instance overrides apply that pair to
 * FileInfo.Metadata.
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
	/// Overrides the metadata hooks, validation, Write and Seek of AudioFileLibSndFile, and reports
	/// CanAppend and CanSeek as false.
	/// </summary>
	internal class AudioFileFlac : AudioFileLibSndFile
	{
		/// <summary>
		/// Reachable only from derived classes. It sets the encoder pointer to null and creates an
		/// empty float list. The ret flag stays false if anything in the try throws, so the finally
		/// block disposes the base part before the exception leaves the constructor.
		/// </summary>
		protected unsafe AudioFileFlac()
			: base()
		{
			m_pEncoder =		null;
			
			bool ret =		false;
			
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
		
		public AudioFileFlac(Stream stream, FileAccess fileAccess, AudioFileInfo newFileInfo, MultichannelBehaviour multichannelBehaviour)
			: base(stream, fileAccess, newFileInfo, multichannelBehaviour)
		{
		}

		public AudioFileFlac(Stream stream, FileAccess fileAccess, MultichannelBehaviour multichannelBehaviour)
			: base(stream, fileAccess, multichannelBehaviour)
		{
		}

		private unsafe void CleanUp()
		{
		}

		/// <summary>
		/// libsndfile ends the FLAC stream itself on Close, so the last block needs no flag.
		/// </summary>
		public UInt32 Write(Single[] audio, UInt32 numFrames, Progress progressCallback, bool isLastBlock, out bool wasCancelled)
		{
			// isLastBlock is dropped here. The base. prefix is required: the four-argument
			// override below calls this overload, so an unqualified Write would call back into it
			// without end.
			return base.Write(audio, numFrames, progressCallback, out wasCancelled);
		}

		/// <summary>
		/// Vorbis comments are loaded first, tagged as belonging to both the FLAC and Vorbis format
		/// types. A FLAC metadata format is then parsed from m_underlyingStream and added alongside
		/// them.
		/// </summary>
		protected override void LoadMetadata()
		{
			LoadVorbisComments(AudioFileMetadataFormatType.Flac | AudioFileMetadataFormatType.Vorbis);
			AudioFileMetadataFormatFlac flac = new AudioFileMetadataFormatFlac();
			flac.LoadMetadata(m_underlyingStream);
			FileInfo.Metadata.AddMetadataFormat(flac);
		}

		/// <summary>
		/// Nothing has to be written before the audio for this format.
		/// </summary>
		protected override void SaveMetadataFileStart()
		{
		}

		protected override void SaveMetadataFileEnd()
		{
			// The FLAC format is saved only when Metadata is non-null and holds one. The Vorbis
			// comments are saved afterwards in every case.
			if (FileInfo.Metadata != null && FileInfo.Metadata.ContainsMetadataFormat(AudioFileMetadataFormatType.Flac))
				FileInfo.Metadata.GetMetadataFormat(AudioFileMetadataFormatType.Flac).SaveMetadata(m_underlyingStream, FileInfo);
			SaveVorbisComments();
		}
		
		/// <summary>
		/// Keeps the base signature working by routing to the five-argument overload with
		/// isLastBlock set to false.
		/// </summary>
		public override UInt32 Write(Single[] audio, UInt32 numFrames, Progress progressCallback, out bool wasCancelled)
		{
			return Write(audio, numFrames, progressCallback, false, out wasCancelled);
		}

		public override Int64 Seek(Int64 offset, SeekOrigin origin)
		{
			return 0L;
		}

		/// <summary>
		/// Accepts the file info only when it exists and its Format is Flac; any other format
		/// fails.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool ValidateAudioFileInfo()
		{
			if (FileInfo == null)
				return false;
			if (FileInfo.Format != AudioFormat.Flac)
				return false;
			return true;
		}
		
		/// <summary>
		/// Checks for the FLAC signature at offset 0 without moving the stream. The position is
		/// saved, the head is read, and the position is restored whatever the result. A null,
		/// unreadable or unseekable stream throws instead of returning false.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool IsStreamOfAudioFileType(Stream stream)
		{
			if (stream == null)
				throw new ArgumentNullException("AudioFileFlac::IsStreamOfAudioFileType - stream is null");
			if (!stream.CanRead)
				throw new ArgumentException("AudioFileFlac::IsStreamOfAudioFileType - stream must be readable");
			if (!stream.CanSeek)
				throw new ArgumentException("AudioFileFlac::IsStreamOfAudioFileType - stream must be seekable");
			
			bool ret =	false;
			
			Int64 currentPos =	stream.Position;
			stream.Seek(0, SeekOrigin.Begin);
			
			byte[] buf =	new byte[12];
			// Twelve bytes must be read, though only the first four are compared. A stream shorter
			// than 12 bytes is therefore reported as not FLAC, even if it starts with the
			// signature.
			if (stream.Read(buf, 0, 12) == 12)
			{
				if (	buf[0] == 0x66 &&	// f
					buf[1] == 0x4C &&	// L
					buf[2] == 0x61 &&	// a
					buf[3] == 0x43)		// C
				{
					ret =	true;
				}
			}
			
			stream.Position =	currentPos;
			
			return ret;
		}
		
		/// <summary>
		/// Builds a generic metadata type at run time and returns an instance of it with empty
		/// values. Its type name, AudioFileMetadataFormatGenericFlac, is the one
		/// SetMetadataUsingGenericMetadataFormat requires.
		/// </summary>
		public static AudioFileMetadataFormat GenerateDefaultGenericMetadataFormat()
		{
			// First the marker
			List<CustomMetadataTypeBuilder.PropertySpecifier> markerProperties =	new List<CustomMetadataTypeBuilder.PropertySpecifier>();
			// Each marker carries one UInt32 Offset, default 0, allowed over the full UInt32
			// range.
			markerProperties.Add(	new CustomMetadataTypeBuilder.PropertySpecifier(	"Offset",
									new AudioFileMetadataUInt32Attribute("Offset", 0x0, 0, UInt32.MaxValue),
									typeof(UInt32)));
			// This marker instance is used only to obtain its runtime type, which then becomes the
			// element type of the Markers list.
			object marker =		CustomMetadataTypeBuilder.Create("AudioFileMarkerFlac", null, "Audio File Marker", markerProperties);
			Type markerType =	marker.GetType();
			
			List<CustomMetadataTypeBuilder.PropertySpecifier> properties =	new List<CustomMetadataTypeBuilder.PropertySpecifier>();
			
			// Markers and the two user-data lists below each allow 0 to Int32.MaxValue entries.
			properties.Add(	new CustomMetadataTypeBuilder.PropertySpecifier(	"Markers",
												new AudioFileMetadataListAttribute(	"Markers",
																	markerType,
																	0, Int32.MaxValue, "", new string[] { }),
												typeof(List<>).MakeGenericType(new Type[] { markerType })));
			// Artist, Title, Album, Date, Comment and Track are UTF-8 string fields whose value
			// arguments are all the empty string.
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
			
			AudioFileMetadataFormat defaultInstance =	(AudioFileMetadataFormat)CustomMetadataTypeBuilder.Create(	"AudioFileMetadataFormatGenericFlac",
																	typeof(AudioFileMetadataFormat),
																	"Audio File Metadata Format Generic Flac",
																	properties);
			return defaultInstance;
		}
		
		/// <summary>
		/// The source of the generic view depends on which stored formats exist and are enabled.
		/// FLAC data forms the base, and enabled Vorbis comments are added into it. A disabled or
		/// absent FLAC format is replaced by the empty default. Example: with both present, FLAC
		/// disabled and Vorbis enabled, the result is the default type filled from the Vorbis
		/// format.
		/// </summary>
		public static AudioFileMetadataFormat GetMetadataAsGenericMetadataFormat(AudioFileMetadata metadata)
		{
			AudioFileMetadataFormat genericMetadataFormat =		null;
			
			if (	metadata.ContainsMetadataFormat(AudioFileMetadataFormatType.Flac) &&
				metadata.ContainsMetadataFormat(AudioFileMetadataFormatType.Vorbis))
			{
				AudioFileMetadataFormat flacFormat =		metadata.GetMetadataFormat(AudioFileMetadataFormatType.Flac);
				AudioFileMetadataFormatVorbis vorbisFormat =	(AudioFileMetadataFormatVorbis)metadata.GetMetadataFormat(AudioFileMetadataFormatType.Vorbis);
				
				if (!flacFormat.Enabled && !vorbisFormat.Enabled)
					genericMetadataFormat =	GenerateDefaultGenericMetadataFormat();
				else
				{
					if (flacFormat.Enabled)
						genericMetadataFormat =		flacFormat.GetAsGenericMetadataFormat();
					else
						genericMetadataFormat =		GenerateDefaultGenericMetadataFormat();
					if (vorbisFormat.Enabled)
						vorbisFormat.AddToGenericMetadataFormat(genericMetadataFormat);
				}
			}
			else if (metadata.ContainsMetadataFormat(AudioFileMetadataFormatType.Flac))
			{
				AudioFileMetadataFormat flacFormat =	metadata.GetMetadataFormat(AudioFileMetadataFormatType.Flac);
				if (flacFormat.Enabled)
					genericMetadataFormat =		flacFormat.GetAsGenericMetadataFormat();
				else
					genericMetadataFormat =		GenerateDefaultGenericMetadataFormat();
			}
			else if (metadata.ContainsMetadataFormat(AudioFileMetadataFormatType.Vorbis))
			{
				// With only Vorbis present, the result comes from the Vorbis format's own
				// conversion, so that method decides its type.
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
			
		public override AudioFileMetadataFormat GetMetadataAsGenericMetadataFormat()
		{
			return AudioFileFlac.GetMetadataAsGenericMetadataFormat(FileInfo.Metadata);
		}
		
		/// <summary>
		/// Writes one generic value into both stored formats, FLAC first and then Vorbis, creating
		/// and adding either one when it is missing. The input must carry the exact runtime type
		/// name from GenerateDefaultGenericMetadataFormat and pass Validate. If the Vorbis step
		/// throws, the FLAC format keeps its new values.
		/// </summary>
		public static void SetMetadataUsingGenericMetadataFormat(AudioFileMetadata metadata, AudioFileMetadataFormat genericMetadataFormat)
		{
			if (genericMetadataFormat == null)
				throw new ArgumentNullException("AudioFileFlac::SetMetadataUsingGenericMetadataFormat - genericMetadataFormat is null");
			if (genericMetadataFormat.GetType().Name != "AudioFileMetadataFormatGenericFlac")
				throw new ArgumentException("AudioFileFlac::SetMetadataUsingGenericMetadataFormat - genericMetadataFormat is not compatible with FLAC");
			if (!genericMetadataFormat.Validate())
				throw new Exception("AudioFileFlac::SetMetadataUsingGenericMetadataFormat - genericMetadataFormat is invalid");
			
			AudioFileMetadataFormat flacFormat;
			if (metadata.ContainsMetadataFormat(AudioFileMetadataFormatType.Flac))
				flacFormat =	metadata.GetMetadataFormat(AudioFileMetadataFormatType.Flac);
			else
			{
				flacFormat =	new AudioFileMetadataFormatFlac();
				metadata.AddMetadataFormat(flacFormat);
			}
			flacFormat.SetUsingGenericMetadataFormat(genericMetadataFormat);
			if (!flacFormat.Validate())
				throw new Exception("AudioFileFlac::SetMetadataUsingGenericMetadataFormat - new AudioFileMetadataFormatFlac is invalid!");
			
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
				throw new Exception("AudioFileFlac::SetMetadataUsingGenericMetadataFormat - new AudioFileMetadataFormatVorbis is invalid!");
			
			// Set only after both formats have validated.
			metadata.IsLoaded =	true;
		}

		public override void SetMetadataUsingGenericMetadataFormat(AudioFileMetadataFormat genericMetadataFormat)
		{
			AudioFileFlac.SetMetadataUsingGenericMetadataFormat(FileInfo.Metadata, genericMetadataFormat);
		}
		
		/// <summary>
		/// Accepts every sample rate; no value is rejected here.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool DoesAudioFormatSupportSampleRate(Single sampleRate)
		{
			return true;
		}
		
		/// <summary>
		/// Neither appending nor seeking is offered for FLAC files.
		/// </summary>
		public override bool CanAppend { [return: MarshalAs(UnmanagedType.U1)] get { return false; } }
		public override bool CanSeek { [return: MarshalAs(UnmanagedType.U1)] get { return false; } }
		
		/// <summary>
		/// An explicit dispose runs CleanUp and then base.Dispose(true), even if CleanUp throws.
		/// The finalizer path skips CleanUp and disposes only the base.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool explicitDisposing)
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
		/// Native encoder pointer; the parameterless constructor sets it to null.
		/// </summary>
		protected unsafe AudioFileFlacEncoder *	m_pEncoder;
		
		/// <summary>
		/// Float list that the parameterless constructor creates empty.
		/// </summary>
		protected List<float>			m_decodeLeftOver;
	}
}
