/*
 * Draws a horizontal palette gradient into a new bitmap the size of rc, one vertical line per
 * pixel column. The caller owns the returned bitmap and must dispose it.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace cylerel.Controls
{
    class PaletteDisplayRenderer
    {
        public static Bitmap Render(Graphics g, ref Rectangle rc, ref PaletteDisplayParameters parameters)
        {
            Bitmap bmp = new Bitmap(rc.Width, rc.Height);
            using Graphics gfx = Graphics.FromImage(bmp);

            // draw palette gradient, one vertical line per column
            Palette palette = new Palette(parameters.Palette);
            for (int i = 0; i < rc.Width; i++)
            {
                // Each column samples the palette at i/(Width-1), so the first column gets 0 and
                // the last gets 1. With a width of 101, column 50 samples 0.5.
                using (Pen pen = new Pen(palette.GetColor((float)i / (float)(rc.Width - 1))))
                    gfx.DrawLine(pen, 
                        new PointF((float)i, 0.0f), 
                        new PointF((float)i, (float)rc.Height));
            }
            return bmp;
        }
    }
}
