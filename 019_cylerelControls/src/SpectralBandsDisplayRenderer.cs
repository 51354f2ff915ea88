/*
 * Draws a bar chart of spectral band levels into a new bitmap the size of rc. Band values come
 * straight from parameters.Bands, or are derived from a spectrum, a spectrogram, or a signal
 * analysed into a spectrogram; the spectrum's bins are grouped into ERB-spaced bands. Bars sit
 * inside a 2% margin, are filled solid or with a palette gradient, then outlined.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using cylerel.DSP;

namespace cylerel.Controls
{
	public class SpectralBandsDisplayRenderer
	{
		public static Bitmap Render(Graphics g, ref Rectangle rc, ref SpectralBandsDisplayParameters parameters)
		{
			Bitmap im = new Bitmap(rc.Width, rc.Height);
			using Graphics gr = Graphics.FromImage(im);
			gr.SmoothingMode = SmoothingMode.AntiAlias;

			// color background
			LinearGradientBrush backgroundBrush = new LinearGradientBrush(rc, parameters.BackColor1, parameters.BackColor2, parameters.BackAngle);
			gr.FillRectangle(backgroundBrush, rc);
			backgroundBrush.Dispose();

			// With no data source the caller still gets the gradient background.
			if (parameters.Signal == null && parameters.Spectrum == null && parameters.Spectrogram == null && parameters.Bands == null)
				return im;

			uint numbands = parameters.AnalysisSettings.NumBands;
			// Supplied bands override the configured count, and the new count is written back into
			// the caller's AnalysisSettings.
			if(parameters.Bands != null && numbands != parameters.Bands.Length)
				parameters.AnalysisSettings.NumBands = (uint)parameters.Bands.Length;

			// generate spectrogram
			float[] bands = null;
			if(parameters.Bands != null)
			{
				bands = parameters.Bands;
			}
			else
			{
				Spectrogram spectrogram = null;
				if(parameters.Signal != null)	spectrogram = new Spectrogram(parameters.Signal.Data, (int)parameters.AnalysisSettings.WindowSize, parameters.AnalysisSettings.WindowSlide, parameters.AnalysisSettings.WindowType, parameters.Signal.SampleRate);
				// A supplied spectrogram wins over one computed from the signal, and a supplied
				// spectrum (below) wins over both.
				if(parameters.Spectrogram != null)	spectrogram = parameters.Spectrogram;

				Spectrum spectrum = null;
				if(parameters.Spectrum != null)		spectrum = parameters.Spectrum;
				else
				{
					// Without a spectrum, one is built by summing every frame's magnitudes bin by
					// bin, sized from the first frame.
					spectrum = new Spectrum((int)(spectrogram.Frames[0].Size));
					spectrum.SampleRate = spectrogram.SampleRate;
					for(int i=0; i<spectrogram.Frames.Length; i++)
						for(int j=0; j<spectrum.Size; j++)
							spectrum.Magnitudes[j] += spectrogram.Frames[i].Magnitudes[j];
				}

				// indexes maps each bin, plus one entry past the last, to a band; sizes counts the
				// entries per band.
				int[] indexes = new int[spectrum.Size + 1];
				int[] sizes = new int[numbands];
				float[] freqrefs = Converter.GetERBFrequencies(0, spectrum.SampleRate/2f, (uint)numbands);

				int curband = 0;
				for(int i=0; i<indexes.Length; i++)
				{
					// Bin frequencies run from 0 to Nyquist: at 44100 Hz with 512 bins each step
					// is about 43.07 Hz, so bin 10 is near 430.7 Hz; curband only moves forward.
					float freq = i*(float)(spectrum.SampleRate/2f)/(float)(spectrum.Size);
					while(freq > freqrefs[curband])
						curband++;
					indexes[i] = curband;
					sizes[curband]++;
				}

				bands = new float[numbands];
				bool peak = parameters.AnalysisSettings.BandCalculationMode == SpectralBandsDisplayParameters.SpectralBandsAnalysisSettings.BandCalculation.Peak;
				for(int i=0; i<spectrum.Size; i++)
				{
					bands[indexes[i]] = peak ? Math.Max(bands[indexes[i]], spectrum.Magnitudes[i]) : bands[indexes[i]] + spectrum.Magnitudes[i];
				}

				// Each band takes its largest bin in Peak mode, or is averaged over its bin count,
				// then everything is scaled so the largest band is 1.
				float maxband = 0;
				for(uint i=0; i<numbands; i++)
				{
					if(!peak) bands[i] /= sizes[i];
					if(bands[i] > maxband) maxband = bands[i];
				}

				for(uint i=0; i<numbands; i++)
					bands[i] /= maxband;
			}

			int xmargin = (int)(rc.Width*0.02f);
			if(xmargin == 0) xmargin = 1;
			int ymargin = (int)(rc.Height*0.02f);
			if(ymargin == 0) ymargin = 1;
			int bwidth = rc.Width - xmargin * 2;
			int bheight = rc.Height - ymargin * 2;
			numbands = (uint)(bands.Length);

			// ---------------------------------------------------------------
			// Compute rect for each band
			Rectangle[] rects = new Rectangle[numbands];
			for(int i=0; i<numbands; i++)
			{
				// Edges split bwidth-1 pixels and truncate, so widths can differ by one: bwidth
				// 288 with 10 bands gives band 0 width 28 and band 1 width 29; zero width means
				// more bands than pixels.
				rects[i].X = (int)(i * (float)(bwidth - 1) / numbands);
				rects[i].Width = (int)((i + 1) * (float)(bwidth - 1) / numbands) - rects[i].X;
				rects[i].X += xmargin;
				if(rects[i].Width == 0)
					throw new Exception("Number of bands too big to be displayed on this bitmap size");

				rects[i].Height = (int)((bheight-1) * bands[i]);
				rects[i].Y = bheight - 1 - rects[i].Height + ymargin;
			}

			// ---------------------------------------------------------------
			// Fill rectangles
			if(parameters.BandFillingMode == SpectralBandsDisplayParameters.FillingMode.Solid)
			{
				using (SolidBrush bandBrush = new SolidBrush(parameters.BandColor))
					gr.FillRectangles(bandBrush, rects);
			}
			else
			{
				for(int i=0; i<numbands; i++)
				{
					for(int j=0; j<rects[i].Height; j++)
					{
						// Lines go upward from each bar's base; the palette position
						// j/(rc.Height-1) depends on absolute height, so every bar shows the same
						// colour at the same level.
						float k = (float)(rc.Height - 1 - j) / (float)(rc.Height - 1);
						Color c = parameters.BandPalette.GetColor(1.0f - k);
						using (Pen pen = new Pen(c, 1))
							gr.DrawLine(pen, rects[i].Left, rc.Height - 1 - j - ymargin, rects[i].Right, rc.Height - 1 - j - ymargin);
					}
				}
			}

			// ---------------------------------------------------------------
			// Draw rectangles borders
			using (Pen borderPen = new Pen(parameters.BorderColor, 1))
				gr.DrawRectangles(borderPen, rects);

			return im;
		}
    }
}
