/*
 * Reads, edits, checks and writes ID3v2 tags of versions 2.2, 2.3 and 2.4, keeping every frame
 * kind it understands in its own typed field or collection. LoadMetadata parses the tag header at
 * the start of a seekable stream, undoes unsynchronization and walks the frame headers, handing
 * each body to LoadFrame, which decodes it and adds it to the matching collection. SetTextField,
 * GetTextField and the two generic-format methods move artist, title, album, date, track, comments
 * and a serialized user-data object between this tag and a generic metadata format, translating
 * frame ids between versions through lookup tables that the static constructor builds once.
 * SaveMetadata encodes a subset of the frames into memory and then writes a version 3 or 4 header
 * followed by them. The collections made by Init are shared by all of these: loading adds to them,
 * Reset empties them, and m_majorVersion decides which ids and text encodings are used.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
#endregion

namespace cylerel.Io.Metadata
{
    [TypeConverter(typeof(AudioFileMetadataFormatId3v2TypeConverter))]
    public partial class AudioFileMetadataFormatId3v2 : AudioFileMetadataFormat, IDisposable
    {
        /// <summary>
        /// Frames that may occur several times are kept in lists in the order LoadFrame meets them.
        /// Init creates every list, and Reset, Validate and SaveMetadata use them without null
        /// checks.
        /// </summary>
        private List<UniqueFileIdentifier> m_UniqueFileIdentifiers;
        /// <summary>
        /// Holds one entry per text-frame id, keyed by the integer id exactly as it was read or as
        /// SetTextField chose it. A TextField can hold several strings, but GetTextField returns
        /// only the first.
        /// </summary>
        private Dictionary<int, TextField> m_TextFields;
        private List<UserTextField> m_UserTextFields;

        /// <summary>
        /// URL frames are keyed by id. When a tag holds the same URL id twice, LoadFrame keeps the
        /// first one.
        /// </summary>
        private Dictionary<int, string> m_UrlLinks;
        private List<UserUrlLink> m_UserUrlLinks;
        /// <summary>
        /// These are single-instance frames. Each is null until a matching frame is loaded, and a
        /// second frame of the same kind replaces the first because LoadFrame assigns rather than
        /// appends.
        /// </summary>
        private InvolvedPeopleList m_InvolvedPeopleList;
        /// <summary>
        /// Holds the raw body bytes of the music CD identifier frame, stored without decoding.
        /// </summary>
        private byte[] m_MusicCdIdentifer;
        private EventTimingCodes m_EventTimingCodes;
        private MpegLookupTable m_MpegLookupTable;
        private SynchronizedTempoCode m_SynchronizedTempoCode;
        private List<UnsynchronizedLyric> m_UnsynchronizedLyrics;

        private List<SynchronizedLyric> m_SynchronizedLyrics;
        private List<CommentId3v2> m_Comments;
        /// <summary>
        /// LoadFrame fills this list and m_Equalisation only from Rva2Id and Equ2Id frames. The
        /// RvaId/RvadId and EquId/EquaId cases read their bodies but store nothing.
        /// </summary>
        private List<VolumeAdjustment> m_VolumeAdjustments;
        private List<Equalisation> m_Equalisation;

        private Reverb m_Reverb;
        private List<PictureId3v2> m_Pictures;
        private List<EncapsulatedObject> m_EncapsulatedObjects;

        private PlayCounter m_PlayCounter;
        private List<Popularimeter> m_Popularimeters;
        private RecommendedBufferSize m_RecommendedBufferSize;

        private List<AudioEncryption> m_AudioEncryptions;
        private List<LinkedInformation> m_LinkedInformations;
        private PositionSynchronization m_PositionSynchronization;
        private List<TermsOfUse> m_TermsOfUse;
        private Ownership m_Ownership;
        private List<Commercial> m_Commercials;
        private List<EncryptionMethodRegistration> m_EncryptionMethodRegistrations;
        private List<GroupIdentificationRegistration> m_GroupIdentificationRegistrations;
        private List<PrivateFrame> m_PrivateFrames;
        private List<SignatureFrame> m_SignatureFrames;

        private SeekFrame m_SeekFrame;
        private AudioSeekPointIndex m_AudioSeekPointIndex;

        /// <summary>
        /// Holds the tag version: the header byte on load, or 4 for a new instance. It picks the
        /// ids SetTextField converts to, the encoding of new text fields and the date frames used
        /// by the generic conversions. It also sets the version SaveMetadata writes, with a floor
        /// of 3.
        /// </summary>
        private int m_majorVersion;
        /// <summary>
        /// Holds the revision byte from the header. LoadMetadata parses version 4 only when this is
        /// 0, and SaveMetadata always writes 0.
        /// </summary>
        private int m_minorVersion;

        /// <summary>
        /// These are the same three marker bytes that LoadMetadata and SkipId3v2Header test for at
        /// offset 0; SaveMetadata writes them first.
        /// </summary>
        private static readonly byte[] Tag = {0x49, 0x44, 0x33};

        /// <summary>
        /// Lists the frame ids IsIdCompatibleWithVersion accepts for major version 2. SetTextField
        /// and SaveMetadata convert any id that is not listed for the target version.
        /// </summary>
        private static readonly int[] Idsv2 =
        {
            BufId,
            CntId, 
            ComId,
            CraId, 
            CrmId, 
            EtcId,
            EquId, 
            GeoId, 
            IplId, 
            LnkId, 
            MciId,
            MllId, 
            PicId, 
            PopId,
            RevId, 
            RvaId, 
            SltId,
            StcId, 
            TalId, 
            TbpId, 
            TcmId, 
            TcoId,
            TcrId, 
            TdaId, 
            TdyId, 
            TenId,
            TftId, 
            TimId, 
            TkeId, 
            TlaId, 
            TleId, 
            TmtId,
            ToaId, 
            TofId, 
            TolId, 
            TorId, 
            TotId,
            Tp1Id, 
            Tp2Id, 
            Tp3Id, 
            Tp4Id, 
            TpaId,
            TpbId, 
            TrcId, 
            TrdId, 
            TrkId, 
            TsiId,
            TssId, 
            Tt1Id, 
            Tt2Id, 
            Tt3Id, 
            TxtId,
            TxxId, 
            TyeId, 
            UfiId, 
            UltId, 
            WafId,
            WarId, 
            WasId, 
            WcmId, 
            WcpId, 
            WpbId,
            WxxId
        };
        
        /// <summary>
        /// Lists the frame ids IsIdCompatibleWithVersion accepts for major version 3.
        /// </summary>
        private static readonly int[] Idsv3 =
        {
            EquaId, 
            IplsId, 
            RvadId,
            TdatId, 
            TimeId, 
            ToryId,
            TrdaId,
            TsizId, 
            TyerId,
            AencId, 
            ApicId, 
            CommId,
            ComrId, 
            EncrId, 
            EtcoId,
            GeobId,
            GridId,
            LinkId,
            McdiId,
            MlltId,
            OwneId,
            PrivId,
            PcntId, 
            PopmId,
            PossId,
            RbufId,
            RvrbId,
            SyltId,
            SytcId,
            TalbId, 
            TbpmId, 
            TcomId, 
            TconId, 
            TcopId,
            TdlyId, 
            TencId, 
            TextId, 
            TfltId,
            Tit1Id, 
            Tit2Id, 
            Tit3Id, 
            TkeyId, 
            TlanId,
            TlenId, 
            TmedId, 
            ToalId, 
            TofnId, 
            TolyId,
            TopeId, 
            TownId, 
            Tpe1Id, 
            Tpe2Id, 
            Tpe3Id,
            Tpe4Id, 
            TposId, 
            TpubId, 
            TrckId,
            TrsnId, 
            TrsoId, 
            TsrcId,
            TsseId, 
            TxxxId, 
            UfidId,
            UserId,
            UsltId,
            WcomId,
            WcopId,
            WoafId,
            WoarId,
            WoasId,
            WorsId,
            WpayId,
            WpubId,
            WxxxId
        };

        /// <summary>
        /// Lists the frame ids IsIdCompatibleWithVersion accepts for major version 4, used the same
        /// way as Idsv2 and Idsv3.
        /// </summary>
        private static readonly int[] Idsv4 =
        {
            EquaId,
            IplsId,
            RvadId,
            TdatId,
            TimeId, 
            ToryId,
            TrdaId, 
            TsizId,
            AencId, 
            ApicId, 
            CommId,
            ComrId, 
            EncrId, 
            EtcoId,
            GeobId, 
            GridId, 
            LinkId,
            McdiId, 
            MlltId, 
            OwneId,
            PrivId, 
            PcntId, 
            PopmId,
            PossId, 
            RbufId, 
            RvrbId,
            SyltId,
            SytcId, 
            TalbId, 
            TbpmId,
            TcomId,
            TconId,
            TcopId,
            TdlyId,
            TencId, 
            TextId, 
            TfltId,
            Tit1Id,
            Tit2Id, 
            Tit3Id,
            TkeyId,
            TlanId, 
            TlenId, 
            TmedId,
            ToalId,
            TofnId,
            TolyId,
            TopeId, 
            TownId, 
            Tpe1Id, 
            Tpe2Id,
            Tpe3Id, 
            Tpe4Id, 
            TposId,
            TpubId, 
            TrckId, 
            TrsnId, 
            TrsoId, 
            TsrcId,
            TsseId, 
            TxxxId, 
            UfidId,
            UserId, 
            UsltId, 
            WcomId,
            WcopId,
            WoafId,
            WoarId,
            WoasId,
            WorsId,
            WpayId,
            WpubId,
            WxxxId,
            AspiId,
            Equ2Id, 
            Rva2Id, 
            SeekId, 
            SignId, 
            TdenId, 
            TdorId,
            TdrcId, 
            TdrlId, 
            TdtgId, 
            TiplId,
            TmclId, 
            TmooId, 
            TproId, 
            TsoaId,
            TsopId, 
            TsotId,
            TsstId
        };
        
        /// <summary>
        /// Flat list of (version 2.2 id, version 2.3 id) pairs that the static constructor reads
        /// two entries at a time. It must keep an even length, and each id may appear only once in
        /// its column, or Dictionary.Add throws.
        /// </summary>
        private static readonly int[] IdPairs23 =
        {
            BufId,
            RbufId,
            CntId,
            PcntId, 
            ComId,
            CommId,
            CraId,
            AencId, 
            CrmId, 
            EncrId,
            EtcId, 
            EtcoId,
            EquId, 
            EquaId,
            GeoId,
            GeobId,
            IplId,
            IplsId,
            LnkId,
            LinkId,
            MciId,
            McdiId,
            MllId,
            MlltId,
            PicId,
            ApicId,
            PopId,
            PopmId,
            RevId,
            RvrbId,
            RvaId,
            RvadId,
            SltId,
            SyltId,
            StcId,
            SytcId,
            TalId,
            TalbId,
            TbpId,
            TbpmId,
            TcmId,
            TcomId, 
            TcoId,
            TconId,
            TcrId,
            TcopId,
            TdaId,
            TdatId,
            TdyId,
            TdlyId,
            TenId,
            TencId,
            TftId, 
            TfltId,
            TimId,
            TimeId,
            TkeId,
            TkeyId,
            TlaId,
            TlanId,
            TleId,
            TlenId,
            TmtId,
            TmedId,
            ToaId,
            TopeId,
            TofId,
            TofnId,
            TolId,
            TolyId,
            TorId,
            ToryId,
            TotId,
            ToalId,
            Tp1Id,
            Tpe1Id,
            Tp2Id,
            Tpe2Id,
            Tp3Id,
            Tpe3Id,
            Tp4Id,
            Tpe4Id,
            TpaId,
            TposId,
            TpbId,
            TpubId,
            TrcId,
            TsrcId,
            TrdId,
            TrdaId,
            TrkId,
            TrckId,
            TsiId,
            TsizId,
            TssId,
            TsseId,
            Tt1Id, 
            Tit1Id,
            Tt2Id,
            Tit2Id,
            Tt3Id,
            Tit3Id,
            TxtId,
            TextId,
            TxxId,
            TxxxId,
            TyeId,
            TyerId,
            UfiId,
            UfidId,
            UltId,
            UsltId,
            WafId, 
            WoafId,
            WarId,
            WoarId,
            WasId,
            WoasId,
            WcmId,
            WcomId,
            WcpId,
            WcopId,
            WpbId,
            WpubId,
            WxxId,
            WxxxId
        };

        /// <summary>
        /// Flat list of (version 2.3 id, version 2.4 id) pairs, read the same way as IdPairs23. Ids
        /// unchanged between the two versions are paired with themselves so that chained lookups
        /// such as m_V3ToV4[m_V2ToV3[id]] still find a key.
        /// </summary>
        private static readonly int[] IdPairs34 =
        {
            EquaId,
            Equ2Id, 
            RvadId, 
            Rva2Id, 
            AencId,
            AencId, 
            ApicId,
            ApicId,
            CommId,
            CommId,
            ComrId,
            ComrId,
            EncrId,
            EncrId,
            EtcoId,
            EtcoId,
            GeobId,
            GeobId,
            GridId,
            GridId,
            LinkId,
            LinkId,
            McdiId,
            McdiId,
            MlltId,
            MlltId,
            OwneId,
            OwneId,
            PrivId,
            PrivId,
            PcntId,
            PcntId,
            PopmId,
            PopmId,
            PossId,
            PossId,
            RbufId,
            RbufId,
            RvrbId,
            RvrbId,
            SyltId,
            SyltId,
            SytcId,
            SytcId,
            TalbId,
            TalbId,
            TbpmId,
            TbpmId,
            TcomId,
            TcomId,
            TconId,
            TconId,
            TcopId,
            TcopId,
            TdlyId,
            TdlyId,
            TencId,
            TencId,
            TextId,
            TextId,
            TfltId,
            TfltId,
            Tit1Id,
            Tit1Id,
            Tit2Id,
            Tit2Id,
            Tit3Id,
            Tit3Id,
            TkeyId,
            TkeyId,
            TlanId,
            TlanId,
            TlenId,
            TlenId,
            TmedId,
            TmedId,
            ToalId,
            ToalId,
            TofnId,
            TofnId,
            TolyId,
            TolyId,
            TopeId,
            TopeId,
            TownId,
            TownId,
            Tpe1Id,
            Tpe1Id,
            Tpe2Id,
            Tpe2Id,
            Tpe3Id,
            Tpe3Id,
            Tpe4Id,
            Tpe4Id,
            TposId,
            TposId,
            TpubId,
            TpubId,
            TrckId,
            TrckId,
            TrsnId,
            TrsnId,
            TrsoId,
            TrsoId,
            TsrcId,
            TsrcId,
            TsseId,
            TsseId,
            TxxxId,
            TxxxId,
            UfidId,
            UfidId,
            UserId,
            UserId,
            UsltId,
            UsltId,
            WcomId,
            WcomId,
            WcopId,
            WcopId,
            WoafId,
            WoafId,
            WoarId,
            WoarId,
            WoasId,
            WoasId,
            WorsId,
            WorsId,
            WpayId,
            WpayId,
            WpubId,
            WpubId,
            WxxxId,
            WxxxId
        };

        /// <summary>
        /// Id translation tables built once by the static constructor. The V2/V3 tables come from
        /// IdPairs23 and the V3/V4 tables from IdPairs34, and each reverse table holds the same
        /// pairs with key and value swapped.
        /// </summary>
        private static Dictionary<int, int> m_V2ToV3 = null;
        private static Dictionary<int, int> m_V3ToV2 = null;
        private static Dictionary<int, int> m_V3ToV4 = null;
        private static Dictionary<int, int> m_V4ToV3 = null;
        /// <summary>
        /// Text-frame ids per version. LoadFrame treats any id in one of these lists as a text
        /// frame, and ConvertTextIdToVersion uses them to decide which versions an id belongs to.
        /// </summary>
        private static List<int> m_V2TextFields = null;
        private static List<int> m_V3TextFields = null;
        private static List<int> m_V4TextFields = null;
        /// <summary>
        /// URL-frame ids per version, used by LoadFrame and ConvertUrlIdToVersion the same way as
        /// the text lists. The version 3 and version 4 lists hold the same ids.
        /// </summary>
        private static List<int> m_V2UrlFields = null;
        private static List<int> m_V3UrlFields = null;
        private static List<int> m_V4UrlFields = null;

        /// <summary>
        /// Lower-case three-letter language codes. IsValidLanguage lower-cases the code it builds
        /// before looking it up here.
        /// </summary>
        private static readonly string[] ValidLanguageCodes =
        {
            "aar", "abk", "ace", "ach", "ada", "ady", "afa", "afh", "afr", "ain", "aka", "akk", "alb", "ale", "alg", "alt", "amh", "ang",
            "anp", "apa", "ara", "arc", "arg", "arm", "arn", "arp", "art", "arw", "asm", "ast", "ath", "aus", "ava", "ave", "awa", "aym",
            "aze", "bad", "bai", "bak", "bal", "bam", "ban", "baq", "bas", "bat", "bej", "bel", "bem", "ben", "ber", "bho", "bih", "bik",
            "bin", "bis", "bla", "bnt", "bos", "bra", "bre", "btk", "bua", "bug", "bul", "bur", "byn", "cad", "cai", "car", "cat", "cau",
            "ceb", "cel", "cha", "chb", "che", "chg", "chi", "chk", "chm", "chn", "cho", "chp", "chr", "chu", "chv", "chy", "cmc", "cop",
            "cor", "cos", "cpe", "cpf", "cpp", "cre", "crh", "crp", "csb", "cus", "cze", "dak", "dan", "dar", "day", "del", "den", "dgr",
            "din", "div", "doi", "dra", "dsb", "dua", "dum", "dut", "dyu", "dzo", "efi", "egy", "eka", "elx", "eng", "enm", "epo", "est",
            "ewe", "ewo", "fan", "fao", "fat", "fij", "fil", "fin", "fiu", "fon", "fre", "frm", "fro", "frr", "frs", "fry", "ful", "fur",
            "gaa", "gay", "gba", "gem", "geo", "ger", "gez", "gil", "gla", "gle", "glg", "glv", "gmh", "goh", "gon", "gor", "got", "grb",
            "grc", "gre", "grn", "gsw", "guj", "gwi", "hai", "hat", "hau", "haw", "heb", "her", "hil", "him", "hin", "hit", "hmn", "hmo",
            "hrv", "hsb", "hun", "hup", "iba", "ibo", "ice", "ido", "iii", "ijo", "iku", "ile", "ilo", "ina", "inc", "ind", "ine", "inh",
            "ipk", "ira", "iro", "ita", "jav", "jbo", "jpn", "jpr", "jrb", "kaa", "kab", "kac", "kal", "kam", "kan", "kar", "kas", "kau",
            "kaw", "kaz", "kbd", "kha", "khi", "khm", "kho", "kik", "kin", "kir", "kmb", "kok", "kom", "kon", "kor", "kos", "kpe", "krc",
            "krl", "kro", "kru", "kua", "kum", "kur", "kut", "lad", "lah", "lam", "lao", "lat", "lav", "lez", "lim", "lin", "lit", "lol",
            "loz", "ltz", "lua", "lub", "lug", "lui", "lun", "luo", "lus", "mac", "mad", "mag", "mah", "mai", "mak", "mal", "man", "mao",
            "map", "mar", "mas", "may", "mdf", "mdr", "men", "mga", "mic", "min", "mis", "mkh", "mlg", "mlt", "mnc", "mni", "mno", "moh",
            "mon", "mos", "mul", "mun", "mus", "mwl", "mwr", "myn", "myv", "nah", "nai", "nap", "nau", "nav", "nbl", "nde", "ndo", "nds",
            "nep", "new", "nia", "nic", "niu", "nno", "nob", "nog", "non", "nor", "nqo", "nso", "nub", "nwc", "nya", "nym", "nyn", "nyo",
            "nzi", "oci", "oji", "ori", "orm", "osa", "oss", "ota", "oto", "paa", "pag", "pal", "pam", "pan", "pap", "pau", "peo", "per",
            "phi", "phn", "pli", "pol", "pon", "por", "pra", "pro", "pus", "qaa", "que", "raj", "rap", "rar", "roa", "roh", "rom", "rum",
            "run", "rup", "rus", "sad", "sag", "sah", "sai", "sal", "sam", "san", "sas", "sat", "scn", "sco", "sel", "sem", "sga", "sgn",
            "shn", "sid", "sin", "sio", "sit", "sla", "slo", "slv", "sma", "sme", "smi", "smj", "smn", "smo", "sms", "sna", "snd", "snk",
            "sog", "som", "son", "sot", "spa", "srd", "srn", "srp", "srr", "ssa", "ssw", "suk", "sun", "sus", "sux", "swa", "swe", "syc",
            "syr", "tah", "tai", "tam", "tat", "tel", "tem", "ter", "tet", "tgk", "tgl", "tha", "tib", "tig", "tir", "tiv", "tkl", "tlh",
            "tli", "tmh", "tog", "ton", "tpi", "tsi", "tsn", "tso", "tuk", "tum", "tup", "tur", "tut", "tvl", "twi", "tyv", "udm", "uga",
            "uig", "ukr", "umb", "und", "urd", "uzb", "vai", "ven", "vie", "vol", "vot", "wak", "wal", "war", "was", "wel", "wen", "wln",
            "wol", "xal", "xho", "yao", "yap", "yid", "yor", "ypk", "zap", "zbl", "zen", "zha", "znd", "zul", "zun", "zxx", "zza"
        };

        /// <summary>
        /// Upper-case three-letter currency codes. IsValidPrice upper-cases the first three
        /// characters of a price before looking them up here.
        /// </summary>
        private static readonly string[] ValidCurrencyCodes =
        {
            "AED", "AFN", "ALL", "AMD", "ANG", "AOA", "ARS", "AUD", "AWG", "AZN", "BAM", "BBD", "BDT", "BGN", "BHD", "BIF", "BMD", "BND",
            "BOB", "BRL", "BSD", "BTN", "BWP", "BYR", "BZD", "CAD", "CDF", "CHF", "CLP", "CNY", "COP", "CRC", "CUC", "CUP", "CVE", "CZK",
            "DJF", "DKK", "DOP", "DZD", "EGP", "ERN", "ETB", "EUR", "FJD", "FKP", "GBP", "GEL", "GGP", "GHS", "GIP", "GMD", "GNF", "GTQ",
            "GYD", "HKD", "HNL", "HRK", "HTG", "HUF", "IDR", "ILS", "IMP", "INR", "IQD", "IRR", "ISK", "JEP", "JMD", "JOD", "JPY", "KES",
            "KGS", "KHR", "KMF", "KPW", "KRW", "KWD", "KYD", "KZT", "LAK", "LBP", "LKR", "LRD", "LSL", "LTL", "LVL", "LYD", "MAD", "MDL",
            "MGA", "MKD", "MMK", "MNT", "MOP", "MRO", "MUR", "MVR", "MWK", "MXN", "MYR", "MZN", "NAD", "NGN", "NIO", "NOK", "NPR", "NZD",
            "OMR", "PAB", "PEN", "PGK", "PHP", "PKR", "PLN", "PYG", "QAR", "RON", "RSD", "RUB", "RWF", "SAR", "SBD", "SCR", "SDG", "SEK",
            "SGD", "SHP", "SLL", "SOS", "SPL", "SRD", "STD", "SVC", "SYP", "SZL", "THB", "TJS", "TMT", "TND", "TOP", "TRY", "TTD", "TVD",
            "TWD", "TZS", "UAH", "UGX", "USD", "UYU", "UZS", "VEF", "VND", "VUV", "WST", "XAF", "XCD", "XDR", "XOF", "XPF", "YER", "ZAR",
            "ZMK", "ZWD"
        };

        /// <summary>
        /// Accepts yyyy, yyyy-MM, yyyy-MM-dd, yyyy-MM-ddTHH, yyyy-MM-ddTHH:mm or
        /// yyyy-MM-ddTHH:mm:ss, where each part may appear only after the one before it. Years must
        /// start with 19 or 20, months run 01–12, days 01–31, hours 00–23, and minutes and seconds
        /// 00–59. Validate applies it to recording-time frames, and SetUsingGenericMetadataFormat
        /// applies it before slicing a date into year, day-month and time fields.
        /// </summary>
        public const string RegExTimestamp =
            "^(19|20)\\d\\d" +
            "(-(0[1-9]|1[012])" + 
               "(-(0[1-9]|[12]\\d|3[01])" +
                   "(T{1}([01]\\d|2[0-3])" +
                       "(:[0-5]\\d" +
                           "(:[0-5]\\d)?" +
                       ")?" +
                   ")?" +
               ")?" + 
           ")?$";
        
        #region Unofficial ID3v2 Frame Ids
        /// <summary>
        /// This description marks the single encapsulated object that carries serialized generic
        /// user data. SetUsingGenericMetadataFormat creates, updates or removes that object by
        /// matching this text exactly, and GetAsGenericMetadataFormat reads it back.
        /// </summary>
        public const string CylerelUserDataDesc = "Cylerel Data Object";
        #endregion

        #region Official ID3v2 Frame Ids
        /* ID3v2.2 - Id length is 3 bytes */
        public const int BufId = 4347206;
        /// <summary>
        /// Each id constant must equal the integer LoadMetadata builds from the id bytes of a frame
        /// header, read big-endian (three bytes for version 2, four otherwise), because LoadFrame's
        /// switch compares against it. WriteFrame writes the same integer back with
        /// Write4ByteInteger.
        /// </summary>
        public const int CntId = 4410964;
        public const int ComId = 4411213;
        public const int CraId = 4411969;
        public const int CrmId = 4411981;
        public const int EtcId = 4543555;
        public const int EquId = 4542805;
        public const int GeoId = 4670799;
        public const int IplId = 4804684;
        public const int LnkId = 5000779;
        public const int MciId = 5063497;
        public const int MllId = 5065804;
        public const int PicId = 5261635;
        public const int PopId = 5263184;
        public const int RevId = 5391702;
        public const int RvaId = 5396033;
        public const int SltId = 5459028;
        public const int StcId = 5461059;
        public const int TalId = 5521740;
        public const int TbpId = 5522000;
        public const int TcmId = 5522253;
        public const int TcoId = 5522255;
        public const int TcrId = 5522258;
        public const int TdaId = 5522497;
        public const int TdyId = 5522521;
        public const int TenId = 5522766;
        public const int TftId = 5523028;
        public const int TimId = 5523789;
        public const int TkeId = 5524293;
        public const int TlaId = 5524545;
        public const int TleId = 5524549;
        public const int TmtId = 5524820;
        public const int ToaId = 5525313;
        public const int TofId = 5525318;
        public const int TolId = 5525324;
        public const int TorId = 5525330;
        public const int TotId = 5525332;
        public const int Tp1Id = 5525553;
        public const int Tp2Id = 5525554;
        public const int Tp3Id = 5525555;
        public const int Tp4Id = 5525556;
        public const int TpaId = 5525569;
        public const int TpbId = 5525570;
        public const int TrcId = 5526083;
        public const int TrdId = 5526084;
        public const int TrkId = 5526091;
        public const int TsiId = 5526345;
        public const int TssId = 5526355;
        public const int Tt1Id = 5526577;
        public const int Tt2Id = 5526578;
        public const int Tt3Id = 5526579;
        public const int TxtId = 5527636;
        public const int TxxId = 5527640;

        public const int TyeId = 5527877;
        public const int UfiId = 5588553;
        public const int UltId = 5590100;
        public const int WafId = 5718342;
        public const int WarId = 5718354;
        public const int WasId = 5718355;
        public const int WcmId = 5718861;
        public const int WcpId = 5718864;
        public const int WpbId = 5722178;
        public const int WxxId = 5724248;

        /* ID3v2.3 - Id length is 4 bytes */
        public const int EquaId = 1162958145;
        public const int IplsId = 1229999187;
        public const int RvadId = 1381384516;
        public const int TdatId = 1413759316;
        public const int TimeId = 1414090053;
        public const int ToryId = 1414484569;
        public const int TrdaId = 1414677569;
        public const int TsizId = 1414744410;
        public const int TyerId = 1415136594;
        public const int AencId = 1095061059;
        public const int ApicId = 1095780675;
        public const int CommId = 1129270605;
        public const int ComrId = 1129270610;
        public const int EncrId = 1162756946;
        public const int EtcoId = 1163150159;
        public const int GeobId = 1195724610;
        public const int GridId = 1196575044;
        public const int LinkId = 1279872587;
        public const int McdiId = 1296254025;
        public const int MlltId = 1296845908;
        public const int OwneId = 1331121733;
        public const int PrivId = 1347570006;
        public const int PcntId = 1346588244;
        public const int PopmId = 1347375181;
        public const int PossId = 1347375955;
        public const int RbufId = 1380078918;
        public const int RvrbId = 1381388866;
        public const int SyltId = 1398361172;
        public const int SytcId = 1398363203;
        public const int TalbId = 1413565506;
        public const int TbpmId = 1413632077;
        public const int TcomId = 1413697357;
        public const int TconId = 1413697358;
        public const int TcopId = 1413697360;
        public const int TdlyId = 1413762137;
        public const int TencId = 1413828163;
        public const int TextId = 1413830740;
        public const int TfltId = 1413893204;
        public const int Tit1Id = 1414091825;
        public const int Tit2Id = 1414091826;
        public const int Tit3Id = 1414091827;
        public const int TkeyId = 1414219097;
        public const int TlanId = 1414283598;
        public const int TlenId = 1414284622;
        public const int TmedId = 1414350148;
        public const int ToalId = 1414480204;
        public const int TofnId = 1414481486;
        public const int TolyId = 1414483033;
        public const int TopeId = 1414484037;
        public const int TownId = 1414485838;
        public const int Tpe1Id = 1414546737;
        public const int Tpe2Id = 1414546738;
        public const int Tpe3Id = 1414546739;
        public const int Tpe4Id = 1414546740;
        public const int TposId = 1414549331;
        public const int TpubId = 1414550850;
        public const int TrckId = 1414677323;
        public const int TrsnId = 1414681422;
        public const int TrsoId = 1414681423;
        public const int TsrcId = 1414746691;
        public const int TsseId = 1414746949;
        public const int TxxxId = 1415075928;
        public const int UfidId = 1430669636;
        public const int UserId = 1431520594;
        public const int UsltId = 1431522388;
        public const int WcomId = 1464029005;
        public const int WcopId = 1464029008;
        public const int WoafId = 1464811846;
        public const int WoarId = 1464811858;
        public const int WoasId = 1464811859;
        public const int WorsId = 1464816211;
        public const int WpayId = 1464877401;
        public const int WpubId = 1464882498;
        public const int WxxxId = 1465407576;

        /* ID3v2.4 - Some ids are unchanged between 2.3 and 2.4 - Id length is 4 bytes */
        public const int AspiId = 1095979081;
        /// <summary>
        /// IdPairs34 pairs the 2.3 equalisation and relative-volume ids with Equ2Id and Rva2Id. The
        /// remaining ids here exist only in version 4 and have no entry in m_V4ToV3.
        /// </summary>
        public const int Equ2Id = 1162958130;
        public const int Rva2Id = 1381384498;
        public const int SeekId = 1397048651;
        public const int SignId = 1397311310;
        public const int TdenId = 1413760334;
        public const int TdorId = 1413762898;
        public const int TdrcId = 1413763651;
        public const int TdrlId = 1413763660;
        public const int TdtgId = 1413764167;
        public const int TiplId = 1414090828;
        public const int TmclId = 1414349644;
        public const int TmooId = 1414352719;
        public const int TproId = 1414550095;
        public const int TsoaId = 1414745921;
        public const int TsopId = 1414745936;
        public const int TsotId = 1414745940;
        public const int TsstId = 1414746964;
        #endregion

        /// <summary>
        /// Runs once before the type is first used. It builds the four translation dictionaries and
        /// the six id lists that ConvertTextIdToVersion, ConvertUrlIdToVersion, LoadFrame and
        /// SetTextField read.
        /// </summary>
        static AudioFileMetadataFormatId3v2()
        {
            try
            {
                // Set up dictionary of equivalent Ids between versions 2.2 and 2.3 
                m_V2ToV3 = new Dictionary<int, int>();
                // Steps by two because index holds the older id and index + 1 its newer
                // counterpart; for example, the pair Tt2Id, Tit2Id makes m_V2ToV3[Tt2Id] equal
                // Tit2Id.
                for (int index = 0; index < IdPairs23.Length; index += 2)
                {
                    m_V2ToV3.Add(IdPairs23[index], IdPairs23[index + 1]);
                }

                // Set up dictionary of equivalent Ids between versions 2.3 and 2.2
                m_V3ToV2 = new Dictionary<int, int>();
                for (int index = 0; index < IdPairs23.Length; index += 2)
                {
                    // Uses the same pairs with key and value swapped, so m_V3ToV2[Tit2Id] equals
                    // Tt2Id.
                    m_V3ToV2.Add(IdPairs23[index + 1], IdPairs23[index]);
                }

                // Set up dictionary of equivalent Ids between versions 2.3 and 2.4 
                m_V3ToV4 = new Dictionary<int, int>();
                for (int index = 0; index < IdPairs34.Length; index += 2)
                {
                    // The self-pairs in IdPairs34 give entries such as m_V3ToV4[Tit2Id] equal to
                    // Tit2Id.
                    m_V3ToV4.Add(IdPairs34[index], IdPairs34[index + 1]);
                }

                // Set up dictionary of equivalent Ids between versions 2.4 and 2.3
                m_V4ToV3 = new Dictionary<int, int>();
                for (int index = 0; index < IdPairs34.Length; index += 2)
                {
                    m_V4ToV3.Add(IdPairs34[index + 1], IdPairs34[index]);
                }
   
                // Set up list of text field Ids for format 2.2
                m_V2TextFields = new List<int>(new int[]
                {
                     TalId, TbpId,
                     TcmId, TcoId,
                     TcrId, TdaId,
                     TdyId, TenId,
                     TftId, TimId,
                     TkeId, TlaId,
                     TleId, TmtId,
                     ToaId, TofId,
                     TolId, TorId,
                     TotId, Tp1Id,
                     Tp2Id, Tp3Id,
                     Tp4Id, TpaId,
                     TpbId, TrcId,
                     TrdId, TrkId,
                     TsiId, TssId,
                     Tt1Id, Tt2Id,
                     Tt3Id, TxtId, TyeId
                });
                
                // Set up list of text field Ids for format 2.3
                m_V3TextFields = new List<int>(new int[]
                {
                    TdatId, TimeId,
                    ToryId, TrdaId,
                    TsizId, TyerId,
                    TalbId, TbpmId,
                    TcomId, TconId,
                    TcopId, TdlyId,
                    TencId, TextId,
                    TfltId, Tit1Id,
                    Tit2Id, Tit3Id,
                    TkeyId, TlanId,
                    TlenId, TmedId,
                    ToalId, TofnId,
                    TolyId, TopeId,
                    TownId, Tpe1Id,
                    Tpe2Id, Tpe3Id,
                    Tpe4Id, TposId,
                    TpubId, TrckId,
                    TrsnId, TrsoId,
                    TsrcId, TsseId
                });

                // Set up list of text field Ids for format 2.4
                m_V4TextFields = new List<int>(new int[]
                {
                    TdenId, TdorId,
                    TdrcId, TdrlId,
                    TdtgId, TiplId,
                    TmclId, TmooId,
                    TproId, TsoaId,
                    TsopId, TsotId,
                    TsstId, TalbId,
                    TbpmId, TcomId,
                    TconId, TcopId,
                    TdlyId, TencId,
                    TextId, TfltId, 
                    Tit1Id, Tit2Id,
                    Tit3Id, TkeyId, 
                    TlanId, TlenId,
                    TmedId, ToalId, 
                    TofnId, TolyId,
                    TopeId, TownId, 
                    Tpe1Id, Tpe2Id,
                    Tpe3Id, Tpe4Id, 
                    TposId, TpubId,
                    TrckId, TrsnId, 
                    TrsoId, TsrcId, 
                    TsseId
                });
                
                // Set up list of URL field Ids for format 2.2
                m_V2UrlFields = new List<int>(new int[]
                {
                    WafId,
                    WarId,
                    WasId,
                    WcmId,
                    WcpId, WpbId
                });

                // Set up list of URL field Ids for format 2.3
                m_V3UrlFields = new List<int>(new int[]
                {
                    WcomId,
                    WcopId,
                    WoafId,
                    WoarId,
                    WoasId,
                    WorsId,
                    WpayId,
                    WpubId
                });

                // Set up list of URL field Ids for format 2.4
                m_V4UrlFields = new List<int>(new int[]
                {
                    WcomId,
                    WcopId,
                    WoafId,
                    WoarId,
                    WoasId,
                    WorsId,
                    WpayId,
                    WpubId
                });
            }
            
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Init runs before op_Assign(source) so the collections exist before the copy. This
        /// constructor does not set the version fields itself.
        /// </summary>
        public AudioFileMetadataFormatId3v2(AudioFileMetadataFormatId3v2 source)
        {
            Init();
            op_Assign(source);
        }

        /// <summary>
        /// New tags default to version 4.0, so SetTextField keeps 2.4 ids and gives new text fields
        /// UTF-8 encoding.
        /// </summary>
        public AudioFileMetadataFormatId3v2()
        {
            m_majorVersion = 4;
            m_minorVersion = 0;
            Init();
        }

        private void ReleaseManagedResources()
        {
        }

        /// <summary>
        /// Each setter replaces the collection reference. Reset, Validate and SaveMetadata iterate
        /// or clear these collections without null checks, so assign empty collections rather than
        /// null.
        /// </summary>
        public List<UniqueFileIdentifier> UniqueFileIdentifiers
        {
            get { return m_UniqueFileIdentifiers; }
            set { m_UniqueFileIdentifiers = value; }
        }

        /// <summary>
        /// Keys are frame ids. An id that is not valid for MajorVersion can be stored here;
        /// SaveMetadata converts it when writing, or drops it if no equivalent exists.
        /// </summary>
        public Dictionary<int, TextField> TextFields
        {
            get { return m_TextFields; }
            set { m_TextFields = value; }
        }

        public List<UserTextField> UserTextFields
        {
            get { return m_UserTextFields; }
            set { m_UserTextFields = value; }
        }

        /// <summary>
        /// Keys are URL frame ids. SaveMetadata writes each value back as plain ASCII with no
        /// terminator.
        /// </summary>
        public Dictionary<int, string> UrlLinks
        {
            get { return m_UrlLinks; }
            set { m_UrlLinks = value; }
        }

        public List<UserUrlLink> UserUrlLinks
        {
            get { return m_UserUrlLinks; }
            set { m_UserUrlLinks = value; }
        }

        public InvolvedPeopleList InvolvedPeopleList
        {
            get { return m_InvolvedPeopleList; }
            set { m_InvolvedPeopleList = value; }
        }

        /// <summary>
        /// Holds raw frame body bytes that are not decoded and that SaveMetadata does not write.
        /// </summary>
        public byte[] MusicCdIdentifier
        {
            get { return m_MusicCdIdentifer; }
            set { m_MusicCdIdentifer = value; }
        }

        public EventTimingCodes EventTimingCodes
        {
            get { return m_EventTimingCodes; }
            set { m_EventTimingCodes = value; }
        }

        public MpegLookupTable MpegLookupTable
        {
            get { return m_MpegLookupTable; }
            set { m_MpegLookupTable = value; }
        }

        public SynchronizedTempoCode SynchronizedTempoCode
        {
            get { return m_SynchronizedTempoCode; }
            set { m_SynchronizedTempoCode = value; }
        }

        public List<UnsynchronizedLyric> UnsynchronizedLyrics
        {
            get { return m_UnsynchronizedLyrics; }
            set { m_UnsynchronizedLyrics = value; }
        }

        public List<SynchronizedLyric> SynchronizedLyrics
        {
            get { return m_SynchronizedLyrics; }
            set { m_SynchronizedLyrics = value; }
        }

        public List<CommentId3v2> CommentId3v2s
        {
            get { return m_Comments; }
            set { m_Comments = value; }
        }

        public List<VolumeAdjustment> VolumeAdjustments
        {
            get { return m_VolumeAdjustments; }
            set { m_VolumeAdjustments = value; }
        }

        public List<Equalisation> Equalisation
        {
            get { return m_Equalisation; }
            set { m_Equalisation = value; }
        }

        public Reverb Reverb
        {
            get { return m_Reverb; }
            set { m_Reverb = value; }
        }

        public List<PictureId3v2> Pictures
        {
            get { return m_Pictures; }
            set { m_Pictures = value; }
        }

        public List<EncapsulatedObject> EncapsulatedObjects
        {
            get { return m_EncapsulatedObjects; }
            set { m_EncapsulatedObjects = value; }
        }

        public PlayCounter PlayCounter
        {
            get { return m_PlayCounter; }
            set { m_PlayCounter = value; }
        }
        
        public List<Popularimeter> Popularimeters
        {
            get { return m_Popularimeters; }
            set { m_Popularimeters = value; }
        }

        public RecommendedBufferSize RecommendedBufferSize
        {
            get { return m_RecommendedBufferSize; }
            set { m_RecommendedBufferSize = value; }
        }

        public List<AudioEncryption> AudioEncryptions
        {
            get { return m_AudioEncryptions; }
            set { m_AudioEncryptions = value; }
        }

        public List<LinkedInformation> LinkedInformations
        {
            get { return m_LinkedInformations; }
            set { m_LinkedInformations = value; }
        }

        public PositionSynchronization PositionSynchronization
        {
            get { return m_PositionSynchronization; }
            set { m_PositionSynchronization = value; }
        }

        public List<TermsOfUse> TermsOfUse
        {
            get { return m_TermsOfUse; }
            set { m_TermsOfUse = value; }
        }

        public Ownership Ownership
        {
            get { return m_Ownership; }
            set { m_Ownership = value; }
        }
        
        public List<Commercial> Commercials
        {
            get { return m_Commercials; }
            set { m_Commercials = value; }
        }

        public List<EncryptionMethodRegistration> EncryptionMethodRegistrations
        {
            get { return m_EncryptionMethodRegistrations; }
            set { m_EncryptionMethodRegistrations = value; }
        }

        public List<GroupIdentificationRegistration> GroupIdentificationRegistrations
        {
            get { return m_GroupIdentificationRegistrations; }
            set { m_GroupIdentificationRegistrations = value; }
        }

        public List<PrivateFrame> PrivateFrames
        {
            get { return m_PrivateFrames; }
            set { m_PrivateFrames = value; }
        }

        public List<SignatureFrame> SignatureFrames
        {
            get { return m_SignatureFrames; }
            set { m_SignatureFrames = value; }
        }

        public SeekFrame SeekFrame
        {
            get { return m_SeekFrame; }
            set { m_SeekFrame = value; }
        }

        public AudioSeekPointIndex AudioSeekPointIndex
        {
            get { return m_AudioSeekPointIndex; }
            set { m_AudioSeekPointIndex = value; }
        }

        /// <summary>
        /// Changing this after loading does not convert stored ids. Conversion happens per field in
        /// SetTextField and at write time in SaveMetadata.
        /// </summary>
        public int MajorVersion
        {
            get { return m_majorVersion; }
            set { m_majorVersion = value; }
        }
        
        /// <summary>
        /// On load, version 4 is parsed only when this revision is 0.
        /// </summary>
        public int MinorVersion
        {
            get { return m_minorVersion; }
            set { m_minorVersion = value; }
        }

        /// <summary>
        /// Looks up id exactly as given, with no version conversion, so the key must match how the
        /// field was stored (as loaded or as converted by SetTextField). encoding is updated only
        /// when a value is found.
        /// </summary>
        public string GetTextField(int id, ref TextEncoding encoding)
        {
            if (m_TextFields != null && m_TextFields.ContainsKey(id) && 
                m_TextFields[id].Information != null && m_TextFields[id].Information.Count > 0)
            {
                encoding = m_TextFields[id].TextEncoding;
                // A text frame holding several strings yields only its first string here.
                return (m_TextFields[id].Information[0]); 
            }
            // A missing id, a null list and an empty list all return "". Callers such as
            // GetAsGenericMetadataFormat treat "" as not set.
            return "";
        }
        
        /// <summary>
        /// Sets a text frame to a single value, first converting the id to MajorVersion. An empty
        /// string deletes the frame, which is how SetUsingGenericMetadataFormat clears properties
        /// that are not set.
        /// </summary>
        public void SetTextField(int id, string value)
        {
            // For example, on a version 2 tag Tpe1Id is not in Idsv2, so it becomes Tp1Id through
            // m_V3ToV2. On a version 4 tag, Tp1Id becomes Tpe1Id through m_V2ToV3 and then
            // m_V3ToV4.
            if (!IsIdCompatibleWithVersion(id, m_majorVersion))
            {
                id = ConvertTextIdToVersion(id, m_majorVersion);
            }
            // -1 means this version has no equivalent id, or MajorVersion lies outside 2–4; in
            // that case the call changes nothing.
            if (id != -1)
            {
                if (m_TextFields != null && m_TextFields.ContainsKey(id))
                {
                    // A non-empty value implies set field to the value 
                    if (value != "")
                    {
                        if (m_TextFields[id].Information == null)
                        {
                            m_TextFields[id].Information = new List<string>();
                        }
                        // Any earlier strings are discarded so the field holds only the new value.
                        m_TextFields[id].Information.Clear();
                        m_TextFields[id].Information.Add(value);
                    }
                        // An empty value implies setting field is no longer required
                    else
                    {
                        // Removing the frame rather than storing "" keeps it out of SaveMetadata's
                        // output.
                        m_TextFields.Remove(id);
                    }
                }
                else
                {
                    // Field doesn't currently exist and the new value is non-empty so add field
                    if (value != "")
                    {
                        var field = new TextField();
                        // Versions below 4 get UnicodeEncodedString and version 4 gets UTF-8. Each
                        // matches what IsValidTextEncoding accepts for that version, so Validate
                        // passes.
                        if (m_majorVersion < 4)
                        {
                            field.TextEncoding = TextEncoding.UnicodeEncodedString;
                        }
                        else
                        {
                            field.TextEncoding = TextEncoding.Utf8EncodedString;
                        }
                        field.Information.Clear();
                        field.Information.Add(value);
                        if (m_TextFields == null)
                        {
                            m_TextFields = new Dictionary<int, TextField>();
                        }
                        m_TextFields.Add(id, field);
                    }
                }
            }
        }

        /// <summary>
        /// Leaves the stream just past an ID3v2 tag that starts at offset 0, or back at offset 0
        /// when there is no tag. The distance skipped is the ten header bytes plus the header's
        /// size value.
        /// </summary>
        public static void SkipId3v2Header(Stream stream)
        {
            var reader = new BinaryReader(stream);
            stream.Seek(0, SeekOrigin.Begin);
            var tag = reader.ReadBytes(3);

            // ID3v2 header
            if (tag[0] == 0x49 && tag[1] == 0x44 && tag[2] == 0x33)
            {
                // Skips the version, revision and flags bytes so the next four bytes are the size.
                reader.ReadBytes(3);
                int byteCount = 0;
                // The size is sync-safe: bytes 00 00 02 01 give 2 * 128 + 1 = 257, and the seek
                // then moves 257 bytes past the header.
                int size = Read4ByteSyncSafeInteger(reader, ref byteCount);
                stream.Seek(size, SeekOrigin.Current);
            }
            else
            {
                // Undoes the three-byte read, leaving the stream at offset 0.
                stream.Seek(-3, SeekOrigin.Current);
            }
        }

        /// <summary>
        /// Empties every list and dictionary in place and sets the single-instance frames to null;
        /// the version fields are kept. Lists obtained earlier through the getters are the same
        /// objects, so they are emptied too.
        /// </summary>
        public override void Reset()
        {
            // Needs the collections Init created. A collection replaced with null through a setter
            // makes Clear throw NullReferenceException.
            m_UniqueFileIdentifiers.Clear();
            m_TextFields.Clear();
            m_UserTextFields.Clear();
            
            m_UrlLinks.Clear();
            m_UserUrlLinks.Clear();
            m_InvolvedPeopleList = null;
            m_MusicCdIdentifer = null;
            m_EventTimingCodes = null;
            m_MpegLookupTable = null;
            m_SynchronizedTempoCode = null;
            m_UnsynchronizedLyrics.Clear();

            m_SynchronizedLyrics.Clear();
            m_Comments.Clear();
            m_VolumeAdjustments.Clear();
            m_Equalisation.Clear();

            m_Reverb = null;
            m_Pictures.Clear();
            m_EncapsulatedObjects.Clear();

            m_PlayCounter = null;
            m_Popularimeters.Clear();
            m_RecommendedBufferSize = null;

            m_AudioEncryptions.Clear();
            m_LinkedInformations.Clear();
            m_PositionSynchronization = null;
            m_TermsOfUse.Clear();
            m_Ownership = null;
            m_Commercials.Clear();
            m_EncryptionMethodRegistrations.Clear();
            m_GroupIdentificationRegistrations.Clear();
            m_PrivateFrames.Clear();
            m_SignatureFrames.Clear();

            m_SeekFrame = null;
            m_AudioSeekPointIndex = null;
        }

        /// <summary>
        /// Parses the tag at offset 0 and adds its frames to the current collections without
        /// clearing them first. Text fields are added with Dictionary.Add, so reloading the same
        /// text ids into an instance that has not been Reset throws.
        /// </summary>
        public override void LoadMetadata(Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("AudioFileMetadataFormatId3v2::LoadMetadata - stream is null");
            }
            if (!stream.CanRead)
            {
                throw new ArgumentException("AudioFileMetadataFormatId3v2::LoadMetadata - stream must be readable");
            }
            if (!stream.CanSeek)
            {
                throw new ArgumentException("AudioFileMetadataFormatId3v2::LoadMetadata - stream must be seekable");
            }

            BinaryReader reader = new BinaryReader(stream);
            // Reading always starts at offset 0, whatever the caller's current position.
            stream.Seek(0, SeekOrigin.Begin);
            var tag = reader.ReadBytes(3);

            // ID3v2 header
            if (tag[0] == 0x49 && tag[1] == 0x44 && tag[2] == 0x33)
            {
                // The byte after the marker is the major version and the next is the revision.
                // Both are stored before the version check, so even an unsupported tag changes
                // MajorVersion and MinorVersion.
                MajorVersion = reader.ReadByte();
                int byteCount;
                byte[] unsynchronizedData;
                var minorVersion = reader.ReadByte();
                MinorVersion = minorVersion;
                int version = MajorVersion;
                // Only majors below 4 and exactly 4.0 are parsed. Any other version leaves the
                // frames untouched and the stream just after the five bytes already read.
                if (version < 4 || (version == 4 && minorVersion == 0))
                {
                    byte headerFlags = reader.ReadByte();
                    bool extendedHeader = false;
                    // Flag bit 0x80 marks whole-tag unsynchronization. Bit 0x40 marks an extended
                    // header, but only from version 3 on.
                    bool tagIsUnsynchronized = (headerFlags & 0x80) != 0;
                    if (MajorVersion > 2)
                    {
                        extendedHeader = (headerFlags & 0x40) != 0;
                    }
                    byteCount = 0;
                    int tagSize = Read4ByteSyncSafeInteger(reader, ref byteCount);
                    // Reads the frame area, clamped to what remains in the stream, so a size
                    // larger than the file reads only the bytes available.
                    var synchronizedData = reader.ReadBytes((int)Math.Max(0, Math.Min(tagSize, stream.Length - stream.Position)));
                    byteCount -= synchronizedData.Length;
                    unsynchronizedData = synchronizedData;
                    // Tag-level unsynchronization is undone only for versions below 4; for version
                    // 4, LoadFrame handles it per frame.
                    if (MajorVersion < 4 && tagIsUnsynchronized)
                    {
                        unsynchronizedData = Deunsynchronize(synchronizedData);
                    }
                    // From here on every read comes from this memory buffer. byteCount counts the
                    // buffer bytes not yet consumed, and each Read helper lowers it.
                    var streamBuffer = new MemoryStream(unsynchronizedData);
                    reader = new BinaryReader(streamBuffer);
                    byteCount = unsynchronizedData.Length;
                    // Reads the extended header's fields from the buffer and subtracts the header
                    // size from byteCount. Version 4 has a sync-safe size, one byte and four
                    // bytes; version 3 has a size, two bytes and four bytes.
                    if (extendedHeader)
                    {
                        if (MajorVersion == 4)
                        {
                            var headerSize = Read4ByteSyncSafeInteger(reader, ref byteCount);
                            reader.ReadByte();
                            byteCount--;
                            Read4ByteInteger(reader, ref byteCount);
                            stream.Seek(headerSize - 6, SeekOrigin.Current);
                            byteCount -= headerSize;
                        }
                        else
                        {
                            var headerSize = Read4ByteInteger(reader, ref byteCount);
                            Read2ByteInteger(reader, ref byteCount);
                            Read4ByteInteger(reader, ref byteCount);
                            stream.Seek(headerSize, SeekOrigin.Current);
                            byteCount -= headerSize;
                        }
                    }
                    // Each pass reads one frame header: id, size and, from version 3 on, two flag
                    // bytes. Headers are therefore 10 bytes from version 3 and 6 bytes in version
                    // 2.
                    while (byteCount > 0)
                    {
                        int id;
                        if (MajorVersion > 2)
                        {
                            id = Read4ByteInteger(reader, ref byteCount);
                        }
                        else
                        {
                            id = Read3ByteInteger(reader, ref byteCount);
                        }
                        // A zero id means padding has been reached, so the remaining bytes are not
                        // frames.
                        if (id == 0)
                        {
                            stream.Seek(byteCount, SeekOrigin.Current);
                            break;
                        }
                        int size2 = 0;
                        // Version 4 frame sizes are sync-safe, version 3 sizes are plain
                        // big-endian, and version 2 sizes take three bytes.
                        switch (MajorVersion)
                        {
                            case 4:
                                size2 = Read4ByteSyncSafeInteger(reader, ref byteCount);
                                break;
                            case 3:
                                size2 = Read4ByteInteger(reader, ref byteCount);
                                break;
                            case 2:
                                size2 = Read3ByteInteger(reader, ref byteCount);
                                break;
                        }
                        short flags = 0;
                        if (MajorVersion > 2)
                        {
                            flags = Read2ByteInteger(reader, ref byteCount);
                        }
                        // LoadFrame reads the body from streamBuffer and lowers byteCount by
                        // size2, which keeps the loop in step with the buffer.
                        LoadFrame(id, size2, flags, tagIsUnsynchronized, streamBuffer, ref byteCount);
                    }
                }
            }
            else
            {
                // Without the tag marker, the stream returns to offset 0 and nothing is loaded.
                stream.Seek(-3, SeekOrigin.Current);
            }
        }
        
        /// <summary>
        /// Checks the frames against the tag's version: text encodings the version allows, ISO 639
        /// languages, timestamps for the recording time, and well-formed prices and purchase dates.
        /// </summary>
        public override bool Validate()
        {
            foreach (var field in m_TextFields)
            {
                // Every string of a recording-time frame must match RegExTimestamp. An empty list
                // passes, because TrueForAll is true when there are no elements.
                if (!IsValidTextEncoding(field.Value.TextEncoding, m_majorVersion) || (field.Key == TdrcId && !field.Value.Information.TrueForAll(IsValidTimestamp)))
                {
                    return false;
                }
            }
            // Comments and unsynchronized lyrics must use an encoding allowed for the version and
            // a language that IsValidLanguage accepts.
            foreach (var comment in m_Comments)
            {
                if (!IsValidTextEncoding(comment.TextEncoding, m_majorVersion) || !IsValidLanguage(comment.Language))
                {
                    return false;
                }
            }
            foreach (var lyrics in m_UnsynchronizedLyrics)
            {
                if (!IsValidTextEncoding(lyrics.TextEncoding, m_majorVersion) || !IsValidLanguage(lyrics.Language))
                {
                    return false;
                }
            }
            // For terms of use only the language is checked, and for commercial frames only the
            // price.
            foreach (var termsOfUse in m_TermsOfUse)
            {
                if (!IsValidLanguage(termsOfUse.Language))
                {
                    return false;
                }
            }
            foreach (var commercial in m_Commercials)
            {
                if (!IsValidPrice(commercial.Price))
                {
                    return false;
                }
            }
            // A tag with no ownership frame passes. Otherwise the frame's price and its
            // eight-character purchase date must both pass.
            return m_Ownership == null || (IsValidPrice(m_Ownership.PricePaid) && IsValidPuchaseDate(m_Ownership.PurchaseDate));
        }

        /// <summary>
        /// Writes the tag at the stream's position, where an MP3 writer puts it ahead of the audio:
        /// the text, URL, comment, lyric, picture, object, private, identifier, counter, rating and
        /// terms-of-use frames, as version 4, or 3 when the tag is older.
        /// </summary>
        public override void SaveMetadata(Stream stream, AudioFileInfo fileInfo)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("AudioFileMetadataFormatId3v2::SaveMetadata - stream is null");
            }
            if (!stream.CanWrite)
            {
                throw new ArgumentException("AudioFileMetadataFormatId3v2::SaveMetadata - stream must be writable");
            }
            // Version 2 tags are written as version 3 because WriteFrame always writes four-byte
            // ids. Text and URL ids are converted below.
            int version = Math.Max(m_majorVersion, 3);
            var frames = new MemoryStream();
            var writer = new BinaryWriter(frames);
            // Each body is built in its own buffer first, so WriteFrame knows its length before
            // writing the frame header into frames.
            Action<int, Action<BinaryWriter>> writeFrame = (id, writeBody) =>
            {
                var frameBody = new MemoryStream();
                writeBody(new BinaryWriter(frameBody));
                WriteFrame(id, writer, frameBody, version);
            };
            foreach (var field in m_TextFields)
            {
                // Ids that already fit the version are kept and others are converted. A result of
                // -1 (no equivalent) drops the field from the output.
                int id = IsIdCompatibleWithVersion(field.Key, version) ? field.Key : ConvertTextIdToVersion(field.Key, version);
                if (id != -1)
                {
                    // The body is the encoding byte followed by every Information string, each
                    // null-terminated in that encoding.
                    writeFrame(id, w => { WriteByte((byte)field.Value.TextEncoding, w); field.Value.Information.ForEach(text => WriteNullTerminatedString(field.Value.TextEncoding, text, w)); });
                }
            }
            foreach (var field in m_UserTextFields)
            {
                // The description is terminated, and the value fills the rest of the frame without
                // a terminator; this is the shape LoadFrame's user-text case reads back.
                writeFrame(TxxxId, w => { WriteByte((byte)field.TextEncoding, w); WriteNullTerminatedString(field.TextEncoding, field.Description, w); WriteString(field.TextEncoding, field.Value, w, 0); });
            }
            foreach (var link in m_UrlLinks)
            {
                int id = IsIdCompatibleWithVersion(link.Key, version) ? link.Key : ConvertUrlIdToVersion(link.Key, version);
                if (id != -1)
                {
                    // A URL frame body is just the ASCII URL, with no encoding byte and no
                    // terminator.
                    writeFrame(id, w => WriteString(TextEncoding.AsciiEncodedString, link.Value, w, 0));
                }
            }
            foreach (var link in m_UserUrlLinks)
            {
                // The encoding byte applies to the description only; the URL itself is always
                // written as ASCII.
                writeFrame(WxxxId, w => { WriteByte((byte)link.TextEncoding, w); WriteNullTerminatedString(link.TextEncoding, link.Description, w); WriteString(TextEncoding.AsciiEncodedString, link.Url, w, 0); });
            }
            foreach (var comment in m_Comments)
            {
                // The language is held as an int and written as its low three bytes, the same
                // width LoadFrame reads back.
                writeFrame(CommId, w => { WriteByte((byte)comment.TextEncoding, w); Write3ByteInteger(comment.Language, w); WriteNullTerminatedString(comment.TextEncoding, comment.Descriptor, w); WriteString(comment.TextEncoding, comment.Text, w, 0); });
            }
            foreach (var lyrics in m_UnsynchronizedLyrics)
            {
                writeFrame(UsltId, w => { WriteByte((byte)lyrics.TextEncoding, w); Write3ByteInteger(lyrics.Language, w); WriteNullTerminatedString(lyrics.TextEncoding, lyrics.Descriptor, w); WriteString(lyrics.TextEncoding, lyrics.Text, w, 0); });
            }
            foreach (var picture in m_Pictures)
            {
                // The MIME type is always ASCII and terminated. The picture data follows the
                // description with no terminator, so the reader takes it to the end of the body.
                writeFrame(ApicId, w => { WriteByte((byte)picture.TextEncoding, w); WriteNullTerminatedString(TextEncoding.AsciiEncodedString, picture.MimeType, w); WriteByte((byte)picture.Type, w); WriteNullTerminatedString(picture.TextEncoding, picture.Description, w); WriteBytes(picture.Data, w); });
            }
            foreach (var encapsulatedObject in m_EncapsulatedObjects)
            {
                // The MIME type is ASCII, while filename and description use the object's own
                // encoding, matching LoadFrame's layout for the same frame.
                writeFrame(GeobId, w => { WriteByte((byte)encapsulatedObject.TextEncoding, w); WriteNullTerminatedString(TextEncoding.AsciiEncodedString, encapsulatedObject.MimeType, w); WriteNullTerminatedString(encapsulatedObject.TextEncoding, encapsulatedObject.Filename, w); WriteNullTerminatedString(encapsulatedObject.TextEncoding, encapsulatedObject.Description, w); WriteBytes(encapsulatedObject.Data, w); });
            }
            foreach (var privateFrame in m_PrivateFrames)
            {
                writeFrame(PrivId, w => { WriteNullTerminatedString(TextEncoding.AsciiEncodedString, privateFrame.OwnerIdentifier, w); WriteBytes(privateFrame.PrivateData, w); });
            }
            foreach (var identifier in m_UniqueFileIdentifiers)
            {
                writeFrame(UfidId, w => { WriteNullTerminatedString(TextEncoding.AsciiEncodedString, identifier.OwnerIdentifier, w); WriteBytes(identifier.Data, w); });
            }
            if (m_PlayCounter != null)
            {
                // The counter bytes are written exactly as stored, so whatever width was loaded is
                // kept.
                writeFrame(PcntId, w => WriteBytes(m_PlayCounter.Count, w));
            }
            foreach (var popularimeter in m_Popularimeters)
            {
                // Writes the terminated ASCII email, the single rating byte, and then the counter
                // bytes to the end.
                writeFrame(PopmId, w => { WriteNullTerminatedString(TextEncoding.AsciiEncodedString, popularimeter.EmailToUser, w); WriteByte(popularimeter.Rating, w); WriteBytes(popularimeter.Count, w); });
            }
            foreach (var termsOfUse in m_TermsOfUse)
            {
                writeFrame(UserId, w => { WriteByte((byte)termsOfUse.TextEncoding, w); Write3ByteInteger(termsOfUse.Language, w); WriteString(termsOfUse.TextEncoding, termsOfUse.Text, w, 0); });
            }
            // The header is the marker, the version byte, revision 0 and flags 0, so no tag-level
            // unsynchronization or extended header is declared. It is written at the stream's
            // current position, and no padding follows the frames.
            var tagWriter = new BinaryWriter(stream);
            WriteBytes(Tag, tagWriter);
            WriteByte((byte)version, tagWriter);
            WriteByte(0, tagWriter);
            WriteByte(0, tagWriter);
            // The size covers only the frames and is sync-safe, as LoadMetadata's
            // Read4ByteSyncSafeInteger expects; for example, 200 bytes of frames give 00 00 01 48.
            Write4ByteSyncSafeInteger((int)frames.Length, tagWriter);
            WriteBytes(frames.ToArray(), tagWriter);
            tagWriter.Flush();
        }

        /// <summary>
        /// Artist, title and album go through SetTextField, so an empty string removes that frame.
        /// </summary>
        public override void SetMetadataSimple(string artist, string title, string album, string date, string comment, int rootNote)
        {
            SetTextField(Tpe1Id, artist);
            SetTextField(Tit2Id, title);
            SetTextField(TalbId, album);
            // A non-empty comment is appended as a new UTF-8 comment with an empty descriptor;
            // existing comments are kept.
            if (comment != "")
            {
                var newComment = new CommentId3v2();
                newComment.TextEncoding = TextEncoding.Utf8EncodedString;
                newComment.Language = 6647399; // "und";
                newComment.Descriptor = "";
                newComment.Text = comment;
                if (m_Comments == null)
                {
                    m_Comments = new List<CommentId3v2>();
                }
                m_Comments.Add(newComment);
            }
        }

        public override AudioFileMetadataFormatType Type
        {
            get 
            { 
                return AudioFileMetadataFormatType.Id3v2; 
            }
        }

        /// <summary>
        /// Copies artist, title, album, date, track, comments and serialized user data from
        /// genericMetadataFormat into frames for this tag's version. Properties that are not set
        /// there clear the matching text frame.
        /// </summary>
        internal override void SetUsingGenericMetadataFormat(AudioFileMetadataFormat genericMetadataFormat)
        {
            var state = PropertySetState.NotSet;
            // GetPropertyValue sets state through ref on each call, so each following test reads
            // the state from the most recent call.
            var value = genericMetadataFormat.GetPropertyValue("Artist", ref state);
            SetTextField(AudioFileMetadataFormatId3v2.Tpe1Id, state == PropertySetState.IsSet ? (string)value : "");
            value = genericMetadataFormat.GetPropertyValue("Title", ref state);
            SetTextField(AudioFileMetadataFormatId3v2.Tit2Id, state == PropertySetState.IsSet ? (string)value : "");
            value = genericMetadataFormat.GetPropertyValue("Album", ref state);
            SetTextField(AudioFileMetadataFormatId3v2.TalbId, state == PropertySetState.IsSet ? (string)value : "");
            var dateStr = (string)genericMetadataFormat.GetPropertyValue("Date", ref state);
            // Version 4 keeps the whole timestamp in the recording-time frame. Versions 2 and 3
            // split it across year, day-month and time frames, and other versions leave the date
            // untouched.
            switch (m_majorVersion)
            {
                case 4:
                    SetTextField(AudioFileMetadataFormatId3v2.TdrcId, state == PropertySetState.IsSet ? dateStr : "");
                    break;
                case 3:
                case 2:
                    var yyyy = "";
                    var ddmm = "";
                    var hhmm = "";
                    if (state == PropertySetState.IsSet)
                    {
                        // For a value shaped yyyy-MM-ddTHH:mm, offsets 0–3 hold the year, 5–6 the
                        // month, 8–9 the day, 11–12 the hour and 14–15 the minute. The day-month
                        // field is built day first, so day 15 of month 03 gives "1503". A date
                        // that fails the regex leaves all three strings empty, which removes the
                        // three frames.
                        if (Regex.IsMatch(dateStr, RegExTimestamp))
                        {
                            yyyy = dateStr.Substring(0, 4);
                            ddmm = dateStr.Substring(8, 2) + dateStr.Substring(5, 2);
                            hhmm = dateStr.Substring(11, 2) + dateStr.Substring(14, 2);
                        }
                    }
                    int field;
                    // Picks the 2.3 or 2.2 id for each part, since each version's ids are valid
                    // only for that version.
                    field = m_majorVersion == 3 ? TyerId : TyeId;
                    SetTextField(field, state == PropertySetState.IsSet ? yyyy : "");
                    field = m_majorVersion == 3 ? TdatId : TdaId;
                    SetTextField(field, state == PropertySetState.IsSet ? ddmm : "");
                    field = m_majorVersion == 3 ? TimeId : TimId;
                    SetTextField(field, state == PropertySetState.IsSet ? hhmm : "");
                    break;
            }
            var trackStr = (string)genericMetadataFormat.GetPropertyValue("Track", ref state);
            SetTextField(AudioFileMetadataFormatId3v2.TrckId, state == PropertySetState.IsSet ? trackStr : "");
            // Comments are appended to the existing list rather than replacing it. Each item is
            // read by reflection and must expose string properties named CommentDescription and
            // CommentText.
            var commentsEnumerable = (System.Collections.IList)genericMetadataFormat.GetPropertyValue("Comments", ref state);
            if (commentsEnumerable != null)
            {
                foreach (var comment in commentsEnumerable)
                {
                    var commentDescription = (string)comment.GetType().GetProperty("CommentDescription").GetValue(comment, null);
                    var commentText = (string)comment.GetType().GetProperty("CommentText").GetValue(comment, null);
                    
                    var id3v2Comment = new CommentId3v2();
                    id3v2Comment.TextEncoding = TextEncoding.Utf8EncodedString;
                    id3v2Comment.Language = 6647399; // "und";
                    id3v2Comment.Descriptor = commentDescription;
                    id3v2Comment.Text = commentText;
                    if (m_Comments == null)
                    {
                        m_Comments = new List<CommentId3v2>();
                    }
                    m_Comments.Add(id3v2Comment);
                }
            }
            // Serialize Cylerel object into a user data object
            var bufUserData = AudioFileMetadataFormatGeneric.UserDataToBinary(genericMetadataFormat);
            // Non-null bytes are stored in the encapsulated object marked with
            // CylerelUserDataDesc; null removes that object.
            if (bufUserData != null)
            {
                // User data is not empty so encapsulated object to be added or updated
                EncapsulatedObject encapsulatedObject = null;
                // Check to see if Cylerel User Data exists and update it is so
                if (m_EncapsulatedObjects != null)
                {
                    // Only the first object whose description matches is updated.
                    for (int index = 0; index < m_EncapsulatedObjects.Count; index++)
                    {
                        if (EncapsulatedObjects[index].Description == CylerelUserDataDesc)
                        {
                            encapsulatedObject = EncapsulatedObjects[index];
                            break;
                        }
                    }
                }
                // If Cylerel User Data does not already exist then create it and add to list 
                if (encapsulatedObject == null)
                {
                    encapsulatedObject = new EncapsulatedObject();
                    encapsulatedObject.TextEncoding = TextEncoding.AsciiEncodedString;
                    encapsulatedObject.MimeType = "application/octet-stream";
                    encapsulatedObject.Filename = "";
                    encapsulatedObject.Description = AudioFileMetadataFormatId3v2.CylerelUserDataDesc;
                    if (m_EncapsulatedObjects == null)
                    {
                        m_EncapsulatedObjects = new List<EncapsulatedObject>();
                    }
                    m_EncapsulatedObjects.Add(encapsulatedObject);
                }
                encapsulatedObject.Data = bufUserData;
            }
            // Cylerel User Data is empty so remove from list of encapsulated objects if it exists 
            else
            {
                if (m_EncapsulatedObjects != null)
                {
                    // Walks backwards and stops at the first hit, so only the last matching object
                    // is removed.
                    for (int index = m_EncapsulatedObjects.Count - 1; index >= 0; index--)
                    {
                        if (EncapsulatedObjects[index].Description == CylerelUserDataDesc)
                        {
                            // Remove Cylerel User Data object if it exists
                            m_EncapsulatedObjects.RemoveAt(index);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a generic format from the tag: a text value that is found is marked IsSet and ""
        /// is marked NotSet. Comments are appended to the format's Comments list, and matching
        /// encapsulated objects are passed back through BinaryToUserData. Only properties reported
        /// by PropertyExists are set.
        /// </summary>
        internal override AudioFileMetadataFormat GetAsGenericMetadataFormat()
        {
            AudioFileMetadataFormat format = AudioFileMp3.GenerateDefaultGenericMetadataFormat();

            // Set Artist
            TextEncoding encoding = default(TextEncoding);
            // The same encoding variable is reused for every lookup and its value is not used
            // afterwards; it exists only to satisfy the ref parameter.
            var stringValue = GetTextField(Tpe1Id, ref encoding);
            if (format.PropertyExists("Artist"))
            {
                format.SetPropertyValue("Artist", stringValue, stringValue == "" ? PropertySetState.NotSet : PropertySetState.IsSet);
            }

            // Set Title
            stringValue = GetTextField(Tit2Id, ref encoding);
            if (format.PropertyExists("Title"))
            {
                format.SetPropertyValue("Title", stringValue, stringValue == "" ? PropertySetState.NotSet : PropertySetState.IsSet);
            }

            // Set Album
            stringValue = GetTextField(TalbId, ref encoding);
            if (format.PropertyExists("Album"))
            {
                format.SetPropertyValue("Album", stringValue, stringValue == "" ? PropertySetState.NotSet : PropertySetState.IsSet);
            }

            // Set Date
            switch (m_majorVersion)
            {
                // Version 4 passes the recording-time string through unchanged.
                case 4:
                    stringValue = GetTextField(AudioFileMetadataFormatId3v2.TdrcId, ref encoding);
                    break;
                case 3:
                case 2:
                    stringValue = "";
                    var yearStr = GetTextField(m_majorVersion == 3 ? AudioFileMetadataFormatId3v2.TyerId : AudioFileMetadataFormatId3v2.TyeId, ref encoding);
                    var ddmmStr = GetTextField(m_majorVersion == 3 ? AudioFileMetadataFormatId3v2.TdatId : AudioFileMetadataFormatId3v2.TdaId, ref encoding);
                    var hhmmStr = GetTextField(m_majorVersion == 3 ? AudioFileMetadataFormatId3v2.TimeId : AudioFileMetadataFormatId3v2.TimId, ref encoding);
                    // Versions 2 and 3 rebuild a yyyy-MM-ddTHH:mm:ss string from up to three
                    // frames whenever any of them exists. Missing parts get defaults: a fixed
                    // year, month and day 01, and time 00:00.
                    if (yearStr != "" || ddmmStr != "" || hhmmStr != "")
                    {
                        if (yearStr != "")
                        {
                            stringValue += yearStr;
                        }
                        else
                        {
                            stringValue += "2013";
                        }
                        // The day-month frame is read day first, so "1503" gives -03-15. A month
                        // outside 1–12 or a day outside 1–31 becomes 01, so "1513" gives -01-15. A
                        // value of any other length gives -01-01.
                        if (ddmmStr != "" && ddmmStr.Length == 4)
                        {
                            stringValue += "-";
                            int dd = Convert.ToInt32(ddmmStr.Substring(0, 2));
                            int mm = Convert.ToInt32(ddmmStr.Substring(2, 2));
                            if (mm >= 1 && mm <= 12)
                            {
                                stringValue += mm.ToString("D2");
                            }
                            else
                            {
                                stringValue += "01";
                            }
                            stringValue += "-";
                            if (dd >= 1 && dd <= 31)
                            {
                                stringValue += dd.ToString("D2");
                            }
                            else
                            {
                                stringValue += "01";
                            }
                        }
                        else
                        {
                            stringValue += "-" + "01" + "-" + "01";
                        }
                        // For example, "2045" becomes T20:45:00; the seconds are always 00.
                        if (hhmmStr != "")
                        {
                            stringValue += "T" + hhmmStr.Substring(0, 2) + ":" + hhmmStr.Substring(2, 2) + ":00";
                        }
                        else
                        {
                            stringValue += "T" + "00" + ":" + "00" + ":00";
                        }
                        // Remove any non-ASCII characters
                        stringValue = Regex.Replace(stringValue, @"[^\u0000-\u007F]", string.Empty);
                    }    
                    break;
            }
            if (format.PropertyExists("Date"))
            {
                format.SetPropertyValue("Date", stringValue, stringValue == "" ? PropertySetState.NotSet : PropertySetState.IsSet);
            }

            stringValue = GetTextField(AudioFileMetadataFormatId3v2.TrckId, ref encoding);
            if (format.PropertyExists("Track"))
            {
                format.SetPropertyValue("Track", stringValue, stringValue == "" ? PropertySetState.NotSet : PropertySetState.IsSet);
            }

            if (m_Comments != null)
            {
                for (int index = 0; index < m_Comments.Count; index++)
                {
                    var state = PropertySetState.NotSet;
                    var value = format.GetPropertyValue("Comments", ref state);
                    // The element type of the Comments list is taken from its generic argument,
                    // and a new element is created by invoking its first constructor with no
                    // arguments.
                    Type propertyType = value.GetType().GetGenericArguments()[0];
                    object newObj = propertyType.GetConstructors()[0].Invoke(System.Type.EmptyTypes);
                    newObj.GetType().GetProperty("CommentDescription").SetValue(newObj, m_Comments[index].Descriptor, null);
                    newObj.GetType().GetProperty("CommentText").SetValue(newObj, m_Comments[index].Text, null);
                    ((System.Collections.IList)value).Add(newObj);
                }
            }

            // Initialize Cylerel object with encapsulated object
            if (m_EncapsulatedObjects != null)
            {
                // Every matching object is applied in list order, so a later object is applied
                // after the earlier ones.
                for (int index = 0; index < m_EncapsulatedObjects.Count; index++)
                {
                    if (EncapsulatedObjects[index].Description == CylerelUserDataDesc)
                    {
                        AudioFileMetadataFormatGeneric.BinaryToUserData(EncapsulatedObjects[index].Data, format);
                    }
                }
            }

            return format;
        }

        /// <summary>
        /// Creates every collection empty. Both constructors call it, and Reset, Validate,
        /// LoadFrame and SaveMetadata rely on these collections existing.
        /// </summary>
        private void Init()
        {
            // Sanity check all Ids are valid
            IsIdCompatibleWithVersion(AudioFileMetadataFormatId3v2.BufId, 2);
            IsIdCompatibleWithVersion(AudioFileMetadataFormatId3v2.BufId, 3);
            IsIdCompatibleWithVersion(AudioFileMetadataFormatId3v2.AspiId, 4);

            // The single-instance frame fields are not set here and stay null until a frame is
            // loaded or assigned.
            m_UniqueFileIdentifiers = new List<UniqueFileIdentifier>();
            m_TextFields = new Dictionary<int, TextField>();
            m_UserTextFields = new List<UserTextField>();
                    
            m_UrlLinks = new Dictionary<int, string>();
            m_UserUrlLinks = new List<UserUrlLink>();

            m_UnsynchronizedLyrics = new List<UnsynchronizedLyric>();
            m_SynchronizedLyrics = new List<SynchronizedLyric>();
            m_Comments = new List<CommentId3v2>();
            m_VolumeAdjustments = new List<VolumeAdjustment>();
            m_Equalisation = new List<Equalisation>();

            m_Pictures = new List<PictureId3v2>();
            m_EncapsulatedObjects = new List<EncapsulatedObject>();

            m_Popularimeters = new List<Popularimeter>();

            m_AudioEncryptions = new List<AudioEncryption>();
            m_LinkedInformations = new List<LinkedInformation>();

            m_TermsOfUse = new List<TermsOfUse>();
            m_Commercials = new List<Commercial>();
            m_EncryptionMethodRegistrations = new List<EncryptionMethodRegistration>();
            m_GroupIdentificationRegistrations = new List<GroupIdentificationRegistration>();
            m_PrivateFrames = new List<PrivateFrame>();
            m_SignatureFrames = new List<SignatureFrame>();
        }

        /// <summary>
        /// Decodes one frame body of tagSize bytes from stream (the tag buffer) and stores the
        /// result. readSize tracks the bytes left in this body, while byteCount tracks the bytes
        /// left in the tag.
        /// </summary>
        private void LoadFrame(int tagId, int tagSize, short flags, bool tagIsUnsynchronized, Stream stream, ref int byteCount)
        {
            // A size of zero or less reads nothing and leaves byteCount unchanged, so the loop
            // moves on to the next header.
            if (tagSize > 0)
            {
                var unsynchronization = Unsynchronization.FrameIsNotUnsynchronized;
                var dataLengthIndicator = false;
                // Copying the whole body out first leaves the tag buffer just past this frame,
                // however much of the body the case below reads. The copy is clamped to the bytes
                // left in the tag.
                var frameBody = new BinaryReader(stream).ReadBytes(Math.Max(0, Math.Min(tagSize, byteCount)));
                BinaryReader reader = new BinaryReader(new MemoryStream(frameBody));
                int readSize = frameBody.Length;
                switch (MajorVersion)
                {
                    case 3:
                        break;
                    case 4:
                        // In version 4 frame flags, 0x2 marks the frame as unsynchronized, and 0x1
                        // means a four-byte sync-safe data length comes before the body.
                        unsynchronization = (flags & 0x2) > 0 ? Unsynchronization.FrameIsUnsynchronized : Unsynchronization.FrameIsNotUnsynchronized;
                        dataLengthIndicator = (flags & 0x1) > 0;
                        break;
                }
                int dataLength = -1;
                if (dataLengthIndicator) 
                {
                    // The data length is read before deunsynchronizing and becomes readSize
                    // afterwards, since it gives the length of the decoded body.
                    dataLength = Read4ByteSyncSafeInteger(reader, ref readSize);
                }
                // Deunsynchronizes the rest of the body and continues reading from the decoded
                // copy.
                if (unsynchronization == Unsynchronization.FrameIsUnsynchronized)
                {
                    var frameData = reader.ReadBytes(Math.Max(readSize, 0));
                    readSize -= frameData.Length;
                    frameData = Deunsynchronize(frameData);
                    reader = new BinaryReader(new MemoryStream(frameData));
                    if (dataLengthIndicator) 
                    {
                        readSize = dataLength;
                    }
                    else 
                    {
                        readSize = frameData.Length;
                    }
                }
                byte[] data;
                switch (tagId)
                {
                    // Reads the owner as terminated ASCII, then a two-byte preview start and a
                    // two-byte length, then the rest of the body as data.
                    case AencId:
                    case CraId:
                        var audioEncryption = new AudioEncryption();
                        audioEncryption.OwnerIdentifier = ReadNullTerminatedString(TextEncoding.AsciiEncodedString, reader, readSize, ref readSize);
                        audioEncryption.PreviewStart = Read2ByteInteger(reader, ref readSize);
                        audioEncryption.PreviewLength = Read2ByteInteger(reader, ref readSize);
                        data = reader.ReadBytes(readSize);
                        readSize -= data.Length;
                        audioEncryption.Data = data;
                        m_AudioEncryptions.Add(audioEncryption);
                        break;
                    
                    // Reads the encoding byte, the ASCII MIME type, the picture-type byte and the
                    // description in the frame's encoding, then the image bytes to the end.
                    case ApicId:
                        var picture = new PictureId3v2();
                        var textEncoding = reader.ReadByte();
                        readSize--;
                        picture.TextEncoding = (TextEncoding) textEncoding;
                        picture.MimeType = ReadNullTerminatedString(TextEncoding.AsciiEncodedString, reader, readSize, ref readSize);
                        var pictureType = reader.ReadByte();
                        readSize--;
                        picture.Type = (PictureType) pictureType;
                        picture.Description = ReadNullTerminatedString(picture.TextEncoding, reader, readSize, ref readSize);
                        data = reader.ReadBytes(readSize);
                        readSize -= data.Length;
                        picture.Data = data;
                        m_Pictures.Add(picture);
                        break;

                    // The version 2.2 picture has a three-byte image format instead of a MIME
                    // string. Only the jpg and png values set MimeType; any other value leaves it
                    // unset.
                    case PicId:
                        picture = new PictureId3v2();
                        var picTextEncoding = reader.ReadByte();
                        readSize--;
                        picture.TextEncoding = (TextEncoding) picTextEncoding;
                        var value = Read3ByteInteger(reader, ref readSize);
                        var jpg = (int) 0x004A5047;
                        var png = (int) 0x00504E47;
                        if (value == jpg)
                        {
                            picture.MimeType = "image/jpg";
                        }
                        else if (value == png)
                        {
                            picture.MimeType = "image/png";
                        }
                        pictureType = reader.ReadByte();
                        readSize--;
                        picture.Type = (PictureType) pictureType;
                        picture.Description = ReadNullTerminatedString(picture.TextEncoding, reader, readSize, ref readSize);
                        data = reader.ReadBytes(readSize);
                        readSize -= data.Length;
                        picture.Data = data;
                        m_Pictures.Add(picture);
                        break;
                    
                    // Reads the encoding byte, a three-byte language kept as an int and a
                    // terminated descriptor, then the text as the rest of the body with no
                    // terminator.
                    case CommId:
                    case ComId:
                        var commentId3v2 = new CommentId3v2();
                        textEncoding = reader.ReadByte();
                        readSize--;
                        commentId3v2.TextEncoding = (TextEncoding)textEncoding;
                        commentId3v2.Language = Read3ByteInteger(reader, ref readSize);
                        commentId3v2.Descriptor = ReadNullTerminatedString(commentId3v2.TextEncoding, reader, readSize, ref readSize);
                        commentId3v2.Text = ReadString(commentId3v2.TextEncoding, readSize, reader, ref readSize);
                        m_Comments.Add(commentId3v2);
                        break;
                    
                    // Reads the ASCII price, a fixed eight-byte valid-until field, the ASCII
                    // contact URL and a received-as byte. Then come the seller and description in
                    // the frame's encoding, the ASCII MIME type, and the logo bytes to the end.
                    case ComrId:
                        var commercial = new Commercial();
                        textEncoding = reader.ReadByte();
                        readSize--;
                        commercial.TextEncoding = (TextEncoding) textEncoding;
                        commercial.Price = ReadNullTerminatedString(TextEncoding.AsciiEncodedString, reader, readSize, ref readSize);
                        commercial.ValidUntil = ReadString(TextEncoding.AsciiEncodedString, 8, reader, ref readSize);
                        commercial.ContactUrl = ReadNullTerminatedString(TextEncoding.AsciiEncodedString, reader, readSize, ref readSize);
                        var receivedAs = reader.ReadByte();
                        readSize--;
                        commercial.ReceivedAs = (ReceivedAs) receivedAs;
                        commercial.SellerName = ReadNullTerminatedString(commercial.TextEncoding, reader, readSize, ref readSize);
                        commercial.Description = ReadNullTerminatedString(commercial.TextEncoding, reader, readSize, ref readSize);
                        commercial.MimeType = ReadNullTerminatedString(TextEncoding.AsciiEncodedString, reader, readSize, ref readSize);
                        data = reader.ReadBytes(readSize);
                        readSize -= data.Length;
                        commercial.Logo = data;
                        m_Commercials.Add(commercial);
                        break;

                    // Reads the owner identifier as a fixed eight bytes, then the method symbol
                    // byte, then the rest as data.
                    case EncrId:
                        var encryptionMethodRegistration = new EncryptionMethodRegistration();
                        encryptionMethodRegistration.OwnerIdentifier = ReadString(TextEncoding.AsciiEncodedString, 8, reader, ref readSize);
                        var methodSymbol = reader.ReadByte();
                        readSize--;
                        encryptionMethodRegistration.MethodSymbol = methodSymbol;
                        data = reader.ReadBytes(readSize);
                        readSize -= data.Length;
                        encryptionMethodRegistration.EncryptionData = data;
                        m_EncryptionMethodRegistrations.Add(encryptionMethodRegistration);
                        break;
                    
                    // These bodies are read through to the end and nothing is stored.
                    case EquaId:
                    case EquId:
                        var interpolationMethod = reader.ReadByte();
                        readSize--;
                        // (value + 7) >> 3 rounds up to whole groups of eight: 16 gives 2, 12
                        // gives 2 and 1 gives 1.
                        var adjustmentBytes = (interpolationMethod + 7) >> 3;
                        if (readSize > 0)
                        {
                            do
                            {
                                Read2ByteInteger(reader, ref readSize);
                                data = reader.ReadBytes(adjustmentBytes);
                                readSize -= data.Length;
                            }
                            while (readSize > 0);
                        }
                        break;
                    
                    // Reads a format byte, then entries of one type byte and a four-byte timestamp
                    // (5 bytes each), repeated until the body is used up.
                    case EtcoId:
                    case EtcId:
                        var eventTimingCodes = new EventTimingCodes();
                        var timeStampFormat = reader.ReadByte();
                        readSize--;
                        eventTimingCodes.Format = (TimeStampFormat) timeStampFormat;
                        if (readSize > 0)
                        {
                            do
                            {
                                var eventTimingCode = new EventTimingCode();
                                var eventTimingType = reader.ReadByte();
                                readSize--;
                                eventTimingCode.Type = (EventTimingCodeType) eventTimingType;
                                eventTimingCode.Timestamp = Read4ByteInteger(reader, ref readSize);
                                eventTimingCodes.TimingCodes.Add(eventTimingCode);
                            }
                            while (readSize > 0);
                        }
                        m_EventTimingCodes = eventTimingCodes;
                        break;
                    
                    // Reads the encoding byte, the ASCII MIME type, the filename and description
                    // in the frame's encoding, then the object bytes. Objects whose description is
                    // CylerelUserDataDesc are later read by GetAsGenericMetadataFormat.
                    case GeobId:
                    case GeoId:
                        var encapsulatedObject = new EncapsulatedObject();
                        var encapsulatedObjectTextEncoding = reader.ReadByte();
                        readSize--;
                        encapsulatedObject.TextEncoding = (TextEncoding) encapsulatedObjectTextEncoding;
                        encapsulatedObject.MimeType = ReadNullTerminatedString(TextEncoding.AsciiEncodedString, reader, readSize, ref readSize);
                        encapsulatedObject.Filename = ReadNullTerminatedString(encapsulatedObject.TextEncoding, reader, readSize, ref readSize);
                        encapsulatedObject.Description = ReadNullTerminatedString(encapsulatedObject.TextEncoding, reader, readSize, ref readSize);
                        data = reader.ReadBytes(readSize);
                        readSize -= data.Length;
                        encapsulatedObject.Data = data;
                        m_EncapsulatedObjects.Add(encapsulatedObject);
                        break;
                    
                    case GridId:
                        var registration = new GroupIdentificationRegistration();
                        registration.OwnerIdentifier = ReadNullTerminatedString(TextEncoding.AsciiEncodedString, reader, readSize, ref readSize);
                        var groupSymbol = reader.ReadByte();
                        readSize--;
                        registration.GroupSymbol = groupSymbol;
                        data = reader.ReadBytes(readSize);
                        readSize -= data.Length;
                        registration.GroupDependentData = data;
                        m_GroupIdentificationRegistrations.Add(registration);
                        break;

                    // After the encoding byte come pairs of terminated strings, involvement then
                    // person, until the body ends.
                    case IplsId:
                    case IplId:
                        var involvedPeopleList = new InvolvedPeopleList();
                        var involvedPeopleListEncoding = reader.ReadByte();
                        readSize--;
                        involvedPeopleList.TextEncoding = (TextEncoding) involvedPeopleListEncoding;
                        if (readSize > 0)
                        {
                            do
                            {
                                var involvedPerson = new InvolvedPerson();
                                involvedPerson.Involvement = ReadNullTerminatedString(involvedPeopleList.TextEncoding, reader, readSize, ref readSize);
                                involvedPerson.Involvee = ReadNullTerminatedString(involvedPeopleList.TextEncoding, reader, readSize, ref readSize);
                                involvedPeopleList.InvolvedPeople.Add(involvedPerson);
                            }
                            while (readSize > 0);
                        }
                        m_InvolvedPeopleList = involvedPeopleList;
                        break;
                    
                    case LinkId:
                    case LnkId:
                        var linkedInformation = new LinkedInformation();
                        // The linked frame id is read as three bytes in every version. The URL
                        // follows as terminated ASCII, and the rest is kept as raw bytes.
                        linkedInformation.FrameIdentifier = Read3ByteInteger(reader, ref readSize);
                        linkedInformation.Url = ReadNullTerminatedString(TextEncoding.AsciiEncodedString, reader, readSize, ref readSize);
                        data = reader.ReadBytes(readSize);
                        readSize -= data.Length;
                        linkedInformation.IdAndAdditionalData = data;
                        m_LinkedInformations.Add(linkedInformation);
                        break;

                    // The whole body is kept as raw bytes.
                    case McdiId:
                    case MciId:
                        data = reader.ReadBytes(readSize);
                        readSize -= data.Length;
                        m_MusicCdIdentifer = data;
                        break;

                    // Reads the encoding byte, the ASCII price and a fixed eight-byte purchase
                    // date; the seller text takes the rest.
                    case OwneId:
                        var ownership = new Ownership();
                        var ownershipTextEncoding = reader.ReadByte();
                        readSize--;
                        ownership.TextEncoding = (TextEncoding) ownershipTextEncoding;
                        ownership.PricePaid = ReadNullTerminatedString(TextEncoding.AsciiEncodedString, reader, readSize, ref readSize);
                        ownership.PurchaseDate = ReadString(TextEncoding.AsciiEncodedString, 8, reader, ref readSize);
                        ownership.Seller = ReadString(ownership.TextEncoding, readSize, reader, ref readSize);
                        m_Ownership = ownership;
                        break;
                    
                    case PrivId:
                        var privateFrame = new PrivateFrame();
                        privateFrame.OwnerIdentifier = ReadNullTerminatedString(TextEncoding.AsciiEncodedString, reader, readSize, ref readSize);
                        data = reader.ReadBytes(readSize);
                        readSize -= data.Length;
                        privateFrame.PrivateData = data;
                        m_PrivateFrames.Add(privateFrame);
                        break;

                    // The counter is kept as raw bytes, so any width is preserved.
                    case PcntId:
                    case CntId:
                        var playCounter = new PlayCounter();
                        data = reader.ReadBytes(readSize);
                        readSize -= data.Length;
                        playCounter.Count = data;
                        m_PlayCounter = playCounter;
                        break;

                    // Reads the terminated ASCII email and one rating byte, then the counter bytes
                    // to the end.
                    case PopmId:
                    case PopId:
                        var popularimeter = new Popularimeter();
                        popularimeter.EmailToUser = ReadNullTerminatedString(TextEncoding.AsciiEncodedString, reader, readSize, ref readSize);
                        var rating = reader.ReadByte();
                        readSize--;
                        popularimeter.Rating = rating;
                        data = reader.ReadBytes(readSize);
                        readSize -= data.Length;
                        popularimeter.Count = data;
                        m_Popularimeters.Add(popularimeter);
                        break;

                    // Reads a format byte followed by a four-byte position.
                    case PossId:
                        var positionSynchronization = new PositionSynchronization();
                        var posTimeStampFormat = reader.ReadByte();
                        readSize--;
                        positionSynchronization.Format = (TimeStampFormat) posTimeStampFormat;
                        positionSynchronization.Position = Read4ByteInteger(reader, ref readSize);
                        m_PositionSynchronization = positionSynchronization;
                        break;

                    // Reads a three-byte buffer size, one flag byte and a four-byte offset.
                    case BufId:
                    case RbufId:
                        var recommendedBufferSize = new RecommendedBufferSize();
                        recommendedBufferSize.BufferSize = Read3ByteInteger(reader, ref readSize);
                        var flag = reader.ReadByte();
                        readSize--;
                        recommendedBufferSize.Flag = flag;
                        recommendedBufferSize.Offset = Read4ByteInteger(reader, ref readSize);
                        m_RecommendedBufferSize = recommendedBufferSize;
                        break;
                    
                    // After a leading byte and a bit count come fields of (bits + 7) >> 3 bytes
                    // each; these are read past and not stored.
                    case RvaId:
                    case RvadId:
                        reader.ReadByte();
                        readSize--;
                        var bits = reader.ReadByte();
                        readSize--;
                        var bytes = (bits + 7) >> 3;
                        data = reader.ReadBytes(bytes);
                        readSize -= data.Length;
                        data = reader.ReadBytes(bytes);
                        readSize -= data.Length;
                        data = reader.ReadBytes(bytes);
                        readSize -= data.Length;
                        data = reader.ReadBytes(bytes);
                        readSize -= data.Length;
                        // The parse stops at each checkpoint once the body is used up, so it ends
                        // after four, eight, nine or ten fields depending on the body length.
                        if (readSize <= 0)
                        {
                            break;
                        }
                        data = reader.ReadBytes(bytes);
                        readSize -= data.Length;
                        data = reader.ReadBytes(bytes);
                        readSize -= data.Length;
                        data = reader.ReadBytes(bytes);
                        readSize -= data.Length;
                        data = reader.ReadBytes(bytes);
                        readSize -= data.Length;
                        if (readSize <= 0)
                        {
                            break;
                        }
                        data = reader.ReadBytes(bytes);
                        readSize -= data.Length;
                        if (readSize <= 0)
                        {
                            break;
                        }
                        data = reader.ReadBytes(bytes);
                        readSize -= data.Length;
                        break;

                    // Reads two two-byte values, then eight single-byte values in a fixed order.
                    case RevId:
                    case RvrbId:
                        var reverb = new Reverb();
                        reverb.Left = Read2ByteInteger(reader, ref readSize);
                        reverb.Right = Read2ByteInteger(reader, ref readSize);
                        var value8 = reader.ReadByte();
                        readSize--;
                        reverb.BouncesLeft = value8;
                        value8 = reader.ReadByte();
                        readSize--;
                        reverb.BouncesRight = value8;
                        value8 = reader.ReadByte();
                        readSize--;
                        reverb.BouncesFeedbackLeftToLeft = value8;
                        value8 = reader.ReadByte();
                        readSize--;
                        reverb.BouncesFeedbackLeftToRight = value8;
                        value8 = reader.ReadByte();
                        readSize--;
                        reverb.BouncesFeedbackRightToRight = value8;
                        value8 = reader.ReadByte();
                        readSize--;
                        reverb.BouncesFeedbackRightToLeft = value8;
                        value8 = reader.ReadByte();
                        readSize--;
                        reverb.PremixLeftToRight = value8;
                        value8 = reader.ReadByte();
                        readSize--;
                        reverb.PremixRightToLeft = value8;
                        m_Reverb = reverb;
                        break;
                    
                    // Reads the encoding byte, the language, the timestamp format, the content
                    // type and the descriptor, then the syllables.
                    case SyltId:
                    case SltId:
                        var synchronizedLyric = new SynchronizedLyric();
                        var synchronizedLyricEncoding = reader.ReadByte();
                        readSize--;
                        synchronizedLyric.TextEncoding = (TextEncoding) synchronizedLyricEncoding;
                        synchronizedLyric.Language = Read3ByteInteger(reader, ref readSize);
                        var synchronizedLyricTimeStampFormat = reader.ReadByte();
                        readSize--;
                        synchronizedLyric.Format = (TimeStampFormat) synchronizedLyricTimeStampFormat;
                        var synchronizedLyricType = reader.ReadByte();
                        readSize--;
                        synchronizedLyric.ContentType = (SynchronizedLyricContentType) synchronizedLyricType;
                        synchronizedLyric.Descriptor = ReadNullTerminatedString(synchronizedLyric.TextEncoding, reader, readSize, ref readSize);
                        // Each syllable is a terminated string followed by a four-byte timestamp.
                        if (readSize > 0)
                        {
                            do
                            {
                                var synchronizedLyricSyllable = new SynchronizedLyricSyllable();
                                synchronizedLyricSyllable.Text = ReadNullTerminatedString(synchronizedLyric.TextEncoding, reader, readSize, ref readSize);
                                synchronizedLyricSyllable.Timestamp = Read4ByteInteger(reader, ref readSize);
                                synchronizedLyric.Syllables.Add(synchronizedLyricSyllable);
                            }
                            while (readSize > 0);
                        }
                        m_SynchronizedLyrics.Add(synchronizedLyric);
                        break;
                
                    // Reads a format byte and keeps the tempo data as raw bytes.
                    case SytcId:
                    case StcId:
                        var synchronizedTempoCode = new SynchronizedTempoCode();
                        synchronizedTempoCode.Format = (TimeStampFormat) reader.ReadByte();
                        readSize--;
                        data = reader.ReadBytes(readSize);
                        readSize -= data.Length;
                        synchronizedTempoCode.Data = data;
                        m_SynchronizedTempoCode = synchronizedTempoCode;
                        break;

                    // Reads the encoding byte and a terminated description; the value is the rest
                    // of the body.
                    case TxxxId:
                    case TxxId:
                        var userTextField = new UserTextField();
                        var userTextEncoding = reader.ReadByte();
                        readSize--;
                        userTextField.TextEncoding = (TextEncoding) userTextEncoding;
                        userTextField.Description = ReadNullTerminatedString(userTextField.TextEncoding, reader, readSize, ref readSize);
                        userTextField.Value = ReadString(userTextField.TextEncoding, readSize, reader, ref readSize);
                        m_UserTextFields.Add(userTextField);
                        break;

                    // Reads the owner as terminated ASCII, then the identifier bytes to the end.
                    case UfidId:
                    case UfiId:
                        var uniqueFileIdentifier = new UniqueFileIdentifier();
                        uniqueFileIdentifier.OwnerIdentifier = ReadNullTerminatedString(TextEncoding.AsciiEncodedString, reader, readSize, ref readSize);
                        data = reader.ReadBytes(readSize);
                        readSize -= data.Length;
                        uniqueFileIdentifier.Data = data;
                        m_UniqueFileIdentifiers.Add(uniqueFileIdentifier);
                        break;

                    // Reads the encoding byte and the language; the text is the rest of the body.
                    case UserId:
                        var termsOfUse = new TermsOfUse();
                        var userTextEncodings = reader.ReadByte();
                        readSize--;
                        termsOfUse.TextEncoding = (TextEncoding) userTextEncodings;
                        termsOfUse.Language = Read3ByteInteger(reader, ref readSize);
                        termsOfUse.Text = ReadString(termsOfUse.TextEncoding, readSize, reader, ref readSize);
                        m_TermsOfUse.Add(termsOfUse);
                        break;

                    // Uses the same layout as the comment frame.
                    case UsltId:
                    case UltId:
                        var lyrics = new UnsynchronizedLyric();
                        var lyricsTextEncoding = reader.ReadByte();
                        readSize--;
                        lyrics.TextEncoding = (TextEncoding) lyricsTextEncoding;
                        lyrics.Language = Read3ByteInteger(reader, ref readSize);
                        lyrics.Descriptor = ReadNullTerminatedString(lyrics.TextEncoding, reader, readSize, ref readSize);
                        lyrics.Text = ReadString(lyrics.TextEncoding, readSize, reader, ref readSize);
                        m_UnsynchronizedLyrics.Add(lyrics);
                        break;

                    // The description uses the frame's encoding, and the URL is read as ASCII to
                    // the end of the body.
                    case WxxxId:
                    case WxxId:
                        var urlLink = new UserUrlLink();
                        var urlTextEncoding = reader.ReadByte();
                        readSize--;
                        urlLink.TextEncoding = (TextEncoding) urlTextEncoding;
                        urlLink.Description = ReadNullTerminatedString(urlLink.TextEncoding, reader, readSize, ref readSize);
                        urlLink.Url = ReadString(TextEncoding.AsciiEncodedString, readSize, reader, ref readSize);
                        m_UserUrlLinks.Add(urlLink);
                        break;

                    // Reads two four-byte values, a two-byte point count and a bits-per-point
                    // byte. Points are parsed only for 8 or 16 bits; otherwise Points stays empty.
                    case AspiId:
                        var audioSeekPointIndex = new AudioSeekPointIndex();
                        audioSeekPointIndex.IndexedDataStart = Read4ByteInteger(reader, ref readSize);
                        audioSeekPointIndex.IndexedDataLength = Read4ByteInteger(reader, ref readSize);
                        audioSeekPointIndex.NumIndexPoints = Read2ByteInteger(reader, ref readSize);
                        var bitsPerPoint = reader.ReadByte();
                        readSize--;
                        audioSeekPointIndex.BitsPerPoint = bitsPerPoint;
                        // 16-bit points go through Read2ByteInteger into a short, so offsets above
                        // 32767 come out negative.
                        if (readSize > 0 && (bitsPerPoint == 8 || bitsPerPoint == 16))
                        {
                            do
                            {
                                short offset = 0;
                                switch (audioSeekPointIndex.BitsPerPoint)
                                {
                                    case 8:
                                        byte pointValue = reader.ReadByte();
                                        readSize--;
                                        offset = pointValue;
                                        break;
                                    case 16:
                                        offset = Read2ByteInteger(reader, ref readSize);
                                        break;
                                }
                                audioSeekPointIndex.Points.Add(offset);
                            }
                            while (readSize > 0);
                        }
                        m_AudioSeekPointIndex = audioSeekPointIndex;
                        break;

                    // Reads the interpolation byte and the ASCII identification, then four-byte
                    // points, each made of two two-byte values.
                    case Equ2Id:
                        var equalisation = new Equalisation();
                        var equalisationInterpolationMethod = reader.ReadByte();
                        readSize--;
                        equalisation.InterpolationMethod = equalisationInterpolationMethod;
                        equalisation.Identification = ReadNullTerminatedString(TextEncoding.AsciiEncodedString, reader, readSize, ref readSize);
                        if (readSize > 0)
                        {
                            do
                            {
                                var adjustmentPoint = new EqualisationAdjustmentPoint();
                                adjustmentPoint.Frequency = Read2ByteInteger(reader, ref readSize);
                                adjustmentPoint.Adjustment = Read2ByteInteger(reader, ref readSize);
                                equalisation.AdjustmentPoints.Add(adjustmentPoint);
                            }
                            while (readSize > 0);
                        }
                        m_Equalisation.Add(equalisation);
                        break;
                    
                    // After the ASCII identification come channels, each with a type byte, a
                    // two-byte adjustment, a bits-in-peak byte and the peak bytes.
                    case Rva2Id:
                        var volumeAdjustment2 = new VolumeAdjustment();
                        volumeAdjustment2.Identification = ReadNullTerminatedString(TextEncoding.AsciiEncodedString, reader, readSize, ref readSize);
                        if (readSize > 0)
                        {
                            do
                            {
                                var volumeAdjustmentChannel = new VolumeAdjustmentChannel();
                                var channelType = reader.ReadByte();
                                readSize--;
                                volumeAdjustmentChannel.ChannelType = (ChannelType) channelType;
                                volumeAdjustmentChannel.Adjustment = Read2ByteInteger(reader, ref readSize);
                                var numBitsInPeak = reader.ReadByte();
                                readSize--;
                                volumeAdjustmentChannel.NumBitsInPeak = numBitsInPeak;
                                // For example, 16 bits give 2 peak bytes and 0 bits give none.
                                var peakBytes = (volumeAdjustmentChannel.NumBitsInPeak + 7) >> 3;
                                data = reader.ReadBytes(peakBytes);
                                readSize -= data.Length;
                                volumeAdjustmentChannel.Peak = data;
                                volumeAdjustment2.Channels.Add(volumeAdjustmentChannel);
                            }
                            while (readSize > 0);
                        }
                        m_VolumeAdjustments.Add(volumeAdjustment2);
                        break;
                    
                    // Only the four-byte offset is read.
                    case SeekId:
                        var seekFrame = new SeekFrame();
                        seekFrame.MinOffsetToNextTag = Read4ByteInteger(reader, ref readSize);
                        m_SeekFrame = seekFrame;
                        break;

                    // Reads the group symbol byte, then the signature bytes to the end.
                    case SignId:
                        var signatureFrame = new SignatureFrame();
                        groupSymbol = reader.ReadByte();
                        readSize--;
                        signatureFrame.GroupSymbol = groupSymbol;
                        data = reader.ReadBytes(readSize);
                        readSize -= data.Length;
                        signatureFrame.Signature = data;
                        m_SignatureFrames.Add(signatureFrame);
                        break;

                    // Ids without their own case are text frames, URL frames, or anything else,
                    // which is read and discarded.
                    default:
                        if (m_V2TextFields.Contains(tagId) || m_V3TextFields.Contains(tagId) || m_V4TextFields.Contains(tagId))
                        {
                            var textField = new TextField();
                            var tfTextEncoding = reader.ReadByte();
                            readSize--;
                            textField.TextEncoding = (TextEncoding) tfTextEncoding;
                            if (readSize > 0)
                            {
                                do
                                {
                                    // Strings are read one after another until the body ends, and
                                    // empty strings (two terminators in a row) are dropped, so
                                    // "a\0\0b" gives ["a", "b"].
                                    var str = ReadNullTerminatedString(textField.TextEncoding, reader, readSize, ref readSize);
                                    if (str != "")
                                    {
                                        textField.Information.Add(str);
                                    }
                                }
                                while (readSize > 0);
                            }
                            // Dictionary.Add throws ArgumentException if this id is already
                            // present, as when a tag holds two frames with the same text id.
                            m_TextFields.Add(tagId, textField);
                        }
                        else if (m_V2UrlFields.Contains(tagId) || m_V3UrlFields.Contains(tagId) || m_V4UrlFields.Contains(tagId))
                        {
                            // Only the text up to the first zero is kept; anything after it is
                            // read and discarded.
                            var urlString = ReadNullTerminatedString(TextEncoding.AsciiEncodedString, reader, readSize, ref readSize);
                            data = reader.ReadBytes(readSize);
                            readSize -= data.Length;
                            // A second frame with the same URL id is ignored.
                            if (!m_UrlLinks.ContainsKey(tagId))
                            {
                                m_UrlLinks.Add(tagId, urlString);
                            }
                        }
                        else
                        {
                            data = reader.ReadBytes(Math.Max(readSize, 0));
                            readSize -= data.Length;
                        }
                        break;
                }
                // The tag counter drops by the declared size, which matches the bytes copied out
                // above when the tag had that many left.
                byteCount -= tagSize;
            }
        }
        
        /// <summary>
        /// Reads bytes until a terminator in the given encoding, or until either count reaches
        /// zero. Callers pass readSize both as maxBytes and by ref, so the two counts fall together
        /// and the caller's count ends lowered by the bytes consumed, terminator included.
        /// </summary>
        private static string ReadNullTerminatedString(TextEncoding encoding, BinaryReader reader, int maxBytes, ref int byteCount)
        {
            var buffer = new List<byte>();
            string nullTerminatedString = "";
            while (true)
            {
                var chr0 = reader.ReadByte();
                byteCount--;
                maxBytes--;
                var done = false;
                switch (encoding)
                {
                    case TextEncoding.AsciiEncodedString:
                    case TextEncoding.Utf8EncodedString:
                        if (chr0 == 0)
                        {
                            done = true;
                        }
                        else
                        {
                            buffer.Add(chr0);
                        }
                        break;
                    case TextEncoding.UnicodeEncodedString:
                    case TextEncoding.UnicodeBeEncodedString:
                        // UTF-16 text is read in two-byte units and ends only at a zero pair on a
                        // unit boundary, so a single zero byte inside a character does not end the
                        // string.
                        var chr1 = reader.ReadByte();
                        byteCount--;
                        maxBytes--;
                        if (chr0 == 0 && chr1 == 0)
                        {
                            done = true;
                        }
                        else
                        {
                            buffer.Add(chr0);
                            buffer.Add(chr1);
                        }
                        break;
                }
                // The terminator is consumed but not kept: ASCII "ab" followed by 0 consumes 3
                // bytes and returns "ab". An encoding value other than the four handled reads one
                // byte per step until a count runs out, and then returns "".
                if (done || byteCount <= 0 || maxBytes <= 0)
                {
                    break;
                }
            }
            switch (encoding)
            {
                case TextEncoding.AsciiEncodedString:
                    var ascii = new ASCIIEncoding();
                    if (buffer.Count > 0)
                    {
                        nullTerminatedString = ascii.GetString(buffer.ToArray());
                    }
                    break;
                case TextEncoding.UnicodeEncodedString:
                case TextEncoding.UnicodeBeEncodedString:
                    var unicode = new UnicodeEncoding();
                    if (buffer.Count > 0)
                    {
                        nullTerminatedString = unicode.GetString(buffer.ToArray());
                    }
                    break;
                case TextEncoding.Utf8EncodedString:
                    var utf8 = new UTF8Encoding();
                    if (buffer.Count > 0)
                    {
                        nullTerminatedString = utf8.GetString(buffer.ToArray());
                    }
                    break;
            }
            return nullTerminatedString;
        }

        /// <summary>
        /// Reads exactly size bytes (fewer at the end of the stream) and decodes them with no
        /// terminator handling. An encoding that is not handled returns "".
        /// </summary>
        private static string ReadString(TextEncoding encoding, int size, BinaryReader reader, ref int byteCount)
        {
            string ret = "";
            var buffer = reader.ReadBytes(size);
            // The count drops by size even if fewer bytes were available.
            byteCount -= size;
            switch (encoding)
            {
                case TextEncoding.AsciiEncodedString:
                    var ascii = new ASCIIEncoding();
                    ret = ascii.GetString(buffer);
                    break;
                case TextEncoding.UnicodeEncodedString:
                case TextEncoding.UnicodeBeEncodedString:
                    var unicode = new UnicodeEncoding();
                    ret = unicode.GetString(buffer);
                    break;
                case TextEncoding.Utf8EncodedString:
                    var utf8 = new UTF8Encoding();
                    ret = utf8.GetString(buffer);
                    break;
            }
            return ret;
        }

        /// <summary>
        /// A counted variant of the reader call; the count drops by the number of bytes actually
        /// returned.
        /// </summary>
        private static byte[] ReadBytes(BinaryReader reader, int numBytes, ref int byteCount)
        {
            byte[] bytes = reader.ReadBytes(numBytes);
            byteCount -= bytes.Length;
            return bytes;
        }

        /// <summary>
        /// A counted variant of ReadByte that lowers the count by one per byte.
        /// </summary>
        private static byte ReadByte(BinaryReader reader, ref int byteCount)
        {
            byte b = reader.ReadByte();
            byteCount--;
            return b;
        }

        /// <summary>
        /// Reads two bytes big-endian, so 01 02 gives 258. Values from 32768 up wrap negative in
        /// the cast to short, so 80 00 gives -32768. With fewer than two bytes left, the indexing
        /// throws.
        /// </summary>
        private static short Read2ByteInteger(BinaryReader reader, ref int byteCount)
        {
            var buffer = reader.ReadBytes(2);
            byteCount -= buffer.Length;
            return (short) ((buffer[0] * 256) + buffer[1]);
        }

        /// <summary>
        /// Reads three bytes big-endian, giving 0 to 16777215; 01 00 00 gives 65536.
        /// </summary>
        private static int Read3ByteInteger(BinaryReader reader, ref int byteCount)
        {
            var buffer = reader.ReadBytes(3);
            byteCount -= buffer.Length;
            return ((buffer[0] * 256) + buffer[1]) * 256 + buffer[2];
        }

        /// <summary>
        /// Reads four bytes big-endian. Values from 0x80000000 up overflow into negative ints in an
        /// unchecked build, so FF FF FF FF gives -1.
        /// </summary>
        private static int Read4ByteInteger(BinaryReader reader, ref int byteCount)
        {
            var buffer = reader.ReadBytes(4);
            byteCount -= buffer.Length;
            return ((((buffer[0] * 256) + buffer[1]) * 256 + buffer[2]) * 256 + buffer[3]);
        }

        /// <summary>
        /// Keeps the low seven bits of each byte, for 28 bits at most. 00 00 02 01 gives 257, and
        /// 7F 7F 7F 7F gives 268435455, the largest value.
        /// </summary>
        private static int Read4ByteSyncSafeInteger(BinaryReader reader, ref int byteCount)
        {
            var buffer = reader.ReadBytes(4);
            byteCount -= buffer.Length;
            return (((((buffer[0] & 0x7f) * 128) + (buffer[1] & 0x7f)) * 128 + (buffer[2] & 0x7f)) * 128) + (buffer[3] & 0x7f);
        }

        /// <summary>
        /// Writes value in the given encoding plus its terminator, one zero byte for ASCII and
        /// UTF-8 or two for UTF-16, and returns the number of bytes written.
        /// </summary>
        private static int WriteNullTerminatedString(TextEncoding encoding, string value, BinaryWriter writer)
        {
            byte[] data;
            var writeCount = 0;
            // A null value writes only the terminator, sized to the encoding.
            if (value == null)
            {
                switch (encoding)
                {
                    case TextEncoding.AsciiEncodedString:
                    case TextEncoding.Utf8EncodedString:
                        writer.Write((byte) 0);
                        return 1;
                }
            }
            if (value == null)
            {
                switch (encoding)
                {
                    case TextEncoding.UnicodeEncodedString:
                    case TextEncoding.UnicodeBeEncodedString:
                        writer.Write((byte) 0);
                        writer.Write((byte) 0);
                        return 2;
                }
            }
            // An encoding that is not handled writes nothing and returns 0.
            switch (encoding)
            {
                case TextEncoding.AsciiEncodedString:
                    var ascii = new ASCIIEncoding();
                    data = ascii.GetBytes(value);
                    writer.Write(data);
                    writer.Write((byte) 0);
                    writeCount = data.Length + 1;
                    break;
                case TextEncoding.UnicodeEncodedString:
                case TextEncoding.UnicodeBeEncodedString:
                    var unicode = new UnicodeEncoding();
                    data = unicode.GetBytes(value);
                    writer.Write(data);
                    writer.Write((short) 0);
                    writeCount = data.Length + 2;
                    break;
                case TextEncoding.Utf8EncodedString:
                    var utf8 = new UTF8Encoding();
                    data = utf8.GetBytes(value);
                    writer.Write(data);
                    writer.Write((byte) 0);
                    writeCount = data.Length + 1;
                    break;
            }
            return writeCount;
        }

        /// <summary>
        /// Writes value with no terminator. A targetLen of 0 writes it at its natural length, while
        /// a positive targetLen truncates longer data or pads shorter data with zero bytes to
        /// exactly that length. A null value counts as empty.
        /// </summary>
        private static int WriteString(TextEncoding encoding, string value, BinaryWriter writer, int targetLen)
        {
            byte[] data = null;
            if (value != null)
            {
                switch (encoding)
                {
                    case TextEncoding.AsciiEncodedString:
                        var ascii = new ASCIIEncoding();
                        data = ascii.GetBytes(value);
                        break;
                    case TextEncoding.UnicodeEncodedString:
                    case TextEncoding.UnicodeBeEncodedString:
                        var unicode = new UnicodeEncoding();
                        data = unicode.GetBytes(value);
                        break;
                    case TextEncoding.Utf8EncodedString:
                        var utf8 = new UTF8Encoding();
                        data = utf8.GetBytes(value);
                        break;
                }
            }
            else
            {
                data = new byte[0];
            }
            // For example, "abcdef" with targetLen 4 writes "abcd".
            if (targetLen > 0 && targetLen < data.Length)
            {
                Array.Resize<byte>(ref data, targetLen);
            }
            var writeCount = 0;
            writer.Write(data);
            targetLen -= data.Length;
            writeCount += data.Length;
            // For example, "abc" with targetLen 5 writes 3 bytes, then 2 zeros, and returns 5.
            if (targetLen > 0)
            {
                writeCount += targetLen;
                do
                {
                    writer.Write((byte) 0);
                    targetLen--;
                }
                while (targetLen > 0);
            }
            return writeCount;
        }

        private static int WriteBytes(byte[] bytes, BinaryWriter writer)
        {
            writer.Write(bytes);
            return bytes.Length;
        }

        private static int WriteByte(byte value, BinaryWriter writer)
        {
            writer.Write(value);
            return 1;
        }

        /// <summary>
        /// Writes two bytes big-endian, so 258 gives 01 02.
        /// </summary>
        private static int Write2ByteInteger(short value, BinaryWriter writer)
        {
            var buffer = new byte[2];
            buffer[0] = (byte) (value >> 8);
            buffer[1] = (byte) value;
            writer.Write(buffer);
            return 2;
        }

        /// <summary>
        /// Writes the low three bytes big-endian and drops the top byte, so 0x01020304 writes 02 03
        /// 04.
        /// </summary>
        private static int Write3ByteInteger(int value, BinaryWriter writer)
        {
            var buffer = new byte[3];
            buffer[0] = (byte)(value >> 16);
            buffer[1] = (byte)(value >> 8);
            buffer[2] = (byte)value;
            writer.Write(buffer);
            return 3;
        }

        /// <summary>
        /// Writes four bytes big-endian, so 257 gives 00 00 01 01.
        /// </summary>
        private static int Write4ByteInteger(int value, BinaryWriter writer)
        {
            var buffer = new byte[4];
            buffer[0] = (byte) (value >> 24);
            buffer[1] = (byte) (value >> 16);
            buffer[2] = (byte) (value >> 8);
            buffer[3] = (byte) value;
            writer.Write(buffer);
            return 4;
        }

        /// <summary>
        /// Writes seven bits per byte, the inverse of Read4ByteSyncSafeInteger: 257 gives 00 00 02
        /// 01 and 200 gives 00 00 01 48. Bits above the 28th are lost.
        /// </summary>
        private static int Write4ByteSyncSafeInteger(int value, BinaryWriter writer)
        {
            var buffer = new byte[4];
            buffer[0] = (byte) ((value >> 21) & 0x7f);
            buffer[1] = (byte) ((value >> 14) & 0x7f);
            buffer[2] = (byte) ((value >> 7) & 0x7f);
            buffer[3] = (byte) ((byte) value & 0x7f);
            writer.Write(buffer);
            return 4;
        }

        /// <summary>
        /// Writes one frame: a four-byte id, the size, two flag bytes, then the body. It returns
        /// the header length plus the body length, 10 plus the body.
        /// </summary>
        private static int WriteFrame(int id, BinaryWriter writer, MemoryStream frameBody, int majorVersion)
        {
            short flags = 0;
            var frameBodyBytes = frameBody.ToArray();
            // Only version 4 unsynchronizes a frame. It then sets flag 0x02, the bit LoadFrame
            // checks, and the size written is that of the encoded body.
            if (majorVersion == 4)
            {
                // Unsynchronization flag
                if (IsUnsynchronizationRequired(frameBodyBytes))
                {
                    frameBodyBytes = Unsynchronize(frameBodyBytes);
                    flags |= 0x02;
                }
            }
            // Ids are always written as four bytes, which is why SaveMetadata never writes version
            // 2.
            int byteCount = Write4ByteInteger(id, writer);
            if (majorVersion == 4)
            {
                byteCount += Write4ByteSyncSafeInteger(frameBodyBytes.Length, writer);
            }
            else
            {
                byteCount += Write4ByteInteger(frameBodyBytes.Length, writer);
            }
            byteCount += Write2ByteInteger(flags, writer);
            writer.Write(frameBodyBytes);
            return frameBodyBytes.Length + byteCount;
        }
        
        /// <summary>
        /// Decode unsynchronized bytes 
        /// </summary>
        private static byte[] Deunsynchronize(byte[] bytes)
        {
            if (bytes != null)
            {
                var numBytes = bytes.Length;
                // Input shorter than three bytes is returned unchanged.
                if (numBytes >= 3)
                {
                    var outputBytes = new List<byte>(numBytes);
                    int i = 0;
                    while (i < bytes.Length - 1)
                    {
                        outputBytes.Add(bytes[i]);
                        // Drops a zero that follows 0xFF, so FF 00 E0 becomes FF E0.
                        if (bytes[i] == 0xFF)
                        {
                            if (bytes[i + 1] == 0)
                            {
                                i++;
                            }
                        }
                        i++;
                    }
                    // The last byte is appended after the loop, because the loop stops one byte
                    // short of the end.
                    outputBytes.Add(bytes[bytes.Length - 1]);
                    return outputBytes.ToArray();
                }
            }
            return bytes;
        }

        /// <summary>
        /// Encode unsynchronized bytes 
        /// </summary>
        private static byte[] Unsynchronize(byte[] bytes)
        {
            if (bytes != null)
            {
                int numBytes = bytes.Length;
                // Inserts a zero after each 0xFF that is followed by 0xE0 or above, or by 0x00. FF
                // E3 becomes FF 00 E3, FF 00 becomes FF 00 00, and FF 41 stays unchanged. Input
                // shorter than two bytes comes back unchanged.
                if (numBytes >= 2)
                {
                    var outputBytes = new List<byte>(numBytes);
                    int i = 0;
                    while (i < bytes.Length - 1)
                    {
                        outputBytes.Add(bytes[i]);
                        if (bytes[i] == 0xFF)
                        {
                            byte b = bytes[i + 1];
                            if (b >= 0xE0 || b == 0x00)
                            {
                                outputBytes.Add(0x00);
                            }
                        }
                        i++;
                    }
                    outputBytes.Add(bytes[bytes.Length - 1]);
                    return outputBytes.ToArray();
                }
            }
            return bytes;
        }

        /// <summary>
        /// Returns true only when some 0xFF byte is directly followed by 0xFE; WriteFrame
        /// unsynchronizes a body only in that case.
        /// </summary>
        private static bool IsUnsynchronizationRequired(byte[] bytes)
        {
            int numBytes = bytes.Length;
            if (numBytes < 2)
            {
                return false;
            }
            int i = 0;
            while (i < bytes.Length - 1)
            {
                if (bytes[i] == 0xFF && bytes[i + 1] == 0xFE)
                {
                    return true;
                }
                i++;
            }                  
            return false;
        }

        /// <summary>
        /// Checks membership in the id array for version 2, 3 or 4. Any other version gives false,
        /// so callers go on to conversion.
        /// </summary>
        private static bool IsIdCompatibleWithVersion(int id, int majorVersion)
        {
            if (majorVersion == 2)
            {
                return ((IList<int>)Idsv2).Contains(id);
            }
            if (majorVersion == 3)
            {
                return ((IList<int>)Idsv3).Contains(id);
            }
            if (majorVersion == 4)
            {
                return ((IList<int>)Idsv4).Contains(id);
            }
            return false;
        }

        /// <summary>
        /// Maps a text-frame id to the equivalent id for version, or to -1 when none is found. An
        /// id already in that version's text list comes back unchanged.
        /// </summary>
        private static int ConvertTextIdToVersion(int id, int version)
        {
            // An id found in all three lists needs no conversion, and the per-version flags
            // exclude such ids.
            var idIsAllVersions = m_V2TextFields.Contains(id) && m_V3TextFields.Contains(id) && m_V4TextFields.Contains(id);
            var idIsV2 = m_V2TextFields.Contains(id) && !idIsAllVersions;
            var idIsV3 = m_V3TextFields.Contains(id) && !idIsAllVersions;
            var idIsV4 = m_V4TextFields.Contains(id) && !idIsAllVersions;

            if ((version == 2 && m_V2TextFields.Contains(id)) || (version == 3 && m_V3TextFields.Contains(id)) || (version == 4 && m_V4TextFields.Contains(id)))
            {
                return id;
            }
            if (version == 2)
            {
                if (idIsAllVersions || idIsV2)
                {
                    return id;
                }
                else
                {
                    // To reach 2.2, a 2.3 id maps through m_V3ToV2, so Tpe1Id gives Tp1Id. A 2.4
                    // id first goes back to 2.3 through m_V4ToV3.
                    if (m_V3TextFields.Contains(id))
                    {
                        return m_V3ToV2[id];
                    }
                    else if (m_V4TextFields.Contains(id) && m_V3TextFields.Contains(m_V4ToV3[id]))
                    {
                        return m_V3ToV2[m_V4ToV3[id]];
                    }
                }
            }
            else if (version == 3)
            {
                if (idIsAllVersions || idIsV3)
                {
                    return id;
                }
                else
                {
                    // To reach 2.3, an id takes one step from either side; for example, Tt2Id
                    // gives Tit2Id.
                    if (m_V2TextFields.Contains(id))
                    {
                        return m_V2ToV3[id];
                    }
                    else if (m_V4TextFields.Contains(id))
                    {
                        return m_V4ToV3[id];
                    }
                }
            }
            else if (version == 4)
            {
                if (idIsAllVersions || idIsV4)
                {
                    return id;
                }
                else
                {
                    // To reach 2.4, a 2.3 id maps through m_V3ToV4. A 2.2 id goes through 2.3
                    // first, so Tt2Id gives Tit2Id, which is accepted only because Tit2Id is a 2.4
                    // text id.
                    if (m_V3TextFields.Contains(id))
                    {
                        return m_V3ToV4[id];
                    }
                    else if (m_V2TextFields.Contains(id) && m_V4TextFields.Contains(m_V2ToV3[id]))
                    {
                        return m_V3ToV4[m_V2ToV3[id]];
                    }
                }
            }
            // This is also reached for versions outside 2–4 and for ids that appear in no text
            // list.
            return -1;
        }

        /// <summary>
        /// Follows the same procedure as ConvertTextIdToVersion using the URL-frame lists; for
        /// example, WafId for version 3 gives WoafId through m_V2ToV3.
        /// </summary>
        private static int ConvertUrlIdToVersion(int id, int version)
        {
            var idIsAllVersions = m_V2UrlFields.Contains(id) && m_V3UrlFields.Contains(id) && m_V4UrlFields.Contains(id);
            var idIsV2 = m_V2UrlFields.Contains(id) && !idIsAllVersions;
            var idIsV3 = m_V3UrlFields.Contains(id) && !idIsAllVersions;
            var idIsV4 = m_V4UrlFields.Contains(id) && !idIsAllVersions;

            if ((version == 2 && m_V2UrlFields.Contains(id)) || (version == 3 && m_V3UrlFields.Contains(id)) || (version == 4 && m_V4UrlFields.Contains(id)))
            {
                return id;
            }
            if (version == 2)
            {
                if (idIsAllVersions || idIsV2)
                {
                    return id;
                }
                else
                {
                    if (m_V3UrlFields.Contains(id))
                    {
                        return m_V3ToV2[id];
                    }
                    else if (m_V4UrlFields.Contains(id) && m_V3UrlFields.Contains(m_V4ToV3[id]))
                    {
                        return m_V3ToV2[m_V4ToV3[id]];
                    }
                }
            }
            else if (version == 3)
            {
                if (idIsAllVersions || idIsV3)
                {
                    return id;
                }
                else
                {
                    if (m_V2UrlFields.Contains(id))
                    {
                        return m_V2ToV3[id];
                    }
                    else if (m_V4UrlFields.Contains(id))
                    {
                        return m_V4ToV3[id];
                    }
                }
            }
            else if (version == 4)
            {
                if (idIsAllVersions || idIsV4)
                {
                    return id;
                }
                else
                {
                    if (m_V3UrlFields.Contains(id))
                    {
                        return m_V3ToV4[id];
                    }
                    else if (m_V2UrlFields.Contains(id) && m_V4UrlFields.Contains(m_V2ToV3[id]))
                    {
                        return m_V3ToV4[m_V2ToV3[id]];
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Null or empty values fail; any other value must fully match RegExTimestamp.
        /// </summary>
        private static bool IsValidTimestamp(string value)
        {
            if (value == null)
            {
                return false;
            }
            if (value.Length == 0)
            {
                return false;
            }
            return Regex.IsMatch(value, RegExTimestamp);
        }

        /// <summary>
        /// Version 4 and above accept all four encodings. Earlier versions accept only
        /// AsciiEncodedString and UnicodeEncodedString.
        /// </summary>
        private static bool IsValidTextEncoding(TextEncoding encoding, int version)
        {
            if (version >= 4)
            {
                switch (encoding)
                {
                    case TextEncoding.AsciiEncodedString:
                    case TextEncoding.UnicodeEncodedString:
                    case TextEncoding.UnicodeBeEncodedString:
                    case TextEncoding.Utf8EncodedString:
                        return true;
                }
            }
            else
            {
                switch (encoding)
                {
                    case TextEncoding.AsciiEncodedString:
                    case TextEncoding.UnicodeEncodedString:
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The language is a packed int with the code's characters in its low bytes. It is turned
        /// back into ASCII text and looked up, lower-cased, in ValidLanguageCodes.
        /// </summary>
        private static bool IsValidLanguage(int language)
        {
            var fourByteArray = new byte[4];
            var ascii = new ASCIIEncoding();
            fourByteArray[0] = (byte)(language >> 24);
            fourByteArray[1] = (byte)(language >> 16);
            fourByteArray[2] = (byte)(language >> 8);
            fourByteArray[3] = (byte)language;
            var threeByteArray = new byte[3];
            threeByteArray[0] = (byte)(language >> 16);
            threeByteArray[1] = (byte)(language >> 8);
            threeByteArray[2] = (byte)language;
            string testString;
            // A zero top byte means a three-character code. A non-zero top byte gives four
            // characters, which never match a three-letter entry.
            if (((language >> 24) & 0xFF) == 0)
            {
                testString = ascii.GetString(threeByteArray);
            }
            else
            {
                testString = ascii.GetString(fourByteArray);
            }
            var isoCode = testString.ToLower();
            return ((IList<string>)ValidLanguageCodes).Contains(isoCode);
        }
        
        /// <summary>
        /// Requires at least six characters. "usd1.5" passes the pattern: three non-digits, digits,
        /// a dot and digits, optionally followed by further "/" groups of the same shape.
        /// </summary>
        private static bool IsValidPrice(string value)
        {
            if (value.Length < 6)
            {
                return false;
            }

            const string pattern = @"^(\D{3}\d+\.{1}\d+)(\/\D{3}\d+\.{1}\d+)*$";
            if (!Regex.IsMatch(value, pattern))
            {
                return false;
            }
            // Only the first three characters are checked against ValidCurrencyCodes, after
            // upper-casing, so "usd1.5" counts as USD.
            string currencyCode = value.ToUpper();
            currencyCode = currencyCode.Substring(0, 3);
            return ((IList<string>)ValidCurrencyCodes).Contains(currencyCode);
        }

        /// <summary>
        /// Requires exactly eight characters as yyyyMMdd, with the year starting 19 or 20, the
        /// month 01–12 and the day 01–31.
        /// </summary>
        private static bool IsValidPuchaseDate(string value)
        {
            if (value.Length != 8)
            {
                return false;
            }

            const string pattern = @"^(19|20)\d\d(0[1-9]|1[012])(0[1-9]|[12]\d|3[01])$";
            return Regex.IsMatch(value, pattern);
        }

        /// <summary>
        /// Follows the standard dispose pattern: managed cleanup runs only when disposing is true.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ReleaseManagedResources();
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Suppresses finalization once the managed release has run.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
