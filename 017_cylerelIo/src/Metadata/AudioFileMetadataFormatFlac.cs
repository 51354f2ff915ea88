/*
 * Holds the FLAC metadata blocks other than STREAMINFO and VORBIS_COMMENT and moves them between
 * these fields and a FLAC stream: the padding size, one application block, a seek table, a cue
 * sheet and one picture. LoadMetadata parses the blocks returned by ReadBlocks with the big-endian
 * helpers Get and Take. SaveMetadata encodes the fields into block bodies with Put and Block, then
 * hands them to WriteBlocks, which rebuilds the whole stream around the unchanged audio.
 * ReadBlocks and WriteBlocks are internal and static, and AudioFileMetadataFormatVorbis reuses
 * them for its VORBIS_COMMENT block. The generic conversion methods carry only cue-sheet track
 * offsets, as markers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace cylerel.Io.Metadata
{
	[System.ComponentModel.TypeConverter(typeof(AudioFileMetadataFormatFlacTypeConverter))]
	public class AudioFileMetadataFormatFlac: AudioFileMetadataFormat, System.IDisposable
	{
	/// <summary>
	/// The fields are set before op_Assign runs because it clears and refills _mSeekTable, which
	/// must already exist.
	/// </summary>
	public AudioFileMetadataFormatFlac(AudioFileMetadataFormatFlac other)
		: base(other)
	{
		this._mPadding = 0;
		this._mSeekTable = new System.Collections.Generic.List<SeekPoint>();
		this.op_Assign(other);
	}


	public AudioFileMetadataFormatFlac()
	{
		this._mPadding = 0;
		this._mSeekTable = new System.Collections.Generic.List<SeekPoint>();
	}


	/// <summary>
	/// Only drops the seek table. After Dispose, Reset, op_Assign, LoadMetadata and SaveMetadata
	/// would all reach a null list.
	/// </summary>
	private void Cleanup()
	{
		this._mSeekTable = null;
	}


	public int Padding
	{
		get { return this._mPadding; }
		set { this._mPadding = value; }
	}


	public byte[] ApplicationId
	{
		get { return this._mApplicationId; }
		set { this._mApplicationId = value; }
	}


	public byte[] ApplicationData
	{
		get { return this._mApplicationData; }
		set { this._mApplicationData = value; }
	}


	public System.Collections.Generic.List<SeekPoint> SeekTable
	{
		get { return this._mSeekTable; }
		set { this._mSeekTable = value; }
	}


	public CueSheet CueSheet
	{
		get { return this._mCueSheet; }
		set { this._mCueSheet = value; }
	}


	public Picture Picture
	{
		get { return this._mPicture; }
		set { this._mPicture = value; }
	}


	[System.Runtime.CompilerServices.SpecialName]
	public override AudioFileMetadataFormat op_Assign(AudioFileMetadataFormat other)
	{
		// Self-assignment does nothing here; without this check, Clear would empty the source's
		// seek table before it is copied.
		if ((object)this != (object)other)
		{
			// The runtime type must match exactly, so a subclass of this format is rejected as
			// well.
			if (other.GetType() != typeof(AudioFileMetadataFormatFlac))
			{
				throw new System.ArgumentNullException("AudioFileMetadataFormatFlac::operator= - rhs must be a AudioFileMetadataFormatFlac");
			}
			AudioFileMetadataFormatFlac source = (AudioFileMetadataFormatFlac) other;
			this._mPadding = source._mPadding;
			// The byte arrays are copied into new arrays, and seek points, cue sheet and picture
			// are rebuilt with their copy constructors, so no reference is shared with the source.
			if (source._mApplicationId != null)
			{
				byte[] applicationId = new byte [source._mApplicationId.Length];
				this._mApplicationId = applicationId;
				source._mApplicationId.CopyTo(applicationId, 0);
			}
			else
			{
				this._mApplicationId = null;
			}
			if (source._mApplicationData != null)
			{
				byte[] applicationData = new byte [source._mApplicationData.Length];
				this._mApplicationData = applicationData;
				source._mApplicationData.CopyTo(applicationData, 0);
			}
			else
			{
				this._mApplicationData = null;
			}


			this._mSeekTable.Clear();
			foreach (SeekPoint seekPoint in source._mSeekTable)
			{
				this._mSeekTable.Add(new SeekPoint(seekPoint));
			}
			if (source._mCueSheet != null)
			{
				CueSheet cueSheet = source._mCueSheet;
				this._mCueSheet = new CueSheet(cueSheet);
			}
			else
			{
				this._mCueSheet = null;
			}
			if (source._mPicture != null)
			{
				Picture picture = source._mPicture;
				this._mPicture = new Picture(picture);
				return this;
			}
			this._mPicture = null;
		}
		return this;
	}


	/// <summary>
	/// Padding is left unchanged; LoadMetadata sets it to 0 itself after calling this.
	/// </summary>
	public override void Reset()
	{
		this._mApplicationId = null;
		this._mApplicationData = null;
		this._mSeekTable.Clear();
		this._mCueSheet = null;
		this._mPicture = null;
	}


	/// <summary>
	/// Reads the PADDING, APPLICATION, SEEKTABLE, CUESHEET and PICTURE blocks of a FLAC stream.
	/// The stream position is kept.
	/// </summary>
	public override void LoadMetadata(System.IO.Stream stream)
	{
		// ReadBlocks seeks to 0 and reads through all the blocks, so the caller's position is
		// saved here and restored at the end.
		long position = stream.Position;
		this.Reset();
		this._mPadding = 0;
		// A block read later overwrites an earlier one of the same type, except seek points, which
		// accumulate: PADDING blocks of 10 and then 20 bytes leave Padding at 20.
		foreach (System.Collections.Generic.KeyValuePair<int, byte[]> block in ReadBlocks(stream, out long audioStart))
		{
			byte[] data = block.Value;
			int offset = 0;
			switch (block.Key)
			{
				case 1:
					this._mPadding = data.Length;
					break;
				case 2:
					// The first 4 bytes are the application id and the rest is its data, so a
					// 10-byte block gives a 4-byte id and 6 data bytes.
					this._mApplicationId = Take(data, ref offset, 4);
					this._mApplicationData = Take(data, ref offset, data.Length - 4);
					break;
				case 3:
					// Each seek point is 18 bytes: an 8-byte sample number, an 8-byte stream
					// offset and a 2-byte frame sample count, all big-endian. A trailing partial
					// point is ignored.
					while (offset + 18 <= data.Length)
						this._mSeekTable.Add(new SeekPoint { SampleNumber = Get(data, ref offset, 8), StreamOffset = Get(data, ref offset, 8), FrameSamples = (uint)Get(data, ref offset, 2) });
					break;
				case 5:
					// The layout is a 128-byte catalogue number, an 8-byte lead-in, then a flag
					// byte whose top bit marks a CD. The flag is read without moving offset, so
					// the 259 added next covers the flag byte and the 258 reserved bytes and lands
					// on the track count.
					this._mCueSheet = new CueSheet { MediaCatalogueNumber = Take(data, ref offset, 128), LeadIn = Get(data, ref offset, 8), IsCd = (data[offset] & 0x80) != 0 };
					offset += 259;
					for (int tracks = data[offset++]; tracks > 0; tracks--)
					{
						// Each track is an 8-byte offset, a number byte, a 12-byte ISRC, then a
						// flag byte with the type in bit 7 and pre-emphasis in bit 6. Adding 14
						// skips that flag byte and 13 reserved bytes to reach the index count.
						CueSheetTrack track = new CueSheetTrack { Offset = Get(data, ref offset, 8), Number = data[offset++], Isrc = Take(data, ref offset, 12), Type = (byte)(data[offset] >> 7), PreEmphasis = (byte)((data[offset] >> 6) & 1) };
						offset += 14;
						// Each index is an 8-byte offset and a number byte, followed by 3 reserved
						// bytes that the loop step skips, 12 bytes in all.
						for (int indices = data[offset++]; indices > 0; indices--, offset += 3)
							track.Indices.Add(new CueSheetTrackIndex { Offset = Get(data, ref offset, 8), Number = data[offset++] });
						this._mCueSheet.Tracks.Add(track);
					}
					break;
				case 6:
					this._mPicture = new Picture { Type = (int)Get(data, ref offset, 4) };
					// The inner Get runs before Take, so each 4-byte length is read and offset
					// advanced before the field itself is taken.
					this._mPicture.MimeType = System.Text.Encoding.ASCII.GetString(Take(data, ref offset, (int)Get(data, ref offset, 4)));
					this._mPicture.Description = Take(data, ref offset, (int)Get(data, ref offset, 4));
					this._mPicture.Width = (uint)Get(data, ref offset, 4);
					this._mPicture.Height = (uint)Get(data, ref offset, 4);
					this._mPicture.Depth = (uint)Get(data, ref offset, 4);
					this._mPicture.Colors = (uint)Get(data, ref offset, 4);
					this._mPicture.Data = Take(data, ref offset, (int)Get(data, ref offset, 4));
					break;
			}
		}
		stream.Position = position;
	}


	/// <summary>
	/// Puts this format's blocks into a finished FLAC stream in place of the ones of their types
	/// that it holds; a stream seek table is kept when this one is empty.
	/// </summary>
	public override void SaveMetadata(System.IO.Stream stream, AudioFileInfo fileInfo)
	{
		System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<int, byte[]>> blocks = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<int, byte[]>>();
		// Padding is written as that many zero bytes. A value of 0 adds no PADDING block, yet
		// existing ones are still removed by WriteBlocks.
		if (this._mPadding > 0)
			blocks.Add(new System.Collections.Generic.KeyValuePair<int, byte[]>(1, new byte[this._mPadding]));
		// One MemoryStream is reused for every block body. Block copies it out and empties it,
		// which is why the seek-table length test below sees only seek-point bytes.
		System.IO.MemoryStream data = new System.IO.MemoryStream();
		if (this._mApplicationId != null)
		{
			// The id is cut or zero-padded to 4 bytes, and null data gives a block with the id
			// only.
			Put(data, this._mApplicationId, 4);
			Put(data, this._mApplicationData, this._mApplicationData == null ? 0 : this._mApplicationData.Length);
			blocks.Add(Block(2, data));
		}
		foreach (SeekPoint point in this._mSeekTable)
		{
			Put(data, point.SampleNumber, 8);
			Put(data, point.StreamOffset, 8);
			Put(data, point.FrameSamples, 2);
		}
		// An empty seek table adds no block here, and the predicate below then keeps the stream's
		// own seek table.
		if (data.Length > 0)
			blocks.Add(Block(3, data));
		if (this._mCueSheet != null)
		{
			Put(data, this._mCueSheet.MediaCatalogueNumber, 128);
			Put(data, this._mCueSheet.LeadIn, 8);
			Put(data, this._mCueSheet.IsCd ? 0x80u : 0, 1);
			Put(data, null, 258);
			Put(data, (ulong)this._mCueSheet.Tracks.Count, 1);
			foreach (CueSheetTrack track in this._mCueSheet.Tracks)
			{
				Put(data, track.Offset, 8);
				Put(data, track.Number, 1);
				Put(data, track.Isrc, 12);
				// The type goes to bit 7 and pre-emphasis to bit 6, and the 0xC0 mask drops all
				// other bits, so Type 1 with PreEmphasis 1 gives 0xC0.
				Put(data, (ulong)((track.Type << 7) | (track.PreEmphasis << 6)) & 0xC0, 1);
				Put(data, null, 13);
				Put(data, (ulong)track.Indices.Count, 1);
				foreach (CueSheetTrackIndex index in track.Indices)
				{
					Put(data, index.Offset, 8);
					// Shifting by 24 puts the number in the first of the 4 bytes, followed by the
					// 3 reserved zero bytes.
					Put(data, (ulong)index.Number << 24, 4);
				}
			}
			blocks.Add(Block(5, data));
		}
		if (this._mPicture != null)
		{
			// A null MIME type, description or data is written as a zero-length field.
			byte[] mimeType = System.Text.Encoding.ASCII.GetBytes(this._mPicture.MimeType ?? "");
			byte[] description = this._mPicture.Description ?? new byte[0];
			byte[] picture = this._mPicture.Data ?? new byte[0];
			Put(data, (ulong)this._mPicture.Type, 4);
			Put(data, (ulong)mimeType.Length, 4);
			Put(data, mimeType, mimeType.Length);
			Put(data, (ulong)description.Length, 4);
			Put(data, description, description.Length);
			foreach (uint value in new[] { this._mPicture.Width, this._mPicture.Height, this._mPicture.Depth, this._mPicture.Colors, (uint)picture.Length })
				Put(data, value, 4);
			Put(data, picture, picture.Length);
			blocks.Add(Block(6, data));
		}
		// Existing PADDING, APPLICATION, CUESHEET and PICTURE blocks are always removed, even when
		// this object holds none of that type; SEEKTABLE is removed only when this object has
		// points. The result is ignored, so a non-FLAC stream is left as it was.
		WriteBlocks(stream, type => type == 1 || type == 2 || type == 5 || type == 6 || (type == 3 && this._mSeekTable.Count > 0), blocks);
	}


	/// <summary>
	/// The type and body of each metadata block of a FLAC stream, and where its audio starts.
	/// </summary>
	internal static System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<int, byte[]>> ReadBlocks(System.IO.Stream stream, out long audioStart)
	{
		System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<int, byte[]>> blocks = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<int, byte[]>>();
		byte[] header = new byte[4];
		// Reading starts at offset 0. Fewer than 4 bytes, or anything other than the "fLaC"
		// marker, sets last so the loop never runs and the list comes back empty.
		stream.Position = 0;
		bool last = stream.Read(header, 0, 4) < 4 || System.Text.Encoding.ASCII.GetString(header) != "fLaC";
		while (!last && stream.Read(header, 0, 4) == 4)
		{
			// Header byte 0 holds the last-block flag in bit 7 and the type in bits 0 to 6; bytes
			// 1 to 3 are a big-endian body length. So 84 00 01 02 is the last block, of type 4,
			// with a 258-byte body.
			last = (header[0] & 0x80) != 0;
			byte[] data = new byte[(header[1] << 16) | (header[2] << 8) | header[3]];
			stream.Read(data, 0, data.Length);
			blocks.Add(new System.Collections.Generic.KeyValuePair<int, byte[]>(header[0] & 0x7F, data));
		}
		// The position is now just past the last block's body, which WriteBlocks relies on when it
		// reads the audio.
		audioStart = stream.Position;
		return blocks;
	}


	/// <summary>
	/// Rewrites a FLAC stream: the blocks of the replaced types give way to newBlocks, which follow
	/// STREAMINFO; the audio frames follow unchanged. Answers false, writing nothing, for a stream
	/// that is not FLAC.
	/// </summary>
	internal static bool WriteBlocks(System.IO.Stream stream, System.Predicate<int> replaced, System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<int, byte[]>> newBlocks)
	{
		System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<int, byte[]>> blocks = ReadBlocks(stream, out long audioStart);
		// An empty list means the stream did not start with "fLaC" or held no block, so nothing is
		// written.
		if (blocks.Count == 0)
			return false;
		byte[] audio = new byte[stream.Length - audioStart];
		stream.Read(audio, 0, audio.Length);
		blocks.RemoveAll(block => replaced(block.Key));
		// Index 1 puts the new blocks right after the first kept block, which is STREAMINFO as
		// long as the predicate keeps type 0.
		blocks.InsertRange(1, newBlocks);
		System.IO.MemoryStream output = new System.IO.MemoryStream();
		output.Write(System.Text.Encoding.ASCII.GetBytes("fLaC"), 0, 4);
		for (int index = 0; index < blocks.Count; index++)
		{
			// Only the final block gets the last-block flag, whatever flags the blocks carried
			// when they were read.
			Put(output, (ulong)blocks[index].Key | (index == blocks.Count - 1 ? 0x80u : 0), 1);
			Put(output, (ulong)blocks[index].Value.Length, 3);
			Put(output, blocks[index].Value, blocks[index].Value.Length);
		}
		output.Write(audio, 0, audio.Length);
		stream.Position = 0;
		// The new image is written from position 0 and the length is then set, which trims
		// leftover bytes when the stream has shrunk.
		stream.Write(output.GetBuffer(), 0, (int)output.Length);
		stream.SetLength(output.Length);
		return true;
	}


	private static System.Collections.Generic.KeyValuePair<int, byte[]> Block(int type, System.IO.MemoryStream data)
	{
		// ToArray copies the body, so emptying the shared stream afterwards leaves the returned
		// block intact.
		System.Collections.Generic.KeyValuePair<int, byte[]> block = new System.Collections.Generic.KeyValuePair<int, byte[]>(type, data.ToArray());
		data.SetLength(0);
		return block;
	}


	private static ulong Get(byte[] data, ref int offset, int bytes)
	{
		ulong value = 0;
		// Bytes are read big-endian and offset is advanced past them: 00 00 01 02 read with bytes
		// 4 gives 258.
		for (int end = offset + bytes; offset < end; offset++)
			value = (value << 8) | data[offset];
		return value;
	}


	private static byte[] Take(byte[] data, ref int offset, int bytes)
	{
		// Copies the next bytes bytes and advances offset; Array.Copy throws if fewer bytes
		// remain.
		byte[] taken = new byte[bytes];
		System.Array.Copy(data, offset, taken, 0, bytes);
		offset += bytes;
		return taken;
	}


	// Writes value big-endian in the given number of bytes.
	private static void Put(System.IO.Stream output, ulong value, int bytes)
	{
		// For example, value 0x0102 with bytes 3 writes 00 01 02, and any bits above that width
		// are dropped.
		for (int shift = 8 * (bytes - 1); shift >= 0; shift -= 8)
			output.WriteByte((byte)(value >> shift));
	}


	// Writes the bytes, cut or padded with zeros to length.
	private static void Put(System.IO.Stream output, byte[] bytes, int length)
	{
		// A null array writes length zero bytes, and a 3-byte array fitted to 4 gains one trailing
		// zero.
		byte[] fitted = new byte[length];
		if (bytes != null)
			System.Array.Copy(bytes, fitted, System.Math.Min(length, bytes.Length));
		output.Write(fitted, 0, length);
	}


	/// <summary>
	/// Ignores all its arguments, so none of this format's fields change.
	/// </summary>
	public override void SetMetadataSimple(string artist, string title, string album, string date, string comment, int rootNote)
	{
	}


	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	public override bool Validate()
	{
		string mimeTypePattern = "^[-\\w]+\\/[-.\\w]+$";
		Picture picture;
		if ((picture = this._mPicture) != null)
		{
			// A picture is valid only with a type from 0 to 20, a MIME type of the form word/word,
			// and non-null data. Letters, digits, underscore and hyphen are allowed, plus dots
			// after the slash. An object with no picture counts as valid.
			if (picture.Type >= 0 && this._mPicture.Type <= 20)
			{
				if (!System.Text.RegularExpressions.Regex.IsMatch(this._mPicture.MimeType, mimeTypePattern))
				{
					return false;
				}
				if (this._mPicture.Data == null)
				{
					return false;
				}
			}
			else
			{
				return false;
			}
		}
		return true;
	}


	public override AudioFileMetadataFormatType Type
	{
		get { return AudioFileMetadataFormatType.Flac; }
	}


	internal override void SetUsingGenericMetadataFormat(AudioFileMetadataFormat genericMetadataFormat)
	{
		// Markers become cue-sheet tracks numbered from 1 in list order and are appended to any
		// tracks already present. Each marker's Offset property is read by reflection and must
		// hold a boxed uint.
		uint trackNumber = 1;
		PropertySetState state = PropertySetState.NotSet;
		System.Collections.IList markers;
		if ((markers = (System.Collections.IList) genericMetadataFormat.GetPropertyValue("Markers", ref state)) != null)
		{
			System.Collections.IEnumerator enumerator;
			CueSheetTrack track;


			enumerator = markers.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					object marker = enumerator.Current;
					{
						uint number = trackNumber++;
						ulong offset = (uint) marker.GetType().GetProperty("Offset").GetValue(marker, null);
						if (this._mCueSheet == null)
						{
							CueSheet cueSheet = new CueSheet();
							this._mCueSheet = cueSheet;
						}
						track = new CueSheetTrack();
						track.Offset = offset;
						track.Number = (byte) number;
						this._mCueSheet.Tracks.Add(track);
					}
				}
			}
			finally
			{
				System.IDisposable disposable = enumerator as System.IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
		}
	}


	internal override AudioFileMetadataFormat GetAsGenericMetadataFormat()
	{
		AudioFileMetadataFormat genericFormat;
		PropertySetState state = PropertySetState.NotSet;
		// Starts from the FLAC default generic format and adds one marker per cue-sheet track,
		// carrying only the offset.
		genericFormat = AudioFileFlac.GenerateDefaultGenericMetadataFormat();
		if (this._mCueSheet != null && this._mCueSheet.Tracks != null)
		{
				int index;
				for (index = 0; index < this._mCueSheet.Tracks.Count; index++)
				{
						object markers;
						markers = genericFormat.GetPropertyValue("Markers", ref state);
						object marker;
						// The marker type is the list's generic argument, built with its first
						// constructor and no arguments. The offset is narrowed to uint.
						marker = markers.GetType().GetGenericArguments()[0].GetConstructors()[0].Invoke((object[]) System.Type.EmptyTypes);
						marker.GetType().GetProperty("Offset").SetValue(marker, (uint) this._mCueSheet.Tracks[index].Offset, null);
						((System.Collections.IList) markers).Add(marker);

				}
		}
		return genericFormat;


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


	int _mPadding;


	byte[] _mApplicationId;
	byte[] _mApplicationData;
	System.Collections.Generic.List<SeekPoint> _mSeekTable;


	CueSheet _mCueSheet;
	Picture _mPicture;
	}


}
