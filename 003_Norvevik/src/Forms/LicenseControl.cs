/*
 * A white panel that asks for a license key, with a prompt label, one text box and an OK/Cancel
 * bar docked at the bottom. Neither button has a click handler; each only carries a DialogResult,
 * so the form hosting this control decides what happens next and reads the key back through
 * LicenseKey.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Norvevik.Forms
{
    /// <summary>
    /// ライセンスキーの入力欄です。OK で入力したキーを、キャンセルで Cancel を返します。
    /// </summary>
    public class LicenseControl : UserControl
    {
        private TextBox m_txtLicenseKey;

        public string LicenseKey
        {
            // Only reading trims: entering or setting "  AB-12 " gives back "AB-12", while the
            // setter stores the text exactly as given.
            get { return m_txtLicenseKey.Text.Trim(); }
            set { m_txtLicenseKey.Text = value; }
        }

        public LicenseControl()
        {
            BackColor = Color.White;
            Label label = new Label();
            label.Text = "ライセンスキーを入力してください。";
            label.Location = new Point(0, 4);
            label.AutoSize = true;

            m_txtLicenseKey = new TextBox();
            m_txtLicenseKey.Name = "m_txtLicenseKey";
            m_txtLicenseKey.Location = new Point(0, 28);
            m_txtLicenseKey.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;

            FlowLayoutPanel buttonPanel = new FlowLayoutPanel();
            buttonPanel.Dock = DockStyle.Bottom;
            buttonPanel.Height = 30;
            // Right to left, so the first button added, Cancel, sits at the far right and OK sits
            // to its left.
            buttonPanel.FlowDirection = FlowDirection.RightToLeft;
            Button cancel = new Button();
            cancel.Text = "キャンセル";
            cancel.DialogResult = DialogResult.Cancel;
            Button ok = new Button();
            ok.Text = "OK";
            ok.DialogResult = DialogResult.OK;
            buttonPanel.Controls.Add(cancel);
            buttonPanel.Controls.Add(ok);

            Controls.Add(label);
            Controls.Add(m_txtLicenseKey);
            Controls.Add(buttonPanel);
            SizeChanged += (sender, e) => m_txtLicenseKey.Width = Width;
        }
    }
}
