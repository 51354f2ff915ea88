using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Norvevik.Forms;
using Norvevik.Managing;
using Xunit;

namespace Norvevik.Tests
{
    /// <summary>
    /// Settings, About, Minimize, dragging and Exit, driven through the main form's mouse and key
    /// handlers as a user drives them; the settings live in the registry (files under ~/.mono).
    /// </summary>
    public class SettingsTests
    {
        [Fact]
        public void SettingsOkStoresEveryValueInForceAtOnceAndAfterARestartAndCancelChangesNothing()
        {
            var before = new Settings();
            // The values stored before the test, written back in finally so the user's settings
            // survive it.
            before.Read();
            string folder = Path.Combine(Path.GetTempPath(), "norvevik-settings-" + Guid.NewGuid().ToString("N"));
            string project = Path.Combine(folder, "FMODProject");
            Directory.CreateDirectory(project);
            MainForm form = TestSupport.LoadedMainForm();
            try
            {
                var shown = new List<string>();
                var hidden = new List<string>();
                decimal variationsShown = 0;
                Answer(() => Click(form, MenuButton(form, "Setting")), shown, dialog =>
                {
                    // Every setting is shown: each field lies inside the visible part of its panel.
                    foreach (string name in new[] { "m_cmbDefaultExporter", "m_txtADX2Executable", "m_txtFMODExecutable", "m_txtWwiseExecutable", "m_txtGameMakerExecutable", "m_txtUnityProjects", "m_txtSampleEditor", "m_txtDefaultSoundFolder", "m_txtDefaultAudioFilesFolder", "m_numNumVariations", "m_chkVariationsForGameExportOnly", "m_chkAnimationEnabled" })
                    {
                        Control field = Value<Control>(dialog, name);
                        // Bounds are in the parent's client coordinates, so a field outside the
                        // client rectangle can't be seen without scrolling.
                        if (!field.Parent.ClientRectangle.Contains(field.Bounds)) hidden.Add(name);
                    }
                    // Read before anything changes, to compare with the stored count at the
                    // assertion on variationsShown.
                    variationsShown = Value<NumericUpDown>(dialog, "m_numNumVariations").Value;
                    Value<ComboBox>(dialog, "m_cmbDefaultExporter").SelectedItem = "FMOD";
                    foreach (string name in new[] { "ADX2Executable", "FMODExecutable", "WwiseExecutable", "GameMakerExecutable", "UnityProjects", "SampleEditor" })
                        Value<TextBox>(dialog, "m_txt" + name).Text = Path.Combine(folder, name);
                    Value<TextBox>(dialog, "m_txtDefaultSoundFolder").Text = folder;
                    Value<TextBox>(dialog, "m_txtDefaultAudioFilesFolder").Text = project;
                    Value<NumericUpDown>(dialog, "m_numNumVariations").Value = 3;
                    Value<CheckBox>(dialog, "m_chkVariationsForGameExportOnly").Checked = false;
                    Value<CheckBox>(dialog, "m_chkAnimationEnabled").Checked = false;
                    return "m_btnOk";
                });
                Assert.Equal(new[] { "設定" }, shown);
                Assert.Empty(hidden);
                // NumericUpDown holds a decimal and NumVariations a uint, hence the cast.
                Assert.Equal((decimal)before.NumVariations, variationsShown);

                var restarted = new Settings();
                restarted.Read();
                // Both the settings in force and a copy read back from the registry.
                foreach (Settings settings in new[] { Program.Settings, restarted })
                {
                    Assert.Equal(Settings.Exporter.FMOD, settings.DefaultExporter);
                    Assert.Equal(Path.Combine(folder, "ADX2Executable"), settings.ADX2Executable);
                    Assert.Equal(Path.Combine(folder, "FMODExecutable"), settings.FMODExecutable);
                    Assert.Equal(Path.Combine(folder, "WwiseExecutable"), settings.WwiseExecutable);
                    Assert.Equal(Path.Combine(folder, "GameMakerExecutable"), settings.GameMakerExecutable);
                    Assert.Equal(Path.Combine(folder, "UnityProjects"), settings.UnityProjects);
                    Assert.Equal(Path.Combine(folder, "SampleEditor"), settings.SampleEditor);
                    Assert.Equal(folder, settings.DefaultSoundFolder);
                    Assert.Equal(project, settings.DefaultAudioFilesFolder);
                    Assert.Equal(3u, settings.NumVariations);
                    Assert.False(settings.VariationsForGameExportOnly);
                    Assert.False(settings.AnimationEnabled);
                }
                // The default sound folder also becomes the form's last open folder.
                Assert.Equal(folder, TestSupport.Field<string>(form, "m_lastOpenSoundFolder"));

                // In force at once: playing draws no animation, and the game export goes to FMOD
                // with three variations.
                Click(form, MaskPoint(form, Constants.MaskColor.Green, 1));
                Click(form, MenuButton(form, "Play"));
                // Animation is off, so playing leaves the animation timer stopped.
                Assert.False(TestSupport.Field<Timer>(TestSupport.Field<AnimationManager>(form, "m_animationManager"), "m_animationTimer").Enabled);
                shown.Clear();
                Answer(() => Click(form, MenuButton(form, "ExportGame")), shown, dialog =>
                {
                    Value<TextBox>(dialog, "m_txtProject").Text = project;
                    return "m_btnOk";
                });
                Assert.Equal(new[] { "FMOD エクスポート" }, shown);
                // Three variations, so three WAV files.
                Assert.Equal(3, Directory.GetFiles(project, "*.wav").Length);

                // Cancel keeps the values, in the program and in the registry.
                Answer(() => Click(form, MenuButton(form, "Setting")), shown, dialog =>
                {
                    Value<NumericUpDown>(dialog, "m_numNumVariations").Value = 7;
                    Value<CheckBox>(dialog, "m_chkAnimationEnabled").Checked = true;
                    return "m_btnCancel";
                });
                restarted.Read();
                Assert.Equal(3u, Program.Settings.NumVariations);
                Assert.Equal(3u, restarted.NumVariations);
                Assert.False(Program.Settings.AnimationEnabled);
                Assert.False(restarted.AnimationEnabled);

                // Without a stored exporter the one in force stays, and the other values are read.
                using (RegistryKey paths = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Cylerel\DSP Anime\Settings\Paths", true))
                    paths.DeleteValue("DefaultExporter");
                // Set to 7 in memory so that reading 3 back proves the other values were read,
                // while the exporter keeps the FMOD in force.
                restarted.NumVariations = 7;
                restarted.Read();
                Assert.Equal(Settings.Exporter.FMOD, restarted.DefaultExporter);
                Assert.Equal(3u, restarted.NumVariations);
            }
            finally
            {
                Program.Engine.Stop();
                form.Dispose();
                // Restores the registry and then the shared settings, even when an assertion
                // failed.
                before.Write();
                Program.Settings = before;
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void AboutMinimizeDragAndExitAnsweredNoThenYesSavesThePosition()
        {
            var before = new Settings();
            before.Read();
            MainForm form = TestSupport.LoadedMainForm();
            try
            {
                var shown = new List<string>();
                TestSupport.Answering(() => Click(form, MenuButton(form, "Cylerel")), shown);
                Assert.Single(shown);
                Assert.StartsWith("DSP Anime について: DSP Anime", shown[0]);

                Click(form, MenuButton(form, "Minimize"));
                Assert.Equal(FormWindowState.Minimized, form.WindowState);
                // Back to Normal so that the window's location and the drag below count.
                form.WindowState = FormWindowState.Normal;

                // Dragging on the empty background moves the window; dragging on a category doesn't.
                Point empty = MaskPoint(form, Constants.MaskColor.None, 0);
                Point start = form.Location;
                Drag(form, empty, 30, 20);
                Assert.Equal(new Point(start.X + 30, start.Y + 20), form.Location);
                Drag(form, MaskPoint(form, Constants.MaskColor.Red, 1), 30, 20);
                Assert.Equal(new Point(start.X + 30, start.Y + 20), form.Location);

                shown.Clear();
                TestSupport.Answering(() => Click(form, MenuButton(form, "Exit")), shown, DialogResult.No);
                Assert.Equal(new[] { "終了確認: DSP Animeを終了しますか?" }, shown);
                Assert.False(form.IsDisposed);

                // Escape asks the same question; Yes closes and disposes the form, adding one more
                // message.
                TestSupport.Answering(() => Handler(form, "MainForm_KeyUp", new KeyEventArgs(Keys.Escape)), shown, DialogResult.Yes);
                Assert.Equal(2, shown.Count);
                Assert.True(form.IsDisposed);
                var restarted = new Settings();
                restarted.Read();
                Assert.True(restarted.HasLastPosition);
                // The moved location with the form's 1024×640 size.
                Assert.Equal(new Rectangle(start.X + 30, start.Y + 20, 1024, 640), restarted.LastPosition);
                Assert.False(restarted.WasMinimized);
                // A new form opens where the last one was closed.
                using (MainForm next = TestSupport.LoadedMainForm())
                {
                    Assert.Equal(new Point(start.X + 30, start.Y + 20), next.Location);
                }
            }
            finally
            {
                Program.Engine.Stop();
                form.Dispose();
                before.Write();
                Program.Settings = before;
            }
        }

        /// <summary>
        /// Runs an action that shows the program's dialogs: each dialog's title is recorded, fill
        /// sets its fields and names the button to press.
        /// </summary>
        private static void Answer(Action action, List<string> shown, Func<Form, string> fill)
        {
            // The timer ticks every 100 ms while a dialog stays open, so each dialog is answered
            // only once.
            var answered = new HashSet<Form>();
            Exception failure = null;
            // A Forms timer ticks on the UI thread inside the modal loop that the action blocks
            // in.
            using (var timer = new Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    // ToList first, because pressing a button closes the dialog and changes
                    // OpenForms during the loop.
                    foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f is DropShadowForm && answered.Add(f)).ToList())
                    {
                        shown.Add(dialog.Text);
                        try
                        {
                            ((Button)dialog.Controls.Find(fill(dialog), true).Single()).PerformClick();
                        }
                        catch (Exception ex)
                        {
                            // An exception thrown inside Tick would be lost in the message loop.
                            // It is kept, and the dialog is cancelled so that the action returns.
                            failure = ex;
                            dialog.DialogResult = DialogResult.Cancel;
                        }
                    }
                };
                timer.Start();
                action();
            }
            // Rethrown on the test thread once the dialogs are closed.
            if (failure != null) throw failure;
        }

