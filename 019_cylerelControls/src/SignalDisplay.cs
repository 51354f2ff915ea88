using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using cylerel.DSP;
using cylerel.Files;

namespace cylerel.Controls
{
    /// <summary>
    /// A control displaying a signal in the form of an image.
    /// </summary>
    /// <remarks>
    /// In this control you can set an array of <see cref="Signal"/> objects that is then rendered to an image using some parameters that you can modify as well.
    /// </remarks>
    /// <seealso cref="Signal"/>
    /// <seealso cref="RawSignal"/>
    /// <seealso cref="Signal16BPS"/>
    /// <seealso cref="Signal32BPS"/>
    public class SignalDisplay : UserControl
    {
        /// <summary>
        /// Passed by ref to the renderer on each render.
        /// </summary>
        private SignalDisplayParameters m_params = new SignalDisplayParameters(); ///< Parameters used to render signals.
        /// <summary>
        /// Null makes the next paint render again.
        /// </summary>
        private Bitmap m_bitmap = null; ///< The actual image being displayed.
        private bool m_bAcceptDroppedFiles = false; ///< Do we allow wave files to be dropped ?
        private System.ComponentModel.IContainer components = null;
                
        /// <summary>
        /// Default constructor.
        /// </summary>
        public SignalDisplay()
        {
            InitializeComponent();
            // ResizeRedraw repaints on resize, and OnResize discards the image so that repaint
            // renders at the new size.
            this.SetStyle(ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
        }

        /// <summary>
        /// Clean up routines called when the object is destroyed.
        /// </summary>
        /// <param name="disposing"></param>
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
            this.SuspendLayout();
            // 
            // SignalDisplay
            // 
            this.AllowDrop = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "SignalDisplay";
            this.Size = new System.Drawing.Size(366, 155);
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.SignalDisplay_DragDrop);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.SignalDisplay_DragEnter);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Resize event. The rendered image is discarded.
        /// </summary>
        /// <param name="e">parameters.</param>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // The image is drawn at its own size, so an image kept from before a resize would not
            // fit the control.
            m_bitmap = null;
        }

        /// <summary>
        /// Paint event.
        /// </summary>
        /// <param name="e">parameters.</param>
        [EditorBrowsable]
        protected override void OnPaint(PaintEventArgs e)
        {
            Rectangle rect = new Rectangle(0, 0, this.Width, this.Height);

            // Passed by ref, so the renderer may adjust the target size.
            if (m_bitmap == null)
                m_bitmap = SignalDisplayRenderer.Render(e.Graphics, ref rect, ref m_params);
            
            if (m_bitmap != null)
                e.Graphics.DrawImage(m_bitmap, 0,0);
        }

        /// <summary>
        /// Forces the repaint the image rendered.
        /// </summary>
        /// <remarks>
        /// Sometimes, it is necessary in order to refresh the image rendered properly.
        /// </remarks>
        public void ForceRedraw()
        {
            // Only discards the cache. The caller must still Invalidate or Refresh to see the
            // change.
            m_bitmap = null;
        }

        /// <summary>
        /// Signals to be rendered.
        /// </summary>
        [Browsable(false)]
        public Signal[] Signals
        {
            get { return m_params.Signals; }
            set 
            { 
                m_params.Signals = value; 
                // Setting new signals also drops any peaks held in the parameters, and the range
                // (0..0 is the whole signal), so that a new signal is shown whole.
                m_params.Peaks = null;
                m_params.DisplayStartOffset = m_params.DisplayEndOffset = 0;
                m_bitmap = null; 
            }
        }

        /// <summary>
        /// Actual bitmap being displayed.
        /// </summary>
        [Browsable(false)]
        public Bitmap Bitmap
        {
            get { return m_bitmap; }
        }

        /// <summary>
        /// Do we allow dropped wave files on the control? If true, wave files can be dropped on the control.
        /// </summary>
        [Category("Signal Display"), Description("Do we accept dropped files?")]
        public bool AcceptDroppedFiles
        {
            get { return m_bAcceptDroppedFiles; }
            set { m_bAcceptDroppedFiles = value; }
        }
        

        /// <summary>
        /// Filling mode, how to render the signal.
        /// </summary>
        [Category("Signal Display"), Description("Filling mode.")]
        public SignalDisplayParameters.FillingMode FillingMode
        {
            get { return m_params.SignalFillingMode; }
            // This setter, like the colour, gradient, feature, region parameter and marker
            // parameter setters below, keeps the cached image. Call ForceRedraw and repaint for
            // the change to show.
            set { m_params.SignalFillingMode = value; }
        }

        /// <summary>
        /// First color of the signal. It can be the only one used if filling mode is set to FillingMode.Solid.
        /// </summary>
        [Category("Signal Display"), Description("First color of the signal.")]
        public Color SignalColor1
        {
            get { return m_params.SignalColor1; }
            set { m_params.SignalColor1 = value; }
        }

        /// <summary>
        /// Second color of the signal. It is used if filling mode is set to FillingMode.Gradient.
        /// </summary>
        [Category("Signal Display"), Description("Second color of the signal.")]
        public Color SignalColor2
        {
            get { return m_params.SignalColor2; }
            set { m_params.SignalColor2 = value; }
        }

        
        /// <summary>
        /// Edge color of the signal. This is used to draw the outline of the signal.
        /// </summary>
        [Category("Signal Display"), Description("Color of the signal edges.")]
        public Color EdgeColor
        {
            get { return m_params.EdgeColor; }
            set { m_params.EdgeColor = value; }
        }

        /// <summary>
        /// First color of the background. 
        /// </summary>
        [Category("Signal Display"), Description("First color for the background.")]
        public Color BackgroundColor1
        {
            get { return m_params.BackColor1; }
            set { m_params.BackColor1 = value; }
        }

        /// <summary>
        /// Second color of the background. This is generally used to draw a gradient from the <see cref="BackgroundColor1"/>.
        /// </summary>
        [Category("Signal Display"), Description("Second color for the background.")]
        public Color BackgroundColor2
        {
            get { return m_params.BackColor2; }
            set { m_params.BackColor2 = value; }
        }

        /// <summary>
        /// Angle of the gradient used if the <see cref="BackgroundColor2"/> is different to the <see cref="BackgroundColor1"/>.
        /// </summary>
        [Category("Signal Display"), Description("Gradient angle for the background.")]
        public float BackAngle
        {
            get { return m_params.BackAngle; }
            set { m_params.BackAngle = value; }
        }

        /// <summary>
        /// List of points in the range [0..1][0..1] representing feature data.
        /// </summary>
        [Category("Signal Display"), Description("List of points in the range [0..1][0..1] representing feature data.")]
        public List<PointF> FeatureData
        {
            get { return m_params.FeatureData; }
            set { m_params.FeatureData = value; }
        }

        /// <summary>
        /// Palette to use to represent feature data. 
        /// </summary>
        [Category("Signal Display"), Description("Palette to use when using feature data.")]
        public Palettes FeaturePalette
        {
            get { return m_params.FeaturePalette; }
            set { m_params.FeaturePalette = value; }
        }

        /// <summary>
        /// Display parameters for the regions.
        /// </summary>
        [Category("Signal Display"), Description("Display parameters for the regions.")]
        public RegionDisplayParameters RegionParameters
        {
            get { return m_params.RegionParameters; }
            set { m_params.RegionParameters = value; }
        }

        /// <summary>
        /// List of regions.
        /// </summary>
        [Category("Signal Display"), Description("List of regions.")]
        public List<Segment<object>> Regions
        {
            get { return m_params.Regions; }
            set
            {
                m_params.Regions = value;
                // Clears the cached image without invalidating, so the regions appear on the next
                // paint.
                m_bitmap = null;
            }
        }

        /// <summary>
        /// Display parameters for the markers.
        /// </summary>
        [Category("Signal Display"), Description("Display parameters for the markers.")]
        public MarkerDisplayParameters MarkerParameters
        {
            get { return m_params.MarkerParameters; }
            set { m_params.MarkerParameters = value; }
        }

        /// <summary>
        /// List of markers.
        /// </summary>
        [Category("Signal Display"), Description("List of markers.")]
        public List<Segment<float>> Markers
        {
            get { return m_params.Markers; }
            set
            {
                m_params.Markers = value;
                m_bitmap = null;
            }
        }

        /// <summary>
        /// Display start offset. 
        /// </summary>
        [Category("Signal Display"), Description("Display start offset.")]
        public uint DisplayStartOffset
        {
            get { return m_params.DisplayStartOffset; }
            set { m_params.DisplayStartOffset = value; m_params.Peaks = null; m_bitmap = null; }
        }

        /// <summary>
        /// Display end offset.
        /// </summary>
        [Category("Signal Display"), Description("Display end offset.")]
        public uint DisplayEndOffset
        {
            get { return m_params.DisplayEndOffset; }
            set { m_params.DisplayEndOffset = value; m_params.Peaks = null; m_bitmap = null; }
        }

        private void SignalDisplay_DragDrop(object sender, DragEventArgs e)
        {
            if (m_bAcceptDroppedFiles)
            {
                if (e.Data.GetData(DataFormats.FileDrop) != null) 
                {
                    string[] files = (string[]) e.Data.GetData(DataFormats.FileDrop);

                    // Only the first dropped file is loaded. On a failed read the signals shown
                    // are kept.
                    Files.WaveFile wavFile = new cylerel.Files.WaveFile(files[0]);
                    if (wavFile.ReadAll() != Files.Result.Success)
                    {
                        MessageBox.Show("Unable to open the file dropped.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }

                    Signal signal = new Signal(wavFile, 0);
                    // Assigning through the property discards the cached image, and Refresh
                    // renders it again at once.
                    this.Signals = new Signal[1] {signal};
                    this.Refresh();                    
                }
            }
        }

        private void SignalDisplay_DragEnter(object sender, DragEventArgs e)
        {
            if (m_bAcceptDroppedFiles)
            {
                // Windows Forms raises DragDrop only when the effect is not None. Any file is
                // accepted here, and files that are not wave files fail at ReadAll.
                if (e.Data.GetDataPresent(DataFormats.FileDrop))
                    e.Effect = DragDropEffects.Copy;
            }
        }
    }

    
}
