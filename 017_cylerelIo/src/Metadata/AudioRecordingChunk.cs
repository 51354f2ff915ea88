using System;

namespace cylerel.Io.Metadata
{
	//=============================================================================
	// The AudioRecordingChunk  /* arch chunk not defined in specification */
	//
	// The Audio Recording chunk supplements the information stored in the WAV format 
	// chunk by describing the environment in which the audio was created. 
	// This type of information is important to an application that needs to judge 
	// the quality of an audio file both before and after an edit without relying on 
	// human deduction, which may not always be possible.
	// 
	//=============================================================================
	// INDEX DESCRIPTION
	//  0 .. 3  Chunk ID : a r c h
	//  4 .. 7  Chunk Data Size
	//  8 ...   Data
	//=============================================================================
	/// <summary>
	/// Audio Recording chunk.
	/// 
	/// The AudioRecordingChunk is used in the WaveFileMetadata.
	/// </summary>
	/// <remarks>
	/// The AudioRecordingChunk contains private data only
	/// 
	/// This class does not perform A/B swapping
	/// </remarks>
	public class AudioRecordingChunk
	{		
		/// <summary>
		/// Deep-copies other's data; throws if other or its Data is null.
		/// </summary>
		public AudioRecordingChunk (AudioRecordingChunk other)
		{
			SetDefaultValues();
			op_Assign(other);
		}		

        #region Constructors and Structors

        public AudioRecordingChunk ()
        {
            SetDefaultValues();
        }

        /// <summary>
        /// A mutable static field: changing it changes the value for every user in the process.
        /// </summary>
        public static int DataSize = 24;

        private void SetDefaultValues ()
        {
            // Data starts empty, whatever DataSize is set to.
            m_Data = new byte[0];
        }

        #endregion
        //=========================================================================

        #region Operators
		
        public AudioRecordingChunk op_Assign (AudioRecordingChunk rhs)
		{
			if ((object)this != (object)rhs)
			{				
				// Data
				m_Data = new byte[rhs.m_Data.Length];
				// Copies into a new array of the source's length, which need not equal DataSize.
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
			// The setter stores the caller's array with no copy and no length check.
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
