using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace cylerel.Controls
{
	/// <summary>
	/// Draws a features radar (one axis per feature, values 0..1 from the centre outwards) into a
	/// new bitmap the size of rc, over a gradient background.
	/// </summary>
	public class FeaturesRadarRenderer
	{
		public static Bitmap Render(Graphics g, ref Rectangle rc, ref FeaturesRadarParameters parameters)
		{
			// Without one value per name there is nothing to draw.
			if (parameters.FeatureNames == null || parameters.FeatureValues == null
				|| parameters.FeatureNames.Count != parameters.FeatureValues.Count)
				return null;

			Bitmap im = new Bitmap(rc.Width, rc.Height);
			Graphics gr = Graphics.FromImage(im);
			gr.SmoothingMode = SmoothingMode.AntiAlias;

			// color background
			LinearGradientBrush backgroundBrush = new LinearGradientBrush(rc, parameters.BackColor1, parameters.BackColor2, 90.0f);
			gr.FillRectangle(backgroundBrush, rc);
			backgroundBrush.Dispose();

			int count = parameters.FeatureNames.Count;
			PointF center = new PointF(rc.Width / 2.0f, rc.Height / 2.0f);
			// A margin of 10% of the smaller side keeps the dots and names inside the bitmap.
			float radius = Math.Min(rc.Width, rc.Height) * 0.4f;

			// ten reference circles, at 0.1 .. 1.0
			if (parameters.DisplayCircles)
			{
				Pen circlePen = new Pen(parameters.CircleColor);
				for (int i = 1; i <= 10; i++)
				{
					float r = radius * i / 10.0f;
					gr.DrawEllipse(circlePen, center.X - r, center.Y - r, 2 * r, 2 * r);
				}
				circlePen.Dispose();
			}

			// one axis per feature, the first pointing up, then clockwise
			PointF[] ends = new PointF[count];
			PointF[] points = new PointF[count];
			Pen axisPen = new Pen(parameters.AxisColor);
			for (int i = 0; i < count; i++)
			{
				double angle = 2.0 * Math.PI * i / count - Math.PI / 2.0;
				float dx = (float)Math.Cos(angle), dy = (float)Math.Sin(angle);
				float value = parameters.FeatureValues[i];
				ends[i] = new PointF(center.X + dx * radius, center.Y + dy * radius);
				points[i] = new PointF(center.X + dx * radius * value, center.Y + dy * radius * value);
				gr.DrawLine(axisPen, center, ends[i]);
			}
			axisPen.Dispose();

			// the shape made by the values
			if (count > 2)
			{
				SolidBrush fillBrush = new SolidBrush(Color.FromArgb((int)(255 * parameters.FillTransparency), parameters.FillColor));
				gr.FillPolygon(fillBrush, points);
				fillBrush.Dispose();
			}
			if (count > 1)
			{
				Pen linePen = new Pen(parameters.LineColor);
				gr.DrawPolygon(linePen, points);
				linePen.Dispose();
			}

			if (parameters.DisplayDots)
			{
				SolidBrush dotBrush = new SolidBrush(parameters.DotColor);
				foreach (PointF p in points)
					gr.FillEllipse(dotBrush, p.X - 3, p.Y - 3, 6, 6);
				dotBrush.Dispose();
			}

			if (parameters.DisplayNames)
			{
				Font font = new Font("Arial", 8);
				SolidBrush textBrush = new SolidBrush(parameters.TextColor);
				for (int i = 0; i < count; i++)
				{
					SizeF size = gr.MeasureString(parameters.FeatureNames[i], font);
					// Names sit beyond the axis end, on the side the axis points to.
					float x = ends[i].X + (ends[i].X - center.X) * 0.1f - size.Width / 2;
					float y = ends[i].Y + (ends[i].Y - center.Y) * 0.1f - size.Height / 2;
					gr.DrawString(parameters.FeatureNames[i], font, textBrush, x, y);
				}
				textBrush.Dispose();
				font.Dispose();
			}

			gr.Dispose();
			return im;
		}
	}
}
