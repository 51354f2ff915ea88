/*
 * Maps a scalar value to a color, either by piecewise linear blending between user-supplied
 * gradient points or through one of several fixed palettes built from named colors. Both paths end
 * in ColorInterpolation, which blends two colors channel by channel. Which path GetColor takes
 * depends only on which constructor built the object.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace cylerel.Controls
{
    public class Palette : IDisposable
    {
        /// <summary>
        /// Index of the predefined palette, or -1 when gradient points are used
        /// </summary>
        public int PaletteIndex
        {
            get { return m_paletteIndex; }
        }

        private Palettes m_palette;
        private List<GradientPoint> m_gradientPoints = null;
        /// <summary>
        /// Stays -1 for gradient-point palettes, because only the enum constructor assigns it.
        /// </summary>
        private int m_paletteIndex = -1;

        public Palette(Palettes palette)
        {
            m_palette = palette;
            m_paletteIndex = (int) palette;
        }
        
        public Palette(List<GradientPoint> gradientPoints)
        { 
            if (gradientPoints == null)
                throw new Exception("The list of gradient points can't be null.");

            // Only a strictly decreasing neighbouring pair is rejected, so equal indices are
            // allowed, and the list must be in ascending order when passed in.
            for (int i = 0; i < gradientPoints.Count - 1; i++)
            {
                if (gradientPoints[i].Index > gradientPoints[i + 1].Index)
                    throw new Exception("The indices of the gradient points must be ordered.");
            }
            
            // The caller's list is kept by reference, not copied. Dispose clearing it therefore
            // empties the caller's list too, and later edits by the caller change the colors
            // returned.
            m_gradientPoints = gradientPoints;
        }


        public void Dispose()
        {
            if (m_gradientPoints != null)
                m_gradientPoints.Clear();
        }

        public Color GetColor(float value)
        {
            Color color = Color.Empty;

            // Interpolation using gradient points
            if (m_gradientPoints != null)
            {
                // Values at or beyond either end take that end point's color unblended, so the
                // range is clamped rather than extrapolated.
                if (value <= m_gradientPoints[0].Index)
                    color = m_gradientPoints[0].Color;
                else if (value >= m_gradientPoints[m_gradientPoints.Count - 1].Index)
                    color = m_gradientPoints[m_gradientPoints.Count - 1].Color;
                else
                {
                    // The loop stops at the first point whose index is at least value, so the
                    // point before it is strictly below value and the divisor is positive. For
                    // points at 0 (black), 0.5 (red) and 1 (white), value 0.75 stops at i = 2,
                    // giving factor (0.75 - 0.5) / 0.5 = 0.5, halfway from red to white.
                    int i = 0;
                    while (value > m_gradientPoints[i].Index) i++;
                    color = ColorInterpolation(m_gradientPoints[i - 1].Color, m_gradientPoints[i].Color,
                        (value - m_gradientPoints[i - 1].Index) / (m_gradientPoints[i].Index - m_gradientPoints[i - 1].Index));
                }
            }

            // Or pre-calculated palettes
            else
            {
                // Fixed palettes expect value in 0..1 and split it into two or four equal bands,
                // blending the colors at the band's edges. For example, ColdBlue at 0.6 falls in
                // the third band with factor (0.6 - 0.5) / 0.25 = 0.4 from LightSteelBlue toward
                // PowderBlue. A palette value with no case returns Color.Empty.
                switch (m_palette)
                {
                    case Palettes.BlackAndWhite:
                        color = ColorInterpolation(Color.Black, Color.White, value);
                        break;
                    case Palettes.ColdBlue:
                        if (value < 0.25f) color = ColorInterpolation(Color.DodgerBlue, Color.CornflowerBlue, value / (0.25f));
                        else if (value < 0.5f) color = ColorInterpolation(Color.CornflowerBlue, Color.LightSteelBlue, (value - 0.25f) / (0.25f));
                        else if (value < 0.75f) color = ColorInterpolation(Color.LightSteelBlue, Color.PowderBlue, (value - 0.50f) / (0.25f));
                        else color = ColorInterpolation(Color.PowderBlue, Color.White, (value - 0.75f) / (0.25f));
                        break;
                    case Palettes.Spectral:
                        if (value < 0.25f) color = ColorInterpolation(Color.Black, Color.Green, value / (0.25f));
                        else if (value < 0.5f) color = ColorInterpolation(Color.Green, Color.Red, (value - 0.25f) / (0.25f));
                        else if (value < 0.75f) color = ColorInterpolation(Color.Red, Color.Yellow, (value - 0.50f) / (0.25f));
                        else color = ColorInterpolation(Color.Yellow, Color.White, (value - 0.75f) / (0.25f));
                        break;
                    case Palettes.EQ:
                        if (value < 0.5f) color = ColorInterpolation(Color.Green, Color.Yellow, value / (0.5f));
                        else color = ColorInterpolation(Color.Yellow, Color.Red, (value - 0.5f) / 0.5f);
                        break;
                    case Palettes.BlackGrayYellow:
                        if (value < 0.5f) color = ColorInterpolation(Color.Black, Color.Gray, value / (0.5f));
                        else color = ColorInterpolation(Color.Gray, Color.Yellow, (value - 0.5f) / 0.5f);
                        break;
                    case Palettes.SpectralBlue:
                        if (value < 0.25f) color = ColorInterpolation(Color.Black, Color.Blue, value / (0.25f));
                        else if (value < 0.5f) color = ColorInterpolation(Color.Blue, Color.Red, (value - 0.25f) / (0.25f));
                        else if (value < 0.75f) color = ColorInterpolation(Color.Red, Color.Yellow, (value - 0.50f) / (0.25f));
                        else color = ColorInterpolation(Color.Yellow, Color.White, (value - 0.75f) / (0.25f));
                        break;
                }
            }

            return color;
        }

        /// <summary>
        /// Factor 0 returns color1 and 1 returns color2. Both alphas are ignored, so the
        /// three-argument FromArgb makes the result opaque. The int cast truncates, so Black to
        /// White at 0.5 gives 127 per channel.
        /// </summary>
        public static Color ColorInterpolation(Color color1, Color color2, float factor)
        {
            // Convert each color to RGB spectrum values
            float r1 = (float)color1.R;
            float g1 = (float)color1.G;
            float b1 = (float)color1.B;
            float r2 = (float)color2.R;
            float g2 = (float)color2.G;
            float b2 = (float)color2.B;

            // Get difference distance in each spectrum
            float dr = r1 + (r2 - r1) * factor;
            float dg = g1 + (g2 - g1) * factor;
            float db = b1 + (b2 - b1) * factor;

            // Create the new color
            return Color.FromArgb((int)dr, (int)dg, (int)db);
        }
    }
}
