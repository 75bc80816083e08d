using System.Collections.Generic;
using System.Collections;
using System;
using System.IO;
using System.Runtime.CompilerServices;
using NativeInterop;

namespace caltevia.Common.Core.Helper
{
    /// <summary>
    /// Provides a natural comparer for IEnumerable object collections.
    /// </summary>
    public class NaturalComparer<T> : IComparer
    {
        private readonly Func<T, string> _sortMemberFunc;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NaturalComparer(Func<T, string> sortMemberFunc = null) {
            // Without a selector, the ToString of each item is compared; an item whose ToString
            // returns null is passed to the native compare as null.
            _sortMemberFunc = sortMemberFunc ?? (o => o.ToString());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int Compare(object x, object y) {
            // Nulls sort before every non-null value, and two nulls are equal.
            if (x == null) {
                return (y == null) ? 0 : -1;
            }
            
            if (y == null) {
                return 1;
            }

            // The casts throw InvalidCastException when an argument is not a T, unlike the base
            // class, which treats it as null.
            return ShlwapiNative.StrCmpLogicalW(_sortMemberFunc((T)x), _sortMemberFunc((T)y));
        }
    }

    /// <summary>
    /// FOR INTERNAL USE ONLY
    /// </summary>
    /// <typeparam name="T">Comparable Objekt.</typeparam>
    public abstract class NaturalComparerBase<T> : IComparer where T : class {
        protected abstract int CompareInternal(T x, T y);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int Compare(object x, object y) {
            // An object that is not a T becomes null here, so it sorts like null instead of
            // throwing.
            T t1 = x as T;
            T t2 = y as T;
            if (t1 == null) {
                return t2 == null ? 0 : -1;
            }
            
            if (t2 == null) {
                return 1;
            }

            return CompareInternal(t1, t2);
        }

        /// <summary>
        /// Compares two Objects as strings, whereas it compares numbers within the Strings 
        /// to numbers - so ImageFileName2.jpg comes before ImageFileName10.jpg
        /// 
        /// Wrapped the native API StrCmpLogicalW function so that it handles
        /// corner cases like null values/not an integers
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected int NativeCompareNatural(string x, string y) {
            // Digit runs compare by numeric value and case is ignored, so "file2" sorts before
            // "file10".
            return ShlwapiNative.StrCmpLogicalW(x, y);
        }
    }

    /// <summary>
    /// Compares two objects as strings, whereas it compares numbers 
    /// within the strings to numbers - so ImageFileName2.jpg comes before ImageFileName10.jpg.
    /// </summary>
    public sealed class NaturalStringComparer : IComparer<string>
    {
        /// <summary>
        /// Compares two objects as strings, whereas it compares numbers 
        /// within the strings to numbers - so ImageFileName2.jpg comes before ImageFileName10.jpg
        /// </summary>
        /// <param name="a">1. object to compare</param>
        /// <param name="b">2. object to compare</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int Compare(string a, string b) {
            // Nulls are passed straight to the native compare, with no handling here.
            return ShlwapiNative.StrCmpLogicalW(a, b);
        }
    }

    /// <summary>
    /// Compares two FileInfo instances with regards to their Names. 
    /// This uses the same logic as FileInfo.CompareTo(), except that it does
    /// a natural string compare on the Name property.
    /// </summary>
    public sealed class NaturalFileInfoNameComparer : IComparer<FileInfo>
    {

        /// <summary>
        /// Compares two FileInfo instances based on name.
        /// </summary>
        /// <param name="a">1st FileInfo - name is retrieved via the Name property</param>
        /// <param name="b">2nd FileInfo - name is retrieved via the Name property</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int Compare(FileInfo a, FileInfo b) {
            // Unlike FileInfo.CompareTo, a null FileInfo throws a NullReferenceException here;
            // only Name is compared, so equal names in different folders count as equal.
            return ShlwapiNative.StrCmpLogicalW(a.Name, b.Name);
        }
    }
}
