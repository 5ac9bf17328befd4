/*
 * Turns a sequence of image frames held as bytes into an H.264 MP4 file, and also plays the frames
 * back as a preview in a GLSurfaceView. CreateMp4 runs a producer task that queues each frame's
 * bytes and saves each frame as a PNG cache file. A consumer decodes the queued frames, draws them
 * onto an EGL surface owned by a MediaCodec encoder, and drains the encoded output into a
 * MediaMuxer. Start launches a loader that decodes the cached PNG files, in frame order, into
 * playBitmaps. OnDrawFrame, called by the GL view, shows one per tick.
 */
using Android.Graphics;
using Android.Media;
using Android.Opengl;
using Android.Runtime;
using TelmeVo.Core.Models.Common;
using TelmeVo.Core.Models.Services;
using TelmeVo.Core.ViewModels;
using Javax.Microedition.Khronos.Opengles;
using System.Collections.Concurrent;

namespace TelmeVo.android.Utils
{
    /// <summary>
    /// 視頻生成解碼器
    /// </summary>
    public class VideoMaker : Java.Lang.Object, GLSurfaceView.IRenderer
    {

        /// <summary>
        /// 渲染器
        /// </summary>
        TextureRenderer renderer;
        /// <summary>
        /// 視頻編碼器
        /// </summary>
        MediaCodec encoder;
        /// <summary>
        /// 視頻封包器
        /// </summary>
        MediaMuxer muxer;
        /// <summary>
        /// The EGL display, context and window surface serve only the encoding path. InitEgl
        /// creates them and ReleaseEgl resets them to the EGL14 "no" values.
        /// </summary>
        EGLDisplay eglDisplay;
        EGLContext eglContext;
        EGLSurface eglSurface;
        /// <summary>
        /// Input surface created by the encoder; anything drawn on the EGL surface built over it
        /// becomes encoder input.
        /// </summary>
        Android.Views.Surface surface;
        /// <summary>
        /// 渲染貼圖核心
        /// </summary>
        readonly GLBitmap gLBitmap;

