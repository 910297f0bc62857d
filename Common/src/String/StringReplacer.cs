using System;

namespace Common.String
{
    /// <summary>
    /// Cannot perform multiple replacements. For ex. when we want to replace A and B with different string.
    /// In that case we need to use something like regex.
    /// </summary>
    public class StringReplacer
    {
        /// <summary>
        /// The start and end markers stay and only the text between them is replaced. Example:
        /// ("x=1;", "x=", ";", "2") gives "x=2;". Without start, the text is returned unchanged.
        /// </summary>
        public string ReplaceStringBetween(string text, string start, string end, string to, bool allowEndToNotExistInText = true)
        {
            string result = text;
            int indexOfStart = text.IndexOf(start, StringComparison.Ordinal);
            if (indexOfStart >= 0)
            {
                int indexOfEnd = text.IndexOf(end, indexOfStart + start.Length, StringComparison.Ordinal);
                if (indexOfEnd >= 0)
                {
                    result = ReplaceAt(text, indexOfStart + start.Length, indexOfEnd - (indexOfStart + start.Length), to);
                }
                else if (indexOfEnd == (-1) && allowEndToNotExistInText)
                {
                    result = ReplaceAt(text, indexOfStart + start.Length, to);
                }
            }

            return result;
        }

        /// <summary>
        /// The length is cut to the end of the text, so a length running past the end removes only
        /// the tail.
        /// </summary>
        public string ReplaceAt(string text, int index, int length, string to)
        {
            return text.Remove(index, Math.Min(length, text.Length - index)).Insert(index, to);
        }

        /// <summary>
        /// Everything from index to the end is replaced.
        /// </summary>
        public string ReplaceAt(string text, int index, string to)
        {
            return text.Remove(index).Insert(index, to);
        }
    }
}
