// Stand-in of the device's video codec and GPU: MediaCodec "encodes" each frame swapped onto its input surface (the
// last texture image uploaded with GLUtils.TexImage2D) as PNG bytes; MediaMuxer writes the samples it gets to the
// output file; EGL14, GLES20 and GL10 keep only what that needs. GLSurfaceView draws through its renderer the same way.
using System.Collections.Concurrent;
using Android.Opengl;
using SkiaSharp;

namespace Android.Media
{
    [Flags]
    public enum MediaCodecBufferFlags { None = 0, KeyFrame = 1, CodecConfig = 2, EndOfStream = 4 }

    [Flags]
    public enum MediaCodecConfigFlags { None = 0, Encode = 1 }

    public enum MediaCodecCapabilities { Formatsurface = 0x7f000789 }

    public enum MuxerOutputType { Mpeg4 = 0 }

    public enum Orientation { Undefined = 0, Normal = 1, FlipHorizontal = 2, Rotate180 = 3, FlipVertical = 4, Transpose = 5, Rotate90 = 6, Transverse = 7, Rotate270 = 8 }

    public class MediaFormat : Java.Lang.Object
    {
        public const string KeyMime = "mime", KeyWidth = "width", KeyHeight = "height", KeyBitRate = "bitrate", KeyColorFormat = "color-format",
            KeyFrameRate = "frame-rate", KeyIFrameInterval = "i-frame-interval";
        readonly Dictionary<string, object> values = new();
        public static MediaFormat CreateVideoFormat(string mime, int width, int height)
        {
            var f = new MediaFormat();
            f.values[KeyMime] = mime; f.values[KeyWidth] = width; f.values[KeyHeight] = height;
            return f;
        }
        public void SetInteger(string name, int value) => values[name] = value;
        public void SetFloat(string name, float value) => values[name] = value;
        public int GetInteger(string name) => Convert.ToInt32(values[name]);
        public string? GetString(string name) => values.TryGetValue(name, out var v) ? v as string : null;
    }

    public class MediaCodecInfo : Java.Lang.Object
    {
        /// <summary>
        /// Gives the same fixed capabilities for any type, whereas Android throws
        /// IllegalArgumentException for a type the codec does not support.
        /// </summary>
        public CodecCapabilities GetCapabilitiesForType(string type) => new();

        public class CodecCapabilities : Java.Lang.Object
        {
            public VideoCapabilities VideoCapabilities { get; } = new();
        }

        public class VideoCapabilities : Java.Lang.Object
        {
            public Android.Util.Range SupportedWidths { get; } = new(16, 4096);
            public Android.Util.Range SupportedHeights { get; } = new(16, 4096);
            public Android.Util.Range BitrateRange { get; } = new(1, 120_000_000);
        }
    }

    public class MediaCrypto : Java.Lang.Object { }

    public sealed class MediaCodec : Java.Lang.Object
    {
        public const int InfoTryAgainLater = -1, InfoOutputFormatChanged = -2;
        readonly ConcurrentQueue<(byte[] Data, long PtsUs)> frames = new();
        readonly Dictionary<int, byte[]> outputs = new();
        int nextIndex;
        bool formatReported, endSignalled, endSent, started;

        MediaCodec(string mime) { OutputFormat = MediaFormat.CreateVideoFormat(mime, 0, 0); }

        /// <summary>
        /// Only video/avc gets an encoder here; on a device, which types have encoders depends on
        /// its codecs.
        /// </summary>
        public static MediaCodec CreateEncoderByType(string type) => type == "video/avc" ? new(type) : throw new IOException("no encoder for " + type);

        public MediaCodecInfo CodecInfo { get; } = new();
        public MediaFormat OutputFormat { get; private set; }

        public void Configure(MediaFormat? format, Android.Views.Surface? surface, MediaCrypto? crypto, MediaCodecConfigFlags flags)
        {
            // Only the format is kept, as OutputFormat; surface, crypto and flags are ignored, and
            // no state is checked, unlike Android.
            if (format != null) OutputFormat = format;
        }

        public Android.Views.Surface CreateInputSurface() => new InputSurface(this);
        public void Start() => started = true;
        public void Stop() => started = false;
        /// <summary>
        /// Does nothing; on Android the codec is freed and later calls throw IllegalStateException.
        /// </summary>
        public void Release() { }
        public void SignalEndOfInputStream() => endSignalled = true;

        internal void QueueFrame(byte[] data, long ptsUs) { if (started) frames.Enqueue((data, ptsUs)); }

