/*
 * Replaces each match that IndexOf finds under the given comparison and copies the text between
 * matches; a null newValue removes the matches.
 */
using System.Text;

namespace System
{
    /// <summary>
    /// string.Replace with a StringComparison, which the code calls and .NET Framework 4.8 lacks.
    /// </summary>
    internal static class StringReplacePolyfill
    {
        public static string Replace(this string text, string oldValue, string? newValue, StringComparison comparisonType)
        {
            // An empty oldValue would match at the same index every time without advancing, so the
            // loop would never end.
            if (string.IsNullOrEmpty(oldValue)) throw new ArgumentException("The value to replace is empty.", nameof(oldValue));
            var result = new StringBuilder();
            var start = 0;
            int index;
            while ((index = text.IndexOf(oldValue, start, comparisonType)) >= 0)
            {
                result.Append(text, start, index - start).Append(newValue);
                // Resuming after the whole match keeps matches from overlapping: replacing "aa"
                // with "b" in "aaa" gives "ba".
                start = index + oldValue.Length;
            }
            return result.Append(text, start, text.Length - start).ToString();
        }
    }
}
