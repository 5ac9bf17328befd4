/*
 * Declares the entry points of the PHMobileEmb_SharedLib native library. The drawing calls take
 * the object pointer, a packed DrawVector array and its count.
 */
using System.Runtime.InteropServices;

namespace MobileEmb;

internal static class MyMobileEmbWrapper
{
    private const string DllName = "PHMobileEmb_SharedLib";

    /// <summary>
    /// Returns the native object pointer that every other entry point takes first.
    /// </summary>
    [DllImport(DllName, EntryPoint = "CreateMyMobileEmbClass")]
    internal static extern nint CreateMyMobileEmb();

    [DllImport(DllName, EntryPoint = "Add")]
    internal static extern int Add(nint ptr, int a, int b);

    /// <summary>
    /// buffer is marked [Out], so the native writes end up in the managed array, which is sized
    /// from the matching StringCount call.
    /// </summary>
    [DllImport(DllName, EntryPoint = "MyMobileEmbDrawingPesx")]
    internal static extern void GetDrawingPesx(nint ptr, [In] nint drawVectorArray, int drawVectorNum, HOOP_SIZE hoopSize, bool isUsedHoopMask, [Out] byte[] buffer);

    /// <summary>
    /// By default bool marshals as a 4-byte Win32 BOOL.
    /// </summary>
    [DllImport(DllName, EntryPoint = "MyMobileEmbDrawingPesxStringCount")]
    internal static extern int GetDrawingPesxStringCount(nint ptr, [In] nint drawVectorArray, int drawVectorNum, HOOP_SIZE hoopSize, bool isUsedHoopMask);

    [DllImport(DllName, EntryPoint = "MyMobileEmbDrawingDst")]
    internal static extern void GetDrawingDst(nint ptr, [In] nint drawVectorArray, int drawVectorNum, HOOP_SIZE hoopSize, bool isUsedHoopMask, [Out] byte[] buffer);

    [DllImport(DllName, EntryPoint = "MyMobileEmbDrawingDstStringCount")]
    internal static extern int GetDrawingDstStringCount(nint ptr, [In] nint drawVectorArray, int drawVectorNum, HOOP_SIZE hoopSize, bool isUsedHoopMask);

}