        public int DequeueOutputBuffer(BufferInfo info, long timeoutUs)
        {
            // Returns at once, ignoring timeoutUs, where Android waits up to that long; each
            // buffer is one frame's PNG bytes flagged KeyFrame, and no CodecConfig buffer comes
            // first as it does from an H.264 encoder.
            if (!formatReported && (!frames.IsEmpty || endSignalled)) { formatReported = true; return InfoOutputFormatChanged; }
            if (frames.TryDequeue(out var frame))
            {
                info.Set(0, frame.Data.Length, frame.PtsUs, MediaCodecBufferFlags.KeyFrame);
                outputs[nextIndex] = frame.Data;
                return nextIndex++;
            }
            if (endSignalled && !endSent)
            {
                endSent = true;
                info.Set(0, 0, 0, MediaCodecBufferFlags.EndOfStream);
                outputs[nextIndex] = [];
                return nextIndex++;
            }
            return InfoTryAgainLater;
        }

        public Java.Nio.ByteBuffer GetOutputBuffer(int index) => Java.Nio.ByteBuffer.Wrap(outputs[index]);
        public void ReleaseOutputBuffer(int index, bool render) => outputs.Remove(index);

        public sealed class BufferInfo : Java.Lang.Object
        {
            public int Offset { get; set; }
            public int Size { get; set; }
            public long PresentationTimeUs { get; set; }
            public MediaCodecBufferFlags Flags { get; set; }
            public void Set(int newOffset, int newSize, long newTimeUs, MediaCodecBufferFlags newFlags)
            {
                Offset = newOffset; Size = newSize; PresentationTimeUs = newTimeUs; Flags = newFlags;
            }
        }

        internal sealed class InputSurface(MediaCodec codec) : Android.Views.Surface
        {
            public MediaCodec Codec { get; } = codec;
        }
    }

    /// <summary>Writes every sample it gets, in order, to the output file.</summary>
    public sealed class MediaMuxer : Java.Lang.Object
    {
        readonly FileStream file;
        int tracks;
        public MediaMuxer(string path, MuxerOutputType format) { file = File.Create(path); }
        public int AddTrack(MediaFormat format) => tracks++;
        public void Start() { }
        /// <summary>
        /// Writes the sample's bytes straight into the file with no MP4 container, so the output is
        /// the frames back to back; Start does nothing, and writing before it does not throw as on
        /// Android.
        /// </summary>
        public void WriteSampleData(int trackIndex, Java.Nio.ByteBuffer byteBuf, MediaCodec.BufferInfo bufferInfo) =>
            file.Write(byteBuf.Data, bufferInfo.Offset, bufferInfo.Size);
        /// <summary>
        /// Only flushes; Android's Stop finishes the MP4 file.
        /// </summary>
        public void Stop() => file.Flush();
        public void Release() => file.Dispose();
    }
}

namespace Android.Util
{
    public class Range(int lower, int upper) : Java.Lang.Object
    {
        public int Lower { get; } = lower;
        public int Upper { get; } = upper;
        public bool Contains(int value) => value >= Lower && value <= Upper;
    }
}

namespace Android.Opengl
{
    /// <summary>The picture a GL context holds: the last texture image uploaded while it was current.</summary>
    internal sealed class GLState
    {
        [ThreadStatic] internal static GLState? Current;
        internal SKBitmap? Texture;
    }

    public class EGLDisplay : Java.Lang.Object { }
    public class EGLContext : Java.Lang.Object { internal readonly GLState State = new(); }
    public class EGLConfig : Java.Lang.Object { }
    public class EGLSurface : Java.Lang.Object
    {
        internal Java.Lang.Object? Window;
        internal long PresentationTimeNs;
        internal EGLContext? Context;
    }

    public static class EGL14
    {
        public const int EglSuccess = 0x3000, EglAlphaSize = 0x3021, EglBlueSize = 0x3022, EglGreenSize = 0x3023, EglRedSize = 0x3024,
            EglNone = 0x3038, EglRenderableType = 0x3040, EglContextClientVersion = 0x3098, EglDefaultDisplay = 0, EglOpenglEs2Bit = 4;
        public static EGLDisplay EglNoDisplay { get; } = new();
        public static EGLContext EglNoContext { get; } = new();
        public static EGLSurface EglNoSurface { get; } = new();
        [ThreadStatic] static EGLSurface? current;

