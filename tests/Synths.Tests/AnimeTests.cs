/*
 * Loads Analog1Patch presets built as XML, renders or processes them and checks the sound against
 * the timings set in the preset. The checks cover total length, the attack, decay, hold and
 * release phases, the note-off state of the envelopes, two patches keeping their own parameters,
 * and a lowpass filter acting on a sample source. Load reads, initialises and starts one voice at
 * tick 0, so each test begins with a playing voice. Frame turns seconds into an index in the
 * interleaved, two-values-per-frame buffers.
 */
using System;
using System.Linq;
using Xunit;
using zenroVik;

namespace Synths.Tests
{
    public class AnimeTests
    {
        // A sine blip: amp attack, decay, hold and release of 0.01, 0.1, 0.2 and 0.1 s at sustain 0.5.
        const string Blip = "<preset><patch name=\"Analog1Patch\"/><parameters>" +
            "<param name=\"Osc1 Shape\" value=\"Sine\"/><param name=\"Osc1 Level\" value=\"1\"/>" +
            "<param name=\"Amp Attack\" value=\"0.01\"/><param name=\"Amp Decay\" value=\"0.1\"/>" +
            "<param name=\"Amp Sustain\" value=\"0.5\"/><param name=\"Amp Hold\" value=\"0.2\"/>" +
            "<param name=\"Amp Release\" value=\"0.1\"/></parameters></preset>";

        static Patch Load(string preset)
        {
            Patch patch = SynthLoader.Load("Analog1Patch");
            Assert.True(patch.Read(SynthLoader.Xml(preset)));
            patch.Init();
            patch.StartVoice(0, ImpactsTests.Start());
            return patch;
        }

        static int Frame(double seconds)
        {
            // Seconds become whole frames, truncated, then are doubled for two values per frame:
            // 0.01 s at a rate of 44100 gives 441 frames and index 882.
            return (int)(seconds * Settings.SampleRate) * 2;
        }

        [Fact]
        public void RendersTheBlipAndTheVoiceFinishes()
        {
            Patch patch = Load(Blip);
            float[] data = patch.Render();
            // 0.01 + 0.1 + 0.2 + 0.1 s of attack, decay, hold and release make 0.41 s, and the
            // empty voice list shows the voice ended with its release.
            Assert.Equal((int)(0.41f * Settings.SampleRate) * 2, data.Length);
            Assert.True(ImpactsTests.Peak(data, 0, data.Length) > 0.1f);
            Assert.Empty(patch.Voices);
        }

        [Fact]
        public void TheAmpEnvelopeShapesTheOutput()
        {
            Patch patch = Load(Blip);
            // 0.6 s is longer than the 0.41 s blip, leaving a stretch after it that must stay
            // silent.
            float[] data = new float[Frame(0.6)];
            patch.Process(ref data, 2);

            // During the 10 ms attack the first 5 ms must stay below 80% of the next 5 ms.
            Assert.True(ImpactsTests.Peak(data, 0, Frame(0.005)) < 0.8f * ImpactsTests.Peak(data, Frame(0.005), Frame(0.01)));
            float top = ImpactsTests.Peak(data, Frame(0.01), Frame(0.02));
            float holdStart = ImpactsTests.Peak(data, Frame(0.12), Frame(0.13));
            float holdEnd = ImpactsTests.Peak(data, Frame(0.3), Frame(0.31));
            // The first hold window starts after the 0.11 s of attack and decay, so its level
            // against the top matches the 0.5 sustain; it must stay flat until the hold ends at
            // 0.31 s.
            Assert.InRange(holdStart / top, 0.45f, 0.55f);
            Assert.InRange(holdEnd / holdStart, 0.98f, 1.02f);
            // 0.37 s lies inside the 0.31 to 0.41 s release, so the level must already have
            // fallen.
            Assert.True(ImpactsTests.Peak(data, Frame(0.37), Frame(0.38)) < 0.8f * holdEnd);
            Assert.Equal(0f, ImpactsTests.Peak(data, Frame(0.411), data.Length));
            Assert.Empty(patch.Voices);
        }

        [Fact]
        public void NoteOffReleasesEveryEnvelope()
        {
            Patch patch = Load(Blip);
            // 50 ms of playing precede the note-off, so the voice is past its start when it is
            // stopped.
            float[] data = new float[Frame(0.05)];
            patch.Process(ref data, 2);
            patch.StopAllVoices(0, new StopVoiceParams());
            // The amp, filter 1 to 4 and modulation 1 and 2 envelopes.
            Voice voice = patch.Voices[0];
            var envelopes = voice.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Where(f => f.Name.StartsWith("m_ads")).ToList();
            // Voice fields whose names start with m_ads are the envelopes; all seven must report
            // the release state after StopAllVoices.
            Assert.Equal(7, envelopes.Count);
            foreach (var envelope in envelopes)
            {
                object value = envelope.GetValue(voice);
                Assert.Equal("ADSR_ENV_RELEASE", value.GetType().GetMethod("GetState").Invoke(value, null).ToString());
            }
        }

        [Fact]
        public void TwoPatchesPlayingAtOnceKeepTheirOwnParameters()
        {
            Patch loud = Load(Blip);
            // The same blip, with only the Osc1 level set to 0.
            Patch silent = Load(Blip.Replace("\"Osc1 Level\" value=\"1\"", "\"Osc1 Level\" value=\"0\""));
            float[] data = new float[Frame(0.1)];
            loud.Process(ref data, 2);
            silent.Process(ref data, 2);
            // Both patches write into one block; a peak of 0 after the silent patch means its
            // Process replaced the loud output instead of adding to it.
            Assert.Equal(0f, ImpactsTests.Peak(data, 0, data.Length));
            loud.Process(ref data, 2);
            // The loud patch still sounds after the silent one was loaded and processed, so
            // loading the second patch left the first one's parameters unchanged.
            Assert.True(ImpactsTests.Peak(data, 0, data.Length) > 0.1f);
        }

        static float Energy(string cutoff)
        {
            // With the oscillator muted, only the Punch1 sample reaches filter 4.
            Patch patch = Load("<preset><patch name=\"Analog1Patch\"/><parameters>" +
                "<param name=\"Osc1 Level\" value=\"0\"/><param name=\"Sample Shape\" value=\"Punch1\"/>" +
                "<param name=\"Filter4 Mode\" value=\"Lowpass12dB\"/><param name=\"Filter4 Cutoff\" value=\"" + cutoff + "\"/>" +
                "</parameters></preset>");
            float[] data = patch.Render();
            Assert.True(ImpactsTests.Peak(data, 0, data.Length) > 0.01f);
            // Energy is the sum of squared values over the whole render.
            float energy = 0;
            foreach (float x in data)
                energy += x * x;
            return energy;
        }

        [Fact]
        public void TheSamplePlaysThroughItsFilter()
        {
            float open = Energy("10000");
            float closed = Energy("100");
            // A cutoff of 100 must leave less than 80% of the energy that a cutoff of 10000 lets
            // through.
            Assert.True(closed < 0.8f * open, closed + " vs " + open);
        }
    }
}
