using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace cylerel.Io.Metadata
{
	/// <summary>
	/// Holds lossless-codec metadata blocks: padding size, application id and data, seek table, cue
	/// sheet and picture. Copies are deep, so two instances never share arrays, seek points, cue
	/// sheet or picture.
	/// </summary>
	[System.ComponentModel.TypeConverter(typeof(AudioFileMetadataFormatFlacTypeConverter))]
	public class AudioFileMetadataFormatFlac: AudioFileMetadataFormat, System.IDisposable
	{
	/// <summary>
	/// The seek table list must exist before op_Assign runs, because op_Assign clears it in place
	/// rather than replacing it.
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
	/// After this runs, Reset, op_Assign and SeekTable readers meet a null list.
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


	/// <summary>
	/// Throws unless other is exactly this type, so a subclass is rejected too. Assigning an
	/// instance to itself changes nothing.
	/// </summary>
	[System.Runtime.CompilerServices.SpecialName]
	public override AudioFileMetadataFormat op_Assign(AudioFileMetadataFormat other)
	{
		if ((object)this != (object)other)
		{
			if (other.GetType() != typeof(AudioFileMetadataFormatFlac))
			{
				throw new System.ArgumentNullException("AudioFileMetadataFormatFlac::operator= - rhs must be a AudioFileMetadataFormatFlac");
			}
			AudioFileMetadataFormatFlac source = (AudioFileMetadataFormatFlac) other;
			this._mPadding = source._mPadding;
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


			// The list is cleared and refilled in place, so a list obtained earlier from SeekTable
			// sees the new points.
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
	/// Padding keeps its value. Only the optional blocks and the seek points are dropped.
	/// </summary>
	public override void Reset()
	{
		this._mApplicationId = null;
		this._mApplicationData = null;
		this._mSeekTable.Clear();
		this._mCueSheet = null;
		this._mPicture = null;
	}


	public override void LoadMetadata(System.IO.Stream stream)
	{
	}


	public override void SaveMetadata(System.IO.Stream stream, AudioFileInfo fileInfo)
	{
	}


	public override void SetMetadataSimple(string artist, string title, string album, string date, string comment, int rootNote)
	{
	}


	/// <summary>
	/// A missing picture is valid. A present one needs Type from 0 to 20 inclusive, a MIME type
	/// shaped like "image/png" and non-null Data.
	/// </summary>
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	public override bool Validate()
	{
		string mimeTypePattern = "^[-\\w]+\\/[-.\\w]+$";
		Picture picture;
		if ((picture = this._mPicture) != null)
		{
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


	/// <summary>
	/// Appends one cue track per marker to any existing cue sheet without clearing it, so calling
	/// this twice duplicates tracks. Numbering restarts at 1 on each call.
	/// </summary>
	internal override void SetUsingGenericMetadataFormat(AudioFileMetadataFormat genericMetadataFormat)
	{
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
						// Offset must be a uint property on the marker, or the unboxing cast
						// throws.
						ulong offset = (uint) marker.GetType().GetProperty("Offset").GetValue(marker, null);
						if (this._mCueSheet == null)
						{
							CueSheet cueSheet = new CueSheet();
							this._mCueSheet = cueSheet;
						}
						track = new CueSheetTrack();
						track.Offset = offset;
						// The byte cast wraps, so the 256th marker gets number 0.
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


	/// <summary>
	/// Only cue track offsets are carried over. Offsets above uint.MaxValue lose their high bits in
	/// the cast.
	/// </summary>
	internal override AudioFileMetadataFormat GetAsGenericMetadataFormat()
	{
		AudioFileMetadataFormat genericFormat;
		PropertySetState state = PropertySetState.NotSet;
		genericFormat = AudioFileFlac.GenerateDefaultGenericMetadataFormat();
		if (this._mCueSheet != null && this._mCueSheet.Tracks != null)
		{
				int index;
				for (index = 0; index < this._mCueSheet.Tracks.Count; index++)
				{
						object markers;
						markers = genericFormat.GetPropertyValue("Markers", ref state);
						object marker;
						// Builds each marker with the first constructor of the list's element
						// type, which must take no arguments.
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
