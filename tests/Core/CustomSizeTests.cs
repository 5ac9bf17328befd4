using FreeEditView.Core;
using Newtonsoft.Json;
using ScanCanvas;
using TelmeVo.Core.Models;
using TelmeVo.Core.Models.Common;
using Xunit;

namespace TelmeVo.Tests;

public class CustomSizeTests
{
    [Fact]
    public void ACanvasSizeTravelsInTheEditDataAndToTheCanvasAndBack()
    {
        // My Creations' new drawing: the 100 x 100 mm guidance size, handed to the editor as JSON
        var size = SelectSizeTypeExtension.GetPaperSize(PaperType.Custom, 100, 100);
        var data = JsonConvert.DeserializeObject<EditDataParameter>(JsonConvert.SerializeObject(new EditDataParameter { From = EditorFrom.Null, CustomSize = size }))!;
        Assert.Equal(size, data.CustomSize);
        Assert.Equal(EditorFrom.New, data.From);
        Assert.Equal("100 x 100 mm", PatternSelectSizeType.EmbroideryDrawing.PaperDictionary()[data.CustomSize]);

        var canvas = data.CustomSize.ToFreeEditCanvasSize();
        Assert.Equal((100.0, 100.0, CanvasMatType.custom), (canvas.Width, canvas.Height, canvas.MatType));
        Assert.Equal(size, CustomSize.FromFreeEditCanvasSize(canvas));
        Assert.NotEqual(size, CustomSize.FromFreeEditCanvasSize(new FreeEditCanvasSize(100, 120) { MatType = CanvasMatType.custom }));
    }
}
