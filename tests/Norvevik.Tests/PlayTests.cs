using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Norvevik.CustomControl;
using Norvevik.Data;
using Norvevik.Managing;
using Xunit;
using zenroVik;

namespace Norvevik.Tests
{
    /// <summary>
    /// Play and stop through the audio engine; the PortAudio stand-in appends what it plays to a WAV file.
    /// </summary>
    public class PlayTests
    {
        /// <summary>
        /// Counted in interleaved floats, so a block takes Block * 4 bytes, both in the played file
        /// and in the unmanaged output buffer.
        /// </summary>
        private const int Block = 4096;   // the engine's 2048 stereo frames

        [Fact]
        public void PlayDeliversTheChosenSoundsSamplesAndStopDeliversSilence()
        {
            string played = Path.Combine(Path.GetTempPath(), "norvevik-played-" + Guid.NewGuid().ToString("N") + ".wav");
            // Cleared again in the outer finally, so the variable does not outlive this test
            // within the process.
            Environment.SetEnvironmentVariable("PORTAUDIO_STANDIN_WAV", played);
            try
            {
                using (MainForm form = User.ShownMainForm())
                {
                    try
                    {
                        // Sounds of two seconds, stopped well before their end.
                        User.ChooseSound(form, 3, 3);
                        // AssertPlays renders the expected audio and takes its mark before it runs
                        // the play action.
                        AssertPlays(form, played, () => User.Click(form, User.MenuButton(form, "Play")));

                        // Choosing another sound (of another synth) stops the first.
                        User.ChooseSound(form, 1, 1);
                        AssertSilentAfter(played);
                        AssertPlays(form, played, () => User.Key(form, Keys.Space));

                        // Ctrl+click on Play stops; played again, it starts from the beginning.
                        Raise(form, new KeyEventArgs(Keys.Control | Keys.ControlKey));
                        User.Click(form, User.MenuButton(form, "Play"));
                        AssertSilentAfter(played);
                        AssertPlays(form, played, () => User.Key(form, Keys.Space));
                        User.Key(form, Keys.Control | Keys.Space);
                        AssertSilentAfter(played);
                    }
                    finally
                    {
                        // Stopped even when an assertion fails, so the stream does not go on
                        // appending to the file.
                        Program.Engine.Stop();
                    }
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("PORTAUDIO_STANDIN_WAV", null);
                File.Delete(played);
            }
        }

        [Fact]
        public void WhileRenderingTheDeviceGetsSilenceNotTheLastBlock()
        {
            // The first sound of the Fight category is loaded and started straight from its data,
            // with no form involved.
            NorvevikSound sound = TestSupport.Category("Fight").SoundDictionay.Values.First();
            var synths = new SynthManager();
            synths.RegisterSynthesizers();
            Patch patch = synths.LoadPatch(sound.Synth, sound.Data);
            patch.Init();
            var start = new StartVoiceParams();
            start.StartParameters.Add("Velocity", 1.0f);
            start.StartParameters.Add("Pitch", 0.0f);
            patch.StartVoice(0, start);
            var engine = new Engine { Patch = patch };
            var time = new PortAudioSharp.PortAudio.PaStreamCallbackTimeInfo();
            float[] played = new float[Block];
            IntPtr output = System.Runtime.InteropServices.Marshal.AllocHGlobal(Block * 4);
            try
            {
                // Up to 12 calls of Block / 2 frames each, stopping at the first block that is not
                // all zeros, since a voice may begin silent.
                for (int i = 0; i < 12 && played.Max(s => Math.Abs(s)) == 0; i++)
                {
                    engine.myPaStreamCallback(IntPtr.Zero, output, Block / 2, ref time, 0, IntPtr.Zero);
                    System.Runtime.InteropServices.Marshal.Copy(output, played, 0, Block);
                }
                Assert.True(played.Max(s => Math.Abs(s)) > 0, "nothing played");
                // The buffer still holds the last sounding block here, so only a callback that
                // writes zeros while rendering lets the maximum reach exactly 0.
                engine.Rendering = true;
                engine.myPaStreamCallback(IntPtr.Zero, output, Block / 2, ref time, 0, IntPtr.Zero);
                System.Runtime.InteropServices.Marshal.Copy(output, played, 0, Block);
                Assert.Equal(0f, played.Max(s => Math.Abs(s)));
            }
            finally
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(output);
            }
        }

