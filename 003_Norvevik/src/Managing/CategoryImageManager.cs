/*
 * Builds the list of normal images to draw from the inherited image dictionary, one per entry in
 * the dictionary's enumeration order. When it is called for loading, it also selects the first
 * entry's key and its illustration.
 */
using System;
using System.Linq;

using Norvevik.Data;

namespace Norvevik.Managing
{
    public class CategoryImageManager : ImageManager
    {
        #region Public functions

        public CategoryImageManager()
        {
            m_currentHoverName = System.String.Empty;
        }

        /// <summary>
        /// Reset all ordered image lists
        /// </summary>
        /// <param name="isCallByLoadEvent">Is asking this method by LoadingForm using</param>
        public void SetCurrentDrawNormalImages(bool isCallByLoadEvent)
        {
            if (isCallByLoadEvent)
            {
                // First throws if the dictionary is empty, so images must be loaded before this
                // loading call.
                m_currentSelectName = m_imageDictionary.Keys.First();
                m_currentDrawIllust = m_imageDictionary.First().Value.Illust;
            }
           
            m_currentDrawNormalImageList.Clear();

            foreach (NorvevikImages images in m_imageDictionary.Values)
            {
                m_currentDrawNormalImageList.Add(images.Normal);
            }
        }
        #endregion
    }
}
