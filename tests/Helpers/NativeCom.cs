using System;
using System.Runtime.InteropServices;

namespace caltevia.Common.Tests
{
    [ComImport, Guid("00000000-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IUnknownStub { }

    /// <summary>A native stand-in COM object (stubs/native/comstub.c) behind a real runtime-callable wrapper.</summary>
    public sealed class NativeCom
    {
        [DllImport("comstub")] static extern IntPtr ComStubCreate();
        [DllImport("comstub")] static extern uint ComStubReferenceCount(IntPtr p);
        [DllImport("comstub")] static extern uint ComStubLastRelease(IntPtr p);

        public readonly IntPtr Pointer = ComStubCreate();

        // The cast makes the wrapper hold an interface, so releasing the wrapper calls the native Release.
        public object NewWrapper() => (IUnknownStub)Marshal.GetObjectForIUnknown(Pointer);

        /// <summary>Native count; 1 is the creator's own reference, so 1 means every wrapper let go.</summary>
        public uint Count => ComStubReferenceCount(Pointer);

        public uint LastRelease => ComStubLastRelease(Pointer);
    }
}
