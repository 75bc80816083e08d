/*
 * Releases COM runtime callable wrappers, either one at a time through static methods or in bulk
 * from an instance that collects objects and releases them on Release, FinalRelease or Dispose.
 * Instance release pops a stack, so objects go back in the reverse of the order they were added.
 * Release failures are not thrown: they are passed to the static ErrorOccured event, and the
 * static release methods return -1 for them. The PassThroughAction overloads create a COM object
 * through a factory, run functions on it, and release it in a finally block whatever those
 * functions do.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using caltevia.Common.Core.EventArgs;

namespace caltevia.Common.Core
{
    public class COMHelper : IDisposable
    {
        /// <summary>
        /// Holds the collected objects, last in first out: adding A and then B releases B first and
        /// A second.
        /// </summary>
        private readonly Stack<object> _comObjects;

        /// <summary>
        /// Static, so one handler hears about failures from every instance and from the static
        /// helpers alike; ProcessError always raises it with a null sender.
        /// </summary>
        public static event EventHandler<ExceptionEventArgs>? ErrorOccured;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Add(object comObject)
        {
            // Null arguments are dropped here, so the release loop never sees them.
            if (comObject != null)
            {
                _comObjects.Push(comObject);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int FinalRelease()
        {
            return InternalRelease(true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int FinalReleaseComObject(object comObject)
        {
            return InternalReleaseComObject(comObject, true);
        }

        /// <summary>
        /// Obtains an IUnknown pointer and a wrapper for it, then undoes both in the finally block.
        /// The value returned comes from the last release that ran. When a wrapper was obtained,
        /// that is the count ReleaseComObject reports; otherwise it is the count Marshal.Release
        /// returns for the interface pointer.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetReferenceCount(object comObject)
        {
            var t = 0;

            var iunknownForObject = IntPtr.Zero;
            object? obj = null;

            try
            {
                iunknownForObject = Marshal.GetIUnknownForObject(comObject);
                obj = Marshal.GetObjectForIUnknown(iunknownForObject);
            }
            finally
            {
                t = Marshal.Release(iunknownForObject);
                if (obj != null)
                {
                    t = Marshal.ReleaseComObject(obj);
                }
            }

            return t;
        }

        /// <summary>
        /// Decrements each collected wrapper's count by one, where FinalRelease sets each count to
        /// zero; both calls leave the stack empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerNonUserCode]
        public int Release()
        {
            return InternalRelease(false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int ReleaseComObject(object comObject)
        {
            return InternalReleaseComObject(comObject, false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ProcessError(System.Exception? ex)
        {
            ErrorOccured?.Invoke(null, new ExceptionEventArgs(ex));
        }

        /// <summary>
        /// Returns the new wrapper count from the Marshal call, 0 for null input, and -1 when the
        /// call throws, after passing the exception to ErrorOccured.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerNonUserCode]
        private static int InternalReleaseComObject(object? comObject, bool finalRelease)
        {
            if (comObject == null)
            {
                return 0;
            }
            try
            {
                if (finalRelease)
                {
                    return Marshal.FinalReleaseComObject(comObject);
                }
                return Marshal.ReleaseComObject(comObject);
            }
            catch (System.Exception ex)
            {
                ProcessError(ex);
            }

            return -1;
        }

        /// <summary>
        /// Returns the number of objects on the stack at entry, less one for each exception caught
        /// in the loop; with three objects and no failure it returns 3. The stack is empty
        /// afterward, so a second call returns 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [DebuggerNonUserCode]
        private int InternalRelease(bool finalRelease)
        {
            var numberOfObjects = _comObjects.Count;

            while (_comObjects.Count > 0)
            {
                try
                {
                    object comObject = _comObjects.Pop();
                    if (finalRelease)
                    {
                        FinalReleaseComObject(comObject);
                    }
                    else
                    {
                        ReleaseComObject(comObject);
                    }
                }
                catch (System.Exception ex)
                {
                    numberOfObjects--;
                    ProcessError(ex);
                }
            }

            return numberOfObjects;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("Use FinalReleaseComObject instead.")]
        public static int FinalReleaseCOMObj(object comObject)
        {
            return FinalReleaseComObject(comObject);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("Use ReleaseComObject() instead.")]
        public static int ReleaseCOMObj(object? comObject)
        {
            return ReleaseComObject(comObject!);
        }

        /// <summary>
        /// Only the object made by factory is released, and only if it is a COM object. The value
        /// returned by func goes to the caller unreleased, so func must not return that same object
        /// for later use.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T1 PassThroughAction<T, T1>(Func<T> factory, Func<T, T1> func)
            where T : class
        {
            T? comObject = default;
            try
            {
                comObject = factory();
                return func(comObject);
            }
            finally
            {
                if (comObject != null && Marshal.IsComObject(comObject))
                {
                    Marshal.ReleaseComObject(comObject);
                }
            }
        }

        /// <summary>
        /// Releases the factory's object and then the intermediate result of func1, each only if it
        /// is a COM object; the final result of func2 is left to the caller. If func1 throws, only
        /// the first object is released.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T2 PassThroughAction<T, T1, T2>(Func<T> factory, Func<T, T1> func1, Func<T1, T2> func2)
            where T : class
            where T1 : class
        {
            T? comObject = default;
            T1? comObject1 = default;
            try
            {
                comObject = factory();
                comObject1 = func1(comObject);
                return func2(comObject1);
            }
            finally
            {
                if (comObject != null && Marshal.IsComObject(comObject))
                {
                    Marshal.ReleaseComObject(comObject);
                }
                if (comObject1 != null && Marshal.IsComObject(comObject1))
                {
                    Marshal.ReleaseComObject(comObject1);
                }
            }
        }

        /// <summary>
        /// Disposing uses Release, not FinalRelease, so each collected wrapper's count drops by
        /// only one.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            Release();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public COMHelper()
        {
            _comObjects = new Stack<object>();
        }
    }
}
