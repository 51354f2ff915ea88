/*
 * Combines a caller's MultichannelBehaviour with the channel range a file format allows, and uses
 * both to check channel counts and buffer sizes. It also rewrites interleaved sample buffers in
 * place from one channel count to another. The Can... checks throw on failure instead of returning
 * false, so Adapt runs them before it touches the buffer. For writing, a count is clamped first to
 * the format range and then to the behaviour's range; for reading, only the behaviour applies.
 */
using System;

namespace cylerel.Io { 
	internal class MultichannelAdapter : System.IDisposable 
	{
		private cylerel.Io.MultichannelBehaviour m_multichannelBehaviour;
		private uint m_formatMinimumNumChannels;
		private uint m_formatMaximumNumChannels;
		
		private MultichannelAdapter()
		{
			this.m_multichannelBehaviour = new cylerel.Io.MultichannelBehaviour();
			this.m_formatMinimumNumChannels = 1;
			this.m_formatMaximumNumChannels = 6;
		}

		public MultichannelAdapter(MultichannelAdapter other)
		{
			// Deep copy: op_Assign builds a fresh MultichannelBehaviour, so this adapter and other
			// never share one.
			this.op_Assign(other);
		}

		public MultichannelAdapter(cylerel.Io.MultichannelBehaviour multichannelBehaviour, uint formatMinimumNumChannels, uint formatMaximumNumChannels)
		{
			if (formatMinimumNumChannels > formatMaximumNumChannels)
			{
				throw new System.ArgumentException("MultichannelAdapter::MultichannelAdapter - maximum number of channels must be greater than the minimum number");
			}
			this.m_multichannelBehaviour = new cylerel.Io.MultichannelBehaviour(multichannelBehaviour);
			this.m_formatMinimumNumChannels = formatMinimumNumChannels;
			this.m_formatMaximumNumChannels = formatMaximumNumChannels;
		}
		
		private void DisposeManagedResources()
		{
		}

		[System.Runtime.CompilerServices.SpecialName]
		public MultichannelAdapter op_Assign(MultichannelAdapter rhs)
		{
			if (this != rhs)
			{
				this.m_multichannelBehaviour = new cylerel.Io.MultichannelBehaviour(rhs.m_multichannelBehaviour);
				this.m_formatMinimumNumChannels = rhs.m_formatMinimumNumChannels;
				this.m_formatMaximumNumChannels = rhs.m_formatMaximumNumChannels;
			}
			return this;
		}
		
		public uint Adapt(float[] buffer, uint sourceNumChannels, uint targetNumChannels, uint offsetInFrames, uint lengthInFrames)
		{
			this.CanReadIntoBuffer(targetNumChannels, buffer.Length, (int) offsetInFrames, (int) lengthInFrames);
			this.CanWriteFromBuffer(sourceNumChannels, buffer.Length, (int) lengthInFrames);

			uint offsetInSamples;
			int i;
			uint j;
			uint i001;
			uint i002;
			float f;
			float f001;
			float f002;
			// The offset is counted in frames of the target layout.
			offsetInSamples = targetNumChannels * offsetInFrames;
			if (sourceNumChannels == targetNumChannels)
			{
				// Equal counts need no conversion, so the buffer is left as is.
				return lengthInFrames;
			}
			
			if (sourceNumChannels < targetNumChannels)
			{			
				// Upmixing walks frames from last to first because each output frame sits at or
				// above the index of the mono sample it comes from. Going backwards reads sample i
				// before any write can reach it.
				i = (int) (lengthInFrames - 1);
				
				if (i >= 0)
				{
					do
					{
						// Start of stereo frame i. With no offset, frame 3 of a mono-to-stereo
						// conversion reads buffer[3] and writes buffer[6] and buffer[7].
						j = (uint) (i * 2) + offsetInSamples;

						if (sourceNumChannels == 1)
						{
							f = buffer[i + (int) offsetInSamples];
							switch (targetNumChannels)
							{
								case 8:
								case 7:
								case 6:
								case 5:
								case 4:
									// For 4 to 8 target channels, the mono sample is copied to
									// every channel of the frame.
									for (uint channel = 0; channel < targetNumChannels; channel++)
									{
										buffer[(uint) i * targetNumChannels + channel + offsetInSamples] = f;
									}
									break;

								default:
								{
									if (targetNumChannels == 2)
									{
										buffer[j] = f;
										buffer[j + 1] = f;
									}
									break;
								}
							}
						}
						
						--i;
					}
					while (i >= 0);
				}
			} else if (sourceNumChannels > targetNumChannels)
			{
				// i001 counts output frames, i002 indexes the two-channel frame and i the
				// four-channel frame. Each output frame is written at or below the frame it reads,
				// so a forward walk is enough.
				i001 = 0;
				if (0 < lengthInFrames)
				{
					i002 = offsetInSamples;
					i = (int) (offsetInSamples);

					do
					{
						if (sourceNumChannels == 2)
						{			
							if (targetNumChannels == 1)
							{
								f001 = buffer[i002];
								f = buffer[i002 + 1];
								// Stereo to mono averages the pair: 0.2 and 0.6 give 0.4.
								buffer[i001 + offsetInSamples] = (float) (f * 0.5 + f001 * 0.5);
							}
						} else if (sourceNumChannels == 4)
						{			
							if (targetNumChannels == 2)
							{
								// Each side takes three quarters of its front channel and one
								// quarter of its rear channel (quad order: FL, FR, RL, RR).
								f = buffer[i + 2];
								f001 = buffer[i + 3];
								// Example: front left 1.0 and rear left 0.0 give a left output of
								// 0.75.
								buffer[i002] = (float) (f * 0.25 + buffer[i] * 0.75);
								buffer[i002 + 1] = (float) (f001 * 0.25 + buffer[i + 1] * 0.75);
							}
						}
						
						i001++;
						i = i + 4;
						i002 = i002 + 2;
					}
					while (i001 < lengthInFrames);
				}
			}

			// Every path returns lengthInFrames unchanged.
			return lengthInFrames;
		}
		
