/*
 * Holds the fields of an ID3v1 tag and moves them between memory, a 128-byte block on a stream,
 * and the library's generic metadata form. LoadMetadata and SaveMetadata use the same field order
 * and widths: "TAG", 30, 30, 30, 4, 30, then one genre byte. Four static helpers turn text fields
 * to and from zero-padded ASCII, and genre names to and from their table index. Validate enforces
 * the same width limits before anything is written. SetUsingGenericMetadataFormat and
 * GetAsGenericMetadataFormat map the shared properties to and from a generic format, but not the
 * genre.
 */
namespace cylerel.Io.Metadata {

[ System.ComponentModel.TypeConverterAttribute ( typeof ( AudioFileMetadataFormatId3v1TypeConverter ) ) ]
public class AudioFileMetadataFormatId3v1 : AudioFileMetadataFormat, System.IDisposable
{
	#region Private Fields

	/// <summary>
	/// Each text field holds the decoded string without padding; the constructors and Reset start
	/// every field at "" so length checks never see null.
	/// </summary>
	private string m_artist;
	private string m_title;
	private string m_album;
	private string m_year;
	private string m_comment;
	/// <summary>
	/// Holds the genre name, not its numeric id; the id is worked out only when the tag is read or
	/// written.
	/// </summary>
	private string m_currentGenre;

	private static readonly byte[] Tag;
	/// <summary>
	/// A genre's position in this table is its on-disk id byte, so reordering entries would change
	/// how existing tags are read.
	/// </summary>
	private static readonly string[] m_genres;

	#endregion

	#region Public Properties

	public string Artist {
		get {
			return m_artist;
		}
		set {
			m_artist = value;
		}
	}

	public string Title {
		get {
			return m_title;
		}
		set {
			m_title = value;
		}
	}

	public string Album {
		get {
			return m_album;
		}
		set {
			m_album = value;
		}
	}

	public string Year {
		get {
			return m_year;
		}
		set {
			m_year = value;
		}
	}

	public string Comment {
		get {
			return m_comment;
		}
		set {
			m_comment = value;
		}
	}

	public string Genre {
		get {
			return m_currentGenre;
		}
		set {
			m_currentGenre = value;
		}
	}

	public override AudioFileMetadataFormatType Type {
		get {
			return AudioFileMetadataFormatType.Id3v1;
		}
	}

	#endregion

	#region Operators

	/// <summary>
	/// Copies all six fields from rhs, except when rhs is this same instance. The exact runtime
	/// type must match, so a subclass instance is rejected.
	/// </summary>
	[ System.Runtime.CompilerServices.SpecialName ]
	public override AudioFileMetadataFormat op_Assign ( AudioFileMetadataFormat rhs )
	{
		if ( ( object ) this != ( object ) rhs ) {
			if ( rhs.GetType() != typeof ( AudioFileMetadataFormatId3v1 ) ) {
				throw new System.ArgumentNullException ( "AudioFileMetadataFormatId3v1::operator= - rhs must be a AudioFileMetadataFormatId3v1" );
			}

			var metadataId3v1 = ( AudioFileMetadataFormatId3v1 ) rhs;

			m_artist = metadataId3v1.m_artist;
			m_title = metadataId3v1.m_title;
			m_album = metadataId3v1.m_album;
			m_year = metadataId3v1.m_year;
			m_comment = metadataId3v1.m_comment;
			m_currentGenre = metadataId3v1.m_currentGenre;
		}
		return this;
	}

	#endregion

	#region Public Methods

	/// <summary>
	/// The fields are set to "" first, then overwritten by op_Assign from copy.
	/// </summary>
	public AudioFileMetadataFormatId3v1 ( AudioFileMetadataFormatId3v1 copy ) : base ( copy )
	{
		m_title = "";
		m_artist = "";
		m_album = "";
		m_year = "";
		m_comment = "";
		m_currentGenre = "";

		op_Assign ( copy );
	}

