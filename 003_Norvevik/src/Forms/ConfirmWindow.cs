using System.Drawing;
using System.Windows.Forms;

namespace Norvevik.Forms
{
    /// <summary>
    /// メッセージとボタン (OK、または はい/いいえ) を表示する、DropShadowForm の中身です。
    /// 押したボタンの DialogResult がダイアログの結果になります。大きさは呼び出し側が決めます。
    /// </summary>
    public class ConfirmWindow : UserControl
    {
        public enum ConfirmWindowButtons
        {
            OK,
            YesNo
        }

        public ConfirmWindow(string message, ConfirmWindowButtons buttons)
        {
            BackColor = Color.White;
            FlowLayoutPanel buttonPanel = new FlowLayoutPanel();
            buttonPanel.Dock = DockStyle.Bottom;
            buttonPanel.Height = 30;
            buttonPanel.FlowDirection = FlowDirection.RightToLeft;
            if (buttons == ConfirmWindowButtons.YesNo)
            {
                buttonPanel.Controls.Add(NewButton("いいえ", DialogResult.No));
                buttonPanel.Controls.Add(NewButton("はい", DialogResult.Yes));
            }
            else
            {
                buttonPanel.Controls.Add(NewButton("OK", DialogResult.OK));
            }

            Label messageLabel = new Label();
            messageLabel.Dock = DockStyle.Fill;
            messageLabel.Padding = new Padding(4);
            messageLabel.Text = message;

            Controls.Add(messageLabel);
            Controls.Add(buttonPanel);
        }

        private static Button NewButton(string text, DialogResult result)
        {
            Button button = new Button();
            button.Text = text;
            button.DialogResult = result;
            button.Size = new Size(75, 23);
            return button;
        }
    }
}
