/*
 * Builds a sound from resources embedded next to a given type. One pass over the manifest resource
 * names picks the .patch stream and the Normal, Hover, Select and Illust images by substring match
 * on the sound name. After that, an optional static non-public method named after the sound
 * supplies the AnimationData. NorvevikCategory.GetSounds creates one of these for each tagged
 * property.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Reflection;

namespace Norvevik.Data
{
    /// <summary>
    /// 効果音を表します。効果音情報はアセンブリのリソースから取得します。
    /// </summary>
    public class NorvevikSound
    {
        private string m_synth;
        /// <summary>
        /// 効果音に使用するシンセ名を返します。
        /// </summary>
        public string Synth
        {
            get { return m_synth; }
        }

        private Stream m_data;
        /// <summary>
        /// 効果音を生成するストリームを返します。
        /// </summary>
        public System.IO.Stream Data
        {
            get { return m_data; }
        }

        private NorvevikImages m_images;
        /// <summary>
        /// 効果音の画像を返します。
        /// </summary>
        public NorvevikImages Images
        {
            get { return m_images; }
        }

        private string m_name;
        /// <summary>
        /// 効果音の名前を返します。
        /// </summary>
        public string Name
        {
            get { return m_name; }
        }

        private int m_order;
        /// <summary>
        /// カテゴリー内での並び順を返します。
        /// </summary>
        public int Order
        {
            get { return m_order; }
        }

        private AnimationData m_animationData;
        public AnimationData AnimationData { get { return m_animationData; } }

        public NorvevikSound(Type type, string soundName, int order)
        {
            // NorvevikImages型テンポラリ生成
            m_images = new NorvevikImages();
            //  リソースを取り出して自分のフィールドのImageプロパティに値設定
            foreach (string str in type.Assembly.GetManifestResourceNames())
            {
                // This check sits outside the image else-if chain. Because matching uses Contains,
                // a name that holds another sound's name as a substring can pick up that sound's
                // resources, and the last match in the list wins.
                if (str.Contains(soundName + ".patch"))
                {
                    m_data = type.Assembly.GetManifestResourceStream(str.Replace(type.Namespace.ToCharArray() + ".", ""));
                    m_synth = zenroVik.Patch.GetSynthName(m_data);
                }
                // No branch fills Dark, so Images.Dark stays null.
                if (str.Contains(soundName + "_Normal"))
                {
                    // Stripping the namespace turns Ns.Resources.X_Normal.png into
                    // Resources.X_Normal.png, which Bitmap(Type, string) prefixes with the same
                    // namespace again.
                    m_images.Normal = new Bitmap(type, str.Replace(type.Namespace.ToString() + ".", ""));
                    m_images.Normal.Tag = soundName;
                }
                else if (str.Contains(soundName + "_Hover"))
                {
                    m_images.Hover = new Bitmap(type, str.Replace(type.Namespace.ToString() + ".", ""));
                    m_images.Hover.Tag = soundName;
                }
                else if (str.Contains(soundName + "_Select"))
                {
                    m_images.Select = new Bitmap(type, str.Replace(type.Namespace.ToString() + ".", ""));
                    m_images.Select.Tag = soundName;
                }
                else if (str.Contains(soundName + "_Illust"))
                {
                    m_images.Illust = new Bitmap(type, str.Replace(type.Namespace.ToString() + ".", ""));
                    m_images.Illust.Tag = soundName;
                }
            }

            // Animationメソッドを取得する。
            m_animationData = null;
            // For a sound named Boom, this looks for a static non-public method named
            // BoomParameter on type. The method is invoked with no arguments, and the cast throws
            // if it returns anything other than AnimationData.
            MethodInfo methodInfo = type.GetMethod(soundName + "Parameter", BindingFlags.NonPublic | BindingFlags.Static);
            if (methodInfo != null)
            {
                m_animationData = (AnimationData)methodInfo.Invoke(null, null);
            }

            m_name = soundName;
            m_order = order;
        }
    }
}
