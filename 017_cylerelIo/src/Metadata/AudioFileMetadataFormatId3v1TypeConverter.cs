/*
 * Lets the ComponentModel conversion machinery turn any of the six audio metadata formats into an
 * ID3v1 format, or into another of the six, by forwarding to
 * AudioFileMetadataFormatConverter.ConvertTo. The Can methods accept exactly those six types and
 * defer to TypeConverter for all others. The Convert methods first screen out null and values
 * whose type is the base format or above.
 */
using System;
using System.ComponentModel;

namespace cylerel.Io.Metadata
{
	public class AudioFileMetadataFormatId3v1TypeConverter: TypeConverter, System.IDisposable
	{
	public AudioFileMetadataFormatId3v1TypeConverter()
	{
	}


	private void Cleanup()
	{
	}


	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
	{
		// True for exactly the six listed format types; any other source type gets TypeConverter's
		// default answer.
		if ((sourceType == typeof(AudioFileMetadataFormatAiff) )== false && (sourceType == typeof(AudioFileMetadataFormatFlac) )== false && (sourceType == typeof(AudioFileMetadataFormatId3v1) )== false && (sourceType == typeof(AudioFileMetadataFormatId3v2) )== false && (sourceType == typeof(AudioFileMetadataFormatVorbis) )== false && (sourceType == typeof(AudioFileMetadataFormatWave) )== false)
		{
			return base.CanConvertFrom(context, sourceType);
		}
		return true;
	}


	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
	{
		if ((destinationType == typeof(AudioFileMetadataFormatAiff)) == false && (destinationType == typeof(AudioFileMetadataFormatFlac)) == false && (destinationType == typeof(AudioFileMetadataFormatId3v1)) == false && (destinationType == typeof(AudioFileMetadataFormatId3v2)) == false && (destinationType == typeof(AudioFileMetadataFormatVorbis)) == false && (destinationType == typeof(AudioFileMetadataFormatWave)) == false)
		{
			return base.CanConvertTo(context, destinationType);
		}
		return true;
	}


	public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
	{
		if (value == null)
		{
			return null;
		}
		// True only when the value's runtime type is AudioFileMetadataFormat itself or one of its
		// base types. For a derived format such as AudioFileMetadataFormatFlac it is false, so the
		// conversion goes ahead.
		if (value.GetType().IsAssignableFrom(typeof(AudioFileMetadataFormat)))
		{
			return null;
		}
		// The target here is always ID3v1, whatever the type of the value.
		return AudioFileMetadataFormatConverter.ConvertTo((AudioFileMetadataFormat) value, typeof(AudioFileMetadataFormatId3v1));
	}


	public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
	{
		if (value == null)
		{
			return null;
		}
		if (value.GetType().IsAssignableFrom(typeof(AudioFileMetadataFormat)))
		{
			return null;
		}
		// Unlike ConvertFrom, the target is the requested destinationType.
		return AudioFileMetadataFormatConverter.ConvertTo((AudioFileMetadataFormat) value, destinationType);
	}


	protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
	{
		if (disposing)
		{
			this.Cleanup();
		}
	}


	public void Dispose()
	{
		this.Dispose(true);
		System.GC.SuppressFinalize(this);
	}
	}


}
