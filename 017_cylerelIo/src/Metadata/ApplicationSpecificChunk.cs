using System;

namespace cylerel.Io.Metadata
{
	//=============================================================================
	// The ApplicationSpecificChunk
	//
	// The Application specific chunk contains items only meaningful to individual 
	// companys' programs.
	// 
	//=============================================================================
	// INDEX DESCRIPTION
	//  0 ..  3  Signature (example) : 'XAui' (eXtra Audionetware user information)
	//  4 ..  7  Chunk Data Size
	//  8 ...    Data
	//=============================================================================
	/// <summary>
	/// The Application specific chunk contains items only meaningful to individual companys' programs.
	///
	/// The ApplicationSpecificChunk is used in the WaveFileMetadata.
	/// </summary>
	/// <remarks>
	/// The ApplicationSpecificChunk contains private data.
	/// 
	/// This class does not perform A/B swapping
	/// </remarks>
	public class ApplicationSpecificChunk
	{		
		/// <summary>
		/// Deep-copies the signature and data; throws if other or its Data is null.
		/// </summary>
		public ApplicationSpecificChunk (ApplicationSpecificChunk other)
		{
			SetDefaultValues();
			op_Assign(other);
		}		

        #region Constructors and Structors

        public ApplicationSpecificChunk ()
        {
            SetDefaultValues();
        }

        /// <summary>
        /// Signature 0 and empty data are the defaults.
        /// </summary>
        private void SetDefaultValues ()
        {
            m_Signature = 0;
            m_Data = new byte[0];
        }

        #endregion
        //=========================================================================

        #region Operators
		
        public ApplicationSpecificChunk op_Assign (ApplicationSpecificChunk rhs)
		{
			if ((object)this != (object)rhs)
			{
				// Signature
				m_Signature = rhs.m_Signature;
				
				// Data
				m_Data = new byte[rhs.m_Data.Length];
				// Data is copied into a new array, so the two objects share no buffer.
				rhs.m_Data.CopyTo(m_Data, 0);
			}
			
			return this;
		}

        #endregion
        //=========================================================================

        #region Public Properties

        public int Signature
		{
			get {
				return m_Signature;
			}
			set {
				m_Signature = value;
			}
		}

        public byte[] Data
		{
			get {
				return m_Data;
			}
			// The setter stores the caller's array with no copy.
			set {
				m_Data = value;
			}
		}
		
		#endregion Public Properties

		#region Protected Member Data

        private int m_Signature;
        private byte[] m_Data;

        #endregion
        //=========================================================================
    }
}
