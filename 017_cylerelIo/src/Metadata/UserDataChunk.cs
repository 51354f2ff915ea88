/*
 * Holds a user data chunk as an integer id and a raw byte array, starting from id 0 and an empty
 * array. op_Assign and the copy constructor give a deep copy of the bytes, while the Data property
 * hands out and stores the array itself without copying.
 */
using System;

namespace cylerel.Io.Metadata
{
	/// <summary>
	/// The UserData is used in the AudioFileMetadataFormatWav.
	/// </summary>
	/// <remarks>
	/// The UserData contains private data only
	/// 
	/// This class does not perform A/B swapping
	/// </remarks>
	public class UserDataChunk
	{		
		public UserDataChunk (UserDataChunk other)
		{
			SetDefaultValues();
			op_Assign(other);
		}		

        #region Constructors and Structors

        public UserDataChunk ()
        {
            SetDefaultValues();
        }

        private void SetDefaultValues ()
        {
            m_Id = 0;
            m_Data = new byte[0];
        }

        #endregion
        //=========================================================================

        #region Operators
		
        public UserDataChunk op_Assign (UserDataChunk rhs)
		{
			if ((object)this != (object)rhs)
			{
				m_Id = rhs.m_Id;

				// Data
				m_Data = new byte[ rhs.m_Data.Length ];
				// The copy gets its own array, so later writes to rhs's bytes do not affect it;
				// rhs.Data must be non-null or this throws.
				rhs.m_Data.CopyTo(m_Data, 0);
			}
			
			return this;
		}

        #endregion
        //=========================================================================

        #region Public Operators
		
        public int Id
		{
			get {
				return m_Id;
			}
			set {
				m_Id = value;
			}
		}

        public byte[] Data
		{
			get {
				return m_Data;
			}
			set {
				m_Data = value;
			}
		}
		
		#endregion Public Properties

		#region Protected Member Data

        private int m_Id;
        private byte[] m_Data;

        #endregion
        //=========================================================================
    }
}
