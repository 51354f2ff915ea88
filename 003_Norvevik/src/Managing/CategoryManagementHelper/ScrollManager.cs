/*
 * Tracks two independent scroll positions, one over categories and one over sounds, each showing a
 * window of five items. Every change to an index or a count is followed by a recomputation of that
 * list's flags. Increment and Decrement only move an index when the current flags allow it. The
 * category count is fixed at construction. The sound count is set later through SetSoundScrolling,
 * which must be called before sound scrolling works.
 */
namespace Norvevik.Managing.CategoryManagementHelper
{
    public class ScrollManager
    {
        [System.Flags]
        public enum ScrollFlags
        {
            None = 0,
            CanNotScrolling = 1,
            CanScrolling = 2,
            CanIncrement = 4,
            CanDecrement = 8
        }
        public enum ScrollDirection
        {
            Increment = 0,
            Decrement = 1
        }

        public enum KindOfScrolling
        {
            Category = 0,
            Sound = 1
        }

        public int CurrentCategoryScrollIndex
        {
            get
            {
                return m_currentCategoryScrollIndex;
            }
        }

        public int CurrentSoundScrollIndex
        {
            get { return m_currentSoundScrollIndex; }
            set { m_currentSoundScrollIndex = value; }
        }
        
        /// <summary>
        /// Only the category flags are computed here; the sound flags stay None until
        /// SetSoundScrolling or a sound reset.
        /// </summary>
        public ScrollManager(int numberOfCategory)
        {
            m_numberOfCategory = numberOfCategory;
            m_currentCategoryScrollIndex = 0;
            m_currentSoundScrollIndex = 0;


            CheckCategoryFlags();
        }


        public void ResetScroll(ScrollManager.KindOfScrolling kind)
        {
            if (kind == KindOfScrolling.Category)
            {
                m_currentCategoryScrollIndex = 0;
                CheckCategoryFlags();
            }
            else
            {
                m_currentSoundScrollIndex = 0;
                CheckSoundFlags();
            }
        }

        public void Scrolling(ScrollManager.KindOfScrolling kind, ScrollDirection dir)
        {
            if (kind == KindOfScrolling.Category)
            {
                if (dir == ScrollDirection.Increment)
                {
                    m_currentCategoryScrollIndex = Increment(m_currentCategoryScrollIndex, m_numberOfCategory, m_categoryFlags);
                }
                else
                {
                    m_currentCategoryScrollIndex = Decrement(m_currentCategoryScrollIndex, m_numberOfCategory, m_categoryFlags);
                }

                CheckCategoryFlags();
            }
            else
            {
                if (dir == ScrollDirection.Increment)
                {
                    m_currentSoundScrollIndex = Increment(m_currentSoundScrollIndex, m_numberOfSound, m_soundFlags);
                }
                else
                {
                    m_currentSoundScrollIndex = Decrement(m_currentSoundScrollIndex, m_numberOfSound, m_soundFlags);
                }

                CheckSoundFlags();
            }
        }

        public void SetSoundScrolling(int numberOfSound)
        {

            m_numberOfSound = numberOfSound;
            m_soundFlags = ScrollFlags.None;
            CheckSoundFlags();
        }

        /// <summary>
        /// Reports whether a step in the given direction is currently allowed for the chosen list.
        /// </summary>
        public bool CheckFlag(KindOfScrolling kind, ScrollDirection dir)
        {
            if (kind == KindOfScrolling.Category)
            {
                if (dir == ScrollDirection.Increment)
                    return CheckFlag(m_categoryFlags, ScrollFlags.CanIncrement);
                else
                    return CheckFlag(m_categoryFlags, ScrollFlags.CanDecrement);
            }
            else
            {
                if (dir == ScrollDirection.Increment)
                    return CheckFlag(m_soundFlags, ScrollFlags.CanIncrement);
                else
                    return CheckFlag(m_soundFlags, ScrollFlags.CanDecrement);
            }
        }

