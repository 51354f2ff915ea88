/*
 * Builds a window-sized hit map from embedded category, sound and system mask images, and turns
 * the pixel under a point into a colour class and a number. The constructor loads the masks, draws
 * them all at the origin onto one transparent bitmap and keeps that bitmap's raw bytes. Later
 * lookups read those bytes directly. GetMaskColorOfPoint stores its result in MaskColor and Number
 * for callers to read afterwards, and SetIndexFromKeyboard can then shift Number.
 */
using Norvevik.Helper;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Norvevik.Managing
{
    public class ClickableManager
    {
        private Image m_clickableImage;
        public Image ClickableImage
        {
            get
            {
                return this.m_clickableImage;
            }
        }

        /// <summary>
        /// Pixel bytes of m_clickableImage. They are read four per pixel in blue, green, red, alpha
        /// order, with no row padding, as the index arithmetic below assumes.
        /// </summary>
        private byte[] m_clickableRawData;

        private Constants.MaskColor m_maskColor;
        public Constants.MaskColor MaskColor
        {
            get
            {
                return this.m_maskColor;
            }
        }
        /// <summary>
        /// Intensity encoded in the mask colour. It starts at 0 and is reset to 0 whenever the
        /// point is off the masks.
        /// </summary>
        private int m_number;
        public int Number
        {
            get
            {
                return this.m_number;
            }
        }

        private List<Image> m_categoryMaskList;
        private List<Image> m_soundMaskList;
        private Image m_systemMask;
        private List<Size> m_categoryMaskImageSizeList;
        public List<Size> CategoryMaskImageSizeList
        {
            get
            {
                return this.m_categoryMaskImageSizeList;
            }
        }
        private List<Size> m_soundMaskImageSizeList;
        public List<Size> SoundMaslImageSizeList
        {
            get
            {
                return this.m_soundMaskImageSizeList;
            }
        }

        /// <summary>
        /// type is used both to list the assembly's manifest resources and as the namespace anchor
        /// for Bitmap(Type, string), so the leading 'Norvevik.' is stripped from each name.
        /// windowSize fixes the hit map's size, and any mask part beyond it is clipped.
        /// </summary>
        public ClickableManager(Type type, Size windowSize)
        {
            List<string> categoryMaskResourceList = new List<string>();
            List<string> soundMaskresourceList = new List<string>();

            foreach (string resourceName in type.Assembly.GetManifestResourceNames())
            {
                if (resourceName.Contains(@"ClickableMask.Category."))
                {
                    categoryMaskResourceList.Add(resourceName.Replace(@"Norvevik.", ""));
                }
                else if (resourceName.Contains(@"ClickableMask.Sound."))
                {
                    soundMaskresourceList.Add(@resourceName.Replace(@"Norvevik.", ""));
                }
                else if (resourceName.Contains(@"ClickableMask.System"))
                {
                    m_systemMask = new Bitmap(type, @resourceName.Replace(@"Norvevik.", ""));
                }
            }

            m_categoryMaskList = Norvevik.Helper.StaticHelpers.GetImageList(categoryMaskResourceList, type, false);
            m_soundMaskList = Norvevik.Helper.StaticHelpers.GetImageList(soundMaskresourceList, type, false);

            // Masks are drawn in the order category, sound, system. Where opaque pixels overlap,
            // the later mask decides the hit. Areas that no mask covers keep alpha 0.
            m_clickableImage = new Bitmap(windowSize.Width, windowSize.Height);
            Graphics graphics = Graphics.FromImage(this.m_clickableImage);
            graphics.Clear(Color.Transparent);
            foreach(Image image in m_categoryMaskList)
            {
                graphics.DrawImage(image, 0, 0, image.Width, image.Height);
            }
            foreach (Image image in m_soundMaskList)
            {
                graphics.DrawImage(image, 0, 0, image.Width, image.Height);
            }
            graphics.DrawImage(m_systemMask, 0, 0, m_systemMask.Width, m_systemMask.Height);
            graphics.Dispose();
            // Taken after all drawing is done and the Graphics is disposed, so the bytes hold the
            // finished composite.
            this.m_clickableRawData = Norvevik.Helper.StaticHelpers.GetPixelRawData((Bitmap)this.m_clickableImage);

            this.m_maskColor = Constants.MaskColor.None;
            this.m_number = 0;

            this.m_categoryMaskImageSizeList = new List<Size>();
            foreach(Image image in m_categoryMaskList)
            {
                this.m_categoryMaskImageSizeList.Add(image.Size);
            }
            this.m_soundMaskImageSizeList = new List<Size>();
            foreach (Image image in m_soundMaskList)
            {
                this.m_soundMaskImageSizeList.Add(image.Size);
            }
        }

        /// <summary>
        /// Returns the raw colour under the point, or Transparent when the byte offset is zero,
        /// negative or past the end of the data. It leaves MaskColor and Number unchanged.
        /// </summary>
        public Color GetMaskColor(int mouseX, int mouseY)
        {
            // Example: with a width of 800, the point (10, 2) gives (2 * 800 + 10) * 4 = 6440, so
            // bytes 6440 to 6443 hold blue, green, red and alpha.
            int index = (mouseY * this.m_clickableImage.Width + mouseX) * 4;
            if (index >= this.m_clickableRawData.Length || index<=0)
            {
                return Color.Transparent;
            }
            return Color.FromArgb(
                this.m_clickableRawData[index + 3],
                this.m_clickableRawData[index + 2],
                this.m_clickableRawData[index + 1],
                this.m_clickableRawData[index + 0]);
        }

        /// <summary>
        /// Classifies the pixel by which of red, green and blue are nonzero. The class goes into
        /// MaskColor and an intensity into Number. Out-of-range offsets and fully transparent
        /// pixels give None and 0.
        /// </summary>
        public void GetMaskColorOfPoint(int mouseX, int mouseY)
        {
            int index = (mouseY * this.m_clickableImage.Width + mouseX) * 4;
            if (index >= this.m_clickableRawData.Length||index<=0)
            {
                this.m_maskColor = Constants.MaskColor.None;
                this.m_number = 0;
                return;
            }
            Color color = Color.FromArgb(
                this.m_clickableRawData[index + 3],
                this.m_clickableRawData[index + 2],
                this.m_clickableRawData[index + 1],
                this.m_clickableRawData[index + 0]);
            if (color.A == 0)
            {
                this.m_maskColor = Constants.MaskColor.None;
                this.m_number = 0;
                return;
            }
            else if (color.R != 0 && color.G == 0 && color.B == 0)
            {
                // A single-channel colour uses that channel directly, so pure red 37 gives Red and
                // 37.
                this.m_maskColor = Constants.MaskColor.Red;
                this.m_number = color.R;
                return;
            }
            else if (color.R == 0 && color.G != 0 && color.B == 0)
            {
                this.m_maskColor = Constants.MaskColor.Green;
                this.m_number = color.G;
                return;
            }
            else if (color.R == 0 && color.G == 0 && color.B != 0)
            {
                this.m_maskColor = Constants.MaskColor.Blue;
                this.m_number = color.B;
                return;
            }
            else if (color.R != 0 && color.G != 0 && color.B == 0)
            {
                this.m_maskColor = Constants.MaskColor.Yellow;
                // A two-channel colour uses the integer mean, e.g. red 200 and green 101 give (200
                // + 101) / 2 = 150. On an opaque pixel where all three channels, or none, are
                // nonzero, no branch matches and the previous MaskColor and Number stay.
                this.m_number = (color.R + color.G) / 2;
                return;
            }
            else if (color.R != 0 && color.G == 0 && color.B != 0)
            {
                this.m_maskColor = Constants.MaskColor.Magenta;
                this.m_number = (color.R + color.B) / 2;
                return;
            }
            else if (color.R == 0 && color.G != 0 && color.B != 0)
            {
                this.m_maskColor = Constants.MaskColor.Cyan;
                this.m_number = (color.G + color.B) / 2;
                return;
            }
        }

        /// <summary>
        /// Only PageUp (minus one) and PageDown (plus one) change Number, with no range limit; any
        /// other key is ignored.
        /// </summary>
        public void SetIndexFromKeyboard(Keys keyCode)
        {
            if(keyCode == Keys.PageUp)
            {
                this.m_number--;
            }
            else if(keyCode == Keys.PageDown)
            {
                this.m_number++;
            }
        }
    }
}
