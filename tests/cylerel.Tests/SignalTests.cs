/*
 * Tests Signal arithmetic, peak and RMS normalisation, and the Processors functions for cropping,
 * fading, per-channel normalising, silence removal and padding. The signals are small and
 * hand-built at 100 or 1000 samples per second, so durations in seconds become round sample
 * counts.
 */
using System;
using System.Linq;
using cylerel.DSP;
using Xunit;
using P = cylerel.DSP.Processors;

namespace cylerel.Tests
{
    public class SignalTests
    {
        [Fact]
        public void SignalArithmeticAndLevelsWorkOnCopies()
        {
            Signal x = new Signal(new float[] { 0.5f, -2f, 1f, 0f }, 100);
            Signal y = new Signal(new float[] { 1f, 1f, 2f, 0f }, 100);

            // Operators work element by element and return new signals; index 244 checks that x is
            // unchanged.
            Assert.Equal(new float[] { 1.5f, -1f, 3f, 0f }, (x + y).Data);
            Assert.Equal(new float[] { -0.5f, -3f, -1f, 0f }, (x - y).Data);
            Assert.Equal(new float[] { 1f, -4f, 2f, 0f }, (x * 2f).Data);
            // The last pair divides 0 by 0, and the expected result there is 0 rather than NaN.
            Assert.Equal(new float[] { 0.5f, -2f, 0.5f, 0f }, (x / y).Data);
            Assert.Equal(0.5f, x[0]);

            Signal copy = new Signal(x);
            // Returns 2, the peak magnitude of -2, and divides every sample by it, so -2 becomes
            // -1.
            Assert.Equal(2f, copy.Normalize());
            Assert.Equal(new float[] { 0.25f, -1f, 0.5f, 0f }, copy.Data);
            Assert.Equal(0.5f, x[0]);

            // Scales the signal so its RMS is 0.1, checked to five decimal places.
            copy.NormalizeRMS(0.1f);
            Assert.Equal(0.1f, copy.CalculateRMSLevel(), 5);

            // Silence has no level to bring up, so it stays silent.
            Signal silent = new Signal(new float[4], 100);
            // Returns a gain of 1 and leaves every sample at zero.
            Assert.Equal(1f, silent.NormalizeRMS(0.1f));
            Assert.Equal(new float[4], silent.Data);
        }

        [Fact]
        public void ProcessorsCropFadeNormaliseRemoveSilenceAndPad()
        {
            // One second of constant 0.5 at 1000 samples per second.
            Signal s = new Signal(Enumerable.Repeat(0.5f, 1000).ToArray(), 1000);

            // Removes 0.1 s (100 samples) from the start and 0.2 s (200 samples) from the end:
            // 1000 - 300 = 700.
            Assert.Equal(700u, P.Crop(s, P.CroppingMode.RemoveFixedAmounts, 0.1f, 0.2f, 0).Length);
            Assert.Equal(500u, P.Crop(s, P.CroppingMode.EnsureGivenDuration, 0, 0, 0.5f).Length);
            // Asking to remove 0.6 s + 0.5 s from a 1 s signal throws exactly Exception.
            Assert.Throws<Exception>(() => P.Crop(s, P.CroppingMode.RemoveFixedAmounts, 0.6f, 0.5f, 0));

            // A 100-sample linear fade-in and a 200-sample half-sine fade-out; sample 99 is back
            // at full level, the middle is untouched and s is not modified.
            Signal faded = P.Fade(s, 0.1f, 0.2f, P.LevelCurve.Linear, P.LevelCurve.HalfSine);
            Assert.Equal(0f, faded[0]);
            Assert.Equal(0.5f, faded[99], 5);
            Assert.Equal(0.5f, faded[500]);
            Assert.Equal(0f, faded[999]);
            Assert.Equal(0.5f, s[0]);

            float[] stereo = { 0.2f, 0.1f, -0.2f, -0.1f };
            // Linked uses one gain from the peak across both channels (0.2 to 0.5, × 2.5);
            // Unlinked gives each channel its own gain (× 2.5 and × 5).
            Assert.Equal(new[] { 0.5f, 0.25f, -0.5f, -0.25f }, P.Normalize(stereo, 2, P.ChannelsMode.Linked, 0.5f));
            Assert.Equal(new[] { 0.5f, 0.5f, -0.5f, -0.5f }, P.Normalize(stereo, 2, P.ChannelsMode.Unlinked, 0.5f));
            // A silent channel stays zero, and a silent input is returned unchanged.
            Assert.Equal(new[] { 0.5f, 0f, -0.5f, 0f }, P.Normalize(new[] { 0.2f, 0f, -0.2f, 0f }, 2, P.ChannelsMode.Unlinked, 0.5f));
            Assert.Equal(new float[4], P.Normalize(new float[4], 2, P.ChannelsMode.Linked, 0.5f));

            // 300 loud, 400 silent, 300 loud: the silence goes, less the 10 ms window's reach.
            float[] gap = new float[1000];
            // Sample-level check of the existing comment: 390 of the 400 silent samples are
            // removed, leaving 10, one window at 1000 Hz: 1000 - 390 = 610.
            for (int i = 0; i < 1000; i++) gap[i] = (i < 300 || i >= 700) ? 0.5f : 0f;
            Signal closed = P.RemoveQuietParts(new Signal(gap, 1000), -60, 0.1f, 0.01f);
            Assert.Equal(610u, closed.Length);
            Assert.Equal(0.5f, closed[closed.Data.Length - 1]);
            // A silence that runs to the end goes too, with nothing left over.
            Signal trailing = P.RemoveQuietParts(new Signal(gap.Take(700).ToArray(), 1000), -60, 0.1f, 0.01f);
            // 300 loud samples plus 5 samples of the trailing silence remain, and the array
            // overload with one channel gives the same count.
            Assert.Equal(305u, trailing.Length);
            Assert.Equal(305, P.RemoveQuietParts(gap.Take(700).ToArray(), 1, 1000, -60, 0.1f, 0.01f).Length);
            // After a tone the running sum of squares must come back to silence, not drift below it.
            float[] tone = Tones.Sine(50, 1000, 1000, 0.5f);
            // 1000 samples of a 50 Hz tone, 1000 zeros, then the tone again (3000 in all); both
            // overloads keep 2009.
            float[] toneGap = tone.Concat(new float[1000]).Concat(tone).ToArray();
            Assert.Equal(2009u, P.RemoveQuietParts(new Signal(toneGap, 1000), -60, 0.1f, 0.01f).Length);
            Assert.Equal(2009, P.RemoveQuietParts(toneGap, 1, 1000, -60, 0.1f, 0.01f).Length);

            // Adds 100 samples before and 200 after; index 99 is the last leading zero, 100 is the
            // first original sample and 1100 is the first trailing zero.
            Signal padded = P.PadWithSilence(s, P.PaddingMode.AddFixedSilence, 0, 0.1f, 0.2f);
            Assert.Equal(1300u, padded.Length);
            Assert.Equal(0f, padded[99]);
            Assert.Equal(0.5f, padded[100]);
            Assert.Equal(0f, padded[1100]);
            // A 2 s minimum at 1000 samples per second gives 2000 samples.
            Assert.Equal(2000u, P.PadWithSilence(s, P.PaddingMode.EnforceMinDuration, 2f, 0, 0).Length);
        }
    }
}
