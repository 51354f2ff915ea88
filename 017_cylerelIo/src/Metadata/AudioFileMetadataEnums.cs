using System;

namespace cylerel.Io.Metadata {
	/// <summary>
	/// Specifies a compression is applied.
	/// </summary>
	public enum Compression : int {
		/// <summary>
		/// Frame is not compressed.
		/// </summary>
		FrameIsNotCompressed = 0,
		/// <summary>
		/// Frame is compressed.
		/// </summary>
		FrameIsCompressed,
	};

	/// <summary>
	/// Specifies encrypted information in the tag.
	/// </summary>
	public enum Encryption : int {
		/// <summary>
		/// Frame is not encrypted.
		/// </summary>
		FrameIsNotEncrypted = 0,

		/// <summary>
		/// Frame is encrypted.
		/// </summary>
		FrameIsEncrypted,
	};

	/// <summary>
	/// Specifies if a tag should be preserved or discarded when the audio data is changed and the audio metadata is still valid.
	/// </summary>
	public enum TagAlterPreservation : int {
		/// <summary>
		/// Tag should be preserved.
		/// </summary>
		ShouldBePreserved = 0,

		/// <summary>
		/// Tag should be discarded.
		/// </summary>
		ShouldBeDiscarded,
	};

	/// <summary>
	/// Specifies if a file should be preserved or discarded when the audio data is changed and the audio metadata is still valid.
	/// </summary>
	public enum FileAlterPreservation : int {
		/// <summary>
		/// File should be preserved.
		/// </summary>
		ShouldBePreserved = 0,

		/// <summary>
		/// File should be discarded.
		/// </summary>
		ShouldBeDiscarded,
	};

	/// <summary>
	/// Specifies if this tag does or does not belong to a group.
	/// </summary>
	public enum GroupingIdentity : int {
		/// <summary>
		/// Frame does not belong to a group.
		/// </summary>
		FrameDoesNotContainGroupingInformation = 0,

		/// <summary>
		/// Frame belongs to a group.
		/// </summary>
		FrameContainsGroupingInformation,
	};

	/// <summary>
	/// Specifies which encoding is used for strings.
	/// <note type="note">Not all encodings are relevant for all metadata formats.  It will depend on the format.</note>
	/// </summary>
	[Flags]
	public enum StringEncoding : uint {
		/// <summary>
		/// ASCII encoding.
		/// </summary>
		Ascii = 0x01,

		/// <summary>
		/// UCS-2 encoding.
		/// </summary>
		Unicode = 0x02,

		/// <summary>
		/// UTF-8 encoding.
		/// </summary>
		Utf8 = 0x04,
	};

	/// <summary>
	/// Specifies the loop types of a waveform; whether it is the sustain loop or the release loop.
	/// </summary>
	public enum LoopType : int {
		/// <summary>
		/// Sustain loop.
		/// </summary>
		Sustain = 0,

		/// <summary>
		/// Release loop.
		/// </summary>
		Release,
	};

	/// <summary>
	/// Specifies the loop modes of a waveform.
	/// </summary>
	public enum LoopMode : int {
		/// <summary>
		/// Loop mode is none.
		/// </summary>
		None = 0,
		/// <summary>
		/// Loop mode is forward.
		/// </summary>
		Forward,
		/// <summary>
		/// Loop mode is backward.
		/// </summary>
		Backward,
		/// <summary>
		/// Loop mode is alternating (forward-backward-forward-backward etc.).
		/// </summary>
		Alternating,
	};

	/// <summary>
	/// Values are implicit and follow declaration order, so inserting a member shifts every later
	/// value.
	/// </summary>
	public enum ChannelType : int {
		Other = 0,
		MasterVolume,
		FrontRight,
		FrontLeft,
		BackRight,
		BackLeft,
		FrontCentre,
		BackCentre,
		Subwoofer
	};

	/// <summary>
	/// Declaration order fixes the stored values; append new styles at the end.
	/// </summary>
	public enum RangeStyle : int {
		Continuous,
		Discreet,
		Quantized,
		SampleLength
	};
	
	/// <summary>
	/// Indicates the way in which the music was received.  If this byte is 0x30-0x39, it 
	/// is regarded as a numeric data that will be used to buy music.  The data is entirely 
	/// in a situation-dependent code, and it makes allowances for distinctions such as 
	/// stereo and mono or whether a currency code is necessary.
	/// </summary>
	public enum ReceivedAs : int {
		/// <summary>
		/// Values run consecutively from 0 in declaration order; reordering changes what stored
		/// values mean.
		/// </summary>
		Other = 0,
		StandardCdAlbum,
		CompressedAudioOnCd, 
		FileOverTheInternet, 
		StreamOverTheInternet, 
		AsNoteSheets, 
		AsNoteSheetsInABook, 
		MusicOnOtherMedia, 
		NonMusicalMerchandise
	};

	/// <summary>
	/// Specifies if a frame is or is not unsynchronized.
	/// </summary>
	public enum Unsynchronization : int {
		/// <summary>
		/// Frame is not unsynchronized.
		/// </summary>
		FrameIsNotUnsynchronized = 0,

		/// <summary>
		/// Frame is unsynchronized.
		/// </summary>
		FrameIsUnsynchronized
	};

	/// <summary>
	/// The matching content is used to describe the events that happen on a moving picture. 
	/// The source does not contain the timestamp of the last frame, 
	/// which should be the file length. Newline denotes a linebreak.
	/// </summary>
	public enum SynchronizedLyricContentType : int {
		/// <summary>
		/// Values are positional from 0; new types must be appended to keep existing numbers.
		/// </summary>
		Other = 0,
		Lyrics,
		TextTranscription,
		MovementPartName,
		Events,
		Chord,
		TriviInformation,
		URLsToWebpages,
		URLsToImages
	}

	/// <summary>
	/// Numbering starts at 1, so 0 matches neither unit.
	/// </summary>
	public enum TimeStampFormat : int {
		UsingMpegFramesAsUnit = 1,
		UsingMillisecondsAsUnit,
	}

	/// <summary>
	/// These values differ from LoopMode: forward is 0 here, and alternating comes before backward.
	/// </summary>
	public enum SamplerLoopType : int {
		Forward = 0x00,
		Alternating = 0x01,
		Backward = 0x02
	}

	/// <summary>
	/// Each value is the frame rate it names, except 30 fps drop-frame, which is stored as 29 to
	/// keep it apart from plain 30.
	/// </summary>
	public enum SamplerChunkSmpteFormat  : int {
		NoOffset = 0,
		NotDefined = NoOffset,
		FramesPerSecond24 = 24,
		FramesPerSecond25 = 25,
		FramesPerSecond30Drop = 29,
		FramesPerSecond30 = 30
	}

	/// <summary>
	/// None is 0x1 rather than 0, so a zero value means no type at all, and testing a set for None
	/// needs an explicit flag check.
	/// </summary>
	[Flags]
	public enum AudioFileMetadataFormatType : uint {
		None     = 0x1,
		Simple   = 0x2,
		Wave     = 0x4,
		Aiff     = 0x8,
		Vorbis   = 0x10,
		Id3v1    = 0x20,
		Id3v2    = 0x40,
		Flac     = 0x80,
		Generic  = 0x100
	};
}
