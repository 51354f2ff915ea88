/*
 * Holds one piece of lyric text with an integer timestamp. The copy constructor and op_Assign copy
 * both fields from another instance.
 */
namespace cylerel.Io.Metadata
{
    public class SynchronizedLyricSyllable
    {
        private string text_;
        private int timestamp_;

        public SynchronizedLyricSyllable(SynchronizedLyricSyllable other)
        {
            op_Assign(other);
        }

        public SynchronizedLyricSyllable()
        {
        }

        /// <summary>
        /// The text string is shared with rhs, which is harmless because strings are immutable. A
        /// null rhs throws.
        /// </summary>
        public SynchronizedLyricSyllable op_Assign(SynchronizedLyricSyllable rhs)
        {
            if ((object)this != (object)rhs)
            {
                text_ = rhs.text_;
                timestamp_ = rhs.timestamp_;
            }
            return this;
        }
        public string Text { get { return text_; } set { text_ = value; } }
        public int Timestamp { get { return timestamp_; } set { timestamp_ = value; } }
    }
}
