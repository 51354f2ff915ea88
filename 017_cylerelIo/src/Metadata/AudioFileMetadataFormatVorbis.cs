/*
 * Reads and writes Vorbis comments, a vendor string plus KEY=value pairs, in two kinds of file. In
 * FLAC files they live in the VORBIS_COMMENT block, handled through the FLAC format's ReadBlocks
 * and WriteBlocks; in Ogg Vorbis files they are the second header packet. LoadMetadata and
 * SaveMetadata try FLAC first and fall back to Ogg, where OggPages, OggPackets, WriteOggPages and
 * SetOggChecksum split, rebuild and re-checksum the pages around a new comment header. GetComment
 * and SetComment are where entries are looked up, replaced or removed, and the generic-format and
 * simple setters all go through them. The file also holds the type converter and the key/value
 * entry class.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;

namespace cylerel.Io.Metadata
{
	public class AudioFileMetadataFormatVorbisTypeConverter: TypeConverter, System.IDisposable
	{
	public AudioFileMetadataFormatVorbisTypeConverter()
	{
	}


	private void Cleanup()
	{
	}


	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
	{
		// True for exactly the six listed format types; any other type gets TypeConverter's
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
		// Returns null only for a value whose runtime type is AudioFileMetadataFormat or a base of
		// it; derived formats go on to be converted to Vorbis.
		if (value.GetType().IsAssignableFrom(typeof(AudioFileMetadataFormat)))
		{
			return null;
		}
		return AudioFileMetadataFormatConverter.ConvertTo((AudioFileMetadataFormat) value, typeof(AudioFileMetadataFormatVorbis));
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


	/// <summary>
	/// One comment entry. The key and value are stored as given, with no check on case or on '='
	/// characters.
	/// </summary>
	public class AudioFileMetadataFormatVorbisComment
	{
	public AudioFileMetadataFormatVorbisComment(string key, string value)
	{
		this._mKey = key;
		this._mValue = value;
	}


	public string Key
	{
		get { return this._mKey; }
		set { this._mKey = value; }
	}


	public string Value
	{
		get { return this._mValue; }
		set { this._mValue = value; }
	}


	string _mKey;
	string _mValue;
	}


	[System.ComponentModel.TypeConverter(typeof(AudioFileMetadataFormatVorbisTypeConverter))]
	public class AudioFileMetadataFormatVorbis: AudioFileMetadataFormat, System.IDisposable
	{
	/// <summary>
	/// Used as the comment key under which generic user data is stored, base64-encoded.
	/// </summary>
	public const string CylerelUserDataDesc = "Cylerel Data Object";

	public const string ActorId = "ACTOR";
	public const string AlbumId = "ALBUM";
	public const string ArtistId = "ARTIST";
	public const string CommentId = "COMMENT";
	public const string ComposerId = "COMPOSER";
	public const string ContactId = "CONTACT";
	public const string CopyrightId = "COPYRIGHT";
	public const string CoverArtId = "COVERART";
	public const string CoverArtMimeId = "COVERARTMIME";
	public const string DateId = "DATE";
	public const string DescriptionId = "DESCRIPTION";
	public const string DirectorId = "DIRECTOR";
	public const string EncodedById = "ENCODED_BY";
	public const string EncodedUsingId = "ENCODED_USING";
	public const string GenreId = "GENRE";
	public const string IsrcId = "ISRC";
	public const string LicenseId = "LICENSE";
	public const string LocationId = "LOCATION";
	public const string OrganizationId = "ORGANIZATION";
	public const string PerformerId = "PERFORMER";
	public const string ProducerId = "PRODUCER";
	public const string ReplayAlbumGainId = "REPLAYGAIN_ALBUM_GAIN";
	public const string ReplayAlbumPeakId = "REPLAYGAIN_ALBUM_PEAK";
	public const string ReplayTrackGainId = "REPLAYGAIN_TRACK_GAIN";
	public const string ReplayTrackPeakId = "REPLAYGAIN_TRACK_PEAK";
	public const string TitleId = "TITLE";
	public const string TrackNumberId = "TRACKNUMBER";
	public const string VersionId = "VERSION";
	public static readonly string[] CommentIds = new string [28] {
  "ACTOR",
  "ALBUM",
  "ARTIST",
  "COMMENT",
  "COMPOSER",
  "CONTACT",
  "COPYRIGHT",
  "COVERART",
  "COVERARTMIME",
  "DATE",
  "DESCRIPTION",
  "DIRECTOR",
  "ENCODED_BY",
  "ENCODED_USING",
  "GENRE",
  "ISRC",
  "LICENSE",
  "LOCATION",
  "ORGANIZATION",
  "PERFORMER",
  "PRODUCER",
  "REPLAYGAIN_ALBUM_GAIN",
  "REPLAYGAIN_ALBUM_PEAK",
  "REPLAYGAIN_TRACK_GAIN",
  "REPLAYGAIN_TRACK_PEAK",
  "TITLE",
  "TRACKNUMBER",
  "VERSION"};

	/// <summary>
	/// A separate List holding the same 28 ids as CommentIds.
	/// </summary>
	public static readonly System.Collections.Generic.List<string> ValidCommentIds = new System.Collections.Generic.List<string>((System.Collections.Generic.IEnumerable<string>) AudioFileMetadataFormatVorbis.CommentIds);

	/// <summary>
	/// The fields are set first because op_Assign clears and refills _mComments.
	/// </summary>
	public AudioFileMetadataFormatVorbis(AudioFileMetadataFormatVorbis other)
	{
		this._mVendor = "";
		this._mComments = new System.Collections.Generic.List<AudioFileMetadataFormatVorbisComment>();
		this.op_Assign(other);
	}


	public AudioFileMetadataFormatVorbis()
	{
		this._mVendor = "";
		this._mComments = new System.Collections.Generic.List<AudioFileMetadataFormatVorbisComment>();
	}


	private void Cleanup()
	{
	}


	public string Vendor
	{
		get { return this._mVendor; }
		set { this._mVendor = value; }
	}


	public System.Collections.Generic.List<AudioFileMetadataFormatVorbisComment> Comments
	{
		get { return this._mComments; }
		set { this._mComments = value; }
	}


	/// <summary>
	/// Returns the value of the first entry whose key equals id exactly, case-sensitive. It returns
	/// "" when there is no match or the list is null, so an absent comment and an empty one look
	/// the same.
	/// </summary>
	public string GetComment(string id)
	{
		System.Collections.Generic.List<AudioFileMetadataFormatVorbisComment> comments;
		if ((comments = this._mComments) != null)
		{
			foreach (AudioFileMetadataFormatVorbisComment entry in comments)
			{
				if (entry.Key.Equals(id))
				{
					return entry.Value;
				}
			}
		}
		return "";
	}


	/// <summary>
	/// An empty comment deletes every entry with that key. A non-empty one replaces the value of
	/// the first match only, leaving later duplicates, or appends a new entry when nothing matches.
	/// A null comment is not treated as empty and is stored as the value.
	/// </summary>
	public void SetComment(string id, string comment)
	{
		bool removed = false;
		if (this._mComments != null)
		{
			if (comment == "")
			{
				// Walking backwards lets RemoveAt run without skipping the entry that slides into
				// the removed slot.
				for (int index = this._mComments.Count - 1; index >= 0; --index)
				{
					if (this._mComments[index].Key.Equals(id))
					{
						removed = true;
						this._mComments.RemoveAt(index);
					}
				}
			}
			else
			{
				foreach (AudioFileMetadataFormatVorbisComment entry in this._mComments)
				{
					if (entry.Key.Equals(id))
					{
						entry.Value = comment;
						return;
					}
				}
			}
			if (removed == true)
			{
				return;
			}
		}
		// An empty comment adds nothing here, so deleting a key that is absent does nothing. A
		// non-empty one reaches this point only when no entry matched, or when the list was null,
		// which is then created.
		if (comment != "")
		{
			if (this._mComments == null)
			{
				System.Collections.Generic.List<AudioFileMetadataFormatVorbisComment> comments = new System.Collections.Generic.List<AudioFileMetadataFormatVorbisComment>();
				this._mComments = comments;
			}
			this._mComments.Add(new AudioFileMetadataFormatVorbisComment(id, comment));
		}
	}


	[System.Runtime.CompilerServices.SpecialName]
	public override AudioFileMetadataFormat op_Assign(AudioFileMetadataFormat other)
	{
		if ((object)this != (object)other)
		{
			// An exact type match is required, and entries are copied into new objects so the two
			// instances share none.
			if (other.GetType() != typeof(AudioFileMetadataFormatVorbis))
			{
				throw new System.ArgumentNullException("AudioFileMetadataFormatVorbis::operator= - rhs must be a AudioFileMetadataFormatVorbis");
			}
			AudioFileMetadataFormatVorbis source = (AudioFileMetadataFormatVorbis) other;
			this._mVendor = source._mVendor;


			this._mComments.Clear();
			foreach (AudioFileMetadataFormatVorbisComment entry in source._mComments)
			{
				this._mComments.Add(new AudioFileMetadataFormatVorbisComment(entry.Key, entry.Value));
			}
		}
		return this;
	}


	public override void Reset()
	{
		this._mVendor = "";
		this._mComments.Clear();
	}


	/// <summary>
	/// Reads the vendor and the comments from the VORBIS_COMMENT block of a FLAC stream, or from
	/// the comment header (the second packet) of an Ogg Vorbis stream. The stream position is kept.
	/// </summary>
	public override void LoadMetadata(System.IO.Stream stream)
	{
		// The position is saved because both the FLAC and the Ogg readers seek to 0.
		long position = stream.Position;
		this.Reset();
		System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<int, byte[]>> blocks = AudioFileMetadataFormatFlac.ReadBlocks(stream, out long audioStart);
		// Every type-4 block is read, so entries from several VORBIS_COMMENT blocks accumulate.
		foreach (System.Collections.Generic.KeyValuePair<int, byte[]> block in blocks)
			if (block.Key == 4)
				this.ReadComments(block.Value, 0);
		// With no FLAC blocks, the stream is tried as Ogg. The second packet must start with type
		// byte 3, and its comments begin at offset 7, after that byte and the 6-byte "vorbis" tag;
		// the trailing framing byte is not checked.
		if (blocks.Count == 0)
		{
			byte[] file = ReadAll(stream);
			System.Collections.Generic.List<byte[]> packets = OggPackets(file, OggPages(file), 2, out int numPages);
			if (packets.Count == 2 && packets[1].Length > 7 && packets[1][0] == 3)
				this.ReadComments(packets[1], 7);
		}
		stream.Position = position;
	}


	/// <summary>
	/// Puts the comments into a finished FLAC or Ogg Vorbis stream in place of the ones it holds.
	/// FLAC gets one VORBIS_COMMENT block after STREAMINFO; Ogg gets a new comment header, and the
	/// pages after it are renumbered.
	/// </summary>
	public override void SaveMetadata(System.IO.Stream stream, AudioFileInfo fileInfo)
	{
		byte[] comments = this.WriteComments();
		// For FLAC, every existing VORBIS_COMMENT block is removed and this one placed after
		// STREAMINFO. WriteBlocks returns false for a non-FLAC stream, which then goes the Ogg
		// way.
		if (AudioFileMetadataFormatFlac.WriteBlocks(stream, type => type == 4, new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<int, byte[]>> { new System.Collections.Generic.KeyValuePair<int, byte[]>(4, comments) }))
			return;
		byte[] file = ReadAll(stream);
		System.Collections.Generic.List<int[]> pages = OggPages(file);
		System.Collections.Generic.List<byte[]> packets = OggPackets(file, pages, 3, out int numPages);
		// The identification, comment and setup packets are all needed; a stream with fewer of
		// them, or with no Ogg pages at all, is left unchanged.
		if (packets.Count < 3)
			return;
		// The comment header is type byte 3, "vorbis", the comment data and a framing byte of 1,
		// so 20 bytes of comments make a 28-byte packet.
		byte[] header = new byte[comments.Length + 8];
		header[0] = 3;
		System.Text.Encoding.ASCII.GetBytes("vorbis", 0, 6, header, 1);
		comments.CopyTo(header, 7);
		header[header.Length - 1] = 1;
		System.IO.MemoryStream output = new System.IO.MemoryStream();
		// Page 0 is copied as it is and keeps sequence 0, so this expects the identification
		// packet to end on that page. The new pages are therefore numbered from 1.
		output.Write(file, 0, pages[0][1]);
		int sequence = 1;
		WriteOggPages(output, file, new[] { header, packets[2] }, ref sequence);
		// Pages after the one where the setup packet ended keep their bytes but get the following
		// sequence numbers and a fresh checksum. This matters because the header may now span a
		// different number of pages.
		for (int index = numPages; index < pages.Count; index++)
		{
			byte[] page = new byte[pages[index][1]];
			System.Array.Copy(file, pages[index][0], page, 0, page.Length);
			System.BitConverter.GetBytes(sequence++).CopyTo(page, 18);
			SetOggChecksum(page);
			output.Write(page, 0, page.Length);
		}
		// The result is written from the start and the length is then set, so a shorter result
		// drops the old tail.
		stream.Position = 0;
		stream.Write(output.GetBuffer(), 0, (int)output.Length);
		stream.SetLength(output.Length);
	}


	private static byte[] ReadAll(System.IO.Stream stream)
	{
		byte[] file = new byte[stream.Length];
		stream.Position = 0;
		stream.Read(file, 0, file.Length);
		return file;
	}


	/// <summary>
	/// The Vorbis comment layout, shared by FLAC and Ogg: vendor, count, then KEY=value entries,
	/// each UTF-8 with a little-endian 32-bit length.
	/// </summary>
	private void ReadComments(byte[] data, int offset)
	{
		// Lengths are read with BitConverter, which uses the host byte order. An entry without '='
		// or starting with it is dropped. The split is at the first '=', so "ARTIST=A=B" gives key
		// ARTIST and value "A=B". Entries are appended, which is why LoadMetadata calls Reset
		// first.
		int length = System.BitConverter.ToInt32(data, offset);
		this._mVendor = System.Text.Encoding.UTF8.GetString(data, offset + 4, length);
		offset += 4 + length;
		int count = System.BitConverter.ToInt32(data, offset);
		offset += 4;
		for (int index = 0; index < count; index++)
		{
			length = System.BitConverter.ToInt32(data, offset);
			string entry = System.Text.Encoding.UTF8.GetString(data, offset + 4, length);
			offset += 4 + length;
			int split = entry.IndexOf('=');
			if (split > 0)
				this._mComments.Add(new AudioFileMetadataFormatVorbisComment(entry.Substring(0, split), entry.Substring(split + 1)));
		}
	}


	private byte[] WriteComments()
	{
		System.IO.MemoryStream output = new System.IO.MemoryStream();
		System.Collections.Generic.List<string> entries = new System.Collections.Generic.List<string> { this._mVendor };
		// When Enabled is false, only the vendor is written, followed by a count of 0.
		if (this.Enabled)
			foreach (AudioFileMetadataFormatVorbisComment entry in this._mComments)
				entries.Add(entry.Key + "=" + entry.Value);
		for (int index = 0; index < entries.Count; index++)
		{
			byte[] text = System.Text.Encoding.UTF8.GetBytes(entries[index]);
			output.Write(System.BitConverter.GetBytes(text.Length), 0, 4);
			output.Write(text, 0, text.Length);
			// The count goes right after the vendor, as the layout requires. With vendor "x" and
			// the single entry "TITLE=a", the output is 4+1, then 4, then 4+7, which is 20 bytes.
			if (index == 0)
				output.Write(System.BitConverter.GetBytes(entries.Count - 1), 0, 4);
		}
		return output.ToArray();
	}


	/// <summary>
	/// The start and length of each page of an Ogg stream.
	/// </summary>
	private static System.Collections.Generic.List<int[]> OggPages(byte[] file)
	{
		System.Collections.Generic.List<int[]> pages = new System.Collections.Generic.List<int[]>();
		// The walk stops at the first place without a 27-byte header starting with "OggS", so any
		// trailing bytes end the list. Each step advances by the length of the page just added.
		for (int page = 0; page + 27 <= file.Length && file[page] == 'O' && file[page + 1] == 'g' && file[page + 2] == 'g' && file[page + 3] == 'S'; page += pages[pages.Count - 1][1])
		{
			// The length is the 27-byte header, plus one lacing byte per segment (the count is at
			// byte 26), plus the segment sizes. Segments of 255 and 10 give 27+2+265 = 294.
			int length = 27 + file[page + 26];
			for (int segment = 0; segment < file[page + 26]; segment++)
				length += file[page + 27 + segment];
			pages.Add(new[] { page, length });
		}
		return pages;
	}


	/// <summary>
	/// The first count packets of an Ogg stream, and the number of pages that end with them.
	/// </summary>
	private static System.Collections.Generic.List<byte[]> OggPackets(byte[] file, System.Collections.Generic.List<int[]> pages, int count, out int numPages)
	{
		System.Collections.Generic.List<byte[]> packets = new System.Collections.Generic.List<byte[]>();
		System.IO.MemoryStream packet = new System.IO.MemoryStream();
		numPages = 0;
		foreach (int[] page in pages)
		{
			numPages++;
			// Data starts after the header and the lacing table. A lacing value below 255 ends a
			// packet, while 255 means it continues, possibly onto the next page.
			int data = page[0] + 27 + file[page[0] + 26];
			for (int segment = 0; segment < file[page[0] + 26]; segment++)
			{
				int lacing = file[page[0] + 27 + segment];
				packet.Write(file, data, lacing);
				data += lacing;
				if (lacing < 255)
				{
					packets.Add(packet.ToArray());
					packet.SetLength(0);
					// numPages then counts the pages up to and including the one where the last
					// wanted packet ended. If fewer packets exist, it equals the total page count.
					if (packets.Count == count)
						return packets;
				}
			}
		}
		return packets;
	}


	/// <summary>
	/// Lays the header packets out in pages of at most 255 segments, with the first page's
	/// stream serial, granule position 0 and the next sequence numbers.
	/// </summary>
	private static void WriteOggPages(System.IO.MemoryStream output, byte[] file, byte[][] packets, ref int sequence)
	{
		System.Collections.Generic.List<byte> lacing = new System.Collections.Generic.List<byte>();
		System.IO.MemoryStream data = new System.IO.MemoryStream();
		foreach (byte[] packet in packets)
		{
			// Each packet becomes 255-byte lacing values plus one final value below 255: 300 bytes
			// give 255,45 and 510 bytes give 255,255,0.
			for (int left = packet.Length; ; left -= 255)
			{
				lacing.Add((byte)System.Math.Min(left, 255));
				if (left < 255)
					break;
			}
			data.Write(packet, 0, packet.Length);
		}
		bool continued = false;
		for (int segment = 0, offset = 0; segment < lacing.Count; )
		{
			int count = System.Math.Min(255, lacing.Count - segment), size = 0;
			for (int index = 0; index < count; index++)
				size += lacing[segment + index];
			byte[] page = new byte[27 + count + size];
			// The first 18 bytes of the file's first page supply the capture pattern, version,
			// header type, granule and stream serial. The header type is then set to 1 only for a
			// page that continues a packet, and the granule position is zeroed.
			System.Array.Copy(file, page, 18);
			page[5] = (byte)(continued ? 1 : 0);
			System.Array.Clear(page, 6, 8);
			System.BitConverter.GetBytes(sequence++).CopyTo(page, 18);
			page[26] = (byte)count;
			lacing.CopyTo(segment, page, 27, count);
			System.Array.Copy(data.GetBuffer(), offset, page, 27 + count, size);
			// A page that ends on a lacing value of 255 leaves its packet unfinished, so the next
			// page is marked as continued.
			continued = lacing[segment + count - 1] == 255;
			segment += count;
			offset += size;
			SetOggChecksum(page);
			output.Write(page, 0, page.Length);
		}
	}


	/// <summary>
	/// Ogg's CRC-32 (polynomial 0x04C11DB7, no reflection) over the page with its own field zeroed.
	/// </summary>
	private static void SetOggChecksum(byte[] page)
	{
		// The CRC runs MSB-first from 0 with no final xor, over the page with bytes 22 to 25
		// zeroed. The result is stored with BitConverter, in host byte order.
		System.Array.Clear(page, 22, 4);
		uint crc = 0;
		foreach (byte value in page)
		{
			crc ^= (uint)value << 24;
			for (int bit = 0; bit < 8; bit++)
				crc = (crc & 0x80000000) != 0 ? (crc << 1) ^ 0x04C11DB7 : crc << 1;
		}
		System.BitConverter.GetBytes(crc).CopyTo(page, 22);
	}


	/// <summary>
	/// Sets five comments and ignores rootNote; an empty argument deletes that comment.
	/// </summary>
	public override void SetMetadataSimple(string artist, string title, string album, string date, string comment, int rootNote)
	{
		this.SetComment(AudioFileMetadataFormatVorbis.ArtistId, artist);
		this.SetComment(AudioFileMetadataFormatVorbis.TitleId, title);
		this.SetComment(AudioFileMetadataFormatVorbis.AlbumId, album);
		this.SetComment(AudioFileMetadataFormatVorbis.DateId, date);
		this.SetComment(AudioFileMetadataFormatVorbis.CommentId, comment);
	}


	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	public override bool Validate()
	{
		return true;
	}


	public override AudioFileMetadataFormatType Type
	{
		get { return AudioFileMetadataFormatType.Vorbis; }
	}


	/// <summary>
	/// Each of the six properties is copied when its state is IsSet and deleted otherwise. An IsSet
	/// value of "" also deletes, through SetComment.
	/// </summary>
	internal override void SetUsingGenericMetadataFormat(AudioFileMetadataFormat genericMetadataFormat)
	{
		byte[] userData = null;
		PropertySetState state = PropertySetState.NotSet;
		string artist = (string) genericMetadataFormat.GetPropertyValue("Artist", ref state);
		if (state == PropertySetState.IsSet)
		{
			this.SetComment(AudioFileMetadataFormatVorbis.ArtistId, artist);
		}
		else
		{
			this.SetComment(AudioFileMetadataFormatVorbis.ArtistId, "");
		}
		string title = (string) genericMetadataFormat.GetPropertyValue("Title", ref state);
		if (state == PropertySetState.IsSet)
		{
			this.SetComment(AudioFileMetadataFormatVorbis.TitleId, title);
		}
		else
		{
			this.SetComment(AudioFileMetadataFormatVorbis.TitleId, "");
		}
		string album = (string) genericMetadataFormat.GetPropertyValue("Album", ref state);
		if (state == PropertySetState.IsSet)
		{
			this.SetComment(AudioFileMetadataFormatVorbis.AlbumId, album);
		}
		else
		{
			this.SetComment(AudioFileMetadataFormatVorbis.AlbumId, "");
		}
		string date = (string) genericMetadataFormat.GetPropertyValue("Date", ref state);
		if (state == PropertySetState.IsSet)
		{
			this.SetComment(AudioFileMetadataFormatVorbis.DateId, date);
		}
		else
		{
			this.SetComment(AudioFileMetadataFormatVorbis.DateId, "");
		}
		string comment = (string) genericMetadataFormat.GetPropertyValue("Comment", ref state);
		if (state == PropertySetState.IsSet)
		{
			this.SetComment(AudioFileMetadataFormatVorbis.CommentId, comment);
		}
		else
		{
			this.SetComment(AudioFileMetadataFormatVorbis.CommentId, "");
		}
		string track = (string) genericMetadataFormat.GetPropertyValue("Track", ref state);
		if (state == PropertySetState.IsSet)
		{
			this.SetComment(AudioFileMetadataFormatVorbis.TrackNumberId, track);
		}
		else
		{
			this.SetComment(AudioFileMetadataFormatVorbis.TrackNumberId, "");
		}
		// User data is stored as base64 under the CylerelUserDataDesc key, and no user data
		// removes that entry.
		if ((userData = AudioFileMetadataFormatGeneric.UserDataToBinary(genericMetadataFormat)) != null)
		{
			string encodedUserData;
			encodedUserData = System.Convert.ToBase64String(userData);
			this.SetComment(AudioFileMetadataFormatVorbis.CylerelUserDataDesc, encodedUserData);
		}
		else
		{
			this.SetComment(AudioFileMetadataFormatVorbis.CylerelUserDataDesc, "");
		}
	}


	internal override AudioFileMetadataFormat GetAsGenericMetadataFormat()
	{
		AudioFileMetadataFormat genericFormat;
		// The Ogg Vorbis default generic format is the starting point, whichever container the
		// comments were loaded from.
		genericFormat = AudioFileOggVorbis.GenerateDefaultGenericMetadataFormat();
		this.AddToGenericMetadataFormat(genericFormat);
		return genericFormat;
	}


	internal void AddToGenericMetadataFormat(AudioFileMetadataFormat genericFormat)
	{
		string artist = this.GetComment(AudioFileMetadataFormatVorbis.ArtistId);
		// Each property is filled only if the generic format has it, and an empty comment maps to
		// NotSet.
		if (genericFormat.PropertyExists("Artist"))
		{
			genericFormat.SetPropertyValue("Artist", artist, artist != "" ? PropertySetState.IsSet : PropertySetState.NotSet);
		}
		string title;
		title = this.GetComment(AudioFileMetadataFormatVorbis.TitleId);
		if (genericFormat.PropertyExists("Title"))
		{
			genericFormat.SetPropertyValue("Title", title, title != "" ? PropertySetState.IsSet : PropertySetState.NotSet);
		}
		string album;
		album = this.GetComment(AudioFileMetadataFormatVorbis.AlbumId);
		if (genericFormat.PropertyExists("Album"))
		{
			genericFormat.SetPropertyValue("Album", album, album != "" ? PropertySetState.IsSet : PropertySetState.NotSet);
		}
		string date;
		date = this.GetComment(AudioFileMetadataFormatVorbis.DateId);
		if (genericFormat.PropertyExists("Date"))
		{
			genericFormat.SetPropertyValue("Date", date, date != "" ? PropertySetState.IsSet : PropertySetState.NotSet);
		}
		string comment;
		comment = this.GetComment(AudioFileMetadataFormatVorbis.CommentId);
		if (genericFormat.PropertyExists("Comment"))
		{
			genericFormat.SetPropertyValue("Comment", comment, comment != "" ? PropertySetState.IsSet : PropertySetState.NotSet);
		}
		string track;
		track = this.GetComment(AudioFileMetadataFormatVorbis.TrackNumberId);
		if (genericFormat.PropertyExists("Track"))
		{
			genericFormat.SetPropertyValue("Track", track, track != "" ? PropertySetState.IsSet : PropertySetState.NotSet);
		}
		string userData;
		userData = this.GetComment(AudioFileMetadataFormatVorbis.CylerelUserDataDesc);
		// Convert.FromBase64String throws FormatException if the stored text is not valid base64.
		if (userData.Length > 0)
		{
			AudioFileMetadataFormatGeneric.BinaryToUserData(System.Convert.FromBase64String(userData), genericFormat);
		}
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


	string _mVendor;
	System.Collections.Generic.List<AudioFileMetadataFormatVorbisComment> _mComments;
	}


}
