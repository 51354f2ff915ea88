using System;
using Xunit;
using zenroVik;

namespace Synths.Tests
{
    public class ImpactsTests
    {
        const string Minimal = "<preset><patch name=\"ImpactsPatch\"/><parameters/></preset>";

        internal static StartVoiceParams Start()
        {
            StartVoiceParams p = new StartVoiceParams();
            p.StartParameters.Add("Velocity", 1.0f);
            p.StartParameters.Add("Pitch", 0.0f);
            return p;
        }

        internal static float Peak(float[] data, int from, int to)
        {
            float peak = 0;
            for (int i = from; i < to; i++)
            {
                Assert.False(float.IsNaN(data[i]) || float.IsInfinity(data[i]));
                peak = Math.Max(peak, Math.Abs(data[i]));
            }
            return peak;
        }

        [Fact]
        public void RendersTheImpactOfItsDuration()
        {
            Patch patch = SynthLoader.Load("ImpactsPatch");
            Assert.Equal("ImpactsPatch", Patch.GetSynthName(SynthLoader.Xml(Minimal)));
            Assert.True(patch.Read(SynthLoader.Xml(Minimal)));
            patch.Init();
            patch.StartVoice(0, Start());
            float[] data = patch.Render();
            Assert.Equal((int)(patch.GetPatchDuration() * Settings.SampleRate) * 2, data.Length);
            Assert.True(Peak(data, 0, data.Length) > 0.01f);
        }
    }
}
