/*
 * Extension methods that read and write sizing and flag attributes on SVG XElements; SvgUtil uses
 * them to size rendered bitmaps. Every method catches its own exceptions, so a missing or
 * malformed attribute yields a default value instead of an error. Numbers are parsed with
 * invariant culture after unit suffixes are stripped. Width and height setters create the
 * attribute when it is missing, while the viewBox and enable-background setters only change one
 * that already exists.
 */
using ScanCanvas.Structures;

using SkiaSharp;

using System.Globalization;
using System.Xml.Linq;
using System.Xml.XPath;

namespace TelmeVo.Core.Models.Utils
{
    public static class XElementExtention
    {
        /// <summary>
        /// 幅と高さをmm単位で取得
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static (float width, float height) GetInchWidthAndHeight(this XElement element)
        {
            var width = 0.0f;
            var height = 0.0f;
            try
            {
                var widthAttribute = element.Attribute("width");
                // A missing width attribute makes .Value throw, and the catch turns that into (0,
                // 0). An empty value returns (0, 0) directly.
                if (string.IsNullOrEmpty(widthAttribute.Value))
                {
                    return (width, height);
                }

                var heightAttribute = element.Attribute("height");
                if (string.IsNullOrEmpty(heightAttribute.Value))
                {
                    return (width, height);
                }
                // The unit is chosen from the width alone. If width contains "mm", both values are
                // read as millimetres, so "25.4mm" gives 25.4. Otherwise both are read as pixels
                // after removing "px" and converted with PixelToMM.
                if (widthAttribute.Value.Contains("mm"))
                {
                    width = float.Parse(widthAttribute.Value.Replace("mm", string.Empty), NumberStyles.Float, CultureInfo.InvariantCulture);
                    height = float.Parse(heightAttribute.Value.Replace("mm", string.Empty), NumberStyles.Float, CultureInfo.InvariantCulture);
                }
                else
                {
                    var widthPx = float.Parse(widthAttribute.Value.Replace("px", string.Empty), NumberStyles.Float, CultureInfo.InvariantCulture);
                    var heightPx = float.Parse(heightAttribute.Value.Replace("px", string.Empty), NumberStyles.Float, CultureInfo.InvariantCulture);
                    width = (float)ScanCanvas.Geometry.UnitConverter.PixelToMM(widthPx);
                    height = (float)ScanCanvas.Geometry.UnitConverter.PixelToMM(heightPx);
                }
                return (width, height);
            }
            catch (Exception)
            {
                // In the millimetre branch, a bad height keeps the width already parsed and
                // returns (width, 0). In the pixel branch, either failure returns (0, 0).
                return (width, height);
            }
        }

        /// <summary>
        /// 幅を取得(mm単位)
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static float GetWidth(this XElement element)
        {
            try
            {
                // Strips both "px" and "mm" and parses the number with no unit conversion, so
                // "100px" gives 100 and "50mm" gives 50. A missing attribute or another unit such
                // as "10cm" gives 0, as does a comma decimal separator under invariant culture.
                return float.Parse(element.Attribute("width").Value.Replace("px", string.Empty).Replace("mm", string.Empty), NumberStyles.Float, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// 幅を設定
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static XElement SetWidth(this XElement element, string value)
        {
            try
            {
                // SetAttributeValue adds the attribute if it is absent and replaces it otherwise;
                // a null value removes it.
                element.SetAttributeValue("width", value);
            }
            catch (Exception)
            {
                return element; ;
            }
            return element;
        }

        /// <summary>
        /// 高を取得
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static float GetHeight(this XElement element)
        {
            try
            {
                return float.Parse(element.Attribute("height").Value.Replace("px", string.Empty).Replace("mm", string.Empty), NumberStyles.Float, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// 高を設定
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static XElement SetHeight(this XElement element, string value)
        {
            try
            {
                element.SetAttributeValue("height", value);
            }
            catch (Exception)
            {
                return element;
            }
            return element;
        }

        /// <summary>
        /// サイズと位置を取得
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static string GetViewBox(this XElement element)
        {
            try
            {
                // A missing viewBox gives an empty string.
                return element.Attribute("viewBox").Value;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// サイズと位置を設定
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static XElement SetViewBox(this XElement element, string value)
        {
            try
            {
                // Only changes an existing viewBox. When the attribute is absent, the exception is
                // caught and the element is returned unchanged.
                element.Attribute("viewBox").Value = value;
                return element;
            }
            catch (Exception)
            {
                return element;
            }
        }

        public static string GetEnableBackground(this XElement element)
        {
            try
            {
                return element.Attribute("enable-background").Value;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        public static void SetEnableBackground(this XElement element,string value)
        {
            try
            {
                // An absent enable-background attribute is left absent; the value is silently not
                // applied.
                element.Attribute("enable-background").Value = value;
            }
            catch (Exception)
            {
            }
        }

        public static bool GetCanFlip(this XElement element)
        {
            try
            {
                // Flipping is allowed unless the attribute equals exactly "1"; a missing attribute
                // also allows it.
                return !element.Attribute("x-bilemb-nomirror").Value.Equals("1");
            }
            catch (Exception)
            {
                return true;
            }
        }

        public static int GetMaxScale(this XElement element)
        {
            try
            {
                // The stored value is doubled, so "60" gives 120. A missing or non-integer
                // attribute falls back to 120, the same as a stored 60.
                return int.Parse(element.Attribute("x-bilemb-maxscale").Value, NumberStyles.Integer, CultureInfo.InvariantCulture) * 2;
            }
            catch (Exception)
            {
                return 120;
            }
        }

        public static int GetMinScale(this XElement element)
        {
            try
            {
                // Also doubled: "45" gives 90, which is also the fallback.
                return int.Parse(element.Attribute("x-bilemb-minscale").Value, NumberStyles.Integer, CultureInfo.InvariantCulture) * 2;
            }
            catch (Exception)
            {
                return 90;
            }
        }

        public static bool GetHasCharactor(this XElement element)
        {
            try
            {
                // True only for exactly "1"; any other value or a missing attribute gives false.
                return element.Attribute("x-bilemb-character").Value.Equals("1");
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
