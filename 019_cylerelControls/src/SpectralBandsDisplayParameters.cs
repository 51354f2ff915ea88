/*
 * Holds everything the spectral bands display works from: band palette and colour, border colour,
 * a two-colour background with an angle, the filling mode, analysis settings and the four
 * data-source fields. The data-source fields are independent here; keeping only one of them set is
 * done by the control's setters. Each instance builds six colour presets into a list in its
 * constructor. AssignPreset copies a matching preset's values in, either from the Preset
 * constructor or from the write-only ColorPreset property. GradientPoint, a fixed colour stop
 * whose position must lie in [0,1], is defined alongside.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace cylerel.Controls
{
	public class SpectralBandsDisplayParameters
	{
		public enum FillingMode
		{
			Solid,
			Gradient
		}

		/// <summary>
		/// Every value gets one entry in m_presets from InitializePresets; AssignPreset finds
		/// presets by this value.
		/// </summary>
		public enum Preset
		{
			ClassicEQ,
			IcedBars,
			SlickGray,
			Tron,
			TropicalIsland,
			Vermillion
		}

		#region Members, properties
		#region bands
		/// <summary>
		/// The default palette matches the one in the ClassicEQ preset.
		/// </summary>
		Palette m_bandPalette = new Palette(Palettes.EQ);
		public Palette BandPalette
		{
			get
			{
				return m_bandPalette;
			}
			set
			{
				m_bandPalette = value;
			}
		}

		/// <summary>
		/// No preset touches this colour; only its own setter changes it.
		/// </summary>
		Color m_bandColor = Color.Gray;
		public Color BandColor
		{
			get
			{
				return m_bandColor;
			}
			set
			{
				m_bandColor = value;
			}
		}

		Color m_borderColor = Color.Black;
		public Color BorderColor
		{
			get
			{
				return m_borderColor;
			}
			set
			{
				m_borderColor = value;
			}
		}

		Color m_backColor1 = Color.White;
		public Color BackColor1
		{
			get
			{
				return m_backColor1;
			}
			set
			{
				m_backColor1 = value;
			}
		}

		Color m_backColor2 = Color.LightGray;
		public Color BackColor2
		{
			get
			{
				return m_backColor2;
			}
			set
			{
				m_backColor2 = value;
			}
		}

		FillingMode m_fillingMode = FillingMode.Gradient;
		public FillingMode BandFillingMode
		{
			get
			{
				return m_fillingMode;
			}
			set
			{
				m_fillingMode = value;
			}
		}

		float m_backAngle = 45.0f;
		public float BackAngle
		{
			get
			{
				return m_backAngle;
			}
			set
			{
				m_backAngle = value;
			}
		}
		#endregion
		#region analysis settings
		/// <summary>
		/// A mutable nested class. The control hands out this same instance, so edits made through
		/// it take effect on the shared parameters directly.
		/// </summary>
		public class SpectralBandsAnalysisSettings
		{
			#region band grouping computation enum
			public enum BandCalculation
			{
				Average,
				Peak
			}
			#endregion

			#region member variables

			//band grouping
			uint m_numBands = 8;
			BandCalculation m_bandCalculation = BandCalculation.Average;

			//spectrum calculation
			uint m_windowSize = 1024;
			uint m_windowSlide = 512;
			cylerel.DSP.Window.WindowType m_windowType = cylerel.DSP.Window.WindowType.Hanning;
			#endregion
			#region construct
			/// <summary>
			/// Sets the same values as the field initializers: 8 bands averaged, a 1024 window, a
			/// 512 slide and a Hanning window.
			/// </summary>
			public SpectralBandsAnalysisSettings()
			{
				m_bandCalculation	= BandCalculation.Average;
				m_numBands			= 8;
				m_windowSize		= 1024;
				m_windowSlide		= 512;
				m_windowType		= cylerel.DSP.Window.WindowType.Hanning;
			}

			/// <summary>
			/// Unlike the NumBands setter, this stores numBands as given without raising values
			/// below 2.
			/// </summary>
			public SpectralBandsAnalysisSettings(uint numBands, BandCalculation bandCalculation, uint windowSize, uint windowSlide, cylerel.DSP.Window.WindowType windowType)
			{
				m_numBands			= numBands;
				m_bandCalculation	= bandCalculation;
				m_windowSize		= windowSize;
				m_windowSlide		= windowSlide;
				m_windowType		= windowType;
			}
			#endregion
			#region properties
			public uint NumBands
			{
				get
				{
					return m_numBands;
				}
				set
				{
					// Stores the value, then raises it to a floor of 2; for example, 0 or 1
					// becomes 2 and 8 stays 8.
					m_numBands = value;
					if( m_numBands < 2 ) //can't have one band for instance.
						m_numBands = 2;
				}
			}

			public BandCalculation BandCalculationMode
			{
				get
				{
					return m_bandCalculation;
				}
				set
				{
					m_bandCalculation = value;
				}
			}

			public uint WindowSize
			{
				get
				{
					return m_windowSize;
				}
				set
				{
					// Takes any uint, zero included, with no check.
					m_windowSize = value;
				}
			}


			public uint WindowSlide
			{
				get
				{
					return m_windowSlide;
				}
				set
				{
					// Takes any uint with no check against WindowSize.
					m_windowSlide = value;
				}
			}


			public cylerel.DSP.Window.WindowType WindowType
			{
				get
				{
					return m_windowType;
				}
				set
				{
					m_windowType = value;
				}
			}
			#endregion
		}

		/// <summary>
		/// A default settings object is created per instance; the setter replaces the reference as
		/// given.
		/// </summary>
		SpectralBandsAnalysisSettings m_analysisSettings = new SpectralBandsAnalysisSettings();
		/// <summary>
		/// the settings used to preform spectral analysis
		/// </summary>
		public SpectralBandsAnalysisSettings AnalysisSettings
		{
			get
			{
				return m_analysisSettings;
			}
			set
			{
				m_analysisSettings = value;
			}
		}
		#endregion
		#region signal / spectrum / spectrogram / bands
		#region spectrogram
		Spectrogram m_spectrogram = null;
		public Spectrogram Spectrogram
		{
			get
			{
				return m_spectrogram;
			}
			set
			{
				m_spectrogram = value;
			}
		}
		#endregion
		#region spectrum
		Spectrum m_spectrum = null;
		public Spectrum Spectrum
		{
			get
			{
				return m_spectrum;
			}
			set
			{
				m_spectrum = value;
			}
		}
		#endregion
		#region signal
		Signal m_signal = null;
		public Signal Signal
		{
			get
			{
				return m_signal;
			}
			set
			{
				m_signal = value;
			}
		}
		#endregion
		#region bands
		float[] m_bands = null;
		public float[] Bands
		{
			get
			{
				return m_bands;
			}
			set
			{
				m_bands = value;
			}
		}
		#endregion
		#endregion

		#region presets

		/// <summary>
		/// Write-only: the chosen preset is applied through AssignPreset and not stored, so it
		/// cannot be read back.
		/// </summary>
		public Preset ColorPreset
		{
			set
			{
				AssignPreset(value);
			}
		}

		/// <summary>
		/// Filled once per instance by InitializePresets with six entries, one for each Preset
		/// value.
		/// </summary>
		List<SpectralBandsDisplayPreset> m_presets = new List<SpectralBandsDisplayPreset>();
		#endregion
		#endregion

		#region functions
		#region constructors/destructors
		/// <summary>
		/// Builds the preset list but applies none, so the field defaults stay: white to light gray
		/// at 45, a black border and the EQ palette.
		/// </summary>
		public SpectralBandsDisplayParameters()
		{
			InitializePresets();
		}

		public SpectralBandsDisplayParameters(Preset preset)
		{
			InitializePresets();
			// Presets must be built before one can be looked up; the other order would find an
			// empty list and change nothing.
			AssignPreset(preset);
		}
		#endregion
		#region presets
		/// <summary>
		/// Initializes all presets.
		/// </summary>
		private void InitializePresets()
		{
			m_presets.Add(new SpectralBandsDisplayPreset(
				Preset.ClassicEQ,
				Color.Black,
				Color.Black,
				0.0f,
				Color.Black,
				8,
				new Palette(Palettes.EQ)));

			m_presets.Add(new SpectralBandsDisplayPreset(
				Preset.IcedBars,
				Color.Azure,
				Color.Navy,
				95,
				Color.Black,
				8,
				new Palette(Palettes.ColdBlue)));

			m_presets.Add(new SpectralBandsDisplayPreset(
				Preset.SlickGray,
				Color.LightGray,
				Color.DarkGray,
				180,
				Color.Black,
				8,
				new Palette(Palettes.BlackAndWhite)));

			m_presets.Add(new SpectralBandsDisplayPreset(
				Preset.Tron,
				Color.Azure,
				Color.DarkSlateBlue,
				95,
				Color.Lime,
				8,
				new Palette(Palettes.SpectralBlue)));

			m_presets.Add(new SpectralBandsDisplayPreset(
				Preset.TropicalIsland,
				Color.Aquamarine,
				Color.Navy,
				90,
				Color.Black,
				14,
				new Palette(Palettes.Spectral)));

			m_presets.Add(new SpectralBandsDisplayPreset(
				Preset.Vermillion,
				Color.Red,
				Color.Black,
				25,
				Color.Black,
				8,
				new Palette(Palettes.BlackAndWhite)));

		}

		/// <summary>
		/// Scans every entry and, for the one whose m_preset matches, copies the gradient angle,
		/// both background colours, the border colour (from m_edgeColor) and the palette. Band
		/// colour, filling mode and analysis settings stay as they were; if no entry matches,
		/// nothing changes.
		/// </summary>
		private void AssignPreset(Preset preset)
		{
			foreach (SpectralBandsDisplayPreset each in m_presets)
			{
				if (each.m_preset == preset)
				{
					this.BackAngle = each.m_gradientAngle;
					this.BackColor1 = each.m_backgroundColor1;
					this.BackColor2 = each.m_backgroundColor2;
					this.BorderColor = each.m_edgeColor;
					this.BandPalette = each.m_palette;
				}
			}
		}

		#endregion
		#endregion
	}

	public class GradientPoint
	{
		/// <summary>
		/// The gradient index is a real between 0 and 1 that indicates the point in the gradient.
		/// </summary>
		private float m_index;

		/// <summary>
		/// The color the gradient index represents.
		/// </summary>
		private Color m_color;

		/// <summary>
		/// Returns the index of the Gradient point
		/// </summary>
		public float Index
		{
			get { return m_index; }
		}

		/// <summary>
		/// Returns the color of the Gradient point.
		/// </summary>
		public Color Color
		{
			get { return m_color; }
		}

		/// <summary>
		/// Creates a new Gradient point.
		/// </summary>
		/// <param name="index">The index of the Gradient point.</param>
		/// <param name="color">The color of the Gradient point.</param>
		public GradientPoint(float index, Color color)
		{
			// Both ends are accepted, so 0.0 and 1.0 are valid while 1.2 or -0.1 throws before any
			// field is set.
			if ((index < 0.0f) || (index > 1.0f))
				throw new Exception("A gradient point index must be between 0.0f and 1.0.");

			m_index = index;
			m_color = color;
		}
	}
}
