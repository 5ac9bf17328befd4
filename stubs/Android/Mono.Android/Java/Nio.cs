// Stand-in of Java.Nio buffers as the GL code uses them: direct byte buffers viewed as float buffers.
namespace Java.Nio
{
    public sealed class ByteOrder : Java.Lang.Object
    {
        public static ByteOrder NativeOrder() => new();
    }

    public class Buffer : Java.Lang.Object
    {
        protected int position;
        public Buffer Position(int newPosition) { position = newPosition; return this; }
    }

    public class ByteBuffer : Buffer
    {
        internal readonly byte[] Data;
        ByteBuffer(int capacity) { Data = new byte[capacity]; }
        ByteBuffer(byte[] data) { Data = data; }
        public static ByteBuffer AllocateDirect(int capacity) => new(capacity);
        public static ByteBuffer Wrap(byte[] array) => new(array);
        /// <summary>
        /// The order is ignored: floats are stored in the machine's own byte order, while Java's
        /// default is big-endian.
        /// </summary>
        public ByteBuffer Order(ByteOrder order) => this;
        public FloatBuffer AsFloatBuffer() => new(this);
    }

    public class FloatBuffer : Buffer
    {
        readonly ByteBuffer bytes;
        internal FloatBuffer(ByteBuffer bytes) { this.bytes = bytes; }
        public float[] ToArray() => System.Runtime.InteropServices.MemoryMarshal.Cast<byte, float>(bytes.Data).ToArray();
        public FloatBuffer Put(float[] src)
        {
            src.AsSpan().CopyTo(System.Runtime.InteropServices.MemoryMarshal.Cast<byte, float>(bytes.Data.AsSpan()).Slice(position));
            position += src.Length;
            return this;
        }
    }
}