        /// <summary>
        /// 所有影片畫面路徑
        /// </summary>
        public readonly List<string> videoCachePaths;
        /// <summary>
        /// 影片幀數
        /// </summary>
        public readonly int FrameCount;
        /// <summary>
        /// 視訊輸出的畫面高度
        /// </summary>
        int height;
        /// <summary>
        /// 視訊輸出的畫面寬度
        /// </summary>
        int width;
        /// <summary>
        /// 視頻輸出路徑
        /// </summary>
        readonly string outVideoFilePath;
        /// <summary>
        /// 幀格數
        /// </summary>
        readonly int fps;
        /// <summary>
        /// 取消token
        /// </summary>
        readonly CancellationToken cancelToken;
        /// <summary>
        /// 幀陣列
        /// </summary>
        readonly IEnumerable<byte[]> data;
        /// <summary>
        /// 視頻緩存目錄
        /// </summary>
        readonly string videoCachePath;
        /// <summary>
        /// 當前播放幀數
        /// </summary>
        int playCount;
        /// <summary>
        /// 視訊第一幀
        /// </summary>
        Bitmap lastBitmap = null;
        /// <summary>
        /// 更新進度回調
        /// </summary>
        readonly Action<int, CreateMP4Status?> updateProgress;
        /// <summary>
        /// 視頻編碼格式
        /// </summary>
        readonly string mime = "video/avc";
        /// <summary>
        /// 媒體索引
        /// </summary>
        int trackIndex = -1;
        /// <summary>
        /// 逾時
        /// </summary>
        readonly long timeoutUs = 10000;
        /// <summary>
        /// 詳細訊息
        /// </summary>
        readonly MediaCodec.BufferInfo bufferInfo = new MediaCodec.BufferInfo();
        /// <summary>
        /// 彙編資料佇列，暫存待渲染畫面陣列而已
        /// </summary>
        readonly ConcurrentQueue<byte[]> byteDataQueue = new ConcurrentQueue<byte[]>();
        /// <summary>
        /// 是否停止播放
        /// </summary>
        bool isStop = true;
        /// <summary>
        /// 是否為第一次播放
        /// </summary>
        bool isFirstStart = true;
        /// <summary>
        /// 播放用的圖片
        /// </summary>
        readonly ConcurrentQueue<Bitmap> playBitmaps = new ConcurrentQueue<Bitmap>();
        /// <summary>
        /// 同步鎖物件
        /// </summary>
        public static object addLock = new object();
        /// <summary>
        /// 播放緩存數量
        /// </summary>
        readonly int cacheCount = 50;
        /// <summary>
        /// 預覽圖
        /// </summary>
        readonly Bitmap previewFrameBitmap;
        /// <summary>
        /// 建構函數
        /// </summary>
        /// <param name="maxH"></param>
        /// <param name="maxW"></param>
        /// <param name="maxFrameCount"></param>
        /// <param name="outVideoFilePath"></param>
        /// <param name="fps"></param>
        /// <param name="token"></param>
        /// <param name="GetFrames"></param>
        /// <param name="updateProgress"></param>
        public VideoMaker(int maxH, int maxW, int maxFrameCount, string outVideoFilePath, int fps, CancellationToken token, Func<int, int, int, (int width, int height, int actualFrameCount, byte[] firstFrame, IEnumerable<byte[]> frames)> GetFrames, Action<int, CreateMP4Status?> updateProgress)
        {
            this.updateProgress = updateProgress;
            // GetFrames receives width first and height second, the reverse of this constructor's
            // parameter order. Its results, not maxW and maxH, set the output size, the frame
            // count, the first frame and the frame sequence that CreateMp4 enumerates.
            var (width, height, actualFrameCount, firstFrame, frames) = GetFrames(maxW, maxH, maxFrameCount);
            FrameCount = actualFrameCount;
            videoCachePaths = new List<string>();
            // One empty slot per frame lets writer tasks fill any index in any order. Start treats
            // an empty slot as a frame whose cache file is not ready yet.
            for (int i = 0; i < actualFrameCount; i++)
            {
                videoCachePaths.Add("");
            }
            this.outVideoFilePath = outVideoFilePath;
            // The cache directory is the output file's own directory, and CreateMp4 and
            // ReleasePlay delete it recursively along with anything else stored there.
            this.videoCachePath = System.IO.Path.GetDirectoryName(outVideoFilePath);
            this.fps = fps;
            this.cancelToken = token;
            this.height = height;
            this.width = width;
            // The first frame is decoded twice. OnDrawFrame can then recycle lastBitmap when the
            // first played frame replaces it, while previewFrameBitmap survives to be drawn again
            // at the end of playback.
            this.previewFrameBitmap = BitmapFactory.DecodeByteArray(firstFrame, 0, firstFrame.Length);
            this.lastBitmap = BitmapFactory.DecodeByteArray(firstFrame, 0, firstFrame.Length);
            this.data = frames;
            this.FrameCount = actualFrameCount;
            gLBitmap = new GLBitmap();
        }

