/*
 * Owns a COM application object and releases it on Dispose, optionally asking the application to
 * quit first. Quitting needs both the constructor's closeInstance flag and TryQuitOnDispose to be
 * true; the final release happens either way. After disposal the Instance getter throws
 * ObjectDisposedException.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace caltevia.Common.Core
{
    public class OfficeAppInstanceWrapper<T>
        : IDisposable
        where T : class
    {
        private T _instance;
        private readonly bool _closeInstance;
        private bool _tryQuitOnDispose;
        private bool _disposed;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public OfficeAppInstanceWrapper(T instance, bool closeInstance)
        {
            _instance = instance;
            _closeInstance = closeInstance;
        }

        public T Instance
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (_disposed)
                {
                    throw new ObjectDisposedException("Instance has already been disposed.");
                }

                return _instance;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set
            {
                _instance = value;
            }
        }

        public bool TryQuitOnDispose
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _tryQuitOnDispose;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _tryQuitOnDispose = value;
            }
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
                if (disposing)
                {
                    if (_closeInstance && TryQuitOnDispose)
                    {
                        try
                        {
                            // Quit is called by late binding before the release, because the
                            // wrapper cannot be used afterward. Any failure, such as a missing
                            // Quit method, is ignored so that the release still happens.
                            Instance.GetType().InvokeMember("Quit", System.Reflection.BindingFlags.InvokeMethod, null, Instance, null);
                        }
                        catch { }
                    }

                    // The Instance getter does not throw here because _disposed is still false;
                    // FinalReleaseComObject drops the wrapper's count to zero whatever it was.
                    Marshal.FinalReleaseComObject(Instance);
                    Instance = null;

                    // Forces a garbage collection after the reference is dropped, so other
                    // unreachable wrappers can be collected.
                    GC.Collect();
                }

                // Set on both paths, so a second Dispose does nothing; when disposing is false,
                // nothing is released.
                _disposed = true;
            }
        }
    }
}
