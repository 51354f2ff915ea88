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
    }
}
