using System.Drawing;
using System.Windows.Forms;
using cylerel.DSP;

namespace cylerel.Controls
{
	/// <summary>
	/// Parameters structure used to define the appearance of a cepstrogram when rendering one.
	/// </summary>
	public class CepstrogramDisplayParameters
	{
		// ------------------------------------------------------------------------------
		// Public members

		/// <summary>
		/// Cepstrogram used in this visualization.
		/// </summary>
		public Cepstrogram Cepstrogram
		{
			// Null makes Render fill the target rectangle with black and return null instead of a
			// bitmap.
			get { return m_cepstrogram; }
			set { m_cepstrogram = value; }
		}

		/// <summary>
		/// Colors Palette used to generate the cepstrogram's color.
		/// </summary>
		public Palette ColorPalette
		{
			get { return m_palette; }
			set { m_palette = value; }
		}

		// ------------------------------------------------------------------------------
		// Private members

		private Palette m_palette = Palette.Color1;

		private Cepstrogram m_cepstrogram = null;

		/// <summary>
		/// Color palettes available when rendering a cepstrogram.
		/// </summary>
		public enum Palette
		{
			/// <summary>
			/// Color1 selects the ramp built by CepstrogramDisplayRenderer.CreatePalettes.
			/// </summary>
			Color1,
			BlackOnWhite,
			WhiteOnBlack
		}
	}
}
