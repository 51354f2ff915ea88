using System.IO;

namespace Norvevik
{
	/// <summary>
	/// Writes interleaved float samples to a PCM WAVE file, in the same layout as zenroVik.WaveFile
	/// writes (which can only be made from a file name, not from samples).
	/// </summary>
	public sealed class WaveFile
	{
		private float[] m_data;
		private uint m_sampleRate;
		private ushort m_channels;
		private int m_offset;

		/// <summary>
		/// offset is the first frame of data to write.
		/// </summary>
		public WaveFile(float[] data, uint sampleRate, ushort channels, int offset)
		{
			m_data = data;
			m_sampleRate = sampleRate;
			m_channels = channels;
			m_offset = offset;
		}

		/// <summary>
		/// bitDepth is 8, 16, 24 or 32; samples are clipped to -1..1.
		/// </summary>
		public void Write(string fileName, ushort bitDepth)
		{
			int first = m_offset * m_channels;
			uint frameSize = (uint)(m_channels * (bitDepth / 8));
			uint frames = (uint)((m_data.Length - first) / m_channels);
			using (BinaryWriter bw = new BinaryWriter(new FileStream(fileName, FileMode.Create)))
			{
				bw.Write(new[] { 'R', 'I', 'F', 'F' });
				bw.Write(frames * frameSize + 36);
				bw.Write(new[] { 'W', 'A', 'V', 'E', 'f', 'm', 't', ' ' });
				bw.Write((uint)16);
				bw.Write((ushort)1);	// PCM
				bw.Write(m_channels);
				bw.Write(m_sampleRate);
				bw.Write(m_sampleRate * frameSize);
				bw.Write((ushort)frameSize);
				bw.Write(bitDepth);
				bw.Write(new[] { 'd', 'a', 't', 'a' });
				bw.Write(frames * frameSize);
				for (int i = first; i < first + frames * m_channels; i++)
				{
					float sample = m_data[i] > 1f ? 1f : (m_data[i] < -1f ? -1f : m_data[i]);
					switch (bitDepth)
					{
						case 8:
							bw.Write((byte)(0.5f + 127.5f * (sample + 1)));
							break;
						case 16:
							bw.Write((short)(-0.5f + 32767.5f * sample));
							break;
						case 24:
							int value = (int)(-0.5f + 8388607.5f * sample);
							bw.Write((byte)(value & 0xff));
							bw.Write((byte)((value >> 8) & 0xff));
							bw.Write((byte)((value >> 16) & 0xff));
							break;
						default:
							bw.Write((int)(-0.5 + 2147483647.5 * sample));
							break;
					}
				}
			}
		}
	}
}
