/*
 * Renders SVG markup, held as an XElement or a string, into PNG bytes with SkiaSharp, and stores
 * app-specific metadata inside SVG text. The rendering methods size a bitmap from the element's
 * width and height, filling those in from the first path's bounds when they are missing, then draw
 * the parsed SVG picture and encode it as PNG. InsertAttribute writes each metadata value as a
 * child of the root, and GetAttribute reads it back by the same name; both return an empty string
 * when the content cannot be parsed. Other helpers tile an image, extract a gradient, and draw a
 * paint or a kaleidoscope triangle.
 */
using ScanCanvas.Structures;

using SkiaSharp;
using SkiaSharp.Extended.Svg;

using System.Globalization;
using System.Security.Cryptography;
using System.Xml.Linq;

using ScanCanvas.Figure;
using ScanCanvas.Figure.Paint;
using ScanCanvas.Skia;

using System.Text;

using ScanCanvas.SCUIElements;

namespace TelmeVo.Core.Models.Utils
{
    /// <summary>
    /// Svgを生成する関数群。
    /// </summary>
    public class SvgUtil
    {
        private const string TelvarixThumbnail = "telvarix-thumbnail";
        private const string TelvarixCanvasSize = "telvarix-canvas-size";
        private const string IncludedPatternsId = "telvarix-included-patternsid";
        private const string AvailabilityStatus = "telvarix-availabilitystatus";
        private const string AppVersion = "telvarix-app-version";
        private const string MinimumAvailableVersion = "telvarix-minimum-available-version";

        /// <summary>
        /// Svgから画像文字を作成する
        /// </summary>
        /// <param name="pattern"></param>
        /// <param name="imageSize"></param>
        /// <returns></returns>
        public static byte[] CreateImageBySvg(XElement pattern,DoubleSize imageSize, bool fitXY = true, bool scaleX = true)
        {
            // When width is missing, empty or not a number, the size comes from the bounds of the
            // d attribute of the first direct path child. That size is written back onto the
            // passed element, so the caller's element changes. If there is no such path, the empty
            // catch leaves the size at zero.
            if (pattern.GetWidth() == 0)
            {
                try
                {
                    var pathData = ScanCanvas.Figure.Svg.SvgParser.ParsePathDataDAttr(pattern.Element("path").Attribute("d").Value.ToString());
                    pattern.SetWidth(pathData.Bounds.Width.ToString());
                    pattern.SetHeight(pathData.Bounds.Height.ToString());
                }
                catch { }
            }

            // Scales the requested size to the SVG's aspect ratio, keeping the width when scaleX
            // is true and the height otherwise. Example: an SVG of 200x100 with imageSize 400x400
            // gives r = 2 and a 400x200 image; with scaleX false, r = 4 and the image is 800x400.
            // With fitXY false or a zero dimension, imageSize is used as given.
            if (fitXY && pattern.GetWidth()!=0 && pattern.GetHeight()!=0)
            {
                var r = scaleX? imageSize.W / pattern.GetWidth(): imageSize.H / pattern.GetHeight();
                imageSize.W = pattern.GetWidth() * r;
                imageSize.H = pattern.GetHeight() * r;
            }

            using SKBitmap bitmap = new SKBitmap((int)imageSize.W, (int)imageSize.H);
            using SKCanvas canvas = new SKCanvas(bitmap);
            using SKPicture picture = new SKSvg(new SKSize((float)imageSize.W,(float)imageSize.H)).Load(pattern.CreateReader());
            canvas.DrawPicture(picture);
            using SKData png = bitmap.Encode(SKEncodedImageFormat.Png, 100);
            return png.ToArray();
        }

        public static byte[] CreateImageBySvg(XElement pattern)
        {
            if (pattern.GetWidth() == 0)
            {
                try
                {
                    var pathData = ScanCanvas.Figure.Svg.SvgParser.ParsePathDataDAttr(pattern.Element("path").Attribute("d").Value.ToString());
                    pattern.SetWidth(pathData.Bounds.Width.ToString());
                    pattern.SetHeight(pathData.Bounds.Height.ToString());
                }
                catch { }
            }

            var width = 0f;
            var height = 0f;
            // If there is still no positive width and height after the path fallback, a 500x500
            // bitmap is used. Unlike the other overload, this one does no fitting to a requested
            // size.
            if (pattern.GetWidth() > 0 && pattern.GetHeight() > 0)
            {
                width = pattern.GetWidth();
                height = pattern.GetHeight();
            }
            else
            {
                width = 500;
                height = 500;
            }

            using SKBitmap bitmap = new SKBitmap((int)width, (int)height);
            using SKCanvas canvas = new SKCanvas(bitmap);
            using SKPicture picture = new SKSvg(new SKSize(width, height)).Load(pattern.CreateReader());
            canvas.DrawPicture(picture);
            using SKData png = bitmap.Encode(SKEncodedImageFormat.Png, 100);
            return png.ToArray();
        }

