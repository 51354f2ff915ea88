/*
 * Decides which button image to draw in each slot of a menu and where to draw it, based on hover
 * and selection state. ImageManager keeps image sets keyed by the Tag of their normal image and
 * tracks hover and selection by that Tag. For the hovered slot it swaps in the hover image; the
 * selected slot is hidden and its select image is drawn at a separate point. SoundImageMangaer
 * pads its sets to five slots with placeholders and follows the selection with an illustration.
 * SystemMenuManager tracks buttons by 1-based number, with int.MaxValue meaning none, hides or
 * darkens buttons by scroll, patch and sound-selection flags, and runs named handlers. Draw points
 * come from the sizes of embedded position images, used as bottom-right corners.
 */
using Norvevik.Helper;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Norvevik.Managing
{
    /// <summary>
    /// 各画像を管理するクラスの、抽象クラスです。
    /// </summary>
    public abstract class ImageManager
    {
        /// <summary>
        /// Keyed by the text of each Normal image's Tag. Hover and select names are these keys.
        /// </summary>
        protected Dictionary<string, Data.NorvevikImages> m_imageDictionary;

        /// <summary>
        /// Normal images in slot order. Slot i is drawn at m_drawPointList[i], and a 1-based number
        /// n refers to slot n - 1.
        /// </summary>
        protected List<Image> m_currentDrawNormalImageList;
        /// <summary>
        /// Reset on every SelectDrawImages call. It holds the selected entry's Select image only
        /// while that entry is shown in a slot.
        /// </summary>
        protected Image m_currentDrawSelectImage;
        protected Image m_currentDrawIllust;

        /// <summary>
        /// Top-left points for each normal slot and for each slot's select image. Only
        /// GetDrawPositionList fills them, so it must run before DrawImages.
        /// </summary>
        protected List<Point> m_drawPointList;
        protected List<Point> m_selectImageDrawPointList;

        protected string m_currentHoverName;
        protected string m_currentSelectName;

        protected int m_imagesPerDisplay;
        public string CurrentHoverName
        {
            get
            {
                return this.m_currentHoverName;
            }
        }
        public string CurrentSelectName
        {
            get
            {
                return this.m_currentSelectName;
            }
            set
            {
                this.m_currentSelectName = value;
            }
        }
        public int ImagesPerDisplay
        {
            get
            {
                return this.m_imagesPerDisplay;
            }
            set
            {
                this.m_imagesPerDisplay = value;
            }
        }

        protected ImageManager()
        {
            this.m_currentSelectName = "";
            this.m_currentDrawNormalImageList = new List<Image>();
            m_imageDictionary = new Dictionary<string, Data.NorvevikImages>();
            // A 1x1 placeholder tagged 'temp', so the first real selection always differs from its
            // Tag and loads an illustration.
            m_currentDrawIllust = new Bitmap(1, 1);
            m_currentDrawIllust.Tag = "temp";
        }

        /// <summary>
        /// number is 1-based; a value outside 1..slot count makes the list indexer throw. Hovering
        /// a padding slot, whose Tag contains 'Dummy', clears the hover name, so such a slot cannot
        /// be selected.
        /// </summary>
        public void SetCurrentHoverName(int number)
        {
            m_currentHoverName = m_currentDrawNormalImageList[number - 1].Tag.ToString();
            if (m_currentHoverName.Contains("Dummy"))
            {
                m_currentHoverName = string.Empty;
            }
        }

        /// <summary>
        /// Promotes the current hover to the selection and clears the hover. With no hover the old
        /// selection is kept, so selecting needs a hover first. The illustration is replaced only
        /// when its Tag differs from the new name.
        /// </summary>
        public void SetCurrentSelectName(int number)
        {
            if (this.m_currentHoverName == string.Empty)
            {
                return;
            }
            this.m_currentSelectName = this.m_currentHoverName;
            this.m_currentHoverName = string.Empty;

            if (this.m_currentSelectName != string.Empty
                && this.m_currentDrawIllust != null
                && this.m_currentSelectName != this.m_currentDrawIllust.Tag.ToString())
            {
                this.m_currentDrawIllust = this.m_imageDictionary[this.m_currentSelectName].Illust;
            }
        }

        /// <summary>
        /// Draws the selection's illustration at the origin. Any exception from drawing, for
        /// example a null illustration, is caught and nothing is drawn.
        /// </summary>
        public void DrawIllustImage(Graphics graphics)
        {
            try
            {
                if (this.m_currentSelectName != string.Empty)
                {
                    graphics.DrawImage(this.m_currentDrawIllust, 0, 0, this.m_currentDrawIllust.Width, this.m_currentDrawIllust.Height);
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Draws each non-null slot at its own point. It remembers which slot SelectDrawImages
        /// emptied and draws the select image at that slot's select point, so the select image
        /// replaces the slot's normal image rather than overlaying it. If no slot is empty, index 0
        /// is used.
        /// </summary>
        public void DrawImages(Graphics graphics, List<Size> sizeList)
        {
            int imageIndex = 0;
            int selectImageIndex = 0;

            List<Image> DrawImageList = SelectDrawImages();
            foreach (Image image in DrawImageList)
            {
                if (image != null)
                {
                    graphics.DrawImage(image, m_drawPointList[imageIndex].X, m_drawPointList[imageIndex].Y, image.Width, image.Height);
                }
                else
                {
                    selectImageIndex = imageIndex;
                }
                imageIndex++;
            }
            if (m_currentDrawSelectImage != null)
            {
                graphics.DrawImage(m_currentDrawSelectImage, m_selectImageDrawPointList[selectImageIndex].X, m_selectImageDrawPointList[selectImageIndex].Y, m_currentDrawSelectImage.Width, m_currentDrawSelectImage.Height);
            }
        }

        /// <summary>
        /// Each size is a bottom-right corner from which the first dictionary entry's Normal size
        /// is subtracted, e.g. a 300x120 anchor and a 100x40 image give (200, 80). Every slot uses
        /// that one entry's sizes, and the dictionary must not be empty, since First throws on an
        /// empty sequence. Select points come the same way from embedded position images, minus the
        /// Select size.
        /// </summary>
        public void GetDrawPositionList(Type type, string resourceNameContainString, List<Size> sizeList)
        {
            this.m_drawPointList = new List<Point>();
            this.m_selectImageDrawPointList = new List<Point>();

            for (int i = 0; i < sizeList.Count; i++)
            {
                m_drawPointList.Add(new Point(
                    sizeList[i].Width - m_imageDictionary.First().Value.Normal.Width,
                    sizeList[i].Height - m_imageDictionary.First().Value.Normal.Height));
            }

            foreach (Size size in GetSelectPositionBaseList(type, resourceNameContainString))
            {
                m_selectImageDrawPointList.Add(new Point(
                    size.Width - m_imageDictionary.First().Value.Select.Width,
                    size.Height - m_imageDictionary.First().Value.Select.Height));
            }
        }

        public void ResetHoverName()
        {
            this.m_currentHoverName = string.Empty;
        }

        public void SetImagesList(List<Data.NorvevikImages> imagesList)
        {
            // Clearing first drops all earlier entries, including padding. Hover and selection
            // names are not reset, so they may no longer match any key.
            this.m_imageDictionary.Clear();
            foreach (Data.NorvevikImages images in imagesList)
            {
                // Tags must be non-null and distinct, because a repeated Tag makes Add throw. Each
                // entry is rebuilt as a new NorvevikImages from the same fields.
                this.m_imageDictionary.Add(images.Normal.Tag.ToString(),
                    new Data.NorvevikImages(
                        images.Normal,
                        images.Hover,
                        images.Select,
                        images.Dark,
                        images.Illust,
                        images.Order
                        ));
            }
        }

        /// <summary>
        /// True only when the remembered selection is a key of the current dictionary. This can
        /// turn false after SetImagesList.
        /// </summary>
        public bool CheckHasCurrentSelectImages()
        {
            return this.m_imageDictionary.ContainsKey(this.m_currentSelectName);
        }

        /// <summary>
        /// Collects resource names containing the given text, orders them by number and returns
        /// each image's size as a bottom-right anchor.
        /// </summary>
        private List<Size> GetSelectPositionBaseList(Type type, string resourceNameContainString)
        {
            List<string> selectImagePositionResourceNameList = new List<string>();
            foreach (string resourceName in type.Assembly.GetManifestResourceNames())
            {
                if (resourceName.Contains(resourceNameContainString))
                {
                    selectImagePositionResourceNameList.Add(resourceName);
                }
            }
            // Sorts by the integer after the last dot before the first underscore. For example,
            // 'A.Sound.12_x.png' gives 12, so 2 sorts before 10. A name without such an integer
            // makes int.Parse throw.
            selectImagePositionResourceNameList.Sort((a, b) => int.Parse(a.Split('_').First().Split('.').Last()) - int.Parse(b.Split('_').First().Split('.').Last()));
            List<Size> drawPosition = new List<Size>();
            foreach (string resourceName in selectImagePositionResourceNameList)
            {
                // The bitmap is loaded only for its size. The name is stripped of 'Norvevik.' so
                // it resolves relative to type.
                drawPosition.Add(new Bitmap(type, resourceName.Replace("Norvevik.", "")).Size);
            }

            return drawPosition;
        }

        /// <summary>
        /// calcurate suitable irmages for drawing
        /// </summary>
        private List<Image> SelectDrawImages()
        {
            // Works on a copy, so hover and select substitutions never alter the stored normal
            // list.
            List<Image> imageList = new List<Image>(this.m_currentDrawNormalImageList);
            this.m_currentDrawSelectImage = null;

            if (this.m_currentSelectName != string.Empty && imageList.Exists(image => image.Tag.ToString() == m_currentSelectName))
            {
                // A select image is chosen only when the selected entry is currently shown in a
                // slot.
                this.m_currentDrawSelectImage = this.m_imageDictionary[this.m_currentSelectName].Select;
            }
            for (int i = 0; i < imageList.Count; i++)
            {
                if (this.m_currentHoverName != string.Empty
                    && this.m_currentHoverName == imageList[i].Tag.ToString())
                {
                    // The hovered slot shows that entry's Hover image.
                    imageList[i] = this.m_imageDictionary[this.m_currentHoverName].Hover;
                }
                if (this.m_currentSelectName != string.Empty
                    && this.m_currentSelectName == imageList[i].Tag.ToString())
                {
                    // The selected slot is emptied, so DrawImages skips it and draws the select
                    // image at that slot's select point.
                    imageList[i] = null;
                }
            }

            if (this.m_currentSelectName != string.Empty
                && this.m_currentDrawIllust != null
                && this.m_currentSelectName != this.m_currentDrawIllust.Tag.ToString())
            {
                // Refreshes the illustration on each draw, using the same check as
                // SetCurrentDrawIllust.
                this.m_currentDrawIllust = this.m_imageDictionary[this.m_currentSelectName].Illust;
            }
            return imageList;
        }

        private bool CheckHasSelectName(Image image)
        {
            if (image.Tag.ToString() == this.m_currentSelectName)
            {
                return true;
            }
            return false;
        }
    }

    public class SoundImageMangaer : ImageManager
    {
        /// <summary>
        /// Shared normal image for padding slots, tagged 'Dummy'.
        /// </summary>
        private Image m_dummyNormalImage;

        /// <summary>
        /// Loads the first embedded resource whose name contains 'SoundNormal.png'. If none
        /// matches, the placeholder stays null.
        /// </summary>
        public SoundImageMangaer(Type type)
        {
            this.m_currentHoverName = string.Empty;
            this.m_currentSelectName = string.Empty;

            foreach (string resourceName in type.Assembly.GetManifestResourceNames())
            {
                if (resourceName.Contains(@"SoundNormal.png"))
                {
                    m_dummyNormalImage = new Bitmap(type, @resourceName.Replace(@"Norvevik.", ""));
                    this.m_dummyNormalImage.Tag = "Dummy";
                    return;
                }
            }
            return;
        }

        /// <summary>
        /// Pads the dictionary to at least five entries keyed 'Dummy1', 'Dummy2' and so on; three
        /// sounds, for example, get Dummy1 and Dummy2. It then rebuilds the slot list from the
        /// values in dictionary enumeration order. Padding keys differ from the placeholder's Tag,
        /// but SetCurrentHoverName clears hover on these slots, so no hover lookup uses them. Call
        /// it after SetImagesList, which removes the padding.
        /// </summary>
        public void SetCurrentDrawNormalImages()
        {
            int index = 1;
            while (m_imageDictionary.Count < 5)
            {
                this.m_imageDictionary.Add("Dummy" + index, new Data.NorvevikImages(this.m_dummyNormalImage, null, null, null, null, 0));
                index++;
            }
         
            this.m_currentDrawNormalImageList.Clear();
            foreach (Data.NorvevikImages images in m_imageDictionary.Values)
            {
                this.m_currentDrawNormalImageList.Add(images.Normal);
            }
        }

        /// <summary>
        /// Clears the selection and its select image; the hover and the illustration are left as
        /// they are.
        /// </summary>
        public void ResetSelectName()
        {
            this.m_currentSelectName = string.Empty;
            this.m_currentDrawSelectImage = null;
        }

        /// <summary>
        /// Loads the selected entry's illustration when the current one's Tag differs. With no
        /// selection, or once the illustration is null, it does nothing.
        /// </summary>
        public void SetCurrentDrawIllust()
        {
            if (this.m_currentSelectName != string.Empty
                && this.m_currentDrawIllust != null
                && this.m_currentSelectName != this.m_currentDrawIllust.Tag.ToString())
            {
                this.m_currentDrawIllust = this.m_imageDictionary[this.m_currentSelectName].Illust;
            }
        }
    }

    /// <summary>
    /// Tracks hover and selection of the system menu buttons by 1-based number, with int.MaxValue
    /// meaning none. The public flags decide which buttons can be drawn and selected.
    /// </summary>
    public class SystemMenuManager
    {
        /// <summary>
        /// The normal, hover and select lists are indexed in parallel by slot. Dark images are
        /// matched to slots by Tag text, not by position, so that list may be shorter.
        /// </summary>
        private List<Image> m_normalImageList;
        private List<Image> m_hoverImageList;
        private List<Image> m_selectImageList;
        private List<Image> m_darkImageList;

        private int m_currentSelectNumber;
        private int m_currentHoverNumber;

        /// <summary>
        /// Handlers keyed by button Tag, run by ProcessSystemEvent for the selected button.
        /// </summary>
        private Dictionary<string, SystemEventHandler> m_systemEventDictionary;

        /// <summary>
        ///Patchがロードされているかどうか
        /// </summary>
        private bool m_bLoadedPatch;
        public bool IsLoadedPatch
        {
            get
            {
                return this.m_bLoadedPatch;
            }
            set
            {
                this.m_bLoadedPatch = value;
            }
        }
        /// <summary>
        /// CategoryのScroll中かどうかを示すフラグ
        /// </summary>
        private bool m_bCategoryScrolling;
        public bool IsCategoryScrolling
        {
            get
            {
                return this.m_bCategoryScrolling;
            }
            set
            {
                this.m_bCategoryScrolling = value;
            }
        }

        /// <summary>
        /// SoundのScroll中かどうかを示すフラグ
        /// </summary>
        private bool m_bSoundScrolling;
        public bool IsSoundScrolling
        {
            get
            {
                return this.m_bSoundScrolling;
            }
            set
            {
                this.m_bSoundScrolling = value;
            }
        }

        /// <summary>
        /// Categoryが上にスクロールできるかどうか
        /// </summary>
        private bool m_bCategoryScrollingUp;
        /// <summary>
        /// Read only by SelectDrawImages, and only while IsCategoryScrolling is true.
        /// </summary>
        public bool IsCategoryScrollingUp
        {
            set
            {
                this.m_bCategoryScrollingUp = value;
            }
        }

        /// <summary>
        /// Categoryが下にスクロールできるかどうか
        /// </summary>
        private bool m_bCategoryScrollingDown;
        public bool IsCategoryScrollingDown
        {
            set
            {
                this.m_bCategoryScrollingDown = value;
            }
        }

        /// <summary>
        /// Soundが左にスクロールできるかどうか
        /// </summary>
        private bool m_bSoundScrollingLeft;
        /// <summary>
        /// Read only by SelectDrawImages, and only while IsSoundScrolling is true.
        /// </summary>
        public bool IsSoundScrollingLeft
        {
            set
            {
                this.m_bSoundScrollingLeft = value;
            }
        }

        /// <summary>
        /// Soundが右にスクロールできるかどうか
        /// </summary>
        private bool m_bSoundScrollingRight;
        public bool IsSoundScrollingRight
        {
            set
            {
                this.m_bSoundScrollingRight = value;
            }
        }

        /// <summary>
        /// Soundが選択中かどうか
        /// </summary>
        private bool m_bSelectedSound;
        public bool IsSelectedSound
        {
            get
            {
                return this.m_bSelectedSound;
            }
            set
            {
                this.m_bSelectedSound = value;
            }
        }

        /// <summary>
        /// 現在次の番号(これでイベント処理を行ったり、描画を変更したりする）を取得
        /// </summary>
        public int CurrentHoverNumber
        {
            get
            {
                return this.m_currentHoverNumber;
            }
        }

        /// <summary>
        /// Random is pressed or not
        /// </summary>
        private bool m_bRandomPressed;
        public bool IsRandomPressed
        {
            get
            {
                return this.m_bRandomPressed;
            }
            set
            {
                this.m_bRandomPressed = value;
            }
        }

        /// <summary>
        /// Auto is pressed or not
        /// </summary>
        private bool m_bAutoPlauPressed;
        public bool IsAutoPlay
        {
            get
            {
                return this.m_bAutoPlauPressed;
            }
            set
            {
                this.m_bAutoPlauPressed = value;
            }
        }

        private List<Point> m_drawPointList;

        /// <summary>
        /// Loads the image lists, then computes one draw point per normal image from the sorted
        /// position resources. Any exception is shown in a message box and swallowed, so fields
        /// assigned after the failing step stay null.
        /// </summary>
        public SystemMenuManager(Type type)
        {
            try
            {
                List<string> normalResourceList = new List<string>();
                List<string> hoverResourceList = new List<string>();
                List<string> selectResourceList = new List<string>();
                List<string> darkResourceList = new List<string>();

                foreach (string resourceName in type.Assembly.GetManifestResourceNames())
                {
                    if (resourceName.Contains(@"System.Normal"))
                    {
                        normalResourceList.Add(resourceName.Replace(@"Norvevik.", ""));
                    }
                    else if (resourceName.Contains(@"System.Hover"))
                    {
                        hoverResourceList.Add(resourceName.Replace(@"Norvevik.", ""));
                    }
                    else if (resourceName.Contains(@"System.Select"))
                    {
                        selectResourceList.Add(resourceName.Replace(@"Norvevik.", ""));
                    }
                    else if (resourceName.Contains(@"System.Dark"))
                    {
                        darkResourceList.Add(resourceName.Replace(@"Norvevik.", ""));
                    }
                }

                m_normalImageList = Norvevik.Helper.StaticHelpers.GetImageList(normalResourceList, type, true);
                m_hoverImageList = Norvevik.Helper.StaticHelpers.GetImageList(hoverResourceList, type, true);
                m_selectImageList = Norvevik.Helper.StaticHelpers.GetImageList(selectResourceList, type, true);
                m_darkImageList = Norvevik.Helper.StaticHelpers.GetImageList(darkResourceList, type, true);

                // int.MaxValue marks no selection and no hover.
                this.m_currentSelectNumber = int.MaxValue;
                this.m_currentHoverNumber = int.MaxValue;

                this.m_systemEventDictionary = new Dictionary<string, SystemEventHandler>();

                this.m_drawPointList = new List<Point>();
                List<Size> drawPosition = new List<Size>();
                List<string> selectImagePositionResourceNameList = new List<string>();
                foreach (string resourceName in type.Assembly.GetManifestResourceNames())
                {
                    if (resourceName.Contains(@"SelectImagePosition.SystemMenu."))
                    {
                        selectImagePositionResourceNameList.Add(resourceName);
                    }
                }
                // Same numeric order as GetSelectPositionBaseList: by the integer just before the
                // first underscore.
                selectImagePositionResourceNameList.Sort((a, b) => int.Parse(a.Split('_').First().Split('.').Last()) - int.Parse(b.Split('_').First().Split('.').Last()));
                foreach (string resourceName in selectImagePositionResourceNameList)
                {
                    drawPosition.Add(new Bitmap(type, resourceName.Replace("Norvevik.", "")).Size);
                }
                // Needs at least as many position resources as normal images. Each point is the
                // anchor size minus that button's normal size.
                for (int i = 0; i < m_normalImageList.Count; i++)
                {
                    m_drawPointList.Add(new Point(
                        drawPosition[i].Width - m_normalImageList[i].Width,
                        drawPosition[i].Height - m_normalImageList[i].Height));
                }

                this.m_bRandomPressed = false;
                this.m_bAutoPlauPressed = false;
            }
            catch (Exception e)
            {
                System.Windows.Forms.MessageBox.Show(e.ToString());
            }
        }

        /// <summary>
        /// Null entries are hidden buttons. They are skipped but still advance the index, which
        /// keeps slots and points aligned.
        /// </summary>
        public void DrawImages(Graphics graphics)
        {
            int imageIndex = 0;

            List<Image> DrawImageList = SelectDrawImages();
            foreach (Image image in DrawImageList)
            {
                if (image != null)
                {
                    graphics.DrawImage(image, m_drawPointList[imageIndex].X, m_drawPointList[imageIndex].Y, image.Width, image.Height);
                }
                imageIndex++;
            }
        }

        /// <summary>
        /// Takes a 1-based button number, then cancels it to int.MaxValue if the button is
        /// unavailable. A button is unavailable when it is darkened and no patch is loaded, when it
        /// is a category or sound scroll button and that list is not scrolling, or when it is Play,
        /// Random, Auto or Switch and no sound is selected. An accepted Random or AutoPlay button
        /// toggles its pressed flag, so selecting it twice turns it off.
        /// </summary>
        public void SetSelectNumber(int number)
        {
            this.m_currentSelectNumber = number;

            // number must lie in 1..select count here, because this check indexes the list before
            // any int.MaxValue test.
            if (!this.m_bLoadedPatch)
            {
                foreach (Image image in this.m_darkImageList)
                {
                    if (image.Tag.ToString() == m_selectImageList[m_currentSelectNumber - 1].Tag.ToString())
                    {
                        this.m_currentSelectNumber = int.MaxValue;
                        break;
                    }
                }
            }

            //Category ScrollUp,Downのみが押せない状態。
            if (!this.m_bCategoryScrolling && m_currentSelectNumber != int.MaxValue)
            {
                if (this.m_selectImageList[m_currentSelectNumber - 1].Tag.ToString().Contains("ScrollUp")
                || this.m_selectImageList[m_currentSelectNumber - 1].Tag.ToString().Contains("ScrollDown"))
                {
                    this.m_currentSelectNumber = int.MaxValue;
                }
            }

            //Sound ScrollLeft,Rigtのみが押せない状態。
            if (!this.m_bSoundScrolling && m_currentSelectNumber != int.MaxValue)
            {
                if (this.m_selectImageList[m_currentSelectNumber - 1].Tag.ToString().Contains("ScrollLeft")
                   || this.m_selectImageList[m_currentSelectNumber - 1].Tag.ToString().Contains("ScrollRight"))
                {
                    this.m_currentSelectNumber = int.MaxValue;
                }
            }

            //Play,Stop,Random,Auto,Switchが押せない状態。
            if (!this.m_bSelectedSound && m_currentSelectNumber != int.MaxValue)
            {
                // 'Play' also matches any Tag containing 'AutoPlay'.
                if (this.m_selectImageList[m_currentSelectNumber - 1].Tag.ToString().Contains("Play")
                    || this.m_selectImageList[m_currentSelectNumber - 1].Tag.ToString().Contains("Random")
                    || this.m_selectImageList[m_currentSelectNumber - 1].Tag.ToString().Contains("Auto")
                    || this.m_selectImageList[m_currentSelectNumber - 1].Tag.ToString().Contains("Switch"))
                {
                    this.m_currentSelectNumber = int.MaxValue;
                }
            }

            if (this.m_currentSelectNumber != int.MaxValue
                && this.m_selectImageList[m_currentSelectNumber - 1].Tag.ToString().Contains("Random"))
            {
                this.m_bRandomPressed = !this.m_bRandomPressed;
            }

            if (this.m_currentSelectNumber != int.MaxValue
                && this.m_selectImageList[m_currentSelectNumber - 1].Tag.ToString().Contains("AutoPlay"))
            {
                this.m_bAutoPlauPressed = !this.m_bAutoPlauPressed;
            }
            return;
        }

        /// <summary>
        /// Clears hover and selection only; the pressed and scroll flags are kept.
        /// </summary>
        public void Reset()
        {
            this.m_currentSelectNumber = int.MaxValue;
            this.m_currentHoverNumber = int.MaxValue;
        }

        /// <summary>
        /// A repeated name makes Dictionary.Add throw.
        /// </summary>
        public void AddSystemEvent(string name, SystemEventHandler systemEvent)
        {
            this.m_systemEventDictionary.Add(name, systemEvent);
        }

        public void SetHoverNumber(int number)
        {
            this.m_currentHoverNumber = number;
        }

        /// <summary>
        /// Runs the handler registered under the selected button's Tag, which is cast to string.
        /// With no selection or no matching handler, nothing happens.
        /// </summary>
        public void ProcessSystemEvent()
        {
            if (this.m_currentSelectNumber != int.MaxValue)
            {
                string key = (string)this.m_selectImageList[m_currentSelectNumber - 1].Tag;
                if (this.m_systemEventDictionary.Keys.Contains(key))
                {
                    this.m_systemEventDictionary[key](); ;
                }
            }
        }

        private void ProcessSystemEvent(string name)
        {
            if (this.m_systemEventDictionary.Keys.Contains(name))
            {
                this.m_systemEventDictionary[name]();
            }
        }

        /// <summary>
        /// return suitable images for Drawing 
        /// </summary>
        private List<Image> SelectDrawImages()
        {
            // Builds the per-slot images in layers: normal, then hover, then select, then dark
            // when no patch is loaded, then hiding by flags, and last the pressed Random and Auto
            // images.
            List<Image> selectedList = new List<Image>(this.m_normalImageList);
            if (this.m_currentHoverNumber != int.MaxValue)
            {
                selectedList[this.m_currentHoverNumber - 1] = this.m_hoverImageList[this.m_currentHoverNumber - 1];
            }
            if (this.m_currentSelectNumber != int.MaxValue)
            {
                selectedList[this.m_currentSelectNumber - 1] = this.m_selectImageList[this.m_currentSelectNumber - 1];
            }
            // Dark images replace slots by matching Tag, overriding that button's hover or select
            // image.
            if (!this.m_bLoadedPatch)
            {
                foreach (Image image in this.m_darkImageList)
                {
                    for (int i = 0; i < selectedList.Count; i++)
                    {
                        if (image.Tag.ToString() == selectedList[i].Tag.ToString())
                        {
                            selectedList[i] = image;
                        }
                    }
                }
            }
            for (int i = 0; i < selectedList.Count; i++)
            {
                // When a list is not scrolling, both of its scroll buttons are hidden. While it
                // scrolls, each direction is hidden unless its matching direction flag was set.
                // Once a slot is hidden, the remaining checks for it are skipped.
                if (!this.m_bCategoryScrolling)
                {
                    if (selectedList[i].Tag.ToString().Contains("ScrollUp") || selectedList[i].Tag.ToString().Contains("ScrollDown"))
                    {
                        selectedList[i] = null;
                        continue;
                    }
                }
                else
                {
                    if (!this.m_bCategoryScrollingUp && selectedList[i].Tag.ToString().Contains("ScrollUp"))
                    {
                        selectedList[i] = null;
                        continue;
                    }
                    else if (!this.m_bCategoryScrollingDown && selectedList[i].Tag.ToString().Contains("ScrollDown"))
                    {
                        selectedList[i] = null;
                        continue;
                    }
                }
                if (!this.m_bSoundScrolling)
                {
                    if (selectedList[i].Tag.ToString().Contains("ScrollLeft") || selectedList[i].Tag.ToString().Contains("ScrollRight"))
                    {
                        selectedList[i] = null;
                        continue;
                    }
                }
                else
                {
                    if (!this.m_bSoundScrollingLeft && selectedList[i].Tag.ToString().Contains("ScrollLeft"))
                    {
                        selectedList[i] = null;
                        continue;
                    }
                    else if (!this.m_bSoundScrollingRight && selectedList[i].Tag.ToString().Contains("ScrollRight"))
                    {
                        selectedList[i] = null;
                        continue;
                    }
                }
                if (!this.m_bSelectedSound)
                {
                    if (selectedList[i].Tag.ToString().Contains("Play")
                        || selectedList[i].Tag.ToString().Contains("Random")
                        || selectedList[i].Tag.ToString().Contains("Auto")
                        || selectedList[i].Tag.ToString().Contains("Switch"))
                    {
                        selectedList[i] = null;
                        continue;
                    }
                }
                //RandomButtonがPushされているのなら
                if (m_bRandomPressed && selectedList[i].Tag.ToString().Contains("Random"))
                {
                    // A pressed Random button keeps showing its select image. Single throws unless
                    // exactly one select image's Tag contains 'Random'.
                    selectedList[i] = m_selectImageList.Single(image => image.Tag.ToString().Contains("Random"));
                }
                //AutoPlayButtonがPushされているのなら
                if (m_bAutoPlauPressed && selectedList[i].Tag.ToString().Contains("Auto"))
                {
                    // Likewise for a pressed AutoPlay button: any slot whose Tag contains 'Auto'
                    // shows the single select image with 'Auto' in its Tag.
                    selectedList[i] = m_selectImageList.Single(image => image.Tag.ToString().Contains("Auto"));
                }
            }
            return selectedList;
        }
    }
}
