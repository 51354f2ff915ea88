/*
 * Type converter that reports conversion to and from six metadata format classes (AIFF, FLAC,
 * ID3v1, ID3v2, Vorbis and Wave) and hands the actual conversion to
 * AudioFileMetadataFormatConverter.ConvertTo. ConvertFrom always targets the Wave format, while
 * ConvertTo targets whichever destination type it is given. Disposal runs ReleaseResources, which
 * has nothing to release.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.InteropServices;

namespace cylerel.Io.Metadata
{
    public class AudioFileMetadataFormatWaveTypeConverter : TypeConverter, IDisposable
    {
        public AudioFileMetadataFormatWaveTypeConverter()
        {
        }

        private void ReleaseResources()
        {
        }

        /// <summary>
        /// Answers true for any of the six format types; every other source type falls back to the
        /// base TypeConverter answer.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (((sourceType != typeof(AudioFileMetadataFormatAiff)) &&
                (sourceType != typeof(AudioFileMetadataFormatFlac))) &&
                ((sourceType != typeof(AudioFileMetadataFormatId3v1)) &&
                (((sourceType != typeof(AudioFileMetadataFormatId3v2)) && (sourceType != typeof(AudioFileMetadataFormatVorbis))) &&
                (sourceType != typeof(AudioFileMetadataFormatWave)))))
            {
                return base.CanConvertFrom(context, sourceType);
            }
            return true;
        }

        /// <summary>
        /// Same six-type test as CanConvertFrom, applied to the destination type.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (((destinationType != typeof(AudioFileMetadataFormatAiff)) &&
                (destinationType != typeof(AudioFileMetadataFormatFlac))) &&
                ((destinationType != typeof(AudioFileMetadataFormatId3v1)) &&
                (((destinationType != typeof(AudioFileMetadataFormatId3v2)) && (destinationType != typeof(AudioFileMetadataFormatVorbis))) &&
                (destinationType != typeof(AudioFileMetadataFormatWave)))))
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
            // Returns null when the value's runtime type is AudioFileMetadataFormat itself or one
            // of its base types; only values of derived types reach the conversion, and a value
            // outside that hierarchy makes the cast throw.
            if (value.GetType().IsAssignableFrom(typeof(AudioFileMetadataFormat)))
            {
                return null;
            }
            return AudioFileMetadataFormatConverter.ConvertTo((AudioFileMetadataFormat) value, typeof(AudioFileMetadataFormatWave));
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
            // Unlike ConvertFrom, the target is the caller's destinationType, passed on without
            // being checked against CanConvertTo.
            return AudioFileMetadataFormatConverter.ConvertTo((AudioFileMetadataFormat) value, destinationType);
        }

        /// <summary>
        /// Virtual so a subclass can extend cleanup; ReleaseResources runs only for an explicit
        /// Dispose call.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.ReleaseResources();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
