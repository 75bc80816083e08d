/*
 * Declares the OLE window interface so that a COM object can be asked for its native window
 * handle.
 */
using System;

using System.Runtime.InteropServices;

namespace caltevia.Common.Outlook.Internal
{
    [ComImport(), Guid("00000114-0000-0000-C000-000000000046"),
    InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IOleWindow
    {
        /// <summary>
        /// Keep these methods in this order, because COM calls them by vtable slot after IUnknown's
        /// three methods.
        /// </summary>
        void GetWindow(out IntPtr phwnd);
        void ContextSensitiveHelp([In, MarshalAs(UnmanagedType.Bool)] bool fEnterMode);
    }
}
