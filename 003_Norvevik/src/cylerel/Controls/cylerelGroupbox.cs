/*
 * A GroupBox that draws itself: it fills the client area, inset by one pixel, with ColorSection
 * and outlines it in ColorBorder. It then writes the caption in 9-pt underlined italic Arial with
 * ColorText and recolours matching child backgrounds. Each colour setter calls Invalidate, so a
 * change shows on the next paint.
 */
#region using

using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

#endregion using

namespace cylerel.Controls
{
	public class cylerelGroupbox : GroupBox
	{
		private Color m_colorSection = Color.FromArgb(255,62,62,62);
		private Color m_colorText = Color.Orange;
		private Color m_colorBorder = Color.Silver;

		public Color ColorSection
		{
			get { return this.m_colorSection; }
			set { this.m_colorSection = value; Invalidate(); }
		}

		public Color ColorText
		{
			get { return this.m_colorText; }
			set { this.m_colorText = value; Invalidate(); }
		}

		public Color ColorBorder
		{
			get { return this.m_colorBorder; }
			set { this.m_colorBorder = value; Invalidate(); }
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics G = e.Graphics;
			G.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
			Rectangle R = new Rectangle(ClientRectangle.Left + Margin.Left,
										ClientRectangle.Top + Margin.Top,
										ClientRectangle.Width - Margin.Left - Margin.Right,
										ClientRectangle.Height - Margin.Top - Margin.Bottom);
			R = this.ClientRectangle;
			// Shrinks the rectangle by one pixel on each side so the border stays inside the
			// control: a 100×50 client area becomes 98×48 at (1,1).
			R.Inflate(-1, -1);

			Pen borderPen = new Pen(m_colorBorder);
			G.FillRectangle(new SolidBrush(m_colorSection), R);
			G.DrawRectangle(borderPen, R);
			// The caption sits 6 pixels right and 7 down from the client corner, whatever Padding
			// or Margin say.
			G.DrawString(this.Text, new Font("Arial", 9.0f, FontStyle.Underline | FontStyle.Italic), new SolidBrush(m_colorText), new Point(this.ClientRectangle.Left + 6, this.ClientRectangle.Top + 7));
			borderPen.Dispose();

			// Child labels, radio buttons and checkboxes are recoloured on every paint so they
			// keep matching ColorSection; an cylerelCheckbox must have at least one child control.
			foreach(Control control in this.Controls)
			{
				// Other child types keep their own BackColor.
				if((control is Label) || (control is RadioButton) || (control is cylerelCheckbox))
				{
					control.BackColor = m_colorSection;
				}
				if(control is cylerelCheckbox)
				{
					control.Controls[0].BackColor = m_colorSection;
				}
			}
		}
	}
}
