using System;
using System.Linq;
using System.Windows.Forms;

namespace Synths.Tests
{
    /// <summary>
    /// Runs an action that may show a modal message box, closing every open form from a timer.
    /// </summary>
    public static class Dialogs
    {
        public static T CloseAll<T>(Func<T> action)
        {
            using (Timer timer = new Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                        form.Close();
                };
                timer.Start();
                return action();
            }
        }
    }
}
