using Android.Graphics.Fonts;
using TelmeVo.Core.Models.Services;
using MobileEmb;

namespace TelmeVo.android.ServicesProvider
{
    public class FontServiceProvider : IFontService
    {
        public FontServiceProvider()
        {

        }
        public string GetDrawingPesx(nint ptr, int vectorNum, TelmeVo.Core.Models.EmbDraw.HOOP_SIZE size, bool isUsedHoopMask)
        {
            var hoopSize = Enum.Parse<MobileEmb.HOOP_SIZE>(size.ToString());
            var headCount = MobileEmbUtil.Instance().GetDrawingPesxStringCount(ptr, vectorNum, hoopSize, isUsedHoopMask);
            return MobileEmbUtil.Instance().GetDrawingPesx(headCount, ptr, vectorNum, hoopSize, isUsedHoopMask);
        }

        public string GetDrawingDst(nint ptr, int vectorNum, TelmeVo.Core.Models.EmbDraw.HOOP_SIZE size, bool isUsedHoopMask)
        {
            var hoopSize = Enum.Parse<MobileEmb.HOOP_SIZE>(size.ToString());
            var headCount = MobileEmbUtil.Instance().GetDrawingDstStringCount(ptr, vectorNum, hoopSize, isUsedHoopMask);
            return MobileEmbUtil.Instance().GetDrawingDst(headCount, ptr, vectorNum, hoopSize, isUsedHoopMask);
        }
    }
}
