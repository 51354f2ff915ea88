using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

namespace cylerel.Controls
{
	/// <summary>
	/// Parameters structures that will be used to define the appearance of a Features Radar graph.
	/// </summary>
	public class FeaturesRadarParameters
	{
		// ------------------------------------------------------------------------------
		// Public members

		/// <summary>
		/// A list of the name of all the features covered by the radar.
		/// The Feature Name sizes and the Feature Value sizes need to match.
		/// </summary>
		public List<string> FeatureNames
		{
			// No copy is made, so later changes to the list show through.
			get { return m_featureNames; }
			set { m_featureNames = value; }
		}

		/// <summary>
		/// A list of the features mathematical values covered by the radar.
		/// The Feature Name sizes and the Feature Value sizes need to match.
		/// The feature values are intended to be normalized between 0 and 1.
		/// </summary>
		public List<float> FeatureValues
		{
			get { return m_featureValues; }
			set { m_featureValues = value; }
		}

		/// <summary>
		/// The first color used to generate the background's Gradient.
		/// </summary>
		public Color BackColor1
		{
			get { return m_backColor1; }
			set { m_backColor1 = value; }
		}

		/// <summary>
		/// The second color used to generate the background's Gradient.
		/// </summary>
		public Color BackColor2
		{
			get { return m_backColor2; }
			set { m_backColor2 = value; }
		}

		/// <summary>
		/// Color used to generate the graph's fill color (glyph body).
		/// </summary>
		public Color FillColor
		{
			get { return m_fillColor; }
			set { m_fillColor = value; }
		}

		/// <summary>
		/// Color used to generate the graph's line color.
		/// </summary>
		public Color LineColor
		{
			get { return m_lineColor; }
			set { m_lineColor = value; }
		}

		/// <summary>
		/// Color used to generate the graph's dot points, that outline the line of the glyph.
		/// </summary>
		public Color DotColor
		{
			get { return m_dotColor; }
			set { m_dotColor = value; }
		}

		/// <summary>
		/// Color used to generate the axis color. One axis is drawn for each feature.
		/// </summary>
		public Color AxisColor
		{
			get { return m_axisColor; }
			set { m_axisColor = value; }
		}

		/// <summary>
		/// Color used to generate the ten circles that provide reference points on the graph.
		/// </summary>
		public Color CircleColor
		{
			get { return m_circleColor; }
			set { m_circleColor = value; }
		}

		/// <summary>
		/// Color used to generate the Text color, displayed when names are enabled.
		/// </summary>
		public Color TextColor
		{
			get { return m_textColor; }
			set { m_textColor = value; }
		}

		/// <summary>
		/// Value between 0.0 for transparent to 1.0f for opaque that defines the body color's transparency.
		/// </summary>
		public float FillTransparency
		{
			get { return m_fillTransparency; }
			set 
			{
				// Both bounds are inclusive, so 0.0 and 1.0 are accepted.
				if (value < 0.0f || value > 1.0f)
					throw new Exception("AudioDatabase.Visualization.FeaturesRadarParameters: the transparency value must be between 0.0f and 1.0f.");
				m_fillTransparency = value;
			}
		}

		/// <summary>
		/// Boolean flag to turn On or Off the display of outlining dots.
		/// </summary>
		public bool DisplayDots
		{
			get { return m_bDisplayDots; }
			set { m_bDisplayDots = value; }
		}

		/// <summary>
		/// Boolean flag to turn On or Off the display of the circular references in the back of the graph.
		/// </summary>
		public bool DisplayCircles
		{
			get { return m_bDisplayCircles; }
			set { m_bDisplayCircles = value; }
		}

		/// <summary>
		/// Boolean flag to turn On or Off the display of the features names next to their respective axis.
		/// </summary>
		public bool DisplayNames
		{
			get { return m_bDisplayNames; }
			set { m_bDisplayNames = value; }
		}

		// ------------------------------------------------------------------------------
		// Private members

		private List<string> m_featureNames = null;

		/// <summary>
		/// Null until set. When both lists are set, they are meant to hold one value per feature
		/// name, in the same order.
		/// </summary>
		private List<float> m_featureValues = null;

		/// <summary>
		/// With both gradient colours white by default, the background is a flat white.
		/// </summary>
		private Color m_backColor1 = Color.White;

		private Color m_backColor2 = Color.White;

		private Color m_fillColor = Color.Orange;

		private Color m_lineColor = Color.DarkRed;

		private Color m_dotColor = Color.Yellow;

		private Color m_axisColor = Color.Black;

		private Color m_circleColor = Color.Gray;

		private Color m_textColor = Color.Black;

		/// <summary>
		/// By default the glyph body is drawn half transparent.
		/// </summary>
		private float m_fillTransparency = 0.5f;

		/// <summary>
		/// Dots and reference circles are on by default; names are off.
		/// </summary>
		private bool m_bDisplayDots = true;

		private bool m_bDisplayCircles = true;

		private bool m_bDisplayNames = false;
	};
}
