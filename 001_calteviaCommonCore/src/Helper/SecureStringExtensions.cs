/*
 * Converts between SecureString and ordinary strings. Converting to a plain string copies the
 * secret into an unmanaged buffer and builds a managed string from it. The buffer is then zeroed
 * and freed in finally, whether or not building the string succeeded. The returned string itself
 * stays in ordinary managed memory.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

namespace caltevia.Common.Core.Helper
{
    public static class SecureStringExtensions
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ConvertToUnsecureString(this SecureString secureString)
        {
            if (secureString == null)
                throw new ArgumentNullException(nameof(secureString));
            IntPtr num = IntPtr.Zero;
            try
            {
                num = Marshal.SecureStringToGlobalAllocUnicode(secureString);
                return Marshal.PtrToStringUni(num);
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(num);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static SecureString ConvertToSecureString(this string unsecureString)
        {
            if (unsecureString == null)
                throw new ArgumentNullException(nameof(unsecureString));
            SecureString secureString = new SecureString();
            foreach (char ch in unsecureString)
                secureString.AppendChar(ch);
            // Making it read-only stops holders from appending to or clearing it. An empty input
            // gives an empty SecureString.
            secureString.MakeReadOnly();
            return secureString;
        }
    }
}
