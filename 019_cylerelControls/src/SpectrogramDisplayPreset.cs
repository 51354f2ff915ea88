/*
 * Pairs a spectrogram preset identifier with the palette it uses; one constructor copies both
 * fields from another preset, the other sets them directly.
 */
using System.Windows.Forms;
using cylerel.DSP;


namespace cylerel.Controls
{
	/// <summary>
	/// Definition of the presets available when rendering spectrogram.
	/// </summary>
	internal class SpectrogramDisplayPreset
	{
		public SpectrogramDisplayParameters.Preset		m_preset;
		public Palette									m_palette;


		public SpectrogramDisplayPreset(SpectrogramDisplayPreset copy)
		{
			m_preset			= copy.m_preset;
			m_palette			= copy.m_palette;
		}

		public SpectrogramDisplayPreset(SpectrogramDisplayParameters.Preset preset, Palette palette)
		{
			m_preset			= preset;
			m_palette			= palette;
		}
	};
}
