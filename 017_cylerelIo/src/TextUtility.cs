using System.Text;

namespace cylerel.Io
{
    internal static class TextUtility
    {
        /// <summary>
        /// Decomposes the text (NormalizationForm.FormD) and keeps only the characters of code
        /// point 255 or below, so "é" becomes "e" and "Ω" is dropped. Null, empty and white-space
        /// strings are returned unchanged.
        /// </summary>
        public static string Normalize(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return text;
            }
            StringBuilder latin1 = new StringBuilder();
            foreach (char character in text.Normalize(NormalizationForm.FormD))
            {
                if (character <= 255)
                {
                    latin1.Append(character);
                }
            }
            return latin1.ToString();
        }
    }
}