        /// <summary>
        /// 建立Mp4檔案最主要的方法
        /// </summary>
        public void CreateMp4()
        {
            // 檢查是否存再，不存在就建立新的目錄
            try
            {
                if (Directory.Exists(this.videoCachePath))
                {
                    Directory.Delete(videoCachePath, true);
                }
                Directory.CreateDirectory(videoCachePath);
            }
            catch
            {
            }


            // All encoding stays inside this one delegate, with no awaits. The EGL context made
            // current in PrepareForEncoding belongs to the thread that runs it, and EncodeFrame
            // must draw on that same thread.
            Task.Run(() =>
            {
                try
                {

                    // The producer sets this when enumeration ends, whether normally or by
                    // exception, and the consumer loop below reads it.
                    bool isEnd = false;

                    // The producer enumerates the frames once. It pushes each frame into
                    // byteDataQueue for encoding and starts a separate task that saves the frame
                    // as a PNG for preview playback.
                    Task.Run(() =>
                    { // 彙編資料多執行緒彙編
                        int pathIndex = -1;
                        try
                        {
                            foreach (var item in data)
                            {
                                cancelToken.ThrowIfCancellationRequested();
                                byteDataQueue.Enqueue(item);
                                // Interlocked gives each frame a 0-based index before its writer
                                // task starts. Frame 0 therefore always lands in test_0.png and
                                // slot 0 of videoCachePaths, even if the writers finish out of
                                // order.
                                var index = Interlocked.Increment(ref pathIndex);
                                Task.Run(() =>
                                {   // 將幀陣列寫入緩存檔案
                                    try
                                    {
                                        var data = item;
                                        string path = System.IO.Path.Combine(this.videoCachePath, $"test_{index}.png");
                                        ICM.Resolve<IFileService>().WriteAllByte(path, data, false);
                                        // The slot is filled only after the write call returns, so
                                        // the loader never picks up a frame whose write is still
                                        // running. If the write fails, the slot stays empty.
                                        videoCachePaths[index] = (path);
                                    }
                                    catch
                                    {
                                    }
                                }, cancelToken);
                            }
                        }
                        finally
                        {
                            isEnd = true; // 彙編資料執行緒結束
                        }
                    }
                   );


                    // 建立基礎物件是否成功
                    if (!PrepareForEncoding())
                    {
                        // Setup failed, and PrepareForEncoding has already released whatever it
                        // had created.
                        updateProgress?.Invoke(playCount, CreateMP4Status.Error);
                        return;
                    }
                    // 幀計數器
                    int returnCount = 0;


                    // 判斷是否渲染完所有幀
                    while (!isEnd || byteDataQueue.Count != 0)
                    {
                        cancelToken.ThrowIfCancellationRequested();
                        // 從陣列佇列中取出幀循序渲染
                        if (byteDataQueue.TryDequeue(out var item))
                        {
                            // returnCount counts from 1 and gives the frame's place in the
                            // timeline; EncodeFrame turns it into a timestamp.
                            returnCount++;
                            var bitmap = BitmapFactory.DecodeByteArray(item, 0, item.Length);
                            cancelToken.ThrowIfCancellationRequested();
                            // 編碼當前Bitmap
                            bool isDone = EncodeFrame(bitmap, returnCount);
                            // 釋放渲染產出的暫存圖片資源
                            bitmap.Recycle();
                            // EncodeFrame has already released the encoder, EGL and muxer before
                            // returning false.
                            if (!isDone)
                            {
                                updateProgress?.Invoke(playCount, CreateMP4Status.Error);
                                return;
                            }
                            cancelToken.ThrowIfCancellationRequested();
                        }
                    }
                }
                finally
                {
                    // 釋放編碼器
                    FinishEncoding();
                    // Done is reported only if the run was not cancelled. A cancellation raised by
                    // ThrowIfCancellationRequested still passes through this finally, so the
                    // encoder is released either way.
                    if (!cancelToken.IsCancellationRequested)
                        updateProgress?.Invoke(playCount, CreateMP4Status.Done);
                }
            });
        }

        /// <summary>
        /// 停止播放
        /// </summary>
        public void Stop()
        {
            this.isStop = true;
        }
        /// <summary>
        /// 啟動播放，第一次啟動Task.Run建立影片緩存
        /// </summary>
        public void Start()
        {
            this.isStop = false;
            //第一次呼叫啟動渲染畫面緩存
            if (isFirstStart)
            {
                isFirstStart = false;
                // The loader keeps playBitmaps topped up with decoded frames. It sleeps 10 ms
                // whenever playback is stopped, the queue already holds 2 × cacheCount = 100
                // bitmaps, or the next frame's cache file is not written yet.
                Task.Run(() =>
                {
                    // Any exception, cancellation included, ends the loader silently. A later
                    // Start does not relaunch it unless playback reached the end, because only
                    // that resets isFirstStart.
                    try
                    {
                        // 緩存數量少於二倍緩存數時，
                        // 開始渲染畫面至playBitmaps
                        int playedFrameCount = 0;
                        // The loop ends once FrameCount frames have been handed to the queue, not
                        // when they have been shown.
                        while (playedFrameCount < FrameCount)
                        {
                            cancelToken.ThrowIfCancellationRequested();
                            if (!isStop)
                            {
                                if (playBitmaps.Count < (cacheCount * 2))
                                {
                                    List<Task> tasks = new List<Task>();
                                    int preCacheCount = 0;
                                    List<DecodeFileWorker> works = new List<DecodeFileWorker>();
                                    // A batch takes up to 60 consecutive frames and stops at the
                                    // first slot that is still empty, so no frame is skipped while
                                    // writers finish out of order. Example: with slots 0–9 and 11
                                    // filled, this batch decodes 0–9 and the next pass waits for
                                    // 10.
                                    while (playedFrameCount < videoCachePaths.Count && !string.IsNullOrEmpty(videoCachePaths[playedFrameCount]) && preCacheCount < 60)
                                    {
                                        preCacheCount++;
                                        DecodeFileWorker decodeFileWorker = new DecodeFileWorker(playedFrameCount, videoCachePaths[playedFrameCount]);
                                        works.Add(decodeFileWorker);
                                        tasks.Add(decodeFileWorker.GetDecodeTask());
                                        playedFrameCount++;
                                    }
                                    if (tasks.Count > 0)
                                    {
                                        // Decodes run in parallel; waiting for all of them and
                                        // then sorting by frameIndex keeps playBitmaps in frame
                                        // order.
                                        Task.WaitAll(tasks.ToArray(), cancelToken);
                                        foreach (var item in works.OrderBy( x=> x.frameIndex))
                                        {
                                            playBitmaps.Enqueue(item.bitmap);
                                        }
                                        tasks.Clear();
                                        works.Clear();
                                    }
                                    else
                                    {
                                        Thread.Sleep(10);
                                    }
                                }
                                else
                                {
                                    Thread.Sleep(10);
                                }
                            }
                            else
                            {
                                Thread.Sleep(10);
                            }
                        }
                    }
                    catch
                    {
                    }
                });
            }
        }

