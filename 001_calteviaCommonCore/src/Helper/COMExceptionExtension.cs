/*
 * Reinterprets a COMException's signed ErrorCode bit for bit as uint, so -2147467259 becomes
 * 2147500037.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace caltevia.Common.Core.Helper {
    public static class COMExceptionExtension {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint ErrorCodeUInt(this COMException cex) {
            return unchecked((uint)cex.ErrorCode);
        }
    }
}
