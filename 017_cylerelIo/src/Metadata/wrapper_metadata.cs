/*
 * Two small mutable holders for audio metadata. One is a cue sheet track index: a 64-bit offset
 * and a byte number. The other is a seek point: a sample number, a stream offset and a frame
 * sample count. Each copy constructor delegates to op_Assign, which copies every field of the
 * other instance into this one.
 */
using System;

using uint8_t = System.Byte;
using uint16_t = System.UInt16;
using uint32_t = System.UInt32;
using uint64_t = System.UInt64;

using int8_t = System.SByte;
using int16_t = System.Int16;
using int32_t = System.Int32;
using int64_t = System.Int64;


namespace cylerel.Io.Metadata
{
    public class CueSheetTrackIndex
	{
		#region Member Variables
		/// <summary>
		/// Passing null makes op_Assign read fields from rhs, so a NullReferenceException is
		/// thrown.
		/// </summary>
		public CueSheetTrackIndex( CueSheetTrackIndex other ) { op_Assign(other); }

		
		ulong m_offset;
		public ulong Offset{ get{ return m_offset; } set{ m_offset=value; } }

		byte m_number;
		public byte Number{ get{ return m_number; } set{ m_number=value; } }

		public CueSheetTrackIndex(){}

		[System.Runtime.CompilerServices.SpecialName]
		public CueSheetTrackIndex op_Assign( CueSheetTrackIndex rhs )
		{
			// A class with no overloaded inequality compares by reference, so copying is skipped
			// only when rhs is this same object; returning this lets assignments chain.
			if (this != rhs)
			{
				m_offset=rhs.m_offset;
				m_number=rhs.m_number;
			}
			return this;
		}

		#endregion
	}

    public class SeekPoint
    {
        #region Member Variables
		public SeekPoint( SeekPoint other ) { op_Assign(other); }

		
		ulong m_sampleNumber;
		public ulong SampleNumber{ get{ return m_sampleNumber; } set{ m_sampleNumber=value; } }

		ulong m_streamOffset;
		public ulong StreamOffset{ get{ return m_streamOffset; } set{ m_streamOffset=value; } }

		uint m_frameSamples;
		public uint FrameSamples{ get{ return m_frameSamples; } set{ m_frameSamples=value; } }

		public SeekPoint(){}

		[System.Runtime.CompilerServices.SpecialName]
		public SeekPoint op_Assign( SeekPoint rhs )
		{
			// Uses the same self-check as CueSheetTrackIndex, then copies all three fields from
			// rhs and returns this.
			if (this != rhs)
			{
				m_sampleNumber=rhs.m_sampleNumber;
				m_streamOffset=rhs.m_streamOffset;
				m_frameSamples=rhs.m_frameSamples;
			}
			return this;
		}

		#endregion
    }
}