        /// <summary>
        /// 視頻區域的緩存釋放
        /// </summary>
        public void ReleasePlay()
        {
            // Recycles every bitmap still queued for playback, plus lastBitmap and
            // previewFrameBitmap, then deletes the cache directory. All errors are ignored.
            try
            {
                if (playBitmaps.Count > 0)
                {
                    while (playBitmaps.TryDequeue(out var res))
                    {
                        if (!res.IsRecycled)
                            res.Recycle();
                    }
                }
                if (lastBitmap != null)
                {
                    if (!lastBitmap.IsRecycled)
                        lastBitmap.Recycle();
                }
                if (previewFrameBitmap != null)
                {
                    if (!previewFrameBitmap.IsRecycled)
                        previewFrameBitmap.Recycle();
                }

                try
                {
                    if (Directory.Exists(this.videoCachePath))
                    {
                        Directory.Delete(videoCachePath, true);
                    }
                }
                catch
                {
                }


            }
            catch
            {

            }
        }
        #region 編碼核心
        /// <summary>
        /// 初始化編碼器，寫入檔案設定，編碼格式，畫質等等
        /// </summary>
        /// <returns></returns>
        private bool PrepareForEncoding()
        {
            try
            {
                // 刪除舊的輸出檔案並建立輸出目錄
                FileInfo fileInfo = new FileInfo(outVideoFilePath);
                // FileInfo.Delete does nothing when the file is absent, so the first run does not
                // fail here.
                fileInfo.Delete();
                Directory.CreateDirectory(System.IO.Path.GetDirectoryName(fileInfo.FullName));

                // 設定編碼格式為H264
                encoder = MediaCodec.CreateEncoderByType(mime);

                // 設定編碼檔寫入檔案設定:h264,畫質，禎數
                MediaFormat format = GetFormat();
                // The order matters. The encoder is configured before InitEgl creates its input
                // surface, and that surface must exist before encoder.Start. The muxer is only
                // created here; DrainEncoder starts it once the encoder reports its output format.
                encoder.Configure(format, null, null, MediaCodecConfigFlags.Encode);

                // 掛載並初始化EGL
                InitEgl();

                // 啟動編碼器
                encoder.Start();


                // 啟動封包器
                muxer = new MediaMuxer(outVideoFilePath, MuxerOutputType.Mpeg4);


                // 啟動貼圖渲染器
                renderer = new TextureRenderer();


                return true;
            }
            catch
            {
                // Any failure tears down whatever was already built and reports false to
                // CreateMp4.
                ReleaseEncoder();
                return false;
            }
        }