	public AudioFileMetadataFormatId3v1() : base()
	{
		m_title = "";
		m_artist = "";
		m_album = "";
		m_year = "";
		m_comment = "";
		m_currentGenre = "";
	}

	public override void Reset()
	{
		m_title = "";
		m_artist = "";
		m_album = "";
		m_year = "";
		m_comment = "";
		m_currentGenre = "";
	}

	/// <summary>
	/// Reads one 128-byte ID3v1 block from the current stream position. If the first three bytes
	/// are not "TAG", the position is moved back three bytes and the fields are left as they were.
	/// </summary>
	public override void LoadMetadata ( System.IO.Stream stream )
	{
		var reader = new System.IO.BinaryReader ( stream );

		var tagBytes = reader.ReadBytes ( 3 );

		if ( tagBytes[ 0 ] == Tag[ 0 ]
		  && tagBytes[ 1 ] == Tag[ 1 ]
		  && tagBytes[ 2 ] == Tag[ 2 ] ) {

			var titleBytes = reader.ReadBytes ( 30 );
			m_title = BytesToString ( titleBytes );

			var artistBytes = reader.ReadBytes ( 30 );
			m_artist = BytesToString ( artistBytes );

			var albumBytes = reader.ReadBytes ( 30 );
			m_album = BytesToString ( albumBytes );

			var yearBytes = reader.ReadBytes ( 4 );
			m_year = BytesToString ( yearBytes );

			var commentBytes = reader.ReadBytes ( 30 );
			m_comment = BytesToString ( commentBytes );

			var genreIdBytes = reader.ReadBytes ( 1 );
			m_currentGenre = GenreIdToString ( genreIdBytes );
		}
		else {
			// Undoes the three-byte read so the caller's position is unchanged when no tag is
			// present.
			stream.Seek ( - ( long ) 3, System.IO.SeekOrigin.Current );
		}

	}

	/// <summary>
	/// Writes exactly 128 bytes (3 + 30 + 30 + 30 + 4 + 30 + 1) when Validate passes, and nothing
	/// at all when it fails.
	/// </summary>
	public override void SaveMetadata ( System.IO.Stream stream, AudioFileInfo fileInfo )
	{
		if ( Validate() == true ) {

			var writer = new System.IO.BinaryWriter ( stream );

			writer.Write ( Tag );

			var titleBytes = StringToBytes ( m_title, 30 );
			writer.Write ( titleBytes );

			var artistBytes = StringToBytes ( m_artist, 30 );
			writer.Write ( artistBytes );

			var albumBytes = StringToBytes ( m_album, 30 );
			writer.Write ( albumBytes );

			var yearBytes = StringToBytes ( m_year, 4 );
			writer.Write ( yearBytes );

			var commentBytes = StringToBytes ( m_comment, 30 );
			writer.Write ( commentBytes );

			// A genre that is empty or not in the table is written as 0xFF.
			var genreIdBytes = StringToGenreId ( m_currentGenre );
			writer.Write ( genreIdBytes );

		}

	}

	/// <summary>
	/// Cuts each value to its field width, for example a 7-character date "2004-05" becomes "2004".
	/// The genre is left unchanged.
	/// </summary>
	public override void SetMetadataSimple ( string artist, string title, string album, string date, string comment, int rootNote )
	{
		m_artist = artist;
		if ( artist.Length > 30 ) {
			m_artist = m_artist.Substring ( 0, 30 );
		}

		m_title = title;
		if ( title.Length > 30 ) {
			m_title = m_title.Substring ( 0, 30 );
		}

		m_album = album;
		if ( album.Length > 30 ) {
			m_album = m_album.Substring ( 0, 30 );
		}

		m_year = date;
		if ( date.Length > 4 ) {
			m_year = m_year.Substring ( 0, 4 );
		}

		m_comment = comment;
		if ( comment.Length > 30 ) {
			m_comment = m_comment.Substring ( 0, 30 );
		}
	}

