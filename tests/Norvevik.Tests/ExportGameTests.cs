/*
 * Drives the game-project export end to end: each test sets Settings' default exporter, runs the
 * ExportGame menu event inside ExportAudioTests.Modal, and gives each modal window, in the order
 * it appears, a step that sets controls found by name and presses a button. NumVariations is set
 * to 2 in the constructor, so a completed export writes two files with the _01 and _02 suffixes,
 * which the tests read back through ExportAudioTests.Read. Program.Settings is static and shared,
 * so Dispose stops the engine, disposes the form and puts a fresh Settings in place before
 * deleting the test folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using cylerel.Io;
using Norvevik.CustomControl.Exporters;
using Norvevik.Data;
using Xunit;

namespace Norvevik.Tests
{
    /// <summary>
    /// Export to a game project through the menu event on the loaded main form with a sound chosen:
    /// the panel of Settings' default exporter is filled as a user fills it; a project is a folder
    /// that the test makes.
    /// </summary>
    public class ExportGameTests : IDisposable
    {
        /// <summary>
        /// A new folder under the temp path for each test instance, so runs never share project
        /// folders; Dispose deletes it with everything in it.
        /// </summary>
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "norvevik-game-" + Guid.NewGuid().ToString("N"));
        private readonly MainForm m_form;

        public ExportGameTests()
        {
            Directory.CreateDirectory(m_folder);
            // The form already has a sound chosen, so the ExportGame event has a patch to render.
            m_form = ExportAudioTests.WithSoundChosen();
            // Two variations: every completed export must produce exactly the two numbered files
            // that the assertions below expect.
            Program.Settings.NumVariations = 2;
        }

        public void Dispose()
        {
            // Settings is replaced because it is static and would otherwise carry this test's
            // exporter and executables into the next test.
            Program.Engine.Stop();
            m_form.Dispose();
            Program.Settings = new Settings();
            Directory.Delete(m_folder, true);
        }

        [Fact]
        public void EachMiddlewareGetsTheVariationsInItsProjectAndStartsItsEditor()
        {
            string record = Path.Combine(m_folder, "editor-args.txt");
            // The same script is set as all three editor executables; each start appends its first
            // argument to record, so the collected lines show which project each editor was
            // started with.
            string editor = ExportAudioTests.RecordingScript(m_folder, record);
            Program.Settings.ADX2Executable = Program.Settings.FMODExecutable = Program.Settings.WwiseExecutable = editor;
            foreach (Settings.Exporter exporter in new[] { Settings.Exporter.ADX2, Settings.Exporter.FMOD, Settings.Exporter.Wwise, Settings.Exporter.Unity })
            {
                // Each exporter gets its own folder named after the enum value, so a project's
                // file listing holds only that exporter's output.
                string project = Directory.CreateDirectory(Path.Combine(m_folder, exporter.ToString())).FullName;
                Program.Settings.DefaultExporter = exporter;
                // One step only: Modal closes any further modal window and then fails on the
                // count.
                ExportAudioTests.Modal(() => ExportAudioTests.Menu(m_form, "ExportGame"), panel =>
                {
                    Find<TextBox>(panel, "m_txtProject").Text = project;
                    Find<CheckBox>(panel, "m_chkRunEditor").Checked = true;
                    Find<Button>(panel, "m_btnOk").PerformClick();
                });

                // Each file name is the default name followed directly by the suffix, e.g.
                // name_01.wav and name_02.wav; both sides are sorted so the comparison does not
                // depend on directory order.
                Assert.Equal(new[] { "_01.wav", "_02.wav" }.Select(n => PatchInfo.GetDefaultNameFileName() + n), Directory.GetFiles(project).Select(Path.GetFileName).OrderBy(n => n));
                foreach (string file in Directory.GetFiles(project))
                {
                    ExportAudioTests.Read(file, out AudioFileInfo info);
                    Assert.Equal(AudioFormat.Wave, info.Format);
                    Assert.Equal(2u, info.NumChannels);
                }
            }
            // Unity has no editor to start: the three others were started with their project.
            for (int i = 0; i < 50 && (!File.Exists(record) || File.ReadAllLines(record).Length < 3); i++) System.Threading.Thread.Sleep(100);
            // The editors run as separate processes, so the loop above polls for at most about
            // five seconds (50 × 100 ms), and the lines are sorted because the processes may
            // append in any order.
            Assert.Equal(new[] { "ADX2", "FMOD", "Wwise" }.Select(n => Path.Combine(m_folder, n)), File.ReadAllLines(record).OrderBy(l => l));
        }

        [Fact]
        public void GameMakerOffersTheProjectsAudioGroupsRefusesAnInvalidProjectAndExportsIntoTheGroup()
        {
            // The panel of this exporter holds a GameMakerControl with its own open dialog, which
            // the steps reach through Dialog.
            Program.Settings.DefaultExporter = Settings.Exporter.GameMaker;
            string notAProject = Path.Combine(m_folder, "notes.txt");
            File.WriteAllText(notAProject, "not a project");
            // A .yyp that lists two audio groups, next to a text file that cannot pass as a
            // project.
            string project = Project("Game", "audiogroup_default", "sfx");
            GameMakerControl control = null;
            bool okBeforeAProject = true;
            object[] groups = null;
            // Six steps for six windows: the panel, the dialog given the text file, the warning it
            // raises, the panel again, the dialog given the real project, and the panel a last
            // time. The panel counts again each time a window over it closes, because Modal takes
            // the window on top whenever it differs from the last one. Setting DialogResult on the
            // modal warning closes it.
            List<string> shown = ExportAudioTests.Modal(() => ExportAudioTests.Menu(m_form, "ExportGame"),
                panel => { control = panel.Controls.OfType<GameMakerControl>().Single(); Browse(panel); },
                dialog => ExportAudioTests.Type(Dialog(control), notAProject),
                warning => warning.DialogResult = DialogResult.OK,
                panel => { okBeforeAProject = Find<Button>(panel, "m_btnOk").Enabled; Browse(panel); },
                dialog => ExportAudioTests.Type(Dialog(control), project),
                panel =>
                {
                    ComboBox group = Find<ComboBox>(panel, "m_cmbAudioGroup");
                    groups = group.Items.Cast<object>().ToArray();
                    group.SelectedItem = "sfx";
                    Find<Button>(panel, "m_btnOk").PerformClick();
                });

            // shown[2] is the third window, the warning, whose labels hold the program's message.
            Assert.Contains("GameMakerプロジェクトではありません", shown[2]);
            // OK stays disabled while no valid project has been chosen.
            Assert.False(okBeforeAProject);
            // The group list holds the names from the .yyp in the order they are written.
            Assert.Equal(new object[] { "audiogroup_default", "sfx" }, groups);
            Assert.Equal(new[] { "_01", "_02" }, Sounds(project, "sfx"));

            // In a project without the group chosen last time, OK with no group chosen exports the
            // sounds in no group.
            string other = Project("Other", "music");
            // Three windows only: a valid project raises no warning.
            ExportAudioTests.Modal(() => ExportAudioTests.Menu(m_form, "ExportGame"),
                panel => { control = panel.Controls.OfType<GameMakerControl>().Single(); Browse(panel); },
                dialog => ExportAudioTests.Type(Dialog(control), other),
                panel => Find<Button>(panel, "m_btnOk").PerformClick());
            // An empty group name is what the .yy files hold for sounds placed in no group.
            Assert.Equal(new[] { "_01", "_02" }, Sounds(other, ""));
        }

        [Fact]
        public void CancelRendersNothing()
        {
            // The project box is pointed at m_folder itself, so anything rendered after Cancel
            // would show up in the check below.
            Program.Settings.DefaultExporter = Settings.Exporter.FMOD;
            ExportAudioTests.Modal(() => ExportAudioTests.Menu(m_form, "ExportGame"), panel =>
            {
                Find<TextBox>(panel, "m_txtProject").Text = m_folder;
                Find<Button>(panel, "m_btnCancel").PerformClick();
            });
            Assert.Empty(Directory.GetFileSystemEntries(m_folder));
        }

        private static T Find<T>(Control form, string name) where T : Control
        {
            // Searches all descendants; Single fails the test if the name is missing or found more
            // than once.
            return (T)form.Controls.Find(name, true).Single();
        }

        private static void Browse(Form panel)
        {
            // The browse button opens the control's open dialog, which Modal then takes as the
            // next window.
            Find<Button>(panel, "m_btnProjectBrowse").PerformClick();
        }

        private static FileDialog Dialog(GameMakerControl control)
        {
            return TestSupport.Field<FileDialog>(control, "m_openFileDialog");
        }

        /// <summary>
        /// A small GameMaker project: a .yyp listing the audio groups.
        /// </summary>
        private string Project(string name, params string[] groups)
        {
            // Writes Name/Name.yyp under the test folder with one AudioGroups entry per name, in
            // the order given; e.g. Project("Other", "music") gives a single group music. Returns
            // the .yyp path, which is what the open dialog is given.
            string folder = Directory.CreateDirectory(Path.Combine(m_folder, name)).FullName;
            string file = Path.Combine(folder, name + ".yyp");
            File.WriteAllText(file, "{\n  \"AudioGroups\": [" + string.Join(",", groups.Select(g => "\n    {\"name\": \"" + g + "\", \"targets\": -1}")) + "\n  ],\n  \"resourceType\": \"GMProject\"\n}\n");
            return file;
        }

        /// <summary>
        /// The sounds in the project's sounds/ folder (name suffixes), each a readable WAV whose
        /// description carries the group.
        /// </summary>
        private static IEnumerable<string> Sounds(string project, string group)
        {
            // Folder names start with the English default name, so cutting its length off leaves
            // the suffix, e.g. _01.
            string prefix = PatchInfo.GetDefaultNameFileNameEN();
            var suffixes = new List<string>();
            // sounds/ lies next to the .yyp; each subfolder holds name.wav and name.yy, and the
            // folders are sorted so the suffixes come out in order.
            foreach (string folder in Directory.GetDirectories(Path.Combine(Path.GetDirectoryName(project), "sounds")).OrderBy(f => f))
            {
                string name = Path.GetFileName(folder);
                ExportAudioTests.Read(Path.Combine(folder, name + ".wav"), out AudioFileInfo info);
                Assert.Equal(2u, info.NumChannels);
                // Matches the exact text of the .yy, spacing included, so the group name must
                // appear in exactly this form.
                Assert.Contains("\"audioGroupId\": {\"name\": \"" + group + "\"", File.ReadAllText(Path.Combine(folder, name + ".yy")));
                suffixes.Add(name.Substring(prefix.Length));
            }
            return suffixes;
        }
    }
}