        /// <summary>
        /// 將圖片渲染寫入編碼緩衝區
        /// </summary>
        /// <param name="bmp"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        private bool EncodeFrame(Bitmap bmp,int index)
        {
            // Pending output is drained first so the encoder's output buffers keep emptying while
            // new frames arrive. The presentation time is in nanoseconds: with fps 30, 1000000 /
            // 30 truncates to 33333 µs, so frame index 3 is stamped 3 × 33333 × 1000 = 99,999,000
            // ns.
            try
            {
                // 將編碼緩衝區排乾
                DrainEncoder(false);
                // 將圖片渲染，寫入編碼器緩衝區
                renderer.Draw(width, height, bmp, GetMvp());

                // 設定每一幀的時間
                EGLExt.EglPresentationTimeANDROID(eglDisplay, eglSurface, 1000000L / fps * index * 1000L);

                // 實質送到GPU渲染畫面
                EGL14.EglSwapBuffers(eglDisplay, eglSurface);
                return true;
            }
            catch
            {
                // After this release, CreateMp4's finally calls FinishEncoding, which releases
                // again; ReleaseEncoder copes with the nulls left here.
                ReleaseEncoder();
               return false;
            }

        }
        /// <summary>
        /// 輸出OpenGL渲染的Bitmap資料至Packet檔案
        /// </summary>
        /// <returns></returns>
        private bool FinishEncoding()
        {
            try
            {

                // Signals end of input and keeps draining until the encoder emits its
                // end-of-stream buffer, so every encoded frame reaches the muxer before
                // ReleaseEncoder stops it. The release runs whether or not draining succeeds.
                DrainEncoder(true);
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                ReleaseEncoder();
            }
        }
        /// <summary>
        /// 輸出原生媒體檔案設定
        /// </summary>
        /// <returns></returns>
        private MediaFormat GetFormat()
        {

            // 畫質
            MediaCodecInfo.VideoCapabilities capabilities = encoder.CodecInfo
                                                                   .GetCapabilitiesForType(mime)
                                                                   .VideoCapabilities;
            // The supported ranges come from the encoder actually created for video/avc, so they
            // follow the device.
            int widthLower = (int)capabilities.SupportedWidths.Lower;
            int widthUpper = (int)capabilities.SupportedWidths.Upper;
            int heightLower = (int)capabilities.SupportedHeights.Lower;
            int heightUpper = (int)capabilities.SupportedHeights.Upper;

            // 更改視頻寬高數值
            if (widthLower > width || width > widthUpper || heightLower > height || height > heightUpper)
            {
                // If either side is out of range, the frame becomes a square whose side is the
                // smaller of the two upper limits. Example: limits of 4096 wide and 2304 high give
                // 2304 × 2304. This rewrites the width and height fields, which EncodeFrame then
                // uses for drawing.
                width = height = (heightUpper > widthUpper ? widthUpper : heightUpper);
            }

            // 媒體檔案輸出初始化
            MediaFormat format = MediaFormat.CreateVideoFormat(mime, width, height);
            // 設定輸入來源為Surface
            format.SetInteger(MediaFormat.KeyColorFormat, (int)MediaCodecCapabilities.Formatsurface);
            // 設定視頻編碼轉換設置
            int bitRate = width * height * 32;
            // The bit rate is 32 bits per pixel, so 1080 × 1080 gives 37,324,800. A value outside
            // the encoder's bit rate range is replaced by the range's upper bound.
            if (!capabilities.BitrateRange.Contains(bitRate))
            {
                bitRate = (int)capabilities.BitrateRange.Upper;
            }
            format.SetInteger(MediaFormat.KeyBitRate, bitRate);
            format.SetFloat(MediaFormat.KeyFrameRate, fps); // 設定幀率
            // KeyIFrameInterval is in seconds, so a key frame is requested about once per second.
            format.SetFloat(MediaFormat.KeyIFrameInterval, 1); // 交織幀、I幀設定為1
            return format;
        }

        /// <summary>
        /// 開啟OperGL Surface
        /// </summary>
        /// <returns></returns>
        private bool InitEgl()
        {

            // 取得渲染畫面平台
            this.surface = encoder.CreateInputSurface();

            // OpenGL顯示
            eglDisplay = EGL14.EglGetDisplay(EGL14.EglDefaultDisplay);
            // Each failed step returns false at once and leaves the partly built objects for
            // ReleaseEgl.
            if (eglDisplay == EGL14.EglNoDisplay)
            {
                return false;
            }

            // OpenGL版本
            int[] versions = new int[2];
            // EglInitialize writes the major version into versions[0] and the minor version into
            // versions[1].
            if (!EGL14.EglInitialize(eglDisplay, versions, 0, versions, 1))
            {
                return false;
            }

            // 配置
            int[] configArr = new int[]
            {
               EGL14.EglRedSize, 8,
               EGL14.EglGreenSize, 8,
               EGL14.EglBlueSize, 8,
               EGL14.EglAlphaSize, 8,
               EGL14.EglRenderableType, 4,
               0x3142,1,
               EGL14.EglNone
            };
            // Only one matching config is requested, and configs[0] is used for both the context
            // and the window surface.
            EGLConfig[] configs = new EGLConfig[1];
            int[] numConfigs = new int[1];
            EGL14.EglChooseConfig(eglDisplay, configArr, 0, configs, 0, configs.Length, numConfigs, 0);
            if (EGL14.EglGetError() != EGL14.EglSuccess)
            {
                return false;
            }

            // 上下文
            int[] attribArr = new int[]
            {
                EGL14.EglContextClientVersion, 2,
                EGL14.EglNone
            };
            // Creates an OpenGL ES 2 context, as the client version attribute asks.
            eglContext = EGL14.EglCreateContext(eglDisplay, configs[0], EGL14.EglNoContext, attribArr, 0);
            if (EGL14.EglGetError() != EGL14.EglSuccess)
            {
                return false;
            }

            // Surface
            int[] surfaceArr = new int[]
            {
                EGL14.EglNone
            };
            // The window surface wraps the encoder's input surface, so each EglSwapBuffers in
            // EncodeFrame hands one frame to the encoder.
            eglSurface = EGL14.EglCreateWindowSurface(eglDisplay, configs[0], surface, surfaceArr, 0);
            if (EGL14.EglGetError() != EGL14.EglSuccess)
            {
                return false;
            }

           // MakeCurrent binds the context to the calling thread only, so every later GL call for
           // encoding must run on this thread.
           return EGL14.EglMakeCurrent(eglDisplay, eglSurface, eglSurface, eglContext);
        }

