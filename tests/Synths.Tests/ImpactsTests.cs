/*
 * Tests the ImpactsPatch synth by reading presets spliced into XML, rendering them and checking
 * the results. The checks cover which presets are accepted, sound from both the impact and contact
 * modes for the duration the patch reports, and a finite length at damping 0 and 4. They also
 * cover Process honouring a voice's start tick, KillAllVoices silencing it, a meta parameter
 * moving each variation across its range, and a Write then Read round trip. Start and Peak are
 * shared with the other synth test classes, and RenderPatch holds the common Init, StartVoice and
 * Render sequence with its length check.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;
using zenroVik;

namespace Synths.Tests
{
    public class ImpactsTests
    {
        const string Minimal = "<preset><patch name=\"ImpactsPatch\"/><parameters/></preset>";

        internal static StartVoiceParams Start()
        {
            // Every voice in these tests starts at full velocity with no pitch offset.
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
                // Any NaN or infinite value fails the test at once, so a passing Peak also proves
                // the range is finite; an empty range gives 0.
                Assert.False(float.IsNaN(data[i]) || float.IsInfinity(data[i]));
                peak = Math.Max(peak, Math.Abs(data[i]));
            }
            return peak;
        }

        internal static float[] RenderPatch(Patch patch)
        {
            patch.Init();
            patch.StartVoice(0, Start());
            float[] data = patch.Render();
            // The render must hold two values per frame for the whole duration the patch reports.
            Assert.Equal((int)(patch.GetPatchDuration() * Settings.SampleRate) * 2, data.Length);
            return data;
        }

        static Patch Read(string parameters, string meta = "")
        {
            Patch patch = SynthLoader.Load("ImpactsPatch");
            // The meta text goes after the parameters element and inside preset; with the default
            // empty string the preset holds only parameters.
            Assert.True(patch.Read(SynthLoader.Xml("<preset><patch name=\"ImpactsPatch\"/><parameters>" + parameters + "</parameters>" + meta + "</preset>")));
            return patch;
        }

        [Fact]
        public void ReadsOnlyItsOwnWellFormedPatches()
        {
            Patch patch = SynthLoader.Load("ImpactsPatch");
            Assert.Equal("ImpactsPatch", Patch.GetSynthName(SynthLoader.Xml(Minimal)));
            Assert.True(patch.Read(SynthLoader.Xml(Minimal)));
            // A preset naming another synth, and one with no parameters element, must both be
            // refused. Dialogs.CloseAll closes any message box the failed read shows, so the call
            // can return.
            Assert.False(Dialogs.CloseAll(() => patch.Read(SynthLoader.Xml("<preset><patch name=\"FMPatch\"/><parameters/></preset>"))));
            Assert.False(Dialogs.CloseAll(() => patch.Read(SynthLoader.Xml("<preset><patch name=\"ImpactsPatch\"/></preset>"))));
        }

        [Fact]
        public void RendersTheImpactOrTheContactForItsDuration()
        {
            float[] impact = RenderPatch(Read("<param name=\"ModalLevel\" value=\"1\"/>"));
            Assert.True(Peak(impact, 0, impact.Length) > 0.01f);

            Patch contact = Read("<param name=\"ModalLevel\" value=\"1\"/><param name=\"ContactSwitch\" value=\"On\"/><param name=\"ContactDuration\" value=\"0.5\"/>");
            // With the contact switch on, the patch duration is the contact duration, here 0.5 s
            // to three decimals.
            Assert.Equal(0.5f, contact.GetPatchDuration(), 3);
            float[] data = RenderPatch(contact);
            Assert.True(Peak(data, 0, data.Length) > 0.001f);
        }

        [Fact]
        public void DampingAtTheEdgesGivesAFiniteSound()
        {
            foreach (string damping in new[] { "0", "4" })
            {
                Patch patch = Read("<param name=\"ModalLevel\" value=\"1\"/><param name=\"ModalDamping\" value=\"" + damping + "\"/>");
                // Damping is tested at 0 and at 4; the duration must stay positive and under a
                // minute, so the render is bounded.
                Assert.True(patch.GetPatchDuration() > 0 && patch.GetPatchDuration() < 60);
                float[] data = RenderPatch(patch);
                Assert.True(Peak(data, 0, data.Length) > 0.001f);
            }
        }

        [Fact]
        public void ProcessStartsAVoiceAtItsTickAndKillSilences()
        {
            Patch patch = Read("<param name=\"ModalLevel\" value=\"1\"/>");
            patch.Init();
            // The voice starts at tick 300, which is 600 values into the two-value-per-frame
            // block, so everything before index 600 must be silent.
            patch.StartVoice(300, Start());
            // 2048 values hold 1024 frames, enough to reach well past the start tick.
            float[] block = new float[2048];
            patch.Process(ref block, 2);
            Assert.Equal(0f, Peak(block, 0, 600));
            Assert.True(Peak(block, 600, block.Length) > 0.001f);

            patch.KillAllVoices();
            // After KillAllVoices the next block must be silent from its first value.
            patch.Process(ref block, 2);
            Assert.Equal(0f, Peak(block, 0, block.Length));
        }

        [Fact]
        public void VoicesStartedAtTheSameTickAllPlay()
        {
            // As for a chord: two voices asked for at one tick both start.
            Patch patch = Read("<param name=\"ModalLevel\" value=\"1\"/>");
            patch.Init();
            patch.StartVoice(300, Start());
            patch.StartVoice(300, Start());
            float[] block = new float[2048];
            patch.Process(ref block, 2);
            // Two voices requested at one tick must both be in the voice list after a block.
            Assert.Equal(2, patch.Voices.Count);
        }

        [Fact]
        public void MetaParameterStepsSpanEachVariationRange()
        {
            string meta = "<metaparameters><metaparameter name=\"Hit\" steps=\"10\" type=\"Real\" min=\"0\" max=\"1\" default=\"0\" strings=\"\"><variations>" +
                "<variation parameter=\"ModalTuning\" minRange=\"-1200\" maxRange=\"1200\" mapping=\"Exponential\" enumValues=\"\"><objects/></variation>" +
                "<variation parameter=\"ModalDamping\" minRange=\"1\" maxRange=\"3\" mapping=\"Exponential\" enumValues=\"\"><objects/></variation>" +
                "<variation parameter=\"ModalShape\" minRange=\"0\" maxRange=\"0\" mapping=\"Linear\" enumValues=\"0,2,4\"><objects/></variation>" +
                "</variations></metaparameter></metaparameters>";
            Patch patch = Read("", meta);
            Assert.Equal(MetaParameter.StepType.Real, patch.MetaParameters.Single().DisplayType);
            // Each tuple gives a step with its expected tuning, damping and shape. Step 5 of 10
            // puts both exponential variations an eighth of the way along their ranges: -1200 +
            // 0.125 × 2400 = -900 and 1 + 0.125 × 2 = 1.25. Steps 0 and 10 give the range ends,
            // and the shape is picked among the listed enum values 0, 2 and 4.
            var expected = new[] { (0, -1200f, 1f, "Plastic"), (5, 0.125f * 2400 - 1200, 1.25f, "Metal2"), (10, 1200f, 3f, "Glass1") };
            foreach (var (step, tuning, damping, shape) in expected)
            {
                patch.SetMetaParameter("Hit", step);
                Assert.Equal(tuning, (float)patch.GetParameter("ModalTuning").GetValue(patch), 2);
                Assert.Equal(damping, (float)patch.GetParameter("ModalDamping").GetValue(patch), 3);
                Assert.Equal(shape, patch.GetParameter("Mod1Shape").GetValue(patch).ToString());
            }
        }

        [Fact]
        public void WriteThenReadKeepsTheParameters()
        {
            Patch patch = Read("<param name=\"ModalTuning\" value=\"-250.5\"/><param name=\"ModalShape\" value=\"Wood1\"/><param name=\"ModalVariation\" value=\"42\"/>");
            // A temporary file takes the written preset, and a freshly loaded patch reads it back.
            string file = Path.GetTempFileName();
            Assert.True(patch.Write(file));
            Patch other = SynthLoader.Load("ImpactsPatch");
            Assert.True(other.Read(file));
            // Each value is compared patch against patch, not against the preset text.
            foreach (string name in new[] { "ModalTuning", "Mod1Shape", "ModalVariation" })
                Assert.Equal(patch.GetParameter(name).GetValue(patch), other.GetParameter(name).GetValue(other));
            File.Delete(file);
        }
    }
}
