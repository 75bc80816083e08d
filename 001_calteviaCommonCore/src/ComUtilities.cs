/*
 * Walks up a COM object's Parent chain, read by late binding, until a parent can be cast to T, and
 * returns that parent; it returns null when the chain ends or the lookup fails with the one
 * handled error code.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using caltevia.Common.Core.Helper;

namespace caltevia.Common.Core
{
    public static class ComUtilities
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T GetComObjectParent<T>(object comObject)
            where T : class
        {
            object parent;

            // Example: for A whose parent B is not T and whose grandparent C is, B is released in
            // the finally block once its Parent has been read, and C is returned unreleased for
            // the caller. A itself is never released here.
            for (var currentObject = comObject; currentObject != null; currentObject = parent)
            {
                try
                {
                    parent = comObject.GetType().InvokeMember("Parent", BindingFlags.GetProperty, null, currentObject, null);

                    if (parent == null)
                    {
                        return null;
                    }

                    var targetObject = parent as T;

                    if (targetObject != null)
                    {
                        return targetObject;
                    }
                }
                catch (COMException ex)
                {
                    // Only COM error 0x80020006 ends the walk with null; any other COMException
                    // propagates after the finally block runs.
                    if (ex.ErrorCodeUInt() == 0x80020006)
                    {
                        return null;
                    }
                    throw;
                }
                finally
                {
                    if (currentObject != comObject)
                    {
                        Marshal.ReleaseComObject(currentObject);
                    }
                }
            }

            return null;
        }
    }
}