        public static EGLDisplay EglGetDisplay(int displayId) => new();
        public static bool EglInitialize(EGLDisplay dpy, int[] major, int majorOffset, int[] minor, int minorOffset)
        {
            major[majorOffset] = 1; minor[minorOffset] = 4;
            return true;
        }
        /// <summary>
        /// Ignores the attribute list and always returns one config.
        /// </summary>
        public static bool EglChooseConfig(EGLDisplay dpy, int[] attribList, int attribListOffset, EGLConfig[] configs, int configsOffset, int configSize, int[] numConfig, int numConfigOffset)
        {
            configs[configsOffset] = new EGLConfig();
            numConfig[numConfigOffset] = 1;
            return true;
        }
        public static int EglGetError() => EglSuccess;
        public static EGLContext EglCreateContext(EGLDisplay dpy, EGLConfig config, EGLContext shareContext, int[] attribList, int offset) => new();
        public static EGLSurface EglCreateWindowSurface(EGLDisplay dpy, EGLConfig config, Java.Lang.Object win, int[] attribList, int offset) => new() { Window = win };

        /// <summary>
        /// Nothing is checked; the context is tied to the draw surface so that EglSwapBuffers can
        /// find its texture.
        /// </summary>
        public static bool EglMakeCurrent(EGLDisplay dpy, EGLSurface draw, EGLSurface read, EGLContext ctx)
        {
            draw.Context = ctx;
            current = draw;
            GLState.Current = ctx == EglNoContext ? null : ctx.State;
            return true;
        }

        /// <summary>Hands the frame to the surface's consumer (the codec's input surface gets it as a PNG).</summary>
        public static bool EglSwapBuffers(EGLDisplay dpy, EGLSurface surface)
        {
            if (surface.Window is not Android.Media.MediaCodec.InputSurface input) return true;
            // The frame is the context's last uploaded texture, not the result of GLES20 drawing,
            // which does nothing here; with no texture an empty frame is queued.
            var texture = surface.Context?.State.Texture;
            byte[] frame = [];
            if (texture != null)
            {
                using var image = SKImage.FromBitmap(texture);
                using var data = image.Encode(SKEncodedImageFormat.Png, 100);
                frame = data.ToArray();
            }
            input.Codec.QueueFrame(frame, surface.PresentationTimeNs / 1000);
            return true;
        }

        public static bool EglDestroySurface(EGLDisplay dpy, EGLSurface surface) => true;
        public static bool EglDestroyContext(EGLDisplay dpy, EGLContext ctx) { ctx.State.Texture?.Dispose(); ctx.State.Texture = null; return true; }
        public static bool EglReleaseThread() { current = null; GLState.Current = null; return true; }
        public static bool EglTerminate(EGLDisplay dpy) => true;
    }

    public static class EGLExt
    {
        public static bool EglPresentationTimeANDROID(EGLDisplay dpy, EGLSurface sur, long time) { sur.PresentationTimeNs = time; return true; }
    }

    public static class GLUtils
    {
        /// <summary>Uploads the bitmap as the current context's texture image.</summary>
        public static void TexImage2D(int target, int level, Android.Graphics.Bitmap bitmap, int border)
        {
            // Ignores target, level, border and the bound texture; the copy replaces the current
            // context's single picture, and with no current context nothing happens.
            if (GLState.Current is not { } state) return;
            state.Texture?.Dispose();
            state.Texture = bitmap.SKBitmap.Copy();
        }
    }

    public static class GLU
    {
        /// <summary>
        /// Empty: the projection matrix is left unchanged, unlike Android's gluPerspective, which
        /// multiplies it by a perspective matrix.
        /// </summary>
        public static void GluPerspective(Javax.Microedition.Khronos.Opengles.IGL10 gl, float fovy, float aspect, float zNear, float zFar) { }
    }

    public static class Matrix
    {
        public static void SetIdentityM(float[] sm, int smOffset)
        {
            for (int i = 0; i < 16; i++) sm[smOffset + i] = i % 5 == 0 ? 1 : 0;
        }

        public static void ScaleM(float[] m, int mOffset, float x, float y, float z)
        {
            for (int i = 0; i < 4; i++) { m[mOffset + i] *= x; m[mOffset + 4 + i] *= y; m[mOffset + 8 + i] *= z; }
        }
    }

