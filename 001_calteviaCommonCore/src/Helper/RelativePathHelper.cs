using System.IO;
using System.Runtime.CompilerServices;
using System.Text;

namespace caltevia.Common.Core.Helper
{
    public static class RelativePathHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetRelativePath(string fromPath, string toPath)
        {
            StringBuilder stringBuilder = new StringBuilder();
            string directoryName = Path.GetDirectoryName(fromPath);
            char[] separators = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            // Walks up from fromPath's directory, adding one "..\" per level, until that directory
            // holds toPath: toPath starts with its text and goes on with a separator, or the
            // directory already ends with one (a root). For example, from C:\a\b\f.txt to
            // C:\a\bc\g.txt, C:\a\b does not hold it, so one "..\" is added, and C:\a then yields
            // "..\bc\g.txt". A root has no parent: then no directory holds toPath (it is on
            // another drive), and toPath is returned as it is.
            while (!(toPath.StartsWith(directoryName) && (directoryName.TrimEnd(separators).Length < directoryName.Length || toPath.IndexOfAny(separators, directoryName.Length) == directoryName.Length)) && !string.IsNullOrWhiteSpace(directoryName))
            {
                DirectoryInfo parent = Directory.GetParent(directoryName);
                if (parent == null)
                    return toPath;
                directoryName = parent.FullName;
                stringBuilder.Append(".." + (object)Path.DirectorySeparatorChar);
            }
            // Skips the separator after the shared directory unless the directory already ends
            // with one, as a root like "C:\" does.
            int startIndex = directoryName.Length + ((int)directoryName[directoryName.Length - 1] == (int)Path.DirectorySeparatorChar || (int)directoryName[directoryName.Length - 1] == (int)Path.AltDirectorySeparatorChar ? 0 : 1);
            stringBuilder.Append(toPath.Substring(startIndex));
            return stringBuilder.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsRelativePath(string path)
        {
            // A path is rooted if it starts with a backslash or has the volume separator at index
            // 1. Empty or whitespace input is not relative.
            if (!string.IsNullOrWhiteSpace(path) && !path.StartsWith("\\"))
                return path.Length <= 1 || path[1] != Path.VolumeSeparatorChar;
            return false;
        }
    }
}
