/*
 * Reads and writes the metadata chunks of a RIFF WAVE stream: cue points with their labels, notes
 * and labelled text, playlist lengths, LIST INFO text entries, sampler and instrument chunks, the
 * broadcast extension chunk, and any other chunk kept as raw user data. LoadMetadata walks the
 * chunk sequence once and appends what it finds to this object's lists. SaveMetadata appends new
 * chunks at the end of the stream through the private Write methods, each of which returns the
 * bytes it wrote, and then patches the RIFF size. SetUsingGenericMetadataFormat and
 * GetAsGenericMetadataFormat translate between these lists and a generic metadata object, matching
 * properties by name through reflection. The nested classes hold per-chunk values and copy
 * themselves through op_Assign, which the copy constructors and the outer op_Assign use to make
 * deep copies.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;

namespace cylerel.Io.Metadata
{
	[TypeConverterAttribute(typeof(AudioFileMetadataFormatWaveTypeConverter))]
	[AudioFileMetadataClass("Audio File Metadata Format Wave", typeof(AudioFileMetadataFormatWave))]
	public class AudioFileMetadataFormatWave : AudioFileMetadataFormat, IDisposable
	{
		/// <summary>
		/// Labels passed to the metadata attributes on this class and its nested types; each plural
		/// form is built by appending "s" to the singular, so DescCuePoints is "Cue Points".
		/// </summary>
		public const string DescLabelledTextChunk = "Labelled Text Chunk";
		public const string DescCuePoint = "Cue Point";
		public const string DescCuePoints = DescCuePoint + "s";
		public const string DescListInfo = "List Info";
		public const string DescListInfos = DescListInfo + "s";
		public const string DescSampleLoop = "Sample Loop";
		public const string DescSampleLoops = DescSampleLoop + "s";
		public const string DescSamplerChunk = "Sampler Chunk";
		public const string DescSamplerChunks = DescSamplerChunk + "s";
		public const string DescInstrumentChunk = "Instrument Chunk";
		public const string DescBroadcastExtensionCodingHistoryRow = "Broadcast Extension Coding History Row";
		public const string DescBroadcastExtensionChunk = "Broadcast Extension Chunk";
		public const string DescUserDataChunk = "User Data Chunk";
		public const string DescUserDataChunks = DescUserDataChunk + "s";

		/// <summary>
		/// Accepts a year from 1900 to 2099 alone, or a full year-month-day date: the day group is
		/// not optional inside the month group, so "2009" and "2009-11-16" match while "2009-11"
		/// does not.
		/// </summary>
		public const string RegExDate = @"^(19|20)\d\d(-(0[1-9]|1[012])(-(0[1-9]|[12]\d|3[01])))?$";

		// Private members
		private List<CuePoint> _cuePoints;
		/// <summary>
		/// Both constructors create these lists, but the public setters accept any list, including
		/// null, which is why ContainsData, WritePlaylist and some other readers test for null
		/// before counting.
		/// </summary>
		private List<ListInfo> _listInfos;
		private List<SamplerChunk> _samplerChunks;
		/// <summary>
		/// op_Assign never replaces this object, it copies into it, so a reference obtained from
		/// Instrument stays linked to this instance across an assignment.
		/// </summary>
		private InstrumentChunk _instrument;
		private List<UserDataChunk> _userDataChunks;
		/// <summary>
		/// Unlike the other parts, whether a broadcast extension is present is carried by the
		/// wrapper's State rather than by a list count or an IsSet flag; WriteBroadcastExtension
		/// writes nothing while it is NotSet.
		/// </summary>
		private AudioFileMetadataValue<BroadcastExtensionChunk> _broadcastExtension;

		/// <summary>
		/// The chunk ids that have their own named constants, from RiffId through BextId.
		/// </summary>
		private static readonly int[] ReservedRiffIds = new int[]
		{
			RiffId, RifxId, WaveId, FmtId, DataId, CueId, PlstId, ListId,
			AdtlId, InfoId, LablId, NoteId, LtxtId, SmplId, InstId, BextId
		};

		/// <summary>
		/// The four-character ids of LIST INFO entries, each built the same way as the chunk ids
		/// below.
		/// </summary>
		private static readonly int[] ValidListInfoIds = new int[]
		{
			AgesId, CmntId, CodeId, CommId, DircId, DispId, DtimId, GenrId,
			IarlId, IartId, Ias1Id, Ias2Id, Ias3Id, Ias4Id, Ias5Id, Ias6Id,
			Ias7Id, Ias8Id, Ias9Id, IbsuId, IcasId, IcdsId, IcmsId, IcmtId,
			IcmnId, IcntId, IcopId, IcrdId, IcrpId, IdimId, IdpiId, IdstId,
			IedtId, IencId, IengId, IgnrId, IkeyId, IlgtId, IlguId, IliuId,
			IlngId, ImbiId, ImbuId, ImedId, ImitId, ImiuId, ImusId, InamId,
			IpdsId, IpltId, IprdId, IproId, IripId, IrtdId, IsbjId, IsftId,
			IsgnId, IshpId, IsrcId, IsrfId, IstdId, IstrId, ItchId, IwmuId,
			IwriId, LangId, LocaId, Prt1Id, Prt2Id, RateId, StarId, StatId,
			TapeId, TcdoId, TcodId, TitlId, TlenId, TorgId, TrckId, TurlId,
			TverId, VmajId, VminId, YearId
		};

		/// <summary>
		/// Each id packs four ASCII characters with the first one in the lowest byte. BinaryReader
		/// and BinaryWriter use little-endian order, so writing RiffId emits the bytes
		/// 'R','I','F','F' in that order, and ReadInt32 on those four bytes gives RiffId back,
		/// which is why ids read from the stream can be compared directly with these constants.
		/// </summary>
		public const int RiffId = 'R' | ('I'<<8) | ('F'<<16) | ('F'<<24);
		public const int RifxId = 'R' | ('I'<<8) | ('F'<<16) | ('X'<<24);
		public const int WaveId = 'W' | ('A'<<8) | ('V'<<16) | ('E'<<24);
		public const int FmtId = 'f' | ('m'<<8) | ('t'<<16) | (' '<<24);
		public const int DataId = 'd' | ('a'<<8) | ('t'<<16) | ('a'<<24);
		public const int CueId = 'c' | ('u'<<8) | ('e'<<16) | (' '<<24);
		public const int PlstId = 'p' | ('l'<<8) | ('s'<<16) | ('t'<<24);
		public const int ListId = 'L' | ('I'<<8) | ('S'<<16) | ('T'<<24);
		public const int AdtlId = 'a' | ('d'<<8) | ('t'<<16) | ('l'<<24);
		public const int InfoId = 'I' | ('N'<<8) | ('F'<<16) | ('O'<<24);
		public const int LablId = 'l' | ('a'<<8) | ('b'<<16) | ('l'<<24);
		public const int NoteId = 'n' | ('o'<<8) | ('t'<<16) | ('e'<<24);
		public const int LtxtId = 'l' | ('t'<<8) | ('x'<<16) | ('t'<<24);
		public const int SmplId = 's' | ('m'<<8) | ('p'<<16) | ('l'<<24);
		public const int InstId = 'i' | ('n'<<8) | ('s'<<16) | ('t'<<24);
		public const int BextId = 'b' | ('e'<<8) | ('x'<<16) | ('t'<<24);
		/// <summary>
		/// This id has no branch of its own in LoadMetadata, so a chunk carrying it is stored as a
		/// UserDataChunk; the two generic conversion methods then look it up by this id to carry
		/// the generic user data.
		/// </summary>
		public const int CylerelId = 'T' | ('S'<<8) | ('U'<<16) | ('G'<<24);
		public const int AgesId = 'A' | ('G'<<8) | ('E'<<16) | ('S'<<24);
		public const int CmntId = 'C' | ('M'<<8) | ('N'<<16) | ('T'<<24);
		public const int CodeId = 'C' | ('O'<<8) | ('D'<<16) | ('E'<<24);
		public const int CommId = 'C' | ('O'<<8) | ('M'<<16) | ('M'<<24);
		public const int DircId = 'D' | ('I'<<8) | ('R'<<16) | ('C'<<24);
		public const int DispId = 'D' | ('I'<<8) | ('S'<<16) | ('P'<<24);
		public const int DtimId = 'D' | ('T'<<8) | ('I'<<16) | ('M'<<24);
		public const int GenrId = 'G' | ('E'<<8) | ('N'<<16) | ('R'<<24);
		public const int IarlId = 'I' | ('A'<<8) | ('R'<<16) | ('L'<<24);
		public const int IartId = 'I' | ('A'<<8) | ('R'<<16) | ('T'<<24);
		public const int Ias1Id = 'I' | ('A'<<8) | ('S'<<16) | ('1'<<24);
		public const int Ias2Id = 'I' | ('A'<<8) | ('S'<<16) | ('2'<<24);
		public const int Ias3Id = 'I' | ('A'<<8) | ('S'<<16) | ('3'<<24);
		public const int Ias4Id = 'I' | ('A'<<8) | ('S'<<16) | ('4'<<24);
		public const int Ias5Id = 'I' | ('A'<<8) | ('S'<<16) | ('5'<<24);
		public const int Ias6Id = 'I' | ('A'<<8) | ('S'<<16) | ('6'<<24);
		public const int Ias7Id = 'I' | ('A'<<8) | ('S'<<16) | ('7'<<24);
		public const int Ias8Id = 'I' | ('A'<<8) | ('S'<<16) | ('8'<<24);
		public const int Ias9Id = 'I' | ('A'<<8) | ('S'<<16) | ('9'<<24);
		public const int IbsuId = 'I' | ('B'<<8) | ('S'<<16) | ('U'<<24);
		public const int IcasId = 'I' | ('C'<<8) | ('A'<<16) | ('S'<<24);
		public const int IcdsId = 'I' | ('C'<<8) | ('D'<<16) | ('S'<<24);
		public const int IcmsId = 'I' | ('C'<<8) | ('M'<<16) | ('S'<<24);
		public const int IcmtId = 'I' | ('C'<<8) | ('M'<<16) | ('T'<<24);
		public const int IcmnId = 'I' | ('C'<<8) | ('N'<<16) | ('M'<<24);
		public const int IcntId = 'I' | ('C'<<8) | ('N'<<16) | ('T'<<24);
		public const int IcopId = 'I' | ('C'<<8) | ('O'<<16) | ('P'<<24);
		public const int IcrdId = 'I' | ('C'<<8) | ('R'<<16) | ('D'<<24);
		public const int IcrpId = 'I' | ('C'<<8) | ('R'<<16) | ('P'<<24);
		public const int IdimId = 'I' | ('D'<<8) | ('I'<<16) | ('M'<<24);
		public const int IdpiId = 'I' | ('D'<<8) | ('P'<<16) | ('I'<<24);
		public const int IdstId = 'I' | ('D'<<8) | ('S'<<16) | ('T'<<24);
		public const int IedtId = 'I' | ('E'<<8) | ('D'<<16) | ('T'<<24);
		public const int IencId = 'I' | ('E'<<8) | ('N'<<16) | ('C'<<24);
		public const int IengId = 'I' | ('E'<<8) | ('N'<<16) | ('G'<<24);
		public const int IgnrId = 'I' | ('G'<<8) | ('N'<<16) | ('R'<<24);
		public const int IkeyId = 'I' | ('K'<<8) | ('E'<<16) | ('Y'<<24);
		public const int IlgtId = 'I' | ('L'<<8) | ('G'<<16) | ('T'<<24);
		public const int IlguId = 'I' | ('L'<<8) | ('G'<<16) | ('U'<<24);
		public const int IliuId = 'I' | ('L'<<8) | ('I'<<16) | ('U'<<24);
		public const int IlngId = 'I' | ('L'<<8) | ('N'<<16) | ('G'<<24);
		public const int ImbiId = 'I' | ('M'<<8) | ('B'<<16) | ('I'<<24);
		public const int ImbuId = 'I' | ('M'<<8) | ('B'<<16) | ('U'<<24);
		public const int ImedId = 'I' | ('M'<<8) | ('E'<<16) | ('D'<<24);
		public const int ImitId = 'I' | ('M'<<8) | ('I'<<16) | ('T'<<24);
		public const int ImiuId = 'I' | ('M'<<8) | ('I'<<16) | ('U'<<24);
		public const int ImusId = 'I' | ('M'<<8) | ('U'<<16) | ('S'<<24);
		public const int InamId = 'I' | ('N'<<8) | ('A'<<16) | ('M'<<24);
		public const int IpdsId = 'I' | ('P'<<8) | ('D'<<16) | ('S'<<24);
		public const int IpltId = 'I' | ('P'<<8) | ('L'<<16) | ('T'<<24);
		public const int IprdId = 'I' | ('P'<<8) | ('R'<<16) | ('D'<<24);
		public const int IproId = 'I' | ('P'<<8) | ('R'<<16) | ('O'<<24);
		public const int IripId = 'I' | ('R'<<8) | ('I'<<16) | ('P'<<24);
		public const int IrtdId = 'I' | ('R'<<8) | ('T'<<16) | ('D'<<24);
		public const int IsbjId = 'I' | ('S'<<8) | ('B'<<16) | ('J'<<24);
		public const int IsftId = 'I' | ('S'<<8) | ('F'<<16) | ('T'<<24);
		public const int IsgnId = 'I' | ('S'<<8) | ('G'<<16) | ('N'<<24);
		public const int IshpId = 'I' | ('S'<<8) | ('H'<<16) | ('P'<<24);
		public const int IsrcId = 'I' | ('S'<<8) | ('R'<<16) | ('C'<<24);
		public const int IsrfId = 'I' | ('S'<<8) | ('R'<<16) | ('F'<<24);
		public const int IstdId = 'I' | ('S'<<8) | ('T'<<16) | ('D'<<24);
		public const int IstrId = 'I' | ('S'<<8) | ('T'<<16) | ('R'<<24);
		public const int ItchId = 'I' | ('T'<<8) | ('C'<<16) | ('H'<<24);
		public const int IwmuId = 'I' | ('W'<<8) | ('M'<<16) | ('U'<<24);
		public const int IwriId = 'I' | ('W'<<8) | ('R'<<16) | ('I'<<24);
		public const int LangId = 'L' | ('A'<<8) | ('N'<<16) | ('G'<<24);
		public const int LocaId = 'L' | ('O'<<8) | ('C'<<16) | ('A'<<24);
		public const int Prt1Id = 'P' | ('R'<<8) | ('T'<<16) | ('1'<<24);
		public const int Prt2Id = 'P' | ('R'<<8) | ('T'<<16) | ('2'<<24);
		public const int RateId = 'R' | ('A'<<8) | ('T'<<16) | ('E'<<24);
		public const int StarId = 'S' | ('T'<<8) | ('A'<<16) | ('R'<<24);
		public const int StatId = 'S' | ('T'<<8) | ('A'<<16) | ('T'<<24);
		public const int TapeId = 'T' | ('A'<<8) | ('P'<<16) | ('E'<<24);
		public const int TcdoId = 'T' | ('C'<<8) | ('D'<<16) | ('O'<<24);
		public const int TcodId = 'T' | ('C'<<8) | ('O'<<16) | ('D'<<24);
		public const int TitlId = 'T' | ('I'<<8) | ('T'<<16) | ('L'<<24);
		public const int TlenId = 'T' | ('L'<<8) | ('E'<<16) | ('N'<<24);
		public const int TorgId = 'T' | ('O'<<8) | ('R'<<16) | ('G'<<24);
		public const int TrckId = 'T' | ('R'<<8) | ('C'<<16) | ('K'<<24);
		public const int TurlId = 'T' | ('U'<<8) | ('R'<<16) | ('L'<<24);
		public const int TverId = 'T' | ('V'<<8) | ('E'<<16) | ('R'<<24);
		public const int VmajId = 'V' | ('M'<<8) | ('A'<<16) | ('J'<<24);
		public const int VminId = 'V' | ('M'<<8) | ('I'<<16) | ('N'<<24);
		public const int YearId = 'Y' | ('E'<<8) | ('A'<<16) | ('R'<<24);

		/// <summary>
		/// The lists and the instrument must exist before op_Assign runs, because it clears and
		/// refills them in place rather than creating them. The broadcast extension built here from
		/// rhs is replaced inside op_Assign by a wrapper around a fresh copy of rhs's chunk. A null
		/// rhs throws as soon as its _broadcastExtension is read.
		/// </summary>
		public AudioFileMetadataFormatWave(AudioFileMetadataFormatWave rhs)
		{
			_cuePoints = new List<CuePoint>();
			_listInfos = new List<ListInfo>();
			_samplerChunks = new List<SamplerChunk>();
			_instrument = new InstrumentChunk();
			_userDataChunks = new List<UserDataChunk>();
			_broadcastExtension = new AudioFileMetadataValue<BroadcastExtensionChunk>(
				rhs._broadcastExtension.Value,
				rhs._broadcastExtension.State);

			op_Assign(rhs);
		}

		/// <summary>
		/// A new instance has no list entries and a broadcast extension marked NotSet, so only the
		/// instrument, through its IsSet flag, can make SaveMetadata write anything before values
		/// are added.
		/// </summary>
		public AudioFileMetadataFormatWave()
		{
			_cuePoints = new List<CuePoint>();
			_listInfos = new List<ListInfo>();
			_samplerChunks = new List<SamplerChunk>();
			_instrument = new InstrumentChunk();
			_userDataChunks = new List<UserDataChunk>();
			_broadcastExtension = new AudioFileMetadataValue<BroadcastExtensionChunk>(
				new BroadcastExtensionChunk(),
				PropertySetState.NotSet);
		}

		private void CleanUp()
		{
		}

		/// <summary>
		/// Checks the parts in order and returns true at the first one holding something; a list
		/// replaced by null through its setter counts as empty. The NumFrames filters that the
		/// writers apply are not applied here, so true does not promise that any chunk will be
		/// written, for example when every cue point lies beyond the last frame.
		/// </summary>
		public bool ContainsData()
		{
			if (_cuePoints != null && _cuePoints.Count > 0)
			{
				return true;
			}

			if (_listInfos != null && _listInfos.Count > 0)
			{
				return true;
			}
			
			if (_samplerChunks != null && _samplerChunks.Count > 0)
			{
				return true;
			}
			if (_instrument.IsSet)
			{
				return true;
			}
			if (_userDataChunks != null && _userDataChunks.Count > 0)
			{
				return true;
			}
			if (_broadcastExtension.State == PropertySetState.IsSet)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// The getter returns the live list, so callers that add or remove entries change this
		/// object directly; the setter keeps the given reference without copying, and the same
		/// holds for the other list properties below.
		/// </summary>
		[AudioFileMetadataList(
			AudioFileMetadataFormatWave.DescCuePoints,
			typeof(CuePoint),
			0, Int32.MaxValue,
			CuePoint.DescId, null)]
		public List<CuePoint> CuePoints
		{
			get
			{
				return _cuePoints;
			}
			set
			{
				_cuePoints = value;
			}
		}

		[AudioFileMetadataList(
			AudioFileMetadataFormatWave.DescListInfos,
			typeof(ListInfo),
			0, Int32.MaxValue,
			ListInfo.DescId, null)]
		public List<ListInfo> ListInfos
		{
			get
			{
				return _listInfos;
			}
			set
			{
				_listInfos = value;
			}
		}

		[AudioFileMetadataList(
			AudioFileMetadataFormatWave.DescSamplerChunks,
			typeof(SamplerChunk),
			0, Int32.MaxValue,
			"", null)]
		public List<SamplerChunk> SamplerChunks
		{
			get
			{
				return _samplerChunks;
			}
			set
			{
				_samplerChunks = value;
			}
		}

		[AudioFileMetadataClass(
			AudioFileMetadataFormatWave.DescInstrumentChunk,
			typeof(InstrumentChunk))]
		public InstrumentChunk Instrument
		{
			get
			{
				return _instrument;
			}
			set
			{
				_instrument = value;
			}
		}

		/// <summary>
		/// Holds chunks that LoadMetadata did not recognise, in file order, and the generic user
		/// data chunk under CylerelId; WriteUserDataChunks writes them back byte for byte in list
		/// order.
		/// </summary>
		[AudioFileMetadataList(
			AudioFileMetadataFormatWave.DescUserDataChunks,
			typeof(UserDataChunk),
			0, Int32.MaxValue,
			"", null)]
		public List<UserDataChunk> UserDataChunks
		{
			get
			{
				return _userDataChunks;
			}
			set
			{
				_userDataChunks = value;
			}
		}

		/// <summary>
		/// Replacing this wrapper replaces both the chunk values and the State that decides whether
		/// a bext chunk is written at all.
		/// </summary>
		[AudioFileMetadataClass(
			AudioFileMetadataFormatWave.DescBroadcastExtensionChunk,
			typeof(BroadcastExtensionChunk))]
		public AudioFileMetadataValue<BroadcastExtensionChunk> BroadcastExtension
		{
			get
			{
				return _broadcastExtension;
			}
			set
			{
				_broadcastExtension = value;
			}
		}

		/// <summary>
		/// List entries and the broadcast extension are copied through their copy constructors, and
		/// the instrument is copied in place. rhs must be exactly AudioFileMetadataFormatWave, so a
		/// subclass also fails the GetType test.
		/// </summary>
		public override AudioFileMetadataFormat op_Assign(AudioFileMetadataFormat rhs)
		{
			// Self-assignment is skipped; without this test the lists would be cleared before
			// being copied from, leaving them empty when rhs is this.
			if (this != rhs)
			{
				if (rhs.GetType() != typeof(AudioFileMetadataFormatWave))
				{
					throw new ArgumentNullException("AudioFileMetadataFormatWave::operator= - rhs must be a AudioFileMetadataFormatWave");
				}

				AudioFileMetadataFormatWave rhsAsAudioFileMetadataFormatWave = (AudioFileMetadataFormatWave)rhs;

				// Each entry is copied through its copy constructor, so later edits to the entries
				// of either object do not reach the other.
				_cuePoints.Clear();
				foreach(CuePoint rhsCuePoint in rhsAsAudioFileMetadataFormatWave._cuePoints)
				{
					_cuePoints.Add(new CuePoint(rhsCuePoint));
				}

				_listInfos.Clear();
				foreach (ListInfo rhsListInfo in rhsAsAudioFileMetadataFormatWave._listInfos)
				{
					_listInfos.Add(new ListInfo(rhsListInfo));
				}

				_samplerChunks.Clear();
				foreach(SamplerChunk rhsSamplerChunk in rhsAsAudioFileMetadataFormatWave._samplerChunks)
				{
					_samplerChunks.Add(new SamplerChunk(rhsSamplerChunk));
				}

				// The instrument is copied field by field into the existing object, including its
				// IsSet flag.
				_instrument.op_Assign(rhsAsAudioFileMetadataFormatWave._instrument);

				_userDataChunks.Clear();
				foreach (UserDataChunk rhsUserData in rhsAsAudioFileMetadataFormatWave._userDataChunks)
				{
					_userDataChunks.Add(new UserDataChunk(rhsUserData));
				}

				// The wrapper is rebuilt around a new BroadcastExtensionChunk so this object does
				// not share rhs's chunk; that copy gets its own coding history list, although the
				// list still holds rhs's row objects.
				_broadcastExtension = new AudioFileMetadataValue<BroadcastExtensionChunk>(
					new BroadcastExtensionChunk(rhsAsAudioFileMetadataFormatWave._broadcastExtension.Value),
					rhsAsAudioFileMetadataFormatWave._broadcastExtension.State);
			}
			return this;
		}

		/// <summary>
		/// Clears presence rather than values: the instrument keeps its byte fields with IsSet
		/// false, and the broadcast extension keeps its chunk, coding history rows included, with
		/// State NotSet. A later LoadMetadata that finds an inst or bext chunk overwrites those
		/// fields and appends coding history rows to that kept list.
		/// </summary>
		public override void Reset()
		{
			_cuePoints.Clear();
			_listInfos.Clear();
			_samplerChunks.Clear();
			_instrument.IsSet = false;
			_userDataChunks.Clear();
			_broadcastExtension = new AudioFileMetadataValue<BroadcastExtensionChunk>(
				_broadcastExtension.Value,
				PropertySetState.NotSet);
		}

		/// <summary>
		/// Nothing is cleared before reading: chunks that are found are appended to the current
		/// lists, so only after Reset does the object hold just this stream's contents. Problems in
		/// the chunk data end the read early and keep what was read before them, rather than
		/// throwing.
		/// </summary>
		public override void LoadMetadata(Stream stream)
		{
			if (stream == null)
			{
				throw new ArgumentNullException("AudioFileMetadataFormatWave::LoadMetadata - stream is null");
			}
			if (!stream.CanRead)
			{
				throw new ArgumentException("AudioFileMetadataFormatWave::LoadMetadata - stream must be readable");
			}
			if (!stream.CanSeek)
			{
				throw new ArgumentException("AudioFileMetadataFormatWave::LoadMetadata - stream must be seekable");
			}

			// Reading always starts at the beginning of the stream, whatever its position on
			// entry.
			stream.Seek(0, SeekOrigin.Begin);

			BinaryReader binReader = new BinaryReader(stream);

			// The RIFF and WAVE ids are read only to step over them and are not compared, so the
			// stream must already start with a RIFF header.
			binReader.ReadInt32(); // RIFF
			int riffSize = binReader.ReadInt32();
			// startPos is just after the size field, the point from which the RIFF size counts, so
			// the loop below compares the distance from here with riffSize; for example, a
			// riffSize of 1036 reads chunks until the position reaches startPos + 1036.
			long startPos = stream.Position;
			binReader.ReadInt32(); // WAVE

			int id, size;

			ASCIIEncoding ascii = new ASCIIEncoding();

			// A stream that ends right after the WAVE id has no chunks, so the method returns with
			// nothing added.
			if (stream.Position >= stream.Length)
			{
				return;
			}

			// Loop over all the chunks, until we are passed the total riff length....
			while(stream.Position -startPos < riffSize)
			{
				id = binReader.ReadInt32();

				// check if this is a valid 4CC char...
				byte[] reservedById = BitConverter.GetBytes(id);
				// Each of the four id bytes must lie between 32 and 127; any byte outside that
				// range ends the loop and keeps everything read so far.
				bool validId = true;
				foreach (byte b in reservedById)
				{
					if (b < 32 || b > 127)
					{
						validId = false;
						break;
					}
				}
				if (!validId)
				{
					// exit if the data is corrupt, or if we have encountered multiple RIFF contexts...
					// This ensures that all the loop can do, is find the first RIFF block...
					break;
				}

				// get the size of the chunk...
				size = binReader.ReadInt32();
				// A size of 0x80000000 or more reads as negative through ReadInt32 and also ends
				// the loop.
				if (size < 0)
				{
					break;
				}

				// The chunk's size field is not used to step past it: exactly 4 bytes for the
				// count plus 24 bytes per point are read, one unsigned 32-bit value for each of
				// the six fields. A count of zero or less adds no points.
				if (id == CueId)
				{
					int values = binReader.ReadInt32();
					if(values > 0)
					{
						// The count is widened to long before multiplying so a very large count
						// cannot overflow int; if the points would run past the end of the stream
						// the whole load stops here, keeping the chunks read earlier.
						if (!FitsInStream(stream, (long)values * 24))
						{
							return;
						}
						// The do-while loop is only entered with values above zero, so the
						// decrement reaches exactly zero after the last point.
						do
						{
							CuePoint cuePoint = new CuePoint();

							cuePoint.Id = (uint)binReader.ReadInt32();
							cuePoint.Position = (uint)binReader.ReadInt32();
							cuePoint.DataChunkId = (uint)binReader.ReadInt32();
							cuePoint.ChunkStart = (uint)binReader.ReadInt32();
							cuePoint.BlockStart = (uint)binReader.ReadInt32();
							cuePoint.SampleOffset = (uint)binReader.ReadInt32();
							if (_cuePoints == null)
							{
								_cuePoints = new List<CuePoint>();
							}
							_cuePoints.Add(cuePoint);
						} while (--values != 0);
					}
				}
				else if (id == PlstId)
				{
					// Each 12-byte entry gives a length and a repeat count for a cue point that is
					// already loaded with the same id; an entry whose id matches no loaded point
					// is read and dropped, so a plst chunk only has an effect when it comes after
					// its cue chunk in the file.
					int values = binReader.ReadInt32();
					if (values > 0)
					{
						if (!FitsInStream(stream, (long)values * 12))
						{
							return;
						}
						do
						{
							uint cuePointId;
							uint numSamples;
							uint numRepeats;

							cuePointId = (uint)binReader.ReadInt32();
							numSamples = (uint)binReader.ReadInt32();
							numRepeats = (uint)binReader.ReadInt32();
							if (_cuePoints != null)
							{
								for (int c = 0; c < _cuePoints.Count; c++)
								{
									if (_cuePoints[c].Id == cuePointId)
									{
										_cuePoints[c].Length = numSamples;
										_cuePoints[c].NumRepeats = numRepeats;
										break;
									}
								}
							}
						} while (--values > 0);
					}
				}
				else if (id == ListId)
				{
					// The list size counts from the list type field at the current position, so
					// this bound lies four bytes before the list's true end. For example, with the
					// type field at offset 100 and a size of 40 the list spans offsets 100 to 139
					// and the bound is 136; a sub-chunk header needs 8 bytes, so no complete
					// sub-chunk can start at 136 or later.
					long listEndPos = size + stream.Position - 4;
					int listType = binReader.ReadInt32();
					// Only adtl and INFO lists are parsed; after either one, the outer loop
					// continues from wherever the sub-chunk loop stopped.
					if (listType == AdtlId)
					{
						while (stream.Position < listEndPos)
						{
							int dataType = binReader.ReadInt32();
							int dataSize = binReader.ReadInt32();
							// A label sub-chunk holds a 4-byte cue id, the text and a terminating
							// NUL, so anything smaller than 5 bytes, or one running past the
							// stream, ends the whole load.
							if (dataType == LablId)
							{
								if (dataSize < 5 || !FitsInStream(stream, dataSize))
								{
									return;
								}
								int cueId = binReader.ReadInt32();
								// dataSize - 5 leaves out the cue id and the terminating NUL,
								// which is read separately on the next line; a dataSize of 10
								// gives 5 text bytes.
								byte[] stringBytes = binReader.ReadBytes(dataSize - 5);
								binReader.ReadByte();
								// An odd dataSize is followed by one pad byte so the next
								// sub-chunk starts on an even offset; the label "Hi" gives a
								// dataSize of 7, so one pad byte is skipped.
								if ((dataSize & 1) != 0)
								{
									binReader.ReadByte();
								}
								if (_cuePoints != null)
								{
									for (int c = 0; c < _cuePoints.Count; c++)
									{
										// Cue ids are held as uint, so they are cast to int for
										// comparison with the signed id read from the stream; the
										// first matching point takes the text and any later point
										// with the same id does not.
										if ((int)_cuePoints[c].Id == cueId)
										{
											_cuePoints[c].Label = ascii.GetString(stringBytes);
											break;
										}
									}
								}
							}
							else if (dataType == NoteId)
							{
								// Notes follow the same layout and size rules as labels and are
								// attached to the first cue point with the same id.
								if (dataSize < 5 || !FitsInStream(stream, dataSize))
								{
									return;
								}
								int cueId = binReader.ReadInt32();
								byte[] stringBytes = binReader.ReadBytes(dataSize - 5);
								binReader.ReadByte();
								if ((dataSize & 1) != 0)
								{
									binReader.ReadByte();
								}
								if (_cuePoints != null)
								{
									for (int c = 0; c < _cuePoints.Count; c++)
									{
										if ((int)_cuePoints[c].Id == cueId)
										{
											_cuePoints[c].Note = ascii.GetString(stringBytes);
											break;
										}
									}
								}
							}
							else if (dataType == LtxtId)
							{
								// Reads 20 bytes: cue id, sample length, purpose id and four
								// 16-bit codes. The 16-bit values are signed, so a stored 0xFFFF
								// becomes -1 and then 4294967295 after the cast to uint;
								// WriteListAdtl casts back to short, which restores the same 16
								// bits.
								int cueId = binReader.ReadInt32();
								int sampleLength = binReader.ReadInt32();
								int purposeId = binReader.ReadInt32();
								short country = binReader.ReadInt16();
								short language = binReader.ReadInt16();
								short dialect = binReader.ReadInt16();
								short codePage = binReader.ReadInt16();
								if (_cuePoints != null)
								{
									for (int c = 0; c < _cuePoints.Count; c++)
									{
										if ((int)_cuePoints[c].Id == cueId)
										{
											LabelledTextChunk ltxt = new LabelledTextChunk();
											ltxt.SampleLength = (uint)sampleLength;
											ltxt.PurposeId = (uint)purposeId;
											ltxt.Country = (uint)country;
											ltxt.Language = (uint)language;
											ltxt.Dialect = (uint)dialect;
											ltxt.CodePage = (uint)codePage;
											// Setting IsSet is what later makes
											// GetAsGenericMetadataFormat report this cue point as
											// a region instead of a marker.
											ltxt.IsSet = true;
											_cuePoints[c].LabelledTextChunk = ltxt;
											break;
										}
									}
								}
							}
							else
							{
								// Other adtl sub-chunks are skipped by their declared size; a
								// negative size ends the load, as it could not be skipped forward.
								if (dataSize < 0)
								{
									return;
								}
								stream.Seek(dataSize, SeekOrigin.Current);
							}
						}
					}
					else if (listType == InfoId)
					{
						// Each INFO entry is read as id, size and NUL-terminated ASCII text until
						// the list bound is reached.
						while (stream.Position < listEndPos)
						{
							int dataType = binReader.ReadInt32();
							byte[] listId = BitConverter.GetBytes(dataType);
							string infoId = ascii.GetString(listId);

							size = binReader.ReadInt32();
							// size includes the terminating NUL, so at least 1 is required; a
							// smaller size, or one running past the end of the stream, ends the
							// whole load.
							if (size < 1 || !FitsInStream(stream, size))
							{
								return;
							}
							// For the text "Bob" the size is 4: three text bytes are read here,
							// the NUL on the next line, and as 4 is even no pad byte follows.
							byte[] stringBytes = binReader.ReadBytes(size - 1);
							binReader.ReadByte();
							if ((size & 1) != 0)
							{
								binReader.ReadByte();
							}

							// Every entry is added whatever its id, and several entries with the
							// same id are all kept; GetListInfoValue later returns the first of
							// them.
							_listInfos.Add(new ListInfo(
								dataType,
								ascii.GetString(stringBytes)));
						}
					}
				}
				else if (id == SmplId)
				{
					// The nine 32-bit fields take 36 bytes and are followed by 24 bytes per loop;
					// the loop count read among them decides how many loops follow and is not
					// stored, because WriteSampler recomputes it.
					SamplerChunk smpl = new SamplerChunk();
					smpl.Manufacturer = (uint)binReader.ReadInt32();
					smpl.Product = (uint)binReader.ReadInt32();
					smpl.SamplePeriod = (uint)binReader.ReadInt32();
					smpl.MidiUnityNote = (uint)binReader.ReadInt32();
					smpl.MidiPitchFraction = (uint)binReader.ReadInt32();
					smpl.SmpteFormat = (SamplerChunkSmpteFormat)binReader.ReadInt32();
					smpl.SmpteOffset = (uint)binReader.ReadInt32();
					int numLoops = binReader.ReadInt32();
					smpl.SamplerData = (uint)binReader.ReadInt32();
					// A loop count of zero or less reads no loops; the sampler chunk is still
					// added.
					if (0 < numLoops)
					{
						if (!FitsInStream(stream, (long)numLoops * 24))
						{
							return;
						}
						do
						{
							SampleLoop sample = new SampleLoop();
							sample.CuePointId = (uint)binReader.ReadInt32();
							sample.LoopType = (SamplerLoopType)binReader.ReadInt32();
							sample.Start = (uint)binReader.ReadInt32();
							sample.End = (uint)binReader.ReadInt32();
							sample.Fraction = (uint)binReader.ReadInt32();
							sample.PlayCount = (uint)binReader.ReadInt32();
							if (smpl.SampleLoops == null)
							{
								smpl.SampleLoops = new List<SampleLoop>();
							}
							smpl.SampleLoops.Add(sample);
						}
						while(--numLoops > 0);
					}
					// Each smpl chunk in the file becomes its own SamplerChunk, so a file with two
					// of them produces two entries.
					_samplerChunks.Add(smpl);
				}
				else if (id == InstId)
				{
					// 8 values * 1 byte each...
					_instrument.UnshiftedNote = binReader.ReadByte();
					_instrument.FineTune = binReader.ReadByte();
					_instrument.Gain = binReader.ReadByte();
					_instrument.LowNote = binReader.ReadByte();
					_instrument.HighNote = binReader.ReadByte();
					_instrument.LowVelocity = binReader.ReadByte();
					_instrument.HighVelocity = binReader.ReadByte();
					// The eighth byte is the padding after the seven instrument values, so exactly
					// 8 bytes are read, matching a 7-byte chunk plus its pad; the chunk's own size
					// field is not consulted.
					binReader.ReadByte();
					// There is a single instrument object, so a second inst chunk in the file
					// overwrites the values of the first.
					_instrument.IsSet = true;
				}
				else if (id == BextId)
				{
					// The chunk must hold at least the 602-byte fixed part, and all of it must be
					// present in the stream, before anything is read; otherwise the whole load
					// stops.
					if (size < BroadcastExtensionChunk.FixedPartLength || !FitsInStream(stream, size))
					{
						return;
					}
					// The State is set to IsSet first while the existing chunk object is kept, and
					// the fields below are then written into that same object.
					_broadcastExtension = new AudioFileMetadataValue<BroadcastExtensionChunk>(_broadcastExtension.Value, PropertySetState.IsSet);
					byte[] stringBytes;
					// The ASCII fields are 256, 32, 32, 10 and 8 bytes long; trailing NUL padding
					// is trimmed, so a 32-byte field holding "ABC" followed by zeros gives "ABC".
					stringBytes = binReader.ReadBytes(256);
					_broadcastExtension.Value.Description = (AudioFileMetadataValue<string>)ascii.GetString(stringBytes).TrimEnd(new char[] { '\0' });
					stringBytes = binReader.ReadBytes(32);
					_broadcastExtension.Value.Originator = (AudioFileMetadataValue<string>)ascii.GetString(stringBytes).TrimEnd(new char[] { '\0' });
					stringBytes = binReader.ReadBytes(32);
					_broadcastExtension.Value.OriginatorReference = (AudioFileMetadataValue<string>)ascii.GetString(stringBytes).TrimEnd(new char[] { '\0' });
					stringBytes = binReader.ReadBytes(10);
					_broadcastExtension.Value.OriginationDate = (AudioFileMetadataValue<string>)ascii.GetString(stringBytes).TrimEnd(new char[] { '\0' });
					stringBytes = binReader.ReadBytes(8);
					_broadcastExtension.Value.OriginationTime = (AudioFileMetadataValue<string>)ascii.GetString(stringBytes).TrimEnd(new char[] { '\0' });
					_broadcastExtension.Value.TimeReferenceLow = (AudioFileMetadataValue<uint>)binReader.ReadUInt32();
					_broadcastExtension.Value.TimeReferenceHigh = (AudioFileMetadataValue<uint>)binReader.ReadUInt32();
					// Every version branch consumes 254 bytes after the version field, so the
					// coding history always starts 602 bytes into the chunk: version 0 skips 254,
					// version 1 reads a 64-byte UMID and skips 190, and version 2 or higher reads
					// the UMID plus five 2-byte loudness values and skips 180.
					_broadcastExtension.Value.Version = (AudioFileMetadataValue<Int16>)binReader.ReadInt16();
					if (_broadcastExtension.Value.Version.Value == 0)
					{
						// Fields that version 0 does not carry are marked NotSet while keeping
						// their current values, so stale values from an earlier load are not
						// reported as present.
						_broadcastExtension.Value.Umid = new AudioFileMetadataValue<byte[]>(_broadcastExtension.Value.Umid.Value, PropertySetState.NotSet);
						_broadcastExtension.Value.LoudnessValue = new AudioFileMetadataValue<float>(_broadcastExtension.Value.LoudnessValue.Value, PropertySetState.NotSet);
						_broadcastExtension.Value.LoudnessRange = new AudioFileMetadataValue<float>(_broadcastExtension.Value.LoudnessRange.Value, PropertySetState.NotSet);
						_broadcastExtension.Value.MaxTruePeakLevel = new AudioFileMetadataValue<float>(_broadcastExtension.Value.MaxTruePeakLevel.Value, PropertySetState.NotSet);
						_broadcastExtension.Value.MaxMomentaryLoudness = new AudioFileMetadataValue<float>(_broadcastExtension.Value.MaxMomentaryLoudness.Value, PropertySetState.NotSet);
						_broadcastExtension.Value.MaxShortTermLoudness = new AudioFileMetadataValue<float>(_broadcastExtension.Value.MaxShortTermLoudness.Value, PropertySetState.NotSet);
						binReader.ReadBytes(254);
					}
					else if (_broadcastExtension.Value.Version.Value == 1)
					{
						_broadcastExtension.Value.LoudnessValue = new AudioFileMetadataValue<float>(_broadcastExtension.Value.LoudnessValue.Value, PropertySetState.NotSet);
						_broadcastExtension.Value.LoudnessRange = new AudioFileMetadataValue<float>(_broadcastExtension.Value.LoudnessRange.Value, PropertySetState.NotSet);
						_broadcastExtension.Value.MaxTruePeakLevel = new AudioFileMetadataValue<float>(_broadcastExtension.Value.MaxTruePeakLevel.Value, PropertySetState.NotSet);
						_broadcastExtension.Value.MaxMomentaryLoudness = new AudioFileMetadataValue<float>(_broadcastExtension.Value.MaxMomentaryLoudness.Value, PropertySetState.NotSet);
						_broadcastExtension.Value.MaxShortTermLoudness = new AudioFileMetadataValue<float>(_broadcastExtension.Value.MaxShortTermLoudness.Value, PropertySetState.NotSet);
						_broadcastExtension.Value.Umid = (AudioFileMetadataValue<byte[]>)binReader.ReadBytes(64);
						binReader.ReadBytes(190);
					}
					else if (_broadcastExtension.Value.Version.Value >= 2)
					{
						_broadcastExtension.Value.Umid = (AudioFileMetadataValue<byte[]>)binReader.ReadBytes(64);
						short loudnessValueAsInt16 = binReader.ReadInt16();
						// Loudness values are stored as signed hundredths, so a stored -2300
						// becomes -23.0; this is the same conversion as Int16ToLoudnessValue.
						_broadcastExtension.Value.LoudnessValue = (AudioFileMetadataValue<float>)(float)((double)loudnessValueAsInt16 / 100);
						loudnessValueAsInt16 = binReader.ReadInt16();
						_broadcastExtension.Value.LoudnessRange = (AudioFileMetadataValue<float>)(float)((double)loudnessValueAsInt16 / 100);
						loudnessValueAsInt16 = binReader.ReadInt16();
						_broadcastExtension.Value.MaxTruePeakLevel = (AudioFileMetadataValue<float>)(float)((double)loudnessValueAsInt16 / 100);
						loudnessValueAsInt16 = binReader.ReadInt16();
						_broadcastExtension.Value.MaxMomentaryLoudness = (AudioFileMetadataValue<float>)(float)((double)loudnessValueAsInt16 / 100);
						loudnessValueAsInt16 = binReader.ReadInt16();
						_broadcastExtension.Value.MaxShortTermLoudness = (AudioFileMetadataValue<float>)(float)((double)loudnessValueAsInt16 / 100);
						binReader.ReadBytes(180);
					}
					
					// Coding History
					byte[] codingHistoryAsBytes = binReader.ReadBytes(size - 602);
					// Everything after the fixed part is coding history; a chunk size of 858
					// leaves 256 bytes, and trailing NUL padding is trimmed before the text is
					// split into rows.
					string codingHistoryAsString = ascii.GetString(codingHistoryAsBytes).TrimEnd(new char[] { '\0' });

					// Rows are separated by CR LF, and empty pieces, such as the one after a final
					// CR LF, are dropped.
					string[] codingHistoryRows = codingHistoryAsString.Split(
						new string[] { "\r\n" },
						StringSplitOptions.RemoveEmptyEntries);

					int numCodingHistoryRows = codingHistoryRows.Length;

					// With no rows the coding history is marked NotSet while its list is kept as
					// it is.
					if (numCodingHistoryRows == 0)
					{
						_broadcastExtension.Value.CodingHistory = new AudioFileMetadataValue<List<BroadcastExtensionCodingHistoryRow>>(
							_broadcastExtension.Value.CodingHistory.Value,
							PropertySetState.NotSet);
						
					}
					else
					{
						// Each row is split on commas into key=value parts; "A=PCM,F=48000,W=24"
						// gives three pairs in one row.
						for (int r = 0; r < codingHistoryRows.Length; r++)
						{
							string[] codingHistoryKeyValuePairs = codingHistoryRows[r].Split(
								new string[] { "," }, 
								StringSplitOptions.RemoveEmptyEntries);

							if (codingHistoryKeyValuePairs.Length == 0)
							{
								continue;
							}

							BroadcastExtensionCodingHistoryRow chRow = new BroadcastExtensionCodingHistoryRow();
							for (int p = 0; p < codingHistoryKeyValuePairs.Length; p++)
							{
								string[] keyValueArray = codingHistoryKeyValuePairs[p].Split(
									new string[] { "=" }, 
									StringSplitOptions.RemoveEmptyEntries);

								// A part without '=' or with more than one gives a count other
								// than two and is dropped, as is a part with an empty key or
								// value, because empty pieces are removed: "F=48000" is kept,
								// while "T=a=b" and "F=" are not.
								if (keyValueArray.Length == 2)
								{
									KeyValuePair<string, string> keyValue = new KeyValuePair<string, string>(keyValueArray[0], keyValueArray[1]);
									chRow.Variables.Value.Add(keyValue);
								}
							}
							// A row that yields no pairs is not added; kept rows are appended to
							// the existing coding history list rather than replacing it.
							if (chRow.Variables.Value.Count > 0)
							{
								_broadcastExtension.Value.CodingHistory.Value.Add(chRow);
							}
						}
					}
				}
				else if (id == FmtId || id == DataId)
				{
					// Do not preserve...
					stream.Seek(size, SeekOrigin.Current);
					// Format and sample data are skipped rather than stored; SaveMetadata only
					// appends after the existing data, so they never need to be written back. The
					// pad byte after an odd size is skipped only when at least one byte is left.
					if ((stream.Position + 1) <= stream.Length)
					{
						if ((size & 1) != 0)
						{
							binReader.ReadByte();
						}
					}
				}
				else
				{
					// Have to be careful here to make sure we don't run off the end of a file.
					// Some software can incorrectly store the size at the end of the file.
					if ((stream.Position + size) > stream.Length) break;
					// Unrecognised chunks, including ones with CylerelId, are stored raw with
					// their id so WriteUserDataChunks can write them back unchanged.
					UserDataChunk userData = new UserDataChunk();
					userData.Id = (uint)id;
					userData.Data = binReader.ReadBytes(size);
					_userDataChunks.Add(userData);

					// As with format and data, the pad byte after an odd size is skipped only when
					// a byte remains, so a file that ends without its final pad byte still loads.
					if ((stream.Position + 1) <= stream.Length)
					{
						if ((size & 1) != 0)
						{
							binReader.ReadByte();
						}
					}
				}

				// Reading stops once the stream is exhausted, even if the RIFF size claims more
				// data.
				if (stream.Position >= stream.Length) break;
			}
		}

		/// <summary>
		/// Appends this object's chunks after whatever the stream already holds and then patches
		/// the RIFF size at offset 4; existing chunks are neither removed nor rewritten, so the
		/// stream must not already contain the chunks being added. The stream must be readable,
		/// writable and seekable, and fileInfo.NumFrames bounds which cue points, playlist entries
		/// and loops are written.
		/// </summary>
		public override void SaveMetadata(Stream stream, AudioFileInfo fileInfo)
		{
			if (stream == null)
			{
				throw new ArgumentNullException("AudioFileMetadataFormatWave::SaveMetadata - stream is null");
			}
			if (!stream.CanRead)
			{
				throw new ArgumentException("AudioFileMetadataFormatWave::SaveMetadata - stream must be readable");
			}
			if (!stream.CanWrite)
			{
				throw new ArgumentException("AudioFileMetadataFormatWave::SaveMetadata - stream must be writable");
			}
			if (!stream.CanSeek)
			{
				throw new ArgumentException("AudioFileMetadataFormatWave::SaveMetadata - stream must be seekable");
			}

			// When Validate reports false the method returns without writing anything and without
			// raising an exception.
			if (Validate() == false)
			{
				return;
			}

			int endPos;

			ASCIIEncoding asciiEnc = new ASCIIEncoding();

			stream.Seek(0, SeekOrigin.Begin);
			BinaryReader binReader = new BinaryReader(stream);
			Dictionary<int, RiffChunk> reservedChunks = new Dictionary<int, RiffChunk>();

			binReader.ReadInt32();
			// endPos starts from the RIFF size already stored in the header, and each writer's
			// byte count is added to it.
			endPos = binReader.ReadInt32();
			binReader.ReadInt32();

			// All new chunks are appended at the current end of the stream.
			stream.Seek(0, SeekOrigin.End);

			// The chunks are appended in this fixed order, and each writer returns the bytes it
			// wrote including its 8-byte header and any pad byte, so the sum is the growth of the
			// RIFF size. For example, a stored size of 1000 and a cue chunk of two points (12 + 48
			// = 60 bytes) and nothing else give 1060.
			endPos += WriteCuePoints(stream, fileInfo);
			endPos += WritePlaylist(stream, fileInfo);
			endPos += WriteListAdtl(stream, fileInfo);
			endPos += WriteListInfo(stream, fileInfo);
			endPos += WriteSampler(stream, fileInfo);
			endPos += WriteInstrument(stream, fileInfo);
			endPos += WriteBroadcastExtension(stream, fileInfo);
			endPos += WriteUserDataChunks(stream, fileInfo);

			BinaryWriter binWriter = new BinaryWriter(stream);
			// The size is patched last because it is only known once every chunk has been written.
			stream.Seek(4, SeekOrigin.Begin);
			binWriter.Write((int)endPos);
		}

		/// <summary>
		/// Artist, title, date and comment go into INFO entries, where an empty string removes the
		/// entry; album has no entry here. rootNote only updates sampler chunks that already exist,
		/// so with none it is not stored, and the instrument chunk is left unchanged.
		/// </summary>
		public override void SetMetadataSimple(string artist, string title, string album, string date, string comment, int rootNote)
		{ 
			SetListInfoValue(IartId, artist);
			SetListInfoValue(InamId, title);
			SetListInfoValue(IcrdId, date);
			SetListInfoValue(IcmtId, comment);
			for (int s = 0; s < _samplerChunks.Count; s++)
			{
				_samplerChunks[s].MidiUnityNote = (uint)rootNote;
			}
		}

		/// <summary>
		/// Identifies this object as the Wave metadata format.
		/// </summary>
		public override AudioFileMetadataFormatType Type
		{
			get
			{
				return AudioFileMetadataFormatType.Wave;
			}
		}

		/// <summary>
		/// Returns the value of the first entry with the id, or an empty string, so a missing entry
		/// and an empty one look the same to callers.
		/// </summary>
		public string GetListInfoValue(int id)
		{
			foreach (ListInfo li in _listInfos)
			{
				if ((int)li.Id == id)
				{
					return li.Value;
				}
			}
			return "";
		}

		/// <summary>
		/// An empty string deletes every entry with the id; any other value updates all of them, or
		/// adds one entry when none exists.
		/// </summary>
		public void SetListInfoValue(int id, string value)
		{
			bool listInfoFound = false;
			// Walking backward lets RemoveAt drop an entry without shifting the entries that are
			// still to be visited.
			for (int li = _listInfos.Count - 1; li >= 0; li--)
			{
				if ((int)_listInfos[li].Id == id)
				{
					// Every entry with the id is updated or removed, so duplicates loaded from a
					// file all get the same value; only "" counts as empty, so a null value is
					// stored as it is.
					if (value != "")
					{
						_listInfos[li].Value = value;
					}
					else
					{
						_listInfos.RemoveAt(li);
					}
					listInfoFound = true;
				}
			}

			// A new entry goes at the end of the list, so it is written after all existing INFO
			// entries.
			if (!listInfoFound && value != "")
			{
				ListInfo newListInfo = new ListInfo(id, value);
				_listInfos.Add(newListInfo);
			}
		}

		/// <summary>
		/// Fills this object from a generic format, reading its properties by name. INFO text
		/// entries are replaced or removed, while markers, regions and loops are appended to what
		/// this object already holds rather than substituted for it.
		/// </summary>
		internal override void SetUsingGenericMetadataFormat(AudioFileMetadataFormat genericMetadataFormat)
		{
			PropertySetState propState = PropertySetState.NotSet;
			string value;

			value = (string)genericMetadataFormat.GetPropertyValue("Artist", ref propState);
			// A property that is not IsSet is passed on as an empty string, which removes the
			// matching INFO entry through the rule in SetListInfoValue.
			SetListInfoValue(IartId, propState == PropertySetState.IsSet ? value : "");

			value = (string)genericMetadataFormat.GetPropertyValue("Title", ref propState);
			SetListInfoValue(InamId, propState == PropertySetState.IsSet ? value : "");

			value = (string)genericMetadataFormat.GetPropertyValue("Date", ref propState);
			SetListInfoValue(IcrdId, propState == PropertySetState.IsSet ? value : "");

			value = (string)genericMetadataFormat.GetPropertyValue("Comment", ref propState);
			SetListInfoValue(IcmtId, propState == PropertySetState.IsSet ? value : "");

			IList iList;
			// Marker and region cue ids share this counter starting at 0, so three markers and two
			// regions get the ids 0 to 2 and 3 to 4; the ids of cue points already in the list are
			// not taken into account.
			uint id = 0;

			iList = (IList)genericMetadataFormat.GetPropertyValue("Markers", ref propState);
			if (iList != null)
			{
				foreach (object o in iList)
				{
					uint markerId = id++;
					// Marker objects are read through reflection by property name; an element
					// without a Name or Offset property makes GetProperty return null, and the
					// following GetValue call then throws.
					string markerName = (string)o.GetType().GetProperty("Name").GetValue(o, null);
					uint markerOffset = (uint)o.GetType().GetProperty("Offset").GetValue(o, null);
					CuePoint cuePoint = new CuePoint();
					cuePoint.Id = markerId;
					cuePoint.Label = markerName;
					cuePoint.SampleOffset = markerOffset;
					// IsSet false on the labelled text chunk marks the cue point as a marker, the
					// distinction GetAsGenericMetadataFormat uses to send it back to Markers.
					cuePoint.LabelledTextChunk.IsSet = false;
					_cuePoints.Add(cuePoint);
				}
			}

			iList = (IList)genericMetadataFormat.GetPropertyValue("Regions", ref propState);
			if (iList != null)
			{
				foreach (object o in iList)
				{
					uint regionId = id++;
					uint regionStartOffset = (uint)o.GetType().GetProperty("StartOffset").GetValue(o, null);
					uint regionEndOffset = (uint)o.GetType().GetProperty("EndOffset").GetValue(o, null);
					string regionText = (string)o.GetType().GetProperty("Text").GetValue(o, null);

					CuePoint cuePoint = new CuePoint();
					cuePoint.Id = regionId;
					cuePoint.Label = regionText;
					cuePoint.SampleOffset = regionStartOffset;
					// A region keeps its length rather than its end: StartOffset 1000 and
					// EndOffset 3000 give SampleOffset 1000 and SampleLength 2000, which
					// GetAsGenericMetadataFormat turns back into an end of 3000.
					cuePoint.LabelledTextChunk.SampleLength = regionEndOffset - regionStartOffset;
					cuePoint.LabelledTextChunk.IsSet = true;
					_cuePoints.Add(cuePoint);
				}
			}

			iList = (IList)genericMetadataFormat.GetPropertyValue("Loops", ref propState);
			if (iList != null)
			{
				foreach (object loop in iList)
				{
					uint loopStartOffset;
					uint loopEndOffset;
					LoopMode loopMode;
					uint loopCount;

					loopStartOffset = (uint)loop.GetType().GetProperty("StartOffset").GetValue(loop, null);
					loopEndOffset = (uint)loop.GetType().GetProperty("EndOffset").GetValue(loop, null);
					loopMode = (LoopMode)loop.GetType().GetProperty("Mode").GetValue(loop, null);
					loopCount = (uint)loop.GetType().GetProperty("Count").GetValue(loop, null);

					// Every loop goes into the first sampler chunk, which is created and added
					// when the list is empty.
					SamplerChunk smpl = null;
					if (_samplerChunks.Count > 0)
					{
						smpl = _samplerChunks[0];
					}
					if (smpl == null)
					{
						smpl = new SamplerChunk();
						_samplerChunks.Add(smpl);
					}

					SampleLoop smplLoop = new SampleLoop();
					// Loops created here are not tied to any cue point, so CuePointId is always 0.
					smplLoop.CuePointId = 0;

					// A mode other than these three leaves LoopType at whatever value a new
					// SampleLoop has.
					if (loopMode == LoopMode.Forward)
					{
						smplLoop.LoopType = SamplerLoopType.Forward;
					}
					else if (loopMode == LoopMode.Alternating)
					{
						smplLoop.LoopType = SamplerLoopType.Alternating;
					}
					else if (loopMode == LoopMode.Backward)
					{
						smplLoop.LoopType = SamplerLoopType.Backward;
					}
					smplLoop.Start = loopStartOffset;
					smplLoop.End = loopEndOffset;
					smplLoop.PlayCount = loopCount;
					smpl.SampleLoops.Add(smplLoop);
				}
			}

			// The root note is handled after the loops so that a sampler chunk created for them
			// also receives the note. The instrument stores it as a byte, so only the low 8 bits
			// of the value are kept there.
			uint genericRootNote;
			genericRootNote = (uint)genericMetadataFormat.GetPropertyValue("RootNote", ref propState);
			if (propState == PropertySetState.IsSet)
			{
				_instrument.IsSet = true;
				_instrument.UnshiftedNote = (byte)genericRootNote;
				for (int s = 0; s < _samplerChunks.Count; s++)
				{
					_samplerChunks[s].MidiUnityNote = genericRootNote;
				}
			}
			else
			{
				// Without a root note the instrument is marked unset and will not be written,
				// while the unity notes of the sampler chunks keep their current values.
				_instrument.IsSet = false;
			}

			// The generic user data travels in a single chunk with CylerelId. An existing one is
			// reused, otherwise one is added. With no user data, the last such chunk in the list
			// is removed.
			byte[] userDataAsBinary = AudioFileMetadataFormatGeneric.UserDataToBinary(genericMetadataFormat);
			if(userDataAsBinary != null)
			{
				UserDataChunk cylerel = null;
				for(int d = 0; d < _userDataChunks.Count; d++)
				{
					if(_userDataChunks[d].Id == CylerelId)
					{
						cylerel = _userDataChunks[d];
						break;
					}
				}
				if(cylerel == null)
				{
					cylerel = new UserDataChunk();
					cylerel.Id = CylerelId;
					_userDataChunks.Add(cylerel);
				}
				cylerel.Data = userDataAsBinary;
			}
			else
			{
				for (int d = _userDataChunks.Count - 1; d >= 0; d--)
				{
					if (_userDataChunks[d].Id == CylerelId)
					{
						_userDataChunks.RemoveAt(d);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Builds a fresh default generic format and copies INFO text, cue points, loops, root note
		/// and user data into it; this object is only read. The four text properties and RootNote
		/// are set only when the generic format defines them, while Markers, Regions and Loops are
		/// used without such a check.
		/// </summary>
		internal override AudioFileMetadataFormat GetAsGenericMetadataFormat()
		{
			AudioFileMetadataFormat genericMetadataFormat;

			genericMetadataFormat = AudioFileWave.GenerateDefaultGenericMetadataFormat();

			string listInfoValue;

			listInfoValue = GetListInfoValue(AudioFileMetadataFormatWave.IartId);
			if (genericMetadataFormat.PropertyExists("Artist"))
			{
				// An empty or missing INFO value is passed along with NotSet, so the generic side
				// sees it as absent.
				genericMetadataFormat.SetPropertyValue("Artist", listInfoValue, listInfoValue != "" ? PropertySetState.IsSet : PropertySetState.NotSet);
			}

			listInfoValue = GetListInfoValue(AudioFileMetadataFormatWave.InamId);
			if (genericMetadataFormat.PropertyExists("Title"))
			{
				genericMetadataFormat.SetPropertyValue("Title", listInfoValue, listInfoValue != "" ? PropertySetState.IsSet : PropertySetState.NotSet);
			}

			listInfoValue = GetListInfoValue(AudioFileMetadataFormatWave.IcrdId);
			if (genericMetadataFormat.PropertyExists("Date"))
			{
				genericMetadataFormat.SetPropertyValue("Date", listInfoValue, listInfoValue != "" ? PropertySetState.IsSet : PropertySetState.NotSet);
			}

			listInfoValue = GetListInfoValue(AudioFileMetadataFormatWave.IcmtId);
			if (genericMetadataFormat.PropertyExists("Comment"))
			{
				genericMetadataFormat.SetPropertyValue("Comment", listInfoValue, listInfoValue != "" ? PropertySetState.IsSet : PropertySetState.NotSet);
			}

			PropertySetState propState = PropertySetState.NotSet;

			// Cue points are split by their labelled text flag: those without it become markers
			// here, and those with it become regions in the next loop, mirroring how
			// SetUsingGenericMetadataFormat creates them.
			for(int ci = 0; ci < this._cuePoints.Count; ci++)
			{
				if (this._cuePoints[ci].LabelledTextChunk.IsSet == false)
				{
					object markers = genericMetadataFormat.GetPropertyValue("Markers", ref propState);
					// The element type of the Markers list is taken from its first generic
					// argument and built with that type's first constructor and an empty argument
					// array, so the list must be generic and that constructor parameterless;
					// regions and loops are built the same way.
					object markerMember = markers.GetType().GetGenericArguments()[0].GetConstructors()[0].Invoke(new Type[0] { });
					markerMember.GetType().GetProperty("Name").SetValue(markerMember, _cuePoints[ci].Label, null);
					markerMember.GetType().GetProperty("Offset").SetValue(markerMember, _cuePoints[ci].SampleOffset, null);
					((IList)markers).Add(markerMember);
				}
			}

			for (int ci = 0; ci < this._cuePoints.Count; ci++)
			{
				if (this._cuePoints[ci].LabelledTextChunk.IsSet == true)
				{
					object regions = genericMetadataFormat.GetPropertyValue("Regions", ref propState);
					object regionMember = regions.GetType().GetGenericArguments()[0].GetConstructors()[0].Invoke(new Type[0] { });
					regionMember.GetType().GetProperty("Text").SetValue(regionMember, _cuePoints[ci].Label, null);
					regionMember.GetType().GetProperty("StartOffset").SetValue(regionMember, _cuePoints[ci].SampleOffset, null);
					// The region end is rebuilt as SampleLength + SampleOffset, the inverse of the
					// subtraction in SetUsingGenericMetadataFormat.
					regionMember.GetType().GetProperty("EndOffset").SetValue(regionMember, _cuePoints[ci].LabelledTextChunk.SampleLength + _cuePoints[ci].SampleOffset, null);
					((IList)regions).Add(regionMember);
				}
			}

			// Loops from every sampler chunk are gathered into one generic list; which chunk a
			// loop came from is not kept.
			for (int smpli = 0; smpli < this._samplerChunks.Count; smpli++)
			{
				for (int sloopi = 0; sloopi < this._samplerChunks[smpli].SampleLoops.Count; sloopi++)
				{
					object loops = genericMetadataFormat.GetPropertyValue("Loops", ref propState);
					object loopMember = loops.GetType().GetGenericArguments()[0].GetConstructors()[0].Invoke(new Type[0] { });
					loopMember.GetType().GetProperty("StartOffset").SetValue(loopMember, this._samplerChunks[smpli].SampleLoops[sloopi].Start, null);
					loopMember.GetType().GetProperty("EndOffset").SetValue(loopMember, this._samplerChunks[smpli].SampleLoops[sloopi].End, null);
					loopMember.GetType().GetProperty("Count").SetValue(loopMember, this._samplerChunks[smpli].SampleLoops[sloopi].PlayCount, null);

					// Mode starts as Forward and is overwritten only for Alternating or Backward,
					// so any other loop type is reported as Forward.
					loopMember.GetType().GetProperty("Mode").SetValue(loopMember, LoopMode.Forward, null);
					if (this._samplerChunks[smpli].SampleLoops[sloopi].LoopType == SamplerLoopType.Alternating)
					{
						loopMember.GetType().GetProperty("Mode").SetValue(loopMember, LoopMode.Alternating, null);
					}
					if (this._samplerChunks[smpli].SampleLoops[sloopi].LoopType == SamplerLoopType.Backward)
					{
						loopMember.GetType().GetProperty("Mode").SetValue(loopMember, LoopMode.Backward, null);
					}
					((IList)loops).Add(loopMember);
				}
			}

			// The instrument's unshifted note wins when the instrument is set; otherwise the first
			// sampler chunk's unity note is used, and with neither the note is 0 and NotSet. For
			// example, an unset instrument and a sampler unity note of 62 give 62 with IsSet.
			uint rootNote = 0;
			bool rootNoteFound = false;
			if (this._instrument.IsSet == true)
			{
				rootNote = this._instrument.UnshiftedNote;
				rootNoteFound = true;
			}
			else if (this._samplerChunks.Count > 0)
			{
				rootNote = this._samplerChunks[0].MidiUnityNote;
				rootNoteFound = true;
			}
			if (genericMetadataFormat.PropertyExists("RootNote"))
			{
				genericMetadataFormat.SetPropertyValue("RootNote", rootNote, rootNoteFound ? PropertySetState.IsSet : PropertySetState.NotSet);
			}

			// Every chunk with CylerelId is applied, in list order.
			for (int d = 0; d < _userDataChunks.Count; d++)
			{
				if (_userDataChunks[d].Id == CylerelId)
				{
					AudioFileMetadataFormatGeneric.BinaryToUserData(_userDataChunks[d].Data, genericMetadataFormat);
				}
			}
			
			return genericMetadataFormat;
		}

		/// <summary>
		/// Writes a cue chunk holding only the points whose Position is below fileInfo.NumFrames
		/// and returns 12 + 24 per point written: three such points give a size field of 76 and a
		/// return of 84. Nothing is written and 0 is returned when no point qualifies.
		/// </summary>
		private int WriteCuePoints(Stream stream, AudioFileInfo fileInfo)
		{
			if (_cuePoints.Count == 0)
			{
				return 0;
			}
			int endPos;
			BinaryWriter binWriter;
			// Calculate the total number of valid Cue Points...
			int numMarkers = 0;
			// The points are counted first because the chunk size and the count must be written
			// before the entries themselves.
			for (int c = 0; c < _cuePoints.Count; c++)
			{
				if (_cuePoints[c].Position < fileInfo.NumFrames)
				{
					numMarkers++;
				}
			}

			if (numMarkers == 0)
			{
				return 0;
			}

			binWriter = new BinaryWriter(stream);
			binWriter.Write(AudioFileMetadataFormatWave.CueId);
			binWriter.Write(numMarkers * 24 + 4);
			binWriter.Write(numMarkers);
			endPos = 12;
			for (int c = 0; c < _cuePoints.Count; c++)
			{
				if (_cuePoints[c].Position < fileInfo.NumFrames)
				{
					binWriter.Write(_cuePoints[c].Id);
					binWriter.Write(_cuePoints[c].Position);
					binWriter.Write(_cuePoints[c].DataChunkId);
					binWriter.Write(_cuePoints[c].ChunkStart);
					binWriter.Write(_cuePoints[c].BlockStart);
					binWriter.Write(_cuePoints[c].SampleOffset);
					endPos += 24;
				}
			}

			return endPos;
		}

		/// <summary>
		/// Writes a plst entry for each cue point that lies before fileInfo.NumFrames and has both
		/// a nonzero Length and a nonzero NumRepeats, returning 12 + 12 per entry, or 0 with
		/// nothing written when none qualifies.
		/// </summary>
		private int WritePlaylist(Stream stream, AudioFileInfo fileInfo)
		{
			BinaryWriter binWriter;
			int numPlistRows, endPos, c;
			uint numSamples;
			
			if (_cuePoints == null)
			{
				return 0;
			}

			if (_cuePoints.Count == 0)
			{
				return 0;
			}

			// Calculate the total number of valid Plst Points...
			
			numPlistRows = 0;
			for (c = 0; c < _cuePoints.Count; c++)
			{
				if (_cuePoints[c].Position < fileInfo.NumFrames)
				{
					if (_cuePoints[c].Length > 0)
					{
						if (_cuePoints[c].NumRepeats > 0)
						{
							numPlistRows++;
						}
					}
				}
			}
			if (numPlistRows == 0)
			{
				return 0;
			}

			binWriter = new BinaryWriter(stream);

			endPos = 0;

			if (numPlistRows > 0)
			{
				binWriter.Write(AudioFileMetadataFormatWave.PlstId);
				binWriter.Write(numPlistRows * 12 + 4);
				binWriter.Write(numPlistRows);
				endPos = 12;

				for (c = 0; c < _cuePoints.Count; c++)
				{
					if (_cuePoints[c].Position < fileInfo.NumFrames)
					{
						if (_cuePoints[c].Length != 0)
						{
							if (_cuePoints[c].NumRepeats != 0)
							{
								binWriter.Write(_cuePoints[c].Id);
								numSamples = _cuePoints[c].Length;
								// The length is cut back so the playlist does not reach past the
								// last frame: with NumFrames 1000, Position 900 and Length 300,
								// the value written is 100.
								if (_cuePoints[c].Position + numSamples > fileInfo.NumFrames)
								{
									numSamples = (uint)fileInfo.NumFrames - _cuePoints[c].Position;
								}
								binWriter.Write(numSamples);
								binWriter.Write(_cuePoints[c].NumRepeats);
								endPos += 12;
							}
						}
					}
				}
			}

			return endPos;
		}

		/// <summary>
		/// Writes one LIST adtl chunk holding label, note and labelled text sub-chunks for the cue
		/// points before fileInfo.NumFrames, grouped by kind rather than by cue point: all labels
		/// first, then all notes, then all labelled text entries. Null and empty labels or notes
		/// are not written.
		/// </summary>
		private int WriteListAdtl(Stream stream, AudioFileInfo fileInfo)
		{
			if (_cuePoints == null)
			{
				return 0;
			}

			if (_cuePoints.Count == 0)
			{
				return 0;
			}

			// Calculate Label Rows total...
			int numLabelRows;
			int numNoteRows;
			int numLabelledTextRows;

			numLabelRows = 0;
			numNoteRows = 0;
			numLabelledTextRows = 0;
			for (int c = 0; c < _cuePoints.Count; c++)
			{
				if (_cuePoints[c].Position < fileInfo.NumFrames)
				{
					if (_cuePoints[c].Label != null)
					{
						if (_cuePoints[c].Label != "")
						{
							numLabelRows++;
						}
					}

					if (_cuePoints[c].Position < fileInfo.NumFrames)
					{
						if (_cuePoints[c].Note != null)
						{
							if(_cuePoints[c].Note != "")
							{
								numNoteRows++;
							}
						}
					}

					if (_cuePoints[c].Position < fileInfo.NumFrames)
					{
						if (_cuePoints[c].LabelledTextChunk.IsSet == true)
						{
							numLabelledTextRows++;
						}
					}
				}
			}

			if (numLabelRows == 0 && numNoteRows == 0 && numLabelledTextRows == 0)
			{
				return 0;
			}

			BinaryWriter binWriter = new BinaryWriter(stream);
			int size = 0;

			long endPos = 0;

			bool addedStringPaddingByte = false;

			// Write the label block
			binWriter.Write(AudioFileMetadataFormatWave.ListId);
			size = 0;
			// The list size is not known yet, so a zero placeholder is written here and its
			// position is kept so the real size can be filled in at the end.
			long listTotalSizePos = stream.Position;
			binWriter.Write(0);
			binWriter.Write(AudioFileMetadataFormatWave.AdtlId);

			if (numLabelRows != 0)
			{
				for (int c = 0; c < _cuePoints.Count; c++)
				{
					if (_cuePoints[c].Position < fileInfo.NumFrames)
					{
						if (_cuePoints[c].Label != null)
						{
							if (_cuePoints[c].Label != "")
							{
								binWriter.Write(AudioFileMetadataFormatWave.LablId);
								long numLabelBytesPos = stream.Position;
								binWriter.Write(0);
								binWriter.Write(_cuePoints[c].Id);
								// WriteString returns the text bytes plus the NUL, and 4 more
								// bytes count the cue id: the label "Hi" gives 3 + 4 = 7.
								int numLabelBytes = WriteString(stream, _cuePoints[c].Label, out addedStringPaddingByte) + 4;  // + cue point id
								endPos = stream.Position;
								stream.Seek(numLabelBytesPos,SeekOrigin.Begin);
								binWriter.Write(numLabelBytes);
								stream.Seek(endPos,SeekOrigin.Begin);
								// The sub-chunk's own size field excludes the pad byte, but the
								// list total includes it along with the 8-byte sub-chunk header:
								// "Hi" adds 1 + 7 + 8 = 16.
								size += (addedStringPaddingByte == true ? 1 : 0) + numLabelBytes + 8; // + label prefix + byte count        
							}
						}
					}
				}
			}

			if (numNoteRows != 0)
			{
				for (int c = 0; c < _cuePoints.Count; c++)
				{
					if (_cuePoints[c].Position < fileInfo.NumFrames)
					{
						if (_cuePoints[c].Note != null)
						{
							if (_cuePoints[c].Note != "")
							{
								binWriter.Write(AudioFileMetadataFormatWave.NoteId);
								long numNoteBytesPos = stream.Position;
								binWriter.Write(0);
								binWriter.Write(_cuePoints[c].Id);
								int numNoteBytes = WriteString(stream, _cuePoints[c].Note, out addedStringPaddingByte) + 4;  // + cue point id
								endPos = stream.Position;
								stream.Seek(numNoteBytesPos,SeekOrigin.Begin);
								binWriter.Write(numNoteBytes);
								stream.Seek(endPos,SeekOrigin.Begin);
								size += (addedStringPaddingByte == true ? 1 : 0) + numNoteBytes + 8; // + note prefix + byte count        
							}
						}
					}
				}
			}

			if (numLabelledTextRows != 0)
			{
				for (int c = 0; c < _cuePoints.Count; c++)
				{
					if (_cuePoints[c].Position < fileInfo.NumFrames)
					{
						if (_cuePoints[c].LabelledTextChunk.IsSet == true)
						{
							// Only the 20 fixed bytes are written, with no text, so the size field
							// is always 20 and each entry adds 28 bytes including its header.
							binWriter.Write(AudioFileMetadataFormatWave.LtxtId);
							long ltxtPos = stream.Position;
							binWriter.Write(0);
							binWriter.Write(_cuePoints[c].Id);
							binWriter.Write(_cuePoints[c].LabelledTextChunk.SampleLength);
							binWriter.Write(_cuePoints[c].LabelledTextChunk.PurposeId);
							binWriter.Write((short)_cuePoints[c].LabelledTextChunk.Country);
							binWriter.Write((short)_cuePoints[c].LabelledTextChunk.Language);
							binWriter.Write((short)_cuePoints[c].LabelledTextChunk.Dialect);
							binWriter.Write((short)_cuePoints[c].LabelledTextChunk.CodePage);

							endPos = stream.Position;
							stream.Seek(ltxtPos, SeekOrigin.Begin);
							binWriter.Write((int)20);
							stream.Seek(endPos, SeekOrigin.Begin);
							size += 28;
						}
					}
				}
			}

			endPos = stream.Position;
			stream.Seek(listTotalSizePos, SeekOrigin.Begin);
			// The list size counts the adtl type plus every sub-chunk, and the return adds the
			// LIST id and the size field: one 16-byte label entry gives a size field of 20 and a
			// return of 28.
			binWriter.Write(size + 4);
			stream.Seek(endPos, SeekOrigin.Begin);
			return size + 8 + 4;
		}

		/// <summary>
		/// Writes every INFO entry in list order, whatever its id, into one LIST INFO chunk,
		/// returning 0 with nothing written when the list is empty.
		/// </summary>
		private int WriteListInfo(Stream stream, AudioFileInfo fileInfo)
		{
			if (_listInfos.Count == 0)
			{
				return 0;
			}
			BinaryWriter binWriter = new BinaryWriter(stream);
			bool addedStringPaddingByte = false;
			long endPos;

			binWriter.Write(AudioFileMetadataFormatWave.ListId);
			int size = 0;
			long sizePos = stream.Position;
			binWriter.Write(0);
			binWriter.Write(AudioFileMetadataFormatWave.InfoId);
			foreach (ListInfo li in _listInfos)
			{
				binWriter.Write((int)li.Id);
				size += 4;
				long numBytesPos = stream.Position;
				binWriter.Write(0);
				int numBytes = WriteString(stream, li.Value, out addedStringPaddingByte);
				endPos = stream.Position;
				stream.Seek(numBytesPos, SeekOrigin.Begin);
				binWriter.Write(numBytes);
				stream.Seek(endPos, SeekOrigin.Begin);
				// Each entry adds its id, its size field, its text with NUL and any pad byte:
				// "Bob" adds 4 + 4 + 4 = 12, and "Hi" adds 4 + 4 + 3 + 1 = 12.
				size += (addedStringPaddingByte == true ? 1 : 0) + numBytes + 4;
			}
			endPos = stream.Position;
			stream.Seek(sizePos, SeekOrigin.Begin);
			binWriter.Write(size + 4);
			stream.Seek(endPos, SeekOrigin.Begin);
			// The LIST size field counts the INFO type plus the entries, and the return adds the
			// 8-byte LIST header to that.
			return size + 12;
		}

		/// <summary>
		/// Writes one smpl chunk per sampler chunk that has at least one loop starting before
		/// fileInfo.NumFrames; a sampler chunk without such a loop is not written at all, so its
		/// unity note and other fields are lost from the saved stream.
		/// </summary>
		private int WriteSampler(Stream stream, AudioFileInfo fileInfo)
		{
			// Do we write anything...
			if (_samplerChunks == null)
			{
				return 0;
			}

			// We can't write to the stream if their is nothing to write.
			if (_samplerChunks.Count == 0)
			{
				return 0;
			}

			int valid = 0;
			int size;
			BinaryWriter sw = new BinaryWriter(stream);
			size = 0;
			for(int ssi = 0; ssi < _samplerChunks.Count; ssi++)
			{
				valid = 0;
				for (int sli = 0; sli < _samplerChunks[ssi].SampleLoops.Count; sli++)
				{
					if (_samplerChunks[ssi].SampleLoops[sli].Start < fileInfo.NumFrames)
					{
						valid++;
					}
				}
				if (valid != 0)
				{
					sw.Write(AudioFileMetadataFormatWave.SmplId);

					// The size field is 36 bytes of fixed fields plus 24 per loop, and the return
					// adds the 8-byte header: two loops give a size field of 84 and 92 bytes
					// written.
					sw.Write((valid * 24) + 36);
					sw.Write(_samplerChunks[ssi].Manufacturer);
					sw.Write(_samplerChunks[ssi].Product);
					sw.Write(_samplerChunks[ssi].SamplePeriod);
					sw.Write(_samplerChunks[ssi].MidiUnityNote);
					sw.Write(_samplerChunks[ssi].MidiPitchFraction);
					sw.Write((int)_samplerChunks[ssi].SmpteFormat);
					sw.Write(_samplerChunks[ssi].SmpteOffset);
					// The count written is the number of loops actually written, not the length of
					// the list, so the loop count and the chunk size agree.
					sw.Write(valid);
					sw.Write(_samplerChunks[ssi].SamplerData);
					size += 44;
					for (int sli = 0; sli < _samplerChunks[ssi].SampleLoops.Count; sli++)
					{
						if (_samplerChunks[ssi].SampleLoops[sli].Start < fileInfo.NumFrames)
						{
							sw.Write(_samplerChunks[ssi].SampleLoops[sli].CuePointId);
							sw.Write((int)_samplerChunks[ssi].SampleLoops[sli].LoopType);
							sw.Write(_samplerChunks[ssi].SampleLoops[sli].Start);
							uint value = _samplerChunks[ssi].SampleLoops[sli].End;
							// A loop end beyond the last frame is cut back to fileInfo.NumFrames,
							// while the start is already known to lie before it.
							if (value > fileInfo.NumFrames) value = (uint)fileInfo.NumFrames;
							sw.Write(value);
							sw.Write(_samplerChunks[ssi].SampleLoops[sli].Fraction);
							sw.Write(_samplerChunks[ssi].SampleLoops[sli].PlayCount);
							size += 24;
						}
					}
				}
			}
			return size;
		}

		/// <summary>
		/// Writes a fixed 16-byte inst chunk: the 8-byte header, the seven values and a zero pad
		/// byte, but only when the instrument is marked set.
		/// </summary>
		private int WriteInstrument(Stream stream, AudioFileInfo fileInfo)
		{
			// Do we write anything...
			if (_instrument.IsSet == false)
			{
				return 0;
			}

			BinaryWriter sw = new BinaryWriter(stream);
			sw.Write(AudioFileMetadataFormatWave.InstId);
			sw.Write(7);
			sw.Write(_instrument.UnshiftedNote);
			// In the default unchecked context the sbyte cast keeps the same bit pattern, so a
			// FineTune of 253 is written as the byte 0xFD, the two's complement of -3.
			sw.Write((sbyte)_instrument.FineTune);
			sw.Write((sbyte)_instrument.Gain);
			sw.Write(_instrument.LowNote);
			sw.Write(_instrument.HighNote);
			sw.Write(_instrument.LowVelocity);
			sw.Write(_instrument.HighVelocity);
			sw.Write((byte)0);
			return 16;
		}

		/// <summary>
		/// Writes each user data chunk as id, length, raw bytes and a pad byte after an odd length,
		/// returning the total: a 5-byte chunk adds 8 + 5 + 1 = 14.
		/// </summary>
		private int WriteUserDataChunks(Stream stream, AudioFileInfo fileInfo)
		{
			// Do we write anything...
			if (_userDataChunks == null)
			{
				return 0;
			}

			if (_userDataChunks.Count == 0)
			{
				return 0;
			}

			int endPos;
			BinaryWriter binWriter = new BinaryWriter(stream);

			endPos = 0;
			for (int c = 0; c < _userDataChunks.Count; c++)
			{
				binWriter.Write(_userDataChunks[c].Id);
				binWriter.Write(_userDataChunks[c].Data.Length);
				binWriter.Write(_userDataChunks[c].Data);
				endPos += _userDataChunks[c].Data.Length + 8;
				if ((_userDataChunks[c].Data.Length & 1) != 0)
				{
					binWriter.Write((byte)0);
					endPos += 1;
				}
			}

			return endPos;
		}

		/// <summary>
		/// Writes a bext chunk when the State is not NotSet: the fixed text fields, the time
		/// reference, the version, the version-specific block and the coding history. The size
		/// field is written as a placeholder first and patched at the end, once the length of the
		/// coding history is known.
		/// </summary>
		private int WriteBroadcastExtension(Stream stream, AudioFileInfo fileInfo)
		{
			// Do we write anything...
			if (_broadcastExtension.State == PropertySetState.NotSet)
			{
				return 0;
			}

			byte[] stringByteArray;
			BinaryWriter binWriter = new BinaryWriter(stream);
			string stringValue;
			int newSize;
			long endPos;
			ASCIIEncoding asciiEnc = new ASCIIEncoding();

			binWriter.Write(AudioFileMetadataFormatWave.BextId);

			// This has to be calculated after everything else has been written out...
			long sizePos = stream.Position;
			binWriter.Write(0);

			// Each text field is written into a zero-filled buffer of fixed size, so shorter text
			// is padded with NULs. A string longer than its buffer makes GetBytes throw an
			// ArgumentException, and characters outside ASCII are encoded as '?'.
			stringByteArray = new Byte[256];
			stringValue = _broadcastExtension.Value.Description.Value;
			asciiEnc.GetBytes(stringValue, 0, stringValue.Length, stringByteArray, 0);
			binWriter.Write(stringByteArray);

			stringByteArray = new Byte[32];
			stringValue = _broadcastExtension.Value.Originator.Value;
			asciiEnc.GetBytes(stringValue, 0, stringValue.Length, stringByteArray, 0);
			binWriter.Write(stringByteArray);

			stringByteArray = new Byte[32];
			stringValue = _broadcastExtension.Value.OriginatorReference.Value;
			asciiEnc.GetBytes(stringValue, 0, stringValue.Length, stringByteArray, 0);
			binWriter.Write(stringByteArray);

			stringByteArray = new Byte[10];
			stringValue = _broadcastExtension.Value.OriginationDate.Value;
			asciiEnc.GetBytes(stringValue, 0, stringValue.Length, stringByteArray, 0);
			binWriter.Write(stringByteArray);

			stringByteArray = new Byte[8];
			stringValue = _broadcastExtension.Value.OriginationTime.Value;
			asciiEnc.GetBytes(stringValue, 0, stringValue.Length, stringByteArray, 0);
			binWriter.Write(stringByteArray);

			binWriter.Write((uint)_broadcastExtension.Value.TimeReferenceLow.Value);
			binWriter.Write((uint)_broadcastExtension.Value.TimeReferenceHigh.Value);

			// Each version branch below resets this to the 602-byte fixed part plus the 8-byte
			// header, that is 610, before the coding history blocks are added.
			newSize = 354; // we need this later...

			// Version 0 writes a zero version followed by 254 zero bytes, so no UMID or loudness
			// data is stored even if those fields are set.
			if (_broadcastExtension.Value.Version.Value == 0)
			{
				binWriter.Write((Int16)0);
				stringByteArray = new Byte[254];
				binWriter.Write(stringByteArray);
				newSize = 602 + 8;
			}
			else if (_broadcastExtension.Value.Version.Value == 1)
			{
				binWriter.Write((Int16)_broadcastExtension.Value.Version.Value);
				// A set UMID is written as it is, so the layout stays 602 bytes only if it holds
				// exactly UmidLength bytes; an unset one is written as 64 zero bytes.
				if(_broadcastExtension.Value.Umid.State == PropertySetState.IsSet)
				{
					binWriter.Write((byte[])_broadcastExtension.Value.Umid.Value);
				}
				else
				{
					stringByteArray = new Byte[64];
					binWriter.Write(stringByteArray);
				}
				stringByteArray = new Byte[190];
				binWriter.Write(stringByteArray);
				newSize = 602 + 8;
			}
			else if (_broadcastExtension.Value.Version.Value >= 2)
			{
				// Any version of 2 or above is written with the version 2 layout, as it is read.
				binWriter.Write((Int16)_broadcastExtension.Value.Version.Value);
				if (_broadcastExtension.Value.Umid.State == PropertySetState.IsSet)
				{
					binWriter.Write((byte[])_broadcastExtension.Value.Umid.Value);
				}
				else
				{
					stringByteArray = new Byte[64];
					binWriter.Write(stringByteArray);
				}
				// Loudness values are stored as signed hundredths rounded away from zero: -23.0
				// gives -2300, and 0.125 gives 12.5 rounded to 13.
				binWriter.Write(AudioFileMetadataFormatWave.BroadcastExtensionChunk.LoudnessValueToInt16((float)_broadcastExtension.Value.LoudnessValue));
				binWriter.Write(AudioFileMetadataFormatWave.BroadcastExtensionChunk.LoudnessValueToInt16((float)_broadcastExtension.Value.LoudnessRange));
				binWriter.Write(AudioFileMetadataFormatWave.BroadcastExtensionChunk.LoudnessValueToInt16((float)_broadcastExtension.Value.MaxTruePeakLevel));
				binWriter.Write(AudioFileMetadataFormatWave.BroadcastExtensionChunk.LoudnessValueToInt16((float)_broadcastExtension.Value.MaxMomentaryLoudness));
				binWriter.Write(AudioFileMetadataFormatWave.BroadcastExtensionChunk.LoudnessValueToInt16((float)_broadcastExtension.Value.MaxShortTermLoudness));
				stringByteArray = new Byte[180];
				binWriter.Write(stringByteArray);
				newSize = 602 + 8;
			}

			// Each row is formatted as key=value pairs joined by commas and ended with CR LF, and
			// each row is written into its own 256-byte zero-filled block, so a formatted row
			// longer than 256 characters throws. Two rows give 610 + 512 = 1122 bytes and a size
			// field of 1114.
			if (_broadcastExtension.Value.CodingHistory.Value.Count > 0)
			{
				string[] codingHistoryRows = new string [_broadcastExtension.Value.CodingHistory.Value.Count];

				int chRow = 0;
				foreach (BroadcastExtensionCodingHistoryRow ch in _broadcastExtension.Value.CodingHistory.Value)
				{
					// A row with no variables stays empty and is written as 256 zero bytes.
					string codingHistoryRow = "";
					for (int k = 0; k < ch.Variables.Value.Count; k++)
					{
						codingHistoryRow += ch.Variables.Value[k].Key;
						codingHistoryRow += "=";
						codingHistoryRow += ch.Variables.Value[k].Value;
						if(k < ch.Variables.Value.Count - 1)
						{
							codingHistoryRow += ",";
						}
						else
						{
							codingHistoryRow += "\r\n";
						}
					}
					codingHistoryRows[chRow] = codingHistoryRow;
					chRow++;
				}

				for(int r = 0; r < codingHistoryRows.Length; r ++)
				{
					string row = codingHistoryRows[r];
					stringByteArray = new Byte[256];
					asciiEnc.GetBytes(row, 0, row.Length, stringByteArray, 0);
					binWriter.Write(stringByteArray);
					newSize += 256;
				}
			}
			else
			{
				// Without coding history a single zeroed 256-byte block is still written, so the
				// chunk always extends at least 256 bytes past the fixed part.
				stringByteArray = new Byte[256];
				binWriter.Write(stringByteArray);
				newSize += 256;
			}

			endPos = stream.Position;
			stream.Seek(sizePos, SeekOrigin.Begin);
			// The chunk size field excludes the 8-byte id and size header, while the returned
			// count includes it.
			binWriter.Write(newSize - 8);
			stream.Seek(endPos, SeekOrigin.Begin);
			return newSize;
		}

		/// <summary>
		/// True when count is not negative and at most the bytes left after the current position:
		/// with a length of 100 and a position of 90, a count of 10 fits and 11 does not.
		/// </summary>
		private static bool FitsInStream(Stream stream, long count)
		{
			return count >= 0 && count <= stream.Length - stream.Position;
		}

		/// <summary>
		/// Writes the text as ASCII followed by a NUL, plus one pad byte when that total is odd.
		/// The return counts the text and the NUL but not the pad, which is reported through
		/// addedPaddingByte: "Hi" returns 3 with a pad, and "" returns 1 with a pad, so 2 bytes are
		/// written.
		/// </summary>
		private int WriteString(Stream stream, string @string, out bool addedPaddingByte)
		{
			addedPaddingByte = false;
			int numBytes;
			BinaryWriter binWriter = new BinaryWriter(stream);
			byte[] stringBytes = new ASCIIEncoding().GetBytes(@string);
			binWriter.Write(stringBytes);
			numBytes = stringBytes.Length;
			binWriter.Write((byte)0);
			numBytes++;
			if ((numBytes & 1) > 0)
			{
				binWriter.Write((byte)0);
				addedPaddingByte = true;
			}

			return numBytes;
		}

		/// <summary>
		/// Dispose(true) calls CleanUp; the lists and chunk objects remain usable afterwards.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				CleanUp();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#region AudioFileMetadataFormatWave inner classes

		/// <summary>
		/// Carries the fixed fields of an ltxt sub-chunk; IsSet, inherited from Settable, is what
		/// marks a cue point as a region.
		/// </summary>
		[AudioFileMetadataClass(AudioFileMetadataFormatWave.DescLabelledTextChunk, typeof(LabelledTextChunk))]
		public class LabelledTextChunk : Settable
		{
			/// <summary>
			/// Copies IsSet together with the six numeric fields, so a copy keeps both the values
			/// and the marker-or-region distinction.
			/// </summary>
			public LabelledTextChunk op_Assign(LabelledTextChunk rhs)
			{
				if(this != rhs)
				{
					IsSet = rhs.IsSet;
					_sampleLength = rhs._sampleLength;
					_purposeId = rhs._purposeId;
					_country = rhs._country;
					_language = rhs._language;
					_dialect = rhs._dialect;
					_codePage = rhs._codePage;
				}
				return this;
			}

			public const string DescSampleLength = "Sample Length";
			[AudioFileMetadataUInt32(DescSampleLength, 0, 0, UInt32.MaxValue)]
			public uint SampleLength
			{
				get { return _sampleLength; }
				set { _sampleLength = value; }
			}

			public const string DescPurposeId = "PurposeId";
			[AudioFileMetadataUInt32(DescPurposeId, 0, 0, UInt32.MaxValue)]
			public uint PurposeId
			{
				get { return _purposeId; }
				set { _purposeId = value; }
			}

			public const string DescCountry = "Country";
			[AudioFileMetadataUInt32(DescCountry, 0, 0, UInt32.MaxValue)]
			public uint Country
			{
				get { return _country; }
				set { _country = value; }
			}

			public const string DescLanguage = "Language";
			[AudioFileMetadataUInt32(DescLanguage, 0, 0, UInt32.MaxValue)]
			public uint Language
			{
				get { return _language; }
				set { _language = value; }
			}

			public const string DescDialect = "Dialect";
			[AudioFileMetadataUInt32(DescDialect, 0, 0, UInt32.MaxValue)]
			public uint Dialect
			{
				get { return _dialect; }
				set { _dialect = value; }
			}

			public const string DescCodePage = "CodePage";
			[AudioFileMetadataUInt32(DescCodePage, 0, 0, UInt32.MaxValue)]
			public uint CodePage
			{
				get { return _codePage; }
				set { _codePage = value; }
			}

			private uint _sampleLength;
			private uint _purposeId;
			private uint _country;
			private uint _language;
			private uint _dialect;
			private uint _codePage;
		}

		/// <summary>
		/// Both constructors create a LabelledTextChunk, so code reading LabelledTextChunk.IsSet
		/// can rely on it being there unless the setter was given null. Label and Note start as
		/// null, and the adtl writer skips null or empty text.
		/// </summary>
		[AudioFileMetadataClass(AudioFileMetadataFormatWave.DescCuePoint, typeof(CuePoint))]
		public class CuePoint
		{
			public CuePoint(CuePoint other)
			{
				_labelledTextChunk = new LabelledTextChunk();
				op_Assign(other);
			}

			public CuePoint()
			{
				_labelledTextChunk = new LabelledTextChunk();
			}

			/// <summary>
			/// The labelled text chunk is copied into this point's own object rather than shared,
			/// while the label and note strings can be shared because strings cannot be changed.
			/// </summary>
			public CuePoint op_Assign(CuePoint rhs)
			{
				if(this != rhs)
				{
					_id = rhs._id;
					_position = rhs._position;
					_dataChunkId = rhs._dataChunkId;
					_chunkStart = rhs._chunkStart;
					_blockStart = rhs._blockStart;
					_sampleOffset = rhs._sampleOffset;
					_length = rhs._length;
					_numRepeats = rhs._numRepeats;
					_label = rhs._label;
					_note = rhs._note;
					_labelledTextChunk.op_Assign(rhs._labelledTextChunk);
				}
				return this;
			}

			public const string DescId = "Id";
			[AudioFileMetadataUInt32(DescId, 0, 0, UInt32.MaxValue)]
			public uint Id
			{
				get { return _id; }
				set { _id = value; }
			}

			/// <summary>
			/// Position is what the writers compare with fileInfo.NumFrames to decide whether a
			/// point is written, whereas the generic conversion reads and sets SampleOffset; points
			/// created by SetUsingGenericMetadataFormat keep Position 0, so they pass that check
			/// whenever NumFrames is above 0.
			/// </summary>
			public const string DescPosition = "Position";
			[AudioFileMetadataUInt32(DescPosition, 0, 0, UInt32.MaxValue)]
			public uint Position
			{
				get { return _position; }
				set { _position = value; }
			}

			public const string DescDataChunkId = "Data Chunk Id";
			[AudioFileMetadataUInt32(DescDataChunkId, 0, 0, UInt32.MaxValue)]
			public uint DataChunkId
			{
				get { return _dataChunkId; }
				set { _dataChunkId = value; }
			}

			public const string DescChunkStart = "Chunk Start";
			[AudioFileMetadataUInt32(DescChunkStart, 0, 0, UInt32.MaxValue)]
			public uint ChunkStart
			{
				get { return _chunkStart; }
				set { _chunkStart = value; }
			}

			public const string DescBlockStart = "Block Start";
			[AudioFileMetadataUInt32(DescBlockStart, 0, 0, UInt32.MaxValue)]
			public uint BlockStart
			{
				get { return _blockStart; }
				set { _blockStart = value; }
			}

			public const string DescSampleOffset = "Sample Offset";
			[AudioFileMetadataUInt32(DescSampleOffset, 0, 0, UInt32.MaxValue)]
			public uint SampleOffset
			{
				get { return _sampleOffset; }
				set { _sampleOffset = value; }
			}

			/// <summary>
			/// Length and NumRepeats come from a plst chunk and are written back only when both are
			/// nonzero.
			/// </summary>
			public const string DescLength = "Length";
			[AudioFileMetadataUInt32(DescLength, 0, 0, UInt32.MaxValue)]
			public uint Length
			{
				get { return _length; }
				set { _length = value; }
			}

			public const string DescNumRepeats = "Num Repeats";
			[AudioFileMetadataUInt32(DescNumRepeats, 0, 0, UInt32.MaxValue)]
			public uint NumRepeats
			{
				get { return _numRepeats; }
				set { _numRepeats = value; }
			}

			public const string DescLabel = "Label";
			[AudioFileMetadataString(DescLabel, "", StringEncoding.Ascii, "", "")]
			public string Label
			{
				get { return _label; }
				set { _label = value; }
			}

			public const string DescNote = "Note";
			[AudioFileMetadataString(DescNote, "", StringEncoding.Ascii, "", "")]
			public string Note
			{
				get { return _note; }
				set { _note = value; }
			}

			public const string DescLabelledTextChunk = "Labelled Text Chunk";
			[AudioFileMetadataClass(DescLabelledTextChunk, typeof(LabelledTextChunk))]
			public LabelledTextChunk LabelledTextChunk
			{
				get { return _labelledTextChunk; }
				set { _labelledTextChunk = value; }
			}

			private uint _id;
			private uint _position;
			private uint _dataChunkId;
			private uint _chunkStart;
			private uint _blockStart;
			private uint _sampleOffset;
			private uint _length;
			private uint _numRepeats;
			private string _label;
			private string _note;
			private LabelledTextChunk _labelledTextChunk;
		}

		/// <summary>
		/// One LIST INFO entry; the id is kept as uint while callers pass and compare int, and the
		/// casts in both directions keep the same 32 bits.
		/// </summary>
		[AudioFileMetadataClass(AudioFileMetadataFormatWave.DescListInfos, typeof(ListInfo))]
		public class ListInfo
		{
			public ListInfo(ListInfo other)
			{
				op_Assign(other);
			}

			public ListInfo(int id, string value)
			{
				_id = (uint) id;
				_value = value;
			}

			public ListInfo op_Assign(ListInfo rhs)
			{
				if(this != rhs)
				{
					_id = rhs._id;
					_value = rhs._value;
				}
				return this;
			}

			public const string DescId = "Id";
			[AudioFileMetadataUInt32(DescId, 0, 0, UInt32.MaxValue)]
			public uint Id
			{
				get { return _id; }
				set { _id = value; }
			}

			public const string DescValue = "Value";
			[AudioFileMetadataString(DescValue, "", StringEncoding.Ascii, "", "")]
			public string Value
			{
				get { return _value; }
				set { _value = value; }
			}

			private uint _id;
			private string _value;
		}

		/// <summary>
		/// One loop of a smpl chunk; its fields map one to one onto the six 32-bit values written
		/// per loop.
		/// </summary>
		[AudioFileMetadataClass(AudioFileMetadataFormatWave.DescSampleLoop, typeof(SampleLoop))]
		public class SampleLoop
		{
			public SampleLoop(SampleLoop other)
			{
				op_Assign(other);
			}

			public SampleLoop()
			{
			}

			public SampleLoop op_Assign(SampleLoop rhs)
			{
				if(this != rhs)
				{
					_cuePointId = rhs._cuePointId;
					_type = rhs._type;
					_start = rhs._start;
					_end = rhs._end;
					_fraction = rhs._fraction;
					_playCount = rhs._playCount;
				}
				return this;
			}

			public const string DescCuePointId = "Cue Point Id";
			[AudioFileMetadataUInt32(DescCuePointId, 0, 0, UInt32.MaxValue)]
			public uint CuePointId
			{
				get { return _cuePointId; }
				set { _cuePointId = value; }
			}

			public const string DescType = "Loop Type";
			[AudioFileMetadataEnum(DescType, typeof(SamplerLoopType), (int)SamplerLoopType.Forward)]
			public SamplerLoopType LoopType
			{
				get { return _type; }
				set { _type = value; }
			}

			public const string DescStart = "Start";
			[AudioFileMetadataUInt32(DescStart, 0, 0, UInt32.MaxValue)]
			public uint Start
			{
				get { return _start; }
				set { _start = value; }
			}

			public const string DescEnd = "End";
			[AudioFileMetadataUInt32(DescEnd, 0, 0, UInt32.MaxValue)]
			public uint End
			{
				get { return _end; }
				set { _end = value; }
			}

			public const string DescFraction = "Fraction";
			[AudioFileMetadataUInt32(DescFraction, 0, 0, UInt32.MaxValue)]
			public uint Fraction
			{
				get { return _fraction; }
				set { _fraction = value; }
			}

			public const string DescPlayCount = "Play Count";
			[AudioFileMetadataUInt32(DescPlayCount, 0, 0, UInt32.MaxValue)]
			public uint PlayCount
			{
				get { return _playCount; }
				set { _playCount = value; }
			}

			private uint _cuePointId;
			private SamplerLoopType _type;
			private uint _start;
			private uint _end;
			private uint _fraction;
			private uint _playCount;
		}

		/// <summary>
		/// SetObjectToDefault runs before op_Assign, and op_Assign clears _sampleLoops, so copying
		/// relies on that call having created the loop list.
		/// </summary>
		[AudioFileMetadataClass(AudioFileMetadataFormatWave.DescSamplerChunk, typeof(SamplerChunk))]
		public class SamplerChunk
		{
			public SamplerChunk(SamplerChunk other)
			{
				AudioFileMetadataAttribute.SetObjectToDefault(this);
				op_Assign(other);
			}

			public SamplerChunk()
			{
				AudioFileMetadataAttribute.SetObjectToDefault(this);
			}

			public SamplerChunk op_Assign(SamplerChunk rhs)
			{
				if(this != rhs)
				{
					_manufacturer = rhs._manufacturer;
					_product = rhs._product;
					_samplePeriod = rhs._samplePeriod;
					_midiUnityNote = rhs._midiUnityNote;
					_midiPitchFraction = rhs._midiPitchFraction;
					_smpte = rhs._smpte;
					_smpteOffset = rhs._smpteOffset;
					_samplerData = rhs._samplerData;
					// Loops are copied one by one through the SampleLoop copy constructor, so the
					// two sampler chunks never share loop objects.
					_sampleLoops.Clear();
					foreach(SampleLoop rhsSampleLoop in rhs._sampleLoops)
					{
						_sampleLoops.Add(new SampleLoop(rhsSampleLoop));
					}
				}
				return this;
			}				

			public const string DescManufacturer = "Manufacturer";
			[AudioFileMetadataUInt32(DescManufacturer, 0, 0, UInt32.MaxValue)]
			public uint Manufacturer
			{
				get { return _manufacturer; }
				set { _manufacturer = value; }
			}

			public const string DescProduct = "Product";
			[AudioFileMetadataUInt32(DescProduct, 0, 0, UInt32.MaxValue)]
			public uint Product
			{
				get { return _product; }
				set { _product = value; }
			}

			public const string DescSamplePeriod = "Sample Period";
			[AudioFileMetadataUInt32(DescSamplePeriod, 0, 0, UInt32.MaxValue)]
			public uint SamplePeriod
			{
				get { return _samplePeriod; }
				set { _samplePeriod = value; }
			}

			public const string DescMidiUnityNote = "Midi Unity Note";
			[AudioFileMetadataUInt32(DescMidiUnityNote, 60, 0, 127)]
			public uint MidiUnityNote
			{
				get { return _midiUnityNote; }
				set { _midiUnityNote = value; }
			}

			public const string DescMidiPitchFraction = "Midi Pitch Fraction";
			[AudioFileMetadataUInt32(DescMidiPitchFraction, 0, 0, UInt32.MaxValue)]
			public uint MidiPitchFraction
			{
				get { return _midiPitchFraction; }
				set { _midiPitchFraction = value; }
			}

			public const string DescSmpteFormat = "Smpte Format";
			[AudioFileMetadataEnum(DescSmpteFormat, typeof(SamplerChunkSmpteFormat),(int)SamplerChunkSmpteFormat.NotDefined)]
			public SamplerChunkSmpteFormat SmpteFormat
			{
				get { return _smpte; }
				set { _smpte = value; }
			}

			public const string DescSmpteOffset = "Smpte Offset";
			[AudioFileMetadataUInt32(DescSmpteOffset, 0, 0, UInt32.MaxValue)]
			public uint SmpteOffset
			{
				get { return _smpteOffset; }
				set { _smpteOffset = value; }
			}

			public const string DescSamplerData = "Sampler Data";
			[AudioFileMetadataUInt32(DescSamplerData, 0, 0, UInt32.MaxValue)]
			public uint SamplerData
			{
				get { return _samplerData; }
				set { _samplerData = value; }
			}

			public const string DescSampleLoops = "Sample Loops";
			[AudioFileMetadataList(DescSampleLoops, typeof(SampleLoop), 0, Int32.MaxValue, "", null)]
			public List<SampleLoop> SampleLoops
			{
				get { return _sampleLoops; }
				set { _sampleLoops = value; }
			}

			private uint _manufacturer;
			private uint _product;
			private uint _samplePeriod;
			private uint _midiUnityNote;
			private uint _midiPitchFraction;
			private SamplerChunkSmpteFormat _smpte;
			private uint _smpteOffset;
			private uint _samplerData;
			private List<SampleLoop> _sampleLoops;
		}

		[AudioFileMetadataClass(AudioFileMetadataFormatWave.DescInstrumentChunk, typeof(InstrumentChunk))]
		public class InstrumentChunk : Settable
		{
			public InstrumentChunk op_Assign(InstrumentChunk rhs)
			{
				if(this != rhs)
				{
					IsSet = rhs.IsSet;
					_unshiftedNote = rhs._unshiftedNote;
					_fineTune = rhs._fineTune;
					_gain = rhs._gain;
					_lowNote = rhs._lowNote;
					_highNote = rhs._highNote;
					_lowVelocity = rhs._lowVelocity;
					_highVelocity = rhs._highVelocity;
				}
				return this;
			}

			public const string DescUnshiftedNote = "Unshifted Note";
			[AudioFileMetadataByte(DescUnshiftedNote, 60, 0, 127)]
			public byte UnshiftedNote
			{
				get { return _unshiftedNote; }
				set { _unshiftedNote = value; }
			}

			public const string DescFineTune = "Fine Tune";
			/// <summary>
			/// Fine tune and gain are signed values stored in a byte as two's complement: the
			/// attribute's unchecked minimum of -50 is the byte 206, and a tune of -3 is held as
			/// 253.
			/// </summary>
			[AudioFileMetadataByte(DescFineTune, 0, unchecked((byte)-50), 50)]
			public byte FineTune
			{
				get { return _fineTune; }
				set { _fineTune = value; }
			}

			public const string DescGain = "Gain";
			[AudioFileMetadataByte(DescGain, 0, unchecked((byte)-64), 64)]
			public byte Gain
			{
				get { return _gain; }
				set { _gain = value; }
			}

			public const string DescLowNote = "Low Note";
			[AudioFileMetadataByte(DescLowNote, 0, 0, 127)]
			public byte LowNote
			{
				get { return _lowNote; }
				set { _lowNote = value; }
			}

			public const string DescHighNote = "High Note";
			[AudioFileMetadataByte(DescHighNote, 127, 0, 127)]
			public byte HighNote
			{
				get { return _highNote; }
				set { _highNote = value; }
			}

			public const string DescLowVelocity = "Low Velocity";
			[AudioFileMetadataByte(DescLowVelocity, 1, 1, 127)]
			public byte LowVelocity
			{
				get { return _lowVelocity; }
				set { _lowVelocity = value; }
			}

			public const string DescHighVelocity = "High Velocity";
			[AudioFileMetadataByte(DescHighVelocity, 127, 1, 127)]
			public byte HighVelocity
			{
				get { return _highVelocity; }
				set { _highVelocity = value; }
			}

			private byte _unshiftedNote;
			private byte _fineTune;
			private byte _gain;
			private byte _lowNote;
			private byte _highNote;
			private byte _lowVelocity;
			private byte _highVelocity;
		}

		/// <summary>
		/// One coding history row as a list of key and value pairs; LoadMetadata adds pairs to
		/// Variables.Value, so it relies on SetObjectToDefault having created that list.
		/// </summary>
		[AudioFileMetadataClass(AudioFileMetadataFormatWave.DescBroadcastExtensionCodingHistoryRow, typeof(BroadcastExtensionCodingHistoryRow))]
		public class BroadcastExtensionCodingHistoryRow
		{
			public BroadcastExtensionCodingHistoryRow()
			{
				AudioFileMetadataAttribute.SetObjectToDefault(this);
			}

			public const string DescVariables = "Variables";
			[AudioFileMetadataList(DescVariables, typeof(KeyValuePair<string,string>), 0, Int32.MaxValue, "", null)]
			public AudioFileMetadataValue<List<KeyValuePair<string, string>>> Variables
			{
				get { return _variables; }
				set { _variables = value; }
			}

			private AudioFileMetadataValue<List<KeyValuePair<string, string>>> _variables;
		}

		/// <summary>
		/// The fields of a bext chunk, each wrapped with its own set state; the constants below
		/// give the byte lengths used by the reader and the writer.
		/// </summary>
		[AudioFileMetadataClass(AudioFileMetadataFormatWave.DescBroadcastExtensionChunk, typeof(BroadcastExtensionChunk))]
		public class BroadcastExtensionChunk
		{
			public BroadcastExtensionChunk(BroadcastExtensionChunk other)
			{
				AudioFileMetadataAttribute.SetObjectToDefault(this);
				op_Assign(other);
			}

			public BroadcastExtensionChunk()
			{
				AudioFileMetadataAttribute.SetObjectToDefault(this);
			}

			/// <summary>
			/// The field wrappers are copied one by one, and the coding history gets a new list
			/// holding the same row objects as rhs.
			/// </summary>
			public BroadcastExtensionChunk op_Assign(BroadcastExtensionChunk rhs)
			{
				if(this != rhs)
				{
					_description = rhs._description;
					_originator = rhs._originator;
					_originatorReference = rhs._originatorReference;
					_originationDate = rhs._originationDate;
					_originationTime = rhs._originationTime;
					_timeReferenceLow = rhs._timeReferenceLow;
					_timeReferenceHigh = rhs._timeReferenceHigh;
					_version = rhs._version;
					_umid = rhs._umid;
					_loudnessValue = rhs._loudnessValue;
					_loudnessRange = rhs._loudnessRange;
					_maxTruePeakLevel = rhs._maxTruePeakLevel;
					_maxMomentaryLoudness = rhs._maxMomentaryLoudness;
					_maxShortTermLoudness = rhs._maxShortTermLoudness;
					_codingHistory = new AudioFileMetadataValue<List<BroadcastExtensionCodingHistoryRow>>(
						new List<BroadcastExtensionCodingHistoryRow>(rhs._codingHistory.Value), rhs._codingHistory.State);
				}
				return this;
			}

			/// <summary>
			/// Converts stored hundredths to a value: -2300 gives -23.0.
			/// </summary>
			internal static float Int16ToLoudnessValue(short loudnessAsInt16)
			{
				return (float)((double)loudnessAsInt16/100);
			}

			/// <summary>
			/// Converts a value to hundredths, rounding away from zero: 1.5 gives 150, and -0.125
			/// gives -12.5 rounded to -13.
			/// </summary>
			internal static short LoudnessValueToInt16(float loudnessAsFloat)
			{
				return (Int16)Math.Round(((double)loudnessAsFloat * 100), MidpointRounding.AwayFromZero);
			}

			public const string DescDescription = "Description";
			/// <summary>
			/// Allows at most 256 ASCII characters, matching the 256-byte field written by
			/// WriteBroadcastExtension.
			/// </summary>
			public const string RegExDescription = @"^[\x00-\x7F]{0,256}$";
			[AudioFileMetadataString(DescDescription, "", StringEncoding.Ascii, RegExDescription, "")]
			public AudioFileMetadataValue<string> Description
			{
				get { return _description; }
				set { _description = value; }
			}

			public const string DescOriginator = "Originator";
			public const string RegExOriginator = @"^[\x00-\x7F]{0,32}$";
			[AudioFileMetadataString(DescOriginator, "", StringEncoding.Ascii, RegExOriginator, "")]
			public AudioFileMetadataValue<string> Originator
			{
				get { return _originator; }
				set { _originator = value; }
			}

			public const string DescOriginatorReference = "Originator Reference";
			public const string RegExOriginatorReference = @"^[\x00-\x7F]{0,32}$";
			[AudioFileMetadataString(DescOriginatorReference, "", StringEncoding.Ascii, RegExOriginatorReference, "")]
			public AudioFileMetadataValue<string> OriginatorReference
			{
				get { return _originatorReference; }
				set { _originatorReference = value; }
			}

			public const string DescOriginationDate = "Origination Date";
			/// <summary>
			/// Accepts a year alone or a full date with colons as separators, such as "2009:11:16",
			/// which fits the 10-byte field.
			/// </summary>
			public const string RegExOriginationDate = @"^(19|20)\d\d(:(0[1-9]|1[012])(:(0[1-9]|[12]\d|3[01])))?$"; // 2009:11:16
			[AudioFileMetadataString(DescOriginationDate, "", StringEncoding.Ascii, RegExOriginationDate, "yyyy:mm:dd")]
			public AudioFileMetadataValue<string> OriginationDate
			{
				get { return _originationDate; }
				set { _originationDate = value; }
			}

			public const string DescOriginationTime = "Origination Time";
			public const string RegExOriginationTime = @"^([0|1]\d|2[0-3]):([0-5]\d):([0-5]\d)$"; // 13:51:54
			[AudioFileMetadataString(DescOriginationTime, "", StringEncoding.Ascii, RegExOriginationTime, "hh:mm:ss")]
			public AudioFileMetadataValue<string> OriginationTime
			{
				get { return _originationTime; }
				set { _originationTime = value; }
			}

			public const string DescTimeReferenceLow = "Time Reference Low";
			[AudioFileMetadataUInt32(DescTimeReferenceLow, 0, 0, UInt32.MaxValue)]
			public AudioFileMetadataValue<uint> TimeReferenceLow
			{
				get { return _timeReferenceLow; }
				set { _timeReferenceLow = value; }
			}

			public const string DescTimeReferenceHigh = "Time Reference High";
			[AudioFileMetadataUInt32(DescTimeReferenceHigh, 0, 0, UInt32.MaxValue)]
			public AudioFileMetadataValue<uint> TimeReferenceHigh
			{
				get { return _timeReferenceHigh; }
				set { _timeReferenceHigh = value; }
			}

			public const string DescVersion = "Version";
			[AudioFileMetadataInt16(DescVersion, 0, 0, Int16.MaxValue)]
			public AudioFileMetadataValue<Int16> Version
			{
				get { return _version; }
				set { _version = value; }
			}

			/// <summary>
			/// The UMID field is always this many bytes on disk, for version 1 and above.
			/// </summary>
			public const int UmidLength = 64;
			public const string DescUmid = "Umid";
			[AudioFileMetadataArray(DescUmid, typeof(Byte), UmidLength, UmidLength, UmidLength)]
			public AudioFileMetadataValue<Byte[]> Umid
			{
				get { return _umid; }
				set { _umid = value; }
			}

			public const string DescLoudnessValue = "Loudness Value";
			[AudioFileMetadataSingle(DescLoudnessValue, -99.9f, 99.9f, 0f)]
			public AudioFileMetadataValue<float> LoudnessValue
			{
				get { return _loudnessValue; }
				set { _loudnessValue = value; }
			}

			public const string DescLoudnessRange = "Loudness Range";
			[AudioFileMetadataSingle(DescLoudnessRange, 0f, 99.9f, 0f)]
			public AudioFileMetadataValue<float> LoudnessRange
			{
				get { return _loudnessRange; }
				set { _loudnessRange = value; }
			}

			public const string DescMaxTruePeakLevel = "Max True Peak Level";
			[AudioFileMetadataSingle(DescMaxTruePeakLevel, -99.9f, 99.9f, 0f)]
			public AudioFileMetadataValue<float> MaxTruePeakLevel
			{
				get { return _maxTruePeakLevel; }
				set { _maxTruePeakLevel = value; }
			}

			public const string DescMaxMomentaryLoudness = "Max Momentary Loudness";
			[AudioFileMetadataSingle(DescMaxMomentaryLoudness, -99.9f, 99.9f, 0f)]
			public AudioFileMetadataValue<float> MaxMomentaryLoudness
			{
				get { return _maxMomentaryLoudness; }
				set { _maxMomentaryLoudness = value; }
			}
			public const string DescMaxShortTermLoudness = "Max Short Term Loudness";
			[AudioFileMetadataSingle(DescMaxShortTermLoudness, -99.9f, 99.9f, 0f)]
			public AudioFileMetadataValue<float> MaxShortTermLoudness
			{
				get { return _maxShortTermLoudness; }
				set { _maxShortTermLoudness = value; }
			}

			public const string DescReserved = "Reserved";
			/// <summary>
			/// Each reserved length, added to the fields that its version carries, fills the same
			/// 254 bytes: 254 for version 0, 64 + 190 for version 1, and 64 + 10 + 180 for version
			/// 2.
			/// </summary>
			public const int V0ReservedLength = 254;
			public const int V1ReservedLength = 190;
			public const int V2ReservedLength = 180;

			public const string DescCodingHistory = "Coding History";
			[AudioFileMetadataList(DescCodingHistory, typeof(BroadcastExtensionCodingHistoryRow), 0, Int32.MaxValue, "", null)]
			public AudioFileMetadataValue<List<BroadcastExtensionCodingHistoryRow>> CodingHistory
			{
				get { return _codingHistory; }
				set { _codingHistory = value; }
			}

			/// <summary>
			/// 256 + 32 + 32 + 10 + 8 text bytes, 4 + 4 time reference bytes, 2 version bytes and
			/// the 254-byte version block add up to 602; the coding history starts after them.
			/// </summary>
			public const int FixedPartLength = 602;
			public const int DescriptionLength = 256;
			public const int OriginatorLength = 32;
			public const int OriginatorReferenceLength = 32;
			public const int OriginationDateLength = 10;
			public const int OriginationTimeLength = 8;

			private AudioFileMetadataValue<string> _description;
			private AudioFileMetadataValue<string> _originator;
			private AudioFileMetadataValue<string> _originatorReference;
			private AudioFileMetadataValue<string> _originationDate;
			private AudioFileMetadataValue<string> _originationTime;
			private AudioFileMetadataValue<uint> _timeReferenceLow;
			private AudioFileMetadataValue<uint> _timeReferenceHigh;
			private AudioFileMetadataValue<Int16> _version;
			private AudioFileMetadataValue<Byte[]> _umid;
			private AudioFileMetadataValue<float> _loudnessValue;
			private AudioFileMetadataValue<float> _loudnessRange;
			private AudioFileMetadataValue<float> _maxTruePeakLevel;
			private AudioFileMetadataValue<float> _maxMomentaryLoudness;
			private AudioFileMetadataValue<float> _maxShortTermLoudness;
			private AudioFileMetadataValue<List<BroadcastExtensionCodingHistoryRow>> _codingHistory;
		}

		/// <summary>
		/// A chunk kept as raw bytes with its id; WriteUserDataChunks writes it back exactly as
		/// stored.
		/// </summary>
		[AudioFileMetadataClass(AudioFileMetadataFormatWave.DescUserDataChunk, typeof(UserDataChunk))]
		public class UserDataChunk
		{
			public UserDataChunk(UserDataChunk other)
			{
				op_Assign(other);
			}

			public UserDataChunk()
			{
			}

			public UserDataChunk op_Assign(UserDataChunk rhs)
			{
				if(this != rhs)
				{
					_id = rhs._id;
					// The data array is copied into a new array, so the copy and the original
					// never share bytes.
					_data = new Byte[rhs._data.Length];
					rhs._data.CopyTo(_data,0);
				}
				return this;
			}

			public uint Id
			{
				get { return _id; }
				set { _id = value; }
			}

			public Byte[] Data
			{
				get { return _data; }
				set { _data = value; }
			}

			private UInt32 _id;
			private byte[] _data;
		}


		#endregion AudioFileMetadataFormatWave inner classes

	}

}