		public uint GetNumChannelsWhenReading(uint sourceNumChannels)
		{
			// Throws for an unsupported count; otherwise the behaviour clamps the count to its own
			// range.
			this.CanReadNumChannels(sourceNumChannels);
			return this.m_multichannelBehaviour.GetAdaptedNumChannels(sourceNumChannels);
		}
		
		public uint GetNumChannelsWhenWriting(uint targetNumChannels)
		{
			this.CanWriteNumChannels(targetNumChannels);

			uint t;			
			uint t001;
			uint n;
			t = targetNumChannels;
			
			// First clamp to the format range. With format limits 1 to 6 and the default behaviour
			// (1 to 8), a target of 8 becomes 6 and 0 becomes 1, and the behaviour's clamp then
			// leaves either value as is.
			n = this.m_formatMinimumNumChannels;
			if (targetNumChannels < n)
			{
				t = n;
			}
			else
			{
				t001 = this.m_formatMaximumNumChannels;
				if (targetNumChannels <= t001)
				{
					n = t;
				}
				else
				{
					n = t001;
				}
				t = n;
			}
			return this.m_multichannelBehaviour.GetAdaptedNumChannels(t);
		}
		
		public bool CanReadNumChannels(uint sourceNumChannels)
		{
			if (!this.m_multichannelBehaviour.IsNumChannelsSupported(sourceNumChannels))
			{
				throw new System.Exception("MultichannelAdapter::CanReadNumChannels - cannot target this number of channels");
			}
			return true;
		}

		public bool CanWriteNumChannels(uint targetNumChannels)
		{
			// Under Fail, a count outside the format range is rejected. Under any other setting it
			// passes here and GetNumChannelsWhenWriting clamps it later.
			if ((targetNumChannels < this.m_formatMinimumNumChannels || targetNumChannels > this.m_formatMaximumNumChannels) && this.m_multichannelBehaviour.UnsupportedNumChannelsBehaviour == cylerel.Io.UnsupportedNumChannelsBehaviour.Fail)
			{
				throw new System.Exception("MultichannelAdapter::CanWriteNumChannels - format prevents targetting this number of channels");
			}
			if (!this.m_multichannelBehaviour.IsNumChannelsSupported(targetNumChannels))
			{
				throw new System.Exception("MultichannelAdapter::CanWriteNumChannels - cannot target this number of channels");
			}
			return true;
		}
		
		public bool CanReadIntoBuffer(uint sourceNumChannels, int lengthInSamples, int offsetInFrames, int dataRequiredInFrames)
		{
			uint t;
		
			int i;
			int i001;

			if (!this.CanReadNumChannels(sourceNumChannels))
			{
				throw new System.Exception("MultichannelAdapter::CanReadIntoBuffer - cannot target this number of channels");
			}

			// Samples skipped by the offset; they must leave at least one sample in the buffer.
			i = (int) sourceNumChannels * offsetInFrames;
			if (i >= lengthInSamples)
			{
				throw new System.Exception("MultichannelAdapter::CanReadIntoBuffer - offset into buffer is greater than it's length");
			}
			
			this.CanReadNumChannels(sourceNumChannels);
			t = this.m_multichannelBehaviour.GetAdaptedNumChannels(sourceNumChannels);
			
			// The part after the offset must fit the wider of the source and adapted layouts. With
			// Adapt and a behaviour minimum of 2, a mono source needs 200 samples for 100 frames
			// after the first 10 at offset 10, so the length must be at least 210.
			if (t >= sourceNumChannels)
			{
				i001 = (int) t;
			}
			else
			{
				i001 = (int) sourceNumChannels;
			}
			i001 = i001 * dataRequiredInFrames;
			
			if (lengthInSamples - i < i001)
			{
				throw new System.Exception("MultichannelAdapter::CanReadIntoBuffer - data required exceeds buffer length");
			}
			return true;
		}
		
		public bool CanWriteFromBuffer(uint sourceNumChannels, int lengthInSamples, int dataRequiredInFrames)
		{
			uint t;
			uint t001;
			uint length;

			if (!this.CanWriteNumChannels(sourceNumChannels))
			{
				throw new System.ArgumentException("MultichannelAdapter::CanWriteFromBuffer - cannot utilize this number of channels");
			}

			// Integer division rounds down, so a length that is not a whole number of frames
			// changes here. 10 samples over 3 channels give 9, and the call throws.
			length = (uint) (lengthInSamples / sourceNumChannels * sourceNumChannels);
			if (lengthInSamples != length)
			{
				throw new System.ArgumentException("MultichannelAdapter::CanWriteFromBuffer - Length of audio must be a whole multiple of the channel count");
			}
			
			t = this.GetNumChannelsWhenWriting(sourceNumChannels);
		
			// The buffer must hold the required frames at the wider of the source and write-time
			// channel counts.
			if (t >= sourceNumChannels)
			{
				t001 = t;
			}
			else
			{
				t001 = sourceNumChannels;
			}
			t = t001;
		
			if ((uint) lengthInSamples < (uint) ((int) t * dataRequiredInFrames))
			{
				throw new System.ArgumentException("MultichannelAdapter::CanWriteFromBuffer - buffer is not long enough to hold the required number of frames");
			}
			return true;
		}
		
		/// <summary>
		/// Nothing is held, so disposing only completes the IDisposable pattern.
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