    /// <summary>GLES 2.0 calls of a quad renderer: names and handles only; the drawing is the texture image (see GLUtils).</summary>
    public static class GLES20
    {
        public const int GlTexture2d = 0x0de1, GlTexture0 = 0x84c0, GlTextureMinFilter = 0x2801, GlTextureMagFilter = 0x2800,
            GlTextureWrapS = 0x2802, GlTextureWrapT = 0x2803, GlLinear = 0x2601, GlNearest = 0x2600, GlClampToEdge = 0x812f,
            GlVertexShader = 0x8b31, GlFragmentShader = 0x8b30, GlCompileStatus = 0x8b81, GlLinkStatus = 0x8b82, GlFloat = 0x1406,
            GlTriangleStrip = 5, GlColorBufferBit = 0x4000, GlDepthBufferBit = 0x100, GlTrue = 1, GlFalse = 0, GlNoError = 0,
            GlBlend = 0x0be2, GlSrcAlpha = 0x0302, GlOneMinusSrcAlpha = 0x0303;
        static int next = 1;
        static int Next() => Interlocked.Increment(ref next);
        public static int GlCreateShader(int type) => Next();
        public static void GlShaderSource(int shader, string source) { }
        public static void GlCompileShader(int shader) { }
        /// <summary>
        /// Compile and link status always report success, and the info logs are empty.
        /// </summary>
        public static void GlGetShaderiv(int shader, int pname, int[] @params, int offset) => @params[offset] = GlTrue;
        public static string GlGetShaderInfoLog(int shader) => "";
        public static void GlDeleteShader(int shader) { }
        public static int GlCreateProgram() => Next();
        public static void GlAttachShader(int program, int shader) { }
        public static void GlLinkProgram(int program) { }
        public static void GlGetProgramiv(int program, int pname, int[] @params, int offset) => @params[offset] = GlTrue;
        public static string GlGetProgramInfoLog(int program) => "";
        public static void GlDeleteProgram(int program) { }
        public static void GlUseProgram(int program) { }
        public static int GlGetAttribLocation(int program, string name) => Next();
        public static int GlGetUniformLocation(int program, string name) => Next();
        public static void GlGenTextures(int n, int[] textures, int offset) { for (int i = 0; i < n; i++) textures[offset + i] = Next(); }
        public static void GlDeleteTextures(int n, int[] textures, int offset) { }
        public static void GlBindTexture(int target, int texture) { }
        public static void GlActiveTexture(int texture) { }
        public static void GlTexParameteri(int target, int pname, int param) { }
        public static void GlTexParameterf(int target, int pname, float param) { }
        public static void GlViewport(int x, int y, int width, int height) { }
        public static void GlClearColor(float red, float green, float blue, float alpha) { }
        public static void GlClear(int mask) { }
        public static void GlEnable(int cap) { }
        public static void GlDisable(int cap) { }
        public static void GlBlendFunc(int sfactor, int dfactor) { }
        public static void GlVertexAttribPointer(int indx, int size, int type, bool normalized, int stride, Java.Nio.Buffer ptr) { }
        public static void GlEnableVertexAttribArray(int index) { }
        public static void GlDisableVertexAttribArray(int index) { }
        public static void GlUniformMatrix4fv(int location, int count, bool transpose, float[] value, int offset) { }
        public static void GlUniform1i(int location, int x) { }
        public static void GlDrawArrays(int mode, int first, int count) { }
        public static void GlFinish() { }
        public static int GlGetError() => GlNoError;
    }

    public enum Rendermode { WhenDirty = 0, Continuously = 1 }

    /// <summary>Calls its renderer on the main loop (created, changed, then a frame per RequestRender while resumed and on screen);
    /// what it shows is the last texture image its renderer uploaded.</summary>
    public class GLSurfaceView : Android.Views.View
    {
        readonly GLState state = new();
        readonly Javax.Microedition.Khronos.Opengles.IGL10 gl = new Javax.Microedition.Khronos.Opengles.GL10Impl();
        IRenderer? renderer;
        bool paused, surfaceReady, framePosted;
        int surfaceWidth, surfaceHeight;

        public GLSurfaceView(Android.Content.Context context) : base(context) { }
        public GLSurfaceView(Android.Content.Context context, Android.Util.IAttributeSet? attrs) : base(context, attrs) { }

        /// <summary>
        /// RenderMode is never read: Continuously does not redraw on its own; frames come only from
        /// RequestRender, OnResume and size changes.
        /// </summary>
        public Rendermode RenderMode { get; set; } = Rendermode.Continuously;
        public void SetRenderer(IRenderer renderer) => this.renderer = renderer;
        public void SetEGLContextClientVersion(int version) { }
        public void OnResume() { paused = false; RequestRender(); }
        /// <summary>
        /// Pausing keeps the surface, so OnSurfaceCreated runs only once per view, whereas Android
        /// may recreate the EGL context after a pause and call it again.
        /// </summary>
        public void OnPause() => paused = true;

        public void RequestRender()
        {
            if (framePosted) return;
            framePosted = true;
            // Frames are drawn on the view's main loop through Post, not on a separate GL thread
            // as on Android; several requests before the post runs give one frame.
            Post(() => { framePosted = false; DrawFrame(); });
        }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh) => RequestRender();

