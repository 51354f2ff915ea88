/*
 * Checks the magic patch's five sound groups one at a time and the Power metaparameter's effect on
 * loudness; Read switches one group on, and RenderPeak renders a read patch once and returns its
 * loudest sample.
 */
using System;
using Xunit;
using zenroVik;

namespace Synths.Tests
{
    public class MagicTests
    {
        /// <summary>
        /// Power runs over the integers 1 to 10 and its single variation maps it linearly onto
        /// FinalGain between 0 and 2.
        /// </summary>
        const string Power = "<metaparameters><metaparameter name=\"Power\" steps=\"10\" type=\"Integer\" min=\"1\" max=\"10\" default=\"5\" strings=\"\">" +
            "<variations><variation parameter=\"FinalGain\" minRange=\"0\" maxRange=\"2\" mapping=\"Linear\" enumValues=\"\"><objects/></variation></variations>" +
            "</metaparameter></metaparameters>";

        static Patch Read(string group, string meta = "")
        {
            string parameters = "<param name=\"" + group + " Switch\" value=\"On\"/>";
            // Every group gets the same 0.5 s Duration, so RenderPeak's length check holds
            // whichever group is switched on.
            foreach (string g in new[] { "Bubbles", "Elec", "Wind", "Particles", "Noise" })
                parameters += "<param name=\"" + g + " Duration\" value=\"0.5\"/>";
            Patch patch = SynthLoader.Load("MagicPatch");
            Assert.True(patch.Read(SynthLoader.Xml("<preset><patch name=\"MagicPatch\"/><parameters>" + parameters + "</parameters>" + meta + "</preset>")));
            return patch;
        }

        static float RenderPeak(Patch patch)
        {
            patch.Init();
            patch.StartVoice(0, ImpactsTests.Start());
            float[] data = patch.Render();
            Assert.Equal((int)(0.5f * Settings.SampleRate) * 2, data.Length);
            return ImpactsTests.Peak(data, 0, data.Length);
        }

        [Fact]
        public void EachGroupSoundsOnItsOwn()
        {
            foreach (string group in new[] { "Bubbles", "Elec", "Wind", "Particles", "Noise" })
                Assert.True(RenderPeak(Read(group)) > 0.001f, group);
            // "None" switches no real group on, so the render is expected to be exactly silent
            // while keeping the 0.5 s length.
            Assert.Equal(0f, RenderPeak(Read("None")));
        }

        [Fact]
        public void PowerScalesThePeak()
        {
            // Each power setting gets a freshly read patch, so the two renders share no state.
            Patch patch = Read("Noise", Power);
            patch.SetMetaParameter("Power", 2);
            float low = RenderPeak(patch);
            patch = Read("Noise", Power);
            patch.SetMetaParameter("Power", 8);
            float high = RenderPeak(patch);
            // Gain 1.6 against 0.4; the peaks of the random noise spread the ratio around 4.
            Assert.InRange(high / low, 2f, 8f);
        }
    }
}