        /// <summary>
        /// Svgから画像文字を作成する
        /// </summary>
        /// <param name="pattern"></param>
        /// <param name="minHeight"></param>
        /// <returns></returns>
        public static byte[] CreateImageByEmbFontString(XElement pattern, int minHeight = 28)
        {
            // Width is rounded up before the int cast, so 49.2 gives a 50-pixel bitmap instead of
            // 49. Height is only truncated by the cast.
            var width = Math.Ceiling(pattern.GetWidth());
            var height = pattern.GetHeight();
            // Short text is scaled up to minHeight while keeping its ratio. For example, 50x14
            // becomes 100x28. A height of 0 gives no ratio, so the width is kept.
            if (height<minHeight)
            {
                var ratio = width / height;
                height = minHeight;
                width = double.IsFinite(ratio) ? ratio * height : width;
            }               
            using SKBitmap bitmap = new SKBitmap((int)width, (int)height);
            using SKCanvas canvas = new SKCanvas(bitmap);
            using SKPicture picture = new SKSvg(new SKSize((float)width,height)).Load(pattern.CreateReader());
            canvas.DrawPicture(picture);
            using SKData png = bitmap.Encode(SKEncodedImageFormat.Png, 100);
            return png.ToArray();
        }
        /// <summary>
        /// 画像をタイル貼りして目標サイズの画像を作成する
        /// </summary>
        /// <param name="imageBytes"></param>
        /// <param name="targetWidth"></param>
        /// <param name="targetHeight"></param>
        /// <returns></returns>
        public static byte[] TileImage(byte[] imageBytes,double targetWidth, double targetHeight)
        {
            using SKBitmap baseBitmap = SKBitmap.Decode(imageBytes);
            using SKBitmap tileMap = new SKBitmap((int)targetWidth, (int)targetHeight);
            using SKCanvas canvas = new SKCanvas(tileMap);
            using SKPaint paint = new SKPaint();
            //Repeatタイルモードを設定
            paint.Shader = SKShader.CreateBitmap(baseBitmap, SKShaderTileMode.Repeat, SKShaderTileMode.Repeat);
            //指定した範囲に貼り付ける
            canvas.DrawRect(0, 0, (float)targetWidth, (float)targetHeight, paint);
            // Repeat mode lays copies from the top-left corner. A 30x30 image on a 100x70 target
            // gives three full columns plus a 10-pixel strip, and two full rows plus a 10-pixel
            // strip. Fractional targets are truncated to whole pixels.
            return tileMap.Encode(SKEncodedImageFormat.Png, 100).ToArray();
        }

        /// <summary>
        /// XDocument.Load throws on malformed input, and the exception reaches the caller.
        /// </summary>
        public static string GetSVGGradientContent(string svgContent, string name)
        {
            using StringReader sr = new StringReader(svgContent);
            var rootEle = XDocument.Load(sr).Root;
            var defsEle = rootEle.Elements().Where(e => e.Name.LocalName == "defs");
            // When the root has a defs child, only the first defs is searched, and a gradient
            // nested deeper is not found. A defs with no gradient returns an empty string rather
            // than falling back to the root's own children.
            var gradientEle = defsEle.Any()
                ? defsEle.FirstOrDefault().Elements().FirstOrDefault(e =>
                    e.Name.LocalName == "linearGradient" || e.Name.LocalName == "radialGradient")
                : rootEle.Elements().FirstOrDefault(e =>
                    e.Name.LocalName == "linearGradient" || e.Name.LocalName == "radialGradient");
            if (gradientEle == null)
                return string.Empty;
            // The id is overwritten with name, and only that element's XML is returned. The loaded
            // document is discarded.
            gradientEle.SetAttributeValue("id", name);
            return gradientEle.ToString();
        }
        #region Private Method

        /// <summary>
        /// SVGを挿入に追加
        /// </summary>
        /// <param name="svgContent">SVG</param>
        /// <param name="thumbnailBase64">base64作成されたthumbnail</param>
        /// <returns>出力結果</returns>
        public static string InsertTelvarixThumbnail(string svgContent, string thumbnailBase64)
                    => InsertAttribute(svgContent, TelvarixThumbnail, thumbnailBase64);

