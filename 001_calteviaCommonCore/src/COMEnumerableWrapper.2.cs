/*
 * Wraps a COM collection as a typed, disposable sequence: the constructor rejects non-COM objects
 * and takes one enumerator up front, GetEnumerator casts each item to T and resets that enumerator
 * after a full pass, and Dispose releases the collection (when asked) and the enumerator's
 * underlying COM object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace caltevia.Common.Core
{
    public class COMEnumerableWrapper<T> : IDisposable, IEnumerable<T>
    {
        private readonly bool releaseComEnumerableOnDispose;
        /// <summary>
        /// One cursor shared by every enumeration of this wrapper, so nested or concurrent loops
        /// advance the same position.
        /// </summary>
        private readonly IEnumerator enumerator;
        private readonly object comEnumerable;
        private bool alreadyDisposed = false;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public COMEnumerableWrapper(IEnumerable comEnumerable, bool releaseComEnumerableOnDispose = true)
        {
            if (!Marshal.IsComObject(comEnumerable))
            {
                throw new ArgumentException("Wrapping COM Enumerator Wrapper");
            }

            this.enumerator = comEnumerable.GetEnumerator();
            this.releaseComEnumerableOnDispose = releaseComEnumerableOnDispose;

            // The collection is kept only when it must be released, which is why Dispose checks it
            // for null.
            if (releaseComEnumerableOnDispose)
                this.comEnumerable = comEnumerable;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerator<T> GetEnumerator()
        {
            while (enumerator.MoveNext())
            {
                // An item that is not a T makes the cast throw InvalidCastException.
                yield return (T)enumerator.Current;
            }

            // Reset runs only when the loop reaches the end; stopping early leaves the cursor
            // where it stopped, so the next pass starts from there.
            enumerator.Reset();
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
            if (!alreadyDisposed)
            {
                if (releaseComEnumerableOnDispose && comEnumerable != null)
                {
                    Marshal.ReleaseComObject(comEnumerable);
                }

                // The cast throws InvalidCastException if the enumerator does not implement
                // ICustomAdapter.
                ICustomAdapter adapter = ((ICustomAdapter)enumerator);
                Marshal.ReleaseComObject(adapter.GetUnderlyingObject());
                alreadyDisposed = true;
            }
        }
    }
}