	/// <summary>
	/// Checks only that each field fits its on-disk width and that the genre is empty or an exact,
	/// case-sensitive entry of the table.
	/// </summary>
	[ return: System.Runtime.InteropServices.MarshalAs ( System.Runtime.InteropServices.UnmanagedType.U1 ) ]
	public override bool Validate()
	{
		if ( m_title.Length > 30 ) {
			return false;
		}

		if ( m_artist.Length > 30 ) {
			return false;
		}

		if ( m_album.Length > 30 ) {
			return false;
		}

		if ( m_year.Length > 4 ) {
			return false;
		}

		if ( m_comment.Length > 30 ) {
			return false;
		}

		if ( m_currentGenre != "" ) {
			var genres = m_genres;
			if ( ! ( ( System.Collections.Generic.IList<string> ) genres ).Contains ( m_currentGenre ) ) {
				return false;
			}
		}

		return true;
	}

	#endregion

	#region Constructors and Destructors

	static AudioFileMetadataFormatId3v1()
	{
		// The three-byte marker that opens every block this class reads or writes.
		Tag = new byte[] { ( byte ) 'T', ( byte ) 'A', ( byte ) 'G' };

		m_genres = new string[] {
			"Blues",
			"Classic Rock",
			"Country",
			"Dance",
			"Disco",
			"Funk",
			"Grunge",
			"Hip-Hop",
			"Jazz",
			"Metal",
			"New Age",
			"Oldies",
			"Other",
			"Pop",
			"R&B",
			"Rap",
			"Reggae",
			"Rock",
			"Techno",
			"Industrial",
			"Alternative",
			"Ska",
			"Death Metal",
			"Pranks",
			"Soundtrack",
			"Euro-Techno",
			"Ambient",
			"Trip-Hop",
			"Vocal",
			"Jazz+Funk",
			"Fusion",
			"Trance",
			"Classical",
			"Instrumental",
			"Acid",
			"House",
			"Game",
			"Sound Clip",
			"Gospel",
			"Noise",
			"AlternRock",
			"Bass",
			"Soul",
			"Punk",
			"Space",
			"Meditative",
			"Instrumental Pop",
			"Instrumental Rock",
			"Ethnic",
			"Gothic",
			"Darkwave",
			"Techno-Industrial",
			"Electronic",
			"Pop-Folk",
			"Eurodance",
			"Dream",
			"Southern Rock",
			"Comedy",
			"Cult",
			"Gangsta",
			"Top 40",
			"Christian Rap",
			"Pop/Funk",
			"Jungle",
			"Native American",
			"Cabaret",
			"New Wave",
			"Psychadelic",
			"Rave",
			"Showtunes",
			"Trailer",
			"Lo-Fi",
			"Tribal",
			"Acid Punk",
			"Acid Jazz",
			"Polka",
			"Retro",
			"Musical",
			"Rock & Roll",
			"Hard Rock",
			"Folk",
			"Folk-Rock",
			"National Folk",
			"Swing",
			"Fast Fusion",
			"Bebob",
			"Latin",
			"Revival",
			"Celtic",
			"Bluegrass",
			"Avantgarde",
			"Gothic Rock",
			"Progressive Rock",
			"Psychedelic Rock",
			"Symphonic Rock",
			"Slow Rock",
			"Big Band",
			"Chorus",
			"Easy Listening",
			"Acoustic",
			"Humour",
			"Speech",
			"Chanson",
			"Opera",
			"Chamber Music",
			"Sonata",
			"Symphony",
			"Booty Bass",
			"Primus",
			"Porn Groove",
			"Satire",
			"Slow Jam",
			"Club",
			"Tango",
			"Samba",
			"Folklore",
			"Ballad",
			"Power Ballad",
			"Rhythmic Soul",
			"Freestyle",
			"Duet",
			"Punk Rock",
			"Drum Solo",
			"A capella",
			"Euro-House",
			"Dance Hall",
			"Goa",
			"Drum & Bass",
			"Club-House",
			"Hardcore",
			"Terror",
			"Indie",
			"BritPop",
			"Negerpunk",
			"Polsk Punk",
			"Beat",
			"Christian Gangsta Rap",
			"Heavy Metal",
			"Black Metal",
			"Crossover",
			"Contemporary Christian",
			"Christian Rock",
			"Merengue",
			"Salsa",
			"Thrash Metal",
			"Anime",
			"Jpop",
			"Synthpop"
		};
	}

