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
    }
}
