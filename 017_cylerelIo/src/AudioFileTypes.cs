/*
 * Defines the options, aliases and callback shapes used by the audio I/O layer, plus a fixed-size
 * struct laid out for interop with native code.
 */
using System;
using System.Runtime.InteropServices;

namespace cylerel.Io {
	public enum ChannelCount : int {
		Mono = 1,
		Stereo = 2,
		Quad_4_0 = 4,
		Surround_5_0 = 5,
		/// <summary>
		/// Each value is the channel total, so 5.1 is 6 channels and 7.1 is 8.
		/// </summary>
		Surround_5_1 = 6,
		Surround_7_0 = 7,
		Surround_7_1 = 8
	}

	public enum AudioFormat : int {
		Unknown = 0,
		Aiff = 1,
		Flac = 2,
		Mp3 = 3,
		OggVorbis = 4,
		Wave = 5,
		Raw = 6,
		Ogg = OggVorbis
	}
	
	public enum Mp3Modes : int {
		Mono = 0,
		Stereo = 1,
		Joint = 2,
		Dual = 3,
		J_Stereo = Joint
	}
	
	public enum VbrModes : int {
		Constant, 
		Variable, 
		Average,
		CBR = Constant,
		Bitrate = Constant
	}

	public enum UncompressedBitDepth : int {
		/// <summary>
		/// Numbering starts at 1, so the default value 0 matches no member.
		/// </summary>
		Unsigned8 = 1,
		Signed16,
		Signed24,
		Signed32,
		Float,
		Double,
		Float32 = Float,
		Float64 = Double,
		BitDepth8Uint = Unsigned8,
		BitDepth16Int = Signed16,
		BitDepth24Int = Signed24,
		BitDepth32Int = Signed32,
		BitDepth32Float = Float,
		BitDepth64Float = Double
	}

	public enum PropertySetState : int {
		NotSet,
		IsSet,
		IsNotSet = NotSet,
		Unset = NotSet
	}

	/// <summary>
	/// U1 marshals the returned bool as one byte rather than the four-byte default.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public delegate bool RawFileParameters(ref uint numChannels, ref UncompressedBitDepth bitDepth);
	[return: MarshalAs(UnmanagedType.U1)]
	public delegate bool Progress(uint progressPercent, string taskText);

	public enum UnsupportedNumChannelsBehaviour : int {
		DontAdapt,
		Adapt,
		Fail = DontAdapt
	}

	public enum TextEncoding {
		AsciiEncodedString,
		UnicodeEncodedString,
		UnicodeBeEncodedString,
		Utf8EncodedString
	}

	/// <summary>
	/// Size forces the struct to 40 bytes even though its one field takes only 8.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 40)]
	[System.Runtime.CompilerServices.NativeCppClass()]
	struct AudioFileFlacEncoder {
		long aus;
	};
}
