/*
 * Renders a spectrogram held in a shared SpectrogramDisplayParameters object into a cached bitmap,
 * using SpectrogramDisplayRenderer in Waterfall or Sonogram mode. Most property setters change the
 * parameters, discard the bitmap and invalidate, so OnPaint rebuilds it lazily on the next paint.
 * In Waterfall mode the zoom level is handed to the renderer and panning only moves a source
 * window over the larger bitmap. In Sonogram mode zooming and panning rewrite the frame and
 * frequency ranges in the parameters, and the image is rendered again. A mouse-down sets the hand
 * cursor, which the move handler reads as a drag in progress until mouse-up resets it; moving the
 * mouse also shows a frame, frequency and magnitude readout.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using cylerel;

namespace cylerel.Controls
{
    /// <summary>
    /// A control that draws a spectral image.
    /// </summary>
    /// <remarks>
    /// In this control you can set a <see cref="Spectrogram"/> object that is then rendered to an image using some parameters that you can modify as well.
    /// Moreover you can interact with the image by zooming and moving it.
    /// </remarks>
    /// <seealso cref="Spectrogram"/>
    public class SpectrogramDisplay : System.Windows.Forms.UserControl
    {
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Shared by every property, the zoom and pan handlers and the renderer; the frame and
        /// frequency ranges in it define the visible window in Sonogram mode.
        /// </summary>
        private SpectrogramDisplayParameters m_params = new SpectrogramDisplayParameters(); ///< display parameters.
        /// <summary>
        /// Cached render; null means it must be rendered again on the next paint. The wheel and
        /// drag handlers also read its size, so they do nothing while it is null.
        /// </summary>
        private Bitmap m_bitmap = null; ///< the resulting image.

        /// <summary>
        /// Readout shown while the mouse moves over a loaded spectrogram; enabled on mouse-enter
        /// and hidden on mouse-leave.
        /// </summary>
        private ToolTip m_toolTip = new ToolTip(); ///< tooltip object.
        /// <summary>
        /// In Waterfall mode the anchors store the press point already shifted by the current
        /// offsets; in Sonogram mode they store the raw press point and move along as the range is
        /// panned.
        /// </summary>
        private int m_anchorX = 0; ///< x position determined when starting dragging.
        private int m_anchorY = 0; ///< y position determined when starting dragging.
        /// <summary>
        /// Offsets are in bitmap pixels and are only used by Waterfall painting: X counts from the
        /// left edge of the bitmap, Y counts up from its bottom edge.
        /// </summary>
        private int m_offsetX = 0; ///< x offset when dragging while in spectral image mode.
        private int m_offsetY = 0; ///< y offset when dragging while in spectral image mode.
        /// <summary>
        /// Passed to the renderer on each render. The wheel keeps it within 2..32 in Waterfall mode
        /// and 1..32 in Sonogram mode, and ResetZoom sets it to each mode's minimum.
        /// </summary>
        private int m_zoomLevel = 4; ///< level of current zoom.
        
        
        /// <summary>
        /// Checked by both drag handlers; while false, a dragged file is refused and a drop is
        /// ignored.
        /// </summary>
        private bool m_bAcceptDroppedFiles = false; ///< set this to true to accept wave files that are dragged and dropped on the control.
        /// <summary>
        /// Read only when a file is dropped, to build the new spectrogram; changing it does not
        /// touch the current image.
        /// </summary>
        private SpectrogramAnalysisSettings m_analysisSettings = new SpectrogramAnalysisSettings(); ///< analysis settings used when files are dragged and dropped on the control.

       
        /// <summary>
        /// Default constructor.
        /// </summary>
        public SpectrogramDisplay()
        {
            // Wires the mouse, key and drag-drop handlers and turns on AllowDrop, so drops still
            // depend on AcceptDroppedFiles.
            InitializeComponent();

            // ResizeRedraw repaints on every resize, but the cached bitmap is kept, so in Sonogram
            // mode a resize stretches the old image.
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
            // SpectrogramDisplay
            // 
            this.AllowDrop = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.DoubleBuffered = true;
            this.Name = "SpectrogramDisplay";
            this.Size = new System.Drawing.Size(440, 281);
            this.MouseWheel += new System.Windows.Forms.MouseEventHandler(this.SpectrogramDisplay_MouseWheel);
            this.MouseLeave += new System.EventHandler(this.SpectrogramDisplay_MouseLeave);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.SpectrogramDisplay_MouseMove);
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.SpectrogramDisplay_DragDrop);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.SpectrogramDisplay_MouseDown);
            this.MouseHover += new System.EventHandler(this.SpectrogramDisplay_MouseHover);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.SpectrogramDisplay_MouseUp);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.SpectrogramDisplay_DragEnter);
            this.MouseEnter += new System.EventHandler(this.SpectrogramDisplay_MouseEnter);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.SpectrogramDisplay_KeyDown);
            this.ResumeLayout(false);

        }

        #region Properties

        /// <summary>
        /// The spectrogram that is being displayed.
        /// </summary>
        [Browsable(false)]
        public Spectrogram Spectrogram
        {
            get { return m_params.Spectrogram; }
            set
            {
                m_params.Spectrogram = value;
                // ResetZoom reads the new spectrogram to set the full frame and frequency ranges,
                // so it must run after the assignment above and before the next render.
                ResetZoom();
                m_bitmap = null;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Optional list of frequency tracks to show if any.
        /// </summary>
        [Browsable(false)]
        public List<FrequencyTrack> FrequencyTracks
        {
            get { return m_params.FrequencyTracks; }
            set
            {
                m_params.FrequencyTracks = value;
                m_bitmap = null;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Optional list of spectral peaks to show if any.
        /// </summary>
        [Browsable(false)]
        public List<Spectrum.SpectralPeak> SpectralPeaks
        {
            get { return m_params.SpectralPeaks; }
            set 
            { 
                m_params.SpectralPeaks = value; 
                m_bitmap = null;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Colour palette used to display spectrograms.
        /// </summary>
        [Category("Spectrogram Display"), Description("Palette used to display the spectrogram.")]
        public Palette ColorPalette
        {
            get { return m_params.ColorPalette; }
            set
            {
                m_params.ColorPalette = value;
                m_bitmap = null;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Spectrogram display mode.
        /// </summary>
        [Category("Spectrogram Display"), Description("Display mode of the spectrogram.")]
        public SpectrogramDisplayParameters.Mode Mode
        {
            get { return m_params.DisplayMode; }
            set
            {
                m_params.DisplayMode = value;
                m_bitmap = null;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Display parameters used to render the marker list.
        /// </summary>
        [Category("Spectrogram Display"), Description("Display parameters for the markers.")]
        public MarkerDisplayParameters MarkerParameters
        {
            get { return m_params.MarkerParameters; }
            // Unlike most setters here, this one keeps the cached image and does not invalidate;
            // the change shows only after something else discards the bitmap.
            set { m_params.MarkerParameters = value; }
        }

        /// <summary>
        /// List of markers.
        /// </summary>
        [Category("Spectrogram Display"), Description("List of markers.")]
        public List<Segment<float>> Markers
        {
            get { return m_params.Markers; }
            set
            {
                // The bitmap is discarded but no repaint is requested, so the markers appear on
                // the next paint from whatever triggers it.
                m_params.Markers = value;
                m_bitmap = null;
            }
        }

        /// <summary>
        /// Do we accept dropped files? If true, wave files can be dragged and dropped on the control to load them.
        /// </summary>
        [Category("Spectrogram Display"), Description("Do we accept dropped files?")]
        public bool AcceptDroppedFiles
        {
            get { return m_bAcceptDroppedFiles; }
            set { m_bAcceptDroppedFiles = value; }
        }

        /// <summary>
        /// Spectrogram analysis settings used to compute a spectrogram when a wave file is dropped on the spectrogram.
        /// </summary>
        [Category("Spectrogram Display"), Description("Spectrogram analysis settings used when a file is dropped on the control.")]
        public SpectrogramAnalysisSettings AnalysisSettings
        {
            get { return m_analysisSettings; }
            // Replacing the settings only affects the next dropped file.
            set { m_analysisSettings = value; }
        }

        /// <summary>
        /// The actual bitmap containing the image, if any.
        /// </summary>
        [Browsable(false)]
        public Bitmap Bitmap
        {
            get { return m_bitmap; }
        }

        /// <summary>
        /// Minimum frequency to display. We are interested in the region between MinFreq and MaxFreq when drawing.
        /// </summary>
        [Category("Minimum Frequency"), Description("Minimum frequency to display.")]
        public float MinFreq
        {
            get { return m_params.MinFreq; }
            set
            {
                m_params.MinFreq = value;
                m_bitmap = null;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Maximum frequency to display. We are interested in the region between MinFreq and MaxFreq when drawing.
        /// </summary>
        [Category("Maximum Frequency"), Description("Maximum frequency to display.")]
        public float MaxFreq
        {
            get { return m_params.MaxFreq; }
            set
            {
                m_params.MaxFreq = value;
                m_bitmap = null;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Minimum frame to display. We are interested in the region between MinFrame and MaxFrame when drawing.
        /// </summary>
        [Category("Minimum Frame"), Description("Minimum Frame to display.")]
        public int MinFrame
        {
            get { return m_params.MinFrame; }
            set
            {
                m_params.MinFrame = value;
                m_bitmap = null;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Maximum frame to display. We are interested in the region between MinFrame and MaxFrame when drawing.
        /// </summary>
        [Category("Maximum Frame"), Description("Maximum Frame to display.")]
        public int MaxFrame
        {
            get { return m_params.MaxFrame; }
            set
            {
                m_params.MaxFrame = value;
                m_bitmap = null;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Scalar coefficient that we use to scale up and down the data range when rendering.
        /// </summary>
        [Category("Scalar"), Description("Scales the displayed values.")]
        public float Scalar
        {
            get { return m_params.Scalar; }
            set
            {
                m_params.Scalar = value;
                m_bitmap = null;
                this.Invalidate();
            }
        }

        /// <summary>
        /// If true, the frequency tracks, if present, are hidden.
        /// </summary>
        [Category("Hide Frequency Tracks"), Description("Hides any frequency tracks, if present.")]
        public bool HideFrequencyTracks
        {
            get { return m_params.HideFrequencyTracks; }
            set
            {
                m_params.HideFrequencyTracks = value;
                m_bitmap = null;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Color used when drawing frequency tracks.
        /// </summary>
        [Category("Frequency Track Color"), Description("Set the color used to display frequency tracks.")]
        public System.Drawing.Color FrequencyTrackColor
        {
            get { return m_params.FrequencyTrackColor; }
            set
            {
                m_params.FrequencyTrackColor = value;
                m_bitmap = null;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Color used when drawing frequency track points.
        /// </summary>
        [Category("Frequency Track Point Color"), Description("Set the color used to display frequency track points.")]
        public System.Drawing.Color FrequencyTrackPointColor
        {
            get { return m_params.FrequencyTrackPointColor; }
            set
            {
                m_params.FrequencyTrackPointColor = value;
                m_bitmap = null;
                this.Invalidate();
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Paint event.
        /// </summary>
        /// <param name="e">parameters.</param>
        [EditorBrowsable]
        protected override void OnPaint(PaintEventArgs e)
        {
            // The control's full client size is used both for rendering and as the destination of
            // the draw below.
            Rectangle rect = new Rectangle(0, 0, this.Width, this.Height);
            
            if (m_bitmap == null)
                m_bitmap = SpectrogramDisplayRenderer.Render(e.Graphics, ref rect, ref m_params, m_zoomLevel);
            
            if (m_bitmap != null)
            {
                // Sonogram images are stretched to the control. Other modes copy a control-sized
                // window out of a larger bitmap, so the pan offsets pick what is visible.
                if (m_params.DisplayMode == SpectrogramDisplayParameters.Mode.Sonogram)
                    e.Graphics.DrawImage(m_bitmap, 0, 0, rect.Width, rect.Height);
                else
                {
                    // The source Y is measured from the bitmap's bottom: with an 800x600 bitmap, a
                    // 400x300 control and both offsets 0, the source rectangle is (0, 300, 400,
                    // 300), the bottom-left quarter.
                    GraphicsUnit units = GraphicsUnit.Pixel;
                    // spectral image draw mode uses panning and zooming..
                    e.Graphics.DrawImage(m_bitmap, rect,
                        m_offsetX, m_bitmap.Height - rect.Height - m_offsetY, rect.Width, rect.Height, units);
                }
            }
        }

        /// <summary>
        /// On mouse wheel event. We just zoom on the region.
        /// </summary>
        private void SpectrogramDisplay_MouseWheel(object sender, MouseEventArgs e)
        {
            // Sonogram zooming reads the spectrogram and the last rendered image. There is no
            // image before a spectrogram is set, and a setter may have discarded it since the last
            // paint.
            if (m_params.DisplayMode == SpectrogramDisplayParameters.Mode.Sonogram && m_bitmap == null)
                return;

            // Integer arithmetic: one notch of Delta 120 with 3 scroll lines gives 120*3/360 = 1
            // level, and with 1 scroll line it gives 0, so a single notch changes nothing.
            m_zoomLevel += (e.Delta * SystemInformation.MouseWheelScrollLines / 360);
            
            if (m_params.DisplayMode == SpectrogramDisplayParameters.Mode.Waterfall)
            {
                // Waterfall zoom is handled entirely by the renderer, so the level is clamped and
                // the image discarded; the pan offsets are kept as they are.
                if (m_zoomLevel < 2)
                    m_zoomLevel = 2;

                if (m_zoomLevel > 32)
                    m_zoomLevel = 32;

                m_bitmap = null;
            }
            else if (m_params.DisplayMode == SpectrogramDisplayParameters.Mode.Sonogram)
            {
                // Level 1 means no zoom. Each higher level shrinks the visible frame and frequency
                // spans by one 33rd of the full span.
                if (m_zoomLevel < 1)
                    m_zoomLevel = 1;

                if (m_zoomLevel > 32)
                    m_zoomLevel = 32;

                bool bReset = false;

                // reset the zooming state
                if (m_zoomLevel == 1)
                {
                    // reset zoom
                    m_params.MinFrame = 0;
                    // Level 1 restores the full view: all frames and frequencies from 0 up to half
                    // the sample rate.
                    m_params.MaxFrame = m_params.Spectrogram.Frames.Length;
                    m_params.MinFreq = 0;
                    m_params.MaxFreq = m_params.Spectrogram.SampleRate / 2.0F;

                    bReset = true;
                }
                else
                {
                    // frame base zooming
                    float totalFrames = ((float)m_params.Spectrogram.Frames.Length / 33.0F);
                    // With 330 frames the step is 10 frames, so level 2 shows 10*31 = 310 frames
                    // and level 32 shows 10.
                    float tf = totalFrames * (33 - m_zoomLevel);

                    // The cursor is mapped to a frame through the last rendered image's width, and
                    // the new window is centred on that frame.
                    float frameScale = (float)(m_params.MaxFrame - m_params.MinFrame) / (float)m_bitmap.Width;

                    float currentFrame = (frameScale * e.X) + m_params.MinFrame;

                    // If the centred window would pass either end of the spectrogram, it is moved
                    // back so it starts at frame 0 or ends at the last frame, keeping its width
                    // tf.
                    if (currentFrame - tf / 2.0F < 0.0F)
                    {
                        m_params.MinFrame = 0;
                        m_params.MaxFrame = (int)tf;
                        bReset = true;
                    }
                    else if (currentFrame + tf / 2.0F > m_params.Spectrogram.Frames.Length)
                    {
                        m_params.MinFrame = m_params.Spectrogram.Frames.Length - (int)tf;
                        m_params.MaxFrame = m_params.Spectrogram.Frames.Length;
                        bReset = true;
                    }
                    else
                    {
                        m_params.MinFrame = (int)(currentFrame - (tf / 2.0F));
                        m_params.MaxFrame = (int)(currentFrame + (tf / 2.0F));
                        bReset = true;
                    }

                    // frequency base zooming
                    float totalFreq = m_params.Spectrogram.SampleRate / 66.0F;
                    // The frequency span follows the same steps: SampleRate/66 is a 33rd of half
                    // the sample rate, so at 44100 Hz level 2 spans about 668.2*31 = 20713.6 Hz.
                    float tffq = totalFreq * (33 - m_zoomLevel);

                    float freqScale = (float)(m_params.MaxFreq - m_params.MinFreq) / (float)m_bitmap.Height;

                    // Y is flipped because frequency rises toward the top of the image.
                    float currentFreq = (freqScale * (m_bitmap.Height - e.Y)) + m_params.MinFreq;

                    if (currentFreq - tffq / 2.0F < 0.0F)
                    {
                        m_params.MinFreq = 0.0F;
                        m_params.MaxFreq = tffq;
                        bReset = true;
                    }
                    else if (currentFreq + tffq / 2.0F > m_params.Spectrogram.SampleRate / 2.0F)
                    {
                        m_params.MinFreq = m_params.Spectrogram.SampleRate / 2.0F - tffq;
                        m_params.MaxFreq = m_params.Spectrogram.SampleRate / 2.0F;
                        bReset = true;
                    }
                    else
                    {
                        m_params.MinFreq = currentFreq - (tffq / 2.0F);
                        m_params.MaxFreq = currentFreq + (tffq / 2.0F);
                        bReset = true;
                    }

                }

                // Every branch above sets bReset, so a Sonogram wheel event always discards the
                // image; the Refresh below then renders it again straight away.
                if (bReset)
                    m_bitmap = null;
            }
            this.Refresh();
        }

        /// <summary>
        /// Mouse move event. we just pan if some dragging was recorded before.
        /// </summary>
        private void SpectrogramDisplay_MouseMove(object sender, MouseEventArgs e)
        {
            // A ToolTip starts out active, so this readout runs on every move over a loaded
            // spectrogram, both before and during a drag.
            if (m_toolTip.Active)
            {
                if (m_params.Spectrogram != null)
                {
                    // The position is taken from the cursor, not from the event arguments, and is
                    // checked against the control bounds because moves can arrive while the mouse
                    // is outside, for example during a drag.
                    Point p = this.PointToClient(new Point(MousePosition.X, MousePosition.Y));

                    if (p.X >= 0 && p.X < this.Width && p.Y >= 0 && p.Y < this.Height)
                    {
                        // Maps the pixel onto the current frame and frequency ranges using the
                        // control's size. Time is frame times WindowSlide/SampleRate; with a slide
                        // of 512 at 44100 Hz that is about 0.0116 s per frame.
                        float scaleFrame = (float)(m_params.MaxFrame - m_params.MinFrame) / (float)this.Width;
                        float curFrame = scaleFrame * p.X + m_params.MinFrame;

                        float frameToSec = (float)m_params.Spectrogram.WindowSlide / (float)m_params.Spectrogram.SampleRate;
                        float curTime = curFrame * frameToSec;


                        float scaleFreq = (m_params.MaxFreq - m_params.MinFreq) / (float)this.Height;
                        float curFreq = scaleFreq * (this.Height - p.Y) + m_params.MinFreq;

                        // The bin index is taken from the first frame and then used to index the
                        // hovered frame's magnitudes in the readout below.
                        int fbin = m_params.Spectrogram.Frames[0].GetFrequencyBin(curFreq);

                        FrequencyTrack.FrequencyTrackPoint selPoint = null;
                        FrequencyTrack.FrequencyTrackPoint ftPoint = null;

                        // try to find a point in the frequency track data..
                        if (m_params.FrequencyTracks != null)
                        {
                            foreach (FrequencyTrack ft in m_params.FrequencyTracks)
                            {
                                for (int n = 0; n < ft.Length; n++)
                                {
                                    ftPoint = ft.GetPoint(n);

                                    // Each track point's offset in seconds and its frequency are
                                    // mapped back to pixels with the same ranges as above, so they
                                    // can be compared with the cursor.
                                    int px = (int)((ftPoint.Offset - frameToSec * m_params.MinFrame) / (frameToSec * (m_params.MaxFrame - m_params.MinFrame)) * Width);
                                    int py = (int)(Height - ((ftPoint.Frequency - m_params.MinFreq) / (m_params.MaxFreq - m_params.MinFreq) * Height));

                                    // A point within 5 pixels on both axes counts as hit. The
                                    // first hit ends both loops, so when tracks overlap, the
                                    // earlier track and earlier point win.
                                    if (Math.Abs(p.X - px) <= 5 && Math.Abs(p.Y - py) <= 5)
                                    {
                                        selPoint = ftPoint;
                                        break;
                                    }
                                }

                                if (selPoint != null)
                                    break;
                            }
                        }

                        string toolTipText = "";

                        // Without a track point the readout shows the frame number, the frequency
                        // and the spectrogram magnitude at that cell; over a track point it shows
                        // the point's own fields.
                        if (selPoint == null)
                            toolTipText = "Frame: " + (int)curFrame + "\nFreq: " + curFreq + "Hz" + "\nMag: " + m_params.Spectrogram.Frames[(int)curFrame].Magnitudes[fbin];
                        else
                            toolTipText = "Offset: " + selPoint.Offset + "s" + "\nFreq: " + selPoint.Frequency + "Hz" + "\nMag: " + selPoint.Magnitude + "\nWidth: " + selPoint.Width + "Hz";


                        // Shown 5 pixels below and to the right of the cursor for 3000 ms; each
                        // move replaces the text.
                        m_toolTip.Show(toolTipText, this, p.X + 5, p.Y + 5, 3000);
                    }
                    else
                        m_toolTip.Hide(this);
                }
            }

            if (m_params.DisplayMode == SpectrogramDisplayParameters.Mode.Waterfall)
            {
                // The hand cursor is set on mouse-down and cleared on mouse-up, so it doubles as
                // the drag-in-progress flag.
                if (System.Windows.Forms.Cursor.Current == Cursors.Hand)
                {
                    if (m_bitmap == null)
                        return;

                    // Since the anchor already includes the offset at press time, this gives the
                    // absolute offset. Dragging left raises offsetX and shows more of the right
                    // side of the bitmap.
                    m_offsetX = m_anchorX - e.X;
                    if (m_offsetX < 0)
                        m_offsetX = 0;
                    if (m_offsetX > m_bitmap.Width - this.Width)
                        m_offsetX = m_bitmap.Width - this.Width;

                    // Dragging down raises offsetY, which moves the source window up the bitmap.
                    // The upper clamp is applied first and the zero clamp last, so Y never ends up
                    // negative.
                    m_offsetY = e.Y - m_anchorY;
                    if (m_offsetY > m_bitmap.Height - this.Height)
                        m_offsetY = m_bitmap.Height - this.Height;
                    if (m_offsetY < 0)
                        m_offsetY = 0;

                    this.Refresh();
                }
            }
            else if (m_params.DisplayMode == SpectrogramDisplayParameters.Mode.Sonogram)
            {
                if (System.Windows.Forms.Cursor.Current == Cursors.Hand)
                {
                    if (m_bitmap == null)
                        return;

                    bool bReset = false;

                    // Pixel moves are converted to frame and frequency units with the last image's
                    // size; the range keeps its width and only slides.
                    float scaleFrames = (float)(m_params.MaxFrame - m_params.MinFrame) / (float)m_bitmap.Width;

                    float scaleFreqs = (m_params.MaxFreq - m_params.MinFreq) / (float)m_bitmap.Height;

                    // Truncated to whole frames. The anchor moves only when at least one frame has
                    // moved, so slow drags add up until they are worth a frame.
                    int deltaFrame = (int)((e.X - m_anchorX) * scaleFrames);

                    if (deltaFrame != 0)
                    {
                        // Dragging right moves the view to earlier frames. At the start the shift
                        // is cut to what is left so MinFrame lands on 0; at the end it is cut so
                        // MaxFrame lands on the frame count.
                        if (m_params.MinFrame - deltaFrame <= 0)
                        {
                            deltaFrame = m_params.MinFrame;
                            m_params.MaxFrame -= (int)deltaFrame;
                            m_params.MinFrame -= (int)deltaFrame;
                            m_anchorX = 0;
                        }
                        else if (m_params.MaxFrame - deltaFrame >= m_params.Spectrogram.Frames.Length)
                        {
                            deltaFrame = -(m_params.Spectrogram.Frames.Length - m_params.MaxFrame);
                            m_params.MaxFrame -= (int)deltaFrame;
                            m_params.MinFrame -= (int)deltaFrame;
                            m_anchorX = m_bitmap.Width;
                        }
                        else
                        {
                            m_params.MaxFrame -= (int)deltaFrame;
                            m_params.MinFrame -= (int)deltaFrame;
                            // The anchor follows the mouse so the next move is measured from here,
                            // not from the press point.
                            m_anchorX = e.X;
                        }

                        bReset = true;
                    }

                    // Not truncated, so every vertical move shifts the frequency range. Dragging
                    // down adds to both bounds and shows higher frequencies.
                    float deltaFreq = (e.Y - m_anchorY) * scaleFreqs;

                    if (deltaFreq != 0)
                    {
                        // The shift is cut so the range stops at 0 Hz or at half the sample rate,
                        // keeping its width.
                        if (m_params.MinFreq + deltaFreq <= 0.0F)
                        {
                            deltaFreq = -m_params.MinFreq;
                            m_params.MaxFreq += deltaFreq;
                            m_params.MinFreq += deltaFreq;
                            m_anchorY = m_bitmap.Height;
                        }
                        else if (m_params.MaxFreq + deltaFreq >= m_params.Spectrogram.SampleRate / 2.0F)
                        {
                            deltaFreq = m_params.Spectrogram.SampleRate / 2.0F - m_params.MaxFreq;
                            m_params.MaxFreq += deltaFreq;
                            m_params.MinFreq += deltaFreq;
                            m_anchorY = 0;
                        }
                        else
                        {
                            m_params.MaxFreq += deltaFreq;
                            m_params.MinFreq += deltaFreq;
                            m_anchorY = e.Y;
                        }
                        bReset = true;
                    }

                    if (bReset)
                        m_bitmap = null;

                    this.Refresh();
                }
            }
        }

        private void SpectrogramDisplay_MouseDown(object sender, MouseEventArgs e)
        {
            if (m_params.DisplayMode == SpectrogramDisplayParameters.Mode.Waterfall)
            {
                // Storing the press point plus the current offsets lets the move handler compute
                // the new offset directly, so a new drag continues from the current pan instead of
                // jumping back.
                m_anchorX = e.X + m_offsetX;
                m_anchorY = e.Y - m_offsetY;

                Cursor.Current = Cursors.Hand;
            }
            else if (m_params.DisplayMode == SpectrogramDisplayParameters.Mode.Sonogram)
            {
                // Sonogram panning is incremental, so only the raw press point is needed; the move
                // handler moves it along with the drag.
                m_anchorX = e.X;
                m_anchorY = e.Y;

                Cursor.Current = Cursors.Hand;
            }
        }

        private void SpectrogramDisplay_MouseUp(object sender, MouseEventArgs e)
        {
            // Clearing the hand cursor ends the drag for both modes.
            Cursor.Current = Cursors.Default;
        }

        private void SpectrogramDisplay_MouseEnter(object sender, EventArgs e)
        {
            if (m_params.Spectrogram != null)
            {
                Point p = this.PointToClient(new Point(MousePosition.X, MousePosition.Y));

                // ShowAlways lets the readout appear even when the parent form is not the active
                // window.
                m_toolTip.ShowAlways = true;
            }
        }

        private void SpectrogramDisplay_MouseLeave(object sender, EventArgs e)
        {
            if (m_params.Spectrogram != null)
            {
                // Hidden explicitly because the readout may still be within its 3000 ms display
                // time when the mouse leaves.
                m_toolTip.ShowAlways = false;
                m_toolTip.Hide(this);
            }
        }

        private void SpectrogramDisplay_MouseHover(object sender, EventArgs e)
        {
        }

        private void SpectrogramDisplay_KeyDown(object sender, KeyEventArgs e)
        {
            if (m_params.DisplayMode == SpectrogramDisplayParameters.Mode.Waterfall)
            {
                // Keys move the Waterfall pan in steps of 20 bitmap pixels. Left and Up compare
                // KeyData, so they react only without modifier keys, while Right and Down compare
                // KeyCode and react with modifiers too.
                if (e.KeyData == Keys.Left && m_bitmap != null)
                {
                    m_offsetX += 20;
                    if (m_offsetX > m_bitmap.Width - this.Width)
                        m_offsetX = m_bitmap.Width - this.Width;
                    this.Refresh();
                }

                // Right moves the source window toward the bitmap's left edge, the opposite of
                // what a left drag does.
                if (e.KeyCode == Keys.Right)
                {
                    m_offsetX -= 20;
                    if (m_offsetX < 0)
                        m_offsetX = 0;
                    this.Refresh();
                }
                if (e.KeyData == Keys.Up && m_bitmap != null)
                {
                    m_offsetY += 20;
                    if (m_offsetY > m_bitmap.Height - this.Height)
                        m_offsetY = m_bitmap.Height - this.Height;
                    this.Refresh();
                }
                if (e.KeyCode == Keys.Down)
                {
                    m_offsetY -= 20;
                    if (m_offsetY < 0)
                        m_offsetY = 0;
                    this.Refresh();
                }
            }

            else
            {
            }
        }

        /// <summary>
        /// Zoom reset function.
        /// </summary>
        private void ResetZoom()
        {
            // Clearing anchors and offsets returns a Waterfall image to its bottom-left corner and
            // drops any half-finished Sonogram drag state.
            m_anchorX = 0;
            m_anchorY = 0;
            m_offsetX = 0;
            m_offsetY = 0;

            if (m_params.DisplayMode == SpectrogramDisplayParameters.Mode.Waterfall)
            {
                // Each mode's minimum wheel level, so the next wheel step starts from an unzoomed
                // view.
                m_zoomLevel = 2;
            }
            else if (m_params.DisplayMode == SpectrogramDisplayParameters.Mode.Sonogram)
            {
                m_zoomLevel = 1;
            }

            // The full ranges are set in both modes (the mouse-over readout uses them in both).
            // Spectrogram may be set to null, in which case the ranges are left as they were.
            if (m_params.Spectrogram != null)
            {
                m_params.MinFrame = 0;
                m_params.MaxFrame = m_params.Spectrogram.Frames.Length;
                m_params.MinFreq = 0.0F;
                m_params.MaxFreq = m_params.Spectrogram.SampleRate / 2.0F;
            }
        }

        private void SpectrogramDisplay_DragDrop(object sender, DragEventArgs e)
        {
            if (m_bAcceptDroppedFiles)
            {
                if (e.Data.GetData(DataFormats.FileDrop) != null) 
                {
                    // Only the first of the dropped files is loaded; on a failed read the current
                    // spectrogram is kept.
                    string[] files = (string[]) e.Data.GetData(DataFormats.FileDrop);

                    Files.WaveFile wavFile = new cylerel.Files.WaveFile(files[0]);
                    if (wavFile.ReadAll() != Files.Result.Success)
                    {
                        MessageBox.Show("Unable to open the file dropped.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }

                    Signal signal = new Signal(wavFile, 0);
                    // Assigning through the property resets the zoom and discards the old image;
                    // Refresh then paints the new spectrogram at once.
                    this.Spectrogram = new Spectrogram(signal.Data, (int) m_analysisSettings.WindowSize, m_analysisSettings.WindowSlide, m_analysisSettings.WindowType, signal.SampleRate);
                    this.Refresh();
                }
            }
        }

        private void SpectrogramDisplay_DragEnter(object sender, DragEventArgs e)
        {
            if (m_bAcceptDroppedFiles)
            {
                // Without a Copy effect the drop is refused and DragDrop is never raised, so this
                // check decides whether a drop can happen.
                if (e.Data.GetDataPresent(DataFormats.FileDrop))
                    e.Effect = DragDropEffects.Copy;
            }
        }



        #endregion

        /// <summary>
        /// Basic structure holding analysis settings used when dropping files.
        /// </summary>
        public class SpectrogramAnalysisSettings
        {
            /// <summary>
            /// Analysis window size in samples.
            /// </summary>
            public uint WindowSize
            {
                get { return m_windowSize; }
                set { m_windowSize = value; }
            }

            /// <summary>
            /// Analysis window slide in samples.
            /// </summary>
            public uint WindowSlide
            {
                get { return m_windowSlide; }
                set { m_windowSlide = value; }
            }

            /// <summary>
            /// Analysis window type.
            /// </summary>
            public cylerel.DSP.Window.WindowType WindowType
            {
                get { return m_windowType; }
                set { m_windowType = value; }
            }

            /// <summary>
            /// Defaults are a 1024-sample Hanning window moved by 512 samples, so consecutive
            /// frames overlap by half.
            /// </summary>
            private uint m_windowSize = 1024; ///< analysis window size in samples.
            private uint m_windowSlide = 512; ///< analysis window slide in samples.
            private DSP.Window.WindowType m_windowType = DSP.Window.WindowType.Hanning; ///< analysis window type.

            /// <summary>
            /// Default constructor.
            /// </summary>
            public SpectrogramAnalysisSettings()
            {
                // Sets the same defaults as the field initializers above.
                m_windowSize = 1024;
                m_windowSlide = 512;
                m_windowType = cylerel.DSP.Window.WindowType.Hanning;
            }
            

            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="windowSize">size of the analysis window in samples</param>
            /// <param name="windowSlide">slide of the analysis window in samples</param>
            /// <param name="windowType">type of the window, from cylerel's window class</param>
            public SpectrogramAnalysisSettings(uint windowSize, uint windowSlide, cylerel.DSP.Window.WindowType windowType)
            {
                m_windowSize = windowSize;
                m_windowSlide = windowSlide;
                m_windowType = windowType;
            }
        }



    }
}
