/*
 * Adapts an Outlook PropertyAccessor to IMAPIPropertyAccessor. Reads, writes and deletes go to the
 * wrapped accessor, using each property description's Namespace as the schema name. When
 * releaseOnDispose is true, disposing releases the wrapped COM object with
 * Marshal.ReleaseComObject, and the accessor cannot be used through that reference afterwards.
 */
using System;
using caltevia.Common.MAPI;

namespace caltevia.Common.Outlook.MAPI
{
    using Outlook = Microsoft.Office.Interop.Outlook;

    public class OutlookMAPIPropertyAccessor : IDisposable, IMAPIPropertyAccessor
    {
        readonly Outlook.PropertyAccessor _olPropertyAccessor;
        readonly bool _releaseOnDispose;
        bool _disposed;

        public OutlookMAPIPropertyAccessor(Outlook.PropertyAccessor olPropertyAccessor,
                                           bool releaseOnDispose = true)
        {
            _olPropertyAccessor = olPropertyAccessor;
            _releaseOnDispose = releaseOnDispose;
        }

        public object GetValue(IPropertyDescription propertyDescription)
        {
            // GetValue and SetValue let COM exceptions through to the caller; only deletion is
            // wrapped in a catch.
            return _olPropertyAccessor.GetProperty(propertyDescription.Namespace);
        }

        public void SetValue(IPropertyDescription propertyDescription, object value)
        {
            _olPropertyAccessor.SetProperty(propertyDescription.Namespace, value);
        }

        public bool TryDeleteProperty(IPropertyDescription propertyDescription)
        {
            try
            {
                _olPropertyAccessor.DeleteProperty(propertyDescription.Namespace);
                return true;
            }
            catch
            {
                return false;
            }
        }

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
		protected virtual void Dispose(bool disposing)
		{
            // _disposed turns a second Dispose into a no-op, so the COM object is released at most
            // once.
            if (!_disposed)
            {
                // With disposing false, or when ownership was not handed over, nothing is
                // released.
                if (disposing && _olPropertyAccessor != null && _releaseOnDispose)
                {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(_olPropertyAccessor);
                }

                _disposed = true;
            }
		}
	}
}