        /// <summary>
        /// 追加の属性を適切なファイルから抽出する
        /// </summary>
        /// <param name="svgContent">SVG</param>
        /// <returns>thumbnail base64</returns>
        public static string GetTelvarixThumbnail(string svgContent)
                    => GetAttribute(svgContent, TelvarixThumbnail);

        /// <summary>
        /// キャンバスのサイズをSVGファイルへ挿入する
        /// </summary>
        /// <param name="svgContent">SVG</param>
        /// <param name="sizeString">キャンバスサイズ</param>
        /// <returns>出力結果</returns>
        public static string InsertTelvarixCanvasSize(string svgContent, string sizeString)
                    => InsertAttribute(svgContent, TelvarixCanvasSize, sizeString);

        /// <summary>
        /// キャンバスのサイズを属性から取り出す
        /// </summary>
        /// <param name="svgContent">SVG</param>
        /// <returns>キャンバスサイズ</returns>
        public static string GetTelvarixCanvasSize(string svgContent)
                    => GetAttribute(svgContent, TelvarixCanvasSize);

        /// <summary>
        /// 元ファイルに借りるすべてのパターンのIDをSVGファイルに挿入
        /// </summary>
        /// <param name="svgContent">SVG</param>
        /// <param name="patternsid"></param>
        /// <returns>出力結果</returns>
        public static string InsertTelvarixIncludedPatternsId(string svgContent, string patternsid)
            => InsertAttribute(svgContent, IncludedPatternsId, patternsid);

        /// <summary>
        /// 元ファイルに借りるのすべてのパターンのID取り出す
        /// </summary>
        /// <param name="svgContent">SVG</param>
        /// <returns>パターンのID</returns>
        public static string GetTelvarixIncludedPatternsId(string svgContent)
        {
            string includedPatternsid = GetAttribute(svgContent, IncludedPatternsId);
            // Trailing commas are removed, so "a,b,," becomes "a,b". A missing entry gives an
            // empty string.
            if (string.IsNullOrEmpty(includedPatternsid))
                return string.Empty;
            else
                return includedPatternsid.TrimEnd(',');
        }

        public static string InsertTelvarixAvailabilityStatus(string svgContent,int availabilityStatus)
            => InsertAttribute(svgContent, AvailabilityStatus, availabilityStatus.ToString());

        public static int GetTelvarixAvailabilityStatus(string svgContent)
        {
            var val = GetAttribute(svgContent, AvailabilityStatus);
            // A missing or non-numeric entry gives 0. NumberStyles.Number with invariant culture
            // also accepts signs and thousands separators, so "1,000" reads as 1000.
            if(!int.TryParse(val,NumberStyles.Number,CultureInfo.InvariantCulture, out var res))
            {
                return 0;
            }
            return res;
        }

        /// <summary>
        /// app versionをSVGファイルに挿入
        /// </summary>
        /// <param name="svgContent"></param>
        /// <returns></returns>
        public static string InsertAppVersion(string svgContent)
            => InsertAttribute(svgContent,AppVersion, ScanCanvasUtil.GetAppVersionForFCM().ToString());

        public static string GetAppVersion(string svgContent)
            => GetAttribute(svgContent, AppVersion);

        public static string InsertTelvarixMinimumAvailableVersion(string svgContent,string minimumAvailableVersion)
            => InsertAttribute(svgContent,MinimumAvailableVersion,minimumAvailableVersion);

        public static string GetTelvarixMinimumAvailableVersion(string svgContent)
            => GetAttribute(svgContent, MinimumAvailableVersion);

        /// <summary>
        /// SVGファイルの中に指定した属性を挿入する
        /// </summary>
        /// <param name="svgContent">SVG</param>
        /// <param name="key">属性名</param>
        /// <param name="value">値</param>
        /// <returns>出力の結果</returns>
        private static string InsertAttribute(string svgContent, string key, string value)
        {
            try
            {
                using StringReader sr = new StringReader(svgContent);
                var xDoc = XDocument.Load(sr);
                var rootEle = xDoc.Root;
                // Adds a child element named by key with the value as its text, not an XML
                // attribute. Each call appends a new element, so inserting a key twice leaves two
                // entries and GetAttribute reads only the first. The element has no namespace, so
                // under a default SVG namespace it is written with xmlns="".
                XElement insertEle = new XElement(key) { Value = value };
                rootEle.Add(insertEle);
                // XDocument.ToString omits any XML declaration and indents the output, so the
                // returned text can differ from the input in more than the added element.
                return xDoc.ToString();
            }
            catch
            {
                // On any parse failure the result is an empty string; SvgCreator then keeps the SVG
                // without the thumbnail.
                return string.Empty;
            }
        }

