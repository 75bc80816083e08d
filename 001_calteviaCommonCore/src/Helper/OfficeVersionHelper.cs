/*
 * Maps an Office version string or major version number to an OfficeVersion value. When no member
 * matches, it falls back to Older for 9 and below, Newer for 16 and above, and Unknown otherwise.
 */
using System;
using System.Runtime.CompilerServices;

namespace caltevia.Common.Core.Helper
{
    public static class OfficeVersionHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static OfficeVersion GetOfficeVersionFromVersionString(string version)
        {
            // Only strings containing a dot are parsed, so "16" alone gives Unknown. A dotted
            // string that Version.Parse rejects throws a FormatException.
            if (version.Contains("."))
                return OfficeVersionHelper.GetOfficeVersionFromMajorVersionNumber(Version.Parse(version).Major);
            else
                return OfficeVersion.Unknown;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static OfficeVersion GetOfficeVersionFromMajorVersionNumber(int majorVersion)
        {
            if (Enum.IsDefined(typeof(OfficeVersion), (object)majorVersion))
                return (OfficeVersion)Enum.ToObject(typeof(OfficeVersion), majorVersion);
            if (majorVersion <= 9)
                return OfficeVersion.Older;
            // An undefined number from 10 to 15 falls through both checks and gives Unknown.
            return majorVersion >= 16 ? OfficeVersion.Newer : OfficeVersion.Unknown;
        }
    }
}