        /// <summary>
        /// 使編碼器渲染畫面緩衝，並將其輸出至檔案
        /// </summary>
        /// <param name="endOfStream"></param>
        private void DrainEncoder(bool endOfStream)
        {
            // Once end of input is signalled, the loop keeps polling until a buffer carries the
            // end-of-stream flag.
            if (endOfStream)
            {
                encoder.SignalEndOfInputStream();
            }
            while (true)
            {
                // Waits up to timeoutUs, which is 10,000 µs (10 ms), for an output buffer.
                int outputBufferIndex = encoder.DequeueOutputBuffer(bufferInfo, timeoutUs);

                if (outputBufferIndex >= 0)
                {
                    Java.Nio.ByteBuffer encodedData = encoder.GetOutputBuffer(outputBufferIndex);
                    // Each output buffer is written along with its BufferInfo timing. This relies
                    // on the format-change case having already started the muxer and set
                    // trackIndex.
                    muxer.WriteSampleData(trackIndex, encodedData, bufferInfo);
                    encoder.ReleaseOutputBuffer(outputBufferIndex, false);

                    if ((bufferInfo.Flags & MediaCodecBufferFlags.EndOfStream) != 0)
                    {
                        break;
                    }
                }
                else
                {
                    // -1 means no output was ready within the timeout. Between frames the drain
                    // stops here, but at end of stream it keeps waiting; any other negative code
                    // just loops again.
                    if (outputBufferIndex == -1)
                    {
                        if (!endOfStream)
                        {
                            break;
                        }
                    }
                    else if (outputBufferIndex == -2)
                    {
                        // -2 reports the encoder's actual output format, and only at that point
                        // can the track be added and the muxer started.
                        trackIndex = muxer.AddTrack(encoder.OutputFormat);
                        muxer.Start();
                    }
                }
            }
        }

        /// <summary>
        /// 垂直翻轉畫面的變換矩陣
        /// </summary>
        /// <returns></returns>
        private float[] GetMvp()
        {
            // Returns a new array on each call: the identity matrix scaled by -1 on Y.
            float[] mvp = new float[16];
            Android.Opengl.Matrix.SetIdentityM(mvp, 0);
            Android.Opengl.Matrix.ScaleM(mvp, 0, 1, -1, 1);
            return mvp;
        }

        /// <summary>
        /// Tears down the encoder, then EGL, then the muxer, nulling each so the method can safely
        /// run a second time, as it does when an EncodeFrame failure is followed by FinishEncoding.
        /// </summary>
        private void ReleaseEncoder()
        {
            encoder?.Stop();
            encoder?.Release();
            encoder = null;

            ReleaseEgl();

            muxer?.Stop();
            muxer?.Release();
            muxer = null;

            // -1 marks that no muxer track exists.
            trackIndex = -1;
        }

        private void ReleaseEgl()
        {
            // Because the handles are reset to the EGL14 "no" values at the end, a second call
            // skips the destroy calls.
            if (eglDisplay != null)
            {
                if (eglDisplay != EGL14.EglNoDisplay)
                {
                    EGL14.EglDestroySurface(eglDisplay, eglSurface);
                    EGL14.EglDestroyContext(eglDisplay, eglContext);
                    EGL14.EglReleaseThread();
                    EGL14.EglTerminate(eglDisplay);
                }
            }

            this.surface?.Release();
            this.surface = null;

            eglDisplay = EGL14.EglNoDisplay;
            eglContext = EGL14.EglNoContext;
            eglSurface = EGL14.EglNoSurface;
        }
        #endregion

