/*
 * Exposes an object handle, created once in the constructor, through instance methods; each call
 * forwards its arguments to the matching static MyMobileEmbWrapper method, with the handle
 * prepended, and passes back that method's result.
 */
using System;


namespace MobileEmb
{
    class MyMobileEmb : IDisposable
    {
        /// <summary>
        /// Set only in the constructor and passed as the first argument of every wrapper call.
        /// </summary>
        private readonly IntPtr handle;

        public MyMobileEmb()
        {
            handle = MyMobileEmbWrapper.CreateMyMobileEmb();
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            // Runs the overridable Dispose(true) first, then tells the garbage collector not to
            // finalize this instance.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public int Add(int a, int b)
        {
            return MyMobileEmbWrapper.Add(handle, a, b);
        }

        public void GetDrawingPesx(IntPtr ptr, int vectorNum, HOOP_SIZE hoopSize, bool isUsedHoopMask, ref byte[] buffer)
        {
            // The buffer is taken by ref, but this method never reassigns it; the same array goes
            // to the wrapper.
            MyMobileEmbWrapper.GetDrawingPesx(handle, ptr, vectorNum, hoopSize, isUsedHoopMask, buffer);
        }


        public int GetDrawingPesxStringCount(IntPtr ptr, int vectorNum, HOOP_SIZE hoopSize, bool isUsedHoopMask)
        {
            return MyMobileEmbWrapper.GetDrawingPesxStringCount(handle, ptr, vectorNum, hoopSize, isUsedHoopMask);
        }


        public void GetDrawingDst (IntPtr ptr, int vectorNum, HOOP_SIZE hoopSize, bool isUsedHoopMask, ref byte[] buffer)
        {
            MyMobileEmbWrapper.GetDrawingDst(handle, ptr, vectorNum, hoopSize, isUsedHoopMask, buffer);
        }


        public int GetDrawingDstStringCount(IntPtr ptr, int vectorNum, HOOP_SIZE hoopSize, bool isUsedHoopMask)
        {
            // Takes the same inputs as GetDrawingDst, minus the buffer.
            return MyMobileEmbWrapper.GetDrawingDstStringCount(handle, ptr, vectorNum, hoopSize, isUsedHoopMask);
        }
    }
}
