/*
 * A scrollable control that draws an image scaled by a zoom factor. Setting Image or Zoom
 * recomputes AutoScrollMinSize, so the scrollbars cover the scaled image. OnPaint turns the
 * current scroll position and zoom into a transform on the Graphics. Mouse handlers track a drag
 * offset from the press point.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Drawing;
using System.ComponentModel;
using System.Diagnostics;

namespace cylerel.Controls
{
    public class cylerelPictureBox: System.Windows.Forms.ScrollableControl
    {
        #region FIELDS
        Image _image;
        Point m_startDragPoint;
        bool m_bDragging = false;
        #endregion

        #region INITIALIZATION
        public cylerelPictureBox()
            : base()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            
            AutoScroll = true;
            // Assigning through the properties instead of the fields runs their setters, so
            // AutoScrollMinSize is set consistently from the start.
            Image = null;
            InterpolationMode = InterpolationMode.High;
            Zoom = 1F;

            AutoScroll = true;
        }
        #endregion

        #region PROPERTIES
        /// <summary>
        /// The image to display
        /// </summary>
        [
        Category("Appearance"),
        Description("The image to be displayed")
        ]
        public Image Image
        {
            get { return _image; }
            set
            {
                _image = value;
                UpdateScaleFactor();
                Invalidate();
            }
        }

        /// <summary>
        /// The zoom factor applied to the displayed image
        /// </summary>
        [
        Category("Appearance"),
        Description("The zoom factor. Less than 1 to reduce. More than 1 to magnify.")]
        public float Zoom
        {
            get { return _zoom; }
            set
            {
                // Zero and negative zooms are clamped to 0.00001, which keeps the divisions by
                // zoom in OnPaint defined.
                if (value < 0 || value < 0.00001)
                {
                    value = 0.00001F;
                }

                _zoom = value;
                UpdateScaleFactor();
                Invalidate();
            }
        }

        float _zoom = 1F;

        /// <summary>
        /// The scroll area is the image size times zoom, rounded. A 333-pixel-wide image at zoom
        /// 0.5 gives 166.5 + 0.5 = 167 pixels of scroll width. With no image the scrollbars are
        /// removed.
        /// </summary>
        private void UpdateScaleFactor()
        {
            if (_image == null)
            {
                AutoScrollMinSize = Size.Empty;
            }
            else
            {
                AutoScrollMinSize = new Size(
                    Convert.ToInt32(_image.Width * _zoom + 0.5F),
                    Convert.ToInt32(_image.Height * _zoom + 0.5F));
            }
        }

        /// <summary>
        /// The interpolation mode to use to display the image
        /// when zooming in or out
        /// </summary>
        [
        Category("Appearance"),
        Description("The interpolation mode used to smooth the drawing")
        ]
        public InterpolationMode InterpolationMode
        {
            get { return _interpolationMode; }
            // No Invalidate here, so a new mode only shows on the next repaint caused by something
            // else.
            set
            {
                _interpolationMode = value;
            }
        }

        InterpolationMode _interpolationMode = InterpolationMode.High;
        #endregion

        #region MOUSE EVENTS
        /// <summary>
        /// OnPaint clears the background itself.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            // don't paint anything here
        }
        

        protected override void OnMouseDown(MouseEventArgs e)
        {
            m_bDragging = true;
            m_startDragPoint = e.Location;
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (m_bDragging)
            {
                // The offset from the press point is only written to debug output; the scroll
                // position is not changed by dragging.
                Point point = new Point(e.X - m_startDragPoint.X, e.Y - m_startDragPoint.Y);
                Debug.WriteLine(point.ToString());
            }
            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            m_bDragging = false;
            base.OnMouseUp(e);
        }
        #endregion

        #region PAINT
        protected override void OnPaint(PaintEventArgs e)
        {
            if (_image == null)
            {
                base.OnPaintBackground(e);
                return;
            }

            // If merely reading the image's Height throws, only the background is painted, so a
            // broken image does not stop the control from painting.
            try { int i = _image.Height; }
            catch (Exception)
            {
                base.OnPaintBackground(e);
                return;
            }
            
            // The background is painted here because OnPaintBackground is overridden to do
            // nothing, keeping all painting in one pass under double buffering.
            base.OnPaintBackground(e);

            // Translate prepends by default, so the offset is applied in image space before
            // scaling, which is why it is divided by zoom. At zoom 2 with AutoScrollPosition.X =
            // -100, the translation is -50 image pixels, which lands as -100 screen pixels.
            Matrix m = new Matrix(_zoom, 0, 0, _zoom, 0, 0);
            m.Translate(AutoScrollPosition.X / _zoom, AutoScrollPosition.Y / _zoom);
            e.Graphics.Transform = m;
            e.Graphics.InterpolationMode = _interpolationMode;

            // The image is drawn at its own pixel size in image space, and the transform supplies
            // both scaling and scrolling.
            e.Graphics.DrawImage(_image, new Rectangle(0, 0, _image.Width, _image.Height), 0, 0, _image.Width, _image.Height, GraphicsUnit.Pixel);

            base.OnPaint(e);
        }
        #endregion
    }
}