        #region 預覽核心

        /// <summary>
        /// 每滴答更新畫面至緩存
        /// </summary>
        /// <param name="gl"></param>
        public void OnDrawFrame(Javax.Microedition.Khronos.Opengles.IGL10 gl)
        {
            // Runs on the GL view's render thread for each frame. A new bitmap is shown only while
            // playing and when the loader has one ready; otherwise the last shown image is redrawn
            // so the view keeps a picture.
            if (!isStop && playBitmaps.TryDequeue(out var bitmap))
            {
                playCount++;
                gLBitmap.Draw(gl, bitmap);
                // 釋放上次播放的圖片
                if (lastBitmap != null)
                {
                    // The previous bitmap can be recycled because Draw has already uploaded the
                    // new one into the texture.
                    if (!lastBitmap.IsRecycled)
                        lastBitmap.Recycle();
                }

                lastBitmap = bitmap;

                // At the last frame, playback stops and its state resets, with isFirstStart set so
                // the next Start launches a fresh loader from frame 0. Example: with FrameCount
                // 120, the 120th bitmap triggers this and progress reports 0.
                if (playCount == FrameCount)
                {
                    isStop = true;
                    isFirstStart = true;
                    playCount = 0;
                    if (previewFrameBitmap != null && !previewFrameBitmap.IsRecycled)
                        gLBitmap.Draw(gl, previewFrameBitmap);
                }
                // The null status marks a playback update, as opposed to CreateMp4's Done or
                // Error.
                updateProgress?.Invoke(playCount, null);
            }
            else
            {
                if (lastBitmap != null)
                    gLBitmap.Draw(gl, lastBitmap);
            }
        }
        /// <summary>
        /// 換畫布
        /// </summary>
        /// <param name="gl"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public void OnSurfaceChanged(Javax.Microedition.Khronos.Opengles.IGL10 gl, int width, int height)
        {

            // Called when the view's size changes. The viewport covers the whole surface, and both
            // matrix stacks are reset to identity, with a perspective applied to the projection.
            gl.GlViewport(0, 0, width, height);
            gl.GlMatrixMode(GL10.GlProjection);
            gl.GlLoadIdentity();
            GLU.GluPerspective(gl, 90.0f, width / height, 0.0f, 0.0f);
            gl.GlMatrixMode(GL10.GlModelview);
            gl.GlLoadIdentity();
        }

        /// <summary>
        /// 初始化OpenGL畫布預覽參數，加入第一幀至畫布作為纖維用
        /// </summary>
        /// <param name="gl"></param>
        /// <param name="config"></param>
        public void OnSurfaceCreated(Javax.Microedition.Khronos.Opengles.IGL10 gl, Javax.Microedition.Khronos.Egl.EGLConfig config)
        {
            // Creates the texture and fills it with the preview frame, so OnDrawFrame has a bound
            // texture to draw into before playback starts.
            gLBitmap.LoadGLTexture(gl, previewFrameBitmap);
        }
        #endregion

    }

    /// <summary>
    /// OpenGL渲染貼圖核心
    /// </summary>
    public class GLBitmap
    {
        /// <summary>
        /// The bottom vertices take t = 1 and the top ones t = 0, so the bitmap's first row appears
        /// at the top of the quad.
        /// </summary>
        readonly float[] texture =
        {
            0f, 1f,
            0f, 0f,
            1f, 1f,
            1f, 0f
        };

        /// <summary>
        /// The four corners of a full-viewport square, in the order a triangle strip needs:
        /// bottom-left, top-left, bottom-right, top-right.
        /// </summary>
        readonly float[] vertices =
        {
            -1f, -1f, 0f,
            -1f, 1f, 0f,
            1f, -1f, 0f,
            1f, 1f, 0f
        };

        readonly Java.Nio.FloatBuffer textureBuffer;

        readonly Java.Nio.FloatBuffer vertexBuffer;

        readonly int[] textures = new int[1];

