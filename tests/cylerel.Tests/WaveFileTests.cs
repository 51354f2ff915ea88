/*
 * Tests WaveFile: round trips at each bit depth, reading a hand-built stereo file as a mono mix
 * and writing it back, and appending cue, labl and ltxt data with AddRegions while keeping the
 * file readable. Each test writes to fresh temp paths and deletes them at the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using cylerel.Files;
using Xunit;

namespace cylerel.Tests
{
    public class WaveFileTests
    {
        static string TempWav()
        {
            // A GUID name gives every call its own file.
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".wav");
        }

        [Fact]
        public void RoundTripKeepsSamplesAtEveryDepth()
        {
            float[] tone = Tones.Sine(440, 8000, 800, 0.5f);
            // The allowed error per sample shrinks with bit depth, from 0.01 at 8 bits to 1e-7 at
            // 32 bits.
            foreach (var (bits, tolerance) in new[] { (8, 0.01f), (16, 1e-4f), (24, 1e-5f), (32, 1e-7f) })
            {
                string path = TempWav();
                Assert.Equal(Result.Success, new WaveFile(new Signal(tone, 8000)).Write(path, (ushort)bits));

                WaveFile read = new WaveFile(path);
                Assert.Equal(Result.Success, read.ReadAll());
                Assert.Equal(bits, read.BitDepth);
                Assert.Equal(8000u, read.SampleRate);
                Assert.Equal(800u, read.Frames);
                for (int i = 0; i < tone.Length; i++)
                    Assert.InRange(read.Data[i] - tone[i], -tolerance, tolerance);
                File.Delete(path);
            }
        }

        [Fact]
        public void StereoFileIsReadAsMonoMixAndWrittenBackAsMono()
        {
            float[] tone = Tones.Sine(440, 8000, 400, 0.5f);
            string stereo = TempWav();
            using (BinaryWriter w = new BinaryWriter(File.Create(stereo)))
            {
                // Hand-writes a 44-byte header: the RIFF size is 36 plus 1600 data bytes, and the
                // 16-byte fmt chunk holds format 1, 2 channels, 8000 Hz, 32000 bytes per second
                // (8000 × 4), a block align of 4 and 16 bits.
                w.Write(Encoding.ASCII.GetBytes("RIFF")); w.Write(36u + 1600); w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
                w.Write(16u); w.Write((ushort)1); w.Write((ushort)2); w.Write(8000u); w.Write(32000u); w.Write((ushort)4); w.Write((ushort)16);
                w.Write(Encoding.ASCII.GetBytes("data")); w.Write(1600u);
                // The left channel holds the tone and the right channel holds half the tone.
                foreach (float v in tone) { w.Write((short)(v * 32767)); w.Write((short)(v * 0.5f * 32767)); }
            }
            WaveFile wave = new WaveFile(stereo);
            Assert.Equal(Result.Success, wave.ReadAll());
            Assert.Equal(2, wave.Channels);
            // Data holds one value per frame, 400 rather than 800, while Channels still reports 2.
            Assert.Equal(400, wave.Data.Length);

            string mono = TempWav();
            Assert.Equal(Result.Success, wave.Write(mono, 16));
            WaveFile read = new WaveFile(mono);
            Assert.Equal(Result.Success, read.ReadAll());
            Assert.Equal(1, read.Channels);
            Assert.Equal(400u, read.Frames);
            // A 44-byte header plus 400 frames × 2 bytes.
            Assert.Equal(44 + 800, new FileInfo(mono).Length);
            // The mono mix is the average of the two channels: (1 + 0.5) / 2 = 0.75 of the tone.
            for (int i = 0; i < tone.Length; i++)
                Assert.InRange(read.Data[i] - 0.75f * tone[i], -1e-3f, 1e-3f);
            File.Delete(stereo);
            File.Delete(mono);
        }

        [Fact]
        public void AddRegionsAppendsCuesAndLabelsAndKeepsTheFileReadable()
        {
            string path = TempWav();
            new WaveFile(new Signal(Tones.Sine(440, 8000, 800), 8000)).Write(path, 16);
            var regions = new List<Segment<object>>
            {
                new Segment<object>(100, 300, "hit", null),
                new Segment<object>(400, 750, "tail", null),
            };
            // Two regions, from 100 to 300 and from 400 to 750, labelled "hit" and "tail".
            Assert.True(WaveFile.AddRegions(path, regions));

            byte[] bytes = File.ReadAllBytes(path);
            // After the append, the RIFF size must again equal the file length minus 8.
            Assert.Equal(bytes.Length - 8, BitConverter.ToInt32(bytes, 4));
            string text = Encoding.ASCII.GetString(bytes);
            // After the cue id and size, offset 8 holds the count of points, and each 24-byte
            // point starts at offset 12 with its sample offset in the last 4 bytes, at offset 20.
            int cue = text.IndexOf("cue ");
            Assert.Equal(2, BitConverter.ToInt32(bytes, cue + 8));
            Assert.Equal(100, BitConverter.ToInt32(bytes, cue + 12 + 20));
            Assert.Equal(400, BitConverter.ToInt32(bytes, cue + 12 + 24 + 20));
            int ltxt = text.IndexOf("ltxt");
            // Offset 12 of the ltxt chunk holds the region length: 300 - 100 = 200.
            Assert.Equal(200, BitConverter.ToInt32(bytes, ltxt + 12));
            // The labl size of 8 covers a 4-byte cue id plus "hit" and its terminator.
            Assert.Contains("labl\u0008\0\0\0\0\0\0\0hit\0", text);
            // A 4-byte id plus "tail\0" is 9 bytes, so a pad byte follows to make the length even.
            Assert.Contains("tail\0\0", text);
            // The LIST data from its id to the end of the file has an even length, so the padding
            // keeps chunks aligned.
            Assert.Equal(0, (bytes.Length - text.IndexOf("LIST")) % 2);

            WaveFile read = new WaveFile(path);
            Assert.Equal(Result.Success, read.ReadAll());
            Assert.Equal(800u, read.Frames);
            File.Delete(path);
        }
    }
}
