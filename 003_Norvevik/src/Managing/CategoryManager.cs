/*
 * Tracks the loaded categories sorted by Order, each with its images, along with the selected
 * category, the selected sound name and the scroll offsets held by a ScrollManager. Categories are
 * added one at a time with AddManagementItem. PostAllCategoryLoaded must follow the last add,
 * because it rebuilds the ScrollManager for the final count and selects the first category. After
 * that, selection comes by name, by a 1-based slot among the five visible entries offset by the
 * scroll index, or by PageUp/PageDown. Every category change goes through SelectCategory, which
 * clears the sound selection and resets sound scrolling.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Norvevik.Data;
using Norvevik.Managing.CategoryManagementHelper;

namespace Norvevik.Managing
{
    /// <summary>
    /// 読み込んだカテゴリーを Order 順に持ち、選択中のカテゴリーとサウンド、スクロール位置を管理します。
    /// 画面には5つずつ表示します。
    /// </summary>
    public class CategoryManager
    {
        private const int ImagesPerDisplay = 5;

        /// <summary>
        /// 選択中カテゴリーのシグネチャーカラー
        /// </summary>
        public class SigunatureColors
        {
            public Color Main;
            public Color RandomRange;
            public Color SelectedTextColor;
            public Color UnselectedTextColor;
        }

        /// <summary>
        /// Kept sorted by Order; m_categoryImages maps each category to the images taken from it
        /// when it was added.
        /// </summary>
        private List<NorvevikCategory> m_categories = new List<NorvevikCategory>();
        private Dictionary<NorvevikCategory, NorvevikImages> m_categoryImages = new Dictionary<NorvevikCategory, NorvevikImages>();
        private NorvevikCategory m_currentCategory;
        private string m_currentSoundName = string.Empty;
        /// <summary>
        /// Holds a count of 0 until PostAllCategoryLoaded replaces it, so a ScrollManager obtained
        /// from Scrolling before then is not the one used afterwards.
        /// </summary>
        private ScrollManager m_scrolling = new ScrollManager(0);

        public ScrollManager Scrolling
        {
            get { return m_scrolling; }
        }

        public string CurrentSelectCategoryName
        {
            get { return m_currentCategory == null ? string.Empty : m_currentCategory.Name; }
        }

        public string CurrentSelectSoundName
        {
            get { return m_currentSoundName; }
            set { m_currentSoundName = value; }
        }

        /// <summary>
        /// 選択中カテゴリーの Order (カテゴリー属性の並び順) です。
        /// </summary>
        public int CategoryOrder
        {
            get { return m_currentCategory == null ? 0 : m_currentCategory.Order; }
        }

        /// <summary>
        /// 選択中のサウンド。選ばれていなければ null です。
        /// </summary>
        public NorvevikSound SelectedSoundData
        {
            // Null when no category or no sound name is selected; otherwise the lookup is left to
            // the category's GetSound.
            get { return m_currentCategory == null || m_currentSoundName == string.Empty ? null : m_currentCategory.GetSound(m_currentSoundName); }
        }

        public SigunatureColors SelectedCategorySigunatureColors
        {
            // Reads the current category directly, so a category must already be selected; each
            // call returns a new object holding copies of the four colors.
            get
            {
                return new SigunatureColors
                {
                    Main = m_currentCategory.SignatureColor,
                    RandomRange = m_currentCategory.SignatureRandomRangeColor,
                    SelectedTextColor = m_currentCategory.SelectedTextColor,
                    UnselectedTextColor = m_currentCategory.UnselectedTextColor
                };
            }
        }

        public void AddManagementItem(NorvevikCategory category)
        {
            NorvevikImages images = category.GetImages();
            images.Order = category.Order;
            // Dictionary.Add throws on a category added a second time, before that category can
            // enter the list twice.
            m_categoryImages.Add(category, images);
            m_categories.Add(category);
            // The whole list is re-sorted after each add; OrderBy is stable, so categories with
            // equal Order keep the order they were added in.
            m_categories = m_categories.OrderBy(c => c.Order).ToList();
        }

        /// <summary>
        /// 全カテゴリーの読み込み後に呼びます。スクロールを数に合わせ、最初のカテゴリーを選択します。
        /// </summary>
        public void PostAllCategoryLoaded()
        {
            m_scrolling = new ScrollManager(m_categories.Count);
            if (m_categories.Count != 0)
            {
                SelectCategory(m_categories[0]);
            }
        }

        public List<NorvevikImages> GetDisplayingCategoryImages()
        {
            // Example: with 7 categories and a scroll index of 3, Skip and Take give indexes 3 to
            // 6, so four images are shown.
            return m_categories.Skip(m_scrolling.CurrentCategoryScrollIndex).Take(ImagesPerDisplay).Select(c => m_categoryImages[c]).ToList();
        }

        /// <summary>
        /// 選択中カテゴリーの表示中のサウンド画像 (最大5つ、Order 順)。空きは SoundImageMangaer が埋めます。
        /// </summary>
        public List<NorvevikImages> GetDisplayingSoundImages()
        {
            List<NorvevikImages> result = new List<NorvevikImages>();
            foreach (NorvevikSound sound in SortedSounds().Skip(m_scrolling.CurrentSoundScrollIndex).Take(ImagesPerDisplay))
            {
                // The sound's Order is copied onto its images on every call, so the images carry
                // the current order.
                sound.Images.Order = sound.Order;
                result.Add(sound.Images);
            }
            return result;
        }

        public void SetCurrentSelectCategoryName(string categoryName)
        {
            // An unknown name is ignored and the selection stays; with duplicate names, the first
            // one in Order wins.
            NorvevikCategory category = m_categories.FirstOrDefault(c => c.Name == categoryName);
            if (category != null)
            {
                SelectCategory(category);
            }
        }

        /// <summary>
        /// 表示中のスロット (1から) のカテゴリーを選択します。空きスロットでは何もしません。
        /// </summary>
        public void SetCurrentSelectCategoryName(int slot)
        {
            NorvevikCategory category = CategoryAt(slot);
            if (category != null)
            {
                SelectCategory(category);
            }
        }

        /// <summary>
        /// 表示中のスロット (1から) のサウンドを選択します。空きスロットなら false です。
        /// </summary>
        public bool SetCurrentSelectSoundName(int slot)
        {
            List<NorvevikSound> sounds = SortedSounds();
            // Slots count from 1 within the visible window: with a sound scroll index of 5, slot 2
            // maps to index 6.
            int index = m_scrolling.CurrentSoundScrollIndex + slot - 1;
            if (slot < 1 || index >= sounds.Count)
            {
                return false;
            }
            m_currentSoundName = sounds[index].Name;
            return true;
        }

        public void SetEmptyToCurrentSelectSoundName()
        {
            m_currentSoundName = string.Empty;
        }

        /// <summary>
        /// 表示中のスロット (1から) のカテゴリーの Order。空きスロットでは選択中のものです。
        /// </summary>
        public int GetCurrentCategoryNumber(int slot)
        {
            NorvevikCategory category = CategoryAt(slot);
            return category == null ? CategoryOrder : category.Order;
        }

        /// <summary>
        /// PageUp で前の、PageDown で次のカテゴリーを選択します (端で止まります)。
        /// </summary>
        public void KeyboardSelectingCategory(Keys keyCode)
        {
            if (m_categories.Count == 0)
            {
                return;
            }
            // When no category is selected yet, IndexOf gives -1 and Step clamps it to 0 for any
            // key.
            int index = Step(m_categories.IndexOf(m_currentCategory), keyCode, m_categories.Count);
            SelectCategory(m_categories[index]);
        }

        /// <summary>
        /// PageUp で前の、PageDown で次のサウンドを選択します。未選択なら最初のサウンドです。
        /// </summary>
        public void KeyboardSelectingSound(Keys keyCode)
        {
            List<NorvevikSound> sounds = SortedSounds();
            if (sounds.Count == 0)
            {
                return;
            }
            int index = sounds.FindIndex(s => s.Name == m_currentSoundName);
            // A name not found in the category, because none is selected or one is left over from
            // before, gives -1, so the first sound is chosen whatever the key.
            m_currentSoundName = sounds[index < 0 ? 0 : Step(index, keyCode, sounds.Count)].Name;
        }

        private static int Step(int index, Keys keyCode, int count)
        {
            if (keyCode == Keys.PageUp)
            {
                index--;
            }
            else if (keyCode == Keys.PageDown)
            {
                index++;
            }
            // Clamps into 0..count-1 so the ends hold: at index 3 of 4, PageDown gives 4, which is
            // pulled back to 3. Other keys leave the index as it is.
            return index < 0 ? 0 : (index >= count ? count - 1 : index);
        }

        private void SelectCategory(NorvevikCategory category)
        {
            m_currentCategory = category;
            // A new category starts with no sound selected and its sound list scrolled to the top,
            // with the scrolling sized to its sound count.
            m_currentSoundName = string.Empty;
            m_scrolling.CurrentSoundScrollIndex = 0;
            m_scrolling.SetSoundScrolling(category.SoundDictionay.Count);
        }

        private NorvevikCategory CategoryAt(int slot)
        {
            int index = m_scrolling.CurrentCategoryScrollIndex + slot - 1;
            // A slot below 1 or past the last category yields null, which callers treat as an
            // empty slot.
            return (slot < 1 || index >= m_categories.Count) ? null : m_categories[index];
        }

        private List<NorvevikSound> SortedSounds()
        {
            if (m_currentCategory == null)
            {
                return new List<NorvevikSound>();
            }
            // The list is sorted afresh on each call, so slot indexes follow Order rather than the
            // dictionary's enumeration order.
            return m_currentCategory.SoundDictionay.Values.OrderBy(s => s.Order).ToList();
        }
    }
}
