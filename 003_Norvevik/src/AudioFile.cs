/*
 * Holds one audio clip in memory: a float sample buffer, its header values (channel count, frame
 * count, sample rate, source bit depth), the file name and a list of metadata entries. Each member
 * is a plain settable field, so nothing keeps Data, Frames and Channels consistent, and callers
 * must set them together.
 */
using System;
using System.Collections.Generic;

namespace Norvevik
{
	public class AudioFile
	{
		public class Metadata
		{
			/// <summary>
			/// Set or Clear, chosen per entry; a base Metadata carries only a Name, and the
			/// subclasses add a byte or text payload.
			/// </summary>
			public AudioFile.Metadata.UpdateMode Mode;

			// Fields
			public string Name = "";

			// Nested Types
			public enum UpdateMode
			{
				Set,
				Clear
			}
		}

		public sealed class MetadataBinary : AudioFile.Metadata
		{
			// Fields
			public byte[] Data;
		}

		public sealed class MetadataText : AudioFile.Metadata
		{
			// Fields
			public string Text = "";
		}

		public enum BitDepthType
		{
			Unsigned8,
			Signed16,
			Signed24,
			Signed32,
			Float,
			Double
		}

		private float[] m_data;
		private uint m_channels;
		private BitDepthType m_bitDepth;
		private uint m_frames;     // numSamples is numFrames * numChannels
		private uint m_sampleRate;
		private string m_fileName = "";
		private List<Metadata> m_metadata = new List<Metadata>();

		public AudioFile()
		{
		}

		public string FileName
		{
			get
			{
				return m_fileName;
			}
			set
			{
				m_fileName = value;
			}
		}

		// Accessors
		public float[] Data
		{
			get { return m_data; }
			set { m_data = value; }
		}

		public BitDepthType BitDepth
		{
			get { return m_bitDepth; }
			set { m_bitDepth = value; }
		}

		public uint Channels
		{
			get { return m_channels; }
			set { m_channels = value; }
		}

		public uint Frames
		{
			get { return m_frames; }
			set { m_frames = value; }
		}

		public uint Samples
		{
			// Derived on each read rather than stored: 44100 frames × 2 channels gives 88200. The
			// uint product wraps without error if it passes uint.MaxValue.
			get { return m_frames * m_channels; }
		}

		public uint SampleRate
		{
			get { return m_sampleRate; }
			set { m_sampleRate = value; }
		}

		public List<Metadata> MetaData
		{
			get { return m_metadata; }
			set { m_metadata = value; }
		}
	};
}
