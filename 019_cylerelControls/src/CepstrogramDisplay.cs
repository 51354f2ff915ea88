/*
 * Shows a cepstrogram as a bitmap that is rendered once and reused across paints until something
 * changes. Setting the cepstrogram or the palette, or resizing the control, drops the cached
 * bitmap. The next OnPaint then rebuilds it through CepstrogramDisplayRenderer, using the shared
 * parameters object that the properties write into.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using cylerel;

namespace cylerel.Controls
{
    public partial class CepstrogramDisplay : UserControl
    {
        /// <summary>
        /// The Cepstrogram to display
        /// </summary>
        [Browsable(false)]
        public Cepstrogram Cepstrogram
        {
            get { return m_params.Cepstrogram; }
            set { 
                m_params.Cepstrogram = value;
                // Clearing the cache makes the next OnPaint render again from the new cepstrogram,
                // and Invalidate requests that paint.
                m_bitmap = null;
                Invalidate();
            }
        }

        /// <summary>
        /// The palette
        /// </summary>
        [Category("Cepstrogram Display"), Description("Palette used to display the cepstrogram.")]
        public CepstrogramDisplayParameters.Palette ColorPalette
        {
            get { return m_params.ColorPalette; }
            set
            {
                m_params.ColorPalette = value;
                m_bitmap = null;
                Invalidate();
            }
        }

        [Browsable(false)]
        public Bitmap Bitmap
        {
            get { return m_bitmap; }
        }

        private CepstrogramDisplayParameters m_params = new CepstrogramDisplayParameters();
        private Bitmap m_bitmap = null;
        #region Constructors

        public CepstrogramDisplay()
        {
            InitializeComponent();

            // ResizeRedraw repaints the whole control on every resize. Together with OnResize
            // clearing the bitmap, this makes the image re-render at the new size instead of
            // stretching the old one.
            SetStyle(ControlStyles.ResizeRedraw 
                | ControlStyles.AllPaintingInWmPaint
                | ControlStyles.DoubleBuffer, true);

            // Create the color palettes when we created the control
            CepstrogramDisplayRenderer.CreatePalettes();
        }

        #endregion Constructors

        #region Methods

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Force the recreation of the bitmap
            m_bitmap = null;
        }

        [EditorBrowsable]
        protected override void OnPaint(PaintEventArgs e)
        {
            // Draw the cepstrogram
            Rectangle rect = new Rectangle(0, 0, Width, Height);
            // The renderer gets the full client rectangle and the parameters by reference, and the
            // bitmap is drawn at whatever size it leaves in rect. A cached bitmap is drawn at the
            // current control size. A null result draws nothing.
            if(m_bitmap == null) m_bitmap = CepstrogramDisplayRenderer.Render(e.Graphics, ref rect, ref m_params);
            if(m_bitmap != null) e.Graphics.DrawImage(m_bitmap, 0, 0, rect.Width, rect.Height);
        }

        #endregion Methods
    }
}
