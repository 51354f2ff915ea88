/*
 * Holds an AIFF file's metadata chunks in memory and moves them between a stream, a generic
 * metadata format and typed properties. LoadMetadata walks the chunks after the form header. It
 * parses markers, instrument, MIDI, recording, application, comment and text chunks into fields,
 * reads past the common, sound and RevfId chunks, and keeps any other chunk as raw user data.
 * SaveMetadata runs Validate, appends each non-null field as chunks at the end of the stream, then
 * rewrites the form size at offset 4. SetUsingGenericMetadataFormat and GetAsGenericMetadataFormat
 * map artist, title, markers, loops, root note and packed user data to and from the generic
 * format, tying loops to marker ids through the instrument. Each field may be null, and each
 * writer treats null as nothing to write.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace cylerel.Io.Metadata
{
    /// <summary>
    /// Keeps one object per metadata field, each null until a load, an assignment or a setter fills
    /// it. A list stays null rather than empty until something is added, and ContainsData and the
    /// writers test that null.
    /// </summary>
    [TypeConverter(typeof(AudioFileMetadataFormatAiffTypeConverter))]
    public class AudioFileMetadataFormatAiff : AudioFileMetadataFormat, IDisposable
    {
        #region Class Data

        /// <summary>
        /// Markers read from or written to the MarkId chunk. Loop endpoints live here too, linked
        /// to the instrument's loops by marker id.
        /// </summary>
        private List<AudioFileMarker> aiffMarkers;
        /// <summary>
        /// The single InstId chunk. The last one loaded wins, and setting a root note or a loop
        /// creates it on demand.
        /// </summary>
        private Instrument instrument;
        /// <summary>
        /// The MidiId chunk, holding its whole body as raw bytes. The last one loaded wins.
        /// </summary>
        private Midi midi;
        /// <summary>
        /// The AesdId chunk, kept as raw bytes. Loading reads 24 of them, and saving writes back
        /// whatever length is held.
        /// </summary>
        private AudioRecordingChunk audioRecordingChunk;
        /// <summary>
        /// Every ApplId chunk in load order, each a signature plus the bytes that follow it.
        /// </summary>
        private List<ApplicationSpecificChunk> applicationSpecificChunks;
        /// <summary>
        /// Every entry of every ComtId chunk, flattened into one list. SaveMetadata writes them
        /// back as a single chunk.
        /// </summary>
        private List<CommentAiff> comments;
        private List<TextChunk> textChunks;
        /// <summary>
        /// Chunks with ids this class doesn't parse, plus the CylerelId chunk that carries generic
        /// user data. They are written back in list order under their own ids.
        /// </summary>
        private List<UserDataChunk> userDataChunks;

        /// <summary>
        /// The chunk ids this class reads, writes or reads past as standard chunks. CylerelId is
        /// not in this list, so it is stored as a user data chunk.
        /// </summary>
        public static readonly int[] ReservedRiffIds = new int[] {
                                              FormId,
                                              AiffId,
                                              AifcId,
                                              CommId,
                                              SsndId,
                                              RevfId,
                                              MarkId,
                                              InstId,
                                              MidiId,
                                              AesdId,
                                              ApplId,
                                              ComtId,
                                              NameId,
                                              AuthId,
                                              CopyId,
                                              AnnoId,
                                             };
        #endregion Class Data

        #region Public Constants

        /// <summary>
        /// Chunk ids compared with the 32-bit id read at each chunk header, and written as the id
        /// of each chunk saved.
        /// </summary>
        public const int FormId = 1179603533;
        public const int AiffId = 1095321158;
        public const int AifcId = 1095321155;
        public const int CommId = 1129270605;
        public const int SsndId = 1397968452;
        public const int RevfId = 1380275782;
        public const int MarkId = 1296126539;
        public const int InstId = 1229869908;
        public const int MidiId = 1296647241;
        public const int AesdId = 1095062340;
        public const int ApplId = 1095782476;
        public const int ComtId = 1129270612;
        public const int NameId = 1312902469;
        public const int AuthId = 1096111176;
        public const int CopyId = 677587232;
        public const int AnnoId = 1095650895;
        /// <summary>
        /// Id of the user data chunk that holds the generic format's user data, packed and unpacked
        /// by AudioFileMetadataFormatGeneric.
        /// </summary>
        public const int CylerelId = 1196774228;

        #endregion Public Constants

        #region Constructors, Destructor, Operators

        /// <summary>
        /// Lets the base constructor copy its part, then op_Assign deep-copies every chunk field,
        /// so the new object shares no lists or chunk objects with source.
        /// </summary>
        public AudioFileMetadataFormatAiff(AudioFileMetadataFormatAiff source) : base(source)
        {
            op_Assign(source);
        }

        /// <summary>
        /// Starts with every field null, so ContainsData is false and SaveMetadata writes no
        /// chunks.
        /// </summary>
        public AudioFileMetadataFormatAiff()
        {
        }

        private void ReleaseManagedResources()
        {
        }

        /// <summary>
        /// Follows the dispose pattern: only the disposing path calls ReleaseManagedResources,
        /// which holds nothing to release.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ReleaseManagedResources();
            }
        }

        /// <summary>
        /// Disposes, then tells the garbage collector not to run a finalizer for this object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// True once any of the instrument, MIDI, recording, application, comment, text or user
        /// data fields is non-null, even if the list in it is empty. The marker list is not
        /// consulted.
        /// </summary>
        public bool ContainsData()
        {
            if (instrument != null)
            {
                return true;
            }
            if (midi != null)
            {
                return true;
            }
            if (audioRecordingChunk != null)
            {
                return true;
            }
            if (applicationSpecificChunks != null)
            {
                return true;
            }
            if (comments != null)
            {
                return true;
            }
            if (textChunks != null)
            {
                return true;
            }
            return userDataChunks != null;
        }
        #endregion Constructors, Destructor, Operators

        #region Internal Data Access

        /// <summary>
        /// Sets, replaces or removes the text chunk with the given id. A non-empty value updates
        /// each matching chunk, or adds one if none matches. An empty value removes every matching
        /// chunk and adds nothing. Example: with two AuthId chunks, passing "" removes both.
        /// </summary>
        public void SetTextChunk(int id, string value)
        {
            bool found = false;

            if (textChunks != null)
            {
                // Walks backwards so RemoveAt doesn't shift an entry that hasn't been visited yet,
                // and keeps going after a match so duplicate ids are all handled.
                for (int index = textChunks.Count - 1; index >= 0; index--)
                {
                    if ((int)textChunks[index].Id == id)
                    {
                        if (value != "")
                        {
                            textChunks[index].Text = value;
                        }
                        else
                        {
                            textChunks.RemoveAt(index);
                        }
                        found = true;
                    }
                }
            }

            // A new chunk is added only when nothing matched. An empty value with no match leaves
            // textChunks untouched, null included.
            if (!found && value != "")
            {
                TextChunk textChunk = new TextChunk();
                textChunk.Id = (uint)id;
                textChunk.Text = value;
                if (textChunks == null)
                {
                    textChunks = new List<TextChunk>();
                }
                textChunks.Add(textChunk);
            }
        }

        /// <summary>
        /// Returns the first chunk with this id, or "" when textChunks is null or has no match.
        /// Callers therefore treat "" as absent.
        /// </summary>
        public string GetTextChunk(int id)
        {
            if (textChunks != null)
            {
                foreach (TextChunk textChunk in textChunks)
                {
                    if ((int)textChunk.Id == id)
                    {
                        return textChunk.Text;
                    }
                }
            }
            return "";
        }

        #endregion Internal Data Access
        #region Property Accessors

        /// <summary>
        /// Returns and stores the list itself, not a copy, so callers that change it change this
        /// object.
        /// </summary>
        public List<AudioFileMarker> AiffMarkers
        {
            get
            {
                return aiffMarkers;
            }
            set
            {
                aiffMarkers = value;
            }
        }

        /// <summary>
        /// The setter stores the reference as given. WriteInstrument dereferences SustainLoop and
        /// ReleaseLoop, so an instrument set here needs both before saving.
        /// </summary>
        public Instrument Instrument
        {
            get
            {
                return instrument;
            }
            set
            {
                instrument = value;
            }
        }

        public Midi Midi
        {
            get
            {
                return midi;
            }
            set
            {
                midi = value;
            }
        }

        public AudioRecordingChunk AudioRecordingChunk
        {
            get
            {
                return audioRecordingChunk;
            }
            set
            {
                audioRecordingChunk = value;
            }
        }

        public List<ApplicationSpecificChunk> ApplicationSpecificChunks
        {
            get
            {
                return applicationSpecificChunks;
            }
            set
            {
                applicationSpecificChunks = value;
            }
        }

        public List<CommentAiff> Comments
        {
            get
            {
                return comments;
            }
            set
            {
                comments = value;
            }
        }

        /// <summary>
        /// Replacing this list bypasses the id checks in SetTextChunk. Validate rejects foreign or
        /// duplicate ids at save time.
        /// </summary>
        public List<TextChunk> TextChunks
        {
            get
            {
                return textChunks;
            }
            set
            {
                textChunks = value;
            }
        }

        /// <summary>
        /// Holds both unknown chunks kept by LoadMetadata and the CylerelId chunk. Entries stored
        /// here are written back verbatim.
        /// </summary>
        public List<UserDataChunk> UserDataChunks
        {
            get
            {
                return userDataChunks;
            }
            set
            {
                userDataChunks = value;
            }
        }
        #endregion Property Accessors

        #region Overloaded Operators
        /// <summary>
        /// Deep-copies every chunk field from rhs through each item's copy constructor, and nulls
        /// any field that is null in rhs, so nothing from earlier contents survives. Returns this
        /// for chaining.
        /// </summary>
        [SpecialName]
        public override AudioFileMetadataFormat op_Assign(AudioFileMetadataFormat rhs)
        {
            // Assigning an object to itself changes nothing and returns at once.
            if (this != rhs)
            {
                // The type must match exactly, so an instance of a subclass is rejected as well.
                if (rhs.GetType() != typeof(AudioFileMetadataFormatAiff))
                {
                    throw new ArgumentNullException("AudioFileMetadataFormatAiff::operator= - rhs must be a AudioFileMetadataFormatAiff");
                }
                AudioFileMetadataFormatAiff source = (AudioFileMetadataFormatAiff)rhs;

                // Copies each list item by item into a new list, so later edits to either object's
                // lists or items don't reach the other.
                if (source.aiffMarkers != null)
                {
                    aiffMarkers = new List<AudioFileMarker>();
                    foreach (AudioFileMarker marker in source.aiffMarkers)
                    {
                        aiffMarkers.Add(new AudioFileMarker(marker));
                    }
                }
                else
                {
                    aiffMarkers = null;
                }

                if (source.instrument != null)
                {
                    instrument = new Instrument(source.instrument);
                }
                else
                {
                    instrument = null;
                }

                if (source.midi != null)
                {
                    midi = new Midi(source.midi);
                }
                else
                {
                    midi = null;
                }

                if (source.audioRecordingChunk != null)
                {
                    audioRecordingChunk = new AudioRecordingChunk(source.audioRecordingChunk);
                }
                else
                {
                    audioRecordingChunk = null;
                }

                if (source.applicationSpecificChunks != null)
                {
                    applicationSpecificChunks = new List<ApplicationSpecificChunk>();
                    foreach (ApplicationSpecificChunk chunk in source.applicationSpecificChunks)
                    {
                        applicationSpecificChunks.Add(new ApplicationSpecificChunk(chunk));
                    }
                }
                else
                {
                    applicationSpecificChunks = null;
                }

                if (source.comments != null)
                {
                    comments = new List<CommentAiff>();
                    foreach (CommentAiff comment in source.comments)
                    {
                        comments.Add(new CommentAiff(comment));
                    }
                }
                else
                {
                    comments = null;
                }

                if (source.textChunks != null)
                {
                    textChunks = new List<TextChunk>();
                    foreach (TextChunk textChunk in source.textChunks)
                    {
                        textChunks.Add(new TextChunk(textChunk));
                    }
                }
                else
                {
                    textChunks = null;
                }

                if (source.userDataChunks != null)
                {
                    userDataChunks = new List<UserDataChunk>();
                    foreach (UserDataChunk userDataChunk in source.userDataChunks)
                    {
                        userDataChunks.Add(new UserDataChunk(userDataChunk));
                    }
                }
                else
                {
                    userDataChunks = null;
                }
            }

            return this;
        }
        #endregion Overloaded Operators

        #region AudioFileMetadataFormat implementation

        /// <summary>
        /// Drops every chunk field back to null, the same state as a new object. The stream is not
        /// touched.
        /// </summary>
        public override void Reset()
        {
            aiffMarkers = null;
            instrument = null;
            midi = null;
            audioRecordingChunk = null;
            applicationSpecificChunks = null;
            comments = null;
            textChunks = null;
            userDataChunks = null;
        }

        /// <summary>
        /// Adds chunks found in the stream to the current fields without clearing them first.
        /// Single-value chunks overwrite their field, and list chunks append, so calling Reset
        /// first avoids doubled markers, comments and user data.
        /// </summary>
        public override void LoadMetadata(Stream stream)
        {
            if ((stream == null))
            {
                throw new ArgumentNullException("AudioFileMetadataFormatAiff::LoadMetadata - stream is null");
            }
            if (!stream.CanRead)
            {
                throw new ArgumentException("AudioFileMetadataFormatAiff::LoadMetadata - stream must be readable");
            }
            if (!stream.CanSeek)
            {
                throw new ArgumentException("AudioFileMetadataFormatAiff::LoadMetadata - stream must be seekable");
            }
            // Parsing always starts from byte 0, wherever the stream was left.
            stream.Seek(0L, SeekOrigin.Begin);
            EndianReader reader = new EndianReader(stream, false);

            // Three header values are read and none is checked against FormId, AiffId or AifcId,
            // so any stream is walked as chunks from this point.
            int headerOffset = 0;
            reader.ReadInt32(ref headerOffset);
            int offset = reader.ReadInt32(ref headerOffset);
            reader.ReadInt32(ref offset);

            // Each pass reads one chunk header and body. The loop ends at end of stream, or early
            // on a header whose size can't fit.
            while (stream.Position < stream.Length)
            {
                int chunkId = reader.ReadInt32(ref offset);
                int chunkSize = reader.ReadInt32(ref offset);
                long chunkStart = stream.Position;
                // Stops parsing rather than trusting a bad size. Example: stream length 1000, body
                // start 508, size 600; 600 exceeds the 492 bytes left, so the loop breaks and
                // earlier chunks stay loaded.
                if (chunkSize < 0 || chunkSize > stream.Length - chunkStart)
                {
                    break;
                }

                if (chunkId == MarkId)
                {
                    // A 16-bit count comes first, then per marker a 16-bit id, a 32-bit sample
                    // offset and a name read as a Pascal string.
                    int markerCount = reader.ReadUInt16(ref offset);
                    for (int index = 0; index < markerCount; index++)
                    {
                        AudioFileMarker marker = new AudioFileMarker();
                        marker.Id = reader.ReadUInt16(ref offset);
                        marker.SampleOffset = reader.ReadUInt32(ref offset);
                        // The current offset is passed in and updated by ref, so the next marker
                        // starts after the name the reader consumed.
                        marker.Name = reader.ReadPascalString(TextEncoding.AsciiEncodedString, offset, true, ref offset);
                        if (aiffMarkers == null)
                        {
                            aiffMarkers = new List<AudioFileMarker>();
                        }
                        aiffMarkers.Add(marker);
                    }
                }
                else if (chunkId == InstId)
                {
                    Instrument newInstrument = new Instrument();
                    // Six single bytes come first: base note, detune, low and high note, and low
                    // and high velocity. A 16-bit gain follows, then play mode, begin marker id
                    // and end marker id for the sustain loop and then the release loop, which is
                    // 20 bytes in all. The writes into the two loop objects assume the Instrument
                    // constructor provides them.
                    newInstrument.BaseNote = (char)reader.ReadByte(ref offset);
                    newInstrument.Detune = (char)reader.ReadByte(ref offset);
                    newInstrument.LowNote = (char)reader.ReadByte(ref offset);
                    newInstrument.HighNote = (char)reader.ReadByte(ref offset);
                    newInstrument.LowVelocity = (char)reader.ReadByte(ref offset);
                    newInstrument.HighVelocity = (char)reader.ReadByte(ref offset);
                    newInstrument.Gain = reader.ReadInt16(ref offset);
                    newInstrument.SustainLoop.PlayMode = reader.ReadInt16(ref offset);
                    newInstrument.SustainLoop.BeginLoopMarkerId = reader.ReadUInt16(ref offset);
                    newInstrument.SustainLoop.EndLoopMarkerId = reader.ReadUInt16(ref offset);
                    newInstrument.ReleaseLoop.PlayMode = reader.ReadInt16(ref offset);
                    newInstrument.ReleaseLoop.BeginLoopMarkerId = reader.ReadUInt16(ref offset);
                    newInstrument.ReleaseLoop.EndLoopMarkerId = reader.ReadUInt16(ref offset);
                    instrument = newInstrument;
                }
                else if (chunkId == MidiId)
                {
                    Midi newMidi = new Midi();
                    // Takes the whole declared body, so MIDI data round-trips byte for byte.
                    newMidi.Data = reader.ReadBytes(chunkSize, ref offset);
                    midi = newMidi;
                }
                else if (chunkId == AesdId)
                {
                    AudioRecordingChunk newAudioRecordingChunk = new AudioRecordingChunk();
                    // Always reads 24 bytes whatever chunkSize says. The step after the branches
                    // moves the stream on to the declared chunk end when the body is longer.
                    newAudioRecordingChunk.Data = reader.ReadBytes(24, ref offset);
                    audioRecordingChunk = newAudioRecordingChunk;
                }
                else if (chunkId == ApplId)
                {
                    // A body too short for the 4-byte signature ends the whole parse, not just
                    // this chunk.
                    if (chunkSize < 4)
                    {
                        break;
                    }
                    ApplicationSpecificChunk applicationSpecificChunk = new ApplicationSpecificChunk();
                    // The signature is the first 4 body bytes, and the rest, chunkSize minus 4, is
                    // the data. Example: size 10 gives a signature plus 6 data bytes.
                    applicationSpecificChunk.Signature = (int)reader.ReadUInt32(ref offset);
                    applicationSpecificChunk.Data = reader.ReadBytes(chunkSize - 4, ref offset);
                    if (applicationSpecificChunks == null)
                    {
                        applicationSpecificChunks = new List<ApplicationSpecificChunk>();
                    }
                    applicationSpecificChunks.Add(applicationSpecificChunk);
                }
                else if (chunkId == ComtId)
                {
                    // Entries are appended to one flat list across all ComtId chunks. Each entry
                    // has a 32-bit time stamp, a 16-bit marker id, a 16-bit text length and then
                    // that many ASCII bytes.
                    int commentCount = reader.ReadUInt16(ref offset);
                    for (int index = 0; index < commentCount; index++)
                    {
                        CommentAiff comment = new CommentAiff();
                        comment.TimeStamp = reader.ReadUInt32(ref offset);
                        comment.MarkerId = reader.ReadUInt16(ref offset);
                        ushort textLength = reader.ReadUInt16(ref offset);
                        comment.Text = reader.ReadString(TextEncoding.AsciiEncodedString, textLength, offset, true, ref offset);
                        if (comments == null)
                        {
                            comments = new List<CommentAiff>();
                        }
                        comments.Add(comment);
                    }
                }
                else if (chunkId == NameId || chunkId == AuthId || chunkId == CopyId || chunkId == AnnoId)
                {
                    // The chunk id is kept so GetTextChunk and SetTextChunk can find the chunk by
                    // kind. The body is read as ASCII text of the full declared size.
                    TextChunk textChunk = new TextChunk();
                    textChunk.Id = (uint)chunkId;
                    textChunk.Text = reader.ReadString(TextEncoding.AsciiEncodedString, chunkSize, offset, true, ref offset);
                    if (textChunks == null)
                    {
                        textChunks = new List<TextChunk>();
                    }
                    textChunks.Add(textChunk);
                }
                else if (chunkId == CommId || chunkId == SsndId || chunkId == RevfId)
                {
                    // These chunks are read and dropped. SaveMetadata appends to the end of the
                    // stream and leaves the existing chunks in place, so nothing here needs
                    // keeping.
                    reader.ReadBytes(chunkSize, ref offset);
                }
                else
                {
                    // Any other id is kept whole as a user data chunk, which SaveMetadata writes
                    // back unchanged.
                    if (stream.Position + chunkSize > stream.Length)
                    {
                        break;
                    }
                    UserDataChunk userDataChunk = new UserDataChunk();
                    userDataChunk.Id = chunkId;
                    userDataChunk.Data = reader.ReadBytes(chunkSize, ref offset);
                    if (userDataChunks == null)
                    {
                        userDataChunks = new List<UserDataChunk>();
                    }
                    userDataChunks.Add(userDataChunk);
                }

                // Moves forward to the declared end of the chunk, past the pad byte after odd-sized
                // data, whenever a branch consumed less, so the next header is read from the right
                // place. It only moves forward, never back. Example: a chunk whose body starts at
                // 200 with size 31, where parsing stopped at 226, makes the next read start at 232.
                long chunkEnd = chunkSize + (chunkSize & 1) + chunkStart;
                if (stream.Position < chunkEnd)
                {
                    stream.Position = chunkEnd;
                }
            }
        }

        /// <summary>
        /// Writes only when Validate passes. A failed validation returns silently with the stream
        /// unchanged. The stream must be readable, writable and seekable.
        /// </summary>
        public override void SaveMetadata(Stream stream, AudioFileInfo fileInfo)
        {
            if ((stream == null))
            {
                throw new ArgumentNullException("AudioFileMetadataFormatAiff::SaveMetadata - stream is null");
            }
            if (!stream.CanRead)
            {
                throw new ArgumentException("AudioFileMetadataFormatAiff::SaveMetadata - stream must be readable");
            }
            if (!stream.CanWrite)
            {
                throw new ArgumentException("AudioFileMetadataFormatAiff::SaveMetadata - stream must be writable");
            }
            if (!stream.CanSeek)
            {
                throw new ArgumentException("AudioFileMetadataFormatAiff::SaveMetadata - stream must be seekable");
            }
            // Chunks are appended after the current end of the stream, and existing bytes are
            // never rewritten except the form size field.
            if (this.Validate())
            {
                stream.Seek(0L, SeekOrigin.End);
                // The form size counts everything after the 8-byte form header. Example: a
                // 1000-byte stream gives 992, and a 30-byte marker chunk then raises it to 1022.
                int formSize = (int)stream.Position - 8;
                formSize = formSize + WriteMarkers(stream);
                formSize = formSize + WriteInstrument(stream);
                formSize = formSize + WriteMidi(stream);
                formSize = formSize + WriteAudioRecording(stream);
                formSize = formSize + WriteApplicationSpecificChunks(stream);
                formSize = formSize + WriteComments(stream);
                formSize = formSize + WriteTextChunks(stream);
                formSize = formSize + WriteUserDataChunks(stream);
                EndianWriter writer = new EndianWriter(stream, false);
                // Goes back to offset 4 and writes the total, so the form size covers the appended
                // chunks.
                stream.Seek(4L, SeekOrigin.Begin);
                writer.WriteInt32(formSize);
            }
        }

        /// <summary>
        /// Sets the author and title text chunks only when non-empty, so an empty argument keeps
        /// the current text. album, date and comment are not stored. rootNote always becomes the
        /// base note, and an instrument is created when none exists.
        /// </summary>
        public override void SetMetadataSimple(string artist, string title, string album, string date, string comment, int rootNote)
        {
            if (artist != "")
            {
                this.SetTextChunk(AuthId, artist);
            }
            if (title != "")
            {
                this.SetTextChunk(NameId, title);
            }
            if ((instrument == null))
            {
                instrument = new Instrument();
            }
            instrument.BaseNote = ((char)(rootNote));
        }

        /// <summary>
        /// Checks the instrument's byte ranges and the text chunk ids. Returns false at the first
        /// failure, and SaveMetadata then writes nothing. Null fields pass.
        /// </summary>
        public override bool Validate()
        {
            if (instrument != null)
            {
                // Notes must lie in 0 to 127. Example: a BaseNote of 128 fails.
                if (instrument.BaseNote > 127)
                {
                    return false;
                }
                // Detune holds the chunk's signed byte unsigned, as read: -50 arrives as 206.
                if ((sbyte)instrument.Detune < -50 || (sbyte)instrument.Detune > 50)
                {
                    return false;
                }
                if (instrument.LowNote > 127)
                {
                    return false;
                }
                if (instrument.HighNote > 127)
                {
                    return false;
                }
                // Velocities must lie in 1 to 127, so 0 fails although it fits in a byte.
                if (instrument.LowVelocity < 1 || instrument.LowVelocity > 127)
                {
                    return false;
                }
                if (instrument.HighVelocity < 1 || instrument.HighVelocity > 127)
                {
                    return false;
                }
                // Play mode may be 0, 1 or 2. GetAsGenericMetadataFormat reads 1 as forward and 2
                // as alternating.
                if (instrument.SustainLoop != null && (instrument.SustainLoop.PlayMode < 0 || instrument.SustainLoop.PlayMode > 2))
                {
                    return false;
                }
                if (instrument.ReleaseLoop != null && (instrument.ReleaseLoop.PlayMode < 0 || instrument.ReleaseLoop.PlayMode > 2))
                {
                    return false;
                }
            }

            // Each text chunk must carry one of the four text ids, and no id may appear twice. The
            // pairwise scan compares every pair, so its cost grows with the square of the count.
            if (textChunks != null)
            {
                for (int outer = 0; outer < textChunks.Count; outer++)
                {
                    uint chunkId = textChunks[outer].Id;
                    if (chunkId != (uint)NameId && chunkId != (uint)AuthId && chunkId != (uint)CopyId && chunkId != (uint)AnnoId)
                    {
                        return false;
                    }
                    for (int inner = 0; inner < textChunks.Count; inner++)
                    {
                        if (outer != inner && textChunks[outer].Id == textChunks[inner].Id)
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }
        #endregion AudioFileMetadataFormat implementation

        #region AudioFileMetadataFormat Properties

        /// <summary>
        /// Identifies this object as the Aiff kind of metadata format.
        /// </summary>
        public override AudioFileMetadataFormatType Type
        {
            get
            {
                return AudioFileMetadataFormatType.Aiff;
            }
        }
        #endregion AudioFileMetadataFormat Properties

        #region Internal AudioFileMetadataFormat Methods / Properties

        /// <summary>
        /// Copies the generic format's artist, title, markers, loops, root note and user data into
        /// the chunk fields. Markers and loop markers are appended to any existing marker list.
        /// </summary>
        internal override void SetUsingGenericMetadataFormat(AudioFileMetadataFormat genericMetadataFormat)
        {
            // Marker ids are handed out in sequence from 0 across plain markers and then loop
            // endpoints. Example: three markers take ids 0, 1 and 2, and a sustain loop then takes
            // 3 and 4.
            uint nextMarkerId = 0u;
            PropertySetState state = PropertySetState.NotSet;

            // Each lookup passes state by ref, and state is tested right after, so each test
            // reflects the lookup just before it.
            string artist = (string)genericMetadataFormat.GetPropertyValue("Artist", ref state);
            string artistText;
            if (state == PropertySetState.IsSet)
            {
                artistText = artist;
            }
            else
            {
                artistText = "";
            }
            // An unset artist passes "", which removes any existing author chunk, so the result
            // follows the generic format exactly.
            SetTextChunk(AuthId, artistText);

            string title = (string)genericMetadataFormat.GetPropertyValue("Title", ref state);
            string titleText;
            if (state == PropertySetState.IsSet)
            {
                titleText = title;
            }
            else
            {
                titleText = "";
            }
            SetTextChunk(NameId, titleText);

            // Markers are read by reflection through their Name and Offset properties. Offset must
            // unbox as uint, or the cast throws.
            IList markers = (IList)genericMetadataFormat.GetPropertyValue("Markers", ref state);
            if (markers != null)
            {
                foreach (object genericMarker in markers)
                {
                    // The marker takes the current counter value and the counter moves on before
                    // the loop data is read, so loop markers never reuse these ids.
                    uint markerId = nextMarkerId;
                    nextMarkerId = nextMarkerId + 1u;
                    string name = (string)genericMarker.GetType().GetProperty("Name").GetValue(genericMarker, null);
                    uint sampleOffset = (uint)genericMarker.GetType().GetProperty("Offset").GetValue(genericMarker, null);
                    AudioFileMarker marker = new AudioFileMarker();
                    marker.Id = (int)markerId;
                    marker.SampleOffset = sampleOffset;
                    marker.Name = name;
                    if (aiffMarkers == null)
                    {
                        aiffMarkers = new List<AudioFileMarker>();
                    }
                    aiffMarkers.Add(marker);
                }
            }

            // Each loop sets the matching instrument loop and adds a begin and an end marker at
            // its start and end offsets. A loop that is neither sustain nor release still creates
            // the instrument but adds nothing.
            IList loops = (IList)genericMetadataFormat.GetPropertyValue("Loops", ref state);
            if (loops != null)
            {
                foreach (object genericLoop in loops)
                {
                    uint startOffset = (uint)genericLoop.GetType().GetProperty("StartOffset").GetValue(genericLoop, null);
                    uint endOffset = (uint)genericLoop.GetType().GetProperty("EndOffset").GetValue(genericLoop, null);
                    LoopMode loopMode = (LoopMode)genericLoop.GetType().GetProperty("Mode").GetValue(genericLoop, null);
                    LoopType loopType = (LoopType)genericLoop.GetType().GetProperty("LoopType").GetValue(genericLoop, null);

                    // A loop needs the instrument because loop modes and marker ids live in it.
                    if (instrument == null)
                    {
                        instrument = new Instrument();
                    }
                    if ((loopType == LoopType.Sustain || loopType == LoopType.Release) && aiffMarkers == null)
                    {
                        aiffMarkers = new List<AudioFileMarker>();
                    }

                    // Play mode 1 means forward, and alternating overrides it with 2. A later
                    // sustain loop overwrites these ids, while its markers are still appended.
                    if (loopType == LoopType.Sustain)
                    {
                        instrument.SustainLoop.PlayMode = 1;
                        if (loopMode == LoopMode.Alternating)
                        {
                            instrument.SustainLoop.PlayMode = 2;
                        }
                        // Marker ids are stored as 16-bit values, matching the 16-bit id field
                        // written in the marker chunk.
                        instrument.SustainLoop.BeginLoopMarkerId = (ushort)nextMarkerId;
                        nextMarkerId = nextMarkerId + 1u;
                        instrument.SustainLoop.EndLoopMarkerId = (ushort)nextMarkerId;
                        nextMarkerId = nextMarkerId + 1u;

                        AudioFileMarker beginMarker = new AudioFileMarker();
                        beginMarker.Id = instrument.SustainLoop.BeginLoopMarkerId;
                        beginMarker.SampleOffset = startOffset;
                        aiffMarkers.Add(beginMarker);

                        AudioFileMarker endMarker = new AudioFileMarker();
                        endMarker.Id = instrument.SustainLoop.EndLoopMarkerId;
                        endMarker.SampleOffset = endOffset;
                        aiffMarkers.Add(endMarker);
                    }
                    else if (loopType == LoopType.Release)
                    {
                        instrument.ReleaseLoop.PlayMode = 1;
                        if (loopMode == LoopMode.Alternating)
                        {
                            instrument.ReleaseLoop.PlayMode = 2;
                        }
                        instrument.ReleaseLoop.BeginLoopMarkerId = (ushort)nextMarkerId;
                        nextMarkerId = nextMarkerId + 1u;
                        instrument.ReleaseLoop.EndLoopMarkerId = (ushort)nextMarkerId;
                        nextMarkerId = nextMarkerId + 1u;

                        AudioFileMarker beginMarker = new AudioFileMarker();
                        beginMarker.Id = instrument.ReleaseLoop.BeginLoopMarkerId;
                        beginMarker.SampleOffset = startOffset;
                        aiffMarkers.Add(beginMarker);

                        AudioFileMarker endMarker = new AudioFileMarker();
                        endMarker.Id = instrument.ReleaseLoop.EndLoopMarkerId;
                        endMarker.SampleOffset = endOffset;
                        aiffMarkers.Add(endMarker);
                    }
                }
            }

            // A set RootNote becomes the base note and creates the instrument if needed. Validate
            // rejects values above 127 at save time.
            uint rootNote = (uint)genericMetadataFormat.GetPropertyValue("RootNote", ref state);
            if (state == PropertySetState.IsSet)
            {
                if (instrument == null)
                {
                    instrument = new Instrument();
                }
                instrument.BaseNote = (char)rootNote;
            }

            // Non-null data goes into the first CylerelId chunk, or into a new one. Null data
            // removes one CylerelId chunk, the last in the list.
            byte[] userData = AudioFileMetadataFormatGeneric.UserDataToBinary(genericMetadataFormat);
            if (userData != null)
            {
                UserDataChunk userDataChunk = null;
                if (userDataChunks != null)
                {
                    for (int index = 0; index < userDataChunks.Count; index++)
                    {
                        if (userDataChunks[index].Id == CylerelId)
                        {
                            userDataChunk = userDataChunks[index];
                            break;
                        }
                    }
                }
                if (userDataChunk == null)
                {
                    userDataChunk = new UserDataChunk();
                    userDataChunk.Id = CylerelId;
                    if (userDataChunks == null)
                    {
                        userDataChunks = new List<UserDataChunk>();
                    }
                    userDataChunks.Add(userDataChunk);
                }
                userDataChunk.Data = userData;
            }
            else if (userDataChunks != null)
            {
                for (int index = userDataChunks.Count - 1; index >= 0; index--)
                {
                    if (userDataChunks[index].Id == CylerelId)
                    {
                        userDataChunks.RemoveAt(index);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Builds a new generic format from the AIFF defaults and fills it from the chunk fields.
        /// The fields themselves are not modified.
        /// </summary>
        internal override AudioFileMetadataFormat GetAsGenericMetadataFormat()
        {
            PropertySetState state = PropertySetState.NotSet;
            // Properties are filled only where the default format already has them. Markers and
            // loops are added to the lists it already holds.
            AudioFileMetadataFormat genericMetadataFormat = AudioFileAiff.GenerateDefaultGenericMetadataFormat();

            string artist = GetTextChunk(AuthId);
            if (genericMetadataFormat.PropertyExists("Artist"))
            {
                // An empty text counts as not set, matching the "" that GetTextChunk returns for a
                // missing chunk.
                PropertySetState artistState = (artist != "") ? PropertySetState.IsSet : PropertySetState.NotSet;
                genericMetadataFormat.SetPropertyValue("Artist", artist, artistState);
            }

            string title = GetTextChunk(NameId);
            if (genericMetadataFormat.PropertyExists("Title"))
            {
                PropertySetState titleState = (title != "") ? PropertySetState.IsSet : PropertySetState.NotSet;
                genericMetadataFormat.SetPropertyValue("Title", title, titleState);
            }

            // Markers that serve as a loop's begin or end are left out of Markers, since they come
            // back through Loops instead.
            if (aiffMarkers != null)
            {
                for (int index = 0; index < aiffMarkers.Count; index++)
                {
                    // The sustain loop is checked first, and the release loop only when the marker
                    // isn't a sustain endpoint.
                    bool isLoopMarker = false;
                    if (instrument != null)
                    {
                        if (instrument.SustainLoop != null &&
                            (aiffMarkers[index].Id == instrument.SustainLoop.BeginLoopMarkerId || aiffMarkers[index].Id == instrument.SustainLoop.EndLoopMarkerId))
                        {
                            isLoopMarker = true;
                        }
                        else if (instrument.ReleaseLoop != null &&
                            (aiffMarkers[index].Id == instrument.ReleaseLoop.BeginLoopMarkerId || aiffMarkers[index].Id == instrument.ReleaseLoop.EndLoopMarkerId))
                        {
                            isLoopMarker = true;
                        }
                    }

                    if (!isLoopMarker)
                    {
                        object markers = genericMetadataFormat.GetPropertyValue("Markers", ref state);
                        // Creates an element of the list's generic item type through its first
                        // public constructor, which has to take no arguments, then sets Name and
                        // Offset by reflection.
                        object genericMarker = markers.GetType().GetGenericArguments()[0].GetConstructors()[0].Invoke(System.Type.EmptyTypes);
                        genericMarker.GetType().GetProperty("Name").SetValue(genericMarker, aiffMarkers[index].Name, null);
                        genericMarker.GetType().GetProperty("Offset").SetValue(genericMarker, (uint)aiffMarkers[index].SampleOffset, null);
                        ((IList)markers).Add(genericMarker);
                    }
                }
            }

            // A sustain loop is emitted only when both its begin and end marker ids are found
            // among the markers.
            if (aiffMarkers != null && instrument != null && instrument.SustainLoop != null)
            {
                LoopMode loopMode = LoopMode.Forward;
                ulong startOffset = 0ul;
                ulong endOffset = 0ul;
                // Any play mode other than 1 or 2, including 0, keeps the default forward mode.
                if (instrument.SustainLoop.PlayMode == 1)
                {
                    loopMode = LoopMode.Forward;
                }
                else if (instrument.SustainLoop.PlayMode == 2)
                {
                    loopMode = LoopMode.Alternating;
                }

                // The scan stops once both endpoints are seen. If an id appears twice, the first
                // match before that stop is used.
                bool foundStart = false;
                bool foundEnd = false;
                for (int index = 0; index < aiffMarkers.Count; index++)
                {
                    if (aiffMarkers[index].Id == instrument.SustainLoop.BeginLoopMarkerId)
                    {
                        startOffset = aiffMarkers[index].SampleOffset;
                        foundStart = true;
                    }
                    if (aiffMarkers[index].Id == instrument.SustainLoop.EndLoopMarkerId)
                    {
                        endOffset = aiffMarkers[index].SampleOffset;
                        foundEnd = true;
                    }
                    if (foundStart && foundEnd)
                    {
                        break;
                    }
                }

                // Offsets go to the generic loop as uint, the type SetUsingGenericMetadataFormat
                // reads back.
                if (foundStart && foundEnd)
                {
                    object loops = genericMetadataFormat.GetPropertyValue("Loops", ref state);
                    object genericLoop = loops.GetType().GetGenericArguments()[0].GetConstructors()[0].Invoke(System.Type.EmptyTypes);
                    genericLoop.GetType().GetProperty("StartOffset").SetValue(genericLoop, (uint)startOffset, null);
                    genericLoop.GetType().GetProperty("EndOffset").SetValue(genericLoop, (uint)endOffset, null);
                    genericLoop.GetType().GetProperty("Mode").SetValue(genericLoop, loopMode, null);
                    genericLoop.GetType().GetProperty("LoopType").SetValue(genericLoop, LoopType.Sustain, null);
                    ((IList)loops).Add(genericLoop);
                }
            }

            // Same steps as the sustain loop, for the release loop's marker ids, emitted as a
            // Release loop.
            if (aiffMarkers != null && instrument != null && instrument.ReleaseLoop != null)
            {
                LoopMode loopMode = LoopMode.Forward;
                ulong startOffset = 0ul;
                ulong endOffset = 0ul;
                if (instrument.ReleaseLoop.PlayMode == 1)
                {
                    loopMode = LoopMode.Forward;
                }
                else if (instrument.ReleaseLoop.PlayMode == 2)
                {
                    loopMode = LoopMode.Alternating;
                }

                bool foundStart = false;
                bool foundEnd = false;
                for (int index = 0; index < aiffMarkers.Count; index++)
                {
                    if (aiffMarkers[index].Id == instrument.ReleaseLoop.BeginLoopMarkerId)
                    {
                        startOffset = aiffMarkers[index].SampleOffset;
                        foundStart = true;
                    }
                    if (aiffMarkers[index].Id == instrument.ReleaseLoop.EndLoopMarkerId)
                    {
                        endOffset = aiffMarkers[index].SampleOffset;
                        foundEnd = true;
                    }
                    if (foundStart && foundEnd)
                    {
                        break;
                    }
                }

                if (foundStart && foundEnd)
                {
                    object loops = genericMetadataFormat.GetPropertyValue("Loops", ref state);
                    object genericLoop = loops.GetType().GetGenericArguments()[0].GetConstructors()[0].Invoke(System.Type.EmptyTypes);
                    genericLoop.GetType().GetProperty("StartOffset").SetValue(genericLoop, (uint)startOffset, null);
                    genericLoop.GetType().GetProperty("EndOffset").SetValue(genericLoop, (uint)endOffset, null);
                    genericLoop.GetType().GetProperty("Mode").SetValue(genericLoop, loopMode, null);
                    genericLoop.GetType().GetProperty("LoopType").SetValue(genericLoop, LoopType.Release, null);
                    ((IList)loops).Add(genericLoop);
                }
            }

            // RootNote counts as set whenever an instrument exists, even one created only for
            // loops. Example: BaseNote 60 gives RootNote 60 with IsSet.
            if (genericMetadataFormat.PropertyExists("RootNote"))
            {
                PropertySetState rootNoteState = (instrument != null) ? PropertySetState.IsSet : PropertySetState.NotSet;
                uint rootNote;
                if (instrument != null)
                {
                    rootNote = instrument.BaseNote;
                }
                else
                {
                    rootNote = 0u;
                }
                genericMetadataFormat.SetPropertyValue("RootNote", rootNote, rootNoteState);
            }

            // Every CylerelId chunk is decoded into the same generic format, in list order.
            if (userDataChunks != null)
            {
                for (int index = 0; index < userDataChunks.Count; index++)
                {
                    if (userDataChunks[index].Id == CylerelId)
                    {
                        AudioFileMetadataFormatGeneric.BinaryToUserData(userDataChunks[index].Data, genericMetadataFormat);
                    }
                }
            }

            return genericMetadataFormat;
        }

        #endregion Internal AudioFileMetadataFormat Methods / Properties

        #region Chunk Writers

        /// <summary>
        /// Writes one MarkId chunk with a placeholder size, then goes back to patch in the real
        /// body size once every marker is written. Returns the header plus body bytes, or 0 with no
        /// markers.
        /// </summary>
        private int WriteMarkers(Stream stream)
        {
            if (aiffMarkers == null || aiffMarkers.Count == 0)
            {
                return 0;
            }
            EndianWriter writer = new EndianWriter(stream, false);
            int headerSize = writer.WriteInt32(MarkId);
            // Remembers where the size field goes so it can be rewritten after the variable-length
            // names are known.
            long sizePosition = stream.Position;
            headerSize = headerSize + writer.WriteInt32(0);
            int chunkSize = writer.WriteUInt16((ushort)aiffMarkers.Count);
            for (int index = 0; index < aiffMarkers.Count; index++)
            {
                chunkSize = chunkSize + writer.WriteUInt16((ushort)aiffMarkers[index].Id);
                chunkSize = chunkSize + writer.WriteUInt32((uint)aiffMarkers[index].SampleOffset);
                chunkSize = chunkSize + writer.WritePascalString(aiffMarkers[index].Name, true);
            }
            // Returns to the end after patching, so the next writer appends after this chunk.
            long endPosition = stream.Position;
            stream.Seek(sizePosition, SeekOrigin.Begin);
            writer.WriteInt32(chunkSize);
            stream.Seek(endPosition, SeekOrigin.Begin);
            return chunkSize + headerSize;
        }

        /// <summary>
        /// Writes the fixed InstId chunk and returns the bytes the writer reports, 28 for the
        /// 8-byte header plus the 20-byte body.
        /// </summary>
        private int WriteInstrument(Stream stream)
        {
            if (instrument == null)
            {
                return 0;
            }
            EndianWriter writer = new EndianWriter(stream, false);
            int written = writer.WriteInt32(InstId);
            // The body size is fixed at 20: six single bytes, a 16-bit gain and three 16-bit
            // values for each of the two loops.
            written = written + writer.WriteInt32(20);
            written = written + writer.WriteByte((byte)instrument.BaseNote);
            written = written + writer.WriteByte((byte)instrument.Detune);
            written = written + writer.WriteByte((byte)instrument.LowNote);
            written = written + writer.WriteByte((byte)instrument.HighNote);
            written = written + writer.WriteByte((byte)instrument.LowVelocity);
            written = written + writer.WriteByte((byte)instrument.HighVelocity);
            written = written + writer.WriteInt16(instrument.Gain);
            // Both loop objects are dereferenced here, so an instrument with a null SustainLoop or
            // ReleaseLoop throws at save time.
            written = written + writer.WriteInt16(instrument.SustainLoop.PlayMode);
            written = written + writer.WriteUInt16(instrument.SustainLoop.BeginLoopMarkerId);
            written = written + writer.WriteUInt16(instrument.SustainLoop.EndLoopMarkerId);
            written = written + writer.WriteInt16(instrument.ReleaseLoop.PlayMode);
            written = written + writer.WriteUInt16(instrument.ReleaseLoop.BeginLoopMarkerId);
            return writer.WriteUInt16(instrument.ReleaseLoop.EndLoopMarkerId) + written;
        }

        /// <summary>
        /// Returns the data length plus 8, plus the pad byte after odd-sized data.
        /// </summary>
        private int WriteMidi(Stream stream)
        {
            if (midi == null)
            {
                return 0;
            }
            EndianWriter writer = new EndianWriter(stream, false);
            int written = writer.WriteInt32(MidiId);
            written = written + writer.WriteInt32(midi.Data.Length);
            return writer.WriteBytes(midi.Data) + writer.WriteBytes(new byte[midi.Data.Length & 1]) + written;
        }

        /// <summary>
        /// The size field is the held data length, which need not be the 24 bytes that loading
        /// reads. A zero byte follows odd-sized data.
        /// </summary>
        private int WriteAudioRecording(Stream stream)
        {
            if (audioRecordingChunk == null)
            {
                return 0;
            }
            EndianWriter writer = new EndianWriter(stream, false);
            int written = writer.WriteInt32(AesdId);
            written = written + writer.WriteInt32(audioRecordingChunk.Data.Length);
            return writer.WriteBytes(audioRecordingChunk.Data) + writer.WriteBytes(new byte[audioRecordingChunk.Data.Length & 1]) + written;
        }

        /// <summary>
        /// Writes one ApplId chunk per entry and returns the sum of their sizes, headers and pad
        /// bytes included.
        /// </summary>
        private int WriteApplicationSpecificChunks(Stream stream)
        {
            if (applicationSpecificChunks == null || applicationSpecificChunks.Count == 0)
            {
                return 0;
            }
            EndianWriter writer = new EndianWriter(stream, false);
            int written = 0;
            for (int index = 0; index < applicationSpecificChunks.Count; index++)
            {
                written = written + writer.WriteInt32(ApplId);
                // The declared size adds 4 for the signature. Example: 5 data bytes give size 9,
                // and 18 bytes are written with the 8-byte header and one pad byte.
                written = written + writer.WriteInt32(applicationSpecificChunks[index].Data.Length + 4);
                written = written + writer.WriteInt32(applicationSpecificChunks[index].Signature);
                written = written + writer.WriteBytes(applicationSpecificChunks[index].Data) + writer.WriteBytes(new byte[applicationSpecificChunks[index].Data.Length & 1]);
            }
            return written;
        }

        /// <summary>
        /// Packs every comment into one ComtId chunk, writing the count and entries first and
        /// patching the size once all are written.
        /// </summary>
        private int WriteComments(Stream stream)
        {
            if (comments == null || comments.Count == 0)
            {
                return 0;
            }
            EndianWriter writer = new EndianWriter(stream, false);
            int headerSize = writer.WriteInt32(ComtId);
            long sizePosition = stream.Position;
            headerSize = headerSize + writer.WriteInt32(0);
            // The count is written as 16 bits, the same width that LoadMetadata reads.
            int chunkSize = writer.WriteUInt16((ushort)comments.Count);
            for (int index = 0; index < comments.Count; index++)
            {
                chunkSize = chunkSize + writer.WriteUInt32(comments[index].TimeStamp);
                chunkSize = chunkSize + writer.WriteUInt16(comments[index].MarkerId);
                chunkSize = chunkSize + writer.WriteUInt16((ushort)comments[index].Text.Length);
                chunkSize = chunkSize + writer.WriteString(TextEncoding.AsciiEncodedString, comments[index].Text, -1, true);
            }
            long endPosition = stream.Position;
            stream.Seek(sizePosition, SeekOrigin.Begin);
            writer.WriteInt32(chunkSize);
            stream.Seek(endPosition, SeekOrigin.Begin);
            return chunkSize + headerSize;
        }

        /// <summary>
        /// Writes one chunk per text entry, using the entry's own id and the text's character count
        /// as the size, and returns the total bytes written.
        /// </summary>
        private int WriteTextChunks(Stream stream)
        {
            if (textChunks == null || textChunks.Count == 0)
            {
                return 0;
            }
            EndianWriter writer = new EndianWriter(stream, false);
            int written = 0;
            for (int index = 0; index < textChunks.Count; index++)
            {
                written = written + writer.WriteInt32((int)textChunks[index].Id);
                written = written + writer.WriteInt32(textChunks[index].Text.Length);
                written = written + writer.WriteString(TextEncoding.AsciiEncodedString, textChunks[index].Text, -1, true);
            }
            return written;
        }

        /// <summary>
        /// Writes back every user data chunk under its own id, both the CylerelId chunk and unknown
        /// chunks taken in by LoadMetadata.
        /// </summary>
        private int WriteUserDataChunks(Stream stream)
        {
            // Returns 0 for a null or empty list. Otherwise the sum of each chunk's 8-byte header,
            // data and pad byte.
            if (userDataChunks == null || userDataChunks.Count == 0)
            {
                return 0;
            }
            EndianWriter writer = new EndianWriter(stream, false);
            int written = 0;
            for (int index = 0; index < userDataChunks.Count; index++)
            {
                written = written + writer.WriteInt32(userDataChunks[index].Id);
                written = written + writer.WriteInt32(userDataChunks[index].Data.Length);
                written = written + writer.WriteBytes(userDataChunks[index].Data) + writer.WriteBytes(new byte[userDataChunks[index].Data.Length & 1]);
            }
            return written;
        }

        #endregion Chunk Writers
    }
}