        /// <summary>
        /// 指定した属性を取り出す
        /// </summary>
        /// <param name="svgContent">SVG</param>
        /// <returns>出力結果</returns>
        private static string GetAttribute(string svgContent, string key)
        {
            try
            {
                // Null or empty content or key returns an empty string without parsing.
                if (string.IsNullOrEmpty(svgContent) || string.IsNullOrEmpty(key))
                    return string.Empty;
                using StringReader sr = new StringReader(svgContent);
                var xDoc = XDocument.Load(sr);
                var rootEle = xDoc.Root;
                // Looks only at direct children of the root whose namespace-free name matches key,
                // which is how InsertAttribute creates them. A missing element gives an empty
                // string, not null.
                return rootEle.Element(XName.Get(key))?.Value ?? string.Empty;
            }
            catch
            {
                return string.Empty;
            }
        }
        #endregion

        /// <summary>
        /// Fills the whole imageSize rectangle with the paint on a premultiplied RGBA bitmap.
        /// Fractional sizes are truncated to whole pixels.
        /// </summary>
        public static byte[] CreateImageByPaint(IPaint paint, DoubleSize imageSize)
        {
            using SKBitmap bitmap = new SKBitmap((int)imageSize.W, (int)imageSize.H, SKColorType.Rgba8888, SKAlphaType.Premul);
            using SKCanvas canvas = new SKCanvas(bitmap);
            var rectShape = new Shape(PathSegmentCollections.FromRect(new Rect(DoublePoint.Empty, imageSize)));
            rectShape.Draw(canvas,false, paint);
            return bitmap.Encode(SKEncodedImageFormat.Png, 50).ToArray();
        }

        public static byte[] CreateKaleidoscopePiece(SvgKaleidoscopePaint paint, DoubleSize imageSize, DoublePoint location)
        {
            using SKBitmap bitmap = new SKBitmap((int)imageSize.W, (int)imageSize.H, SKColorType.Rgba8888, SKAlphaType.Premul);
            using SKCanvas canvas = new SKCanvas(bitmap);
            //6角形の長さは2辺分
            paint = paint.ChangeSize(new DoubleSize(imageSize.H * 4, imageSize.H * 2)) as SvgKaleidoscopePaint;
            paint.Location = location;
            paint.Unit = SvgPaintUnit.ObjectBoundingBox;
            var fullH = (float)imageSize.H;
            var halfW = (float)imageSize.W / 2;
            // The triangle has its apex at the origin and its base corners at (-W/2, H) and (W/2,
            // H). Translating by W/2 moves the apex to the top centre, so for a 100x86 image the
            // corners land at (50, 0), (0, 86) and (100, 86).
            var leftPoint = new DoublePoint(-halfW, fullH);
            var rightPoint = new DoublePoint(halfW, fullH);
            var includeShape = new Shape(PathSegmentCollections.FromPoints(new[]
            {DoublePoint.Empty,leftPoint,rightPoint},true));
            includeShape.CanvasOrigin = SKPoint.Empty;
            canvas.Concat(SKMatrix.CreateTranslation(halfW, 0));
            includeShape.Draw(canvas,false, paint);
            return bitmap.Encode(SKEncodedImageFormat.Png, 50).ToArray();
        }

        /// <summary>
        /// Renders an SVG string at a fixed width and height and writes the PNG to savePath,
        /// replacing any existing file there.
        /// </summary>
        public static void CreateImage(string svg, int width, int height, string savePath)
        {
            using MemoryStream svgStream = new();
            var buffer = Encoding.UTF8.GetBytes(svg);
            svgStream.Write(buffer, 0, buffer.Length);
            svgStream.Flush();
            // Writing left the stream position at the end, so it must be reset before Load can
            // read from the start.
            svgStream.Position = 0;

            SKSvg skSvg = new SKSvg(new SKSize(width, height));
            skSvg.Load(svgStream);

            using FileStream pngStream = new FileStream(savePath, FileMode.Create);
            using SKBitmap bitmap = new SKBitmap(width, height);
            using SKCanvas canvas = new SKCanvas(bitmap);
            canvas.DrawPicture(skSvg.Picture);

            bitmap.Encode(SKEncodedImageFormat.Png, 100).SaveTo(pngStream);
        }
    }
}
