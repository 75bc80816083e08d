/*
 * Replaces each occurrence of a substring under a chosen StringComparison. It copies the text
 * between matches, and each replacement, into a StringBuilder.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;

namespace caltevia.Common.Core.Helper
{
    public static class StringExtensions
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string Replace(this string source, string oldValue, string newValue, StringComparison comparison)
        {
            // An empty oldValue would match at every index without the search advancing, so the
            // source is returned unchanged instead.
            if (oldValue == string.Empty)
                return source;
            StringBuilder stringBuilder = new StringBuilder();
            int startIndex = 0;
            for (int index = source.IndexOf(oldValue, comparison); index != -1; index = source.IndexOf(oldValue, index, comparison))
            {
                stringBuilder.Append(source.Substring(startIndex, index - startIndex));
                stringBuilder.Append(newValue);
                // Searching resumes after the match, so matches never overlap. Example: "aXbx"
                // with "x", "-" and OrdinalIgnoreCase matches at 1 and 3 and gives "a-b-".
                index += oldValue.Length;
                startIndex = index;
            }
            stringBuilder.Append(source.Substring(startIndex));
            return stringBuilder.ToString();
        }
    }
}
