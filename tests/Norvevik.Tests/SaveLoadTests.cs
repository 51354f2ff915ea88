/*
 * Round-trips sounds through .dspSound files with the helpers of SliderTests and ExportAudioTests:
 * a shown form chooses a category and sound, sliders are moved by drags and keys, their state is
 * captured as strings, and the sound is saved through the SavePatch menu event and its save
 * dialog. Fresh forms then load the files, one from the file argument to ShownMainForm and one
 * through LoadPatch and the open dialog, and must show the captured sliders, selection and
 * PatchInfo name. Every message box text goes into shown, which must stay empty for valid files
 * and hold exactly the XML error for invalid ones.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Norvevik.CustomControl;
using Norvevik.Data;
using Norvevik.Managing;
using Xunit;

namespace Norvevik.Tests
{
    /// <summary>
    /// A sound saved to a .dspSound file through the menu's save dialog and loaded back, from the
    /// menu's open dialog and from the command line.
    /// </summary>
    public class SaveLoadTests : IDisposable
    {
        /// <summary>
        /// A new temp folder per test instance; Dispose deletes it with the saved files.
        /// </summary>
        private readonly string m_folder = Path.Combine(Path.GetTempPath(), "norvevik-sounds-" + Guid.NewGuid().ToString("N"));

        public SaveLoadTests()
        {
            Directory.CreateDirectory(m_folder);
        }

        public void Dispose()
        {
            Directory.Delete(m_folder, true);
        }

        [Fact]
        public void SavedSoundsLoadBackOnAFreshFormFromTheMenuAndTheCommandLine()
        {
            string location = Path.Combine(m_folder, "location.dspSound");
            string foley = Path.Combine(m_folder, "foley.dspSound");
            var shown = new List<string>();
            List<string> locationSliders, foleySliders;
            // shown is shared by every form in this test, so the final Assert.Empty covers all of
            // them.
            MainForm form = SliderTests.ShownMainForm(shown);
            try
            {
                SliderTests.ChooseSound(form, "Location", "ClassRoom");
                NorvevikRandomRangeSlider chatter = SliderTests.Slider(form, "Chatter");
                // The thumb is taken at 0.8 of the track and dragged upward off the slider (y 10
                // to -30 to -32); the expected result is Chatter at step 8 with two steps either
                // side.
                int x = SliderTests.ThumbX(chatter, 0.8f);
                SliderTests.Drag(chatter, new Point(x, 10), new Point(x, -30), new Point(x, -32));
                // Home puts Length on step 0, and Ctrl+Right then gives it one step of range on
                // the right: "Length 0 0 1".
                SliderTests.Key(SliderTests.Slider(form, "Length"), Keys.Home);
                SliderTests.Key(SliderTests.Slider(form, "Length"), Keys.Control | Keys.Right);
                locationSliders = Sliders(form);
                // Lockers is not touched and keeps step 5 with no range.
                Assert.Equal(new[] { "Length 0 0 1", "Chatter 8 2 2", "Lockers 5 0 0" }, locationSliders);
                // The name the save dialog proposes, then the file it writes.
                Assert.Equal("Locations_教室", PatchInfo.GetDefaultNameFileName());
                Save(form, location);

                SliderTests.ChooseSound(form, "Foley", "Contact");
                SliderTests.Key(SliderTests.Slider(form, "Surface"), Keys.Right);
                SliderTests.Key(SliderTests.Slider(form, "Surface"), Keys.Control | Keys.Right);
                NorvevikRandomRangeSlider pitch = SliderTests.Slider(form, "Pitch");
                SliderTests.Drag(pitch, new Point(SliderTests.ThumbX(pitch, 0.5f), 10), new Point(SliderTests.ThumbX(pitch, 0.2f), 10));
                foleySliders = Sliders(form);
                // The expected strings pin what the keys and the drag from 0.5 to 0.2 produce:
                // Surface at step 2 with one step either side, Pitch at step 2.
                Assert.Equal(new[] { "Surface 2 1 1", "Pitch 2 0 0", "Length 5 0 0" }, foleySliders);
                Assert.Equal("Foley_接触音", PatchInfo.GetDefaultNameFileName());
                Save(form, foley);
            }
            finally
            {
                // Closed in finally so a failed assertion leaves no shown form behind for the
                // forms created next.
                SliderTests.Close(form);
            }

            // A fresh form started with the first file, and one that loads the second through the
            // menu's open dialog: the category and sound are chosen and shown in their rows, the
            // sliders stand where they were saved and PatchInfo names the sound.
            foreach (var file in new[] { Tuple.Create(location, "Location", "ClassRoom", locationSliders, "Locations_Classroom"), Tuple.Create(foley, "Foley", "Contact", foleySliders, "Foley_Contact") })
            {
                // Chooses the loading route: location comes in as the file given to ShownMainForm,
                // foley through the LoadPatch menu and its open dialog.
                bool fromMenu = file.Item1 == foley;
                form = fromMenu ? SliderTests.ShownMainForm(shown) : SliderTests.ShownMainForm(shown, file.Item1);
                try
                {
                    if (fromMenu)
                        ExportAudioTests.Modal(() => SliderTests.Menu(form, "LoadPatch"), f => ExportAudioTests.Type(TestSupport.Field<FileDialog>(form, "m_openFileDialog"), file.Item1));
                    var categories = TestSupport.Field<CategoryManager>(form, "m_categoryManager");
                    Assert.Equal(file.Item2, categories.CurrentSelectCategoryName);
                    Assert.Equal(file.Item3, categories.CurrentSelectSoundName);
                    Assert.Contains(categories.GetDisplayingCategoryImages(), i => (string)i.Normal.Tag == file.Item2);
                    Assert.Contains(categories.GetDisplayingSoundImages(), i => (string)i.Normal.Tag == file.Item3);
                    Assert.Equal(file.Item4, Sliders(form));
                    // The English default name is compared here; it must name the loaded sound, as
                    // the other default name did before saving.
                    Assert.Equal(file.Item5, PatchInfo.GetDefaultNameFileNameEN());
                }
                finally
                {
                    SliderTests.Close(form);
                }
            }
            // The sound counts as loaded: ResetParameter (dark until a sound is loaded) works.
            form = SliderTests.ShownMainForm(shown, location);
            try
            {
                SliderTests.Menu(form, "ResetParameter");
                // ResetParameter puts every slider back to 5 0 0, unlike the saved Length and
                // Chatter, which shows it ran on the loaded sound.
                Assert.Equal(new[] { "Length 5 0 0", "Chatter 5 0 0", "Lockers 5 0 0" }, Sliders(form));
            }
            finally
            {
                SliderTests.Close(form);
            }
            // No message box was shown by any of the forms above.
            Assert.Empty(shown);
        }

        [Fact]
        public void AFileThatIsNotASoundIsRefusedWithTheProgramsMessage()
        {
            string other = Path.Combine(m_folder, "other.dspSound");
            // One file is well-formed XML and the other is empty; both must give the same message.
            File.WriteAllText(other, "<?xml version=\"1.0\"?><preset><category name=\"Location\"/><sound name=\"Park\"/></preset>");
            string empty = Path.Combine(m_folder, "empty.dspSound");
            File.WriteAllText(empty, "");
            foreach (string file in new[] { other, empty })
            {
                var shown = new List<string>();
                MainForm form = SliderTests.ShownMainForm(shown, file);
                try
                {
                    // Exactly one message, whose text includes the path of the refused file.
                    Assert.Equal("エラー: XMLファイル読み込みエラー: " + file + ". 編集を行なった場合、有効なXMLファイルであるかを確認してください。", Assert.Single(shown));
                    // After the refusal no slider is built and no sound is chosen.
                    Assert.Empty(form.Controls.OfType<NorvevikRandomRangeSlider>());
                    Assert.Equal(string.Empty, TestSupport.Field<CategoryManager>(form, "m_categoryManager").CurrentSelectSoundName);
                }
                finally
                {
                    SliderTests.Close(form);
                }
            }
        }

        /// <summary>
        /// Each slider of the form as "name step left right" (the range in steps either side).
        /// </summary>
        private static List<string> Sliders(MainForm form)
        {
            // Sliders come in the order of form.Controls, so the expected arrays also fix that
            // order.
            return form.Controls.OfType<NorvevikRandomRangeSlider>().Select(s => string.Join(" ", s.MRRS_Name, s.ValueParameter.CurrentStep, s.ValueParameter.CurrentRandomRangeLeftIndex, s.ValueParameter.CurrentRandomRangeRightIndex)).ToList();
        }

        /// <summary>
        /// Saves through the menu's Save and its save dialog.
        /// </summary>
        private static void Save(MainForm form, string file)
        {
            // Saving types the path into m_saveFileDialog, the dialog that SavePatch opens.
            ExportAudioTests.Saving(form, file, () => SliderTests.Menu(form, "SavePatch"));
        }
    }
}
