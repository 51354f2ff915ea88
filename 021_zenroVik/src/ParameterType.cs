namespace zenroVik
{
    /// <summary>
    /// Values are 0 to 3 in declared order; reordering changes stored numbers.
    /// </summary>
    public enum ParameterType
    {
        Integer,
        Float,
        Enum,
        MultiSegmentsEnvelope,

        // The names each synth plug-in uses for the same four types.
        Int = Integer, Boolean = Integer, INTEGER = Integer,
        Numeric = Float, FLOAT = Float,
        Choice = Enum, List = Enum, ListOfValues = Enum, Enumerated = Enum, VALUE_LIST = Enum,
        Envelope = MultiSegmentsEnvelope, ENVELOPE = MultiSegmentsEnvelope,
    }
}
