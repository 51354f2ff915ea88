using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Collections.Generic;

namespace cylerel.Controls
{
	public class SpectrogramDisplayRenderer
	{
		/// <summary>
		/// Returns null and fills rc with black when there is no spectrogram. Otherwise it returns
		/// a new bitmap that the caller owns and must dispose. Normalize runs on every call and
		/// changes the spectrogram in place.
		/// </summary>
		public static Bitmap Render(Graphics gr, ref Rectangle rc, ref SpectrogramDisplayParameters parameters, int zoomLevel)
		{
			gr.SmoothingMode = SmoothingMode.AntiAlias;
			

			if (parameters.Spectrogram == null)
			{
				SolidBrush blackBrush = new SolidBrush(Color.Black);
				gr.FillRectangle(blackBrush, rc);
				blackBrush.Dispose();
				return null;
			}

			parameters.Spectrogram.Normalize();
			// Seconds between consecutive frames. For example, a slide of 512 at 44100 Hz gives
			// about 11.6 ms.
			float timeStep = (float) parameters.Spectrogram.WindowSlide / parameters.Spectrogram.SampleRate;

			Bitmap bitmap = null;
			if (parameters.DisplayMode == SpectrogramDisplayParameters.Mode.Sonogram)
			{
				int availableFrames = parameters.MaxFrame - parameters.MinFrame;
				int availableBins = parameters.Spectrogram.Frames[0].Magnitudes.Length;

				float xScalar = (float) rc.Width / (float) availableFrames;
				// Width of one frequency bin. For example, 513 bins at 44100 Hz gives 44100 /
				// 1024, about 43.07 Hz per bin.
				float freqStep = parameters.Spectrogram.SampleRate / ((availableBins - 1) * 2.0f);

				float secondsCovered = ((availableFrames - 1) * (float) parameters.Spectrogram.WindowSlide 
					+ (availableBins - 1) * 2.0F) / parameters.Spectrogram.SampleRate;
				float secondsPerPixel = secondsCovered / rc.Width;

				// The first bin shown at the bottom row. With about 43 Hz bins, a MinFreq of 1000
				// gives bin 23.
				int lowBin = (int) (parameters.MinFreq / freqStep);
				float yScalar = (parameters.MaxFreq - parameters.MinFreq) / freqStep;
				float yFreqStep = yScalar / rc.Height;
				float freqPerPixel = (parameters.MaxFreq - parameters.MinFreq) / rc.Height;

				bitmap = new Bitmap(rc.Width, rc.Height);

				for (int x = 0; x < bitmap.Width; x++)
				{
					for (int y = 0; y < bitmap.Height; y++)
					{
						// Integer arithmetic maps the pixel columns onto the frames from MinFrame
						// up to, but not including, MaxFrame. Several columns can repeat a frame,
						// or frames can be skipped.
						int frame = parameters.MinFrame + (int) (x * availableFrames / rc.Width );
						int bin = Math.Min(lowBin + (int) (y * yFreqStep), availableBins - 1);

						// apply the magnitude gain and clamp to the displayable range
						float value = (float) (parameters.Spectrogram.Frames[frame].Magnitudes[bin] * 255.0f * parameters.Scalar);
						// After the gain Scalar, magnitudes are clamped to the range 0 to 255
						// before being passed to the palette as a value from 0 to 1.
						if (value > 255) value = 255;
						else if (value < 0) value = 0;

						// The row is flipped so that low frequencies appear at the bottom of the
						// image.
						bitmap.SetPixel(x, bitmap.Height - y - 1, parameters.ColorPalette.GetColor(value / 255.0f));
					}
				}

				// draw frequency tracks if any
				if (parameters.FrequencyTracks != null && !parameters.HideFrequencyTracks)
				{
					// initialize our graphics device
					using Graphics g = Graphics.FromImage(bitmap);
					g.InterpolationMode = InterpolationMode.HighQualityBicubic;
					g.SmoothingMode = SmoothingMode.AntiAlias;
					
					// initialize a pen
					Brush lineBrush = new SolidBrush(parameters.FrequencyTrackColor);
					Pen p = new Pen(lineBrush);

					// draw each as a curve
					foreach(FrequencyTrack track in parameters.FrequencyTracks)
					{
						// do a quick transform
						List<Point> points = new List<Point>();
						
						// actually visit each point
						for (int i = 0; i < track.Length; i++)
						{
							FrequencyTrack.FrequencyTrackPoint pt = track.GetPoint(i);

							// determine where we should plot this point
							int x = (int) ((pt.Offset / timeStep - parameters.MinFrame) / availableFrames * bitmap.Width);
							int y = bitmap.Height - 1 - (int) ((pt.Frequency - parameters.MinFreq) / freqPerPixel);

							// check out of bounds
							if (x < 0 || x >= bitmap.Width || y < 0 || y >= bitmap.Height)
								continue;
							points.Add(new Point(x, y));
						}

						// visit points and draw curve
						if (points.Count == 0)
							continue;
							
						// draw the curve
						if (points.Count > 1)
							g.DrawCurve(p, points.ToArray());

						// draw point areas
						for (int i = 0; i < points.Count; i++)
						{
							using (SolidBrush pointBrush = new SolidBrush(parameters.FrequencyTrackPointColor))
								g.FillEllipse(pointBrush, 
									(int) points[i].X - 2, (int) points[i].Y - 2, 5, 5);
						}
					}

					// dispose
					lineBrush.Dispose();
					p.Dispose();

				}

				// draw markers and labels
				if (parameters.Markers != null)
				{
					using Graphics g = Graphics.FromImage(bitmap);
					g.InterpolationMode = InterpolationMode.HighQualityBicubic;
					g.SmoothingMode = SmoothingMode.AntiAlias;

					// iterate over each pixel we have available
					Font drawFont = new Font(parameters.MarkerParameters.FontName, parameters.MarkerParameters.FontSize, parameters.MarkerParameters.FontStyle);

					for (int x = 0; x < bitmap.Width; x++)
					{
						int frame = parameters.MinFrame + (int) (x * availableFrames / rc.Width );
						uint offset = parameters.Spectrogram.Frames[frame].Offset;

						// iterate over all the markers
						foreach (Segment<float> s in parameters.Markers)
						{
							// A marker is drawn only where a frame's Offset exactly equals its
							// StartOffset. Markers that fall between frames, or outside the
							// visible range, produce no line.
							if (s.StartOffset != offset)
								continue;

							// the range is good to go
							g.DrawLine(new Pen(parameters.MarkerParameters.MarkerColor), (float) x, 0.0f, (float) x, (float) bitmap.Height - 1);

							// draw the label if it exists
							if (parameters.MarkerParameters.DisplayLabel)
							{
								switch(parameters.MarkerParameters.LabelPosition)
								{
									case MarkerDisplayParameters.MarkerLabelPosition.TopLeft:
										// Labels are drawn onto gr, the target surface, while the
										// marker lines go into the bitmap, so the labels are not
										// part of the returned image.
										gr.DrawString(s.Label, drawFont, new SolidBrush(parameters.MarkerParameters.LabelColor), (float) x + 4.0f, 2.0f);
										break;

									case MarkerDisplayParameters.MarkerLabelPosition.BottomLeft:
										gr.DrawString(s.Label, drawFont, new SolidBrush(parameters.MarkerParameters.LabelColor), (float) x + 4.0f, (float) (bitmap.Height - 16));
										break;
								}
							}
						}
					}
					
					// make sure to drop the font if it exists
					drawFont.Dispose();
				}
			}
			else if (parameters.DisplayMode == SpectrogramDisplayParameters.Mode.Waterfall)
			{
				int availableY = parameters.Spectrogram.Frames.Length;
				int availableX = parameters.Spectrogram.Frames[0].Magnitudes.Length;
				
				const int MINIMUM_Y_GAP = 5;
				// The zoom level sets both the horizontal and vertical pixels per bin and per
				// frame. For example, 1024 frames at zoom 2 give a height of 1024*2+50 = 2098.
				int xGap = zoomLevel;
				int yGap = zoomLevel;
				int xScale = zoomLevel;
				const float verticalSpace = 50.0f;

				// these are the width and the height of the canvas we need
				int bitmapWidth = availableX * xScale + availableY * xGap;
				int bitmapHeight = availableY * yGap + (int) verticalSpace;

				// create the new canvas
				bitmap = new Bitmap(bitmapWidth, Math.Max(bitmapHeight, rc.Height));
				using Graphics g = Graphics.FromImage(bitmap);

				// create gradient brush
				Color start = Color.Black;
				Color end = Color.DarkGray;
				LinearGradientBrush brush = new LinearGradientBrush(new Point(0, 0), new Point(bitmapWidth - 1, bitmapHeight - 1), start, end);

				// draw the background gradient
				g.FillRectangle(brush, 0, 0, bitmapWidth - 1, Math.Max(bitmapHeight - 1, rc.Height - 1));
				brush.Dispose();

				// draw in reverse order
				for (int y = availableY - 1; y >= 0; y--)
				{
					Point[] points = new Point[availableX];

					// do an X/Y iteration and recalc our points
					for (int x = 0; x < availableX; x++)
					{
						points[x].X = x * xScale + y * xGap;
						// Each frame is shifted up by y*yGap and its normalized magnitude is
						// scaled to at most 50 pixels of height.
						points[x].Y = bitmap.Height - MINIMUM_Y_GAP - (int) ((parameters.Spectrogram.Frames[y].Magnitudes[x]) * verticalSpace) 
							- (y * yGap);
					}

					// now we actually draw the line as a curve in the palette color
					Color c = parameters.ColorPalette.GetColor((float) y / (float) (availableY - 1));
					using (Pen curvePen = new Pen(c))
						g.DrawCurve(curvePen, points);
				}

				// draw frequency tracks if any
				if (parameters.FrequencyTracks != null && !parameters.HideFrequencyTracks)
				{
					foreach(FrequencyTrack track in parameters.FrequencyTracks)
					{
						// do a quick transform
						Point[] transform = new Point[track.Length];
						
						// actually visit each point
						for (int i = 0; i < track.Length; i++)
						{
							// Converts a frequency into a bin index: frequency times bins, divided
							// by half the sample rate.
							int x = (int) (track.GetPoint(i).Frequency * (availableX) * 2.0f / parameters.Spectrogram.SampleRate);
							int y = (int) (track.GetPoint(i).Offset / timeStep);

							transform[i].X = x * xScale + y * xGap;
							transform[i].Y = bitmap.Height - MINIMUM_Y_GAP - (int) ((track.GetPoint(i).Magnitude) * verticalSpace) 
								- (y * yGap); 					
						}

						// draw the curve
						if (track.Length > 1)
							g.DrawLines(new Pen(parameters.FrequencyTrackColor), transform);

						// draw point areas
						for (int i = 0; i < track.Length; i++)
						{
							using (SolidBrush pointBrush = new SolidBrush(parameters.FrequencyTrackPointColor))
								g.FillEllipse(pointBrush, 
									(int) transform[i].X - 2, (int) transform[i].Y - 2, 4, 4);
						}
					}
				}
			}


			// return the results
			return bitmap;
		}
	}
}
