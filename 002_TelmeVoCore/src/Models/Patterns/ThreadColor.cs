/*
 * Describes one thread color in a pattern's color chart: its brand code and name, color name,
 * color code and separate red, green and blue channels. RGB combines the channels into an opaque
 * color with alpha 255. A static factory builds an instance from the access-layer color record.
 */
using static TelmeVo.Access.ResponseParameters.PatternAccess;

namespace TelmeVo.Core.Models.Patterns
{
    public struct ThreadColor
    {
        /// <summary>
        /// ブランド区分のコードが返却されます。
        /// </summary>
        public int BrandCode { get; set; }

        /// <summary>
        /// ブランド区分の名称が返却されます。
        /// </summary>
        public string BrandName { get; set; }

        /// <summary>
        /// カラー名が返却されます。
        /// </summary>
        public string ColorName { get; set; }

        /// <summary>
        /// カラーコードが返却されます。
        /// </summary>
        public string ColorCode { get; set; }

        /// <summary>
        /// R（赤）値が返却されます。
        /// </summary>
        public int R { get; set; }

        /// <summary>
        /// G（緑）値が返却されます。
        /// </summary>
        public int G { get; set; }

        /// <summary>
        /// B（青）値が返却されます。
        /// </summary>
        public int B { get; set; }

        /// <summary>
        /// RGB値が返却されます。
        /// </summary>
        public CommonColor RGB => new(R, G, B, 255);

        public static ThreadColor FromBrotherColor(BrotherColor brotherColor)
        {
            // Every field is copied across. The color code is left-padded with zeros to at least
            // three characters, so "7" becomes "007" and "1234" stays as it is. A null code
            // becomes "0".
            return new ThreadColor()
            {
                ColorCode = brotherColor.ColorCode?.PadLeft(3, '0')??"0",
                R = brotherColor.R,
                G = brotherColor.G,
                B = brotherColor.B,
                BrandCode = brotherColor.BrandCode,
                BrandName = brotherColor.BrandName,
                ColorName = brotherColor.ColorName
            };
        }
    }
}
