using System.Drawing;
using System.Windows.Forms;

namespace Norvevik.Forms
{
    /// <summary>
    /// バージョン情報のウィンドウです。
    /// </summary>
    public class AboutForm : Form
    {
        public AboutForm()
        {
            Text = Program.ApplicationName + " について";
            BackColor = Color.White;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(320, 120);

            Label label = new Label();
            label.Text = Program.ApplicationName + " " + Program.Version.ToString() + "\n(c) Cylerel";
            label.Location = new Point(12, 12);
            label.Size = new Size(296, 60);

            Button ok = new Button();
            ok.Text = "OK";
            ok.DialogResult = DialogResult.OK;
            ok.Location = new Point(233, 85);
            // AcceptButton lets Enter press OK, and its DialogResult closes the form when it is
            // shown with ShowDialog.
            AcceptButton = ok;

            Controls.Add(label);
            Controls.Add(ok);
        }
    }
}
