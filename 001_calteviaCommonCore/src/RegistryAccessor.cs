/*
 * Reads and writes named values under one subkey of a registry hive, always through the 32-bit
 * registry view, so a value written here is read back from the same place on 64-bit Windows. Every
 * getter opens the subkey read-only and converts the stored value to the requested type. On any
 * failure, including a missing subkey or a value that won't convert, a getter returns the caller's
 * default. Every setter creates the subkey when it is absent and lets exceptions propagate. Each
 * call opens and disposes its own key, so nothing stays open between calls.
 */
using System;
using System.Linq;
using Microsoft.Win32;
using System.Runtime.CompilerServices;

namespace caltevia.Common.Core
{
    public class RegistryAccessor
    {
        /// <summary>
        /// Subkey path relative to the hive root, used unchanged for both reads and writes.
        /// </summary>
        private readonly string path;
        private readonly RegistryHive hive;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public RegistryAccessor(RegistryHive hive, string subkeyPath)
        {
            this.hive = hive;
            this.path = subkeyPath;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Microsoft.Win32.RegistryKey openReadOnlyKey()
        {
            // OpenSubKey returns null when the path does not exist; the getters then throw a
            // NullReferenceException inside their try block and fall back to the default.
            using (var baseKey = Microsoft.Win32.RegistryKey.OpenBaseKey(hive, RegistryView.Registry32))
            {
                return baseKey.OpenSubKey(path);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Microsoft.Win32.RegistryKey openOrCreateKey()
        {
            using (var baseKey = Microsoft.Win32.RegistryKey.OpenBaseKey(hive, RegistryView.Registry32))
            {
                // CreateSubKey opens the key for writing, first creating it and any missing parent
                // keys.
                return baseKey.CreateSubKey(path);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetStringValue(string name, string defaultValue)
        {
            try
            {
                using (var subkey = openReadOnlyKey())
                {
                    // GetValue yields defaultValue when the name is absent, so that case returns
                    // the default without an exception; a null default comes back as an empty
                    // string through Convert.ToString.
                    return Convert.ToString(subkey.GetValue(name, defaultValue));
                }
            }
            catch
            {
                return defaultValue;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetIntValue(string name, int defaultValue)
        {
            try
            {
                using (var subkey = openReadOnlyKey())
                {
                    // A DWord value comes back as an int, and a string value such as "42" is
                    // parsed by Convert.ToInt32, while "abc" throws and lands in the catch.
                    return Convert.ToInt32(subkey.GetValue(name, defaultValue));
                }
            }
            catch
            {
                return defaultValue;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public long GetIntValue(string name, long defaultValue)
        {
            try
            {
                using (var subkey = openReadOnlyKey())
                {
                    // This overload is chosen by a long default and reads QWord values, widening
                    // smaller numbers or numeric strings to long.
                    return Convert.ToInt64(subkey.GetValue(name, defaultValue));
                }
            }
            catch
            {
                return defaultValue;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetBoolValue(string name, bool defaultValue)
        {
            try
            {
                using (var subkey = openReadOnlyKey())
                {
                    // Booleans are stored as DWord 0 or 1, so any nonzero number counts as true;
                    // when the value is missing, the bool default passes through Convert.ToInt32
                    // as 1 or 0 and comes back unchanged.
                    return Convert.ToInt32(subkey.GetValue(name, defaultValue)) != 0;
                }
            }
            catch
            {
                return defaultValue;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public double GetDoubleValue(string name, double defaultValue)
        {
            try
            {
                using (var subkey = openReadOnlyKey())
                {
                    // Doubles are stored as invariant-culture strings, so "2.5" parses as 2.5 even
                    // where the current culture uses a comma as the decimal separator.
                    return Convert.ToDouble(subkey.GetValue(name, defaultValue), System.Globalization.CultureInfo.InvariantCulture);
                }
            }
            catch
            {
                return defaultValue;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetValue(string name, string value)
        {
            using (var subkey = openOrCreateKey())
            {
                subkey.SetValue(name, value, RegistryValueKind.String);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetValue(string name, int value)
        {
            using (var subkey = openOrCreateKey())
            {
                subkey.SetValue(name, value, RegistryValueKind.DWord);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetValue(string name, long value)
        {
            using (var subkey = openOrCreateKey())
            {
                subkey.SetValue(name, value, RegistryValueKind.QWord);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetValue(string name, bool value)
        {
            using (var subkey = openOrCreateKey())
            {
                // true is written as DWord 1 and false as 0, matching the nonzero test in
                // GetBoolValue.
                subkey.SetValue(name, value ? 1 : 0, RegistryValueKind.DWord);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetValue(string name, double value)
        {
            using (var subkey = openOrCreateKey())
            {
                // Stored as invariant-culture text rather than a binary type, e.g. 0.1 becomes
                // "0.1", which GetDoubleValue parses back.
                subkey.SetValue(name, value.ToString(System.Globalization.CultureInfo.InvariantCulture), RegistryValueKind.String);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ExistsValue(string name)
        {
            try
            {
                using (var subkey = openReadOnlyKey())
                {
                    // Registry value names are not case-sensitive, so neither is the comparison.
                    return subkey.GetValueNames().Contains(name, StringComparer.OrdinalIgnoreCase);
                }
            }
            catch
            {
                // A missing subkey makes GetValueNames throw on the null key, which ends here as
                // false.
                return false;
            }
        }
    }
}
