using System;

namespace cylerel.Io.Metadata
{
	//=============================================================================
	// The MidiChunk
	//
	// In WAVE files, the MIDI chunk is intended for synchronization with MIDI gear, 
	// for MIDI-based effects, or for supplementary control during playback. A WAVE file 
	// can have more than one MIDI chunk, and its contents can overlap the contents of 
	// another MIDI chunk—use and interpretation of the MIDI chunk's contents is in every 
	// case at the discretion of the application that reads the WAVE file.
	//
	// MIDI chunk (optional; may appear more than once)
	// Describes MIDI events that may be used to trigger sound cues, provide ambient rhythms, or prompt adding other sounds.
	//
	// Chunk ID : mi d i
	// Chunk Data Size : 4 bytes, little-endian byte order
	// 
	//=============================================================================
	// May consist of bytes copied from Standard MIDI Files.
	//   Refer to http://www.midi.org/techspecs/smf.htm.
	//=============================================================================
	// INDEX DESCRIPTION
	// 0 .. 3   'midi'
	// 4 .. 7   Chunk Data Size - size of entire chunk in bytes including signature
	// 8 ...    data
	// . ...    data
	// . ...    data
	//=============================================================================
	/// <summary>
	/// MIDI chunk (optional; may appear more than once).
	/// Describes MIDI events that may be used to trigger sound cues, provide ambient rhythms, or prompt adding other sounds.
	/// 
	/// The MidiChunk is used in the WaveFileMetadata.
	/// </summary>
	/// <remarks>
	/// The MidiChunk contains private data.
	/// 
	/// This class does not perform A/B swapping
	/// </remarks>
	public class Midi
	{		
		/// <summary>
		/// Deep-copies other's data; throws if other or its Data is null.
		/// </summary>
		public Midi (Midi other)
		{
			SetDefaultValues();
			op_Assign(other);
		}

        #region Constructors and Structors

        /// <summary>
        /// Starts with an empty array, never null.
        /// </summary>
        public Midi ()
        {
            SetDefaultValues();
        }

        private void SetDefaultValues ()
        {
            m_Data = new byte[0];
        }

        #endregion
        //=========================================================================

        #region Operators
		
        public Midi op_Assign (Midi rhs)
		{
			// The bytes are copied into a new array, so the copy and the source never share a
			// buffer.
			if ((object)this != (object)rhs)
			{				
				// Data
				m_Data = new byte[rhs.m_Data.Length];
				rhs.m_Data.CopyTo(m_Data, 0);
			}
			
			return this;
		}

        #endregion
        //=========================================================================

        #region Public Properties

        public byte[] Data
		{
			get {
				return m_Data;
			}
			// The setter keeps the caller's array as is, with no copy and no null check, so a
			// later op_Assign from this object can fail.
			set {
				m_Data = value;
			}
		}
		
		#endregion Public Properties

		#region Protected Member Data

        private byte[] m_Data;

        #endregion
        //=========================================================================
    }
}
