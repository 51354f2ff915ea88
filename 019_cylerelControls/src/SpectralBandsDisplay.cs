/*
 * A WinForms user control that shows spectral bands from one of four data sources: a signal, a
 * spectrum, a spectrogram or a precomputed band array. Those sources, the appearance settings and
 * the analysis settings all live in one SpectralBandsDisplayParameters object. OnPaint asks
 * SpectralBandsDisplayRenderer.Render for a bitmap only when the cached one is null, then draws
 * it. Setting a data source, resizing or calling ForceRedraw drops that cache, but the appearance
 * setters do not. When AcceptDroppedFiles is on, a dropped file is read as a WaveFile, wrapped in
 * a Signal and shown at once.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Drawing2D;

namespace cylerel.Controls
{
	public class SpectralBandsDisplay : System.Windows.Forms.UserControl
	{
		#region member variables
		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// Every public property reads or writes this object. It is passed by ref to Render, so the
		/// renderer can also replace it.
		/// </summary>
		SpectralBandsDisplayParameters m_params = new SpectralBandsDisplayParameters();
		/// <summary>
		/// The last rendered image. Null means it must be rebuilt on the next paint.
		/// </summary>
		Bitmap m_bitmap = null;
		#endregion

		#region properties

		[Browsable(false)]
		public Signal Signal
		{
			get
			{
				return m_params.Signal;
			}
			// Clears the other three sources so only the newest one is kept, and drops the cached
			// image so the next paint renders from it.
			set
			{
				m_params.Signal			= value;
				m_params.Spectrum		= null;
				m_params.Spectrogram	= null;
				m_params.Bands			= null;
				m_bitmap = null;
			}
		}

		[Browsable(false)]
		public Spectrum Spectrum
		{
			get
			{
				return m_params.Spectrum;
			}
			// Same rule as Signal: the spectrum replaces any other source and discards the cached
			// image.
			set
			{
				m_params.Signal		= null;
				m_params.Spectrum	= value;
				m_params.Spectrogram	= null;
				m_params.Bands		= null;
				m_bitmap = null;
			}
		}

		
		[Browsable(false)]
		public Spectrogram Spectrogram
		{
			get
			{
				return m_params.Spectrogram;
			}
			// Same rule as Signal: the spectrogram replaces any other source and discards the
			// cached image.
			set
			{
				m_params.Signal		= null;
				m_params.Spectrum	= null;
				m_params.Spectrogram = value;
				m_params.Bands		= null;
				m_bitmap = null;
			}
		}

		[Browsable(false)]
		public float[] Bands
		{
			get
			{
				return m_params.Bands;
			}
			// Same rule as Signal: the band values replace any other source and discard the cached
			// image.
			set
			{
				m_params.Signal			= null;
				m_params.Spectrum		= null;
				m_params.Spectrogram	= null;
				m_params.Bands			= value;
				m_bitmap = null;
			}
		}

		/// <summary>
		/// Read-only access to the cached rendering; it is null before the first paint and after
		/// each discard.
		/// </summary>
		[Browsable(false)]
		public Bitmap Bitmap
		{
			get
			{
				return m_bitmap;
			}
		}

		[Category("Spectral Bands Display")]
		[Description("Analysis settings (used when a file is dropped on the control for example).")]
		public SpectralBandsDisplayParameters.SpectralBandsAnalysisSettings AnalysisSettings
		{
			get
			{
				return m_params.AnalysisSettings;
			}
			// Replaces the settings object held in m_params but keeps the cached image, so what is
			// on screen does not change yet.
			set
			{
				m_params.AnalysisSettings = value;
			}
		}


		/// <summary>
		/// Checked by both drag handlers; while it is false, drops are neither offered nor handled.
		/// </summary>
		bool m_bAcceptDroppedFiles = false;

		[Category("Spectral Bands Display")]
		[Description("Do we accept dropped files?")]
		public bool AcceptDroppedFiles
		{
			get
			{
				return m_bAcceptDroppedFiles;
			}
			set
			{
				m_bAcceptDroppedFiles = value;
			}
		}


		[Category("Spectral Bands Display")]
		[Description("Color of the borders.")]
		public Color BorderColor
		{
			get
			{
				return m_params.BorderColor;
			}
			// Like the other appearance setters, this writes to m_params only; the new value
			// appears once the cache is dropped by ForceRedraw, a resize or new data.
			set
			{
				m_params.BorderColor = value;
			}
		}

		[Category("Spectral Bands Display")]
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
			}
		}

		[Category("Spectral Bands Display")]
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
			}
		}

		[Category("Spectral Bands Display")]
		[Description("Gradient angle for the background.")]
		public float BackAngle
		{
			get
			{
				return m_params.BackAngle;
			}
			set
			{
				m_params.BackAngle = value;
			}
		}

		[Category("Spectral Bands Display")]
		[Description("Color used to fill the bands")]
		public Color BandColor
		{
			get
			{
				return m_params.BandColor;
			}
			set
			{
				m_params.BandColor = value;
			}
		}

		[Category("Spectral Bands Display")]
		[Description("Palette to use when filling a band.")]
		public Palette BandPalette
		{
			get
			{
				return m_params.BandPalette;
			}
			set
			{
				m_params.BandPalette = value;
			}
		}

		[Category("Spectral Bands Display")]
		[Description("Filling mode of the bands.")]
		public SpectralBandsDisplayParameters.FillingMode BandFillingMode
		{
			get
			{
				return m_params.BandFillingMode;
			}
			set
			{
				m_params.BandFillingMode = value;
			}
		}
		#endregion
		#region constructors / destructors
		public SpectralBandsDisplay()
		{
			InitializeComponent();
			//resize redraw : whenever the control is resized we want to redraw
			//all painting in OnPaint : we  do all the drawing ourselves, since we need to draw
			//according to a MemDC anyway.
			//Double Buffer : we are more confident drawing in a MemDC which is our back-buffer,
			//and transfer the content to the display only when we're ready.
			SetStyle( ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion
		#region methods
		/// <summary>
		/// The ResizeRedraw style set in the constructor makes a repaint follow, and that repaint
		/// renders at the new size because the cache is now null.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			//something has changed : discard the cache.
			m_bitmap = null;
		}

		[EditorBrowsable( EditorBrowsableState.Always )] 
		protected override void OnPaint(PaintEventArgs e)
		{
			//this is an optimisation. If the cache has not been discarded (see OnResize for when it is discarded),
			//we don't redraw.
			Rectangle r = new Rectangle(0,0,Width,Height);
			// Render gets the full client rectangle by ref. If it returns null, nothing is drawn
			// and the cache stays empty, so the next paint tries again.
			if( m_bitmap == null )
				m_bitmap = SpectralBandsDisplayRenderer.Render(e.Graphics, ref r, ref m_params);
			if( m_bitmap != null )
				e.Graphics.DrawImage(m_bitmap,0,0);
		}

		/// <summary>
		/// Only discards the cache and does not invalidate the control, so the screen changes at
		/// the next paint, for example after Refresh or Invalidate.
		/// </summary>
		public void ForceRedraw()
		{
			m_bitmap = null;
		}

		#endregion

		#region component designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// SpectralBandsDisplay
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "SpectralBandsDisplay";
			this.Size = new System.Drawing.Size(184, 158);
			this.DragDrop += new System.Windows.Forms.DragEventHandler(this.SpectralBandsDisplay_DragDrop);
			this.DragEnter += new System.Windows.Forms.DragEventHandler(this.SpectralBandsDisplay_DragEnter);
			this.ResumeLayout(false);
		}
		#endregion

		private void SpectralBandsDisplay_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			if( m_bAcceptDroppedFiles )
			{
				//the file drag drop comes has a string[] with strings containing the full path of each of the files
				if( e.Data.GetData(DataFormats.FileDrop) != null )
				{
					// FileDrop data holds the full paths of all dropped files; only the first one
					// is loaded and the rest are ignored.
					string[] filenames = (string[])e.Data.GetData(DataFormats.FileDrop);
					Files.WaveFile file = new Files.WaveFile(filenames[0]);
					// On a read failure the message box is shown and the data already displayed is
					// kept.
					if( file.ReadAll() != Files.Result.Success )
						MessageBox.Show("Unable to open the file dropped.","Warning",MessageBoxButtons.OK,MessageBoxIcon.Error);
					else
					{
						Signal signal = new Signal(file, 0);
						// Assigning through the property clears the other sources and the cache;
						// Refresh then repaints at once so the new signal is rendered immediately.
						this.Signal = signal;
						this.Refresh();
					}
				}
			}
		}

		private void SpectralBandsDisplay_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
		{
			if( m_bAcceptDroppedFiles)
			{
				// Only a file drop gets the Copy effect; other data keeps the default effect, so
				// no drop is allowed.
				if( e.Data.GetDataPresent(DataFormats.FileDrop) ) 
					e.Effect = DragDropEffects.Copy;
			}
		}
	}
}
