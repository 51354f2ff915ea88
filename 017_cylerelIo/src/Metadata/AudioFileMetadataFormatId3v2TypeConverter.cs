/*
 * A TypeConverter for the ID3v2 format that reports conversion support for the six metadata format
 * types, in both directions. It hands the actual work to
 * AudioFileMetadataFormatConverter.ConvertTo. Any other type is passed to the base TypeConverter.
 * Null values and values that are not AudioFileMetadataFormat instances convert to null rather
 * than throwing. The context and culture arguments are ignored.
 */
namespace cylerel.Io.Metadata {

public class AudioFileMetadataFormatId3v2TypeConverter : System.ComponentModel.TypeConverter, System.IDisposable
{
	#region Public Methods

	[ return: System.Runtime.InteropServices.MarshalAs ( System.Runtime.InteropServices.UnmanagedType.U1 ) ]
	public override bool CanConvertFrom ( System.ComponentModel.ITypeDescriptorContext context, System.Type sourceType )
	{
		// Only these exact types are accepted here; all other source types are decided by the base
		// class.
		if ( sourceType != typeof ( AudioFileMetadataFormatAiff )
		  && sourceType != typeof ( AudioFileMetadataFormatFlac )
		  && sourceType != typeof ( AudioFileMetadataFormatId3v1 )
		  && sourceType != typeof ( AudioFileMetadataFormatId3v2 )
		  && sourceType != typeof ( AudioFileMetadataFormatVorbis )
		  && sourceType != typeof ( AudioFileMetadataFormatWave ) ) {
			return base.CanConvertFrom ( context, sourceType );
		}

		return true;
	}

	[ return: System.Runtime.InteropServices.MarshalAs ( System.Runtime.InteropServices.UnmanagedType.U1 ) ]
	public override bool CanConvertTo ( System.ComponentModel.ITypeDescriptorContext context, System.Type destinationType )
	{
		if ( destinationType != typeof ( AudioFileMetadataFormatAiff )
		  && destinationType != typeof ( AudioFileMetadataFormatFlac )
		  && destinationType != typeof ( AudioFileMetadataFormatId3v1 )
		  && destinationType != typeof ( AudioFileMetadataFormatId3v2 )
		  && destinationType != typeof ( AudioFileMetadataFormatVorbis )
		  && destinationType != typeof ( AudioFileMetadataFormatWave ) ) {

			return base.CanConvertTo ( context, destinationType );
		}

		return true;
	}

	/// <summary>
	/// Always targets AudioFileMetadataFormatId3v2, whatever the concrete type of the incoming
	/// format.
	/// </summary>
	public override object ConvertFrom ( System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value )
	{
		if ( value == null ) {
			return null;
		}

		if ( typeof ( AudioFileMetadataFormat ).IsAssignableFrom ( value.GetType() ) == false ) {
			return null;
		}

		return AudioFileMetadataFormatConverter.ConvertTo ( ( AudioFileMetadataFormat ) value, typeof ( AudioFileMetadataFormatId3v2 ) );
	}

	/// <summary>
	/// Unlike ConvertFrom, this passes along the caller's destinationType. For a non-null
	/// AudioFileMetadataFormat value, that type is not checked against the list in CanConvertTo
	/// before the call.
	/// </summary>
	public override object ConvertTo ( System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, System.Type destinationType )
	{
		if ( value == null ) {
			return null;
		}

		if ( typeof ( AudioFileMetadataFormat ).IsAssignableFrom ( value.GetType() ) == false ) {
			return null;
		}

		return AudioFileMetadataFormatConverter.ConvertTo ( ( AudioFileMetadataFormat ) value, destinationType );
	}

	#endregion

	#region Constructors and Destructors

	public AudioFileMetadataFormatId3v2TypeConverter()
	{
	}

	/// <summary>
	/// There are no resources to release, so disposing only follows the standard pattern.
	/// </summary>
	protected virtual void Dispose ( [ System.Runtime.InteropServices.MarshalAs ( System.Runtime.InteropServices.UnmanagedType.U1 ) ] bool disposing )
	{
		if ( disposing ) {
			ReleaseManagedResources();
		}
	}

	public void Dispose()
	{
		Dispose ( true );
		System.GC.SuppressFinalize ( this );
	}

	void ReleaseManagedResources()
	{
	}

	#endregion
}

}
