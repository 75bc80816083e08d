/*
 * Wrappers over PropertyAccessor that catch exceptions. Both TryGetProperty overloads read a
 * property by schema name and convert it with Convert.ChangeType, reporting any failure as null or
 * false. TryDeleteProperty reports whether DeleteProperty threw.
 */
using System;

namespace caltevia.Common.Outlook.Extensions
{
    using Outlook = Microsoft.Office.Interop.Outlook;

    public static class PropertyAccessorExtensions
    {
        public static T? TryGetProperty<T>(this Outlook.PropertyAccessor propertyAccessor, string schemaName) where T : struct
        {
            try
            {
                // Every exception is caught, so a missing property, a byte array (not
                // IConvertible), or a null value converted to a value type all give null; an Int32
                // value read as long converts to the widened number.
                return (T)Convert.ChangeType(propertyAccessor.GetProperty(schemaName), typeof(T));
            }
            catch
            {
                return null;
            }
        }

        public static bool TryGetProperty<T>(this Outlook.PropertyAccessor propertyAccessor, string schemaName, out T result) where T : struct
        {
            try
            {
                result = (T)Convert.ChangeType(propertyAccessor.GetProperty(schemaName), typeof(T));
                return true;
            }
            catch
            {
                // On failure result is default(T), for example 0 for int, so callers must check
                // the return value and not the out value.
                result = default(T);
                return false;
            }
        }

        public static bool TryDeleteProperty(this Outlook.PropertyAccessor propertyAccessor, string schemaName)
        {
            try
            {
                propertyAccessor.DeleteProperty(schemaName);
                return true;
            }
            catch
            {
                // Any error from DeleteProperty, whatever its cause, gives false.
                return false;
            }
        }
    }
}
