using System;
using System.Drawing;
using cylerel.DSP;

namespace cylerel.Controls
{
	/// <summary>
	/// Export functions to generate cepstrogram (in form of a gray pixel bitmap).
	/// </summary>
	public class CepstrogramDisplayRenderer
    {
		// ====================================================================
		// Public methods

		/// <summary>
		/// Create the color palettes used by Render when generating bitmap.
		/// </summary>
		public static void CreatePalettes()
		{
			// This must run before Render; until then the palette arrays hold default, fully
			// transparent colours. The four 64-entry segments build one 256-entry ramp: black to
			// blue, blue to magenta, magenta to red, then red to yellow. The step of 4 keeps each
			// channel within 0..252, e.g. i=63 gives 252.
			for (int i=0; i<64; i++)
				m_colorPalette1[i] = Color.FromArgb(0, 0, i*4);
			for (int i = 0; i < 64; i++)
				m_colorPalette1[i + 64] = Color.FromArgb(i * 4, 0, 255);
			for (int i = 0; i < 64; i++)
				m_colorPalette1[i + 128] = Color.FromArgb(255, 0, 255 - i*4);
			for (int i = 0; i < 64; i++)
				m_colorPalette1[i + 192] = Color.FromArgb(255, i*4, 0);
	
			for (int i = 0; i < 256; i++)
				m_wbPalette[i] = Color.FromArgb(i, i, i);
			for (int i = 0; i < 256; i++)
				m_bwPalette[i] = Color.FromArgb(255-i, 255-i, 255-i);
		}

		/// <summary>
		/// Generate an image using the analysis data contained in a cepstrogram object.
		/// </summary>
		/// <param name="gr">The graphics context to use.</param>
		/// <param name="rc">The bitmap size.</param>
		/// <param name="parameters">The display parameters to use, including the cepstrogram analysis.</param>
		/// <returns>The generated bitmap.</returns>
		public static Bitmap Render(Graphics gr, ref Rectangle rc, ref CepstrogramDisplayParameters parameters)
        {
			// With no cepstrogram, the target is only filled with black and no bitmap is returned.
			if (parameters.Cepstrogram == null)
			{
				SolidBrush blackbrush = new SolidBrush(Color.Black);
				gr.FillRectangle(blackbrush, rc);
				blackbrush.Dispose();
				return null;
			}

			// Normalizing comes first because the palette index is 255 * magnitude, so magnitudes
			// must lie in 0..1. A magnitude of 1.0 maps to entry 255.
			parameters.Cepstrogram.Normalize();

			Color[] palette = new Color[256];
			switch (parameters.ColorPalette)
			{
				case CepstrogramDisplayParameters.Palette.Color1:			palette = m_colorPalette1;			break;
				case CepstrogramDisplayParameters.Palette.BlackOnWhite:		palette = m_bwPalette;				break;
				case CepstrogramDisplayParameters.Palette.WhiteOnBlack:		palette = m_wbPalette;				break;
			}

			uint numWindowUsed = (uint)parameters.Cepstrogram.Frames.Length;
			uint numCoeffsUsed = parameters.Cepstrogram.NumCoeffs;

			// Each frame gets an equal share of the width, e.g. a width of 400 over 100 frames
			// gives 4 px per frame.
			float xmultiplier = rc.Width/(float)numWindowUsed;
			float ymultiplier = rc.Height/(float)numCoeffsUsed;
			Bitmap bmp = new Bitmap((int)(numWindowUsed*xmultiplier), (int)(numCoeffsUsed*ymultiplier));
			// The cells go into the returned bitmap, which the control keeps and draws on every paint.
			Graphics bmpGraphics = Graphics.FromImage(bmp);

			Palette p = new Palette(Palettes.BlackAndWhite);
			for (int i=0; i<numWindowUsed; i++)
			{
				for (int j=0; j<parameters.Cepstrogram.Frames[i].Magnitudes.Length; j++)
				{
					float x = i*xmultiplier;
					// The coefficient index is flipped so that coefficient 0 sits at the bottom of
					// the image.
					float y = (parameters.Cepstrogram.Frames[i].Magnitudes.Length - j - 1)*ymultiplier;
					using (SolidBrush cellBrush = new SolidBrush(palette[(int)(255 * parameters.Cepstrogram.Frames[i].Magnitudes[j])]))
						bmpGraphics.FillRectangle(cellBrush, x, y, xmultiplier, ymultiplier);
				}
			}
			bmpGraphics.Dispose();

			return bmp;
		}

		// ====================================================================
		// Private members

		// Various palettes for coloring the cepstrogram
		static private System.Drawing.Color[] m_colorPalette1 = new Color[256];	// from ice blue to red, black in between
		static private System.Drawing.Color[] m_bwPalette = new Color[256];	// black background, white spectrum
		static private System.Drawing.Color[] m_wbPalette = new Color[256];	// white background, black spectrum
    }
}
