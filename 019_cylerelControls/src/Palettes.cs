namespace cylerel.Controls
{
    /// <summary>
    /// The standard palettes
    /// </summary>
    public enum Palettes
    {
        /// <summary>
        /// Standard palettes used to build Palette instances.
        /// </summary>
        BlackAndWhite,
        ColdBlue,
        Spectral,
        EQ,
        BlackGrayYellow,
        SpectralBlue,
    }
}
