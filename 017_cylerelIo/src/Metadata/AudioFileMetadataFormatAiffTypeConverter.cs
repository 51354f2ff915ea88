/*
 * Lets the TypeConverter framework convert between audio metadata format objects. It recognizes
 * six format types, Aiff, Flac, Id3v1, Id3v2, Vorbis and Wave, as sources and as targets. Both
 * conversion directions pass the real work to AudioFileMetadataFormatConverter.ConvertTo.
 * ConvertFrom always targets the AIFF format. ConvertTo targets whatever destination type the
 * caller asks for. A null value gives null in both directions, and no converter call is made.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace cylerel.Io.Metadata
{
	public class AudioFileMetadataFormatAiffTypeConverter : TypeConverter, IDisposable
	{
		public AudioFileMetadataFormatAiffTypeConverter()
		{
		}

		private void ReleaseManagedResources()
		{
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			// Returns true for any of the six format types. Every other source type gets the base
			// TypeConverter answer.
			if (sourceType != typeof(AudioFileMetadataFormatAiff) && sourceType != typeof(AudioFileMetadataFormatFlac) && sourceType != typeof(AudioFileMetadataFormatId3v1) && sourceType != typeof(AudioFileMetadataFormatId3v2) && sourceType != typeof(AudioFileMetadataFormatVorbis) && sourceType != typeof(AudioFileMetadataFormatWave))
			{
				return base.CanConvertFrom(context, sourceType);
			}
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			// Uses the same six-type list as CanConvertFrom; every other destination type gets the
			// base answer.
			if (destinationType != typeof(AudioFileMetadataFormatAiff) && destinationType != typeof(AudioFileMetadataFormatFlac) && destinationType != typeof(AudioFileMetadataFormatId3v1) && destinationType != typeof(AudioFileMetadataFormatId3v2) && destinationType != typeof(AudioFileMetadataFormatVorbis) && destinationType != typeof(AudioFileMetadataFormatWave))
			{
				return base.CanConvertTo(context, destinationType);
			}
			return true;
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value == null)
			{
				return null;
			}
			// Returns null only when the runtime type is AudioFileMetadataFormat itself or one of
			// its base types. A subclass such as AudioFileMetadataFormatFlac goes on to the cast
			// below.
			if (value.GetType().IsAssignableFrom(typeof(AudioFileMetadataFormat)))
			{
				return null;
			}
			// The target is fixed to AIFF whatever the source is: a Vorbis value comes back as an
			// AudioFileMetadataFormatAiff conversion.
			return AudioFileMetadataFormatConverter.ConvertTo((AudioFileMetadataFormat)value, typeof(AudioFileMetadataFormatAiff));
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (value == null)
			{
				return null;
			}
			if (value.GetType().IsAssignableFrom(typeof(AudioFileMetadataFormat)))
			{
				return null;
			}
			// Passes destinationType through unchanged, so the result type is whatever the caller
			// asked for.
			return AudioFileMetadataFormatConverter.ConvertTo((AudioFileMetadataFormat)value, destinationType);
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				ReleaseManagedResources();
			}
		}

		/// <summary>
		/// Runs the disposing path, then calls GC.SuppressFinalize so the object does not go
		/// through finalization.
		/// </summary>
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize((object)this);
		}
	}
}
