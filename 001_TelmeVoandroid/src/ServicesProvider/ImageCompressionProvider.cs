/*
 * Turns images given as base64 text, streams, bitmaps, byte arrays or file paths into byte arrays
 * or bitmaps that fit a pixel or byte limit. It uses Android bitmap decoding and encoding, plus
 * SkiaSharp for one resizing pass. The stream methods read the EXIF orientation first, rewind,
 * decode, rotate by the angle ExifInterfaceUtil.GetRotate gives, and re-encode. They close the
 * given stream whatever happens and signal failure with null bytes and zero sizes, so those
 * streams must be seekable. DecodeImage feeds its encoding into CompressImageOverSize, which keeps
 * shrinking dimensions until the bytes fit, while the quality methods lower encoder quality in
 * steps of 10.
 */
using TelmeVo.Core.Models.Services;
using System;
using System.IO;
using Android.Graphics;
using Java.Nio;
using TelmeVo.android.Utils;
using Android.Media;
using SkiaSharp;
using Android.Runtime;
using static Android.Content.ClipData;
using Orientation = Android.Media.Orientation;

namespace TelmeVo.android.ServicesProvider
{
    public class ImageCompressionProvider : IImageCompressionService
    {
        /// <summary>
        /// The limit is maxSize megabytes of 1024*1024 bytes, so 0.5 means 524,288 bytes; JPEG
        /// quality starts at 100, falls by 10 per retry, and the last try is at quality 0, which is
        /// returned even if still over the limit.
        /// </summary>
        public byte[] CompressImage(string imageBase64, double maxSize)
        {
            byte[] bytes = Android.Util.Base64.Decode(imageBase64, Android.Util.Base64Flags.Default);
            int q = 100;
            using (Bitmap bmp = BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length))
            using (MemoryStream stream = new MemoryStream())
            {
                bmp.Compress(Bitmap.CompressFormat.Jpeg, q, stream);
                while (stream.Length > maxSize * 1024 * 1024 && q > 0)
                {
                    q -= 10;
                    // Rewinding and truncating clears the earlier encoding; otherwise each retry
                    // would be appended after it and the length would only grow.
                    stream.Seek(0, System.IO.SeekOrigin.Begin);
                    stream.SetLength(0);
                    bmp.Compress(Bitmap.CompressFormat.Jpeg, q, stream);
                }
                return stream.ToArray();
            }
        }
        /// <summary>
        /// 处理图片 压缩图片
        /// </summary>
        /// <param name="stream">图片流</param>
        /// <param name="maxSize">图片最大尺寸</param>
        public (byte[] bytes, int width, int height) CompressImage(Stream stream, int maxSize = 960)
        {
            // Reading the orientation moves the stream position, hence the rewind before the size
            // probe.
            int orientation = ExifInterfaceUtil.GetExifOrientation(stream);
            stream.Seek(0, System.IO.SeekOrigin.Begin);

            //解析bitmap 不用加载到内存
            BitmapFactory.Options options = new BitmapFactory.Options();
            // With this flag the decode allocates no pixels and only fills OutWidth and OutHeight;
            // the second rewind lets the real decode start from the first byte again.
            options.InJustDecodeBounds = true;
            BitmapFactory.DecodeStream(stream, null, options);
            stream.Seek(0, System.IO.SeekOrigin.Begin);
            //按照宽高计算sampleSize 再次解析
            int sampleSize = CalculateInSampleSize(options, maxSize, maxSize);
            // The result is not clamped to maxSize: a 1400-pixel-wide image gives round(1400/960)
            // = round(1.46) = 1 and is decoded at full size.
            options.InSampleSize = sampleSize;
            options.InJustDecodeBounds = false;
            try
            {
                // A stream Android cannot decode yields a null bitmap, and the Width access then
                // throws into the catch below.
                using (Bitmap bmp = BitmapFactory.DecodeStream(stream, null, options))
                {
                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        // 位图旋转角度
                        int rotate = ExifInterfaceUtil.GetRotate((Orientation)orientation);
                        // 矩阵 步骤一：计算图片旋转角度
                        Matrix matrix = new Matrix();
                        matrix.PostRotate(rotate);
                        // The rotated copy swaps width and height for quarter turns, so the
                        // returned sizes describe the image as rotated, not as stored.
                        using (Bitmap resultBitmap = Bitmap.CreateBitmap(bmp, 0, 0, bmp.Width, bmp.Height, matrix, true))
                        {

                            // Encoded once at full JPEG quality; no byte limit applies in this
                            // overload.
                            resultBitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, memoryStream);
                            return (memoryStream.ToArray(), resultBitmap.Width, resultBitmap.Height);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Callers must test bytes for null; the exception itself is dropped.
                return (null, 0, 0);
            }
            finally
            {
                try
                {
                    // The caller's stream is closed on success and failure alike, and errors from
                    // closing are ignored, so it cannot be reused afterwards.
                    stream?.Close();
                }
                catch { }
            }

        }
        /// <summary>
        /// 计算缩放比
        /// 1 = 100%，2 = 50%(二分之一)..根据你们宽高计算出缩放的值
        /// </summary>
        private static int CalculateInSampleSize(BitmapFactory.Options options, int reqWidth, int reqHeight)
        {
            // Scales by the longer side only: a 3000x4000 portrait with 960x960 requested gives
            // round(4000/960) = round(4.17) = 4, and images within both limits keep 1.
            int height = options.OutHeight;
            int width = options.OutWidth;
            int sampleSize = 1;
            if (height > reqHeight || width > reqWidth)
            {
                if (width > height)
                {
                    // Math.Round rounds halves to even, so 2400/960 = 2.5 becomes 2, not 3.
                    sampleSize = (int)Math.Round((float)width / (float)reqWidth);
                }
                else
                {
                    sampleSize = (int)Math.Round((float)height / (float)reqHeight);
                }
            }
            return sampleSize;
        }


        /// <summary>
        /// 处理图片 压缩图片
        /// </summary>
        /// <param name="stream">图片流</param> 
        public (byte[] bytes, int width, int height, bool isOverSize) DecodeImage(Stream stream,Extension extension, bool checkModifyImageSize = false)
        {
            // BMP and PNG sources are encoded as lossless PNG; every other extension is encoded as
            // JPEG.
            Bitmap.CompressFormat  format = extension == Extension.BMP || extension == Extension.PNG ? Bitmap.CompressFormat.Png : Bitmap.CompressFormat.Jpeg;
            int orientation = ExifInterfaceUtil.GetExifOrientation(stream);
            stream.Seek(0, System.IO.SeekOrigin.Begin);

            try
            {
                BitmapFactory.Options options = new BitmapFactory.Options();
                // Sample size 1 decodes at full resolution; size is handled afterwards by byte
                // count, not by pixels.
                options.InSampleSize = 1;

                options.InJustDecodeBounds = false;
                using (Bitmap bmp = BitmapFactory.DecodeStream(stream, null, options))
                {
                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        // 位图旋转角度
                        int rotate = ExifInterfaceUtil.GetRotate((Orientation)orientation);
                        // 矩阵 步骤一：计算图片旋转角度
                        Matrix matrix = new Matrix();
                        matrix.PostRotate(rotate);
                        using (Bitmap resultBitmap = Bitmap.CreateBitmap(bmp, 0, 0, bmp.Width, bmp.Height, matrix, true))
                        {
                            resultBitmap.Compress(format, 100, memoryStream);
                            //超过20MB的图片直接禁止发送
                            if(checkModifyImageSize && memoryStream.ToArray().Length > 20 * 1000*1000)
                            {
                                return (null, 0, 0, true);
                            }
                            // When shrinking is needed the result comes back as JPEG even if
                            // format was PNG.
                            var result = CompressImageOverSize(memoryStream.ToArray(), resultBitmap.Width, resultBitmap.Height, 20);
                            return (result.bytes, result.width, result.height, false);
                        }

                    }
                }
            }
            catch (Exception e)
            {
                // On failure isOverSize echoes checkModifyImageSize, so with the check on, a
                // decoding error also reports oversize.
                return (null, 0, 0,checkModifyImageSize);
            }
            finally
            {
                try
                {
                    stream?.Close();
                }
                catch { }
            }

        }


