/*
 * Defines a TypeConverter for audio metadata formats and three copyable data holders:
 * CueSheetTrack, CueSheet and Picture. The converter accepts six concrete AudioFileMetadataFormat
 * types and passes the actual work to AudioFileMetadataFormatConverter.ConvertTo. Each holder
 * deep-copies another instance through op_Assign. The copy constructors of CueSheetTrack and
 * CueSheet allocate their buffers and lists first, because op_Assign fills those existing objects
 * rather than replacing them. CueSheet copies its tracks through the CueSheetTrack copy
 * constructor, so a copied sheet shares no track or index objects with its source.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

// Class AudioFileMetadataFormatFlacTypeConverter
namespace cylerel.Io.Metadata
{
    using System.ComponentModel;
    using System.Globalization;

    /// <summary>
    /// ConvertFrom always targets AudioFileMetadataFormatFlac, while ConvertTo passes on whatever
    /// destination type the caller asks for.
    /// </summary>
    public class AudioFileMetadataFormatFlacTypeConverter : TypeConverter, IDisposable
    { // Converts AudioFileMetadataFormat to AudioFileMetadataFormatFlac
        // Constructors
        public AudioFileMetadataFormatFlacTypeConverter() { }

        // Methods

        private void ReleaseResources()
        {
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Only these six exact types are recognised here; any other type, including a
            // subclass, is left to the base TypeConverter.
            if (sourceType == typeof(AudioFileMetadataFormatAiff)
                || sourceType == typeof(AudioFileMetadataFormatFlac)
                || sourceType == typeof(AudioFileMetadataFormatId3v1)
                || sourceType == typeof(AudioFileMetadataFormatId3v2)
                || sourceType == typeof(AudioFileMetadataFormatVorbis)
                || sourceType == typeof(AudioFileMetadataFormatWave))
            {
                return true;
            }
            return base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(AudioFileMetadataFormatAiff)
                || destinationType == typeof(AudioFileMetadataFormatFlac)
                || destinationType == typeof(AudioFileMetadataFormatId3v1)
                || destinationType == typeof(AudioFileMetadataFormatId3v2)
                || destinationType == typeof(AudioFileMetadataFormatVorbis)
                || destinationType == typeof(AudioFileMetadataFormatWave))
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }

        /// <summary>
        /// A null value, or a value that is not an AudioFileMetadataFormat, returns null instead of
        /// throwing; context and culture are not used.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value == null)
            {
                return null;
            }
            // The check uses the runtime type with IsAssignableFrom, so subclasses of
            // AudioFileMetadataFormat pass even though CanConvertFrom lists only six exact types.
            if (!typeof(AudioFileMetadataFormat).IsAssignableFrom(value.GetType()))
            {
                return null;
            }
            return AudioFileMetadataFormatConverter.ConvertTo((AudioFileMetadataFormat)value, typeof(AudioFileMetadataFormatFlac));
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value == null)
            {
                return null;
            }
            if (!typeof(AudioFileMetadataFormat).IsAssignableFrom(value.GetType()))
            {
                return null;
            }
            // destinationType is not checked against CanConvertTo here; it goes straight to
            // AudioFileMetadataFormatConverter.ConvertTo.
            return AudioFileMetadataFormatConverter.ConvertTo((AudioFileMetadataFormat)value, destinationType);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // ReleaseResources is empty, so disposing the converter has no effect beyond the
                // GC call.
                ReleaseResources();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}

namespace cylerel.Io.Metadata
{
    /// <summary>
    /// Holds one track's offset, number, 13-byte ISRC buffer, type, pre-emphasis byte and its list
    /// of indices.
    /// </summary>
    public class CueSheetTrack : IDisposable
    {
        // Fields
        private UInt64 offset;
        private Byte number;
        private Byte[] isrc;
        private Byte type;
        private Byte preEmphasis;
        private List<CueSheetTrackIndex> indices;

        // Constructors
        public CueSheetTrack(CueSheetTrack other)
        {
            // The list and buffer must exist before op_Assign, which clears and fills them in
            // place.
            indices = new List<CueSheetTrackIndex>();
            // op_Assign copies into this buffer with CopyTo, which throws ArgumentException if the
            // source array is longer than 13 bytes.
            isrc = new Byte[13];
            op_Assign(other);
        }

        public CueSheetTrack()
        {
            indices = new List<CueSheetTrackIndex>();
            isrc = new Byte[13];
        }

        // Methods
        [SpecialName]
        public CueSheetTrack op_Assign(CueSheetTrack rhs)
        {
            // Without this guard, assigning a track to itself would clear indices and then iterate
            // that same empty list, so the track would lose every index.
            if (!ReferenceEquals(this, rhs))
            {
                offset = rhs.offset;
                number = rhs.number;
                // The bytes are copied into this track's own buffer, so later edits to the
                // source's ISRC bytes do not show up here.
                rhs.isrc.CopyTo(isrc, 0);
                type = rhs.type;
                preEmphasis = rhs.preEmphasis;
                indices.Clear();
                foreach (CueSheetTrackIndex index in rhs.indices)
                {
                    // Each index is duplicated with its copy constructor, so the two tracks never
                    // share index objects.
                    indices.Add(new CueSheetTrackIndex(index));
                }
            }
            // Returning this allows op_Assign calls to be chained.
            return this;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only the index list is dropped; after this, op_Assign on this instance would
                // fail at indices.Clear.
                indices = null;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        // Properties
        public UInt64 Offset { get { return offset; } set { offset = value; } }
        public Byte Number { get { return number; } set { number = value; } }
        /// <summary>
        /// The setter stores the caller's array by reference; if it is shorter than 13 bytes, a
        /// later op_Assign into this track from a track with a full buffer throws.
        /// </summary>
        public Byte[] Isrc { get { return isrc; } set { isrc = value; } }
        public Byte Type { get { return type; } set { type = value; } }
        public Byte PreEmphasis { get { return preEmphasis; } set { preEmphasis = value; } }
        /// <summary>
        /// The getter exposes the live list, so callers can add or remove indices directly.
        /// </summary>
        public List<CueSheetTrackIndex> Indices { get { return indices; } set { indices = value; } }
    }
}

namespace cylerel.Io.Metadata
{
    /// <summary>
    /// Holds a 129-byte catalogue number buffer, the lead-in, a CD flag and the ordered list of
    /// tracks.
    /// </summary>
    public class CueSheet : IDisposable
    {
        // Fields
        private Byte[] mediaCatalogueNumber;
        private UInt64 leadIn;
        private Boolean isCd;
        private List<CueSheetTrack> tracks;

        // Constructors
        public CueSheet(CueSheet other)
        {
            // The fixed 129-byte size sets the longest source buffer that op_Assign can copy in.
            mediaCatalogueNumber = new Byte[129];
            tracks = new List<CueSheetTrack>();
            op_Assign(other);
        }

        public CueSheet()
        {
            mediaCatalogueNumber = new Byte[129];
            tracks = new List<CueSheetTrack>();
        }

        // Methods
        [SpecialName]
        public CueSheet op_Assign(CueSheet rhs)
        {
            // The same self-assignment guard as CueSheetTrack; without it, tracks.Clear would
            // empty the list before it is copied.
            if (!ReferenceEquals(this, rhs))
            {
                rhs.mediaCatalogueNumber.CopyTo(mediaCatalogueNumber, 0);
                leadIn = rhs.leadIn;
                isCd = rhs.isCd;
                tracks.Clear();
                foreach (CueSheetTrack track in rhs.tracks)
                {
                    // Each track copy also copies its indices, so the whole sheet, track and index
                    // tree is duplicated.
                    tracks.Add(new CueSheetTrack(track));
                }
            }
            return this;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Both references become null, so this sheet cannot be used as an op_Assign target
                // after Dispose.
                mediaCatalogueNumber = null;
                tracks = null;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        // Properties
        public Byte[] MediaCatalogueNumber { get { return mediaCatalogueNumber; } set { mediaCatalogueNumber = value; } }
        public UInt64 LeadIn { get { return leadIn; } set { leadIn = value; } }
        public Boolean IsCd { get { return isCd; } set { isCd = value; } }
        public List<CueSheetTrack> Tracks { get { return tracks; } set { tracks = value; } }
    }
}

namespace cylerel.Io.Metadata
{
    public class Picture : IDisposable
    {
        // Fields
        private Int32 type;
        private String mimeType;
        private Byte[] description;
        private UInt32 width;
        private UInt32 height;
        private UInt32 depth;
        private UInt32 colors;
        private Byte[] data;

        // Constructors
        public Picture(Picture other)
        {
            // No buffers are set up first, because CopyBytes allocates new arrays sized to the
            // source.
            op_Assign(other);
        }

        public Picture()
        {
        }

        // Methods
        [SpecialName]
        public Picture op_Assign(Picture rhs)
        {
            if (!ReferenceEquals(this, rhs))
            {
                type = rhs.type;
                // Strings are immutable, so sharing the reference cannot let one picture change
                // the other's MIME type.
                mimeType = rhs.mimeType;
                description = CopyBytes(rhs.description);
                width = rhs.width;
                height = rhs.height;
                depth = rhs.depth;
                colors = rhs.colors;
                data = CopyBytes(rhs.data);
            }
            return this;
        }

        /// <summary>
        /// A null source stays null, and any other source gets a new array of the same length; for
        /// example, a 3-byte source gives a fresh 3-byte copy.
        /// </summary>
        private static Byte[] CopyBytes(Byte[] source)
        {
            if (source == null)
            {
                return null;
            }
            Byte[] copy = new Byte[source.Length];
            source.CopyTo(copy, 0);
            return copy;
        }

        /// <summary>
        /// Nothing is released; all fields are left as they are.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        // Properties
        public Int32 Type { get { return type; } set { type = value; } }
        public String MimeType { get { return mimeType; } set { mimeType = value; } }
        public Byte[] Description { get { return description; } set { description = value; } }
        public UInt32 Width { get { return width; } set { width = value; } }
        public UInt32 Height { get { return height; } set { height = value; } }
        public UInt32 Depth { get { return depth; } set { depth = value; } }
        public UInt32 Colors { get { return colors; } set { colors = value; } }
        public Byte[] Data { get { return data; } set { data = value; } }
    }
}