        /// <summary>
        /// From the first sounding block after mark, the next blocks played equal the chosen
        /// sound's offline render, block by block, with the sliders' values.
        /// </summary>
        private static void AssertPlays(MainForm form, string played, Action play)
        {
            // Twelve blocks are rendered, enough for a late first sounding block plus the four
            // blocks that are compared.
            float[] expected = OfflineRender(form, 12);
            int mark = Samples(played).Length;
            play();
            int first = FirstSoundingBlock(expected, 0);
            float[] samples = WaitFor(played, mark + 8 * Block);
            int start = FirstSoundingBlock(samples, mark);
            Assert.True(start >= 0 && start + 4 * Block <= samples.Length, "nothing played");
            // The comparison is exact: the device must get the same floats as the offline render.
            Assert.Equal(expected.Skip(first).Take(4 * Block), samples.Skip(start).Take(4 * Block));
        }

        private static void AssertSilentAfter(string played)
        {
            // The block in flight when stopped may still sound; the later ones are silent (below
            // -80 dB: a muted reverb keeps a faint residue in its comb filters' state).
            int mark = Samples(played).Length + Block;
            float[] samples = WaitFor(played, mark + 3 * Block);
            Assert.InRange(samples.Skip(mark).Max(s => Math.Abs(s)), 0f, 1e-4f);
        }

        private static float[] OfflineRender(MainForm form, int blocks)
        {
            NorvevikSound sound = TestSupport.Field<CategoryManager>(form, "m_categoryManager").SelectedSoundData;
            var synths = new SynthManager();
            synths.RegisterSynthesizers();
            Patch patch = synths.LoadPatch(sound.Synth, sound.Data);
            foreach (NorvevikRandomRangeSlider slider in form.Controls.OfType<NorvevikRandomRangeSlider>())
            {
                // The sliders' current steps are applied as meta parameters so that the render
                // matches what the form plays.
                patch.SetMetaParameter(slider.ValueParameter.Name, slider.ValueParameter.CurrentStep);
            }
            patch.Init();
            var start = new StartVoiceParams();
            start.StartParameters.Add("Velocity", 1.0f);
            start.StartParameters.Add("Pitch", 0.0f);
            patch.StartVoice(0, start);
            var render = new List<float>();
            for (int i = 0; i < blocks; i++)
            {
                float[] block = new float[Block];
                patch.Process(ref block, 2);
                render.AddRange(block);
            }
            return render.ToArray();
        }

        private static int FirstSoundingBlock(float[] samples, int from)
        {
            for (int i = from; i < samples.Length; i++)
            {
                // Rounds down to a block start counted from from: with from 8192 and the first
                // non-zero value at 13192, it returns 12288.
                if (samples[i] != 0f) return from + (i - from) / Block * Block;
            }
            return -1;
        }

        private static float[] WaitFor(string played, int count)
        {
            float[] samples = Samples(played);
            // At most 200 polls 20 ms apart, about four seconds; the caller asserts on the length
            // it gets back.
            for (int i = 0; i < 200 && samples.Length < count; i++)
            {
                Thread.Sleep(20);
                samples = Samples(played);
            }
            return samples;
        }

        /// <summary>
        /// The float samples in the stand-in's WAV file so far, whole blocks.
        /// </summary>
        private static float[] Samples(string played)
        {
            byte[] bytes;
            // No file before the first play gives a mark of 0.
            if (!File.Exists(played)) return new float[0];
            using (var stream = new FileStream(played, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                bytes = new byte[stream.Length];
                stream.Read(bytes, 0, bytes.Length);
            }
            // The header's data size counts only the blocks written in full.
            if (bytes.Length < 44) return new float[0];
            // The data size sits at offset 40 of the 44-byte header; the smaller of it and the
            // bytes present is taken, divided by 4 bytes per float; 32768 declared and 39956
            // present gives 8192 samples.
            float[] samples = new float[Math.Min(BitConverter.ToUInt32(bytes, 40), bytes.Length - 44) / 4];
            Buffer.BlockCopy(bytes, 44, samples, 0, samples.Length * 4);
            return samples;
        }

        private static void Raise(Control control, KeyEventArgs args)
        {
            typeof(Control).GetMethod("OnKeyDown", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(control, new object[] { args });
        }
    }
}
