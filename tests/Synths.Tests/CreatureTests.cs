/*
 * Exercises the creature synth patch. Read builds a preset with a 0.5 s Duration plus the caller's
 * parameters and events, reads it, initialises the patch and starts voice 0, so each test only
 * renders and inspects the result. The checks cover the rendered length against the patch duration
 * in interleaved stereo, sound on both channels, the reverb tail that stretches the duration, and
 * how many times each oscillator envelope raises its events.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;
using zenroVik;

namespace Synths.Tests
{
    public class CreatureTests
    {
        /// <summary>
        /// Parameters and events are pasted into the XML as raw fragments, so a caller must pass
        /// well-formed elements; an empty string leaves the patch defaults and no active events.
        /// </summary>
        static Patch Read(string parameters, string events = "")
        {
            Patch patch = SynthLoader.Load("CreaturePatch");
            Assert.True(patch.Read(SynthLoader.Xml("<preset><patch name=\"CreaturePatch\"/><parameters><param name=\"Duration\" value=\"0.5\"/>" +
                parameters + "</parameters><events>" + events + "</events></preset>")));
            patch.Init();
            patch.StartVoice(0, ImpactsTests.Start());
            return patch;
        }

        [Fact]
        public void RendersTheCallAndTheReverbTailForThePatchDuration()
        {
            foreach (string parameters in new[] { "", "<param name=\"Osc1 Shape\" value=\"Noise\"/><param name=\"Reverberation\" value=\"On\"/><param name=\"RoomSize\" value=\"0.5\"/>" })
            {
                Patch patch = Read(parameters);
                float[] data = patch.Render();
                // Frames come from the patch's own duration, so with reverb on they include the
                // tail; the buffer holds two interleaved samples per frame.
                int frames = (int)(patch.GetPatchDuration() * Settings.SampleRate);
                Assert.Equal(frames * 2, data.Length);
                Assert.True(ImpactsTests.Peak(data.Where((x, i) => i % 2 == 0).ToArray(), 0, frames) > 0.01f);
                Assert.True(ImpactsTests.Peak(data.Where((x, i) => i % 2 == 1).ToArray(), 0, frames) > 0.01f);
                if (parameters != "")
                {
                    // RoomSize 0.5 lengthens the 0.5 s call to 1.0 s; the tail check starts at the
                    // first interleaved sample after 0.5 s, so it looks at the reverb tail alone.
                    Assert.Equal(1.0f, patch.GetPatchDuration(), 3);
                    Assert.True(ImpactsTests.Peak(data, (int)(0.5f * Settings.SampleRate) * 2, data.Length) > 0.0001f);
                }
            }
        }

        [Fact]
        public void EachOscillatorsEnvelopeRaisesItsOwnEvents()
        {
            Patch patch = Read("<param name=\"Osc2 Amp Env\"><Segment duration=\"0.5\" level=\"0\" type=\"Linear\"/><Segment duration=\"0.5\" level=\"1\" type=\"Linear\"/><Segment duration=\"0\" level=\"0\" type=\"End\"/></param>",
                "<event name=\"osc amp env - new segment\" active=\"True\"/><event name=\"osc2 amp env - new segment\" active=\"True\"/>");
            List<string> raised = new List<string>();
            // Each raised event is recorded as object name and event name joined, matching the
            // names activated in Read, so counts can be taken per event.
            patch.PatchEvent += (sender, e) => raised.Add(e.ObjectName + " - " + e.EventName);
            patch.Render();
            Assert.Equal(3, raised.Count(name => name == "osc amp env - new segment"));
            Assert.Equal(2, raised.Count(name => name == "osc2 amp env - new segment"));
        }

        [Fact]
        public void EachEnvelopeReportsFinishedOnceDuringTheReverbTail()
        {
            // The default Osc1 envelope reaches its End segment; Osc2's segments fill the whole
            // Duration, so only its time running out in the tail ends it.
            Patch patch = Read("<param name=\"Reverberation\" value=\"On\"/><param name=\"RoomSize\" value=\"0.5\"/>" +
                "<param name=\"Osc2 Amp Env\"><Segment duration=\"0.5\" level=\"0\" type=\"Linear\"/><Segment duration=\"0.5\" level=\"1\" type=\"Linear\"/><Segment duration=\"0\" level=\"0\" type=\"End\"/></param>",
                "<event name=\"osc amp env - finished\" active=\"True\"/><event name=\"osc2 amp env - finished\" active=\"True\"/>");
            List<string> raised = new List<string>();
            patch.PatchEvent += (sender, e) => raised.Add(e.ObjectName + " - " + e.EventName);
            patch.Render();
            Assert.Equal(1, raised.Count(name => name == "osc amp env - finished"));
            Assert.Equal(1, raised.Count(name => name == "osc2 amp env - finished"));
        }
    }
}
