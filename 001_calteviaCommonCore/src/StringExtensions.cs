/*
 * Adds a Replace overload that takes a StringComparison, so matches can be found
 * case-insensitively or culture-aware, building the result in a single StringBuilder.
 */
using System;
using System.Text;
using System.Runtime.CompilerServices;

namespace caltevia.Common.Core
{
    public static class StringExtensions
    {
        /// <summary>
        /// Less GC heavy replacement method. Difference shows up when called a lot.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string Replace(this string source, string oldValue, string newValue, StringComparison comparison)
        {
            // An empty search string would match at every position, so the source is returned
            // unchanged.
            if (oldValue != null && oldValue.Length == 0)
                return source;

            var sb = new StringBuilder();

            int previousIndex = 0;
            int index = source.IndexOf(oldValue, comparison);
            while (index != -1)
            {
                sb.Append(source.Substring(previousIndex, index - previousIndex));
                sb.Append(newValue);
                index += oldValue.Length;
                
                previousIndex = index;
                // The search resumes after each match, so matches never overlap: "aXbx" with "x",
                // "-" and OrdinalIgnoreCase gives "a-b-", and "aaa" with "aa" replaces only the
                // first pair, giving "-a".
                index = source.IndexOf(oldValue, index, comparison);
            }
            sb.Append(source.Substring(previousIndex));

            return sb.ToString();
        }
    }
}
