using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Norvevik.CustomControl;
using Norvevik.CustomControl.VisualParameter;
using Norvevik.Data;
using Norvevik.Managing;
using Xunit;
using zenroVik;

namespace Norvevik.Tests
{
    /// <summary>
    /// The sliders of a chosen sound: values, random ranges, Random, Switch, Reset and Auto.
    /// </summary>
    public class SliderTests
    {
        [Fact]
        public void ASliderSetsItsStepAndThePatchAndTheRenderFollows()
        {
            var shown = new List<string>();
            using (MainForm form = ShownMainForm(shown))
            {
                try
                {
                    // The sliders of sounds of two categories lie apart, each one row high.
                    ChooseSound(form, "Moves", "Run");
                    AssertSlidersApart(form);
                    ChooseSound(form, "Foley", "Impacts");
                    AssertSlidersApart(form);
                    Menu(form, "Play");
                    float[] atDefaults = Render(form);

                    // With Auto on, releasing the thumb at the right end plays the last step.
                    Menu(form, "Auto");
                    NorvevikRandomRangeSlider pitch = Slider(form, "Pitch");
                    Drag(pitch, new Point(ThumbX(pitch, 0.5f), 10), new Point(ThumbX(pitch, 0.8f), 10), new Point(ThumbX(pitch, 1f), 10));
                    Assert.Equal(10, pitch.ValueParameter.CurrentStep);
                    Patch patch = TestSupport.Field<Patch>(form, "m_patch");
                    Assert.Equal(-1200f, (float)patch[(ushort)patch.GetParameterIndex("ModalTuning")]);
                    Assert.NotEqual(atDefaults, Render(form));

                    // The discrete slider steps through its strings from the keyboard.
                    NorvevikRandomRangeSlider material = Slider(form, "Material");
                    var values = new List<string>();
                    foreach (Keys key in new[] { Keys.Home, Keys.Right, Keys.Right, Keys.Right, Keys.End, Keys.Left })
                    {
                        Key(material, key);
                        values.Add(material.ValueParameter.CurrentValue);
                    }
                    Assert.Equal(new[] { "Plastic", "Metal", "Bell", "Wood", "Glass", "Wood" }, values);
                    Assert.Empty(shown);
                }
                finally
                {
                    Close(form);
                }
            }
        }

        [Fact]
        public void RandomDrawsInsideEachRangeSwitchWidensItAndResetRestoresTheDefaults()
        {
            var shown = new List<string>();
            using (MainForm form = ShownMainForm(shown))
            {
                try
                {
                    ChooseSound(form, "Foley", "Impacts");
                    Menu(form, "Play");
                    float[] atDefaults = Render(form);

                    // Dragging up off the slider widens the range one step a side per move.
                    NorvevikRandomRangeSlider pitch = Slider(form, "Pitch");
                    int x = ThumbX(pitch, 0.5f);
                    Drag(pitch, new Point(x, 10), new Point(x, -30), new Point(x, -32));
                    Assert.Equal(5, pitch.ValueParameter.CurrentStep);
                    Assert.Equal(2, pitch.ValueParameter.CurrentRandomRangeLeftIndex);
                    Assert.Equal(2, pitch.ValueParameter.CurrentRandomRangeRightIndex);

                    Menu(form, "Random");
                    List<int> draws = Plays(form, pitch);
                    Assert.All(draws, step => Assert.InRange(step, 3, 7));
                    Assert.True(draws.Distinct().Count() > 1);

                    // Switch (Ctrl+F) sets every range to the whole slider.
                    Keyboard(form, Keys.Control | Keys.F);
                    draws = Plays(form, pitch);
                    Assert.Contains(draws, step => step < 3 || step > 7);
                    Assert.All(draws, step => Assert.InRange(step, 0, 10));

                    Menu(form, "ResetParameter");
                    Assert.Equal(new[] { "Wood", "5", "5" }, form.Controls.OfType<NorvevikRandomRangeSlider>().Select(s => s.ValueParameter.CurrentValue));
                    Assert.DoesNotContain(form.Controls.OfType<NorvevikRandomRangeSlider>(), s => s.ValueParameter.IsUseRandomRange);
                    Menu(form, "Play");
                    Assert.Equal(atDefaults, Render(form));
                    Assert.Empty(shown);
                }
                finally
                {
                    Close(form);
                }
            }
        }

        /// <summary>
        /// Plays 50 times and gives the step the slider stood at for each play.
        /// </summary>
        private static List<int> Plays(MainForm form, NorvevikRandomRangeSlider slider)
        {
            var steps = new List<int>();
            for (int i = 0; i < 50; i++)
            {
                Menu(form, "Play");
                steps.Add(slider.ValueParameter.CurrentStep);
            }
            return steps;
        }

        /// <summary>
        /// No slider of the shown sound covers another, so the mouse reaches each one.
        /// </summary>
        private static void AssertSlidersApart(MainForm form)
        {
            List<Rectangle> bounds = form.Controls.OfType<NorvevikRandomRangeSlider>().Select(s => s.Bounds).ToList();
            Assert.Equal(3, bounds.Count);
            Assert.All(bounds, b => Assert.InRange(b.Height, 1, 99));
            Assert.All(bounds, b => Assert.Single(bounds, other => other.IntersectsWith(b)));
        }

        internal static float[] Render(MainForm form)
        {
            return ((AudioFile)typeof(MainForm).GetMethod("Render", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, null)).Data;
        }

