using Microsoft.Win32.SafeHandles;

namespace MobileEmb;

/// <summary>
/// Holds a native pointer; the base class treats 0 and -1 as invalid.
/// </summary>
internal class MyMobileEmbSafeHandle : SafeHandleZeroOrMinusOneIsInvalid
{
    public MyMobileEmbSafeHandle() : base(true) { }

    public nint Ptr => handle;

    protected override bool ReleaseHandle()
    {
        return true;
    }
}
