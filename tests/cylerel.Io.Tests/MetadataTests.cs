/*
 * Round-trips metadata through each audio format and checks what comes back. Each test writes a
 * short tone with FormatTests.Write, filling the file info inside the setUp callback, then reads
 * the stream back and compares. WriteWithMetadata is the shared path for the generic form: it sets
 * the Fields values on whatever properties a format's generic form exposes, and the theories count
 * how many survive. ChunkIds walks the raw RIFF or IFF bytes, so chunk order and padding are
 * checked apart from the library's own reader. The remaining tests call single classes directly:
 * copy constructors, validation of formats and listed values, and the ID3v1 genre table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using cylerel.Io;
using cylerel.Io.Metadata;
using Xunit;

namespace cylerel.Io.Tests
{
    public class MetadataTests
    {
        /// <summary>
        /// The six values written by WriteWithMetadata and looked up again by key. Keys that a
        /// format's generic form lacks are skipped on both sides, which is why the expected counts
        /// in the theory below run from 2 to 6.
        /// </summary>
        private static readonly Dictionary<string, string> Fields = new Dictionary<string, string>
        {
            { "Title", "Thunder" }, { "Artist", "Norvevik" }, { "Album", "Weather" }, { "Comment", "rolling" }, { "Date", "2024" }, { "Track", "7" }
        };

        // Sets every field that the format's generic form has, writes a short file and reads it
        // back through the reader's file info.
        private static AudioFileInfo WriteWithMetadata(AudioFormat format, AudioFileMetadataFormat extraFormat = null)
        {
            // The metadata set inside the setUp lambda is what the tests later compare against, so
            // every change to the info has to happen in this callback rather than on the returned
            // stream.
            MemoryStream stream = FormatTests.Write(format, FormatTests.Tone(2, 4410), setUp: info =>
            {
                info.BitRate = 320000;
                // The extra format is added before the generic form is generated and applied, so
                // the generic values set below also reach it. Mp3KeepsId3v1BesideId3v2 depends on
                // this to find its ID3v1 title without setting it directly.
                if (extraFormat != null)
                    info.Metadata.AddMetadataFormat(extraFormat);
                // A fresh generic form is filled here. A field is set, and marked IsSet, only
                // where the form has a property of that name, so a format missing Album or Track
                // does not make the write fail.
                AudioFileMetadataFormat generic = info.GenerateDefaultGenericMetadataFormat();
                foreach (KeyValuePair<string, string> field in Fields)
                    if (generic.PropertyExists(field.Key))
                        generic.SetPropertyValue(field.Key, field.Value, PropertySetState.IsSet);
                // The filled form is handed back to the file info. Without this call the values
                // would stay on the detached generic form and never be written.
                info.SetMetadataUsingGenericMetadataFormat(generic);
            });
            AudioFileReader reader = new AudioFileReader(stream);
            // FileInfo is taken while the reader is still open, and the metadata parsed from the
            // stream is kept in the returned object after Close.
            AudioFileInfo read = reader.FileInfo;
            reader.Close();
            return read;
        }

        /// <summary>
        /// Each count is how many of the six Fields keys that format's generic form exposes and
        /// keeps. For example, Aiff matches only 2 keys, while Flac and OggVorbis match all 6.
        /// </summary>
        [Theory]
        [InlineData(AudioFormat.Wave, 4)]
        [InlineData(AudioFormat.Aiff, 2)]
        [InlineData(AudioFormat.Mp3, 5)]
        [InlineData(AudioFormat.Flac, 6)]
        [InlineData(AudioFormat.OggVorbis, 6)]
        public void GenericMetadataSurvivesWriteAndRead(AudioFormat format, int expectedFields)
        {
            AudioFileMetadataFormat generic = WriteWithMetadata(format).GetMetadataAsGenericMetadataFormat();
            int matched = 0;
            foreach (KeyValuePair<string, string> field in Fields)
            {
                // A key the read-back form lacks is not a failure here. The final count check
                // catches a format that silently drops a property.
                if (!generic.PropertyExists(field.Key))
                    continue;
                // The state starts as NotSet, so the IsSet check below proves that
                // GetPropertyValue wrote the state through the ref parameter.
                PropertySetState state = PropertySetState.NotSet;
                Assert.Equal(field.Value, generic.GetPropertyValue(field.Key, ref state));
                Assert.Equal(PropertySetState.IsSet, state);
                matched++;
            }
            // Checks that the expected number of keys exists at all, not only that the present
            // ones hold the right values.
            Assert.Equal(expectedFields, matched);
        }

        [Fact]
        public void Mp3KeepsId3v1BesideId3v2()
        {
            // The ID3v1 format is added beside the file's default one. Only title, artist and
            // album are compared.
            AudioFileInfo read = WriteWithMetadata(AudioFormat.Mp3, new AudioFileMetadataFormatId3v1());
            AudioFileMetadataFormatId3v1 id3v1 = (AudioFileMetadataFormatId3v1)read.Metadata.GetMetadataFormat(AudioFileMetadataFormatType.Id3v1);
            Assert.Equal("Thunder", id3v1.Title);
            Assert.Equal("Norvevik", id3v1.Artist);
            Assert.Equal("Weather", id3v1.Album);
        }

        // The last id of the published ID3v1 list with its Winamp extensions, as other software
        // writes it: every merged entry before it would shift it.
        [Fact]
        public void Id3v1GenreIdsFollowTheStandardList()
        {
            Assert.Equal("Synthpop", AudioFileMetadataFormatId3v1.GenreIdToString(new byte[] { 147 }));
            // The reverse lookup returns a byte array, and the id is its first element.
            Assert.Equal(147, AudioFileMetadataFormatId3v1.StringToGenreId("Synthpop")[0]);
        }

        [Theory]
        [InlineData(AudioFormat.Flac)]
        [InlineData(AudioFormat.OggVorbis)]
        public void VorbisCommentsKeepEveryKey(AudioFormat format)
        {
            // A comment longer than one Ogg page holds (255 x 255 bytes) spreads the header over pages.
            AudioFileMetadataFormatVorbis vorbis = new AudioFileMetadataFormatVorbis();
            vorbis.SetComment(AudioFileMetadataFormatVorbis.ComposerId, "Grieg");
            // At 70000 characters this value is larger than the 65025 bytes of 255 × 255, so the
            // comment header cannot fit in a single page.
            vorbis.SetComment(AudioFileMetadataFormatVorbis.CylerelUserDataDesc, new string('x', 70000));
            MemoryStream stream = FormatTests.Write(format, FormatTests.Tone(2, 4410), setUp: info => info.Metadata.AddMetadataFormat(vorbis));
            FormatTests.Read(stream, out AudioFileInfo read);
            AudioFileMetadataFormatVorbis loaded = (AudioFileMetadataFormatVorbis)read.Metadata.GetMetadataFormat(AudioFileMetadataFormatType.Vorbis);
            // The ordinary composer key is checked next to the long one, to show that splitting
            // the long value over pages does not lose the other comments.
            Assert.Equal("Grieg", loaded.GetComment(AudioFileMetadataFormatVorbis.ComposerId));
            // A matching length shows that every piece of the split value came back and was
            // joined.
            Assert.Equal(70000, loaded.GetComment(AudioFileMetadataFormatVorbis.CylerelUserDataDesc).Length);
        }

        [Fact]
        public void FlacKeepsItsMarkersAndPicture()
        {
            MemoryStream stream = FormatTests.Write(AudioFormat.Flac, FormatTests.Tone(2, 4410), setUp: info =>
            {
                AudioFileMetadataFormat generic = info.GenerateDefaultGenericMetadataFormat();
                PropertySetState set = PropertySetState.NotSet;
                // GetPropertyValue returns the markers list as an object. The list's element type
                // is not named in this file, so it is handled through IList and reflection.
                IList markers = (IList)generic.GetPropertyValue("Markers", ref set);
                // The marker is created from the list's generic type argument. Its Offset is then
                // set by reflection to 1234, as a uint to match the property.
                object marker = Activator.CreateInstance(markers.GetType().GetGenericArguments()[0]);
                marker.GetType().GetProperty("Offset").SetValue(marker, 1234u, null);
                markers.Add(marker);
                // The generic form with the marker is applied first. The picture is then set on
                // the Flac format that the info holds after that call.
                info.SetMetadataUsingGenericMetadataFormat(generic);
                ((AudioFileMetadataFormatFlac)info.Metadata.GetMetadataFormat(AudioFileMetadataFormatType.Flac)).Picture = new Picture { Type = 3, MimeType = "image/png", Data = new byte[] { 1, 2, 3 } };
            });
            FormatTests.Read(stream, out AudioFileInfo read);
            PropertySetState state = PropertySetState.NotSet;
            IList loaded = (IList)read.GetMetadataAsGenericMetadataFormat().GetPropertyValue("Markers", ref state);
            // The read-back marker's Offset is also reached by reflection and compared as a boxed
            // uint, so 1234u must match both the type and the value.
            Assert.Equal(1234u, loaded[0].GetType().GetProperty("Offset").GetValue(loaded[0], null));
            Picture picture = ((AudioFileMetadataFormatFlac)read.Metadata.GetMetadataFormat(AudioFileMetadataFormatType.Flac)).Picture;
            Assert.Equal("image/png", picture.MimeType);
            Assert.Equal(new byte[] { 1, 2, 3 }, picture.Data);
        }

        // The chunk ids of a RIFF or IFF file, stepped over by their sizes and the pad byte after
        // odd-sized data, as a reader that does not know the chunks does; the walk ends at the end.
        private static string ChunkIds(MemoryStream stream, bool bigEndian)
        {
            // ToArray gives a copy, so reversing the size bytes below does not change the stream's
            // contents.
            byte[] file = stream.ToArray();
            string ids = "";
            // The walk starts at byte 12, past the outer header: a 4-byte id, a 4-byte size and a
            // 4-byte form type.
            long at = 12;
            // The loop stops once fewer than 8 bytes remain for another chunk header.
            while (at + 8 <= file.Length)
            {
                ids += Encoding.ASCII.GetString(file, (int)at, 4) + ",";
                // IFF sizes are big-endian. The four size bytes are reversed in the copy before
                // BitConverter reads them.
                if (bigEndian)
                    Array.Reverse(file, (int)at + 4, 4);
                uint size = BitConverter.ToUInt32(file, (int)at + 4);
                // Example: a 3-byte chunk advances 8 + 3 + 1 = 12 bytes, and a 4-byte chunk
                // advances 8 + 4 + 0 = 12.
                at += 8 + size + (size & 1);
            }
            // A wrong chunk size or a missing pad byte would leave the walk short of, or past, the
            // end. Ending exactly at the length shows every size fits.
            Assert.Equal(file.Length, at);
            return ids;
        }

        [Fact]
        public void WavePlaylistLeavesTheLaterChunksInReach()
        {
            AudioFileMetadataFormatWave wave = new AudioFileMetadataFormatWave();
            // A cue point with a length and repeat count is what brings a plst chunk into the
            // written file.
            wave.CuePoints.Add(new AudioFileMetadataFormatWave.CuePoint { Id = 1, Length = 100, NumRepeats = 3 });
            wave.SetListInfoValue(AudioFileMetadataFormatWave.InamId, "Thunder");
            MemoryStream stream = FormatTests.Write(AudioFormat.Wave, FormatTests.Tone(2, 4410), setUp: info => info.Metadata.AddMetadataFormat(wave));
            // The walk finds LIST right after plst only if plst's stored size covers exactly its
            // own data. Otherwise the walk would land inside or past the next chunk.
            Assert.Contains("plst,LIST,", ChunkIds(stream, false));
            FormatTests.Read(stream, out AudioFileInfo read);
            AudioFileMetadataFormatWave loaded = (AudioFileMetadataFormatWave)read.Metadata.GetMetadataFormat(AudioFileMetadataFormatType.Wave);
            Assert.Equal(100u, loaded.CuePoints[0].Length);
            Assert.Equal(3u, loaded.CuePoints[0].NumRepeats);
            Assert.Equal("Thunder", loaded.GetListInfoValue(AudioFileMetadataFormatWave.InamId));
        }

        [Fact]
        public void AiffOddSizedChunksArePadded()
        {
            AudioFileMetadataFormatAiff aiff = new AudioFileMetadataFormatAiff();
            // Every chunk here has odd-sized data. MIDI has 3 bytes, APPL has a 4-byte signature
            // plus 3 bytes (7), NAME has 7 characters and USER has 3 bytes, so each one needs a
            // pad byte.
            aiff.Midi = new Midi { Data = new byte[] { 0x90, 60, 100 } };
            aiff.ApplicationSpecificChunks = new List<ApplicationSpecificChunk> { new ApplicationSpecificChunk { Signature = 0x74657374, Data = new byte[] { 1, 2, 3 } } };
            aiff.SetTextChunk(AudioFileMetadataFormatAiff.NameId, "Thunder");
            aiff.UserDataChunks = new List<UserDataChunk> { new UserDataChunk { Id = 0x55534552, Data = new byte[] { 4, 5, 6 } } };
            MemoryStream stream = FormatTests.Write(AudioFormat.Aiff, FormatTests.Tone(2, 4410), setUp: info => info.Metadata.AddMetadataFormat(aiff));
            // These four chunks must come last, in this order. ChunkIds would fail its length
            // check first if any pad byte were missing.
            Assert.EndsWith("MIDI,APPL,NAME,USER,", ChunkIds(stream, true));
            FormatTests.Read(stream, out AudioFileInfo read);
            AudioFileMetadataFormatAiff loaded = (AudioFileMetadataFormatAiff)read.Metadata.GetMetadataFormat(AudioFileMetadataFormatType.Aiff);
            Assert.Equal(new byte[] { 0x90, 60, 100 }, loaded.Midi.Data);
            Assert.Equal(new byte[] { 1, 2, 3 }, loaded.ApplicationSpecificChunks[0].Data);
            Assert.Equal("Thunder", loaded.GetTextChunk(AudioFileMetadataFormatAiff.NameId));
            Assert.Equal(new byte[] { 4, 5, 6 }, loaded.UserDataChunks[0].Data);
        }

        // A wave file with a bext chunk of the given version and one coding history row.
        private static MemoryStream WaveWithBroadcastExtension(short version, string description)
        {
            AudioFileMetadataFormatWave wave = new AudioFileMetadataFormatWave();
            // The chunk is taken from the new format's default value and edited before being
            // stored back below.
            AudioFileMetadataFormatWave.BroadcastExtensionChunk bext = wave.BroadcastExtension.Value;
            bext.Description = description;
            bext.Version = version;
            bext.LoudnessValue = -23f;
            AudioFileMetadataFormatWave.BroadcastExtensionCodingHistoryRow row = new AudioFileMetadataFormatWave.BroadcastExtensionCodingHistoryRow();
            row.Variables.Value.Add(new KeyValuePair<string, string>("A", "PCM"));
            bext.CodingHistory.Value.Add(row);
            // The edited chunk is stored back wrapped in a value marked IsSet, so the written file
            // carries the extension.
            wave.BroadcastExtension = new AudioFileMetadataValue<AudioFileMetadataFormatWave.BroadcastExtensionChunk>(bext, PropertySetState.IsSet);
            return FormatTests.Write(AudioFormat.Wave, FormatTests.Tone(2, 4410), setUp: info => info.Metadata.AddMetadataFormat(wave));
        }

        [Fact]
        public void WaveBroadcastExtensionOfALaterVersionKeepsItsLayout()
        {
            // Version 3 is written with a loudness value and one coding history row, then read
            // back.
            FormatTests.Read(WaveWithBroadcastExtension(3, "Thunder"), out AudioFileInfo read);
            AudioFileMetadataFormatWave.BroadcastExtensionChunk loaded = ((AudioFileMetadataFormatWave)read.Metadata.GetMetadataFormat(AudioFileMetadataFormatType.Wave)).BroadcastExtension.Value;
            Assert.Equal((short)3, loaded.Version.Value);
            // Reading back -23 and the PCM row shows that the version-3 chunk was parsed with the
            // same field positions it was written with.
            Assert.Equal(-23f, loaded.LoudnessValue.Value);
            Assert.Equal("PCM", loaded.CodingHistory.Value[0].Variables.Value[0].Value);
        }

        // Loading into a copy leaves the original's broadcast extension as it was.
        [Fact]
        public void CopiedWaveMetadataOwnsItsBroadcastExtension()
        {
            AudioFileMetadataFormatWave original = new AudioFileMetadataFormatWave();
            original.BroadcastExtension.Value.Description = "Rain";
            // The copy is built from the original, which already has a description of "Rain".
            AudioFileMetadataFormatWave copy = new AudioFileMetadataFormatWave(original);
            copy.LoadMetadata(WaveWithBroadcastExtension(2, "Thunder"));
            Assert.Equal("Thunder", copy.BroadcastExtension.Value.Description.Value);
            Assert.Equal("Rain", original.BroadcastExtension.Value.Description.Value);
            // The copy's load added a coding history row. The original's list staying empty shows
            // that the two objects do not share that list.
            Assert.Empty(original.BroadcastExtension.Value.CodingHistory.Value);
        }

        // An instrument chunk detuned by -50 cents, as another program writes it, is read, kept
        // valid and saved again.
        [Fact]
        public void AiffKeepsANegativeDetune()
        {
            AudioFileMetadataFormatAiff aiff = new AudioFileMetadataFormatAiff { Instrument = new Instrument() };
            // A default instrument is written so that an INST chunk exists to patch.
            byte[] file = FormatTests.Write(AudioFormat.Aiff, FormatTests.Tone(2, 4410), setUp: info => info.Metadata.AddMetadataFormat(aiff)).ToArray();
            // ASCII decoding turns each byte into one character, so the text index equals the byte
            // offset. The detune is 9 bytes past the id: 4 bytes of id, 4 of size, then the base
            // note at +8. As an unchecked byte, -50 becomes 206.
            file[Encoding.ASCII.GetString(file).IndexOf("INST") + 9] = unchecked((byte)-50);
            FormatTests.Read(new MemoryStream(file), out AudioFileInfo read);
            AudioFileMetadataFormatAiff loaded = (AudioFileMetadataFormatAiff)read.Metadata.GetMetadataFormat(AudioFileMetadataFormatType.Aiff);
            // The loaded format is written into a fresh file and read once more, so the value
            // passes through both the reader and the writer.
            FormatTests.Read(FormatTests.Write(AudioFormat.Aiff, FormatTests.Tone(2, 4410), setUp: info => info.Metadata.AddMetadataFormat(loaded)), out read);
            // The sbyte cast lets the raw detune byte compare as -50.
            Assert.Equal(-50, (sbyte)((AudioFileMetadataFormatAiff)read.Metadata.GetMetadataFormat(AudioFileMetadataFormatType.Aiff)).Instrument.Detune);
        }

        [Fact]
        public void MetadataRefusesAFormatItDoesNotSupport()
        {
            // Only Wave is listed as supported, so the Aiff format added next makes Validate
            // return false.
            AudioFileMetadata metadata = new AudioFileMetadata { SupportedFormatTypes = AudioFileMetadataFormatType.Wave };
            metadata.Formats.Add(new AudioFileMetadataFormatAiff());
            Assert.False(metadata.Validate());
        }

        [Fact]
        public void DiscreteNumericFieldsAcceptTheirListedValues()
        {
            // The default is 44100 and the allowed values are 44100 and 48000, so 22050 is
            // rejected. Both the plain uint overload and the AudioFileMetadataValue overload of
            // Validate are checked.
            AudioFileMetadataUInt32Attribute rate = new AudioFileMetadataUInt32Attribute("Rate", 44100u, new uint[] { 44100u, 48000u });
            Assert.True(rate.Validate(48000u));
            Assert.True(rate.Validate((AudioFileMetadataValue<uint>)48000u));
            Assert.False(rate.Validate(22050u));
        }

        [Fact]
        public void Id3v2FramesWithoutTheirBytesCopy()
        {
            // Each frame is copied from a fresh one whose byte field is null. The copy must keep
            // null there, and the constructor must not throw.
            Assert.Null(new Commercial(new Commercial()).Logo);
            Assert.Null(new AudioEncryption(new AudioEncryption()).Data);
            Assert.Null(new EncapsulatedObject(new EncapsulatedObject()).Data);
            Assert.Null(new EncryptionMethodRegistration(new EncryptionMethodRegistration()).EncryptionData);
            Assert.Null(new GroupIdentificationRegistration(new GroupIdentificationRegistration()).GroupDependentData);
            Assert.Null(new LinkedInformation(new LinkedInformation()).IdAndAdditionalData);
            Assert.Null(new PictureId3v2(new PictureId3v2()).Data);
            Assert.Null(new PlayCounter(new PlayCounter()).Count);
            Assert.Null(new Popularimeter(new Popularimeter()).Count);
            Assert.Null(new PrivateFrame(new PrivateFrame()).PrivateData);
            Assert.Null(new SignatureFrame(new SignatureFrame()).Signature);
            Assert.Null(new UniqueFileIdentifier(new UniqueFileIdentifier()).Data);
        }

        [Theory]
        [InlineData(AudioFormat.Flac, AudioFormat.Mp3)]
        [InlineData(AudioFormat.Mp3, AudioFormat.OggVorbis)]
        [InlineData(AudioFormat.OggVorbis, AudioFormat.Wave)]
        [InlineData(AudioFormat.Wave, AudioFormat.Aiff)]
        [InlineData(AudioFormat.Aiff, AudioFormat.Flac)]
        public void ConvertingToAnotherFormatKeepsTheCommonFields(AudioFormat source, AudioFormat target)
        {
            // Each row converts the read info into the next format. Across the five rows every
            // format appears once as a source and once as a target.
            AudioFileInfo converted = new AudioFileInfo(WriteWithMetadata(source), target);
            Assert.Equal(target, converted.Format);
            AudioFileMetadataFormat generic = converted.GetMetadataAsGenericMetadataFormat();
            PropertySetState state = PropertySetState.NotSet;
            // Only Title and Artist are checked, because Aiff keeps just two of the six fields.
            Assert.Equal("Thunder", generic.GetPropertyValue("Title", ref state));
            Assert.Equal("Norvevik", generic.GetPropertyValue("Artist", ref state));
        }
    }
}
