/*
 * Checks two parts the main form builds at start, without any form: CategoryManager's ordering,
 * selection and keyboard paging over the categories that TestSupport.Category reads, and
 * MRRSValueParameter's mapping between steps, thumb positions and random draws for every meta
 * parameter of a loaded patch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Norvevik.CustomControl.ValueParameter;
using Norvevik.Data;
using Norvevik.Managing;
using Xunit;
using zenroVik;

namespace Norvevik.Tests
{
    /// <summary>
    /// The program's own classes that the start needs, created as MainForm creates them.
    /// </summary>
    public class ManagerTests
    {
        [Fact]
        public void CategoryManagerSortsPadsAndKeepsTheSelectionInRange()
        {
            var manager = new CategoryManager();
            manager.AddManagementItem(TestSupport.Category("Pets"));   // order 6, 5 sounds
            manager.AddManagementItem(TestSupport.Category("Fight"));  // order 2, 4 sounds
            // Called once all categories are added; Fight (order 2) then comes before Pets (order
            // 6) and is selected first.
            manager.PostAllCategoryLoaded();

            Assert.Equal(new[] { "Fight", "Pets" }, manager.GetDisplayingCategoryImages().Select(i => (string)i.Normal.Tag));
            Assert.Equal("Fight", manager.CurrentSelectCategoryName);
            Assert.Equal(2, manager.CategoryOrder);

            // Fight's four sounds in their order, padded to five slots by the sound row.
            List<NorvevikImages> sounds = manager.GetDisplayingSoundImages();
            Assert.Equal(new[] { 1, 2, 3, 4 }, sounds.Select(i => i.Order));
            var soundImages = new SoundImageMangaer(typeof(MainForm));
            soundImages.SetImagesList(sounds);
            soundImages.SetCurrentDrawNormalImages();
            // Fight has four sounds, so slot 5 holds none: hovering it gives an empty name and
            // selecting it returns false.
            soundImages.SetCurrentHoverName(5);
            Assert.Equal(string.Empty, soundImages.CurrentHoverName);
            Assert.False(manager.SetCurrentSelectSoundName(5));
            Assert.True(manager.SetCurrentSelectSoundName(2));
            Assert.Equal(2, manager.SelectedSoundData.Order);

            // From sound 2, three PageDown presses end on 4, the last one, so paging stops at the
            // end instead of wrapping to 1.
            for (int i = 0; i < 3; i++) manager.KeyboardSelectingSound(Keys.PageDown);
            Assert.Equal(4, manager.SelectedSoundData.Order);
            // With two categories, paging down three times stays on Pets, and the newly chosen
            // category starts with no sound selected.
            for (int i = 0; i < 3; i++) manager.KeyboardSelectingCategory(Keys.PageDown);
            Assert.Equal("Pets", manager.CurrentSelectCategoryName);
            Assert.Equal(string.Empty, manager.CurrentSelectSoundName);
            for (int i = 0; i < 3; i++) manager.KeyboardSelectingCategory(Keys.PageUp);
            Assert.Equal("Fight", manager.CurrentSelectCategoryName);
        }

        [Fact]
        public void ValueParameterMapsStepsToPositionsAndDrawsInsideTheRange()
        {
            NorvevikSound sound = TestSupport.Category("Pets").SoundDictionay.Values.First();
            var synths = new SynthManager();
            synths.RegisterSynthesizers();
            Patch patch = synths.LoadPatch(sound.Synth, sound.Data);
            Assert.NotEmpty(patch.MetaParameters);
            foreach (MetaParameter meta in patch.MetaParameters)
            {
                // As AddControls builds it.
                MRRSValueParameter value = meta.DisplayType == MetaParameter.StepType.Descrete
                    ? new MRRSValueParameter(meta.Name, 200, meta.Default, meta.StepStrings, 100f, 1f, false)
                    : new MRRSValueParameter(meta.Name, 200, float.Parse(meta.Default, System.Globalization.CultureInfo.InvariantCulture), meta.MaxStepValue, meta.MinStepValue, meta.Steps, 100f, 1f, meta.DisplayType == MetaParameter.StepType.Integer, false);
                // last is the highest step index: the number of strings minus one for discrete
                // parameters, otherwise Steps. With Steps 10, steps 0 to 10 map to positions 0,
                // 0.1, … 1.
                int last = meta.DisplayType == MetaParameter.StepType.Descrete ? meta.StepStrings.Count - 1 : (int)meta.Steps;
                for (int step = 0; step <= last; step++)
                {
                    Assert.Equal((float)step / last, value.GetCurrentPosition((float)step / last, false), 4);
                    Assert.Equal(step, value.CurrentStep);
                }
                Assert.Equal(1f, value.GoToLast());

                // Before any random range is set up, GetRandomStep returns int.MaxValue.
                Assert.Equal(int.MaxValue, value.GetRandomStep(new Random(1)));
                value.GetCurrentPosition(0.5f, false);
                int middle = value.CurrentStep;
                // After this call, every draw must lie within one step of the middle step taken
                // above.
                value.GetCurrentRandomRangeValue(false, false);
                var random = new Random(2);
                var draws = Enumerable.Range(0, 50).Select(i => value.GetRandomStep(random)).ToList();
                Assert.All(draws, d => Assert.InRange(d, middle - 1, middle + 1));
                // Moving the range thumb to a drawn step keeps later draws inside the same band.
                value.SetRandomRangeThumbPosition(draws[0]);
                Assert.All(Enumerable.Range(0, 50), i => Assert.InRange(value.GetRandomStep(random), middle - 1, middle + 1));
            }
        }
    }
}