        /// <summary>
        /// All bits of check must be set, so passing a combined value needs every flag; passing
        /// None always returns true.
        /// </summary>
        public bool CheckFlag(KindOfScrolling kind, ScrollFlags check)
        {
            if (kind == KindOfScrolling.Category)
            {
                return CheckFlag(m_categoryFlags, check);
            }
            else
            {
                return CheckFlag(m_soundFlags, check);
            }
        }

        /// <summary>
        /// Tests that every bit in check is present in checkItem, not just any of them.
        /// </summary>
        bool CheckFlag(ScrollFlags checkItem, ScrollFlags check)
        {
            return (checkItem & check) == check;
        }

        /// <summary>
        /// With more than five categories the last valid window start is count minus 5; for 8
        /// categories that is 3, so CanIncrement holds at 0 through 2 and CanDecrement holds at 1
        /// through 3.
        /// </summary>
        void CheckCategoryFlags()
        {
            if (m_numberOfCategory > 5)
            {
                m_categoryFlags = ScrollFlags.CanScrolling;
            }
            else
            {
                // Five or fewer items fit in one window, so neither direction flag is added.
                m_categoryFlags = ScrollFlags.CanNotScrolling;
            }

            if (CheckFlag(m_categoryFlags, ScrollFlags.CanScrolling))
            {

                if (m_currentCategoryScrollIndex < m_numberOfCategory - 5)
                {
                    m_categoryFlags |= ScrollFlags.CanIncrement;
                }

                if (m_currentCategoryScrollIndex != 0)
                {
                    m_categoryFlags |= ScrollFlags.CanDecrement;
                }
            }
        }
        /// <summary>
        /// Mirrors CheckCategoryFlags for the sound count and index.
        /// </summary>
        void CheckSoundFlags()
        {
            if (m_numberOfSound > 5)
            {
                m_soundFlags = ScrollFlags.CanScrolling;
            }
            else
            {
                m_soundFlags = ScrollFlags.CanNotScrolling;
            }

            if (CheckFlag(m_soundFlags, ScrollFlags.CanScrolling))
            {

                if (m_currentSoundScrollIndex < m_numberOfSound - 5)
                {
                    m_soundFlags |= ScrollFlags.CanIncrement;
                }

                if (m_currentSoundScrollIndex != 0)
                {
                    m_soundFlags |= ScrollFlags.CanDecrement;
                }
            }
        }

        /// <summary>
        /// Called with the flags computed before the step, so at the last window it returns index
        /// unchanged; the clamp keeps the result at or below numberOf minus 5.
        /// </summary>
        int Increment(int index, int numberOf, ScrollFlags checkItem)
        {
            if (CheckFlag(checkItem, ScrollFlags.CanIncrement))
            {
                index++;
                if (index >= numberOf - 5)
                {
                    index = numberOf - 5;
                }
                return index;
            }
            else
            {
                return index;
            }
        }
        /// <summary>
        /// Only moves when CanDecrement is set, which requires a nonzero index; the clamp keeps the
        /// result at zero or above.
        /// </summary>
        int Decrement(int index, int numberOf, ScrollFlags checkItem)
        {
            if (CheckFlag(checkItem, ScrollFlags.CanDecrement))
            {
                index--;
                if (index <= 0)
                {
                    index = 0;
                }

                return index;
            }
            else
            {
                return index;
            }
        }


        int m_currentCategoryScrollIndex;
        /// <summary>
        /// Also writable through CurrentSoundScrollIndex, which does not recompute the sound flags;
        /// they reflect the old index until the next Scrolling, ResetScroll or SetSoundScrolling.
        /// </summary>
        int m_currentSoundScrollIndex;
        int m_numberOfCategory;
        /// <summary>
        /// Zero until SetSoundScrolling is called, so sound scrolling stays disabled before then.
        /// </summary>
        int m_numberOfSound;

        ScrollFlags m_categoryFlags;
        ScrollFlags m_soundFlags;

    }
}