        private static T Value<T>(Form dialog, string name) where T : Control
        {
            return (T)dialog.Controls.Find(name, true).Single();
        }

        private static object Handler(MainForm form, string name, EventArgs args)
        {
            // The handlers are private instance methods taking (sender, args); the form is passed
            // as sender.
            return typeof(MainForm).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { form, args });
        }

        private static object Click(MainForm form, Point point)
        {
            // Down, Click and Up in the order a real left click raises them.
            var args = new MouseEventArgs(MouseButtons.Left, 1, point.X, point.Y, 0);
            Handler(form, "MainForm_MouseDown", args);
            Handler(form, "MainForm_MouseClick", args);
            return Handler(form, "MainForm_MouseUp", args);
        }

        private static void Drag(MainForm form, Point from, int dx, int dy)
        {
            Handler(form, "MainForm_MouseDown", new MouseEventArgs(MouseButtons.Left, 1, from.X, from.Y, 0));
            // A single move with no clicks, then the release at the end point.
            Handler(form, "MainForm_MouseMove", new MouseEventArgs(MouseButtons.Left, 0, from.X + dx, from.Y + dy, 0));
            Handler(form, "MainForm_MouseUp", new MouseEventArgs(MouseButtons.Left, 1, from.X + dx, from.Y + dy, 0));
        }

