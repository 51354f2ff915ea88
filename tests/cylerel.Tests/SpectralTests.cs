/*
 * Tests of cylerel.DSP that check results against sine tones from Tones.Sine and against values
 * the tests compute themselves. They cover spectrum bins, peaks and extents, spectrum operators,
 * spectrogram and cepstrogram frame counts, FIR and IIR responses, convolution and
 * autocorrelation, Spearman rank correlation, pitch shifting, LPC and resampling. Each fact builds
 * its own signals, and the random ones use fixed seeds so every run sees the same data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cylerel.DSP;
using Xunit;

namespace cylerel.Tests
{
    public class SpectralTests
    {
        [Fact]
        public void SpectrumOfToneHasItsPeakAndExtents()
        {
            // 8 kHz, 1024 points: 7.8125 Hz bins, so 1 kHz is bin 128 and 2 kHz bin 256.
            float[] data = Tones.Sine(1000, 8000, 1024);
            Spectrum s = new Spectrum(data) { SampleRate = 8000 };
            // A 1024-point transform gives 1024/2 + 1 = 513 bins, from DC up to the Nyquist
            // frequency.
            Assert.Equal(513, s.Magnitudes.Length);
            // The expected value is N/2 = 512 for a unit sine on an exact bin, so the magnitudes
            // are not normalised by length.
            Assert.Equal(512f, s.GetMagnitude(1000), 1);
            Assert.Equal(128, Array.IndexOf(s.Magnitudes, s.Magnitudes.Max()));

            float[] twoTones = Tones.Sine(1000, 8000, 1024);
            float[] second = Tones.Sine(2000, 8000, 1024, 0.5f);
            for (int i = 0; i < 1024; i++) twoTones[i] += second[i];
            Spectrum two = new Spectrum(twoTones) { SampleRate = 8000 };
            List<Spectrum.SpectralPeak> peaks = two.GetPeaks(10, 4000, 5, Spectrum.PeakPickingMethod.FirstPeaks);
            Assert.Equal(2, peaks.Count);
            Assert.Equal(1000f, peaks[0].frequency, 0);
            Assert.Equal(2000f, peaks[1].frequency, 0);
            // The second tone has amplitude 0.5, so its expected magnitude is 0.5 × 512 = 256.
            Assert.Equal(256f, peaks[1].magnitude, 0);
            Assert.True(peaks[0].binWidth > 0);
            // A flat top after an earlier peak moves that peak to its middle, 3.5 to 3.75 bins,
            // and as the last peak it gets its width at the end.
            Spectrum flat = new Spectrum(new[] { 0f, 1f, 0f, 3f, 3f, 0f }, new float[6]) { SampleRate = 10 };
            // Index [1] is the flat top, because the lone value at bin 1 is reported first.
            Spectrum.SpectralPeak last = flat.GetPeaks(0.5f, 5, 5, Spectrum.PeakPickingMethod.FirstPeaks)[1];
            Assert.Equal(3.75f, last.binPos, 4);
            Assert.Equal(1, last.binWidth);

            // Operators leave their operands alone.
            Spectrum doubled = s * 2f;
            // Doubling the spectrum gives 2 × 512 = 1024 at the 1 kHz bin.
            Assert.Equal(1024f, doubled.GetMagnitude(1000), 1);
            Assert.Equal(512f, s.GetMagnitude(1000), 1);
            // Division works bin by bin, so bin 128 holds 1024 / 512 = 2.
            Spectrum ratio = doubled / s;
            Assert.Equal(2f, ratio.Magnitudes[128], 3);
            Assert.Equal(1024f, doubled.Magnitudes[128], 1);
            Assert.Equal(256f, (s / 2f).Magnitudes[128], 1);
            // The ratio times s gives 2 × 512 = 1024, which checks that multiplication also works
            // bin by bin.
            Assert.Equal(1024f, (ratio * s).Magnitudes[128], 1);
            Assert.Equal(2f, ratio.Magnitudes[128], 3);
            Assert.Equal(512f, s.Magnitudes[128], 1);

            // 1 Hz bins with centres at i + 0.5 Hz: the crossings of 0.6 lie at 1 and 3.75 Hz.
            Spectrum shape = new Spectrum(new[] { 0.2f, 1f, 1f, 0.8f, 0f }, new float[5]) { SampleRate = 8 };
            // Below the peak, 0.6 lies halfway between 0.2 (centre 0.5 Hz) and 1 (centre 1.5 Hz),
            // giving 1.0 Hz. Above it, 0.6 lies a quarter of the way from 0.8 (3.5 Hz) to 0 (4.5
            // Hz), giving 3.75 Hz.
            Assert.Equal(1f, shape.GetMinExtent(0.6f), 4);
            Assert.Equal(3.75f, shape.GetMaxExtent(0.6f), 4);
        }

        [Fact]
        public void SpectrogramAndCepstrogramHaveOneFramePerHop()
        {
            float[] data = Tones.Sine(1000, 8000, 4096);
            Spectrogram sg = new Spectrogram(data, 512, 256, Window.WindowType.Hanning, 8000);
            // A hop of 256 over 4096 samples gives 4096 / 256 = 16 frames.
            Assert.Equal(16, sg.Frames.Length);
            Assert.Equal(257, sg.Frames[3].Magnitudes.Length);
            // The bins are 8000 / 512 = 15.625 Hz wide, so 1 kHz falls on bin 64.
            Assert.Equal(64, Array.IndexOf(sg.Frames[3].Magnitudes, sg.Frames[3].Magnitudes.Max()));
            // Frame 3 starts at 3 × 256 = 768 samples.
            Assert.Equal(768u, sg.Frames[3].Offset);

            Cepstrogram cg = new Cepstrogram(data, 512, 13, 0, 3900, 1, 256, Window.WindowType.Hanning, 8000);
            Assert.Equal(16, cg.Frames.Length);
            Assert.Equal(13, cg.Frames[0].Magnitudes.Length);

            // A 3 kHz tone lies in the upper bands: its cepstrum is not that of silence (all 0),
            // and a 1 kHz tone gives another one.
            float[] high = new MFCC().CalculateCoefficients(Tones.Sine(3000, 8000, 512), 20, 0, 4000, 8000, 1);
            float[] low = new MFCC().CalculateCoefficients(Tones.Sine(1000, 8000, 512), 20, 0, 4000, 8000, 1);
            Assert.Contains(high, c => Math.Abs(c) > 0.1f);
            Assert.Contains(high.Zip(low, (a, b) => a - b), d => Math.Abs(d) > 0.1f);
        }

        [Fact]
        public void FirDesignAndIirFilterHaveTheirFrequencyResponse()
        {
            FIR fir = new FIR();
            fir.Design(FIR.FIRType.LowPass, 0, 1000, 200, 60, 8000);
            float[] response = fir.GetFrequencyResponse(1024);
            Assert.Equal(513, response.Length);
            // Bin 64 of a 1024-point response at 8 kHz is 500 Hz, well inside the pass band.
            Assert.InRange(response[64], 0.98f, 1.02f);   // 500 Hz
            Assert.True(response[256] < 0.002f);         // 2 kHz, -54 dB or less

            // y[n] = 0.1 x[n] + 0.9 y[n-1], given with a0 = 2.
            IIR iir = new IIR();
            // Dividing by a0 = 2 gives b = 0.1 and a1 = -0.9, which is the recursion stated above.
            iir.BCoeffs = new[] { 0.2 };
            iir.ACoeffs = new[] { 2.0, -1.8 };
            float[] impulse = iir.GetImpulseResponse(4);
            // The impulse response runs 0.1, 0.09, 0.081, 0.0729, so sample 3 is 0.1 × 0.9³.
            Assert.Equal(0.1f * 0.729f, impulse[3], 5);
            iir.ClearHistory();
            // The gain at DC is 0.1 / (1 - 0.9) = 1.
            Assert.Equal(1f, iir.GetFrequencyResponse(256)[0], 2);
        }

        [Fact]
        public void FftConvolutionMatchesDirectAndAutocorrelationPeaksAtLagZero()
        {
            Random rnd = new Random(3);
            float[] h = Enumerable.Range(0, 7).Select(i => (float)rnd.NextDouble() - 0.5f).ToArray();
            float[] x = Enumerable.Range(0, 40).Select(i => (float)rnd.NextDouble() - 0.5f).ToArray();
            float[] direct = Convolution.Convolve(h, x);
            float[] fast = Convolution.ConvolveUsingFFT(h, x);
            // Full linear convolution has 7 + 40 - 1 = 46 samples.
            Assert.Equal(46, fast.Length);
            for (int i = 0; i < direct.Length; i++)
                Assert.Equal(direct[i], fast[i], 4);

            // Longer than 65,535 samples, with two spikes (the imaginary part of a real signal's
            // transform would show up there).
            float[] data = Enumerable.Range(0, 1 << 17).Select(i => (float)rnd.NextDouble() - 0.5f).ToArray();
            data[1] = 10;
            data[2] = -10;
            float[] acf = Correlation.ACF(ref data);
            Assert.Equal(data.Length, acf.Length);
            for (int k = 0; k < 3; k++)
            {
                double sum = 0;
                for (int j = 0; j < data.Length - k; j++) sum += data[j] * data[j + k];
                // The sum over lag k is scaled by N / (N - k). With N = 131072 and k at most 2,
                // that factor is barely above 1.
                Assert.InRange(acf[k] - sum * data.Length / (data.Length - k), -0.05, 0.05);
            }
            // The spikes make lag 0 gain 10² + 10² = 200, while their product -100 lowers lag 1.
            Assert.True(acf.Skip(1).Take(1000).All(v => v < acf[0] / 10));

            // Ranks 1 3 2 4 against 1 2 4 3; the caller's arrays stay as given.
            float[] a = { 0.5f, 3, 2, 4 }, b = { 10, 20, 40, 30 };
            // The rank differences are 0, 1, -2, 1, so Σd² = 6 and the coefficient is 1 - 6·6 /
            // (4·15) = 0.4.
            Assert.Equal(0.4f, Correlation.SpearmanCoefficent(ref a, ref b), 5);
            Assert.Equal(new[] { 0.5f, 3, 2, 4 }, a);
        }

        [Fact]
        public void PitchShiftByAnOctaveDoublesThePeak()
        {
            float[] input = Tones.Sine(250, 8000, 16384, 0.5f);
            float[] output = new float[input.Length];
            new SpectralProcessor().Process(2f, input.Length, 1024, 4, 8000, input, output);
            // The first 8192 samples are skipped. With 8192 points at 8 kHz, the bins are 8000 /
            // 8192 Hz wide and 500 Hz lands exactly on bin 512.
            Assert.Equal(500f, Tones.PeakFrequency(output.Skip(8192).ToArray(), 8000), 0);
        }

        [Fact]
        public void LpcRecoversTheCoefficientsOfAnAllPoleSignal()
        {
            // x[n] = 1.3 x[n-1] - 0.6 x[n-2] + e[n]
            Random rnd = new Random(5);
            float[] x = new float[4096];
            // The poles of z² - 1.3z + 0.6 are complex with |z|² = 0.6, so the recursion stays
            // bounded. x[0] and x[1] stay 0.
            for (int n = 2; n < x.Length; n++)
                x[n] = 1.3f * x[n - 1] - 0.6f * x[n - 2] + (float)rnd.NextDouble() - 0.5f;

            float[] b = new float[3];
            // b holds the prediction-error filter 1 - 1.3z⁻¹ + 0.6z⁻², so its leading 1 is exact
            // and the other coefficients carry negated signs.
            LPC.Analyze(x, x.Length, b, 2, LPC.StabilityCheck.MovePolesInsideUnitCircle);
            Assert.Equal(1f, b[0]);
            Assert.Equal(-1.3f, b[1], 1);
            Assert.Equal(0.6f, b[2], 1);

            float[] coefs = new float[2], residue = new float[x.Length];
            float power = 0, pitch = 0;
            // This overload returns the predictor coefficients with their recursion signs, checked
            // to one decimal.
            LPC.Analyze(x, 2, ref coefs, ref power, ref pitch, ref residue);
            Assert.Equal(1.3f, coefs[0], 1);
            Assert.Equal(-0.6f, coefs[1], 1);
        }

        [Fact]
        public void ResamplingHalvesTheRateAndKeepsTheTone()
        {
            Signal s = new Signal(Tones.Sine(1000, 44100, 8192), 44100);
            // Halving the rate should halve the 8192 samples to 4096.
            evriNia.DSP.Resampler.Resample(s, 22050, 16);
            Assert.Equal(22050f, s.SampleRate);
            Assert.Equal(4096u, s.Length);
            // The bins are 22050 / 4096 ≈ 5.38 Hz wide, so the peak is at bin 186 (about 1001 Hz)
            // and falls inside the range.
            Assert.InRange(Tones.PeakFrequency(s.Data, 22050), 990f, 1010f);
            // The first 100 samples are skipped so that start-up effects are left out, and the
            // amplitude must stay within 5% of 1.
            Assert.InRange(s.Data.Skip(100).Take(3000).Max(), 0.95f, 1.05f);
        }
    }
}