	/// <summary>
	/// There are no resources to release, so disposing has no effect beyond following the standard
	/// pattern.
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

	#region Public Static Methods

	/// <summary>
	/// Decodes the bytes up to the first zero byte as ASCII. For example, 'A','b',0,0 gives "Ab". A
	/// buffer with no zero byte is decoded in full.
	/// </summary>
	public static string BytesToString ( byte[] bytes )
	{
		if ( bytes == null ) {
			throw new System.ArgumentNullException ( "AudioFileMetadataFormatId3v1::BytesToString: bytes cannot be null." );
		}

		if ( bytes.Length == 0 ) {
			return "";
		}

		var asciiEncoding = new System.Text.ASCIIEncoding();

		int index = 0;

		uint byteCount = ( uint ) bytes.Length;

		if ( 0 < byteCount ) {
			// The scan stops either at a zero byte or at the end of the array, whichever comes
			// first.
			while ( bytes[ index ] != 0 ) {
				index = index + 1;
				if ( index >= byteCount ) {
					break;
				}
			}
		}

		return asciiEncoding.GetString ( bytes, 0, index );
	}

	/// <summary>
	/// Returns an array of exactly requiredLength bytes. Longer strings are cut off, and shorter
	/// ones are padded with zeros. For example, "Rock" with a length of 4 fills all four bytes and
	/// leaves no terminator. ASCIIEncoding replaces characters outside ASCII with '?'.
	/// </summary>
	public static byte[] StringToBytes ( string @string, int requiredLength )
	{
		if ( @string == null ) {
			throw new System.ArgumentNullException ( "AudioFileMetadataFormatId3v1::StringToBytes: string cannot be null." );
		}

		if ( requiredLength <= 0 ) {
			throw new System.ArgumentNullException ( "AudioFileMetadataFormatId3v1::StringToBytes: requiredLength must be a positive number." );
		}

		int counter;
		var bytes = new byte[ requiredLength ];

		var encoding = new System.Text.ASCIIEncoding();
		var bytesFromString = encoding.GetBytes ( @string );

		counter = 0;

		uint uint32 = ( uint ) requiredLength;

		if ( 0 < uint32 ) {
			do {
				// Bytes past the end of the encoded string are filled with zero, which is the
				// terminator BytesToString looks for.
				if ( counter < bytesFromString.Length ) {
					bytes[ counter ] = bytesFromString[ counter ];
				}
				else {
					bytes[ counter ] = ( byte ) 0;
				}
				counter = counter + 1;
			} while ( counter < uint32 );
		}

		return bytes;
	}

	/// <summary>
	/// Maps the first byte to its table entry. A byte beyond the table's end, such as 0xFF, maps to
	/// "".
	/// </summary>
	public static string GenreIdToString ( byte[] bytes )
	{
		if ( bytes == null ) {
			throw new System.ArgumentNullException ( "AudioFileMetadataFormatId3v1::BytesToString: bytes cannot be null." );
		}

		if ( bytes.Length == 0 ) {
			return "";
		}

		var genreId = ( int ) bytes[ 0 ];

		if ( genreId < m_genres.Length ) {
			var genres = m_genres;
			return genres[ genreId ];
		}

		return "";
	}

	/// <summary>
	/// Finds the name by a linear, case-sensitive search. If nothing matches, including "", the
	/// result is 0xFF.
	/// </summary>
	public static byte[] StringToGenreId ( string @string )
	{
		if ( @string == null ) {
			throw new System.ArgumentNullException ( "AudioFileMetadataFormatId3v1::StringToBytes: string cannot be null." );
		}

		var bytes = new byte[ 1 ];
		bytes[ 0 ] = 0xff;

		int index = 0;

		var genres = m_genres;

		while ( index < genres.Length ) {
			if ( genres[ index ] == @string ) {
				bytes[ 0 ] = ( byte ) index;
				break;
			}
			index = index + 1;
		}

		return bytes;
	}

