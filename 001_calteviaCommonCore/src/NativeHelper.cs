/*
 * Declares Office version numbers and a P/Invoke binding to StrCmpLogicalW, which compares strings
 * with digit runs ordered by numeric value.
 */
using System.Runtime.InteropServices;
using System.Security;

namespace caltevia.Common.Core
{
    #region Enums
    public enum OfficeVersion
    {
        /// <summary>
        /// Unknown is zero, so a default-initialised value reads as Unknown.
        /// </summary>
        Unknown = 0,
        Older = 9,
        OfficeXp = 10,
        Office2003 = 11,
        Office2007 = 12,
        Office2010 = 14,
        Office2013 = 15,
        Newer = 16
    }
    #endregion
}

namespace NativeInterop
{
    [SuppressUnmanagedCodeSecurity]
    static class ShlwapiNative
    {
        /// <summary>
        /// CharSet.Unicode matches the wide W entry point, and the result is negative, zero or
        /// positive, like a comparer.
        /// </summary>
        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
        public static extern int StrCmpLogicalW(string x, string y);
    }
}
