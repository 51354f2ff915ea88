using System;

namespace cylerel.Io.Metadata
{
	/// <summary>
	/// Definition of a sustain or a release loop.
	/// 
	/// The SMPL chunk defined in the Interchange File Format (IFF) Technical Documentation
	/// from the 1989 Electronic Arts is used by Kontakt samplers.
	/// It is different from the WAV file format standard as documented here:
	///   https://ccrma.stanford.edu/courses/422/projects/WaveFormat/
	/// </summary>
	/// <remarks>
	/// InstrumentLoop is a class which defines the parameters for a sustain
	/// or a release loop.
	/// 
	/// This class does not perform A/B swapping.
	/// EFFECTIVE class BE_A/BE_B
	/// </remarks>
	public class InstrumentLoop
    {
		/// <summary>
		/// Copies another loop's values; throws if other is null, since the copy reads its fields.
		/// </summary>
		public InstrumentLoop (InstrumentLoop other)
		{
            // Loop fields are value types, so this copy shares no state with the source.
            op_Assign(other);
			}
        #region Constructors and Structors

        /// <summary>
        /// A zero play mode means no looping; marker ids of 0 are this class's default.
        /// </summary>
        public InstrumentLoop ()
        {
            m_PlayMode = 0; // No looping
            m_BeginLoopMarkerId = 0;
            m_EndLoopMarkerId = 0;
        }

        #endregion
        //=========================================================================

        #region Operators
        public InstrumentLoop op_Assign (InstrumentLoop rhs)
		{
            // Self-assignment is skipped; it would copy the same values anyway.
            if ((object)this != (object)rhs)
			{
                this.m_PlayMode = rhs.m_PlayMode;
                this.m_BeginLoopMarkerId = rhs.m_BeginLoopMarkerId;
                this.m_EndLoopMarkerId = rhs.m_EndLoopMarkerId;
			}

			return this;
		}

        #endregion

        #region Public Properties

        public short PlayMode
		{
			get {
				return m_PlayMode;
			}
			set {
                m_PlayMode = value;
			}
		}
		
        public UInt16 BeginLoopMarkerId
		{
			get {
                return m_BeginLoopMarkerId;
			}
			set {
                m_BeginLoopMarkerId = value;
			}
		}
		
        public UInt16 EndLoopMarkerId
		{
			get {
                return m_EndLoopMarkerId;
			}
			set {
                m_EndLoopMarkerId = value;
			}
		}
		
		#endregion Public Properties

		#region Protected Member Data

        private Int16 m_PlayMode;
        private UInt16 m_BeginLoopMarkerId;
        private UInt16 m_EndLoopMarkerId;

        #endregion
        //=========================================================================
    }
}