        public GLBitmap()
        {
            // GL reads these arrays from native memory, so they go in direct buffers in native
            // byte order at 4 bytes per float. Position(0) rewinds after Put so drawing starts at
            // the first value.
            Java.Nio.ByteBuffer vertexByteBuffer = Java.Nio.ByteBuffer.AllocateDirect(vertices.Length * 4);
            vertexByteBuffer.Order(Java.Nio.ByteOrder.NativeOrder());
            vertexBuffer = vertexByteBuffer.AsFloatBuffer();
            vertexBuffer.Put(vertices);
            vertexBuffer.Position(0);

            Java.Nio.ByteBuffer textureByteBuffer = Java.Nio.ByteBuffer.AllocateDirect(texture.Length * 4);
            textureByteBuffer.Order(Java.Nio.ByteOrder.NativeOrder());
            textureBuffer = textureByteBuffer.AsFloatBuffer();
            textureBuffer.Put(texture);
            textureBuffer.Position(0);
        }

        /// <summary>
        /// LoadGLTexture 加載畫面
        /// </summary>
        /// <param name="gl">IGL 畫布介面</param>
        /// <param name="firstBitmap">第一幀，給Texture初始框架用</param>
        public void LoadGLTexture(Javax.Microedition.Khronos.Opengles.IGL10 gl, Bitmap firstBitmap)
        {
            // Generates the single texture id kept in textures[0] and sizes the texture from
            // firstBitmap. Later Draw calls upload new images into this same texture.
            gl.GlGenTextures(1, textures, 0);
            gl.GlBindTexture(GL10.GlTexture2d, textures[0]);
            gl.GlTexParameterf(GL10.GlTexture2d, GL10.GlTextureMinFilter, GL10.GlNearest);
            gl.GlTexParameterf(GL10.GlTexture2d, GL10.GlTextureMagFilter, GL10.GlLinear);
            GLUtils.TexImage2D(GL10.GlTexture2d, 0, firstBitmap, 0);
            gl.GlEnable(GL10.GlTexture2d);
            gl.GlShadeModel(GL10.GlSmooth);
            gl.GlClearColor(0f, 0f, 0f, 0.5f);
            gl.GlClearDepthf(1f);
            gl.GlEnable(GL10.GlDepthTest);
            gl.GlDepthFunc(GL10.GlLequal);
            gl.GlHint(GL10.GlPerspectiveCorrectionHint, GL10.GlNicest);
            return;
        }

        /// <summary>
        /// Draw 實際渲染畫面核心
        /// </summary>
        /// <param name="gl"></param>
        /// <param name="b"></param>
        public void Draw(Javax.Microedition.Khronos.Opengles.IGL10 gl, Bitmap b)
        {
            gl.GlClear(GL10.GlColorBufferBit | GL10.GlDepthBufferBit);
            gl.GlLoadIdentity();
            // Each call re-uploads b into the bound 2D texture, replacing the previous image, so b
            // can be recycled after Draw returns.
            GLUtils.TexImage2D(GL10.GlTexture2d, 0, b, 0);
            gl.GlBindTexture(GL10.GlTexture2d, textures[0]);

            gl.GlEnableClientState(GL10.GlVertexArray);
            gl.GlEnableClientState(GL10.GlTextureCoordArray);

            gl.GlFrontFace(GL10.GlCcw);
            gl.GlVertexPointer(3, GL10.GlFloat, 0, vertexBuffer);
            gl.GlTexCoordPointer(2, GL10.GlFloat, 0, textureBuffer);
            // vertices.Length / 3 = 4 vertices, drawn as two triangles.
            gl.GlDrawArrays(GL10.GlTriangleStrip, 0, vertices.Length / 3);

            gl.GlDisableClientState(GL10.GlVertexArray);
            gl.GlDisableClientState(GL10.GlTextureCoordArray);

            return;
        }
    }
    /// <summary>
    /// 解碼器
    /// </summary>
    public class DecodeFileWorker
    {
        /// <summary>
        /// 畫面順序
        /// </summary>
        public readonly int frameIndex;
        /// <summary>
        /// Set by the task from GetDecodeTask; read it only after that task has completed.
        /// </summary>
        public Bitmap bitmap;

        readonly string path;
        public DecodeFileWorker(int frameIndex, string path)
        {
            this.frameIndex = frameIndex;
            this.path = path;
        }
        /// <summary>
        /// 壓縮像素
        /// </summary>
        /// <returns></returns>
        public Task GetDecodeTask()
        {
            return Task.Run(() =>
            {
                // InSampleSize 2 halves each side, so a 1080 × 1080 PNG decodes to 540 × 540 and
                // uses a quarter of the memory.
                var decodeOption = new BitmapFactory.Options() { InJustDecodeBounds = false, InSampleSize = 2 };
                var bytes = ICM.Resolve<IFileService>().ReadAllByte(path, false);
                bitmap = BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length, decodeOption);
            });
        }
    }
}
