/*
 * Holds the instrument parameters of a sample: base note, detune, note and velocity ranges, gain,
 * and two InstrumentLoop objects for the sustain and release loops. Note and velocity values sit
 * in char fields and are marshalled as unsigned 16-bit values. The default constructor sets every
 * loop marker id to 0xFFFF, while the copy constructor and op_Assign make a deep copy in which the
 * loops are copied into this object's own InstrumentLoop instances.
 */
using System;
using System.Runtime.InteropServices;

namespace cylerel.Io.Metadata
{
	/// <summary>
	/// Definition of the instrument parameters of a sample file.
	/// 
	/// The SMPL chunk defined in the Interchange File Format (IFF) Technical Documentation
	/// from the 1989 Electronic Arts is used by Kontakt samplers.
	/// It is different from the WAV file format standard as documented here:
	///   https://ccrma.stanford.edu/courses/422/projects/WaveFormat/
	/// </summary>
	/// <remarks>
	/// Instrument is a class which defines the instrument parameters of a sample.
	/// 
	/// This class does not perform A/B swapping.
	/// EFFECTIVE class BE_A/BE_B
	/// </remarks>
	public class Instrument
    {
        #region Constructors and Structors

		public Instrument (Instrument other)
		{
            // SetDefaultValues nulls both loops, so they must be recreated before op_Assign, which
            // copies into the existing loop objects rather than replacing them.
            SetDefaultValues();

            m_SustainLoop = new InstrumentLoop();
            m_ReleaseLoop = new InstrumentLoop();

            // other and both of its loops must be non-null, or op_Assign throws
            // NullReferenceException; the loop ids here come from other, not the 0xFFFF defaults.
            op_Assign(other);
        }

        public Instrument ()
        {
            SetDefaultValues();

            m_SustainLoop = new InstrumentLoop();
            // Unlike the copy constructor, this overrides InstrumentLoop's zero marker ids with
            // 0xFFFF for both loops.
            m_SustainLoop.BeginLoopMarkerId = 0xFFFF;
            m_SustainLoop.EndLoopMarkerId = 0xFFFF;

            m_ReleaseLoop = new InstrumentLoop();
            m_ReleaseLoop.BeginLoopMarkerId = 0xFFFF;
            m_ReleaseLoop.EndLoopMarkerId = 0xFFFF;
        }

        private void SetDefaultValues ()
        {
            // Defaults: base note 64, no detune, notes 0 to 127, velocities 1 to 127, gain 0.
            m_BaseNote = (char)64;
            m_Detune = (char)0;
            m_LowNote = (char)0;
            m_HighNote = (char)127;
            m_LowVelocity = (char)1;
            m_HighVelocity = (char)127;
            m_Gain = 0;
            m_SustainLoop = null;
            m_ReleaseLoop = null;
        }

        #endregion
        //=========================================================================

        #region Operators

        public Instrument op_Assign (Instrument rhs)
		{
            if ((object)this != (object)rhs)
			{
				m_BaseNote = rhs.m_BaseNote;
				m_Detune = rhs.m_Detune;
				m_LowNote = rhs.m_LowNote;
				m_HighNote = rhs.m_HighNote;
				m_LowVelocity = rhs.m_LowVelocity;
				m_HighVelocity = rhs.m_HighVelocity;
                m_Gain = rhs.m_Gain;

                // Loops are copied value by value, so this object keeps its own loop instances and
                // later edits to rhs's loops do not show here.
                this.m_SustainLoop.op_Assign(rhs.m_SustainLoop);
                this.m_ReleaseLoop.op_Assign(rhs.m_ReleaseLoop);
			}

			return this;
		}

        #endregion

        #region Public Properties

        public char BaseNote
		{
			[return: MarshalAs (UnmanagedType.U2)]
			get {
				return m_BaseNote;
			}
			[param: MarshalAs (UnmanagedType.U2)]
			set {
				m_BaseNote = value;
			}
		}

        public char Detune
		{
			[return: MarshalAs (UnmanagedType.U2)]
			get {
				return m_Detune;
			}
			[param: MarshalAs (UnmanagedType.U2)]
			set {
				m_Detune = value;
			}
		}
		
        public char LowNote
		{
			[return: MarshalAs (UnmanagedType.U2)]
			get {
				return m_LowNote;
			}
			[param: MarshalAs (UnmanagedType.U2)]
			set {
				m_LowNote = value;
			}
		}
		
        public char HighNote
		{
			[return: MarshalAs (UnmanagedType.U2)]
			get {
				return m_HighNote;
			}
			[param: MarshalAs (UnmanagedType.U2)]
			set {
				m_HighNote = value;
			}
		}
		
        public char LowVelocity
		{
			[return: MarshalAs (UnmanagedType.U2)]
			get {
				return m_LowVelocity;
			}
			[param: MarshalAs (UnmanagedType.U2)]
			set {
				m_LowVelocity = value;
			}
		}
		
        public char HighVelocity
		{
			[return: MarshalAs (UnmanagedType.U2)]
			get {
				return m_HighVelocity;
			}
			[param: MarshalAs (UnmanagedType.U2)]
			set {
				m_HighVelocity = value;
			}
		}
		
        public Int16 Gain
		{
			get {
                return m_Gain;
			}
			set {
                m_Gain = value;
			}
		}
		
        /// <summary>
        /// The setter stores the reference without copying, so two instruments can share one loop
        /// object; a null here makes later op_Assign calls on this object throw.
        /// </summary>
        public InstrumentLoop SustainLoop
		{
			get {
                return m_SustainLoop;
			}
			set {
                m_SustainLoop = value;
			}
		}
		
        public InstrumentLoop ReleaseLoop
		{
			get {
                return m_ReleaseLoop;
			}
			set {
                m_ReleaseLoop = value;
			}
		}
		
		#endregion Public Properties

		#region Protected Member Data

        private char m_BaseNote; 
        private char m_Detune; 
        private char m_LowNote; 
        private char m_HighNote; 
        private char m_LowVelocity; 
        private char m_HighVelocity;
        private Int16 m_Gain;
        private InstrumentLoop m_SustainLoop;
        private InstrumentLoop m_ReleaseLoop;

        #endregion
        //=========================================================================
    }
}
