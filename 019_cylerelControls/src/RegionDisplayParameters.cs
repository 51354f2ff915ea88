using System;
using System.Drawing;
using System.Windows.Forms;


namespace cylerel.Controls
{
	/// <summary>
	/// Parameters structures that will be used to define the appearance of a Region.
	/// </summary>
	public class RegionDisplayParameters
	{
		// --------------------------------------------------------------
		// Public members

		/// <summary>
		/// Sets the name of the font to use (when displaying the Label). The font name is
		/// Case-Sensitive and needs to match a font installed on the running system.
		/// </summary>
		public string FontName
		{
			// The name is used as given, so it must match an installed font exactly, including
			// case.
			get { return m_fontName; }
			set { m_fontName = value; }
		}

		/// <summary>
		/// Sets the font-size to use (when displaying the Label).
		/// </summary>
		public ushort FontSize
		{
			// The size is in points, with 10 as the default.
			get { return m_fontSize; }
			set { m_fontSize = value; }
		}

		/// <summary>
		/// Sets the font-style to use (when displaying the Label).
		/// </summary>
		public FontStyle FontStyle
		{
			get { return m_fontStyle; }
			set { m_fontStyle = value; }
		}

		/// <summary>
		/// Set the position of the label, either top-left or bottom-left.
		/// </summary>
		public RegionLabelPosition LabelPosition
		{
			get { return m_labelPosition; }
			set { m_labelPosition = value; }
		}

		/// <summary>
		/// Controls whether the Label is displayed or not.
		/// </summary>
		public bool DisplayLabel
		{
			get { return m_bDisplayLabel; }
			set { m_bDisplayLabel = value; }
		}

		/// <summary>
		/// Controls whether the Borders are displayed or not.
		/// </summary>
		public bool DisplayBorders
		{
			get { return m_bDisplayBorders; }
			set { m_bDisplayBorders = value; }
		}

		/// <summary>
		/// Goldenrod
		/// </summary>
		public Color SignalColor1
		{
			get { return m_signalColor1; }
			set { m_signalColor1 = value; }
		}

		/// <summary>
		/// Orange
		/// </summary>
		public Color SignalColor2
		{
			get { return m_signalColor2; }
			set { m_signalColor2 = value; }
		}

		/// <summary>
		/// Black
		/// </summary>
		public Color EdgeColor
		{
			get { return m_edgeColor; }
			set { m_edgeColor = value; }
		}

		/// <summary>
		/// DarkRed
		/// </summary>
		public Color BackColor1
		{
			get { return m_backColor1; }
			set { m_backColor1 = value; }
		}

		/// <summary>
		/// Gold
		/// </summary>
		public Color BackColor2
		{
			get { return m_backColor2; }
			set { m_backColor2 = value; }
		}

		/// <summary>
		/// Red
		/// </summary>
		public Color BorderColor
		{
			get { return m_borderColor; }
			set { m_borderColor = value; }
		}

		/// <summary>
		/// Yellow
		/// </summary>
		public Color LabelColor
		{
			get { return m_labelColor; }
			set { m_labelColor = value; }
		}

		// ------------------------------------------------------
		// Private members

		private bool m_bDisplayLabel = true;
	
		private bool m_bDisplayBorders = true;

		/// <summary>
		/// By default the label is shown at the top left and the borders are drawn.
		/// </summary>
		private RegionLabelPosition m_labelPosition = RegionLabelPosition.TopLeft;
		
		private string m_fontName = "Arial";
		
		private ushort m_fontSize = 10;
		
		private FontStyle m_fontStyle = FontStyle.Regular;
		
		/// <summary>
		/// These defaults match the colour names given in the property summaries.
		/// </summary>
		private Color m_labelColor = Color.Yellow;

		private Color m_signalColor1 = Color.Goldenrod;

		private Color m_signalColor2 = Color.Orange;
		
		private Color m_edgeColor = Color.Black;

		private Color m_backColor1 = Color.DarkRed;

		private Color m_backColor2 = Color.Gold;

		private Color m_borderColor = Color.Red;

		/// <summary>
		/// Enum to define where to position the Label.
		/// </summary>
		public enum RegionLabelPosition
		{
			/// <summary>
			/// Top left corner of the Region.
			/// </summary>
			TopLeft,

			/// <summary>
			/// Bottom left corner of the Region.
			/// </summary>
			BottomLeft
		};
	}
}
