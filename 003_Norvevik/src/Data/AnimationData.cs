/*
 * Turns a set of animation parameters and a sound name into one animation. The total length is the
 * latest frame that any parameter reaches. The image and its start point come from embedded
 * resources found by name next to the given type. The start point places the _Anime image so that
 * its bottom-right corner meets the bottom-right corner of the _Position image.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Norvevik.Data.AnimationParameters;
using System.Drawing;

namespace Norvevik.Data
{
    public class AnimationData
    {
        /// <summary>
        /// 合計のフレーム数
        /// </summary>
        private int m_totalNumberOfFrames;
        public int TotalNumberOfFrames { get { return m_totalNumberOfFrames; } }
        /// <summary>
        /// アニメーションのパラメータリスト
        /// </summary>
        private List<AnimationParameter> m_parameterList;
        /// <summary>
        /// Returns the list built in the constructor itself, not a copy.
        /// </summary>
        public List<AnimationParameter> ParameterList { get { return m_parameterList; } }
        /// <summary>
        /// アニメーションに使用する画像
        /// </summary>
        private Image m_animeImage;
        public Image AnimeImage { get { return m_animeImage; } }
        /// <summary>
        /// アニメーションを表示する初期座標
        /// </summary>
        private Point m_animeInitLocation;
        public Point InitialLocation { get { return m_animeInitLocation; } }

        /// <summary>
        /// 指定されたパラメータからアニメーションデータを作成します。
        /// </summary>
        /// <param name="type"></param>
        /// <param name="soundName"></param>
        /// <param name="parameters"></param>
        public AnimationData(Type type, string soundName, params AnimationParameter[] parameters)
        {
            int maxFrame = 0;
            foreach (AnimationParameter param in parameters)
            {
                // Each parameter ends at its offset plus its own length. For example, a parameter
                // with offset 10 and 18 frames ends at 28, and one with offset 5 and 20 frames
                // ends at 25, so the total is 28. With no parameters the total stays 0.
                int length = param.NumberOfFrames + param.OffsetFrmaes;
                if (maxFrame < length)
                {
                    maxFrame = length;
                }
            }
            m_totalNumberOfFrames = maxFrame;
            m_parameterList = parameters.ToList<AnimationParameter>();

            Size imageSize = new Size();
            m_animeImage = null;
            m_animeInitLocation = new Point();
            foreach (string str in type.Assembly.GetManifestResourceNames())
            {
                // Resources are matched by substring, so if several names match, the last one in
                // the resource list wins. The _Position bitmap is loaded only to read its size.
                if (str.Contains(soundName + "_Anime"))
                {
                    // Stripping the namespace turns Ns.Resources.X_Anime.png into
                    // Resources.X_Anime.png, which Bitmap(Type, string) prefixes with the type's
                    // namespace again.
                    m_animeImage = new Bitmap(type, str.Replace(type.Namespace + ".", ""));
                }
                else if (str.Contains(soundName + "_Position"))
                {
                    imageSize = new Bitmap(type, str.Replace(type.Namespace + ".", "")).Size;
                }
            }
            if (m_animeImage != null)
            {
                // A 640x480 _Position image and a 100x50 _Anime image give (540, 430). Without a
                // _Position resource the size stays 0x0 and the point becomes (-100, -50). Without
                // an _Anime image the point stays (0, 0).
                m_animeInitLocation = new Point(imageSize.Width - m_animeImage.Width, imageSize.Height - m_animeImage.Height);
            }

        }


    }
}
