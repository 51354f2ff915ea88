/*
 * Renders two seconds of footsteps on a fixed half-second grid and checks that each step sounds,
 * each period ends in silence and no voice is left afterwards.
 */
using Xunit;
using zenroVik;

namespace Synths.Tests
{
    public class FootstepsTests
    {
        [Fact]
        public void WalksAtTheSetRateAndFinishes()
        {
            // Zero rate variation and a zero pitch range keep every step at the same place in each
            // period.
            Patch patch = SynthLoader.Load("FootstepsPatch");
            Assert.True(patch.Read(SynthLoader.Xml("<preset><patch name=\"FootstepsPatch\"/><parameters>" +
                "<param name=\"Surface\" value=\"Wood\"/><param name=\"Duration\" value=\"2\"/>" +
                "<param name=\"Rate\" value=\"0.5\"/><param name=\"Rate Variation\" value=\"0\"/>" +
                "<param name=\"Pitch Min\" value=\"0\"/><param name=\"Pitch Max\" value=\"0\"/>" +
                "</parameters></preset>")));
            patch.Init();
            patch.StartVoice(0, ImpactsTests.Start());
            float[] data = patch.Render();
            Assert.Equal((int)(2 * Settings.SampleRate) * 2, data.Length);

            // A heel and a toe (0.2 s) start every 0.5 s; the rest of each period is silent.
            int period = (int)Settings.SampleRate; // 0.5 s of stereo frames
            for (int step = 0; step < 4; step++)
            {
                Assert.True(ImpactsTests.Peak(data, step * period, step * period + 100) > 0.01f);
                // The silent check runs from a quarter second into each period, after the 0.2 s
                // heel and toe, and demands exact zeros.
                Assert.Equal(0f, ImpactsTests.Peak(data, step * period + period / 2, (step + 1) * period));
            }
            Assert.Empty(patch.Voices);
        }
    }
}
