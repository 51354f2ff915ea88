namespace cylerel
{
    /// <summary>
    /// A labelled stretch of a signal, from StartOffset to EndOffset in samples (a marker has
    /// both at the same place), with a payload of type T.
    /// </summary>
    public class Segment<T>
    {
        public uint StartOffset;
        public uint EndOffset;
        public string Label;
        public T Data;

        public Segment(uint startOffset, uint endOffset, string label, T data)
        {
            StartOffset = startOffset;
            EndOffset = endOffset;
            Label = label;
            Data = data;
        }
    }
}
