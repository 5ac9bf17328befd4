/*
 * Builds and configures ScanCanvas editor managers, and keeps static references to the managers
 * used by the edit and preview screens. It also imports SVG and FCMX content onto a manager,
 * exports unencrypted FCMX XML, and sorts canvas objects into content and icon categories by
 * looking at their free forms. CreateManager has to run before content is loaded, because it calls
 * Global.Init and sets shared default pen and header values; CreateEditManager and
 * CreatePreviewManager wrap it and store the result. Stitch patterns and editor icons load on
 * background tasks, so they may still be unset right after a manager is returned. The nested
 * output helpers save the canvas state and prohibit history when constructed, and they are
 * disposable.
 */
using System.IO.Compression;
using System.Security;
using System.Xml.Linq;
using SkiaSharp;
using SkiaSharp.Extended.Svg;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using ScanCanvas;
using ScanCanvas.Figure.Svg;
using ScanCanvas.Fcmx;
using ScanCanvas.Figure;
using ScanCanvas.SCUIElements;
using ScanCanvas.Canvas;
using ScanCanvas.Text;
using ScanCanvas.Geometry;
using ScanCanvas.Group;
using static ScanCanvas.Geometry.UnitConverter;
using ScanCanvas.Figure.Paint;
using ScanCanvas.Structures;
using ScanCanvas.Figure.LineProperty;
using TelmeVo.Resource;
using TelmeVo.Core.Models.Services;
using TelmeVo.Core.Models.DataBase;

namespace TelmeVo.Core.Models.Utils;

public partial class ScanCanvasUtil
{
    public static readonly double DeviationSizeMMValue = 0.01;

    public static readonly double MaxImageSizeLimit = 2E7;

    /// <summary>
    /// Filled by a background task in CreateManager when needEditIcon is true, so it stays null
    /// until that task finishes. Every enum value gets a key, and None maps to a null picture.
    /// </summary>
    public static Dictionary<EditorIconType, SKPicture> EditorIcons { get; private set; }

    /// <summary>
    /// Each call initializes the global services again, creates a new Manager, and optionally
    /// starts loading mats, stitch patterns and icons; the needX flags turn each of these extras on
    /// or off.
    /// </summary>
    public static IManager CreateManager(bool needInitStitch, bool needInitCutMat, bool needEditIcon)
    {
        Global.Init(new NativeOperator(),
            new ScanCanvas.InputDevices.InputDevices(),
            new FontCompatibilityConverter(),
            new FontCompatibilityConverter(),
            new SvgImportConfig());

        // Font maps are built from the database print font entities only the first time; later
        // calls reuse the maps already set globally.
        if (Global.FontMaps == null)
        {
            Global.FontMaps = new FontManager(DataContext.Instance.PrintFontEntities).FontMaps;
        }

        var mng = new Manager(CollectionOrder.Asc, new CanvasCreator(), new DependencyInjectionService(new UIContextService()), new UnitVec2(), 15);

        // These settings are shared singletons, so the stroke thickness and machine model id apply
        // to every manager, not just the one created here.
        FreeFormCommonSetting.Instance.Pen.StrokeThickness = 35;
        TextCommonSetting.Instance.Pen.StrokeThickness = 35;
        FileHeaderSection.DefaultStorageMachineModelId = "1ARS";
        if (needInitCutMat)
        {
            // The assembly's display name string is passed as the location that the mat SVG
            // resources are read from.
            var assemblyPath = typeof(ResourcesLoader).Assembly.ToString();
            mng.CanvasManager.AddMat(CanvasMatType.Size_12, assemblyPath, "mat_12.svg");
            mng.CanvasManager.AddMat(CanvasMatType.Size_24, assemblyPath, "mat_24.svg");
        }
        if (needInitStitch)
        {
            // The task is discarded, so the manager is returned before decoding finishes; code
            // that reads Shape.StitchPatterns must allow for it not being set yet.
            _ = Task.Run(() =>
            {
                Shape.StitchPatterns = CreateStitchPattern();
            });
        }
        if (needEditIcon)
        {
            _ = Task.Run(() =>
            {
                EditorIcons = EnumExtension.GetValues<EditorIconType>()
                .ToDictionary(icon => icon, icon =>
                {
                    // None has no SVG resource, so it gets a null entry instead of being left out
                    // of the dictionary.
                    if (icon == EditorIconType.None)
                    {
                        return null;
                    }
                    // Each enum value's description is the resource name of its SVG, which is
                    // parsed as XML and loaded into an SKPicture.
                    var document = XDocument.Parse(ResourcesLoader.GetString(icon.GetDescription()));
                    return new SKSvg().Load(document.CreateReader());

                });
            });
        }
        return mng;
    }

