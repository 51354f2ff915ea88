using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Norvevik;
using Norvevik.Data;
using Norvevik.Forms;
using Xunit;

// The program's forms and statics are shared: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Norvevik.Tests
{
    public static class TestSupport
    {
        // The program's own handler of exceptions on the UI thread, as its Main installs it (under
        // Mono, libgdiplus fails to paint some transparent controls while a dialog disables the form).
        static TestSupport()
        {
            Application.ThreadException += (System.Threading.ThreadExceptionEventHandler)Delegate.CreateDelegate(typeof(System.Threading.ThreadExceptionEventHandler), typeof(Program).GetMethod("ProcessThrException", BindingFlags.Static | BindingFlags.NonPublic));
        }

        /// <summary>
        /// Runs an action that may show modal dialogs: each dialog's texts are recorded in shown,
        /// the program's dialogs are answered with answer, any other window is closed.
        /// </summary>
        public static T Answering<T>(Func<T> action, List<string> shown, DialogResult answer = DialogResult.OK)
        {
            using (Timer timer = new Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                    {
                        shown.Add(form.Text + ": " + string.Join(" ", Texts(form)));
                        if (form is DropShadowForm)
                            form.DialogResult = answer;
                        else
                            form.Close();
                    }
                };
                timer.Start();
                return action();
            }
        }

        private static IEnumerable<string> Texts(Control control)
        {
            foreach (Control child in control.Controls)
            {
                if (child is Label) yield return child.Text;
                foreach (string text in Texts(child)) yield return text;
            }
        }

        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        /// <summary>
        /// The main form as OnCreateMainForm makes it, after its Load (the licence step of Shown is not run).
        /// </summary>
        public static MainForm LoadedMainForm()
        {
            PatchInfo.Initialize();
            var form = Tracked(new MainForm(new string[0]));
            var shown = new List<string>();
            Answering(() => typeof(MainForm).GetMethod("MainForm_Load", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { form, EventArgs.Empty }), shown);
            Assert.Empty(shown);
            return form;
        }

        /// <summary>
        /// A form disposed by a test leaves nothing running behind it: its animation timer stops and
        /// the sliders of every sound it showed (kept out of the form) go with it.
        /// </summary>
        public static MainForm Tracked(MainForm form)
        {
            form.Disposed += (s, e) =>
            {
                var animation = Field<Norvevik.Managing.AnimationManager>(form, "m_animationManager");
                if (animation != null)
                    Field<Timer>(animation, "m_animationTimer").Stop();
                var controls = Field<Norvevik.Managing.ControlManager>(form, "m_controlManger");
                if (controls != null)
                    foreach (Control slider in Field<System.Collections.IDictionary>(controls, "m_trrsDictionay").Values)
                        slider.Dispose();
            };
            return form;
        }

        /// <summary>
        /// The add-on category named, created as MainForm's loader creates it.
        /// </summary>
        public static NorvevikCategory Category(string name)
        {
            Assembly assembly = Assembly.UnsafeLoadFrom(Path.Combine(Path.GetDirectoryName(typeof(MainForm).Assembly.Location), "AddOns", "DLC_" + name + ".dll"));
            foreach (Type type in assembly.GetTypes())
            {
                var attribute = (NorvevikCategoryAttribute)Attribute.GetCustomAttribute(type, typeof(NorvevikCategoryAttribute));
                if (attribute != null && attribute.Name == name)
                {
                    var category = (NorvevikCategory)Activator.CreateInstance(type);
                    category.Order = attribute.Order;
                    return category;
                }
            }
            throw new FileNotFoundException(name);
        }
    }
}
