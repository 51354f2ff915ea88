/*
 * Holds one palette choice, BlackGrayYellow by default, through a plain get/set property.
 */
namespace cylerel.Controls
{
	class PaletteDisplayParameters
	{
		public Palettes Palette
		{
			get
			{
				return m_palette;
			}
			set
			{
				m_palette = value;
			}
		}

		Palettes m_palette = Palettes.BlackGrayYellow;
	}
}
