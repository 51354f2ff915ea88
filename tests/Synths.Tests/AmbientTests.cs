/*
 * Builds ambient presets as XML strings, renders them through a freshly loaded AmbientPatch and
 * checks the audio. A lone layer must be audible, and an event panned to -1 must change only the
 * right channel. A crossfade longer than the whole sound must leave it still playing at the end.
 * The layer sample enum must line up with the recording list and with the value names of the layer
 * sample parameters. Render takes the varying values as raw strings and spliced XML, so each test
 * states only what differs from the base preset.
 */
using System;
using Xunit;
using zenroVik;

namespace Synths.Tests
{
    public class AmbientTests
    {
        /// <summary>
        /// A one-second linear segment at level 1, then the End segment, used wherever an envelope
        /// must hold a constant level of 1.
        /// </summary>
        const string Flat = "<Segment duration=\"1\" level=\"1\" type=\"Linear\"/><Segment duration=\"0\" level=\"1\" type=\"End\"/>";

        static float[] Render(string duration, string xfade, string events)
        {
            string xml = "<preset><patch name=\"AmbientPatch\"/><parameters>" +
                "<param name=\"Duration\" value=\"" + duration + "\"/>" +
                "<param name=\"L1 Sample1\" value=\"Park_Ambience1\"/>" +
                "<param name=\"L1 XFade Time\" value=\"" + xfade + "\"/>" +
                "<param name=\"L1 Amp Env\">" + Flat + "</param>" + events +
                "</parameters></preset>";
            Patch patch = SynthLoader.Load("AmbientPatch");
            Assert.True(patch.Read(SynthLoader.Xml(xml)));
            patch.Init();
            patch.StartVoice(0, ImpactsTests.Start());
            float[] data = patch.Render();
            // The buffer holds two values per frame, so a 10 s duration at a rate of 44100 would
            // give 441000 frames and 882000 values.
            Assert.Equal((int)(patch.GetPatchDuration() * Settings.SampleRate) * 2, data.Length);
            return data;
        }

        [Fact]
        public void RendersItsLayerAndAddsItsEventsPannedByThePanLaw()
        {
            float[] layer = Render("10", "0.1", "");
            Assert.True(ImpactsTests.Peak(layer, 0, layer.Length) > 0.05f);

            // At 1 event/s, 10 s hold at least one event; a pan of -1 (the range's end) is fully right.
            float[] mixed = Render("10", "0.1",
                "<param name=\"E1 Sample1\" value=\"Park_Birds1\"/>" +
                "<param name=\"E1 Rate Env\">" + Flat + "</param><param name=\"E1 Amp Env\">" + Flat + "</param>" +
                "<param name=\"E1 Pan Min\" value=\"-1\"/><param name=\"E1 Pan Max\" value=\"-1\"/>" +
                "<param name=\"E1 Amp Min\" value=\"1\"/><param name=\"E1 Pitch Min\" value=\"0\"/><param name=\"E1 Pitch Max\" value=\"0\"/>");
            // Even indexes are the left channel and odd ones the right. The comparison relies on
            // the layer part rendering identically in both calls, so the difference left over is
            // the event alone.
            float left = 0, right = 0;
            for (int i = 0; i < layer.Length; i += 2)
            {
                left = Math.Max(left, Math.Abs(mixed[i] - layer[i]));
                right = Math.Max(right, Math.Abs(mixed[i + 1] - layer[i + 1]));
            }
            Assert.Equal(0f, left);
            Assert.True(right > 0.2f);
        }

        [Fact]
        public void ACrossfadeLongerThanTheLayerKeepsPlaying()
        {
            float[] data = Render("2", "5", "");
            // The last 20000 values are the final 10000 frames of the 2 s sound; with a 5 s
            // crossfade the layer must still be sounding there.
            Assert.True(ImpactsTests.Peak(data, data.Length - 20000, data.Length) > 0.05f);
        }

        [Fact]
        public void EveryLayerRecordingHasItsNameAndListEntry()
        {
            Patch patch = SynthLoader.Load("AmbientPatch");
            Type sample = patch.GetType().Assembly.GetType("jallaTec.Ambient.LayerSample");
            // LayersSampleData is read as a static field, hence GetValue(null).
            int recordings = ((System.Collections.IList)patch.GetType().GetField("LayersSampleData").GetValue(null)).Count;
            // None, then one name per recording in load order: the last kitchen recording is the last.
            Assert.Equal(recordings, (int)Enum.Parse(sample, "Ramen_Kitchen_Ambience3"));
            // The last recording parses to the recording count and there is one more enum value
            // than recordings, so value 0 stands for no sample.
            Assert.Equal(recordings + 1, Enum.GetValues(sample).Length);
            Assert.All(patch.ParameterDefinitions.FindAll(d => d.m_group.StartsWith("Layer") && d.m_name.Contains(" Sample")), d =>
                Assert.Equal("Ramen_Kitchen_Ambience1", d.m_valueNames[(int)Enum.Parse(sample, "Ramen_Kitchen_Ambience1")]));
        }
    }
}
