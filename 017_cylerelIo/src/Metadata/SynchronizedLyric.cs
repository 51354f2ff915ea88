/*
 * Holds timed lyric data: an encoding, an int language, a TimeStampFormat, a content type, a
 * descriptor and a list of SynchronizedLyricSyllable entries. op_Assign, also used by the copy
 * constructor, copies the scalar fields and rebuilds the syllable list with a new object per
 * entry, so editing a syllable on the copy leaves the source unchanged.
 */
using System.Collections.Generic;

namespace cylerel.Io.Metadata
{
    public class SynchronizedLyric
    {
        public SynchronizedLyric(SynchronizedLyric other)
        {
            op_Assign(other);
        }
        public SynchronizedLyric()
        {
        }
        public SynchronizedLyric op_Assign(SynchronizedLyric rhs)
        {
            if (this != rhs)
            {
                m_TextEncoding = rhs.m_TextEncoding;
                m_Language = rhs.m_Language;
                m_Format = rhs.m_Format;
                m_ContentType = rhs.m_ContentType;
                m_Descriptor = rhs.m_Descriptor;
                // Clears in place and keeps the list object, so a list reference held earlier sees
                // the new syllables; e.g. a source with four syllables leaves exactly four new
                // ones here, not old plus new.
                Syllables.Clear();
                foreach (var lyric in rhs.Syllables)
                    Syllables.Add(new SynchronizedLyricSyllable(lyric));
            }
            return this;
        }
        public TextEncoding TextEncoding
        {
            get
            {
                return m_TextEncoding;
            }

            set
            {
                m_TextEncoding = value;
            }
        }
        public int Language
        {
            get
            {
                return m_Language;
            }

            set
            {
                m_Language = value;
            }
        }
        public TimeStampFormat Format
        {
            get
            {
                return m_Format;
            }

            set
            {
                m_Format = value;
            }
        }
        public SynchronizedLyricContentType ContentType
        {
            get
            {
                return m_ContentType;
            }

            set
            {
                m_ContentType = value;
            }
        }
        public string Descriptor
        {
            get
            {
                return m_Descriptor;
            }

            set
            {
                m_Descriptor = value;
            }
        }
        /// <summary>
        /// Syllables is a public field rather than a property, so callers may replace the list
        /// itself as well as its contents.
        /// </summary>
        public List<SynchronizedLyricSyllable> Syllables = new List<SynchronizedLyricSyllable>();
        TextEncoding m_TextEncoding;
        int m_Language;
        TimeStampFormat m_Format;
        SynchronizedLyricContentType m_ContentType;
        string m_Descriptor;
    }
}