	#endregion

	#region Private Protected Internal Methods

	/// <summary>
	/// Copies Artist, Title, Album, Date and Comment from another format, setting "" for each one
	/// the source reports as not set. The genre is not touched.
	/// </summary>
	internal override void SetUsingGenericMetadataFormat ( AudioFileMetadataFormat genericMetadataFormat )
	{
		var state = PropertySetState.NotSet;

		// The source type is identified by its class name. This choice decides both how the date
		// is shortened and whether the comment is copied.
		bool isGenericMp3 = genericMetadataFormat.GetType().Name == "AudioFileMetadataFormatGenericMp3";

		var artist = ( string ) genericMetadataFormat.GetPropertyValue ( "Artist", ref state );
		if ( state == PropertySetState.IsSet ) {
			m_artist = artist;
		}
		else {
			m_artist = "";
		}

		var title = ( string ) genericMetadataFormat.GetPropertyValue ( "Title", ref state );
		if ( state == PropertySetState.IsSet ) {
			m_title = title;
		}
		else {
			m_title = "";
		}

		var album = ( string ) genericMetadataFormat.GetPropertyValue ( "Album", ref state );
		if ( state == PropertySetState.IsSet ) {
			m_album = album;
		}
		else {
			m_album = "";
		}

		var date = ( string ) genericMetadataFormat.GetPropertyValue ( "Date", ref state );
		if ( state == PropertySetState.IsSet ) {
			// For a generic MP3 source, a date such as "2004-05-01" is cut to "2004". Other
			// sources keep the full date, which can then fail Validate's four-character limit.
			if ( date.Length >= 4 && isGenericMp3 ) {
				m_year = date.Substring ( 0, 4 );
			}
			else {
				m_year = date;
			}
		}
		else {
			m_year = "";
		}

		if ( isGenericMp3 ) {
			m_comment = "";
		}
		else {
			var comment = ( string ) genericMetadataFormat.GetPropertyValue ( "Comment", ref state );
			if ( state == PropertySetState.IsSet ) {
				m_comment = comment;
			}
			else {
				m_comment = "";
			}
		}
	}

	/// <summary>
	/// Starts from the default generic MP3 format and fills each property that format defines. A
	/// property is marked IsSet only when its field is non-empty. The genre is not exported.
	/// </summary>
	internal override AudioFileMetadataFormat GetAsGenericMetadataFormat()
	{
		var genericFormat = AudioFileMp3.GenerateDefaultGenericMetadataFormat();

		if ( genericFormat.PropertyExists ( "Artist" ) == true ) {
			var state = m_artist != "" ? PropertySetState.IsSet : PropertySetState.NotSet;
			genericFormat.SetPropertyValue ( "Artist", m_artist, state );
		}

		if ( genericFormat.PropertyExists ( "Title" ) == true ) {
			var state = m_title != "" ? PropertySetState.IsSet : PropertySetState.NotSet;
			genericFormat.SetPropertyValue ( "Title", m_title, state );
		}

		if ( genericFormat.PropertyExists ( "Album" ) == true ) {
			var state = m_album != "" ? PropertySetState.IsSet : PropertySetState.NotSet;
			genericFormat.SetPropertyValue ( "Album", m_album, state );
		}

		if ( genericFormat.PropertyExists ( "Date" ) == true ) {
			var state = m_year != "" ? PropertySetState.IsSet : PropertySetState.NotSet;
			genericFormat.SetPropertyValue ( "Date", m_year, state );
		}

		if ( genericFormat.PropertyExists ( "Comment" ) == true ) {
			var state = m_comment != "" ? PropertySetState.IsSet : PropertySetState.NotSet;
			genericFormat.SetPropertyValue ( "Comment", m_comment, state );
		}

		return genericFormat;
	}

	#endregion
}

}
