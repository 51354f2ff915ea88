/*
 * Holds a mutable marker made of an integer id, a name and an unsigned sample offset. A marker can
 * be built from explicit values, from defaults, or copied from another marker through op_Assign,
 * which the copy constructor also uses. The dispose methods call a release step that has no body.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace cylerel.Io.Metadata
{
	public class AudioFileMarker : IDisposable
	{
		private int id;

		private string name;

		private ulong sampleOffset;

		public int Id
		{
			get
			{
				return id;
			}
			set
			{
				id = value;
			}
		}

		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
			}
		}

		public ulong SampleOffset
		{
			get
			{
				return sampleOffset;
			}
			set
			{
				sampleOffset = value;
			}
		}

		public AudioFileMarker(int id, string name, ulong sampleOffset)
		{
			this.id = id;
			this.name = name;
			this.sampleOffset = sampleOffset;
		}

		/// <summary>
		/// Copies all three fields from other through op_Assign; the name reference is shared, not
		/// duplicated.
		/// </summary>
		public AudioFileMarker(AudioFileMarker other)
		{
			op_Assign(other);
		}

		/// <summary>
		/// Default marker: id -1, empty name, offset 0.
		/// </summary>
		public AudioFileMarker()
		{
			id = -1;
			name = "";
			sampleOffset = 0uL;
		}

		private void ReleaseManagedResources()
		{
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				ReleaseManagedResources();
			}
		}

		[SpecialName]
		public AudioFileMarker op_Assign(AudioFileMarker other)
		{
			// This reference check skips copying when a marker is assigned to itself. A null other
			// fails the check and then throws at other.id. Returning this lets assignments chain.
			if ((object)this != (object)other)
			{
				id = other.id;
				name = other.name;
				sampleOffset = other.sampleOffset;
			}
			return this;
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize((object)this);
		}
	}
}
