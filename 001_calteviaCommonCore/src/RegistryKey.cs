/*
 * Holds a hive and a subkey path and hands out native registry keys in the 32-bit view, opened
 * read-only or opened or created for writing, or deletes the whole subtree. Returned keys belong
 * to the caller, who must dispose them.
 */
using Microsoft.Win32;
using System.Runtime.CompilerServices;

namespace caltevia.Common.Core
{
    public class RegistryKey
    {
        private readonly string path;
        private readonly RegistryHive hive;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public RegistryKey(RegistryHive hive, string path)
        {
            this.hive = hive;
            this.path = path;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Microsoft.Win32.RegistryKey GetNativeKey()
        {
            using (var baseKey = Microsoft.Win32.RegistryKey.OpenBaseKey(hive, RegistryView.Registry32))
            {
                // Returns null when the path does not exist.
                return baseKey.OpenSubKey(path);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Microsoft.Win32.RegistryKey GetOrCreateNativeKey()
        {
            using (var baseKey = Microsoft.Win32.RegistryKey.OpenBaseKey(hive, RegistryView.Registry32))
            {
                return baseKey.CreateSubKey(path);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveNativeKey()
        {
            using (var baseKey = Microsoft.Win32.RegistryKey.OpenBaseKey(hive, RegistryView.Registry32))
            {
                // Removes the key with all its subkeys and values; errors such as a missing path
                // propagate to the caller.
                baseKey.DeleteSubKeyTree(path);
            }
        }
    }
}
