/*
 * Group box that paints its own background, border and caption instead of the system look, then
 * gives certain child controls the section colour. Each colour setter calls Invalidate, so a
 * change shows on the next paint.
 */
using System.Windows.Forms;
using System.Drawing;

namespace cylerel.Controls
{
	public class cylerelGroupbox : GroupBox
	{
		private Color m_colorSection = Color.FromArgb(255, 62, 62, 62);
		private Color m_colorText = Color.Orange;
		private Color m_colorBorder = Color.Silver;


		#region Properties

		public Color ColorSection	{ get { return m_colorSection; } set { m_colorSection = value; Invalidate(); } }

		public Color ColorText		{ get { return m_colorText; } set { m_colorText = value; Invalidate(); } }

		public Color ColorBorder	{ get { return m_colorBorder; } set { m_colorBorder = value; Invalidate(); } }

		#endregion

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;

			Rectangle r = new Rectangle(ClientRectangle.Left	+ Margin.Left,
										ClientRectangle.Top		+ Margin.Top,
										ClientRectangle.Width	- Margin.Left - Margin.Right,
										ClientRectangle.Height	- Margin.Top - Margin.Bottom);

			// Shrinking the client area by one pixel on each side keeps the border's right and
			// bottom edges inside the control, since DrawRectangle covers Width+1 by Height+1
			// pixels.
			r = ClientRectangle;
			r.Inflate(-1, -1);
			Pen p = new Pen(m_colorBorder);
			g.FillRectangle(new SolidBrush(m_colorSection),r);
			g.DrawRectangle(p, r);
			g.DrawString(Text, new Font("Arial", 9, FontStyle.Italic | FontStyle.Underline),
				 new SolidBrush(m_colorText), new Point(ClientRectangle.Left + 6, ClientRectangle.Top + 7));
			p.Dispose();

			// Child labels, radio buttons and cylerelCheckbox controls take the section colour so
			// they blend in; for cylerelCheckbox, its first inner control is recoloured as well.
			foreach (Control item in Controls)
			{
				if(item is Label || item is RadioButton || item is cylerelCheckbox)
					item.BackColor = m_colorSection;
				// Indexing Controls[0] requires the checkbox to hold at least one child control.
				if(item is cylerelCheckbox)
					item.Controls[0].BackColor = m_colorSection;
			}

		}

	}
}
