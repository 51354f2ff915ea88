/*
 * Holds one named look for the spectral bands display: background gradient colours and angle, edge
 * colour, band count and palette, all as public fields set by either constructor.
 */
using System.Drawing;
using cylerel.DSP;

namespace cylerel.Controls
{
	/// <summary>
	/// Definition of the presets available when rendering spectral bands.
	/// </summary>
	internal class SpectralBandsDisplayPreset
	{
		public SpectralBandsDisplayParameters.Preset	m_preset;
		
		public Color									m_backgroundColor1;
		
		public Color									m_backgroundColor2;

		public float									m_gradientAngle;
		
		public Color									m_edgeColor;
		
		public uint										m_numBands;
		
		public Palette									m_palette;


		/// <summary>
		/// Copies another preset field by field, so a stored preset can be duplicated and its
		/// value-type fields changed without touching the original.
		/// </summary>
		public SpectralBandsDisplayPreset(SpectralBandsDisplayPreset copy)
		{
			m_preset								= copy.m_preset;
			m_backgroundColor1						= copy.m_backgroundColor1;
			m_backgroundColor2						= copy.m_backgroundColor2;
			m_edgeColor								= copy.m_edgeColor;
			m_gradientAngle							= copy.m_gradientAngle;
			m_numBands								= copy.m_numBands;
			m_palette								= copy.m_palette;
		}

		/// <summary>
		/// numBand becomes m_numBands; no argument is checked here.
		/// </summary>
		public SpectralBandsDisplayPreset(SpectralBandsDisplayParameters.Preset preset, Color background1, Color background2, float gradientAngle, Color edgeColor, uint numBand, Palette palette)
		{
			m_preset								= preset;
			m_backgroundColor1						= background1;
			m_backgroundColor2						= background2;
			m_gradientAngle							= gradientAngle;
			m_edgeColor								= edgeColor;
			m_numBands								= numBand;
			m_palette								= palette;
		}
	};

}
