/*
 * Checks the library's header parsing and channel conversion on small files. Each test builds a
 * file with FormatTests.Write and reads it back through one of three paths:
 * AudioFileReader.GetAudioFileInfoQuick on a temp file, FormatTests.Read with a
 * MultichannelBehaviour, or a raw AudioFile. Temp files are written under the temp directory and
 * deleted at the end of the test. The assertions cover frame counts, channel counts, loaded tags
 * and mixed or copied sample values.
 */
using System;
using System.IO;
using cylerel.Io;
using cylerel.Io.Metadata;
using Xunit;

namespace cylerel.Io.Tests
{
    public class ChannelTests
    {
        [Theory]
        [InlineData(UncompressedBitDepth.Signed16)]
        [InlineData(UncompressedBitDepth.Float)]
        public void QuickHeaderInfoOfWaveFiles(UncompressedBitDepth bitDepth)
        {
            // The bit depth is part of the file name, so the two theory cases use separate files.
            string path = Path.Combine(Path.GetTempPath(), "cylerelIo-quick-" + bitDepth + ".wav");
            // Write sets Signed16 before it runs setUp, so the lambda replaces that default with
            // the case's depth.
            File.WriteAllBytes(path, FormatTests.Write(AudioFormat.Wave, FormatTests.Tone(), setUp: info => info.BitDepth = bitDepth).ToArray());
            using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                AudioFileInfo info = AudioFileReader.GetAudioFileInfoQuick(stream, false);
                Assert.Equal(bitDepth, info.BitDepth);
                Assert.Equal(2u, info.NumChannels);
                Assert.Equal(FormatTests.Rate, info.SampleRate);
                // Tone defaults to one second, so the frame count equals Rate, 44100.
                Assert.Equal((ulong)FormatTests.Rate, info.NumFrames);
            }
            File.Delete(path);
        }

        // Other software may leave the pad byte after an odd last chunk out of the RIFF length,
        // or out of the file; either way the quick walk reaches the end and loads the tags.
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void QuickHeaderInfoOfWaveFilesWithAnOddRiffLength(bool padded)
        {
            AudioFileMetadataFormatWave wave = new AudioFileMetadataFormatWave();
            // A three-byte payload gives the chunk an odd length, so a pad byte must follow it.
            wave.UserDataChunks.Add(new AudioFileMetadataFormatWave.UserDataChunk { Id = 0x55534552, Data = new byte[] { 1, 2, 3 } });
            byte[] file = FormatTests.Write(AudioFormat.Wave, FormatTests.Tone(), setUp: info => info.Metadata.AddMetadataFormat(wave)).ToArray();
            // Overwrites the RIFF size field at offset 4 with one less than the usual Length - 8,
            // so the final pad byte falls outside the declared length; a 1000-byte file gets 991
            // instead of 992.
            BitConverter.GetBytes(file.Length - 9).CopyTo(file, 4);
            // Without the pad byte the file is one byte shorter, so the declared length again
            // equals Length - 8; for example 999 - 8 = 991.
            if (!padded)
                Array.Resize(ref file, file.Length - 1);
            string path = Path.Combine(Path.GetTempPath(), "cylerelIo-quick-odd-" + padded + ".wav");
            File.WriteAllBytes(path, file);
            using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                // With true, the test expects the tags to be in info.Metadata after the quick
                // walk.
                AudioFileInfo info = AudioFileReader.GetAudioFileInfoQuick(stream, true);
                Assert.Equal((ulong)FormatTests.Rate, info.NumFrames);
                AudioFileMetadataFormatWave loaded = (AudioFileMetadataFormatWave)info.Metadata.GetMetadataFormat(AudioFileMetadataFormatType.Wave);
                Assert.Equal(new byte[] { 1, 2, 3 }, loaded.UserDataChunks[0].Data);
            }
            File.Delete(path);
        }

        [Fact]
        public void QuadReadAsStereoMixesFrontAndRear()
        {
            float[] quad = new float[400];
            // 100 frames of four channels, each frame holding 0.4, 0.2, 0.8, -0.4.
            for (int sample = 0; sample < quad.Length; sample++)
                quad[sample] = new[] { 0.4f, 0.2f, 0.8f, -0.4f }[sample % 4];
            MemoryStream stream = FormatTests.Write(AudioFormat.Wave, quad, 4);
            float[] stereo = FormatTests.Read(stream, out AudioFileInfo info, new ReaderBehaviour(new MultichannelBehaviour(UnsupportedNumChannelsBehaviour.Adapt, 1, 2)));
            Assert.Equal(2u, info.NumChannels);
            // Index 198 is the left sample of the last frame: 0.75 × 0.4 + 0.25 × 0.8 = 0.5. Index
            // 199 is the right sample: 0.75 × 0.2 - 0.25 × 0.4 = 0.05.
            Assert.Equal(0.75f * 0.4f + 0.25f * 0.8f, stereo[198], 1e-3f);
            Assert.Equal(0.75f * 0.2f - 0.25f * 0.4f, stereo[199], 1e-3f);
        }

        [Fact]
        public void MonoReadAsQuadFillsEveryChannel()
        {
            float[] mono = FormatTests.Tone(1, 100);
            // 100 mono frames read back with four channels give 400 samples.
            float[] quad = FormatTests.Read(FormatTests.Write(AudioFormat.Wave, mono, 1), out AudioFileInfo info, new ReaderBehaviour(new MultichannelBehaviour(UnsupportedNumChannelsBehaviour.Adapt, 4, 8)));
            Assert.Equal(4u, info.NumChannels);
            // Dividing by four maps each output sample to its frame, so all four channels of frame
            // n must equal mono[n].
            for (int sample = 0; sample < 400; sample++)
                Assert.Equal(mono[sample / 4], quad[sample], 1e-4f);
        }

        [Fact]
        public void RawSeekMovesTheReadPosition()
        {
            // Raw data has no header, so the delegate supplies two channels and Signed16 through
            // its ref parameters and returns true to accept them.
            RawFileParameters parameters = (ref uint channels, ref UncompressedBitDepth bitDepth) => { channels = 2; bitDepth = UncompressedBitDepth.Signed16; return true; };
            float[] tone = FormatTests.Tone(2, 1000);
            AudioFile raw = AudioFileFactory.CreateAudioFile(FormatTests.Write(AudioFormat.Raw, tone), new ReaderBehaviour(new MultichannelBehaviour(), true, parameters));
            // Seek counts in frames, so after moving 500 frames the next frame starts at
            // interleaved sample 1000.
            Assert.Equal(500, raw.Seek(500, SeekOrigin.Begin));
            float[] audio = new float[2];
            // Reads one frame into a two-sample buffer.
            raw.Read(ref audio, 0, 1, null, out _);
            Assert.Equal(tone[1000], audio[0], 1e-4f);
            Assert.Equal(tone[1001], audio[1], 1e-4f);
        }
    }
}
