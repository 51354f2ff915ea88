/*
 * Holds one AIFF text chunk as a 32-bit id and a string, defaulting to zero and an empty string.
 * The copy constructor reuses op_Assign, which copies both fields; the class does no byte-order
 * swapping.
 */
using System;

namespace cylerel.Io.Metadata
{
	/// <summary>
	/// The TextChunk is used in the AudioFileMetadataFormatAiff.
	/// </summary>
	/// <remarks>
	/// The TextChunk contains private data only
	/// 
	/// This class does not perform A/B swapping
	/// </remarks>
	public class TextChunk
	{		
		public TextChunk (TextChunk other)
		{
			SetDefaultValues();
			// A null other throws NullReferenceException inside op_Assign when its fields are
			// read.
			op_Assign(other);
		}		

        #region Constructors and Structors

        public TextChunk ()
        {
            SetDefaultValues();
        }

        private void SetDefaultValues ()
        {
            m_Id = 0;
            m_Text = "";
        }

        #endregion
        //=========================================================================

        #region Operators
		
        public TextChunk op_Assign (TextChunk rhs)
		{
			// Self-assignment is skipped; sharing the Text reference is enough because strings are
			// immutable.
			if ((object)this != (object)rhs)
			{
				m_Id = rhs.m_Id;
				m_Text = rhs.m_Text;
			}
			
			return this;
		}

        #endregion
        //=========================================================================

        #region Public Operators

        public UInt32 Id
		{
			get {
				return m_Id;
			}
			set {
				m_Id = value;
			}
		}
		
        public String Text
		{
			get {
				return m_Text;
			}
			set {
				m_Text = value;
			}
		}
		
		#endregion Public Operators

		#region Protected Member Data

        private UInt32 m_Id;
        private String m_Text;

        #endregion
        //=========================================================================
    }
}
