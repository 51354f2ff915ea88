/*
 * Renders an audio signal display into a new bitmap the size of the target rectangle, in layers: a
 * gradient background, region and selection shading, one vertical min-to-max stroke per peak
 * colored by the filling mode, edge outlines, region and selection borders with labels, markers,
 * the playhead, and finally an optional vertical zoom to a level range. Peaks come either from the
 * parameters or are computed from the signals for the client width, then written back together
 * with the possibly adjusted display offsets, so later calls reuse them while Peaks stays set.
 * Every horizontal position comes from mapping sample offsets linearly from the visible range
 * [start, end] onto the client width. Drawing order sets the layering: later layers paint over
 * earlier ones, and the final level crop stretches everything already drawn.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace cylerel.Controls
{
    /// <summary>
    /// Provides functions to render audio signal displays
    /// </summary>
    public class SignalDisplayRenderer
    {
        /// <summary>
        /// Renders the signal display as a 32-bit bitmap.
        /// </summary>
        /// <param name="g">The Graphics object (e.g. of a PictureBox).</param>
        /// <param name="rcClient">The target segment of the picture box.</param>
        /// <param name="parameters">The render parameters.</param>
        /// <returns>The 32-bit bitmap</returns>
        public static Bitmap Render(Graphics g, ref Rectangle rcClient, ref SignalDisplayParameters parameters)
        {

            // The bitmap has the size of rcClient and is returned to the caller, who owns it;
            // gBitmap is disposed when the method returns, early returns included.
            Bitmap bitmap = new Bitmap(rcClient.Width, rcClient.Height);
            using Graphics gBitmap = Graphics.FromImage(bitmap);

            // Enable anti-aliasing
            gBitmap.SmoothingMode = SmoothingMode.AntiAlias;


            // Precalculate some parameters
            int heightHalf = rcClient.Height / 2;


            // Fill the background
            LinearGradientBrush brushLinear = new LinearGradientBrush(rcClient, parameters.BackColor1, parameters.BackColor2, parameters.BackAngle);
            // The background goes first because every later layer is drawn over it; with neither
            // signals nor peaks present, it is all the returned bitmap shows.
            gBitmap.FillRectangle(brushLinear, rcClient);
            brushLinear.Dispose();

            // Exit if the signal and the peaks are not specified
            if (parameters.Signals == null && parameters.Peaks == null)
                return bitmap;

            // Get in shortened variable names
            uint pixels = (uint)rcClient.Width;

            // Calculate/Retrieve the peak signals
            SignalPeaks peaks = null;
            // start and end are local copies of the visible sample range; every later overlap
            // test, pixel mapping and sample lookup uses them rather than the parameters.
            uint start = parameters.DisplayStartOffset;
            uint end = parameters.DisplayEndOffset;
            // Supplied peaks are used as they are, with the display offsets already stored in the
            // parameters; nothing is recomputed, so changed signals only take effect once Peaks is
            // null again.
            if (parameters.Peaks != null)
            {
                peaks = parameters.Peaks;
            }
            else
            {
                // The SignalPeaks constructor takes start and end by ref and may change them; the
                // resulting range and the peaks are written back into the ref parameters, so the
                // next call takes the branch above.
                peaks = new SignalPeaks(parameters.Signals, (uint)pixels, ref start, ref end);
                parameters.DisplayStartOffset = start;
                parameters.DisplayEndOffset = end;
                parameters.Peaks = peaks;
            }

            // Is there possibly nothing to render
            if (parameters.DisplayStartOffset == parameters.DisplayEndOffset
            || parameters.DisplayStartOffset + 1 == parameters.DisplayEndOffset)
            {
                // An empty or one-sample range draws only a flat center line in the edge color;
                // returning here also keeps end - start from being zero in the pixel mappings
                // below.
                gBitmap.DrawLine(new Pen(parameters.EdgeColor), new Point(0, heightHalf), new Point(bitmap.Width - 1, heightHalf));
                return bitmap;
            }

            //
            // Draw regions
            //

            // Are there regions defined?
            if (parameters.Regions != null)
            {
                // Region and selection drawing works from sample offsets alone; the assert states
                // the expected setup and is only checked in debug builds.
                Debug.Assert(parameters.Signals != null, "To use the regions the signal must be specified - using the peaks only is not sufficient.");

                foreach (object objSegment in parameters.Regions)
                {
                    // Each entry must be a Segment<object>; any other type makes this cast throw
                    // an InvalidCastException.
                    Segment<object> seg = (Segment<object>)objSegment;
                    // Half-open overlap test: a region is shaded when any part of it falls inside
                    // [start, end); one ending exactly at start or beginning exactly at end is
                    // skipped.
                    if (seg.StartOffset < end && seg.EndOffset > start)
                    {
                        // Get offset in pixels
                        int left = (int)(((float)seg.StartOffset - start) * rcClient.Width / ((float)end - start));
                        // Offsets map linearly: pixel = (offset - start) * width / (end - start),
                        // computed in float so offset - start can go negative. With start 1000,
                        // end 3000 and width 400, offset 1500 gives column 100; a region starting
                        // before start maps below 0 and is clamped to 0.
                        if (left < 0)
                            left = 0;
                        int right = (int)(((float)seg.EndOffset - start) * rcClient.Width / ((float)end - start));
                        // In the same example an end offset of 3500 maps to 500 and is clamped to
                        // the last column, 399.
                        if (right >= rcClient.Width)
                            right = rcClient.Width - 1;

                        Rectangle rcRegion = new Rectangle(left, 0, right - left, rcClient.Height);

                        // A region narrower than a pixel maps to equal left and right and gives a
                        // zero-width rectangle, which is not filled.
                        if (rcRegion.Width > 0 && rcRegion.Height > 0)
                        {
                            // Region shading uses a fixed 45-degree gradient between the region
                            // back colors, independent of the background's BackAngle.
                            LinearGradientBrush brush = new LinearGradientBrush(rcRegion, parameters.RegionParameters.BackColor1, parameters.RegionParameters.BackColor2, 45.0f);
                            gBitmap.FillRectangle(brush, rcRegion);
                            brush.Dispose();
                        }
                    }
                }
            }

            // Are there selections defined?
            if (parameters.Selections != null)
            {
                // Selections repeat the region logic with their own colors; being filled after the
                // regions, selection shading covers region shading where the two overlap.
                Debug.Assert(parameters.Signals != null, "To use the selections the signal must be specified - using the peaks only is not sufficient.");

                foreach (object objSegment in parameters.Selections)
                {
                    Segment<object> seg = (Segment<object>)objSegment;
                    if (seg.StartOffset < end && seg.EndOffset > start)
                    {
                        // Get offset in pixels
                        int left = (int)(((float)seg.StartOffset - start) * rcClient.Width / ((float)end - start));
                        if (left < 0)
                            left = 0;
                        int right = (int)(((float)seg.EndOffset - start) * rcClient.Width / ((float)end - start));
                        if (right >= rcClient.Width)
                            right = rcClient.Width - 1;

                        Rectangle rcSelection = new Rectangle(left, 0, right - left, rcClient.Height);

                        if (rcSelection.Width > 0 && rcSelection.Height > 0)
                        {
                            LinearGradientBrush brush = new LinearGradientBrush(rcSelection, parameters.SelectionParameters.BackColor1, parameters.SelectionParameters.BackColor2, 45.0f);
                            gBitmap.FillRectangle(brush, rcSelection);
                            brush.Dispose();
                        }
                    }
                }
            }


            //
            // Draw signal lines
            //


            // Convert to point arrays
            if (peaks.Min.Length == pixels)
            {
                // The feature palette is built once per render and only consulted in FeatureBased
                // mode.
                Palette featurePalette = new Palette(parameters.FeaturePalette);

                // In this branch there is exactly one peak per pixel column, so peak index, column
                // and X coordinate are the same number.
                Point[] ppLower = new Point[pixels];
                Point[] ppUpper = new Point[pixels];
                for (int pixel = 0; pixel < (int)pixels; pixel++)
                {
                    // Calc coordinates
                    ppLower[pixel].X = ppUpper[pixel].X = pixel;
                    // Peak values map to rows around the center: Y = heightHalf - value *
                    // heightHalf. With height 200, a value of 1 gives row 0, 0 gives row 100 and
                    // -0.5 gives row 150, so Min gives the lower end of the stroke and Max the
                    // upper end.
                    ppLower[pixel].Y = (int)(heightHalf - peaks.Min[pixel] * heightHalf);
                    ppUpper[pixel].Y = (int)(heightHalf - peaks.Max[pixel] * heightHalf);

                    // Is the peak inside a region or a selection?
                    bool bSelection = false;
                    bool bRegion = false;
                    {
                        // Translate pixel to sample
                        uint sample = (uint)((pixel * (end - (long)start)) / pixels) + start;

                        // Region?
                        if (parameters.Regions != null)
                        {
                            foreach (object objSeg in parameters.Regions)
                            {
                                Segment<object> seg = (Segment<object>)objSeg;
                                // The column's sample is pixel * (end - start) / pixels + start,
                                // computed in long so neither the subtraction nor the product
                                // wraps; with start 1000, end 3000 and 400 columns, column 100 is
                                // sample 1500. Unlike the half-open overlap test above, membership
                                // here includes both segment ends.
                                if (sample >= seg.StartOffset && sample <= seg.EndOffset)
                                {
                                    bRegion = true;
                                    break;
                                }
                            }
                        }

                        // Selection?
                        if (parameters.Selections != null)
                        {
                            foreach (object objSeg in parameters.Selections)
                            {
                                Segment<object> seg = (Segment<object>)objSeg;
                                // Where a filling mode below picks colors from these flags, a
                                // selection hit wins over a region hit.
                                if (sample >= seg.StartOffset && sample <= seg.EndOffset)
                                {
                                    bSelection = true;
                                    break;
                                }
                            }
                        }
                    }

                    // Render the peak
                    switch (parameters.SignalFillingMode)
                    {
                        // Solid draws one single-color vertical stroke from the lower to the upper
                        // peak, in SignalColor1 of the selection, the region or the default
                        // parameters.
                        case SignalDisplayParameters.FillingMode.Solid:
                            if (bSelection)
                                using (Pen pen = new Pen(parameters.SelectionParameters.SignalColor1)) gBitmap.DrawLine(pen, ppLower[pixel], ppUpper[pixel]);
                            else if (bRegion)
                                using (Pen pen = new Pen(parameters.RegionParameters.SignalColor1)) gBitmap.DrawLine(pen, ppLower[pixel], ppUpper[pixel]);
                            else
                                using (Pen pen = new Pen(parameters.SignalColor1)) gBitmap.DrawLine(pen, ppLower[pixel], ppUpper[pixel]);
                            break;

                        // Gradient uses a vertical brush spanning the whole client height, from
                        // SignalColor1 at the top to SignalColor2 at the bottom, so a stroke's
                        // colors depend on the rows it covers rather than on its length.
                        case SignalDisplayParameters.FillingMode.Gradient:
                            {
                                LinearGradientBrush brush = null;
                                if (bSelection)
                                    brush = new LinearGradientBrush(new Point(rcClient.Width / 2, 0), new Point(rcClient.Width / 2, rcClient.Height - 1), parameters.SelectionParameters.SignalColor1, parameters.SelectionParameters.SignalColor2);
                                else if (bRegion)
                                    brush = new LinearGradientBrush(new Point(rcClient.Width / 2, 0), new Point(rcClient.Width / 2, rcClient.Height - 1), parameters.RegionParameters.SignalColor1, parameters.RegionParameters.SignalColor2);
                                else
                                    brush = new LinearGradientBrush(new Point(rcClient.Width / 2, 0), new Point(rcClient.Width / 2, rcClient.Height - 1), parameters.SignalColor1, parameters.SignalColor2);

                                // The pen takes its color from the brush, so each stroke samples
                                // the gradient at its own rows; pen and brush are created and
                                // disposed for every column.
                                Pen pen = new Pen(brush);
                                gBitmap.DrawLine(pen, ppLower[pixel], ppUpper[pixel]);
                                pen.Dispose();
                                brush.Dispose();
                            }
                            break;

                        // AxisCenteredGradient draws each column as two strokes that start at the
                        // center row: one down to the lower peak and one up to the upper peak,
                        // each with a brush whose first color sits at the center.
                        case SignalDisplayParameters.FillingMode.AxisCenteredGradient:
                            {
                                LinearGradientBrush brush = null;
                                if (bSelection)
                                    brush = new LinearGradientBrush(new Point(rcClient.Width / 2, rcClient.Height / 2), new Point(rcClient.Width / 2, rcClient.Height - 1), parameters.SelectionParameters.SignalColor1, parameters.SelectionParameters.SignalColor2);
                                else if (bRegion)
                                    brush = new LinearGradientBrush(new Point(rcClient.Width / 2, rcClient.Height / 2), new Point(rcClient.Width / 2, rcClient.Height - 1), parameters.RegionParameters.SignalColor1, parameters.RegionParameters.SignalColor2);
                                else
                                    brush = new LinearGradientBrush(new Point(rcClient.Width / 2, rcClient.Height / 2), new Point(rcClient.Width / 2, rcClient.Height - 1), parameters.SignalColor1, parameters.SignalColor2);

                                Pen pen = new Pen(brush);
                                gBitmap.DrawLine(pen, new Point(ppLower[pixel].X, rcClient.Height / 2), ppLower[pixel]);
                                pen.Dispose();
                                brush.Dispose();

                                // The upper stroke needs its own brush running from the center
                                // towards the top, so the two halves shade as mirror images about
                                // the center row.
                                LinearGradientBrush brush1 = new LinearGradientBrush(new Point(rcClient.Width / 2, rcClient.Height / 2), new Point(rcClient.Width / 2, 0), parameters.SignalColor1, parameters.SignalColor2);
                                Pen pen1 = new Pen(brush1);
                                gBitmap.DrawLine(pen1, new Point(ppUpper[pixel].X, rcClient.Height / 2), ppUpper[pixel]);
                                pen1.Dispose();
                                brush1.Dispose();
                            }
                            break;

                        // FeatureBased colors each stroke from the feature palette at a value
                        // taken from FeatureData: a constant when there is one point, otherwise
                        // interpolated linearly along X.
                        case SignalDisplayParameters.FillingMode.FeatureBased:
                            float time;
                            // A single data point applies to every column; the assert expects its
                            // Y within [0, 1].
                            if (parameters.FeatureData.Count == 1)
                            {
                                Debug.Assert(parameters.FeatureData[0].Y >= 0 && parameters.FeatureData[0].Y <= 1);
                                time = parameters.FeatureData[0].Y;
                            }
                            else
                            {
                                Debug.Assert(parameters.IsFeatureDataValid(parameters.FeatureData));
                                // x is the column's position normalized to [0, 1]: column 0 gives
                                // 0 and the last column gives 1.
                                float x = pixel / (float)(pixels - 1);
                                int index = 0;
                                while (index < parameters.FeatureData.Count - 1 && parameters.FeatureData[index].X <= x) index++;
                                // The loop stops at the first point whose X exceeds x, or at the
                                // last point, so x lies between points index - 1 and index. With
                                // points (0, 0), (0.5, 1), (1, 0.5) and x = 0.25, index becomes 1
                                // and time = 0 + (1 - 0) * 0.25 / 0.5 = 0.5; at x = 1 the last
                                // pair also gives 0.5.
                                time = parameters.FeatureData[index - 1].Y + (parameters.FeatureData[index].Y - parameters.FeatureData[index - 1].Y) * (x - parameters.FeatureData[index - 1].X) / (parameters.FeatureData[index].X - parameters.FeatureData[index - 1].X);
                            }

                            // GetColor turns the interpolated value into the stroke color; a pen
                            // is created and disposed for each column.
                            Color c = featurePalette.GetColor(time);
                            Pen p = new Pen(c);
                            gBitmap.DrawLine(p, ppLower[pixel], ppUpper[pixel]);
                            p.Dispose();
                            break;
                    }
                }

                // Render signal edges
                gBitmap.DrawLines(new Pen(parameters.EdgeColor), ppLower);
                gBitmap.DrawLines(new Pen(parameters.EdgeColor), ppUpper);
            }
            else
            {
                // This branch handles a peak count that differs from the pixel width, such as
                // peaks supplied in the parameters; the peaks are spread over the width with float
                // coordinates instead of one per column.
                Palette featurePalette = new Palette(parameters.FeaturePalette);

                // Convert to point arrays
                PointF[] ppLower = new PointF[peaks.Min.Length];
                PointF[] ppUpper = new PointF[peaks.Max.Length];
                // X spreads the peaks evenly, the first at 0 and the last at x = width: with 101
                // peaks and width 400, peak 50 lands at 50 * 400 / 100 = 200.
                for (int pixel = 0; pixel < ppLower.Length; pixel++)
                {
                    // Calc coordinates
                    ppLower[pixel].X = pixel * pixels / (float)(ppLower.Length - 1);
                    ppUpper[pixel].X = pixel * pixels / (float)(ppUpper.Length - 1);
                    // Y uses the same center mapping as the one-per-pixel branch and is truncated
                    // to whole rows, so only X is fractional.
                    ppLower[pixel].Y = (int)(heightHalf - peaks.Min[pixel] * heightHalf);
                    ppUpper[pixel].Y = (int)(heightHalf - peaks.Max[pixel] * heightHalf);

                    // Is the peak inside a region or a selection?
                    bool bSelection = false;
                    bool bRegion = false;
                    {
                        // Translate pixel to sample
                        uint sample = (uint)((pixel * (end - (long)start)) / ppLower.Length) + start;

                        // Region?
                        if (parameters.Regions != null)
                        {
                            foreach (object objSeg in parameters.Regions)
                            {
                                Segment<object> seg = (Segment<object>)objSeg;
                                // Here the sample is pixel * (end - start) / peak count + start;
                                // with start 0, end 2000 and 100 peaks, peak 50 is sample 1000.
                                // Membership again includes both segment ends.
                                if (sample >= seg.StartOffset && sample <= seg.EndOffset)
                                {
                                    bRegion = true;
                                    break;
                                }
                            }
                        }

                        // Selection?
                        if (parameters.Selections != null)
                        {
                            foreach (object objSeg in parameters.Selections)
                            {
                                Segment<object> seg = (Segment<object>)objSeg;
                                if (sample >= seg.StartOffset && sample <= seg.EndOffset)
                                {
                                    bSelection = true;
                                    break;
                                }
                            }
                        }
                    }

                    // Render the peak
                    switch (parameters.SignalFillingMode)
                    {
                        // The filling modes below repeat those of the one-per-pixel branch with
                        // PointF coordinates, so a change to one branch has to be carried over to
                        // the other.
                        case SignalDisplayParameters.FillingMode.Solid:
                            if (bSelection)
                                using (Pen pen = new Pen(parameters.SelectionParameters.SignalColor1)) gBitmap.DrawLine(pen, ppLower[pixel], ppUpper[pixel]);
                            else if (bRegion)
                                using (Pen pen = new Pen(parameters.RegionParameters.SignalColor1)) gBitmap.DrawLine(pen, ppLower[pixel], ppUpper[pixel]);
                            else
                                using (Pen pen = new Pen(parameters.SignalColor1)) gBitmap.DrawLine(pen, ppLower[pixel], ppUpper[pixel]);
                            break;

                        case SignalDisplayParameters.FillingMode.Gradient:
                            {
                                LinearGradientBrush brush = null;
                                if (bSelection)
                                    brush = new LinearGradientBrush(new Point(rcClient.Width / 2, 0), new Point(rcClient.Width / 2, rcClient.Height - 1), parameters.SelectionParameters.SignalColor1, parameters.SelectionParameters.SignalColor2);
                                else if (bRegion)
                                    brush = new LinearGradientBrush(new Point(rcClient.Width / 2, 0), new Point(rcClient.Width / 2, rcClient.Height - 1), parameters.RegionParameters.SignalColor1, parameters.RegionParameters.SignalColor2);
                                else
                                    brush = new LinearGradientBrush(new Point(rcClient.Width / 2, 0), new Point(rcClient.Width / 2, rcClient.Height - 1), parameters.SignalColor1, parameters.SignalColor2);

                                Pen pen = new Pen(brush);
                                gBitmap.DrawLine(pen, ppLower[pixel], ppUpper[pixel]);
                                pen.Dispose();
                                brush.Dispose();
                            }
                            break;

                        case SignalDisplayParameters.FillingMode.AxisCenteredGradient:
                            {
                                LinearGradientBrush brush = null;
                                if (bSelection)
                                    brush = new LinearGradientBrush(new Point(rcClient.Width / 2, rcClient.Height / 2), new Point(rcClient.Width / 2, rcClient.Height - 1), parameters.SelectionParameters.SignalColor1, parameters.SelectionParameters.SignalColor2);
                                else if (bRegion)
                                    brush = new LinearGradientBrush(new Point(rcClient.Width / 2, rcClient.Height / 2), new Point(rcClient.Width / 2, rcClient.Height - 1), parameters.RegionParameters.SignalColor1, parameters.RegionParameters.SignalColor2);
                                else
                                    brush = new LinearGradientBrush(new Point(rcClient.Width / 2, rcClient.Height / 2), new Point(rcClient.Width / 2, rcClient.Height - 1), parameters.SignalColor1, parameters.SignalColor2);

                                Pen pen = new Pen(brush);
                                gBitmap.DrawLine(pen, new PointF(ppLower[pixel].X, rcClient.Height / 2), ppLower[pixel]);
                                pen.Dispose();
                                brush.Dispose();

                                LinearGradientBrush brush1 = new LinearGradientBrush(new Point(rcClient.Width / 2, rcClient.Height / 2), new Point(rcClient.Width / 2, 0), parameters.SignalColor1, parameters.SignalColor2);
                                Pen pen1 = new Pen(brush1);
                                gBitmap.DrawLine(pen1, new PointF(ppUpper[pixel].X, rcClient.Height / 2), ppUpper[pixel]);
                                pen1.Dispose();
                                brush1.Dispose();
                            }
                            break;

                        case SignalDisplayParameters.FillingMode.FeatureBased:
                            float time;
                            if (parameters.FeatureData.Count == 1)
                            {
                                Debug.Assert(parameters.FeatureData[0].Y >= 0 && parameters.FeatureData[0].Y <= 1);
                                time = parameters.FeatureData[0].Y;
                            }
                            else
                            {
                                Debug.Assert(parameters.IsFeatureDataValid(parameters.FeatureData));
                                // x uses the peak count, since pixel here indexes the peak
                                // arrays.
                                float x = pixel / (float)(ppLower.Length - 1);
                                int index = 0;
                                while (index < parameters.FeatureData.Count - 1 && parameters.FeatureData[index].X <= x) index++;
                                // The same piecewise-linear lookup as in the one-per-pixel branch,
                                // with x normalized over the peak count instead of the pixel
                                // width.
                                time = parameters.FeatureData[index - 1].Y + (parameters.FeatureData[index].Y - parameters.FeatureData[index - 1].Y) * (x - parameters.FeatureData[index - 1].X) / (parameters.FeatureData[index].X - parameters.FeatureData[index - 1].X);
                            }

                            Color c = featurePalette.GetColor(time);
                            Pen p = new Pen(c);
                            gBitmap.DrawLine(p, ppLower[pixel], ppUpper[pixel]);
                            p.Dispose();
                            break;
                    }
                }

                // Render signal edges
                gBitmap.DrawLines(new Pen(parameters.EdgeColor), ppLower);
                gBitmap.DrawLines(new Pen(parameters.EdgeColor), ppUpper);
            }


            //
            // Draw region borders
            //


            // Are there regions defined?
            if (parameters.Regions != null)
            {
                // Choose font
                Font font = new Font(parameters.RegionParameters.FontName, parameters.RegionParameters.FontSize, parameters.RegionParameters.FontStyle);

                // Borders and labels come in a second pass over the regions, after the signal
                // strokes, so they sit on top of the waveform; the overlap test and the pixel
                // mapping match the shading pass.
                foreach (object objSegment in parameters.Regions)
                {
                    Segment<object> seg = (Segment<object>)objSegment;
                    if (seg.StartOffset < end && seg.EndOffset > start)
                    {
                        // Get offset in pixels
                        int left = (int)(((float)seg.StartOffset - start) * rcClient.Width / ((float)end - start));
                        if (left < 0)
                            left = 0;
                        int right = (int)(((float)seg.EndOffset - start) * rcClient.Width / ((float)end - start));
                        if (right >= rcClient.Width)
                            right = rcClient.Width - 1;

                        // Draw borders
                        if (parameters.RegionParameters.DisplayBorders)
                        {
                            // Each border is a full-height line at the clamped left or right
                            // column, so a region reaching past the view gets its border at the
                            // bitmap edge.
                            gBitmap.DrawLine(new Pen(parameters.RegionParameters.BorderColor), left, 0, left, rcClient.Height);
                            gBitmap.DrawLine(new Pen(parameters.RegionParameters.BorderColor), right, 0, right, rcClient.Height);

                        }

                        // Draw label
                        if (parameters.RegionParameters.DisplayLabel)
                        {
                            // Only TopLeft and BottomLeft draw a label; any other LabelPosition
                            // leaves the region unlabeled. The text starts 4 pixels right of the
                            // left border.
                            switch (parameters.RegionParameters.LabelPosition)
                            {
                                case RegionDisplayParameters.RegionLabelPosition.TopLeft:
                                    gBitmap.DrawString(seg.Label, font, new SolidBrush(parameters.RegionParameters.LabelColor), left + 4, 2);
                                    break;

                                case RegionDisplayParameters.RegionLabelPosition.BottomLeft:
                                    // BottomLeft puts the top of the text 16 pixels above the
                                    // bottom edge, whatever the font size.
                                    gBitmap.DrawString(seg.Label, font, new SolidBrush(parameters.RegionParameters.LabelColor), left + 4, rcClient.Height - 16);
                                    break;
                            }

                        }
                    }
                }
                // One font serves all region labels and is disposed after the loop.
                font.Dispose();
            }

            // Are there selections defined?
            if (parameters.Selections != null)
            {
                // Selection borders use the same mapping as region borders but never draw labels.
                foreach (object objSegment in parameters.Selections)
                {
                    Segment<object> seg = (Segment<object>)objSegment;
                    if (seg.StartOffset < end && seg.EndOffset > start)
                    {
                        // Get offset in pixels
                        int left = (int)(((float)seg.StartOffset - start) * rcClient.Width / ((float)end - start));
                        if (left < 0)
                            left = 0;
                        int right = (int)(((float)seg.EndOffset - start) * rcClient.Width / ((float)end - start));
                        if (right >= rcClient.Width)
                            right = rcClient.Width - 1;

                        // Draw borders
                        if (parameters.SelectionParameters.DisplayBorders)
                        {
                            gBitmap.DrawLine(new Pen(parameters.SelectionParameters.BorderColor), left, 0, left, rcClient.Height);
                            gBitmap.DrawLine(new Pen(parameters.SelectionParameters.BorderColor), right, 0, right, rcClient.Height);
                        }
                    }
                }
            }


            //
            // Draw markers
            //


            // Are there markers defined?
            if (parameters.Markers != null)
            {
                // Choose font
                Font font = new Font(parameters.MarkerParameters.FontName, parameters.MarkerParameters.FontSize, parameters.MarkerParameters.FontStyle);

                // Markers are drawn after regions and selections, so their lines cover those
                // borders. Each entry must be a Segment<float>; only its StartOffset and Label are
                // read.
                foreach (object objMarker in parameters.Markers)
                {
                    Segment<float> marker = (Segment<float>)objMarker;
                    // A marker is shown only when its start lies in the half-open range [start,
                    // end), so one exactly at end is not drawn.
                    if (marker.StartOffset >= start && marker.StartOffset < end)
                    {
                        // Get offset in pixels
                        int pixel = (int)(((float)marker.StartOffset - start) * rcClient.Width / ((float)end - start));
                        if (pixel < 0)
                            pixel = 0;

                        // Draw marker line
                        gBitmap.DrawLine(new Pen(parameters.MarkerParameters.MarkerColor), pixel, 0, pixel, rcClient.Height);

                        // Draw label
                        if (parameters.MarkerParameters.DisplayLabel)
                        {
                            // Marker labels use the same placement as region labels: 4 pixels
                            // right of the line, either at row 2 or 16 pixels above the bottom.
                            switch (parameters.MarkerParameters.LabelPosition)
                            {
                                case MarkerDisplayParameters.MarkerLabelPosition.TopLeft:
                                    gBitmap.DrawString(marker.Label, font, new SolidBrush(parameters.MarkerParameters.LabelColor), pixel + 4, 2);
                                    break;

                                case MarkerDisplayParameters.MarkerLabelPosition.BottomLeft:
                                    gBitmap.DrawString(marker.Label, font, new SolidBrush(parameters.MarkerParameters.LabelColor), pixel + 4, rcClient.Height - 16);
                                    break;
                            }
                        }
                    }
                }
                font.Dispose();
            }

            // Draw the playhead, a vertical line at its offset, when it lies within [start, end).
            PlayheadDisplayParameters playhead = parameters.PlayheadDisplayParameters;
            if (playhead != null && playhead.PlayheadOffset >= start && playhead.PlayheadOffset < end)
            {
                int pixel = (int)(((float)playhead.PlayheadOffset - start) * rcClient.Width / ((float)end - start));
                // PlayheadWeight sets the pen width, so a wider playhead covers more columns
                // around the mapped one; it is drawn after the markers and lies over them.
                gBitmap.DrawLine(new Pen(playhead.PlayheadColor, playhead.PlayheadWeight), pixel, 0, pixel, rcClient.Height);
            }

            // When the display levels differ from the full range -1 to 1, the band between them is
            // stretched over the whole bitmap height. This step runs last, so background, shading,
            // strokes, borders, labels, markers and playhead are all stretched with it.
            if (parameters.DisplayMaxLevel != 1 || parameters.DisplayMinLevel != -1)
            {
                // minlevel is the top row of the band: with max 0.5, min -0.5 and height 200 it is
                // (1 - 0.5) / 2 * 200 = 50, and the band height is (0.5 + 0.5) / 2 * 200 = 100, so
                // rows 50 to 149 are enlarged twice vertically.
                float minlevel = (1 - parameters.DisplayMaxLevel) / 2 * bitmap.Height;
                float height = (parameters.DisplayMaxLevel - parameters.DisplayMinLevel) / 2 * bitmap.Height;
                Rectangle rect = new Rectangle(0, (int)minlevel, bitmap.Width, (int)height);
                // The band is copied into its own bitmap so that DrawImage reads from an image
                // other than the one gBitmap draws on.
                Bitmap cropped = bitmap.Clone(rect, bitmap.PixelFormat);
                // The three points are the destination's upper-left, upper-right and lower-left
                // corners, so the band is scaled to the full bitmap height while keeping its
                // width.
                gBitmap.DrawImage(cropped, 
                    new Point[3]{new Point(0,0), new Point(bitmap.Width, 0),new Point(0, bitmap.Height)});
                cropped.Dispose();
            }


            // The returned bitmap reflects the parameters as they stand after this call, including
            // any peaks and offsets written back above.
            return bitmap;
        }
    }
}
