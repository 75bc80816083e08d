/*
 * Exposes a COM collection as a typed IEnumerable<T> and releases the COM objects behind it on
 * Dispose. The constructor fetches a single enumerator that every enumeration shares, so
 * interleaved enumerations move the same cursor, and a completed pass resets it for the next one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace caltevia.Common.Core
{
    public class ComEnumerableWrapper<T> : IEnumerable<T>, IDisposable
    {
        private readonly bool _disposeOnEnumerable;
        private readonly IEnumerator _enumerator;
        private readonly object _comEnumerable;
        private bool _disposed;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ComEnumerableWrapper(global::System.Collections.IEnumerable comEnumerable, bool releaseComEnumerableOnDispose = true)
        {
            // Non-COM input is rejected with an ArgumentException before any enumerator is taken.
            if (!Marshal.IsComObject(comEnumerable))
            {
                throw new ArgumentException("comEnumerable");
            }

            _enumerator = comEnumerable.GetEnumerator();
            _disposeOnEnumerable = releaseComEnumerableOnDispose;

            // The collection is kept only when it is to be released; otherwise the field stays
            // null and Dispose skips it.
            if (releaseComEnumerableOnDispose)
            {
                _comEnumerable = comEnumerable;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        global::System.Collections.IEnumerator global::System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerator<T> GetEnumerator()
        {
            while (_enumerator.MoveNext())
            {
                // Each item is cast to T, so an element of another type raises
                // InvalidCastException partway through the loop.
                yield return (T)_enumerator.Current;
            }

            // Reached only when MoveNext returns false. A loop left early skips this reset, and
            // the next enumeration continues from where that one stopped.
            _enumerator.Reset();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (_disposeOnEnumerable && _comEnumerable != null)
                {
                    Marshal.ReleaseComObject(_comEnumerable);
                }

                // The enumerator's underlying COM object is released on the first Dispose,
                // whatever the constructor flag; later calls do nothing.
                Marshal.ReleaseComObject(((ICustomAdapter)_enumerator).GetUnderlyingObject());

                _disposed = true;
            }
        }
    }
}
