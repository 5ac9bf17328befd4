/*
 * Produces PESX and DST drawing strings from native embroidery data at ptr through MobileEmbUtil.
 * Each method makes two calls with the hoop size fixed to FixedHoopSize. The first call gets a
 * count for the given vector data, and the second passes that count back with the same arguments
 * to get the string.
 */
using Android.Graphics.Fonts;
using TelmeVo.Core.Models.Services;
using MobileEmb;

namespace TelmeVo.android.ServicesProvider
{
    public class FontServiceProvider : IFontService
    {
        /// <summary>
        /// The HOOP_SIZE value one above the enum's default.
        /// </summary>
        const MobileEmb.HOOP_SIZE FixedHoopSize = default(MobileEmb.HOOP_SIZE) + 1;

        public FontServiceProvider()
        {

        }
        public string GetDrawingPesx(nint ptr, int vectorNum, TelmeVo.Core.Models.EmbDraw.HOOP_SIZE size, bool isUsedHoopMask)
        {
            var hoopSize = FixedHoopSize;
            var headCount = MobileEmbUtil.Instance().GetDrawingPesxStringCount(ptr, vectorNum, hoopSize, isUsedHoopMask);
            return MobileEmbUtil.Instance().GetDrawingPesx(headCount, ptr, vectorNum, hoopSize, isUsedHoopMask);
        }

        public string GetDrawingDst(nint ptr, int vectorNum, TelmeVo.Core.Models.EmbDraw.HOOP_SIZE size, bool isUsedHoopMask)
        {
            var hoopSize = FixedHoopSize;
            var headCount = MobileEmbUtil.Instance().GetDrawingDstStringCount(ptr, vectorNum, hoopSize, isUsedHoopMask);
            return MobileEmbUtil.Instance().GetDrawingDst(headCount, ptr, vectorNum, hoopSize, isUsedHoopMask);
        }
    }
}