        /// <summary>
        /// Non-bitmaps and bitmaps already within maxImageSize on both sides are returned
        /// unchanged; otherwise the longer side becomes maxImageSize with the ratio kept, so
        /// 1920x1080 gives 960x540 and 1080x1920 gives 540x960.
        /// </summary>
        public object CompressImageObj(object bmp, int maxImageSize = 960)
        {
            try
            {
                Bitmap bitmap = bmp as Bitmap;
                if (bitmap == null)
                {
                    return bmp;
                }
                if (bitmap.Width <= maxImageSize && bitmap.Height <= maxImageSize)
                {
                    return bitmap;
                }
                double newWidth = bitmap.Width * 1.0;
                double newHeigth = bitmap.Height * 1.0;
                double x = newWidth / newHeigth;
                // Square or taller images take the else branch, so a 2000x2000 bitmap scales by
                // height to 960x960.
                if (newWidth > maxImageSize && newWidth > newHeigth)
                {
                    newWidth = maxImageSize;
                    newHeigth = newWidth / x;
                }
                else
                {
                    newHeigth = maxImageSize;
                    newWidth = newHeigth * x;
                }
                // Filtering is off, so scaling picks nearest pixels; the input bitmap is left as
                // it is and both stay with the caller.
                return Bitmap.CreateScaledBitmap(bitmap, (int)newWidth, (int)newHeigth, false);
            }
            catch
            {
                // Any error returns the original object.
                return bmp;
            }


        }



