/*
 * Base class for sound categories. A subclass calls GetSounds with its own type and name.
 * GetSounds reflects over the public properties, builds a NorvevikSound for each one tagged with
 * NorvevikSoundAttribute, assigns it to the property and records it by name. GetSound,
 * SoundNameList and SoundDictionay read that dictionary afterwards, and AddSound extends it.
 * GetImages loads the category's own images from resources named after the category.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;

namespace Norvevik.Data
{
    /// <summary>
    /// 効果音のカテゴリーを表します。
    /// </summary>
    public abstract class NorvevikCategory
    {
        /// <summary>
        /// カテゴリーの名前を返します。
        /// </summary>
        protected string m_name;
        public string Name
        {
            get { return m_name; }
        }

        /// <summary>
        /// カテゴリー内のサウンド名のリストオブジェクトを返します。
        /// </summary>
        protected Dictionary<string, NorvevikSound> m_soundDictionay;
        /// <summary>
        /// Builds a new list from the keys on every read, so changing the returned list does not
        /// affect the category.
        /// </summary>
        public List<string> SoundNameList
        {
            get { return m_soundDictionay.Keys.ToList<string>(); }
        }
        /// <summary>
        /// Returns the live dictionary, so changes made through it show up in GetSound and
        /// SoundNameList.
        /// </summary>
        public Dictionary<string, NorvevikSound> SoundDictionay
        {
            get { return m_soundDictionay; }
        }

        /// <summary>
        /// カテゴリーのサウンドのファイル名の色を返します。
        /// </summary>
        protected Color m_signatureColor;
        public Color SignatureColor
        {
            get { return m_signatureColor; }
        }

        /// <summary>
        /// カテゴリーのリバース時のサウンドのファイル名の色を返します。
        /// </summary>
        protected Color m_signatureRandomRangeColor;
        public Color SignatureRandomRangeColor
        {
            get { return m_signatureRandomRangeColor; }
        }

        protected Color m_selectedTextColor = Color.Red;
        public Color SelectedTextColor
        {
            get { return m_selectedTextColor; }
        }

        protected Color m_unselectedTextColor = Color.Black;
        public Color UnselectedTextColor
        {
            get { return m_unselectedTextColor; }
        }


        private int m_order;
        public int Order
        {
            get { return m_order; }
            set { m_order = value; }
        }

        /// <summary>
        /// カテゴリーの画像を取得します。
        /// </summary>
        /// <returns></returns>
        public NorvevikImages GetImages()
        {
            // Each slot is loaded on its own, and a missing resource leaves only that slot null.
            // For a name Foo, Normal is the resource Resources.Foo_Normal.png in the runtime
            // subclass's namespace.
            NorvevikImages images = new NorvevikImages();
            images.Normal = LoadImage("Resources." + m_name + "_Normal.png", m_name);
            images.Hover = LoadImage("Resources." + m_name + "_Hover.png", m_name);
            images.Select = LoadImage("Resources." + m_name + "_Select.png", m_name);
            images.Dark = LoadImage("Resources." + m_name + "_Dark.png", m_name);
            images.Illust = LoadImage("Resources." + m_name + "_Illust.png", m_name);
            return images;
        }
        
        /// <summary>
        /// このカテゴリーにサウンドを追加します。GUIに影響を与えません。
        /// </summary>
        /// <param name="sound"></param>
        public void AddSound(NorvevikSound sound)
        {
            // Needs the dictionary created by GetSounds. A name that is already present makes
            // Dictionary.Add throw ArgumentException, and nothing here catches it.
            m_soundDictionay.Add(sound.Name, sound);
        }

        /// <summary>
        /// 指定した名前のサウンドを返します。
        /// </summary>
        /// <param name="soundName"></param>
        /// <returns></returns>
        public NorvevikSound GetSound(string soundName)
        {
            NorvevikSound outSound;
            if (m_soundDictionay.TryGetValue(soundName, out outSound))
            {
                return outSound;
            }
            else
            {
                return null;
            }

        }

        /// <summary>
        /// Type型からサウンド情報を取得します。
        /// </summary>
        /// <param name="categoryType"></param>
        /// <param name="categoryName"></param>
        protected void GetSounds(Type categoryType, string categoryName)
        {
            // Replaces any earlier dictionary, so running GetSounds again drops sounds that were
            // added through AddSound.
            m_soundDictionay = new Dictionary<string, NorvevikSound>();
            m_name = categoryName;

            // Only public properties are scanned. Each property that carries NorvevikSoundAttribute
            // gets a new NorvevikSound assigned to it.
            foreach (PropertyInfo property in categoryType.GetProperties())
            {
                //NorvevikSoundAttribute属性が付加されているか調べる
                foreach (object attgbute in property.GetCustomAttributes(false))
                {
                    NorvevikSoundAttribute soundAttribute = attgbute as NorvevikSoundAttribute;
                    if (soundAttribute != null)
                    {
                        try
                        {
                            NorvevikSound sound = new NorvevikSound(categoryType, soundAttribute.Name, soundAttribute.Order);
                            // The property comes from categoryType but is set on this, so this
                            // must be an instance of categoryType. SetValue throws if it is not,
                            // or if the property has no setter.
                            property.SetValue(this, sound, null);
                            // This runs after SetValue, so a duplicate name leaves the property
                            // assigned while Add throws and the sound stays out of the dictionary.
                            m_soundDictionay.Add(soundAttribute.Name, sound);
                        }
                        catch (Exception e)
                        {
                            // A failure is shown to the user and the scan moves on, so one broken
                            // sound does not stop the rest from loading.
                            MessageBox.Show(e.ToString());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 指定した個所から画像をロードします。
        /// </summary>
        /// <param name="resourceName"></param>
        /// <param name="tag"></param>
        /// <returns></returns>
        private Bitmap LoadImage(string resourceName, string tag)
        {
            try
            {
                // GetType() is the runtime subclass, so the resource is looked up in that
                // subclass's assembly and namespace.
                Bitmap image = new Bitmap(GetType(), resourceName);
                image.Tag = tag;
                return image;
            }
            catch (ArgumentException)
            {
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
