using System;
using Xunit;
using zenroVik;
using zenroVik.Modules;

namespace Synths.Tests
{
    public class ModulesTests
    {
        [Fact]
        public void BandLimitedNoisePassesItsBand()
        {
            // Uniform noise has power 1/3; its 200 to 1000 Hz band has about 0.024 of it.
            var noise = new BandLimitedNoise(200, 1000);
            double power = 0;
            for (int i = 0; i < Settings.SampleRate; i++)
            {
                float x = noise.Tick();
                power += x * x;
            }
            Assert.InRange(power / Settings.SampleRate, 0.01, 0.05);
        }

        [Fact]
        public void AnLfoFadesInOnceOverItsPeriods()
        {
            // A 10 Hz saw with a fade of 0.5 s (five periods) swings fully once the fade is over.
            var lfo = new LFO { Waveform = LFO.Shape.SawUp, Pol = LFO.Polarity.Positive, Pitch = 10, FadeIn = 0.5f };
            float top = 0;
            for (int i = 0; i < Settings.SampleRate; i++)
            {
                float x = lfo.Tick();
                if (i > 0.6 * Settings.SampleRate)
                    top = Math.Max(top, x);
            }
            Assert.True(top > 0.99f, top.ToString());
        }
    }
}
