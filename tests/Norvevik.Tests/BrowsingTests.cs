/*
 * Drives the shown main form as a user would, with clicks, hovering, scroll buttons, the wheel,
 * keys and the animation timer, by calling the form's protected On... methods through reflection.
 * Points to click are taken from the form's click mask, whose colours mark slots: red for a
 * category slot, green for a sound slot, blue for a system menu button. Every test stops
 * Program.Engine in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Norvevik.CustomControl;
using Norvevik.Data;
using Norvevik.Managing;
using Xunit;
using zenroVik;

namespace Norvevik.Tests
{
    /// <summary>
    /// Browsing the categories and sounds with the mouse, the scroll buttons, the wheel and the keys.
    /// </summary>
    public class BrowsingTests
    {
        [Fact]
        public void ClickingACategoryThenASoundLoadsItsPatchAndSliders()
        {
            using (MainForm form = User.ShownMainForm())
            {
                try
                {
                    var categories = TestSupport.Field<CategoryManager>(form, "m_categoryManager");
                    // Red 2 marks the second category slot, which is Fight, so
                    // PatchInfo.CurrentCategory becomes 2.
                    User.Click(form, User.Inside(form, Color.FromArgb(2, 0, 0)));
                    Assert.Equal("Fight", categories.CurrentSelectCategoryName);
                    Assert.Equal(2, PatchInfo.CurrentCategory);

                    // Before a sound is chosen the export shortcuts do nothing, as their dark buttons.
                    foreach (Keys key in new[] { Keys.W, Keys.G, Keys.E })
                        User.Key(form, Keys.Control | key);
                    // A null m_patch shows that none of the Ctrl+W, Ctrl+G or Ctrl+E presses
                    // loaded or exported anything.
                    Assert.Null(TestSupport.Field<Patch>(form, "m_patch"));

                    // Hovering a sound draws its hover image in its slot.
                    Point combo = User.Inside(form, Color.FromArgb(0, 2, 0));
                    // Green 2 is the second sound slot, but it is index 1 in the displayed image
                    // list, because mask values are 1-based and list indexes are 0-based.
                    User.Move(form, combo);
                    Assert.Equal("Combo", TestSupport.Field<SoundImageMangaer>(form, "m_soundImageManager").CurrentHoverName);
                    var hover = (Bitmap)categories.GetDisplayingSoundImages()[1].Hover;
                    // BackgroundImage is the frame that UpdateLayeredWindow presents, so the drawn
                    // hover image must show in that frame at the hovered point.
                    Assert.Equal(hover.GetPixel(hover.Width / 2, hover.Height / 2), ((Bitmap)form.BackgroundImage).GetPixel(combo.X, combo.Y));

                    User.Click(form, User.Inside(form, Color.FromArgb(0, 1, 0)));
                    Assert.Equal("Punch", categories.CurrentSelectSoundName);
                    var patch = TestSupport.Field<Patch>(form, "m_patch");
                    // The patch type's SynthPatch attribute name must equal the selected sound's
                    // synth name.
                    Assert.Equal(categories.SelectedSoundData.Synth, ((SynthPatch)patch.GetType().GetCustomAttributes(typeof(SynthPatch), true)[0]).m_name);
                    var sliders = form.Controls.OfType<NorvevikRandomRangeSlider>().ToList();
                    // There must be one slider per metaparameter, in the same order, each drawn
                    // with the category's main signature colour.
                    Assert.Equal(patch.MetaParameters.Select(m => m.Name), sliders.Select(s => s.MRRS_Name));
                    Assert.All(sliders, s => Assert.Equal(categories.SelectedCategorySigunatureColors.Main, TestSupport.Field<Pen>(s, "m_slideLinePen").Color));

                    // A click outside every mask selects nothing.
                    User.Click(form, new Point(2, 2));
                    // The selection is unchanged and the slider controls are the very same
                    // instances, so nothing was rebuilt.
                    Assert.Equal("Fight", categories.CurrentSelectCategoryName);
                    Assert.Equal("Punch", categories.CurrentSelectSoundName);
                    Assert.Equal(sliders, form.Controls.OfType<NorvevikRandomRangeSlider>());
                }
                finally
                {
                    Program.Engine.Stop();
                }
            }
        }

        [Fact]
        public void ScrollButtonsWheelAndPageKeysPageThroughTheCategoriesAndStopAtTheEnds()
        {
            using (MainForm form = User.ShownMainForm())
            {
                try
                {
                    var categories = TestSupport.Field<CategoryManager>(form, "m_categoryManager");
                    // The Tag of each normal image identifies a displayed category, so the first
                    // page can be compared again after scrolling back.
                    var firstPage = categories.GetDisplayingCategoryImages().Select(i => i.Normal.Tag).ToList();
                    // Six ScrollDown clicks leave the index at 4, so scrolling stops at the end,
                    // and six +120 wheel notches bring back the first page.
                    for (int i = 0; i < 6; i++) User.Click(form, User.MenuButton(form, "ScrollDown"));
                    Assert.Equal(4, categories.Scrolling.CurrentCategoryScrollIndex);
                    for (int i = 0; i < 6; i++) User.Wheel(form, 120);
                    Assert.Equal(firstPage, categories.GetDisplayingCategoryImages().Select(i => i.Normal.Tag));

                    // The keys move the selection and scroll until it is in view; export and save
                    // names follow it.
                    for (int i = 0; i < 9; i++) User.Key(form, Keys.PageDown);
                    // Nine PageDown presses stop on Foley, the last category, and the scroll index
                    // stays clamped at 4.
                    Assert.Equal("Foley", categories.CurrentSelectCategoryName);
                    Assert.Equal(4, categories.Scrolling.CurrentCategoryScrollIndex);
                    // Ctrl+PageDown steps through the sounds, and the default export name follows
                    // each step: first Impact, then Contact.
                    User.Key(form, Keys.Control | Keys.PageDown);
                    Assert.Equal("Foley_Impact", PatchInfo.GetDefaultNameFileNameEN());
                    User.Key(form, Keys.Control | Keys.PageDown);
                    Assert.Equal("Foley_Contact", PatchInfo.GetDefaultNameFileNameEN());
                    for (int i = 0; i < 9; i++) User.Key(form, Keys.PageUp);
                    // Nine PageUp presses scroll back to index 0, and a sound step there is named
                    // under the first category.
                    Assert.Equal(0, categories.Scrolling.CurrentCategoryScrollIndex);
                    User.Key(form, Keys.Control | Keys.PageDown);
                    Assert.Equal("Magic_Spell", PatchInfo.GetDefaultNameFileNameEN());
                }
                finally
                {
                    Program.Engine.Stop();
                }
            }
        }

        [Fact]
        public void ASoundsAnimationAdvancesFramesAndStopsAtItsEnd()
        {
            using (MainForm form = User.ShownMainForm())
            {
                try
                {
                    // Red slot 2 and green slot 1 choose Fight and Punch, as the first test shows.
                    User.ChooseSound(form, 2, 1);
                    var animation = TestSupport.Field<AnimationManager>(form, "m_animationManager");
                    var timer = TestSupport.Field<Timer>(animation, "m_animationTimer");
                    // The animation setting must be on before Space, or the key press would leave
                    // the timer off.
                    Program.Settings.AnimationEnabled = true;
                    User.Key(form, Keys.Space);
                    Assert.True(timer.Enabled);

                    // The timer's ticks, as the message loop runs them, until the animation stops.
                    MethodInfo tick = typeof(Timer).GetMethod("OnTick", BindingFlags.Instance | BindingFlags.NonPublic);
                    var frames = new List<int>();
                    // The cap of 100 ticks ends the loop even if the timer never stops.
                    while (timer.Enabled && frames.Count < 100)
                    {
                        tick.Invoke(timer, new object[] { EventArgs.Empty });
                        frames.Add(animation.FrameCount);
                    }
                    // The frame count rises by one each tick up to 29, then drops to 0 on the tick
                    // that stops the timer.
                    Assert.Equal(Enumerable.Range(1, 29).Concat(new[] { 0 }), frames);
                }
                finally
                {
                    Program.Engine.Stop();
                }
            }
        }
    }

    /// <summary>
    /// What a user does to the main form, raised through the form's own events.
    /// </summary>
    public static class User
    {
        /// <summary>
        /// The loaded main form, on screen as the program shows it (its sliders are created and
        /// loaded when they are added), without running Load again or the licence step of Shown.
        /// </summary>
        public static MainForm ShownMainForm()
        {
            // Removing a handler needs a delegate with the same target and method, so each one is
            // rebuilt by name from MainForm_Load and MainForm_Shown before Show.
            MainForm form = TestSupport.LoadedMainForm();
            foreach (string handler in new[] { "Load", "Shown" })
            {
                typeof(Form).GetEvent(handler).RemoveEventHandler(form, Delegate.CreateDelegate(typeof(EventHandler), form, "MainForm_" + handler));
            }
            form.Show();
            return form;
        }

        public static void Move(MainForm form, Point at)
        {
            Raise(form, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, at.X, at.Y, 0));
        }

        /// <summary>
        /// A real click is raised in order: move, down, up, then click.
        /// </summary>
        public static void Click(MainForm form, Point at)
        {
            Move(form, at);
            var args = new MouseEventArgs(MouseButtons.Left, 1, at.X, at.Y, 0);
            Raise(form, "OnMouseDown", args);
            Raise(form, "OnMouseUp", args);
            Raise(form, "OnMouseClick", args);
        }

        public static void Wheel(MainForm form, int delta)
        {
            // The wheel turns at a fixed point; in the tests a positive delta scrolls back toward
            // the first page.
            Raise(form, "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, 500, 300, delta));
        }

        public static void Key(MainForm form, Keys keys)
        {
            Raise(form, "OnKeyDown", new KeyEventArgs(keys));
            Raise(form, "OnKeyUp", new KeyEventArgs(keys));
        }

        /// <summary>
        /// Clicks the category in the given slot, then the sound in the given slot.
        /// </summary>
        public static void ChooseSound(MainForm form, int category, int sound)
        {
            Click(form, Inside(form, Color.FromArgb(category, 0, 0)));
            Click(form, Inside(form, Color.FromArgb(0, sound, 0)));
        }

        /// <summary>
        /// A point of the click mask that has the given colour.
        /// </summary>
        public static Point Inside(MainForm form, Color mask)
        {
            // The raw mask uses 4 bytes per pixel in B,G,R,A order, with rows form.Width pixels
            // long, and only fully opaque pixels of the exact colour count. The middle match
            // becomes a point: pixel 2051 on a 1024-wide form is (3,2).
            var clickable = TestSupport.Field<ClickableManager>(form, "m_clickableManager");
            byte[] pixels = TestSupport.Field<byte[]>(clickable, "m_clickableRawData");
            var found = new List<int>();
            for (int i = 0; i < pixels.Length; i += 4)
            {
                if (pixels[i + 3] == 255 && pixels[i + 2] == mask.R && pixels[i + 1] == mask.G && pixels[i] == mask.B) found.Add(i / 4);
            }
            Assert.NotEmpty(found);
            int middle = found[found.Count / 2];
            return new Point(middle % form.Width, middle / form.Width);
        }

        /// <summary>
        /// A point on the system menu button whose image carries the given event name.
        /// </summary>
        public static Point MenuButton(MainForm form, string eventName)
        {
            var menu = TestSupport.Field<SystemMenuManager>(form, "m_systemMenuManager");
            var images = TestSupport.Field<List<Image>>(menu, "m_normalImageList");
            // The blue value is the button's 1-based place in the normal image list.
            return Inside(form, Color.FromArgb(0, 0, images.FindIndex(i => (string)i.Tag == eventName) + 1));
        }

        private static void Raise(Control control, string method, EventArgs args)
        {
            // The protected method is looked up by its exact argument type, so the form's
            // overrides run just as a real event would run them.
            typeof(Control).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { args.GetType() }, null).Invoke(control, new object[] { args });
        }
    }
}
