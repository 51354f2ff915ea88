/*
 * Holds the display settings for a marker: whether and where its label is shown, the label font,
 * and the label and marker colours. The defaults are a visible top-left label in 10-point regular
 * Arial, a yellow label and a red marker. The setters store values as given, without validation.
 */
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Drawing2D;

namespace cylerel.Controls
{
	public class MarkerDisplayParameters
	{
		public enum MarkerLabelPosition
		{
			TopLeft,
			BottomLeft
		}

		private bool					m_bDisplayLabel = true;
		private MarkerLabelPosition		m_labelPosition = MarkerLabelPosition.TopLeft;

		private string					m_fontName   = "Arial";
		/// <summary>
		/// Unsigned, so negative sizes cannot be stored, but zero is accepted.
		/// </summary>
		private ushort					m_fontSize   = 10;
		private FontStyle				m_fontStyle  = FontStyle.Regular;

		private Color					m_labelColor  = Color.Yellow;
		private Color					m_markerColor = Color.Red;

		public string FontName
		{
			get
			{
				return m_fontName;
			}

			set
			{
				m_fontName = value;
			}
		}

		public ushort FontSize
		{
			get
			{
				return m_fontSize;
			}

			set
			{
				m_fontSize = value;
			}
		}

		public FontStyle FontStyle
		{
			get
			{
				return m_fontStyle;
			}

			set
			{
				m_fontStyle = value;
			}
		}

		public MarkerLabelPosition LabelPosition
		{
			get
			{
				return m_labelPosition;
			}

			set
			{
				m_labelPosition = value;
			}
		}

		public bool DisplayLabel
		{
			get
			{
				return m_bDisplayLabel;
			}

			set
			{
				m_bDisplayLabel = value;
			}
		}

		public Color MarkerColor
		{
			get
			{
				return m_markerColor;
			}

			set
			{
				m_markerColor = value;
			}
		}

		public Color LabelColor
		{
			get
			{
				return m_labelColor;
			}

			set
			{
				m_labelColor = value;
			}
		}

	}
}
