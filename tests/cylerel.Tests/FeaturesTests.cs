/*
 * Checks four analysis types against small inputs whose answers can be worked out by hand. These
 * are envelope interpolation and normalization, mode ordering, frequency-track sorting, averaging
 * and smoothing, and the per-block minimum and maximum of a signal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using EP = cylerel.Envelope.EnvelopePoint;

namespace cylerel.Tests
{
    public class FeaturesTests
    {
        [Fact]
        public void EnvelopeModesFrequencyTrackAndSignalPeaksDescribeAKnownSignal()
        {
            Envelope envelope = new Envelope(new List<EP> { new EP(0, 0), new EP(2, 4), new EP(4, -2) });
            // Amplitude is interpolated linearly between points. At 1 it is halfway from 0 to 4,
            // giving 2; at 3 it is halfway from 4 to -2, giving 1. Past the last point it is 0.
            Assert.Equal(2f, envelope.GetAmplitude(1));
            Assert.Equal(1f, envelope.GetAmplitude(3));
            Assert.Equal(0f, envelope.GetAmplitude(5));
            // Offsets are divided by the last offset, 4, and amplitudes by the largest magnitude,
            // 4. So offset 2 becomes 0.5 and amplitude -2 becomes -0.5.
            envelope.Normalize();
            Assert.Equal(0.5f, envelope.Points[1].Offset);
            Assert.Equal(-0.5f, envelope.Points[2].Amplitude);
            Assert.Throws<Exception>(() => new Envelope(new List<EP> { new EP(0, 0), new EP(0, 1) }));

            List<Mode> modes = new List<Mode> { new Mode(100, 0.1f, 0.2f), new Mode(200, 0.1f, 0.9f), new Mode(300, 0.1f, 0.5f) };
            // Modes sort by the third constructor value, largest first: 0.9, 0.5, 0.2.
            modes.Sort();
            Assert.Equal(new[] { 200f, 300f, 100f }, modes.ConvertAll(m => m.Frequency));

            FrequencyTrack track = new FrequencyTrack();
            track.AddPoint(2, 300, 1, 10);
            track.AddPoint(0, 100, 1, 10);
            track.AddPoint(1, 200, 1, 10);
            track.AddPoint(3, 400, 1, 10);
            Assert.Equal(new[] { 100f, 200f, 300f, 400f }, new[] { 0, 1, 2, 3 }.Select(i => track.GetPoint(i).Frequency));
            Assert.Equal(250f, track.AverageFreq);
            // 1.5 lies between frames 1 and 2, and the tie resolves to 2.
            Assert.Equal(2, track.GetClosestFrame(1.5f));
            track.SmoothFrequencies(3);
            // Each frequency becomes the mean of itself and up to two earlier points: (100+200)/2
            // = 150 and (200+300+400)/3 = 300.
            Assert.Equal(new[] { 100f, 150f, 200f, 300f }, new[] { 0, 1, 2, 3 }.Select(i => track.GetPoint(i).Frequency));

            float[] data = new float[100];
            for (int i = 0; i < 100; i++) data[i] = (i % 10) / 10f - (i / 50) * 2;
            // The 100 samples form four blocks of 25. Samples 50 on are shifted by -2, which gives
            // the last two blocks a range of -2 to -1.1.
            SignalPeaks peaks = new SignalPeaks(new Signal(data, 100), 4);
            Assert.Equal(new[] { 0f, 0f, -2f, -2f }, peaks.Min);
            Assert.Equal(new[] { 0.9f, 0.9f, -1.1f, -1.1f }, peaks.Max);

            // 1000 samples over 300 peaks: the last peak holds samples 996 to 999 (values 997 to 1000).
            peaks = new SignalPeaks(new Signal(Enumerable.Range(1, 1000).Select(i => (float)i).ToArray(), 100), 300);
            Assert.Equal(997f, peaks.Min[299]);
            Assert.Equal(1000f, peaks.Max[299]);
        }
    }
}
