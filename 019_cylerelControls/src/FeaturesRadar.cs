/*
 * Draws a radar chart of named feature values and caches the result so repeated paints are cheap.
 * All colours, flags and data live in one FeaturesRadarParameters object that is handed by
 * reference to FeaturesRadarRenderer.Render. OnPaint renders only when the cached bitmap is null,
 * then copies it to the control at the origin. Every property setter and OnResize clear that
 * cache, so the next paint renders from the current settings. Designer properties also call
 * Invalidate, but the data setters do not, so new feature data shows up on the next paint that
 * something else triggers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace cylerel.Controls
{
	/// <summary>
	/// Radar chart rendered once into a cached bitmap that every paint reuses until the size, the
	/// feature data or a designer property changes.
	/// </summary>
	public class FeaturesRadar : UserControl
	{
		#region Window designer

		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.AutoScaleMode = AutoScaleMode.Font;
		}
		#endregion

		#region Members

		/// <summary>
		/// Single source of the settings and data given to the renderer; it is passed by ref, so
		/// Render may also change it.
		/// </summary>
		FeaturesRadarParameters m_params = new FeaturesRadarParameters();

		/// <summary>
		/// Cached graph representation
		/// </summary>
		Bitmap m_bitmap = null;

		#endregion

		#region Construction
		/// <summary>
		/// ResizeRedraw repaints the whole client area on resize, and AllPaintingInWmPaint with
		/// DoubleBuffer skips the separate background erase and paints off-screen to reduce
		/// flicker.
		/// </summary>
		public FeaturesRadar()
		{
			InitializeComponent();

			SetStyle(ControlStyles.ResizeRedraw
				| ControlStyles.AllPaintingInWmPaint
				| ControlStyles.DoubleBuffer, 
				true);

		}
		#endregion

		#region Overrides

		protected override void OnResize(EventArgs e)
		{
			base.OnResize (e);
			// Without clearing the cache, the repaint that ResizeRedraw requests would keep
			// showing the bitmap drawn for the old size.
			m_bitmap = null;
		}

		[EditorBrowsable]
		protected override void OnPaint(PaintEventArgs e)
		{
			// The rectangle covers the whole control and is passed by ref, so the renderer may
			// adjust it.
			Rectangle rect = new Rectangle(0, 0, this.Width, this.Height);
			if (m_bitmap == null)
				m_bitmap = FeaturesRadarRenderer.Render(e.Graphics, ref rect, ref m_params);

			// If Render returns null, nothing is drawn and the cache stays null, so the next paint
			// tries to render again.
			if (m_bitmap != null)
				e.Graphics.DrawImage(m_bitmap, 0, 0);
		}
		#endregion

		#region Properties

		/// <summary>
		/// The getter returns the stored list itself, so changing its contents in place does not
		/// clear the cache; assign the property to force a re-render.
		/// </summary>
		[Browsable(false)]
		public List<String> FeatureNames
		{
			get
			{
				return m_params.FeatureNames;
			}

			set
			{
				m_params.FeatureNames = value;
				m_bitmap = null;
			}
		}

		[Browsable(false)]
		public List<Single> FeatureValues
		{
			get
			{
				return m_params.FeatureValues;
			}

			set
			{
				m_params.FeatureValues = value;
				m_bitmap = null;
			}
		}

		/// <summary>
		/// Null until the first paint, and null again after any resize or property change until the
		/// next paint renders.
		/// </summary>
		[Browsable(false)]
		public Bitmap Bitmap
		{
			get
			{
				return m_bitmap;
			}
		}
		#endregion

		#region Designer Properties
		
		/// <summary>
		/// Each designer property follows the same steps: store the value, drop the cached bitmap,
		/// and call Invalidate so the change appears at once.
		/// </summary>
		[Category("Features Radar")]
		[Description("First color for the background.")]
		public Color BackgroundColor1
		{
			get
			{
				return m_params.BackColor1;
			}
			
			set
			{
				m_params.BackColor1 = value;
				m_bitmap = null;
				Invalidate();
			}
		}

		[Category("Features Radar")]
		[Description("Second color for the background.")]
		public Color BackgroundColor2
		{
			get
			{
				return m_params.BackColor2;
			}
			
			set
			{
				m_params.BackColor2 = value;
				m_bitmap = null;
				Invalidate();
			}
		}

		[Category("Features Radar")]
		[Description("Color used to fill the shape made by the features.")]
		public Color FillColor
		{
			get
			{
				return m_params.FillColor;
			}
			
			set
			{
				m_params.FillColor = value;
				m_bitmap = null;
				Invalidate();
			}
		}

		[Category("Features Radar")]
		[Description("Color used to draw the axes representing the features.")]
		public Color AxisColor
		{
			get
			{
				return m_params.AxisColor;
			}
			
			set
			{
				m_params.AxisColor = value;
				m_bitmap = null;
				Invalidate();
			}
		}

		[Category("Features Radar")]
		[Description("Color used to draw the concentric circles.")]
		public Color CircleColor
		{
			get
			{
				return m_params.CircleColor;
			}
			
			set
			{
				m_params.CircleColor = value;
				m_bitmap = null;
				Invalidate();
			}
		}

		[Category("Features Radar")]
		[Description("Color used to draw the dots representing the feature values.")]
		public Color DotColor
		{
			get
			{
				return m_params.DotColor;
			}
			
			set
			{
				m_params.DotColor = value;
				m_bitmap = null;
				Invalidate();
			}
		}

		[Category("Features Radar")]
		[Description("Color used to draw the contour of the shape made by the features.")]
		public Color LineColor
		{
			get
			{
				return m_params.LineColor;
			}
			
			set
			{
				m_params.LineColor = value;
				m_bitmap = null;
				Invalidate();
			}
		}

		[Category("Features Radar")]
		[Description("Color used to display the names of the features.")]
		public Color TextColor
		{
			get
			{
				return m_params.TextColor;
			}
			
			set
			{
				m_params.TextColor = value;
				m_bitmap = null;
				Invalidate();
			}
		}

		/// <summary>
		/// Stored without range checks; how the value is applied is left to the renderer.
		/// </summary>
		[Category("Features Radar")]
		[Description("Transparency of the the shape made by the features.")]
		public float FillTransparency
		{
			get
			{
				return m_params.FillTransparency;
			}
			
			set
			{
				m_params.FillTransparency = value;
				m_bitmap = null;
				Invalidate();
			}
		}


		[Category("Features Radar")]
		[Description("Display names of features.")]
		public Boolean DisplayNames
		{
			get
			{
				return m_params.DisplayNames;
			}

			set
			{
				m_params.DisplayNames = value;
				m_bitmap = null;
				Invalidate();
			}
		}

		[Category("Features Radar")]
		[Description("Display dots on axes for feature values.")]
		public Boolean DisplayDots
		{
			get
			{
				return m_params.DisplayDots;
			}

			set
			{
				m_params.DisplayDots = value;
				m_bitmap = null;
				Invalidate();
			}
		}

		[Category("Features Radar")]
		[Description("Display concentric circles.")]
		public Boolean DisplayCircles
		{
			get
			{
				return m_params.DisplayCircles;
			}

			set
			{
				m_params.DisplayCircles = value;
				m_bitmap = null;
				Invalidate();
			}
		}
		#endregion
	}
}
