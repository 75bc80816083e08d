/*
 * Adds a value to a two-level dictionary, creating the inner dictionary for an outer key the first
 * time that key is used.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace caltevia.Common.Core.Helper
{
    public static class DictionaryExtensions
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Add<TDictInner, TKey1, TKey2, TValue>(
            this Dictionary<TKey1, TDictInner> dictOuter, TKey1 key1, TKey2 key2, TValue value)
            where TDictInner : Dictionary<TKey2, TValue>, new()
        {
            TDictInner tdictInner;
            if (!dictOuter.TryGetValue(key1, out tdictInner))
            {
                tdictInner = new TDictInner();
                dictOuter.Add(key1, tdictInner);
            }
            // Example: Add("a", 1, "x") on an empty outer dictionary creates the inner one for
            // "a". Adding key 1 under "a" again throws, as Dictionary.Add does for a duplicate
            // key.
            tdictInner.Add(key2, value);
        }
    }
}
