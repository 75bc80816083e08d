/*
 * Gets the native window handle of an Outlook explorer. It takes the object's IUnknown pointer and
 * queries it for IOleWindow. It then wraps that pointer in the managed IOleWindow interface and
 * calls GetWindow. The IUnknown is released right after the query, and the IOleWindow pointer is
 * released in a finally block once GetWindow has run.
 */
using System;
using System.Runtime.InteropServices;
using caltevia.Common.Core;
using caltevia.Common.Outlook.Internal;

namespace caltevia.Common.Outlook.Extensions
{
    using Outlook = Microsoft.Office.Interop.Outlook;

    public static class ExplorerExtensions
    {
        public static IntPtr GetWindowHandle(this Outlook._Explorer explorer)
        {
            //IOleWindow see: http://msdn.microsoft.com/en-us/library/windows/desktop/ms705662%28v=vs.85%29.aspx
            Guid oleWindowGuid = new Guid("00000114-0000-0000-C000-000000000046");
            IntPtr unknown = Marshal.GetIUnknownForObject(explorer);
            IntPtr ptr2;
            Marshal.QueryInterface(unknown, ref oleWindowGuid, out ptr2);
            // Releases the reference GetIUnknownForObject took; ptr2 holds its own.
            Marshal.Release(unknown);
            IOleWindow window = (IOleWindow)Marshal.GetTypedObjectForIUnknown(ptr2, typeof(IOleWindow));
            if (window == null)
            {
                throw new ArgumentException("The given explorer object is not an IOleWindow.");
            }

            IntPtr handle;
            try
            {
                // A failing GetWindow is rethrown as a COMException that keeps the original error
                // as its inner exception.
                window.GetWindow(out handle);
            }
            catch (Exception exception)
            {
                throw new System.Runtime.InteropServices.COMException("The GetWindow method of the IOleWindow failed.", exception);
            }
            finally
            {
                // This runs whether GetWindow succeeded or threw, so the queried pointer is
                // released on both paths.
                Marshal.Release(ptr2);
            }

            return handle;
        }

    }
}
