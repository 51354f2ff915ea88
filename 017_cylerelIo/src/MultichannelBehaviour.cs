/*
 * Describes which channel counts a caller accepts and whether counts outside that range are
 * clamped into it or rejected. IsNumChannelsSupported reports false only when the mode is Fail and
 * the count lies outside the range. GetAdaptedNumChannels throws for such counts and otherwise
 * clamps into the range. Copies are made field by field through op_Assign.
 */
namespace cylerel.Io { 
	public class MultichannelBehaviour : System.IDisposable 
	{
		private cylerel.Io.UnsupportedNumChannelsBehaviour m_unsupportedNumChannelsBehaviour;
		
		private uint m_minimumNumChannels;
		
		private uint m_maximumNumChannels;

		public MultichannelBehaviour(MultichannelBehaviour other)
		{
			this.op_Assign(other);
		}

		public MultichannelBehaviour(cylerel.Io.UnsupportedNumChannelsBehaviour unsupportedNumChannelsBehaviour, uint minimumNumChannels, uint maximumNumChannels)
		{
			if (minimumNumChannels > maximumNumChannels)
			{
				throw new System.ArgumentException("MultichannelBehaviour::MultichannelBehaviour - maximum number of channels must be greater than the minimum number");
			}
			this.m_unsupportedNumChannelsBehaviour = unsupportedNumChannelsBehaviour;
			this.m_minimumNumChannels = minimumNumChannels;
			this.m_maximumNumChannels = maximumNumChannels;
		}
		
		public MultichannelBehaviour()
		{
			// By default, 1 to 8 channels are accepted and anything outside is clamped.
			this.m_unsupportedNumChannelsBehaviour = cylerel.Io.UnsupportedNumChannelsBehaviour.Adapt;
			this.m_minimumNumChannels = 1;
			this.m_maximumNumChannels = 8;
		}
		
		private void DisposeManagedResources()
		{
		}

		[System.Runtime.CompilerServices.SpecialName]
		public MultichannelBehaviour op_Assign(MultichannelBehaviour rhs)
		{
			// Self-assignment is skipped; the copy constructor fills every field through this
			// method.
			if (this != rhs)
			{
				this.m_unsupportedNumChannelsBehaviour = rhs.m_unsupportedNumChannelsBehaviour;
				this.m_minimumNumChannels = rhs.m_minimumNumChannels;
				this.m_maximumNumChannels = rhs.m_maximumNumChannels;
			}
			return this;
		}

		public cylerel.Io.UnsupportedNumChannelsBehaviour UnsupportedNumChannelsBehaviour
		{
			get
			{
				return m_unsupportedNumChannelsBehaviour;
			}
			set
			{
					m_unsupportedNumChannelsBehaviour = value;
			}
		}
		
		public uint MinimumNumChannels
		{
			get
			{
				return m_minimumNumChannels;
			}
			set
			{
					m_minimumNumChannels = value;
			}
		}
		
		public uint MaximumNumChannels
		{
			get
			{
				return m_maximumNumChannels;
			}
			set
			{
					m_maximumNumChannels = value;
			}
		}
		
		internal uint GetAdaptedNumChannels(uint targetNumChannels)
		{
			if (!this.IsNumChannelsSupported(targetNumChannels))
			{
				throw new System.Exception("MultichannelBehaviour::GetAdaptedNumChannels - number of channels cannot be adapted");
			}

			uint t;
			uint u;
			uint adaptedNumChannels;
		
			t = this.m_minimumNumChannels;
		
			// Clamp into the range: with 1 to 8, a request for 10 gives 8 and 0 gives 1. Under
			// Fail only in-range counts get here, so they come back unchanged.
			if (targetNumChannels < t)
			{
				adaptedNumChannels = t;
			}
			else
			{
				u = this.m_maximumNumChannels;
				if (targetNumChannels <= u)
				{
					adaptedNumChannels = targetNumChannels;
				}
				else
				{
					adaptedNumChannels = u;
				}
			}
			return adaptedNumChannels;
		}
		
		internal bool IsNumChannelsSupported(uint numChannels)
		{
			// Both conditions are needed: under Adapt any count, even 0, is supported because it
			// will be clamped.
			if ((numChannels < this.m_minimumNumChannels || numChannels > this.m_maximumNumChannels) && this.m_unsupportedNumChannelsBehaviour == cylerel.Io.UnsupportedNumChannelsBehaviour.Fail)
			{
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// Nothing is held, so disposing only completes the pattern.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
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