    /// <summary>
    /// Decodes the twelve PNG resources in the order listed, with the 25 to 200 percentage patterns
    /// first, followed by left, repeat, right and pattern13.
    /// </summary>
    public static SKBitmap[] CreateStitchPattern()
    {
        return new[] { "stitch_pattern_25.png", "stitch_pattern_50.png", "stitch_pattern_75.png",
            "stitch_pattern_100.png", "stitch_pattern_125.png", "stitch_pattern_150.png", "stitch_pattern_175.png", "stitch_pattern_200.png",
            "stitch_pattern_left.png", "stitch_pattern_repeat.png", "stitch_pattern_right.png", "stitch_pattern13.png" }
        .Select(e => SKBitmap.Decode(ResourcesLoader.GetBytes(e)))
        .ToArray();
    }

    public static IManager PreviewManager { get; private set; }
    public static IManager EditManager { get; private set; }

    public static void SetEditManager(IManager manager)
    {
        EditManager = manager;
    }

    public static void SetPreviewManager(IManager manager)
    {
        PreviewManager = manager;
    }

    /// <summary>
    /// 编辑界面专用Manager
    /// </summary>
    /// <param name="needInitStitch"></param>
    /// <param name="needInitCutMat"></param>
    /// <param name="needEditIcon"></param>
    /// <param name="samePreview"></param>
    /// <returns></returns>
    public static IManager CreateEditManager(bool needInitStitch, bool needInitCutMat, bool needEditIcon, bool samePreview = true)
    {
        // Only the edit manager has its history set to include the canvas size.
        EditManager = CreateManager(needInitStitch, needInitCutMat, needEditIcon);
        EditManager.HistoryManager.IncludeCanvasSize = true;
        // With the default samePreview of true, both static properties refer to the same manager
        // instance, so a change made through one is seen through the other.
        if (samePreview)
        {
            PreviewManager = EditManager;
        }
        return EditManager;
    }
    /// <summary>
    /// 预览界面专用Manager
    /// </summary>
    /// <param name="needInitStitch"></param>
    /// <param name="needInitCutMat"></param>
    /// <param name="needEditIcon"></param>
    /// <returns></returns>
    public static IManager CreatePreviewManager(bool needInitStitch, bool needInitCutMat, bool needEditIcon)
    {
        PreviewManager = CreateManager(needInitStitch, needInitCutMat, needEditIcon);
        return PreviewManager;
    }

    /// <summary>
    /// 从SVG文件内容加载图形到编辑器画布
    /// 这个方法是编辑器现在導入svg文件核心方法
    /// </summary>
    /// <param name="manager">编辑器管理器实例</param>
    /// <param name="content">SVG文件的文本内容</param>
    /// <param name="keepOriginal">是否保持原始位置和比例</param>
    /// <param name="createGroup">是否创建图形组</param>
    /// <param name="useViewBox">是否使用SVG的viewBox属性</param>
    /// <param name="needPlacedOnOrigin">是否需要放置在原点</param>
    /// <returns>加载是否成功</returns>
    public static bool LoadFromSVGFileData(IManager manager, string content, bool keepOriginal = true, bool createGroup = true, bool useViewBox = true, bool needPlacedOnOrigin = true, bool addSingleGroup = false)
    {
        // Empty or null content is rejected before the builder runs, so nothing is added to the
        // canvas.
        if (string.IsNullOrEmpty(content))
        {
            return false;
        }

        //取得內容
        var result = FreeFormBuilder.BuildFromSvg(manager, content, createGroup, useViewBox, true, false, addSingleGroup);

        IFreeForm[] freeForms = result.FreeForms;
        if (freeForms == null || freeForms.Length == 0)
            return false;

        // When keepOriginal is false, the forms are shrunk to fit the work area width and height
        // and then added as free forms. Otherwise the built objects are added unchanged,
        // optionally placed at the origin.
        if (!keepOriginal)
        {
            manager.SCObjectImpl.ShrinkToFitWithinRange(freeForms, manager.CanvasManager.CanvasBack.WorkArea.Width, manager.CanvasManager.CanvasBack.WorkArea.Height);
            ManagerImplementer.AddSVGToCanvasWorkarea(manager, freeForms);
        }
        else
        {
            ManagerImplementer.AddContentsSVGToCanvasWorkarea(manager, result.ScanCanvasObjects, needPlacedOnOrigin);
        }
        // The error is checked only after adding, so a false result for these three errors can
        // come after objects have already been placed on the canvas.
        switch (result.Error)
        {
            case SvgBuildResult.SvgBuildError.TagNotFound:
            case SvgBuildResult.SvgBuildError.TagIsNotSvg:
            case SvgBuildResult.SvgBuildError.ImageDataNotFindInSVG:
                return false;
            case SvgBuildResult.SvgBuildError.None:
            default:
                break;
        }

        switch (result.Error)
        {
            case SvgBuildResult.SvgBuildError.ExsitUnuseFonts:
            case SvgBuildResult.SvgBuildError.EmptyUsedFonts:
            case SvgBuildResult.SvgBuildError.None:
            default:
                foreach (var f in manager.GetAllObjects<IFreeForm>())
                {
                }
                break;
        }

        return true;
    }

