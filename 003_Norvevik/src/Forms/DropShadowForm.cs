/*
 * Wraps a content control in a fixed, centered dialog whose window class asks for a drop shadow,
 * with an optional system icon on the left. The form sizes itself around the icon and the content
 * when it is built, so the content's size must be set before it is passed in.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Norvevik.Forms
{
    /// <summary>
    /// 影付きのダイアログです。種類のアイコンと中身のコントロールを表示し、中身のボタンの
    /// DialogResult (OK/Cancel/Yes/No) を ShowDialog の結果として返します。閉じるボタンは Cancel です。
    /// </summary>
    public class DropShadowForm : Form
    {
        public enum MessageType
        {
            Warning,
            Question,
            Serial,
            ExportGame,
            Setting
        }

        private const int CS_DROPSHADOW = 0x00020000;

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams createParams = base.CreateParams;
                // CS_DROPSHADOW is a Win32 class style, and it is read when the window handle is
                // created.
                createParams.ClassStyle |= CS_DROPSHADOW;
                return createParams;
            }
        }

        public DropShadowForm(MessageType messageType, Control content, string title)
        {
            Text = title;
            BackColor = Color.White;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;

            int left = 8;
            Icon icon = GetIcon(messageType);
            if (icon != null)
            {
                PictureBox iconBox = new PictureBox();
                iconBox.Image = icon.ToBitmap();
                iconBox.SizeMode = PictureBoxSizeMode.AutoSize;
                iconBox.Location = new Point(8, 8);
                Controls.Add(iconBox);
                // The content starts 8 pixels right of the icon; for example, a 32-pixel icon puts
                // it at 48.
                left = 8 + iconBox.Width + 8;
            }
            content.Location = new Point(left, 8);
            Controls.Add(content);
            // Leaves 8-pixel margins around the content: a 445 by 100 panel beside that icon gives
            // a client area of 501 by 116.
            ClientSize = new Size(left + content.Width + 8, content.Height + 16);
        }

        private static Icon GetIcon(MessageType messageType)
        {
            switch (messageType)
            {
                case MessageType.Warning:
                    return SystemIcons.Warning;
                case MessageType.Question:
                    return SystemIcons.Question;
                case MessageType.Serial:
                    return SystemIcons.Shield;
                // ExportGame and Setting get no icon, so their content starts at x = 8.
                default:
                    return null;
            }
        }
    }
}
