/*
 * Keeps one shared wrapper over a MyMobileEmb object and forwards drawing requests to it. Callers
 * pack DrawVector structs into one unmanaged block, get the output length from the matching
 * StringCount method, then pass that length, the same block and the same arguments to
 * GetDrawingPesx or GetDrawingDst.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace MobileEmb;

public class MobileEmbUtil
{
    private static MobileEmbUtil? mobileEmbUtil;
    private MyMobileEmb myMobileEmb;

    private MobileEmbUtil() { myMobileEmb = new MyMobileEmb(); }

    /// <summary>
    /// Creates the instance on the first call and returns that same object on every later call.
    /// </summary>
    public static MobileEmbUtil Instance()
    {
        if (mobileEmbUtil == null)
            mobileEmbUtil = new MobileEmbUtil();
        return mobileEmbUtil;
    }

    public int TestAdd(int a, int b)
    {
        return myMobileEmb.Add(a, b);
    }

    private void TestDrawingFunc()
    {
        // arraySize is also passed as the vector count, so it must equal the number of structs
        // packed into ptr.
        int arraySize = 2;
        DrawVector[] vecArray = new DrawVector[arraySize];
        vecArray[0] = new DrawVector();
        vecArray[0].points_num = 4;
        // x and y point to unmanaged copies of the points, freed after the native calls.
        vecArray[0].x = Marshal.AllocHGlobal(4 * sizeof(float));
        vecArray[0].y = Marshal.AllocHGlobal(4 * sizeof(float));
        // Point i is (x[i], y[i]), so this vector runs through (100,300), (200,300), (200,400) and
        // (100,400).
        Marshal.Copy(new float[] { 100, 200, 200, 100 }, 0, vecArray[0].x, 4);
        Marshal.Copy(new float[] { 300, 300, 400, 400 }, 0, vecArray[0].y, 4);
        vecArray[0].lineBrandCode = 13;
        vecArray[0].lineColorCode = 85;
        vecArray[0].line_type = LINE_TYPE.SATIN;

        vecArray[1] = new DrawVector();
        vecArray[1].points_num = 2;
        vecArray[1].x = Marshal.AllocHGlobal(2 * sizeof(float));
        vecArray[1].y = Marshal.AllocHGlobal(2 * sizeof(float));
        Marshal.Copy(new float[] { 400, 100 }, 0, vecArray[1].x, 2);
        Marshal.Copy(new float[] { 500, 310 }, 0, vecArray[1].y, 2);
        vecArray[1].lineBrandCode = 13;
        vecArray[1].lineColorCode = 85;
        vecArray[1].line_type = LINE_TYPE.RUNNING;

        int size = 0;
        for(int index = 0; index < vecArray.Length; index++)
            size += Marshal.SizeOf(vecArray[index]);

        IntPtr ptr = Marshal.AllocHGlobal(size);
        int currentSize = 0;
        for(int index = 0; index < vecArray.Length; index++)
        {    
            // Each struct starts right after the previous one, so index 1 lands at offset
            // SizeOf(vecArray[0]), like a native array.
            if (index > 0) currentSize += Marshal.SizeOf(vecArray[index - 1]);
            // false, because the block is fresh from AllocHGlobal and holds no earlier structure
            // to clean up.
            Marshal.StructureToPtr(vecArray[index], ptr + currentSize, false);
        }

        HOOP_SIZE size_ = HOOP_SIZE.W130_H180;
        bool isUsedHoopMask = false;
        int pesx_length = 0;
        // The first call's count sizes the byte buffer that the second call fills.
        pesx_length = myMobileEmb.GetDrawingPesxStringCount(ptr, arraySize, size_, isUsedHoopMask);
        byte[] buffer = new byte[pesx_length];
        myMobileEmb.GetDrawingPesx(ptr, arraySize, size_, isUsedHoopMask, ref buffer);
        string buffer_ = System.Text.Encoding.UTF8.GetString(buffer);
        foreach (var vec in vecArray)
        {
            Marshal.FreeHGlobal(vec.x);
            Marshal.FreeHGlobal(vec.y);
        }
    }

    public int GetDrawingPesxStringCount(IntPtr ptr, int vectorNum, HOOP_SIZE size, bool isUsedHoopMask)
    {
        return myMobileEmb.GetDrawingPesxStringCount(ptr, vectorNum, size, isUsedHoopMask);
    }

    public string GetDrawingPesx(int pesx_length, IntPtr ptr, int vectorNum, HOOP_SIZE size, bool isUsedHoopMask)
    {
        // The buffer is exactly pesx_length bytes, the value GetDrawingPesxStringCount gave for
        // the same arguments.
        byte[] buffer = new byte[pesx_length];
        myMobileEmb.GetDrawingPesx(ptr, vectorNum, size, isUsedHoopMask, ref buffer);
        return System.Text.Encoding.UTF8.GetString(buffer);
    }

    public int GetDrawingDstStringCount(IntPtr ptr, int vectorNum, HOOP_SIZE size, bool isUsedHoopMask)
    {
        return myMobileEmb.GetDrawingDstStringCount(ptr, vectorNum, size, isUsedHoopMask);
    }

    public string GetDrawingDst(int dst_length, IntPtr ptr, int vectorNum, HOOP_SIZE size, bool isUsedHoopMask)
    {
        byte[] buffer = new byte[dst_length];
        myMobileEmb.GetDrawingDst(ptr, vectorNum, size, isUsedHoopMask, ref buffer);
        // Base64 keeps every byte, whereas UTF-8 decoding would replace invalid byte sequences.
        return Convert.ToBase64String(buffer);
    }

    public void Dispose()
    {
        myMobileEmb.Dispose();
    }
}