    /// <summary>
    /// Combines the major and minor version parts as major*100+minor, for example "2.5.1" gives 205
    /// and "3" gives 300. uint.Parse throws if either part is not a plain unsigned number.
    /// </summary>
    public static uint GetAppVersionForFCM()
    {
        string[] versions = Microsoft.Maui.ApplicationModel.AppInfo.VersionString.Split(".");
        if (versions.Length < 2)
        {
            return uint.Parse(versions[0]) * 100;
        }
        else
        {
            uint count = uint.Parse(versions[0]) * 100;
            count += uint.Parse(versions[1]);
            return count;
        }
    }

    /// <summary>
    /// 跟据scobj结构返回scobj的FreeForm属性枚举
    /// </summary>
    /// <param name="obj">IScanCanvasObject.</param>
    public static IEnumerable<BaseFreeForm> GetFreeForms(IScanCanvasObject obj)
    {
        // Flattens nested groups through their item collections and keeps only the BaseFreeForm
        // leaves, in the order ExpandGroup yields them.
        return obj.ExpandGroup(g => g.Items.Items).OfType<BaseFreeForm>();
    }

    /// <summary>
    /// The checks run in a fixed order and the first match wins: null or empty objects, removed
    /// objects, print icons, kaleidoscope fill, pattern fill, crop group, text, embroidery, and
    /// then Colors as the fallback.
    /// </summary>
    public static FreeFormContentType GetFreeFormContentType(IScanCanvasObject obj, out bool isSvgPatternImageDataNotNull, bool isPrintIcon = false)
    {
        isSvgPatternImageDataNotNull = false;
        // A null object returns Colors, and the out flag stays false.
        if (obj == null)
        {
            return FreeFormContentType.Colors;
        }

        var freeForms = GetFreeForms(obj);

        var freeForm = freeForms.FirstOrDefault();
        // An object with no free form is plain colors, as it is for a print icon.
        if (freeForm == null)
        {
            return FreeFormContentType.Colors;
        }

        // A removed object counts as plain colors only when it has no text form and its first form
        // is not an embroidery path.
        if (AsuraType.IsRemoved(obj.AsuraType) && GetTextObject(obj) == null && freeForm.LineProp.CutDraw != CutDrawType.EmbroideryPath)
        {
            return FreeFormContentType.Colors;
        }

        // For print icons only the number of forms matters. One form is Images if it is an image
        // and Patterns if not. Two forms are Images when the first sits in an ImageCropGroup.
        // Three or more are Patterns.
        if (isPrintIcon)
        {
            if (freeForms.Count() == 1)
            {
                if (!freeForm.IsImage)
                {
                    return FreeFormContentType.Patterns;
                }
                else
                {
                    return FreeFormContentType.Images;
                }
            }
            else if (freeForms.Count() == 2)
            {
                if (freeForm.Parent is ImageCropGroup)
                {
                    return FreeFormContentType.Images;
                }
                else
                {
                    return FreeFormContentType.Patterns;
                }
            }
            else if (freeForms.Count() > 2)
            {
                return FreeFormContentType.Patterns;
            }
            else
            {
                return FreeFormContentType.Colors;
            }
        }

        // Only the first free form's fill decides the paint-based categories.
        var paint = freeForm.Fill;

        if (paint is SvgKaleidoscopePaint kaleidoscopePaint)
        {
            if (kaleidoscopePaint.ImageData != null)
            {
                return FreeFormContentType.KaleidoscopeImage;
            }
            return FreeFormContentType.KaleidoscopePatterns;
        }

        // The out flag is set only here, when a pattern fill carries image data.
        if (paint is SvgPatternPaint svgPatternPaint)
        {
            if (svgPatternPaint.ImageData != null)
            {
                isSvgPatternImageDataNotNull = true;
            }
            return FreeFormContentType.Patterns;
        }

        if (freeForm.Parent is ImageCropGroup)
        {
            return FreeFormContentType.Images;
        }

        // A text form anywhere in the object takes priority over the first form's cut type, and
        // its own cut type chooses between Text and EmbroideryText.
        var textForm = GetTextObject(obj);
        if (textForm != null)
        {
            freeForm = textForm;
            if (freeForm.LineProp.CutDraw != CutDrawType.EmbroideryPath)
            {
                return FreeFormContentType.Text;
            }
            else
            {
                return FreeFormContentType.EmbroideryText;
            }
        }

        if (freeForm.LineProp.CutDraw == CutDrawType.EmbroideryPath)
        {
            return FreeFormContentType.Embroidery;
        }

        return FreeFormContentType.Colors;
    }