        void DrawFrame()
        {
            if (renderer == null || paused || Width == 0 || Height == 0) return;
            var saved = GLState.Current;
            GLState.Current = state;
            try
            {
                if (!surfaceReady) { surfaceReady = true; renderer.OnSurfaceCreated(gl, new Javax.Microedition.Khronos.Egl.EGLConfig()); }
                if (surfaceWidth != Width || surfaceHeight != Height)
                {
                    surfaceWidth = Width; surfaceHeight = Height;
                    renderer.OnSurfaceChanged(gl, Width, Height);
                }
                renderer.OnDrawFrame(gl);
            }
            finally { GLState.Current = saved; }
        }

        /// <summary>Stand-in: the device saves what the view shows (the last frame) as a PNG file.</summary>
        public void SavePng(string path)
        {
            using var image = state.Texture == null ? SKImage.Create(new SKImageInfo(Math.Max(1, Width), Math.Max(1, Height))) : SKImage.FromBitmap(state.Texture);
            using var data = image.Encode(SKEncodedImageFormat.Png, 100);
            using var file = File.Create(path);
            data.SaveTo(file);
        }

        public interface IRenderer
        {
            void OnDrawFrame(Javax.Microedition.Khronos.Opengles.IGL10? gl);
            void OnSurfaceChanged(Javax.Microedition.Khronos.Opengles.IGL10? gl, int width, int height);
            void OnSurfaceCreated(Javax.Microedition.Khronos.Opengles.IGL10? gl, Javax.Microedition.Khronos.Egl.EGLConfig? config);
        }
    }
}

namespace Javax.Microedition.Khronos.Egl
{
    public class EGLConfig : Java.Lang.Object { }
}

namespace Javax.Microedition.Khronos.Opengles
{
    public static class GL10
    {
        public const int GlTexture2d = 0x0de1, GlTextureMinFilter = 0x2801, GlTextureMagFilter = 0x2800, GlNearest = 0x2600, GlLinear = 0x2601,
            GlSmooth = 0x1d01, GlDepthTest = 0x0b71, GlLequal = 0x0203, GlPerspectiveCorrectionHint = 0x0c50, GlNicest = 0x1102,
            GlColorBufferBit = 0x4000, GlDepthBufferBit = 0x100, GlVertexArray = 0x8074, GlTextureCoordArray = 0x8078, GlCcw = 0x0901,
            GlFloat = 0x1406, GlTriangleStrip = 5, GlProjection = 0x1701, GlModelview = 0x1700;
    }

    public interface IGL10
    {
        void GlViewport(int x, int y, int width, int height);
        void GlMatrixMode(int mode);
        void GlLoadIdentity();
        void GlGenTextures(int n, int[] textures, int offset);
        void GlBindTexture(int target, int texture);
        void GlTexParameterf(int target, int pname, float param);
        void GlEnable(int cap);
        void GlShadeModel(int mode);
        void GlClearColor(float red, float green, float blue, float alpha);
        void GlClearDepthf(float depth);
        void GlDepthFunc(int func);
        void GlHint(int target, int mode);
        void GlClear(int mask);
        void GlEnableClientState(int array);
        void GlDisableClientState(int array);
        void GlFrontFace(int mode);
        void GlVertexPointer(int size, int type, int stride, Java.Nio.Buffer pointer);
        void GlTexCoordPointer(int size, int type, int stride, Java.Nio.Buffer pointer);
        void GlDrawArrays(int mode, int first, int count);
    }

    internal sealed class GL10Impl : IGL10
    {
        int next = 1;
        public void GlViewport(int x, int y, int width, int height) { }
        public void GlMatrixMode(int mode) { }
        public void GlLoadIdentity() { }
        public void GlGenTextures(int n, int[] textures, int offset) { for (int i = 0; i < n; i++) textures[offset + i] = next++; }
        public void GlBindTexture(int target, int texture) { }
        public void GlTexParameterf(int target, int pname, float param) { }
        public void GlEnable(int cap) { }
        public void GlShadeModel(int mode) { }
        public void GlClearColor(float red, float green, float blue, float alpha) { }
        public void GlClearDepthf(float depth) { }
        public void GlDepthFunc(int func) { }
        public void GlHint(int target, int mode) { }
        public void GlClear(int mask) { }
        public void GlEnableClientState(int array) { }
        public void GlDisableClientState(int array) { }
        public void GlFrontFace(int mode) { }
        public void GlVertexPointer(int size, int type, int stride, Java.Nio.Buffer pointer) { }
        public void GlTexCoordPointer(int size, int type, int stride, Java.Nio.Buffer pointer) { }
        public void GlDrawArrays(int mode, int first, int count) { }
    }
}
