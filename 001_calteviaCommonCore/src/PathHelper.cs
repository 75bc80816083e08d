/*
 * Gives the folder of the assembly that calls AssemblyPath, and creates uniquely named folders
 * under the system temp path.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace caltevia.Common.Core
{
    public static class PathHelper
    {
        public static string AssemblyPath
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // GetCallingAssembly reports the caller of this getter, and NoInlining keeps the
                // getter from being inlined, which would change that caller. CodeBase is a URI, so
                // it is parsed to get a local file path.
                return Path.GetDirectoryName(new Uri(Assembly.GetCallingAssembly().CodeBase).LocalPath);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string CreateTempDirectory()
        {
            string directoryName = null;
            // Draws new GUID names, in the hyphenated D format, until one names no existing
            // folder, then creates that folder.
            while (directoryName == null || Directory.Exists(directoryName))
            {
                directoryName = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("D"));
            }
            Directory.CreateDirectory(directoryName);
            return directoryName;
        }
    }
}