    /// <summary>
    /// Returns the first flattened form flagged as text, or null if there is none.
    /// </summary>
    public static BaseFreeForm GetTextObject(IScanCanvasObject obj)
    {
        return GetFreeForms(obj).FirstOrDefault(f => f.IsTextObject);
    }

    /// <summary>
    /// 跟据scobj结构返回最下層的FreeForm和FreeForm指定属性結果。建議属性值返回拥有SvgPatternPaint = 'svpp.XXX'.
    /// 可用于获取绘图时试样列属性加载不符合预期的问题追踪。
    /// </summary>
    /// <param name="obj">IScanCanvasObject.</param>
    /// <param name="func">FreeForm的属性值.</param>
    /// <param name="freeform">返回的FreeForm.</param>
    /// <param name="property">返回的属性值.</param>
    public static void GetLastFreeFormAndFreeFormProperty<TValue>(IScanCanvasObject obj,
        Func<IFreeForm, (IFreeForm, TValue)> func,
        out IFreeForm freeform, out TValue property)
    {
        // Distinct removes repeated (form, value) tuples, then the last one whose form has a
        // pattern fill is kept. If none has one, the default tuple is returned, so both outputs
        // are their default values.
        var p = GetFreeForms(obj).Select(func)
            .Distinct()
            .LastOrDefault(b => b.Item1.Fill is SvgPatternPaint);
        freeform = p.Item1;
        property = p.Item2;
    }

    /// <summary>
    /// The Embroidery icon is chosen when SingleValue of the distinct cut types is EmbroideryPath.
    /// Otherwise a text form gives a text icon, and anything else gives Printer.
    /// </summary>
    public static EditorIconType GetCutDrawType(IScanCanvasObject scObj)
    {
        var cutDraw = GetFreeFormProperty(scObj, f => f.LineProp.CutDraw);
        if (cutDraw == CutDrawType.EmbroideryPath)
        {
            return EditorIconType.Embroidery;
        }

        var textFreeForm = GetTextObject(scObj);
        if (textFreeForm != null)
        {
            if (textFreeForm.LineProp.CutDraw != CutDrawType.EmbroideryPath)
            {
                return EditorIconType.PrinterText;
            }
            else
            {
                return EditorIconType.EmbroideryText;
            }
        }

        return EditorIconType.Printer;
    }