        /// <summary>
        /// Shrinks by recursion: each pass scales both sides by limit/length, re-encodes as JPEG at
        /// quality 100 and checks again. A 30 MiB encoding at maxSize 20 scales by 0.667, taking
        /// 6000x4000 to 4000x2666. Width and height come back unchanged only when no pass runs.
        /// </summary>
        public (byte[] bytes, int width, int height) CompressImageOverSize(byte[] bytes, int width, int height, int maxSize = 20)
        {
            try
            {
                //不用压缩
                if (bytes.Length <= maxSize * 1024 * 1024)
                {
                    return (bytes, width, height);
                }
                float resize = (maxSize * 1024 * 1024) * 1f / bytes.Length;
                using (MemoryStream stream = new MemoryStream(bytes))
                using (SKBitmap sKBitmap = SKBitmap.Decode(stream))
                {
                    // Scaling each side by the byte ratio cuts the pixel count by about the square
                    // of that ratio.
                    SKSizeI newSize = new SKSizeI((int)(sKBitmap.Width * resize), (int)(sKBitmap.Height * resize));
                    using (SKBitmap newBitMap = sKBitmap.Resize(newSize, SKFilterQuality.High))
                    using (SKData data = newBitMap.Encode(SKEncodedImageFormat.Jpeg, 100))
                    {
                        return CompressImageOverSize(data.ToArray(), newBitMap.Width, newBitMap.Height, maxSize);
                    }
                }

            }
            catch
            {
                // Any decode or resize error returns the input bytes and sizes untouched.
                return (bytes, width, height);
            }
        }


        /// <summary>
        /// Image bytes over maxSize MB are shrunk as by the byte[] overload; anything else is returned
        /// as it is.
        /// </summary>
        public object CompressImageOverSize(object obj, int maxSize = 20)
        {
            // Width and height are passed as 0 and dropped; only the bytes are returned.
            return obj is byte[] bytes ? CompressImageOverSize(bytes, 0, 0, maxSize).bytes : obj;
        }

        /// <summary>
        /// 按质量压缩图片并压缩体积
        /// </summary>
        /// <param name="perMb">单个Mb的大小 默认是1000Kb 有些图片太大 请将此数据调大 移动端调整为1024*1024 PC端调整为1000*1000 因为android的压缩是按2的倍数压的</param>
        public byte[] CompressImageSizeByQuality(object data, Extension type, double limitSize = 10, int perMb = 1024)
        {
            // The limit is limitSize * perMb * perMb bytes: the defaults give 10 * 1024 * 1024 =
            // 10,485,760, and perMb 1000 gives 10,000,000. Byte arrays, streams and file paths are
            // decoded. Any other type, an undecodable input or any error returns an empty array,
            // and a given stream is left open.
            try
            {
                if (data is byte[] bytes)
                {
                    using (Bitmap bmp = BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length))
                    {
                        return CompressImageToLimitSize(bmp, type, limitSize * perMb * perMb);
                    }
                }
                else if (data is Stream stream)
                {
                    using (Bitmap bmp = BitmapFactory.DecodeStream(stream))
                    {

                        return CompressImageToLimitSize(bmp, type, limitSize * perMb * perMb);
                    }
                }
                else if (data is string path)
                {
                    using (Bitmap bmp = BitmapFactory.DecodeFile(path))
                    {
                        return CompressImageToLimitSize(bmp, type, limitSize * perMb * perMb);
                    }
                }
                else
                {
                    return new byte[] { };
                }               
            }
            catch
            {
                return new byte[] { };
            }
        }

        private byte[] CompressImageToLimitSize(Bitmap bmp, Extension type, double limitSize)
        {
            int quality = 100;
            using (MemoryStream stream = new MemoryStream())
            {
                // Only PNG is kept as PNG here; BMP, unlike in DecodeImage, becomes JPEG.
                bmp.Compress(type == Extension.PNG ? Bitmap.CompressFormat.Png : Bitmap.CompressFormat.Jpeg, quality, stream);
                byte[] compressedData = stream.ToArray();
                // At most ten encodings are tried, at qualities 100, 90 and so on down to 10.
                while (compressedData.Length > limitSize)
                {
                    quality -= 10; 
                    if (quality <= 0)
                    {
                        // When quality reaches 0 this returns the last encoding tried, at
                        // quality 10, which is still above the limit.
                        return compressedData; 
                    } 
                    // A fresh stream per retry keeps compressedData to the latest encoding alone.
                    using (MemoryStream compressedStream = new MemoryStream())
                    {
                        bmp.Compress(type == Extension.PNG ? Bitmap.CompressFormat.Png : Bitmap.CompressFormat.Jpeg, quality, compressedStream);
                        compressedData = compressedStream.ToArray();
                        compressedStream.Close();
                    }
                }
                return compressedData;
            }
        }


    

    }
}
