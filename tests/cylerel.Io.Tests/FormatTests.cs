/*
 * Provides the shared Tone, Write and Read helpers, along with round-trip tests for each format,
 * raw data, decoding from unmanaged memory and bad input. Write fills an AudioFileInfo at Rate
 * with Signed16 samples, lets the caller change it, encodes the data into a MemoryStream and
 * rewinds that stream to position 0. Read decodes a whole stream into one buffer sized by the
 * reader and asserts that the reader returned every frame. The assembly attribute makes the tests
 * in this assembly run one at a time.
 */
using System;
using System.IO;
using cylerel.Io;
using Xunit;

// The program calls the library from one thread; native codecs opened at once on several
// threads have crashed the test host under Mono.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace cylerel.Io.Tests
{
    public class FormatTests
    {
        /// <summary>
        /// Sample rate used for every write and expected on every read.
        /// </summary>
        internal const int Rate = 44100;

        // One second of a stereo 440 Hz tone at half scale, left and right in opposite phase.
        internal static float[] Tone(int channels = 2, int frames = Rate)
        {
            // Interleaved layout: frame f, channel c is stored at f × channels + c.
            float[] audio = new float[frames * channels];
            // Adding channel × π inverts every odd channel; with more than two channels, each even
            // channel repeats channel 0.
            for (int frame = 0; frame < frames; frame++)
                for (int channel = 0; channel < channels; channel++)
                    audio[frame * channels + channel] = (float)(0.5 * Math.Sin(2 * Math.PI * 440 * frame / Rate + channel * Math.PI));
            return audio;
        }

        internal static MemoryStream Write(AudioFormat format, float[] audio, int channels = 2, Action<AudioFileInfo> setUp = null)
        {
            // These defaults are set before setUp runs, so a test can override any of them.
            AudioFileInfo info = new AudioFileInfo(format) { SampleRate = Rate, NumChannels = (uint)channels, BitDepth = UncompressedBitDepth.Signed16 };
            setUp?.Invoke(info);
            MemoryStream stream = new MemoryStream();
            AudioFileWriter writer = new AudioFileWriter(stream, info);
            // The writer gets a clone rather than the caller's array, which tests compare against
            // later. The frame count is the sample count over the channel count, for example 88200
            // / 2 = 44100.
            writer.Write((float[])audio.Clone(), (uint)(audio.Length / channels), null, out bool cancelled);
            writer.Close();
            Assert.False(cancelled);
            // Rewound so that identification and reading start at the header.
            stream.Position = 0;
            return stream;
        }

        internal static float[] Read(Stream stream, out AudioFileInfo info, ReaderBehaviour behaviour = null)
        {
            AudioFileReader reader = behaviour == null ? new AudioFileReader(stream) : new AudioFileReader(stream, behaviour);
            info = reader.FileInfo;
            // The reader sizes the buffer, so a read that changes the channel count still fits.
            float[] audio = new float[reader.GetRequiredBufferLength((uint)info.NumFrames)];
            uint frames = reader.Read(ref audio, 0, (uint)info.NumFrames, null, out _);
            reader.Close();
            // A short read fails the test here rather than surfacing later as wrong samples.
            Assert.Equal(info.NumFrames, (ulong)frames);
            return audio;
        }

        [Theory]
        [InlineData(AudioFormat.Wave, 0, 1e-4)]
        [InlineData(AudioFormat.Aiff, 0, 1e-4)]
        [InlineData(AudioFormat.Flac, 0, 1e-4)]
        [InlineData(AudioFormat.OggVorbis, 2048, 0.05)]
        [InlineData(AudioFormat.Mp3, 2400, 0.1)]
        public void WritesAndReadsBackEachFormat(AudioFormat format, int frameSlack, double tolerance)
        {
            float[] tone = Tone();
            MemoryStream stream = Write(format, tone, setUp: info =>
            {
                // These settings are applied for every format; only MP3 gets 320000 for BitRate,
                // and all other formats get 160000.
                info.Mp3Mode = Mp3Modes.J_Stereo;
                info.VbrMode = VbrModes.CBR;
                info.BitRate = format == AudioFormat.Mp3 ? 320000 : 160000;
            });
            Assert.Equal(format, AudioFileReader.IdentifyFileFormat(stream, false));
            float[] audio = Read(stream, out AudioFileInfo read);
            Assert.Equal(format, read.Format);
            Assert.Equal(2u, read.NumChannels);
            Assert.Equal(Rate, read.SampleRate);
            // Lossless formats must return exactly 44100 frames; frameSlack allows the extra
            // frames that lossy decoders report.
            Assert.InRange((long)read.NumFrames, Rate, Rate + frameSlack);
            // Lossy codecs delay the signal: compare at the best-matching offset.
            double best = double.MaxValue;
            // For each delay from 0 to frameSlack, the loop measures the worst absolute error and
            // keeps the smallest worst case. Frames 4000 to 39999 skip the edges of the signal,
            // and frame + delay stays below 42400, which is within the frames read.
            for (int delay = 0; delay <= frameSlack; delay++)
            {
                double error = 0;
                for (int frame = 4000; frame < 40000; frame++)
                    for (int channel = 0; channel < 2; channel++)
                        error = Math.Max(error, Math.Abs(audio[(frame + delay) * 2 + channel] - tone[frame * 2 + channel]));
                best = Math.Min(best, error);
            }
            Assert.True(best < tolerance, format + " differs by " + best);
        }

        [Fact]
        public void WritesAndReadsBackRaw()
        {
            float[] tone = Tone();
            MemoryStream stream = Write(AudioFormat.Raw, tone);
            // 44100 frames × 2 channels × 2 bytes = 176400 = Rate × 4, so the raw output has no
            // header.
            Assert.Equal(Rate * 4, stream.Length);
            RawFileParameters parameters = (ref uint channels, ref UncompressedBitDepth bitDepth) => { channels = 2; bitDepth = UncompressedBitDepth.Signed16; return true; };
            float[] audio = Read(stream, out AudioFileInfo info, new ReaderBehaviour(new MultichannelBehaviour(), true, parameters));
            Assert.Equal(AudioFormat.Raw, info.Format);
            Assert.Equal((ulong)Rate, info.NumFrames);
            for (int sample = 0; sample < tone.Length; sample++)
                Assert.Equal(tone[sample], audio[sample], 1e-4f);

            // A stream that ends inside a sample gives only the whole frames before it.
            RawFileParameters mono = (ref uint channels, ref UncompressedBitDepth bitDepth) => { channels = 1; bitDepth = UncompressedBitDepth.Signed16; return true; };
            // Five bytes of mono 16-bit data hold two whole samples plus one stray byte, so asking
            // for 3 frames yields 2.
            AudioFile raw = AudioFileFactory.CreateAudioFile(new MemoryStream(new byte[] { 0, 64, 0, 32, 0 }), new ReaderBehaviour(new MultichannelBehaviour(), true, mono));
            audio = new float[3];
            Assert.Equal(2u, raw.Read(ref audio, 0, 3, null, out _));
        }

        [Fact]
        public unsafe void DecodesFromUnmanagedMemoryAsTheSynthsDo()
        {
            // The FLAC bytes are pinned by fixed so the pointer stays valid, and the whole Read
            // happens inside that block.
            byte[] flac = Write(AudioFormat.Flac, Tone(1), 1).ToArray();
            fixed (byte* bytes = flac)
            {
                float[] audio = Read(new UnmanagedMemoryStream(bytes, flac.Length), out AudioFileInfo info);
                Assert.Equal(1u, info.NumChannels);
                Assert.Equal((ulong)Rate, info.NumFrames);
                Assert.Equal(Tone(1)[1000], audio[1000], 1e-4f);
            }
        }

        [Fact]
        public void RefusesBadInput()
        {
            byte[] noise = new byte[4096];
            // The fixed seed gives the same noise on every run.
            new Random(1).NextBytes(noise);
            MemoryStream stream = new MemoryStream(noise);
            Assert.Equal(AudioFormat.Unknown, AudioFileReader.IdentifyFileFormat(stream, false));
            Assert.ThrowsAny<Exception>(() => new AudioFileReader(stream));
            Assert.Throws<AudioFileInvalidFormatException>(() => AudioFileReader.GetAudioFileInfoQuick(stream, false));
            // MP3 writing rejects 22050 Hz, both in this query and when an actual write is
            // attempted.
            Assert.False(AudioFileWriter.DoesAudioFormatSupportSampleRate(AudioFormat.Mp3, 22050));
            Assert.ThrowsAny<Exception>(() => Write(AudioFormat.Mp3, Tone(2, 100), setUp: info => { info.SampleRate = 22050; info.BitRate = 320000; }));
        }
    }
}
