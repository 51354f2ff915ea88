/*
 * Renders the FM patch with reverb off and on and checks duration, buffer length and the tail,
 * then randomizes one amplitude envelope and checks that its activated event is still raised.
 */
using System.Collections.Generic;
using Xunit;
using zenroVik;

namespace Synths.Tests
{
    public class FMTests
    {
        [Fact]
        public void RendersAndReverberationAddsARingingRoomSizeTail()
        {
            foreach (string reverb in new[] { "Off", "On" })
            {
                Patch patch = SynthLoader.Load("FMPatch");
                Assert.True(patch.Read(SynthLoader.Xml("<preset><patch name=\"FMPatch\"/><parameters><param name=\"Duration\" value=\"0.5\"/>" +
                    "<param name=\"Reverberation\" value=\"" + reverb + "\"/><param name=\"RoomSize\" value=\"0.5\"/></parameters></preset>")));
                patch.Init();
                patch.StartVoice(0, ImpactsTests.Start());
                float[] data = patch.Render();
                int frames = (int)(0.5f * Settings.SampleRate);
                // With RoomSize 0.5, reverb lengthens the 0.5 s patch to 1.0 s; the buffer is that
                // duration in frames times two interleaved channels.
                Assert.Equal(reverb == "On" ? 1.0f : 0.5f, patch.GetPatchDuration(), 3);
                Assert.Equal((int)(patch.GetPatchDuration() * Settings.SampleRate) * 2, data.Length);
                Assert.True(ImpactsTests.Peak(data, 0, frames * 2) > 0.01f);
                if (reverb == "On")
                    Assert.True(ImpactsTests.Peak(data, frames * 2, data.Length) > 0.0001f);
            }
        }

        [Fact]
        public void ARandomizedEnvelopeRaisesItsEvents()
        {
            Patch patch = SynthLoader.Load("FMPatch");
            // No preset is read here, so apart from the randomized Osc1 envelope the patch renders
            // with its defaults.
            patch.Randomize(new List<string> { "Osc1 Amp Env" }, 1);
            Assert.True(patch.ActivateEvent("osc1 amp env - new segment", true));
            List<string> raised = new List<string>();
            // The handler is attached before Render, during which the events are raised.
            patch.PatchEvent += (sender, e) => raised.Add(e.ObjectName + " - " + e.EventName);
            patch.Init();
            patch.StartVoice(0, ImpactsTests.Start());
            patch.Render();
            Assert.Contains("osc1 amp env - new segment", raised);
        }
    }
}
