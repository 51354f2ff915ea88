/*
 * Holds the options a reader is opened with: the multichannel behaviour, whether a file whose
 * format is not identified is opened as raw, and the raw parameters for that case. The objects
 * passed in are stored by reference, not copied, so later changes to them show here.
 */
namespace cylerel.Io { 
	public class ReaderBehaviour : System.IDisposable 
	{
		private cylerel.Io.MultichannelBehaviour m_multichannelBehaviour;
		
		private bool m_openUnidentifiedFileAsRaw;
		
		private cylerel.Io.RawFileParameters m_rawFileParameters;
		
		public ReaderBehaviour(cylerel.Io.MultichannelBehaviour multichannelBehaviour, bool openUnidentifiedFileAsRaw, cylerel.Io.RawFileParameters rawFileParameters)
		{
			this.m_multichannelBehaviour = multichannelBehaviour;
			this.m_openUnidentifiedFileAsRaw = openUnidentifiedFileAsRaw;
			this.m_rawFileParameters = rawFileParameters;
		}
		
		public ReaderBehaviour(cylerel.Io.MultichannelBehaviour multichannelBehaviour)
		{
			this.m_multichannelBehaviour = multichannelBehaviour;
			// Raw opening is off and no raw parameters are set; only the behaviour is taken from
			// the caller.
			this.m_openUnidentifiedFileAsRaw = false;
			this.m_rawFileParameters = null;
		}
		
		public ReaderBehaviour()
		{
			// A fresh default behaviour, accepting 1 to 8 channels and clamping counts outside.
			this.m_multichannelBehaviour = new cylerel.Io.MultichannelBehaviour();
			this.m_openUnidentifiedFileAsRaw = false;
			this.m_rawFileParameters = null;
		}
		
		private void DisposeManagedResources()
		{
		}
		
		public cylerel.Io.MultichannelBehaviour MultichannelBehaviour
		{
			get
			{
				return m_multichannelBehaviour;
			}
			set
			{
					m_multichannelBehaviour = value;
			}
		}
		
		public bool OpenUnidentifiedFileAsRaw
		{
			get
			{
				return m_openUnidentifiedFileAsRaw;
			}
			set
			{
					m_openUnidentifiedFileAsRaw = value;
			}
		}
		
		public cylerel.Io.RawFileParameters RawFileParameters
		{
			get
			{
				return m_rawFileParameters;
			}
			set
			{
					m_rawFileParameters = value;
			}
		}
		
		protected virtual void Dispose(bool disposing)
		{
			// The held behaviour and raw parameters are not disposed here; whoever created them
			// must dispose them.
			if (disposing)
			{
				this.DisposeManagedResources();
			}
		}
		
		public void Dispose()
		{
			this.Dispose(true);
			System.GC.SuppressFinalize((object) this);
		}
	}
}