        /// <summary>
        /// A point on the menu button whose image carries the tag (its blue mask number is its place
        /// in the menu's image list).
        /// </summary>
        private static Point MenuButton(MainForm form, string tag)
        {
            var images = TestSupport.Field<List<Image>>(TestSupport.Field<SystemMenuManager>(form, "m_systemMenuManager"), "m_selectImageList");
            // Blue numbers start at 1: the first image of the list is number 1.
            return MaskPoint(form, Constants.MaskColor.Blue, images.FindIndex(i => (string)i.Tag == tag) + 1);
        }

        /// <summary>
        /// A point of the click mask with that colour and number; None is the empty background.
        /// </summary>
        private static Point MaskPoint(MainForm form, Constants.MaskColor color, int number)
        {
            var mask = TestSupport.Field<ClickableManager>(form, "m_clickableManager");
            // Every second pixel from the top left, which quarters the work; the first match wins.
            for (int y = 1; y < form.Height; y += 2)
            {
                for (int x = 1; x < form.Width; x += 2)
                {
                    // Sets MaskColor and Number, which are read next.
                    mask.GetMaskColorOfPoint(x, y);
                    // For None the mask pixel must also be fully transparent, so the point is
                    // truly on empty background.
                    if (mask.MaskColor == color && mask.Number == number && (color != Constants.MaskColor.None || mask.GetMaskColor(x, y) == Color.FromArgb(0, 0, 0, 0)))
                        return new Point(x, y);
                }
            }
            // No point has that colour and number; the message names both.
            throw new InvalidOperationException(color + " " + number);
        }
    }
}
