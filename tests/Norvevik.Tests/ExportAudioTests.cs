using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using cylerel.Io;
using Norvevik.Data;
using Norvevik.Managing;
using Xunit;
using zenroVik;

namespace Norvevik.Tests
{
    /// <summary>
    /// Export audio (the six formats, variations) and export to the sound editor, driven through the
    /// program's menu events on the loaded main form with a sound chosen.
    /// </summary>
    public class ExportAudioTests : IDisposable
    {
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "norvevik-export-" + Guid.NewGuid().ToString("N"));
        private readonly MainForm m_form;

        public ExportAudioTests()
        {
            Directory.CreateDirectory(m_folder);
            m_form = WithSoundChosen();
        }

        public void Dispose()
        {
            Program.Engine.Stop();
            m_form.Dispose();
            Program.Settings = new Settings();
            Directory.Delete(m_folder, true);
        }

        [Fact]
        public void EachFormatReadsBackAsNormalisedStereoOfThePatchDuration()
        {
            Program.Settings.NumVariations = 1;
            foreach (string ext in new[] { ".wav", ".aif", ".aiff", ".flac", ".mp3", ".ogg", ".raw" })
            {
                string file = Path.Combine(m_folder, "sound" + ext);
                Saving(m_form, file, () => Menu(m_form, "ExportAudio"));

                // The duration of the patch with the sliders' values, which the export sets.
                uint frames = (uint)(TestSupport.Field<Patch>(m_form, "m_patch").GetPatchDuration() * 44100);
                float[] audio = Read(file, out AudioFileInfo info);
                Assert.Equal(2u, info.NumChannels);
                if (ext != ".raw") Assert.Equal(44100, (int)info.SampleRate);
                Assert.Equal(frames, info.NumFrames);
                // Normalised: the peak is 1, within what the 16-bit and the lossy encodings keep.
                Assert.Equal(1f, audio.Max(s => Math.Abs(s)), ext == ".mp3" || ext == ".ogg" ? 1 : 3);
                byte[] bytes = File.ReadAllBytes(file);
                if (ext == ".mp3")
                {
                    // Joint stereo at a constant 320 kbit/s: the frame header's bit-rate index 14 and
                    // mode 1, and the size of that rate.
                    Assert.Equal(new byte[] { 0xFF, 0xFB, 14, 1 }, new[] { bytes[0], bytes[1], (byte)(bytes[2] >> 4), (byte)(bytes[3] >> 6) });
                    Assert.InRange(bytes.Length, frames / 44100.0 * 40000, frames / 44100.0 * 40000 + 4000);
                }
                if (ext == ".ogg")
                {
                    // The nominal bit rate in the Vorbis identification header.
                    int header = System.Text.Encoding.ASCII.GetString(bytes).IndexOf("\u0001vorbis");
                    Assert.Equal(160000, BitConverter.ToInt32(bytes, header + 20));
                }
            }
        }

        [Fact]
        public void VariationsWithRandomOnAreNumberedFilesThatDifferUnlessKeptForGameExport()
        {
            Program.Settings.NumVariations = 3;
            Program.Settings.VariationsForGameExportOnly = false;
            Key(m_form, Keys.Control | Keys.F);   // random ranges over the whole sliders
            Key(m_form, Keys.Control | Keys.R);   // random on
            Saving(m_form, Path.Combine(m_folder, "hit.wav"), () => Menu(m_form, "ExportAudio"));

            Assert.Equal(new[] { "hit_01.wav", "hit_02.wav", "hit_03.wav" }, Directory.GetFiles(m_folder).Select(Path.GetFileName).OrderBy(n => n));
            var files = Enumerable.Range(1, 3).Select(i => File.ReadAllBytes(Path.Combine(m_folder, "hit_0" + i + ".wav"))).ToList();
            Assert.False(files[0].SequenceEqual(files[1]) || files[1].SequenceEqual(files[2]) || files[0].SequenceEqual(files[2]));

            // Variations kept for game export: one file under the name given.
            Program.Settings.VariationsForGameExportOnly = true;
            Saving(m_form, Path.Combine(m_folder, "one.wav"), () => Menu(m_form, "ExportAudio"));
            Assert.Equal(4, Directory.GetFiles(m_folder).Length);
            Assert.True(File.Exists(Path.Combine(m_folder, "one.wav")));
        }

        [Fact]
        public void ExportSoftStartsTheEditorWithAWavAndRefusesWithoutOne()
        {
            var shown = new List<string>();
            Program.Settings.SampleEditor = "";
            TestSupport.Answering(() => { Menu(m_form, "ExportSoft"); return 0; }, shown);
            Program.Settings.SampleEditor = Path.Combine(m_folder, "missing-editor");
            TestSupport.Answering(() => { Menu(m_form, "ExportSoft"); return 0; }, shown);
            Assert.Equal(2, shown.Count);
            Assert.Contains("サウンドエディタを指定してください", shown[0]);
            Assert.Contains("サウンドエディタが見つかりませんでした", shown[1]);

            string record = Path.Combine(m_folder, "editor-args.txt");
            Program.Settings.SampleEditor = RecordingScript(m_folder, record);
            TestSupport.Answering(() => { Menu(m_form, "ExportSoft"); return 0; }, shown);
            Assert.Equal(2, shown.Count);
            string wav = WaitForLine(record);
            Assert.Equal(PatchInfo.GetDefaultNameFileName() + ".wav", Path.GetFileName(wav));
            Read(wav, out AudioFileInfo info);
            Assert.Equal(AudioFormat.Wave, info.Format);
            Assert.Equal(2u, info.NumChannels);
        }