        internal static NorvevikRandomRangeSlider Slider(MainForm form, string name)
        {
            return form.Controls.OfType<NorvevikRandomRangeSlider>().Single(s => s.MRRS_Name == name);
        }

        /// <summary>
        /// The x in the slider's panel of a position (0..1) on its line.
        /// </summary>
        internal static int ThumbX(NorvevikRandomRangeSlider slider, float position)
        {
            var visual = TestSupport.Field<MRRSVisualParameter>(slider, "m_visualParameter");
            return visual.ThumbImage.Width / 2 + (int)(visual.SliderWidth * position);
        }

        /// <summary>
        /// Hovers the first point, drags the left button along the path in the slider's panel and
        /// releases it at the last point.
        /// </summary>
        internal static void Drag(NorvevikRandomRangeSlider slider, params Point[] path)
        {
            var panel = TestSupport.Field<Panel>(slider, "m_pnlSlider");
            MethodInfo move = typeof(Control).GetMethod("OnMouseMove", BindingFlags.Instance | BindingFlags.NonPublic);
            move.Invoke(panel, new object[] { new MouseEventArgs(MouseButtons.None, 0, path[0].X, path[0].Y, 0) });
            foreach (Point point in path)
                move.Invoke(panel, new object[] { new MouseEventArgs(MouseButtons.Left, 0, point.X, point.Y, 0) });
            typeof(Control).GetMethod("OnMouseUp", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(panel, new object[] { new MouseEventArgs(MouseButtons.Left, 1, path.Last().X, path.Last().Y, 0) });
        }

        /// <summary>
        /// Releases a key (and then Ctrl, when it was held) on the main form.
        /// </summary>
        internal static void Keyboard(MainForm form, Keys keys)
        {
            MethodInfo keyUp = typeof(MainForm).GetMethod("MainForm_KeyUp", BindingFlags.Instance | BindingFlags.NonPublic);
            keyUp.Invoke(form, new object[] { form, new KeyEventArgs(keys) });
            keyUp.Invoke(form, new object[] { form, new KeyEventArgs(Keys.ControlKey) });
        }

        /// <summary>
        /// Presses a key on the slider, which takes the focus first.
        /// </summary>
        internal static void Key(NorvevikRandomRangeSlider slider, Keys key)
        {
            Assert.True(slider.Focus());
            typeof(Control).GetMethod("OnPreviewKeyDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(slider, new object[] { new PreviewKeyDownEventArgs(key) });
        }

        /// <summary>
        /// The main form shown as the program shows it (its Load runs and the sliders it adds are
        /// created), behind the licence: the licence step of Shown is taken off.
        /// </summary>
        internal static MainForm ShownMainForm(List<string> shown, params string[] args)
        {
            PatchInfo.Initialize();
            var form = TestSupport.Tracked(new MainForm(args));
            form.Shown -= (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), form, "MainForm_Shown");
            TestSupport.Answering(() => { form.Show(); return form; }, shown);
            return form;
        }

        /// <summary>
        /// Closes the form as the program does, with the sliders of every sound it showed: those of
        /// sounds shown before stay alive out of the form, drawn with the form's font, which its
        /// closing disposes.
        /// </summary>
        internal static void Close(MainForm form)
        {
            var sliders = TestSupport.Field<Dictionary<string, NorvevikRandomRangeSlider>>(TestSupport.Field<ControlManager>(form, "m_controlManger"), "m_trrsDictionay");
            foreach (NorvevikRandomRangeSlider slider in sliders.Values)
                slider.Dispose();
            form.Close();
        }

        /// <summary>
        /// Scrolls the category row down to the category and clicks it, then clicks the sound.
        /// </summary>
        internal static void ChooseSound(MainForm form, string category, string sound)
        {
            var categories = TestSupport.Field<CategoryManager>(form, "m_categoryManager");
            while (!categories.GetDisplayingCategoryImages().Any(i => (string)i.Normal.Tag == category))
                Menu(form, "ScrollDown");
            Click(form, Constants.MaskColor.Red, categories.GetDisplayingCategoryImages().FindIndex(i => (string)i.Normal.Tag == category) + 1);
            Click(form, Constants.MaskColor.Green, categories.GetDisplayingSoundImages().FindIndex(i => (string)i.Normal.Tag == sound) + 1);
        }

        /// <summary>
        /// Clicks the menu button whose event is name.
        /// </summary>
        internal static void Menu(MainForm form, string name)
        {
            var menu = TestSupport.Field<SystemMenuManager>(form, "m_systemMenuManager");
            Click(form, Constants.MaskColor.Blue, TestSupport.Field<List<Image>>(menu, "m_selectImageList").FindIndex(i => (string)i.Tag == name) + 1);
        }

        /// <summary>
        /// Moves the mouse onto the mask region of that colour and number and clicks it.
        /// </summary>
        private static void Click(MainForm form, Constants.MaskColor color, int number)
        {
            var mask = TestSupport.Field<ClickableManager>(form, "m_clickableManager");
            for (int y = 0; y < form.Height; y += 4)
                for (int x = 0; x < form.Width; x += 4)
                {
                    mask.GetMaskColorOfPoint(x, y);
                    if (mask.MaskColor == color && mask.Number == number)
                    {
                        foreach (string handler in new[] { "MainForm_MouseMove", "MainForm_MouseDown", "MainForm_MouseClick", "MainForm_MouseUp" })
                            typeof(MainForm).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { form, new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
                        return;
                    }
                }
            throw new ArgumentException(color + " " + number);
        }
    }
}
