/*
 * Extracts substrings from text by ordinal search for markers: the text between two markers, the
 * text after one, splits at the first or last separator, a number of leading or trailing chars,
 * and the list of lines. Missing markers give empty strings instead of exceptions. Null text makes
 * the search methods throw; only the beginning and end helpers accept null, and they return null.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Common.String
{
    public class ExtractorFromString
    {
        /* Between
         */
        public string GetStringBetween(string text, string start, string end, bool allowEndToNotExistInText = true)
        {
            string result = string.Empty;
            int indexOfStart = text.IndexOf(start, StringComparison.Ordinal);
            if (indexOfStart >= 0)
            {
                // The end is searched for only after the start marker, so "a]b[c]d" with "[" and
                // "]" gives "c".
                int indexOfEnd = text.IndexOf(end, indexOfStart + start.Length, StringComparison.Ordinal);
                if (indexOfEnd >= 0)
                {
                    result = text.Substring(indexOfStart + start.Length, indexOfEnd - (indexOfStart + start.Length));
                }
                else if (indexOfEnd == (-1) && allowEndToNotExistInText)
                {
                    // With no end marker, the rest after the start is returned, e.g. "a[bc" gives
                    // "bc". With allowEndToNotExistInText false, the result is empty.
                    result = text.Substring(indexOfStart + start.Length);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns everything after the first separator, e.g. "k=v=w" with "=" gives "v=w"; no
        /// separator gives empty.
        /// </summary>
        public string GetStringAfter(string text, string separator)
        {
            string result = string.Empty;
            int indexOfSeparator = text.IndexOf(separator, StringComparison.Ordinal);
            if (indexOfSeparator >= 0)
            {
                result = text.Substring(indexOfSeparator + separator.Length);
            }

            return result;
        }

        /* Split
         */
        public Tuple<string, string> SplitFirst_RestBeginsWithSeparator(string text, string separator, bool allowSeparatorToNotExistInText = false)
        {
            // E.g. "a,b,c" with "," gives ("a", ",b,c"). Without a separator it gives (text, "")
            // when allowed, otherwise ("", "").
            int indexOfSeparator = text.IndexOf(separator, StringComparison.Ordinal);
            if (indexOfSeparator >= 0)
            {
                string first = text.Substring(0, indexOfSeparator);
                string rest = text.Substring(indexOfSeparator);
                return new Tuple<string, string>(first, rest);
            }
            else if (allowSeparatorToNotExistInText)
            {
                return new Tuple<string, string>(text, string.Empty);
            }
            else
            {
                return new Tuple<string, string>(string.Empty, string.Empty);
            }
        }

        /// <summary>
        /// Like the method above, but the separator is dropped: "a,b,c" gives ("a", "b,c"), and no
        /// separator gives ("", "").
        /// </summary>
        public Tuple<string, string> SplitFirst_RestStartsAfterSeparator(string text, string separator)
        {
            int indexOfSeparator = text.IndexOf(separator, StringComparison.Ordinal);
            if (indexOfSeparator >= 0)
            {
                string first = text.Substring(0, indexOfSeparator);
                string rest = text.Substring(indexOfSeparator + separator.Length);
                return new Tuple<string, string>(first, rest);
            }
            else
            {
                return new Tuple<string, string>(string.Empty, string.Empty);
            }
        }

        /// <summary>
        /// Finds last separator, and sends the text before the separator as first return parameter, and the text after the separator as the second parameter.
        /// If not separator found, then returns empty string two times.
        /// </summary>
        /// 
        public Tuple<string, string> SplitRest_LastStartsAfterSeparator(string text, string separator)
        {
            // Searching from the end splits at the last separator: "a.b.c" with "." gives ("a.b",
            // "c").
            int indexOfSeparator = text.LastIndexOf(separator, StringComparison.Ordinal);
            if (indexOfSeparator >= 0)
            {
                string first = text.Substring(0, indexOfSeparator);
                string rest = text.Substring(indexOfSeparator + separator.Length);
                return new Tuple<string, string>(first, rest);
            }
            else
            {
                return new Tuple<string, string>(string.Empty, string.Empty);
            }
        }

        /// <summary>
        /// Null gives null. "hello" with 3 gives "hel", and a count above the length gives the
        /// whole text. A negative count throws from Substring.
        /// </summary>
        public string GetBeginning_Nothrow(string text, int countOfChars)
        {
            return text?.Substring(0, countOfChars < text.Length ? countOfChars : text.Length);
        }

        /// <summary>
        /// Null gives null. "hello" with 2 gives "lo", a count above the length gives the whole
        /// text, and a negative count throws.
        /// </summary>
        public string GetEnd_Nothrow(string text, int countOfChars)
        {
            if (text != null && countOfChars > text.Length) return text;
            return text?.Substring(text.Length - countOfChars, countOfChars);
        }

        /// <summary>
        /// Splits on \r\n, \n or \r as StringReader does. A final line break adds no empty line, so
        /// "a\r\nb\n" gives ["a", "b"], and "" gives an empty list.
        /// </summary>
        public List<string> GetLines(string text)
        {
            List<string> result = new List<string>();
            using (var reader = new StringReader(text))
            {
                while (true)
                {
                    string line = reader.ReadLine();
                    if (line == null) break;
                    result.Add(line);
                }
            }
            return result;
        }
    }
}