        /// <summary>
        /// The loaded main form with the first sound of the first category chosen by a click on its
        /// slot of the click mask.
        /// </summary>
        internal static MainForm WithSoundChosen()
        {
            MainForm form = TestSupport.LoadedMainForm();
            // Shown while the sound is chosen, as its sliders set themselves up when shown; its load
            // has run and the licence step of Shown stays out. Hidden again, as the dialogs of the
            // jobs repaint a shown owner (slider panels) through X11 pixmaps that fail under Xvfb.
            form.Load -= Handler(form, "MainForm_Load");
            form.Shown -= Handler(form, "MainForm_Shown");
            form.Show();
            var mask = TestSupport.Field<ClickableManager>(form, "m_clickableManager");
            for (int y = 0; y < form.Height; y += 4)
            {
                for (int x = 0; x < form.Width; x += 4)
                {
                    mask.GetMaskColorOfPoint(x, y);
                    if (mask.MaskColor == Constants.MaskColor.Green && mask.Number == 1)
                    {
                        Invoke(form, "MainForm_MouseMove", new MouseEventArgs(MouseButtons.None, 0, x, y, 0));
                        Invoke(form, "MainForm_MouseClick", new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
                        Assert.NotEmpty(form.Controls);
                        form.Hide();
                        return form;
                    }
                }
            }
            throw new InvalidOperationException("no sound slot in the click mask");
        }

        /// <summary>
        /// Runs a menu event as a click on its button does (SystemMenuManager.ProcessSystemEvent).
        /// </summary>
        internal static void Menu(MainForm form, string name)
        {
            var menu = TestSupport.Field<SystemMenuManager>(form, "m_systemMenuManager");
            typeof(SystemMenuManager).GetMethod("ProcessSystemEvent", BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(string) }, null).Invoke(menu, new object[] { name });
        }

        private static EventHandler Handler(MainForm form, string name)
        {
            return (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), form, name);
        }

        internal static void Key(MainForm form, Keys keys)
        {
            Invoke(form, "MainForm_KeyUp", new KeyEventArgs(keys));
        }

        private static void Invoke(MainForm form, string handler, EventArgs e)
        {
            typeof(MainForm).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { form, e });
        }

        /// <summary>
        /// Runs an action that shows the program's save dialog: the file name is typed into the
        /// dialog's name box and its Save button is pressed.
        /// </summary>
        internal static void Saving(MainForm form, string fileName, Action action)
        {
            var dialog = TestSupport.Field<FileDialog>(form, "m_saveFileDialog");
            Modal(action, f => Type(dialog, fileName));
        }

        /// <summary>
        /// Types a file name into a file dialog that is shown, and presses its Open/Save button (the
        /// dialog's own controls under Mono).
        /// </summary>
        internal static void Type(FileDialog dialog, string fileName)
        {
            ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog)).Text = fileName;
            ((Button)typeof(FileDialog).GetField("openSaveButton", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog)).PerformClick();
        }

        /// <summary>
        /// Runs an action that shows modal windows: each newly topmost modal window gets the next
        /// step (posted to the window, so a step may open another modal window); returns their
        /// texts.
        /// </summary>
        internal static List<string> Modal(Action action, params Action<Form>[] steps)
        {
            var shown = new List<string>();
            int next = 0;
            Form last = null, seen = null;
            using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
                    // A window counts once it stays on top for two ticks, so the one under a dialog
                    // that closes just before the next opens is not taken for a new window.
                    if (top != seen)
                    {
                        seen = top;
                        return;
                    }
                    if (top == null || top == last) return;
                    last = top;
                    shown.Add(top.Text + ": " + string.Join(" ", Labels(top)));
                    // A window that no step expects is closed (the test then fails on the count).
                    Action<Form> step = next < steps.Length ? steps[next] : f => f.Close();
                    next++;
                    top.BeginInvoke(new Action(() => step(top)));
                };
                timer.Start();
                action();
            }
            Assert.True(steps.Length == next, next + " windows: " + string.Join(" | ", shown));
            return shown;
        }

        private static IEnumerable<string> Labels(Control control)
        {
            foreach (Control child in control.Controls)
            {
                if (child is Label && child.Text != "") yield return child.Text;
                foreach (string text in Labels(child)) yield return text;
            }
        }

        internal static float[] Read(string file, out AudioFileInfo info)
        {
            RawFileParameters parameters = (ref uint channels, ref UncompressedBitDepth bitDepth) => { channels = 2; bitDepth = UncompressedBitDepth.Signed16; return true; };
            using (var stream = File.OpenRead(file))
            using (var reader = new AudioFileReader(stream, new ReaderBehaviour(new MultichannelBehaviour(), true, parameters)))
            {
                info = reader.FileInfo;
                float[] audio = new float[info.NumFrames * info.NumChannels];
                reader.Read(ref audio, 0, (uint)info.NumFrames, null, out bool cancelled);
                return audio;
            }
        }

        /// <summary>
        /// A small editor: a shell script that appends its first argument to record.
        /// </summary>
        internal static string RecordingScript(string folder, string record)
        {
            string script = Path.Combine(folder, "record.sh");
            File.WriteAllText(script, "#!/bin/sh\necho \"$1\" >> \"" + record + "\"\n");
            Process.Start("chmod", "+x \"" + script + "\"").WaitForExit();
            return script;
        }

        internal static string WaitForLine(string record)
        {
            for (int i = 0; i < 100 && !File.Exists(record); i++) Thread.Sleep(100);
            return File.ReadAllLines(record).First();
        }
    }
}