    /// <summary>
    /// 载入fcmx信息，这个方法等同原先MainWindow的LoadFCMX(manager,string)方法
    /// </summary>
    /// <param name="manager">IManager.</param>
    /// <param name="fcmx">fcmx文件内容.</param>
    public static bool LoadFCMX(IManager manager, string fcmx)
    {
        // The image cache is cleared before the empty check, so even a rejected call clears it.
        // Any exception while parsing makes the method return false.
        try
        {
            ImageCacheManager.Clear();
            if (string.IsNullOrEmpty(fcmx))
            {
                return false;
            }
            //匯入ＦＣＭＸ檔案
            FcmxFile fcmxFile = new FcmxFile(manager);
            fcmxFile.FromXml(fcmx, true);
            // Clearing history after a successful load means undo cannot step back past the loaded
            // content.
            manager.HistoryManager.Clear();
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// 创建非加密的fcmx数据xml，这个方法等同原先MainWindow的CreateFCMX(manager,true)方法
    /// </summary>
    /// <param name="manager">IManager.</param>
    public static string ToUnSecrueyFCMX(IManager manager, string thumbnailImage = "")
    {
        //匯出ＦＣＭＸ檔案
        FcmxFile fcmxFile = new FcmxFile(manager);
        //製作者
        fcmxFile.FileHeaderSection.SelectLabelName = "";
        fcmxFile.FileHeaderSection.DesignName = "";
        fcmxFile.FileHeaderSection.AuthorName = "";
        fcmxFile.FileHeaderSection.CopyrightNotice = "";
        fcmxFile.FileHeaderSection.ThumbnailImage = thumbnailImage;
        // The version is encoded the way GetAppVersionForFCM computes it, and the OS field joins
        // the platform name and the OS version string.
        fcmxFile.FileHeaderSection.SaveMachineVer = GetAppVersionForFCM();
        fcmxFile.FileHeaderSection.SaveOsVer = $"{DeviceInfo.Platform} {DeviceInfo.VersionString}";
        return fcmxFile.ToXml(false).ToString();
    }

    /// <summary>
    /// 取得字体变形后的字符Matrix资讯以及Base64Image
    /// </summary>
    /// <param name="freeForm"></param>
    /// <returns></returns>
    public static (string base64, SKMatrix matrix) GetImageElementMatrix(BaseFreeForm freeForm)
    {
        // A null form, or a form whose figure is not an ImageElement, gives an empty string and
        // SKMatrix.Empty.
        if (freeForm?.Figure is ImageElement imageElement)
        {
            return (imageElement.Base64ImageModify, imageElement.MatrixModify);
        }
        return ("", SKMatrix.Empty);
    }

    /// <summary>
    /// 跟据所选功能取得线条物件
    /// 这个方法等同原先MainWindow的GetFreeFormsForFunctionType(manager,function)方法
    /// </summary>
    /// <param name="manager">IManager.</param>
    /// <param name="function">枚举功能.</param>
    public static IEnumerable<IScanCanvasObject> GetFreeFormsForFunctionType(IManager manager, FunctionType function)
    {
        IEnumerable<IScanCanvasObject> freeForms;
        // Only the embroidery function returns objects: each layer's items are reversed, and only
        // those whose forms resolve to an EmbroideryPath cut type are kept. Every other function
        // gets an empty list.
        if (function == FunctionType.Emb)
        {
            //绣花刀
            freeForms = manager.LayerManager.Layers.Items.SelectMany(layer => layer.Items.Items.Reverse())
                .Where(e => GetFreeFormProperty(e, f => f.LineProp.CutDraw == CutDrawType.EmbroideryPath));
        }
        else
        {
            freeForms = new List<IFreeForm>();
        }
        return freeForms;
    }

    public static TValue GetFreeFormProperty<TValue>(IScanCanvasObject obj, Func<IFreeForm, TValue> func)
    {
        return GetFreeForms(obj).Select(func).Distinct().SingleValue();
    }

    /// <summary>
    /// 获取对象最顶点后离SC对象本身的边界—TopRight最近的点坐标，并作为工作区原点移动的基准
    /// 避免出现一些字体或对象进到缩放以外的问题
    /// </summary>
    /// <param name="freeForm">释放形式</param>
    /// <returns></returns>
    public static DoublePoint GetTopRightPointOnPath(BaseFreeForm freeForm)
    {
        //对象的边界—TopRight该居于对象最顶点的位置，所以这边用最顶点，并用对象边界TopRight的距离作为精准度的判断标准
        var point = freeForm.Figure.ActualFigures.Figures.SelectMany(fig => fig.Polygon)
            .OrderBy(p => p.DistanceTo(freeForm.Bounds.TopRight.ToPoint2D()))
            .ThenBy(p => p.Y).First();
        // The point is the polygon vertex closest to the bounds' top-right corner, and ties go to
        // the smaller Y. First throws if the figure has no vertices.
        return new DoublePoint(point.X, point.Y);
    }

    /// <summary>
    /// 创建或切换画布的规格
    /// </summary>
    /// <param name="matType">选择的规格</param>
    /// <param name="w">输入宽度（自定义大小时，软件需要输入宽度，其他时为默认值）</param>
    /// <param name="h">输入高度（自定义大小时，软件需要输入高度，其他时为默认值）</param>
    public static void CreateNewCanvas(IManager manager, CanvasMatType matType, double w = 1, double h = 1, string layerName = "")
    {
        // The history is cleared after CreateNew, so the objects and steps created by starting a
        // new canvas cannot be undone.
        manager.CreateNew(layerName);

        //这里在创建新對象之后，已经新增对象应该clear掉这些动作
        manager.HistoryManager.Clear();

        //如果是自定义大小，那么需要设置其他大小
        if (matType == CanvasMatType.Size_Custom)
        {
            // Only the custom size uses w and h, read as pixels; preset mat types ignore them.
            manager.SetCanvasType(
                 CanvasMatType.Size_Custom,
                 w,
                 h,
                 UnitConverter.Unit.Pixel
                );
        }
        else
        {
            manager.SetCanvasType(matType);
        }
    }

    /// <summary>
    /// 刺绣导出PES专用的帮助类别
    /// </summary>
    /// <param name="offsetValue"></param>
    internal class PrepareEmbPesxMergeHelper : PrepareOutputDataHelper
    {
        /// <summary>
        /// Because the base constructor runs first, history is already prohibited before these
        /// moves and the canvas resize happen.
        /// </summary>
        public PrepareEmbPesxMergeHelper(IManager manager, int offsetValue = 200) : base(manager)
        {
            // Only visible, non-removed forms that cut as embroidery paths are repositioned.
            var freeforms = manager.GetAllObjectsOnLayer<IFreeForm>().Where(e => !AsuraType.IsRemoved(((IScanCanvasObject)e).AsuraType) && e.Visible && e.LineProp.CutDraw == CutDrawType.EmbroideryPath).ToList();
            // r is the union of the actual figure bounds of all the selected forms.
            var r = freeforms.Select(f => f.Figure.ActualFigures.Bounds).Union();
            var offsetx = offsetValue;
            var offsety = offsetValue;
            // Each form moves by (offset - topLeft) in mm, so the group's top-left lands at
            // (offset, offset). For example, a top-left of (30, 40) with the default 200 gives a
            // move of (170, 160).
            var point = r.TopLeft;
            foreach (var freeform in freeforms)
            {
                ((IScanCanvasObject)freeform).MoveBy(-point.X + offsetx, -point.Y + offsety, UnitConverter.Unit.mm);
            }

            // The canvas becomes the union size plus one offset on each axis, for example 100 by
            // 50 becomes 300 by 250 mm, leaving the margin only at the top and left.
            manager.SetCanvasType(CanvasMatType.Size_EmbCustom, r.Width + offsetx, r.Height + offsety, UnitConverter.Unit.mm);
        }
    }

    /// <summary>
    /// 用于导出数据的辅助类别，负责暂时隐藏辅助线
    /// </summary>
    internal partial class PrepareOutputDataHelper : IDisposable
    {
        /// <summary>
        /// The manager whose alignment mark, canvas size and history this helper works with; it is
        /// protected so derived helpers can use it.
        /// </summary>
        protected readonly IManager manager;
        private readonly DoubleSize canvasSize;
        private readonly bool mark;
        private bool disposed = false;

        public PrepareOutputDataHelper(IManager manager)
        {
            this.manager = manager;
            // The alignment mark visibility and canvas size are recorded when the helper is built,
            // before any output changes are made.
            mark = manager.CanvasManager.AlignMarkVisible;

            //single Original canvas size は切り替わったcanvasサイズ
            canvasSize = manager.CanvasManager.CanvasArea.Size;

            // Prohibiting history keeps the temporary output changes made while the helper is in
            // use from being recorded.
            manager.HistoryManager.Prohibit(true);
        }

        /// <summary>
        /// Virtual, so derived helpers can override it; it forwards to the Dispose(bool) overload.
        /// </summary>
        public virtual void Dispose() => Dispose(true);
    }
}
