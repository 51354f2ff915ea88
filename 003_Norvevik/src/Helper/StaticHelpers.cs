/*
 * Provides two static image helpers: one copies a bitmap's locked pixel memory into a byte array,
 * the other loads a set of embedded bitmaps by name. The loader orders the names by a number taken
 * from the segment just before the extension. It can also store the text after that segment's last
 * underscore in each bitmap's Tag.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;


namespace Norvevik.Helper
{
    public static class StaticHelpers
    {
        public const int CurrentMajorNumber = 1;
        public const int CurrentMinorNumber = 2;
        public static byte[] GetPixelRawData(Bitmap target)
        {
            System.Drawing.Imaging.BitmapData data = target.LockBits(
                new Rectangle(0, 0, target.Width, target.Height),
                System.Drawing.Imaging.ImageLockMode.ReadOnly,
                target.PixelFormat);

            // Stride can include row padding, so the array covers every padded row and not just
            // width times bytes per pixel.
            byte[] rawData = new byte[data.Stride * data.Height];
            System.Runtime.InteropServices.Marshal.Copy(data.Scan0, rawData, 0, rawData.Length);

            // The copy must finish before unlocking, since Scan0 points at the locked pixel
            // buffer.
            target.UnlockBits(data);

            return rawData;

        }

        public static List<Image> GetImageList(List<string> imageNameList, System.Type type, bool isPutNameOnTag)
        {
            List<Image> result = new List<Image>();

            if (imageNameList == null || imageNameList.Count == 0)
            {
                return result;
            }

            // Taken from the first name only, so every name needs the same number of dots; for
            // "Res.Icons.3_play.png" the split gives four parts and index 2 selects "3_play".
            int index = imageNameList.First().Split('.').Length - 2;
            // Sorts the caller's list in place by the integer before the first underscore
            // ("3_play" sorts as 3); int.Parse throws if that prefix is not numeric.
            imageNameList.Sort((a, b) =>
                {
                    return int.Parse(a.Split('.')[index].Split('_').First()) - int.Parse(b.Split('.')[index].Split('_').First());
                });

            foreach (string item in imageNameList)
            {
                Bitmap info = new Bitmap(type, item);
                if (isPutNameOnTag)
                {
                    // For "3_play" the tag is "play", the text after the last underscore.
                    info.Tag = item.Split('.')[index].Split('_').Last();
                }

                result.Add(info);
            }

            return result;
        }
    }
}
