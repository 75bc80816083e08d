/*
 * Binds a MAPI schema name to a value type T and sends every read, write and delete through an
 * IMAPIPropertyAccessor. It passes itself as the description, so the accessor finds the schema
 * name in Namespace. Reads convert the raw value with Convert.ChangeType. TryGetValue turns any
 * exception from the accessor or the conversion into false.
 */
using System;

namespace caltevia.Common.MAPI
{
    /// <summary>
    /// A MAPI property whose raw value is converted to T.
    /// </summary>
    public class PropertyDescription<T> : IPropertyDescription
    {
        public PropertyDescription(string @namespace)
        {
            Namespace = @namespace;
        }

        public string Namespace { get; private set; }

        public T GetValue(IMAPIPropertyAccessor accessor)
        {
            // A null raw value gives null for a reference type T but throws for a value type such
            // as bool, which TryGetValue reports as false.
            return (T)Convert.ChangeType(accessor.GetValue(this), typeof(T));
        }

        /// <summary>
        /// False and default(T) when the read or the conversion fails.
        /// </summary>
        public bool TryGetValue(IMAPIPropertyAccessor accessor, out T value)
        {
            try
            {
                value = GetValue(accessor);
                return true;
            }
            catch
            {
                value = default(T);
                return false;
            }
        }

        public void SetValue(IMAPIPropertyAccessor accessor, T value)
        {
            accessor.SetValue(this, value);
        }

        public bool TryDelete(IMAPIPropertyAccessor accessor)
        {
            return accessor.TryDeleteProperty(this);
        }
    }

    public static class PropertyDescription
    {
        public class Bool : PropertyDescription<bool>
        {
            public Bool(string @namespace)
                : base(@namespace)
            {
            }
        }
    }
}
