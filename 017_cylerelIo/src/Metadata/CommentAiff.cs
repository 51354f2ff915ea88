/*
 * Holds one AIFF comment as a plain value object: a 32-bit timestamp, a 16-bit marker id and text.
 * Instances start from zeros and an empty string, and the copy constructor plus op_Assign give a
 * field-by-field copy; the class does no byte-order swapping or range checking.
 */
using System;

namespace cylerel.Io.Metadata
{
	/// <summary>
	/// The CommentAiff is used in the AudioFileMetadataFormatAiff.
	/// </summary>
	/// <remarks>
	/// The CommentAiff contains private data only
	/// 
	/// This class does not perform A/B swapping
	/// </remarks>
	public class CommentAiff
	{		
		public CommentAiff (CommentAiff other)
		{
			SetDefaultValues();
			// Passing null throws NullReferenceException inside op_Assign, because the self-check
			// passes and rhs fields are then read.
			op_Assign(other);
		}		

        #region Constructors and Structors

        public CommentAiff ()
        {
            SetDefaultValues();
        }

        private void SetDefaultValues ()
        {
            m_Timestamp = 0;
            m_MarkerId = 0;
            m_Text = "";
        }

        #endregion
        //=========================================================================

        #region Operators
		
        public CommentAiff op_Assign (CommentAiff rhs)
		{
			// Self-assignment is skipped; Text is copied by reference, which is enough because
			// strings are immutable.
			if ((object)this != (object)rhs)
			{
				// Timestamp
                m_Timestamp = rhs.m_Timestamp;

				// MarkerId
                m_MarkerId = rhs.m_MarkerId;

				// Text
                m_Text = rhs.m_Text;
			}
			
			// Returning this lets assignments chain.
			return this;
		}

        #endregion
        //=========================================================================

        #region Public Properties

        public UInt32 TimeStamp
		{
			get {
				return m_Timestamp;
			}
			set {
				m_Timestamp = value;
			}
		}
		
        public UInt16 MarkerId
		{
			get {
				return m_MarkerId;
			}
			set {
				m_MarkerId = value;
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
		
		#endregion Public Properties

		#region Protected Member Data

        private UInt32 m_Timestamp;
        private UInt16 m_MarkerId;
        private String m_Text;

        #endregion
        //=========================================================================
    }
}
