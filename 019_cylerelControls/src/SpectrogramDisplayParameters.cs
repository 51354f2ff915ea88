using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace cylerel.Controls
{
    /// <summary>
    /// Specifies the parameters to render the spectrogram
    /// </summary>
    public class SpectrogramDisplayParameters
    {
        #region Public Enumerations

        /// <summary>
        /// Display styles a renderer can choose between.
        /// </summary>
        public enum Mode
        {
            Sonogram,
            Waterfall,
        }

        /// <summary>
        /// Named colour schemes, each mapped to a palette in InitializePresets.
        /// </summary>
        public enum Preset
        {
            EQ,
            ColdBlue,
            BlackAndWhite,
            SpectralBlue,
            Spectral,
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the spectrogram.
        /// </summary>
        /// <value>The spectrogram.</value>
        public Spectrogram Spectrogram { get { return m_spectrogram; } set { m_spectrogram = value; } }

        /// <summary>
        /// Gets or sets the calculated frequency tracks.
        /// </summary>
        /// <value>The frequency tracks.</value>
        public List<FrequencyTrack> FrequencyTracks { get { return m_frequencyTracks; } set { m_frequencyTracks = value; } }

        /// <summary>
        /// Gets or sets the spectral peaks.
        /// </summary>
        /// <value>The spectral peaks.</value>
        public List<Spectrum.SpectralPeak> SpectralPeaks { get { return m_spectralPeaks; } set { m_spectralPeaks = value; } }

        /// <summary>
        /// Gets or sets the markers.
        /// </summary>
        /// <value>The markers.</value>
        public List<Segment<float>> Markers { get { return m_markers; } set { m_markers = value; } }

        /// <summary>
        /// Gets or sets the markers parameters.
        /// </summary>
        /// <value>The markers parameters.</value>
        public MarkerDisplayParameters MarkerParameters { get { return m_markerDisplayParameters; } set { m_markerDisplayParameters = value; } }

        /// <summary>
        /// Gets or sets the color palette.
        /// </summary>
        /// <value>The color palette.</value>
        public Palette ColorPalette { get { return m_palette; } set { m_palette = value; } }

        /// <summary>
        /// Gets or sets the display mode.
        /// </summary>
        /// <value>The display mode.</value>
        public Mode DisplayMode { get { return m_mode; } set { m_mode = value; } }

        /// <summary>
        /// Gets or sets the min frequency.
        /// </summary>
        /// <value>The min freq.</value>
        public float MinFreq { get { return m_minFreq; } set { m_minFreq = value; if (m_minFreq < 0) m_minFreq = 0; } }

        /// <summary>
        /// Gets or sets the max frequency.
        /// </summary>
        /// <value>The max freq.</value>
        public float MaxFreq { get { return m_maxFreq; } set { m_maxFreq = value; if (m_spectrogram != null && m_maxFreq > m_spectrogram.SampleRate / 2.0f) m_maxFreq = m_spectrogram.SampleRate / 2.0f; } }

        /// <summary>
        /// Gets or sets the min frame.
        /// </summary>
        /// <value>The min frame.</value>
        public int MinFrame { get { return m_minFrame; } set { m_minFrame = value; if (m_minFrame < 0) m_minFrame = 0; } }

        /// <summary>
        /// Gets or sets the max frame.
        /// </summary>
        /// <value>The max frame.</value>
        public int MaxFrame { get { return m_maxFrame; } set { m_maxFrame = value; if (m_spectrogram != null && m_maxFrame > m_spectrogram.Frames.Length) m_maxFrame = m_spectrogram.Frames.Length; } }

        /// <summary>
        /// Gets or sets the scalar.
        /// </summary>
        public float Scalar { get { return m_scalar; } set { m_scalar = value; } }

        /// <summary>
        /// Gets or sets a value indicating whether the frequency track points are hided.
        /// </summary>
        /// <value><c>true</c> if frequency tracks points are hided; otherwise, <c>false</c>.</value>
        public bool HideFrequencyTracks { get { return m_hideFrequencyTracks; } set { m_hideFrequencyTracks = value; } }

        /// <summary>
        /// Gets or sets the color of the frequency track lines.
        /// </summary>
        /// <value>The color of the frequency track.</value>
        public Color FrequencyTrackColor { get { return m_frequencyTrackColor; } set { m_frequencyTrackColor = value; } }

        /// <summary>
        /// Gets or sets the color of the frequency track points.
        /// </summary>
        /// <value>The color of the frequency track points.</value>
        public Color FrequencyTrackPointColor { get { return m_frequencyTrackPointColor; } set { m_frequencyTrackPointColor = value; } }

        /// <summary>
        /// Gets or sets the color preset.
        /// </summary>
        /// <value>The color preset.</value>
        public Preset ColorPreset { set { AssignPreset(value); } }

        #endregion


        #region Private members

        /// <summary>
        /// SpectralBlue is the default palette until a preset or another palette is assigned.
        /// </summary>
        private Palette m_palette = new Palette(Palettes.SpectralBlue);
        private Mode m_mode = Mode.Sonogram;
        private Spectrogram m_spectrogram = null;
        private List<FrequencyTrack> m_frequencyTracks = null;
        private List<Spectrum.SpectralPeak> m_spectralPeaks = null;
        private float m_minFreq = 0;
        /// <summary>
        /// MaxFreq clamps to half the sample rate only while a spectrogram is set; set the
        /// spectrogram first, or a larger value stays.
        /// </summary>
        private float m_maxFreq = 22050;
        private int m_minFrame = 0;
        /// <summary>
        /// MaxFrame clamps to the frame count only when a spectrogram is present, so the order of
        /// assignment matters here too.
        /// </summary>
        private int m_maxFrame = 0;
        private float m_scalar = 1.0f;
        private bool m_hideFrequencyTracks = false;
        private Color m_frequencyTrackColor = Color.Yellow;
        private Color m_frequencyTrackPointColor = Color.Yellow;
        private List<Segment<float>> m_markers = null;
        private MarkerDisplayParameters m_markerDisplayParameters = new MarkerDisplayParameters();
        List<SpectrogramDisplayPreset> m_presets = new List<SpectrogramDisplayPreset>();
        #endregion


        #region Construction & Destruction

        public SpectrogramDisplayParameters()
        {
            InitializePresets();
        }

        public SpectrogramDisplayParameters(Preset preset)
        {
            InitializePresets();
            AssignPreset(preset);
        }

        /// <summary>
        /// Every Preset value needs an entry here, or AssignPreset leaves the palette unchanged.
        /// </summary>
        private void InitializePresets()
        {
            m_presets.Add(new SpectrogramDisplayPreset(Preset.EQ, new Palette(Palettes.EQ)));
            m_presets.Add(new SpectrogramDisplayPreset(Preset.ColdBlue, new Palette(Palettes.ColdBlue)));
            m_presets.Add(new SpectrogramDisplayPreset(Preset.BlackAndWhite, new Palette(Palettes.BlackAndWhite)));
            m_presets.Add(new SpectrogramDisplayPreset(Preset.SpectralBlue, new Palette(Palettes.SpectralBlue)));
            m_presets.Add(new SpectrogramDisplayPreset(Preset.Spectral, new Palette(Palettes.Spectral)));
        }
        /// <summary>
        /// All presets with a matching key are applied, so the last match wins; the palette
        /// instance is shared, not copied.
        /// </summary>
        private void AssignPreset(Preset preset) {
            foreach (SpectrogramDisplayPreset spectrogramPreset in m_presets) {
                if (spectrogramPreset.m_preset == preset) {
                    ColorPalette = spectrogramPreset.m_palette;
                }
            }
        }
        #endregion
    }
}
