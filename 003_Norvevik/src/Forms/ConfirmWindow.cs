/*
 * Builds a white panel with a message label filling the top and a 30-pixel button strip at the
 * bottom; each button carries the DialogResult that the enclosing form returns. When the caller
 * resizes the panel, OnSizeChanged measures the wrapped message and raises the height if the
 * message would not fit.
 */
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

        private Label m_lblMessage;

        public ConfirmWindow(string message, ConfirmWindowButtons buttons)
        {
            BackColor = Color.White;
            FlowLayoutPanel buttonPanel = new FlowLayoutPanel();
            buttonPanel.Dock = DockStyle.Bottom;
            buttonPanel.Height = 30;
            // Right to left means the first button added sits at the right edge: いいえ on the right
            // and はい to its left.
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

            m_lblMessage = new Label();
            m_lblMessage.Dock = DockStyle.Fill;
            m_lblMessage.Padding = new Padding(4);
            m_lblMessage.Text = message;

            Controls.Add(m_lblMessage);
            // The panel is added last so that docking gives it the bottom strip before the label
            // fills what remains.
            Controls.Add(buttonPanel);
        }

        /// <summary>
        /// The height the caller sets grows, when needed, until the whole message fits.
        /// </summary>
        protected override void OnSizeChanged(System.EventArgs e)
        {
            base.OnSizeChanged(e);
            // SizeChanged can fire before the label is created, and then there is nothing to
            // measure.
            if (m_lblMessage == null)
            {
                return;
            }
            // Width - 8 and + 8 match the label's 4-pixel padding on each side, and 30 is the
            // height of the button strip.
            int needed = TextRenderer.MeasureText(m_lblMessage.Text, m_lblMessage.Font, new Size(Width - 8, int.MaxValue), TextFormatFlags.WordBreak).Height + 8 + 30;
            if (Height < needed)
            {
                // Setting Height raises this handler again, which then finds the height large
                // enough and stops.
                Height = needed;
            }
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
