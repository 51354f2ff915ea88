namespace cylerel.Io.Metadata
{
    /// <summary>
    /// The picture types of an ID3v2 attached picture (APIC) frame.
    /// </summary>
    public enum PictureType : byte
    {
        Other,
        FileIcon32x32,
        OtherFileIcon,
        CoverFront,
        CoverBack,
        LeafletPage,
        Media,
        LeadArtist,
        Artist,
        Conductor,
        Band,
        Composer,
        Lyricist,
        RecordingLocation,
        DuringRecording,
        DuringPerformance,
        MovieScreenCapture,
        BrightColouredFish,
        Illustration,
        BandLogotype,
        PublisherLogotype
    }

    /// <summary>
    /// The event types of an ID3v2 event timing codes (ETCO) frame.
    /// </summary>
    public enum EventTimingCodeType : byte
    {
        Padding,
        EndOfInitialSilence,
        IntroStart,
        MainPartStart,
        OutroStart,
        OutroEnd,
        VerseStart,
        RefrainStart,
        InterludeStart,
        ThemeStart,
        VariationStart,
        KeyChange,
        TimeChange,
        MomentaryUnwantedNoise,
        SustainedNoise,
        SustainedNoiseEnd,
        IntroEnd,
        MainPartEnd,
        VerseEnd,
        RefrainEnd,
        ThemeEnd,
        Profanity,
        ProfanityEnd,
        AudioEnd = 0xFD,
        AudioFileEnds = 0xFE
    }
}
