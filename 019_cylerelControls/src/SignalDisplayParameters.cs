/*
 * Holds the settings a signal display reads when drawing. These are the signals and peaks to show,
 * wave and background colors, the filling mode, feature palette data, region, marker, selection
 * and playhead lists with their style objects, and the visible offset and level range. Nearly all
 * members are plain get/set pairs over private fields with defaults. Each SignalDisplayParameters
 * instance builds its own table of seven SignalDisplayPreset rows in its constructor. Setting
 * ColorPreset, or using the preset constructor, finds the matching row and copies its angle and
 * five colors into the live properties, overwriting whatever they held.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace cylerel.Controls
{
    /// <summary>
    /// Style settings for drawing selections. A new instance shows borders, with Goldenrod to
    /// Orange signal colors, a DarkRed to Gold background, a black edge and a red border. The
    /// setters store values without any checks.
    /// </summary>
    public class SelectionDisplayParameters
    {
        public bool DisplayBorders
        {
            get
            {
                return m_bDisplayBorders;
            }
            set
            {
                m_bDisplayBorders = value;
            }
        }
        public Color SignalColor1
        {
            get
            {
                return m_signalColor1;
            }
            set
            {
                m_signalColor1 = value;
            }
        }
        public Color SignalColor2
        {
            get
            {
                return m_signalColor2;
            }
            set
            {
                m_signalColor2 = value;
            }
        }
        public Color EdgeColor
        {
            get
            {
                return m_edgeColor;
            }
            set
            {
                m_edgeColor = value;
            }
        }
        public Color BackColor1
        {
            get
            {
                return m_backColor1;
            }
            set
            {
                m_backColor1 = value;
            }
        }
        public Color BackColor2
        {
            get
            {
                return m_backColor2;
            }
            set
            {
                m_backColor2 = value;
            }
        }
        public Color BorderColor
        {
            get
            {
                return m_borderColor;
            }
            set
            {
                m_borderColor = value;
            }
        }
        private bool m_bDisplayBorders = true;
        private Color m_signalColor1 = Color.Goldenrod;
        private Color m_signalColor2 = Color.Orange;
        private Color m_edgeColor = Color.Black;
        private Color m_backColor1 = Color.DarkRed;
        private Color m_backColor2 = Color.Gold;
        private Color m_borderColor = Color.Red;

        public SelectionDisplayParameters()
        {

        }
    }

    /// <summary>
    /// Playhead style holding offset, color and weight. Offset and weight are unsigned, so negative
    /// values cannot be stored. A new instance starts at offset 0, red, weight 1.
    /// </summary>
    public class PlayheadDisplayParameters
    {
        public uint PlayheadOffset
        {
            get
            {
                return m_playheadOffset;
            }
            set
            {
                m_playheadOffset = value;
            }
        }
        public System.Drawing.Color PlayheadColor
        {
            get
            {
                return m_playheadColor;
            }
            set
            {
                m_playheadColor = value;
            }
        }
        public uint PlayheadWeight
        {
            get
            {
                return m_playheadWeight;
            }
            set
            {
                m_playheadWeight = value;
            }
        }
        private uint m_playheadOffset = 0;
        private System.Drawing.Color m_playheadColor = System.Drawing.Color.Red;
        private uint m_playheadWeight = 1;

        public PlayheadDisplayParameters()
        {

        }
    }
    // internal used to save presets description
    internal class SignalDisplayPreset
    {
        /// <summary>
        /// The fields are public and mutable. Note that the constructor takes its arguments in a
        /// different order from these fields, with the gradient angle passed last.
        /// </summary>
        public SignalDisplayParameters.Preset m_preset;
        public Color m_backgroundColor1;
        public Color m_backgroundColor2;
        public float m_gradientAngle;
        public Color m_edgeColor;
        public Color m_waveColor1;
        public Color m_waveColor2;
        /// <summary>
        /// Copies all seven fields one by one. Color, float and enum values are copied by value, so
        /// later changes to either entry do not affect the other.
        /// </summary>
        public SignalDisplayPreset(SignalDisplayPreset copy)
        {
            m_preset = copy.m_preset;
            m_backgroundColor1 = copy.m_backgroundColor1;
            m_backgroundColor2 = copy.m_backgroundColor2;
            m_edgeColor = copy.m_edgeColor;
            m_gradientAngle = copy.m_gradientAngle;
            m_waveColor1 = copy.m_waveColor1;
            m_waveColor2 = copy.m_waveColor2;
        }
        /// <summary>
        /// Argument order is preset, the two background colors, edge, the two wave colors, then
        /// angle. InitializePresets depends on this order, so reordering the parameters would
        /// silently move colors to the wrong roles.
        /// </summary>
        public SignalDisplayPreset(SignalDisplayParameters.Preset preset, 
            Color background1, Color background2, Color edgeColor, Color waveColor1, Color waveColor2,
            float gradientAngle)
        {
            m_preset = preset;
            m_backgroundColor1 = background1;
            m_backgroundColor2 = background2;
            m_gradientAngle = gradientAngle;
            m_edgeColor = edgeColor;
            m_waveColor1 = waveColor1;
            m_waveColor2 = waveColor2;
        }
    }

    /// <summary>
    /// A mutable bag of display settings. None of its setters validate or copy, so arrays and lists
    /// assigned here are shared with the caller by reference.
    /// </summary>
    public class SignalDisplayParameters
    {
        
        // enumeration of built-in presets
        public enum Preset
        {
            /// <summary>
            /// Each member has exactly one row in InitializePresets. A member added without a row
            /// would leave all colors unchanged when assigned.
            /// </summary>
            Algae,
            BlueSteel,
            CoralReef,
            DigitalGreen,
            HotFire,
            Oscilloscope,
            SoftBrown,
        }

        // wave filling mode
        public enum FillingMode
        {
            /// <summary>
            /// A new SignalDisplayParameters starts in Gradient mode.
            /// </summary>
            Solid,
            Gradient,
            AxisCenteredGradient,
            FeatureBased
        }

        // Signal display
        public Signal[] Signals 
        {
            get
            {
                return m_signals;
            }
            set
            {
                m_signals = value;
            }
        }
        public SignalPeaks Peaks
        {
            get
            {
                return m_peaks;
            }
            set
            {
                m_peaks = value;
            }
        }
       
        public Color SignalColor1
        {
            get 
            {
                return m_signalColor1; 
            }
            set 
            {
                m_signalColor1 = value; 
            }
        }
        public Color SignalColor2
        {
            get
            {
                return m_signalColor2;
            }
            set
            {
                m_signalColor2 = value;
            }
        }
        public Color EdgeColor
        {
            get
            {
                return m_edgeColor;
            }
            set
            {
                m_edgeColor = value;
            }
        }
        public Color BackColor1
        {
            get
            {
                return m_backColor1;
            }
            set
            {
                m_backColor1 = value;
            }
        }
        public Color BackColor2
        {
            get
            {
                return m_backColor2;
            }
            set
            {
                m_backColor2 = value;
            }
        }
        /// <summary>
        /// The angle is stored exactly as given, with no wrapping or range check. The built-in
        /// presets use 0, 45 or 150.
        /// </summary>
        public float BackAngle
        {
            get
            {
                return m_backAngle;
            }
            set
            {
                m_backAngle = value;
            }
        }
        public FillingMode SignalFillingMode
        {
            get
            {
                return m_fillingMode;
            }
            set
            {
                m_fillingMode = value;
            }
        }
        public Palettes FeaturePalette
        {
            get
            {
                return m_featurePalette;
            }
            set
            {
                m_featurePalette = value;
            }
        }
        /// <summary>
        /// The setter stores the list without checks. To have the points checked, the caller must
        /// pass them to IsFeatureDataValid before assigning.
        /// </summary>
        public List<PointF> FeatureData
        {
            get
            {
                return m_featureData;
            }
            set
            {
                m_featureData = value;
            }
        }

        // Regions
        public List<Segment<object>> Regions
        {
            get
            {
                return m_regions;
            }
            set
            {
                m_regions = value;
            }
        }
        public RegionDisplayParameters RegionParameters 
        {
            get
            {
                return m_regionDisplayParameters;
            }
            set
            {
                m_regionDisplayParameters = value;
            }
        }

        // Markers
        public List<Segment<float>> Markers
        {
            get
            {
                return m_markers;
            }
            set
            {
                m_markers = value;
            }
        }
        public MarkerDisplayParameters MarkerParameters
        {
            get
            {
                return m_markerDisplayParameters;
            }
            set
            {
                m_markerDisplayParameters = value;
            }
        }

        // Selections
        public List<Segment<object>> Selections
        {
            get
            {
                return m_selections;
            }
            set
            {
                m_selections = value;
            }
        }
        public SelectionDisplayParameters SelectionParameters
        {
            get
            {
                return m_selectionDisplayParameters;
            }
            set
            {
                m_selectionDisplayParameters = value;
            }
        }
        // play Heads
        public PlayheadDisplayParameters PlayheadDisplayParameters
        {
            // Returns null on a fresh instance, because no default playhead settings are created
            // here. Region, marker and selection styles, by contrast, each get an instance.
            get
            {
                return m_playheadDisplayParameters;
            }
            set
            {
                m_playheadDisplayParameters = value;
            }
        }
        // Rendering
        public uint DisplayStartOffset
        {
            get
            {
                return m_displayStartOffset;
            }
            set
            {
                m_displayStartOffset = value;
            }
        }
        /// <summary>
        /// Start and end offsets are stored independently and both default to 0. Nothing here keeps
        /// the end at or after the start.
        /// </summary>
        public uint DisplayEndOffset
        {
            get
            {
                return m_displayEndOffset;
            }
            set
            {
                m_displayEndOffset = value;
            }
        }
        /// <summary>
        /// The level range defaults to -1 through 1 and, like the offsets, is stored without
        /// checks.
        /// </summary>
        public float DisplayMinLevel
        {
            get
            {
                return m_displayMinLevel;
            }
            set
            {
                m_displayMinLevel = value;
            }
        }
        public float DisplayMaxLevel
        {
            get
            {
                return m_displayMaxLevel;
            }
            set
            {
                m_displayMaxLevel = value;
            }
        }
        /// <summary>
        /// Write-only. Setting it copies the chosen preset's angle and five colors into BackAngle,
        /// BackColor1, BackColor2, EdgeColor, SignalColor1 and SignalColor2. The preset itself is
        /// not remembered, so there is nothing to read back.
        /// </summary>
        public Preset ColorPreset
        {
            set
            {
                AssignPreset(value);
            }
        }

        /// <summary>
        /// Signals and peaks start null and stay null until assigned.
        /// </summary>
        private Signal[] m_signals = null;
        // Signal display colors
        // Waveform display properties
        private SignalPeaks m_peaks = null;
        /// <summary>
        /// These defaults match the BlueSteel row of InitializePresets. A parameterless instance
        /// therefore has the same colors and angle as one built with Preset.BlueSteel.
        /// </summary>
        private Color m_signalColor1 = Color.LightCyan;
        private Color m_signalColor2 = Color.DarkSlateGray;
        private Color m_edgeColor = Color.Black;
        private Color m_backColor1 = Color.LightSteelBlue;
        private Color m_backColor2 = Color.LightSlateGray;
        private float m_backAngle = 45.0f;
        private FillingMode m_fillingMode = FillingMode.Gradient;
        /// <summary>
        /// Starts as an empty list, which IsFeatureDataValid rejects because it requires at least
        /// two points.
        /// </summary>
        private List<PointF> m_featureData = new List<PointF>();
        private Palettes m_featurePalette = Palettes.BlackGrayYellow;
        // Regions
        private List<Segment<object>> m_regions = null;
        /// <summary>
        /// The region, marker and selection lists start null, but their style objects are created
        /// here. Styles can therefore be edited before any list is assigned.
        /// </summary>
        private RegionDisplayParameters m_regionDisplayParameters = new RegionDisplayParameters();
        // Markers
        private List<Segment<float>> m_markers = null;
        private MarkerDisplayParameters m_markerDisplayParameters = new MarkerDisplayParameters();
        // Selections
        private List<Segment<object>> m_selections = null;
        private SelectionDisplayParameters m_selectionDisplayParameters = new SelectionDisplayParameters();
        // Playheads
        private PlayheadDisplayParameters m_playheadDisplayParameters = null;
        // Rendering
        private uint m_displayStartOffset = 0;
        private uint m_displayEndOffset = 0;
        private float m_displayMinLevel = -1.0f;
        private float m_displayMaxLevel = 1.0f;

        // preset description
        private List<SignalDisplayPreset> m_presets = new List<SignalDisplayPreset>();

        /// <summary>
        /// Both constructors fill the per-instance preset table first. The preset constructor then
        /// applies one row, replacing the BlueSteel-like field defaults with that preset's colors
        /// and angle.
        /// </summary>
        public SignalDisplayParameters()
        {
            InitializePresets();
        }
        public SignalDisplayParameters(Preset preset)
        {
            InitializePresets();
            AssignPreset(preset);
        }

        /// <summary>
        /// Checks a feature curve against the shape rules: at least two points, X starting at
        /// exactly 0 and ending at exactly 1, X never decreasing, and Y never above 1. It checks
        /// the list it is given, not the stored FeatureData. For example, (0,0.2),(0.5,1),(1,0)
        /// passes, while (0,0.2),(0.9,0),(0.95,0) fails because the last X is not 1.
        /// </summary>
        public bool IsFeatureDataValid(List<PointF> points)
        {
            // Fewer than two points cannot span 0 to 1. The list must not be null, since reading
            // Count on null throws.
            if (points.Count < 2)
                return false;

            // first point X MUST be 0, last one MUST be 1
            if (points[0].X != 0.0f || points[points.Count - 1].X != 1.0f)
                return false;
            // check that each value is at most 1 and that all points have increasing X
            for (int i = 0; i < points.Count; i++)
            {
                // An X equal to the previous X still passes, so vertical steps are allowed. Y has
                // only an upper bound, so negative Y passes. For example,
                // (0,0),(0.5,0.3),(0.5,0.8),(1,1) is valid, but (0,0),(0.6,0),(0.4,0),(1,0) fails
                // at the third point because 0.4 is less than 0.6.
                if ((points[i].Y > 1.0f) || (i != 0 && points[i].X < points[i - 1].X))
                    return false;
            }
            return true;
        }

        // internal - define preset values
        private void InitializePresets()
        {
            // Adds seven rows, one per Preset member, in enum order. Every call appends rows, so
            // it is run once per instance, from the constructors. As an example, the HotFire row
            // gives a Black to DarkRed background at angle 150, a Firebrick edge and Yellow to Red
            // waves.
            m_presets.Add(new SignalDisplayPreset(Preset.Algae, Color.White, Color.White, Color.Black, Color.SkyBlue, Color.PaleGreen, 0.0f));
            m_presets.Add(new SignalDisplayPreset(Preset.BlueSteel, Color.LightSteelBlue, Color.LightSlateGray, Color.Black, Color.LightCyan, Color.DarkSlateGray, 45.0f));
            m_presets.Add(new SignalDisplayPreset(Preset.CoralReef, Color.MediumSlateBlue, Color.Coral, Color.Black, Color.LightCyan, Color.LightSteelBlue, 45.0f));
            m_presets.Add(new SignalDisplayPreset(Preset.DigitalGreen, Color.White, Color.White, Color.Black, Color.DarkGreen, Color.PaleGreen, 0.0f));
            m_presets.Add(new SignalDisplayPreset(Preset.HotFire, Color.Black, Color.DarkRed, Color.Firebrick, Color.Yellow, Color.Red, 150.0f));
            m_presets.Add(new SignalDisplayPreset(Preset.Oscilloscope, Color.Black, Color.Black, Color.Lime, Color.Lime, Color.Black, 0.0f));
            m_presets.Add(new SignalDisplayPreset(Preset.SoftBrown, Color.DimGray, Color.Silver, Color.Black, Color.Brown, Color.Tan, 0.0f));
        }

        // internal code - assign preset and update display parametres
        private void AssignPreset(Preset preset)
        {
            // Scans the whole table without stopping at the first match. Since each preset has
            // only one row, the result is the same as stopping early. A value with no row leaves
            // every property unchanged.
            foreach (SignalDisplayPreset p in m_presets)
            {
                if (p.m_preset == preset)
                {
                    // Values go through the public setters, so anything added to those setters
                    // also runs for presets. Only the angle and colors change; the filling mode,
                    // feature data and lists keep their current values.
                    BackAngle = p.m_gradientAngle;
                    BackColor1 = p.m_backgroundColor1;
                    BackColor2 = p.m_backgroundColor2;
                    EdgeColor = p.m_edgeColor;
                    SignalColor1 = p.m_waveColor1;
                    SignalColor2 = p.m_waveColor2;
                }
            }
        }
    }
}
