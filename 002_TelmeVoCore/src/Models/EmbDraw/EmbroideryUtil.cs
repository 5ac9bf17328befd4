/*
 * Turns the embroidery objects on a canvas manager into machine data. EmbPesxMeger builds an
 * EmbObjectInfo from visible embroidery free forms: it renders a thumbnail, takes the manager's
 * pesx, reads thread colours from it, and derives size, stitch count and time. GetDrawingPesx and
 * GetDrawingDst flatten each figure segment into a DrawVector. They copy these into unmanaged
 * memory for IFontService and free every block afterwards. CreatePesx first fits all free forms
 * into the canvas area with SetFreeFormInWorkArea, then calls GetDrawingPesx between
 * HistoryManager.Prohibit and Cancel/Unprohibit.
 */
using TelmeVo.Core.Models.Common;
using TelmeVo.Core.Models.Patterns;
using TelmeVo.Core.Models.Services;
using TelmeVo.Core.Models.Utils;
using ScanCanvas;
using ScanCanvas.Figure.Svg.Color;
using ScanCanvas.Figure.LineProperty;
using ScanCanvas.Geometry;
using ScanCanvas.Structures;
using System;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using static TelmeVo.Core.Models.Utils.ScanCanvasUtil;

namespace TelmeVo.Core.Models.EmbDraw;

public class EmbroideryUtil
{

    public static EmbObjectInfo? EmbPesxMeger(IManager manager, Pattern pattern, int offetValue = 0)
    {
        ImageCreator imageCreator = new ImageCreator(manager);
        // Only visible embroidery forms that are not marked removed go into the thumbnail.
        var EmbFreeFormList = manager.GetFreeFormsForFunctionType(FunctionType.Emb).Where((obj => !AsuraType.IsRemoved(obj.AsuraType) && obj.Visible)).ToList();
        var thumbnailPath = imageCreator.CreateDrawImage(EmbFreeFormList);
        // The helper is disposed when the method returns, so it stays alive across the ToPesx call
        // and everything after it.
        using var pesMerge = new PrepareEmbPesxMergeHelper(manager, offetValue);
        // Group open and close tags are removed from the exported text before colours are read.
        string pesx = manager.ToPesx(true).Replace("<g>", "").Replace("</g>", "");
        var freeForms = manager.GetAllObjects<IFreeForm>().Where((f => !AsuraType.IsRemoved(f.AsuraType) && f.Visible && f.LineProp.CutDraw == CutDrawType.Emb));
        // Pattern.Id may hold several comma-separated ids. "a,b,a" yields ["a","b"], and a null
        // pattern or id yields an empty array.
        string[] includedPatternIds = pattern?.Id?.Split(',')?.Distinct()?.ToArray() ?? [];
        var isCanUseCommercial = true;
        // Both forms of the canusecommercial attribute are stripped, and CanUseCommercial is
        // reported as true.
        pesx = pesx.Replace("canusecommercial=\"1\"", "").Replace("canusecommercial=\"0\"", "");
        // Each figure contributes its point count minus one, so a 5-point figure adds 4 stitches.
        var pointCount = freeForms.Sum(f => f.Figure.Figures.Figures.Sum(a => a.Count - 1));
        var colorList = GetThreadColorListFromPesx(pesx);
        Rect bounds = freeForms.Select(f => f.ObjFrame.Bounds).Union();
        return new EmbObjectInfo
        {
            ObjectId = "0",
            PesxContent = pesx,
            Name = pattern?.Name,
            ThumbnailPath = thumbnailPath,
            WidthMM = bounds.Width / 100,
            HeightMM = bounds.Height / 100,
            Minute = ConvertEmbPointToMin(pointCount),
            Stitchs = pointCount,
            Colors = colorList,
            CanUseCommercial = isCanUseCommercial,
            IncludedPatternIds = includedPatternIds
        };
    }

    public static int ConvertPP1EmbPointToMin(int pointCount)
    {
        if (pointCount <= 1) return 0;
        // For 401 points: (400*150+3000)/60000 = 1.05, which rounds up to 2 minutes. Zero or one
        // point returns 0.
        var minit = (int)Math.Ceiling((float)((pointCount - 1) * 150 + 3000) / 60000);
        return minit < 1 ? 1 : minit;
    }

    public static int ConvertEmbPointToMin(int pointCount)
    {
        // Integer division rounds down, so 1500 points gives 2. Any count under 600, including 0,
        // is raised to 1.
        var minit = pointCount / 600; //這個公式是要根據轉速換算的
        if (minit < 1) minit = 1;
        return minit;
    }


    /// <summary>
    /// 下載成pesx
    /// </summary>
    /// <param name="manager"></param>
    /// <returns></returns>
    public static (bool success, string pesx) CreatePesx(IManager manager, HOOP_SIZE hoop_size)
    {
        // Every exit below calls Cancel and Unprohibit(false) in this order. The history state set
        // here is released whether generation returns text, returns empty or throws.
        manager.HistoryManager.Prohibit();
        SetFreeFormInWorkArea(manager);

        var pesx_content = "";
        try
        {
            pesx_content = GetDrawingPesx(manager, hoop_size, false);

            if (string.IsNullOrEmpty(pesx_content))
            {
                manager.HistoryManager.Cancel();
                manager.HistoryManager.Unprohibit(false);
                return (false, null);
            }
        }
        catch
        {
            manager.HistoryManager.Cancel();
            manager.HistoryManager.Unprohibit(false);
            return (false, null);
        }

        manager.HistoryManager.Cancel();
        manager.HistoryManager.Unprohibit(false);

        return (true, pesx_content);
    }

    public static List<ThreadColor> GetThreadColorListFromPesx(string pesx)
    {
        // Null, empty or unparseable text yields an empty list rather than an exception.
        if (string.IsNullOrEmpty(pesx)) return [];
        XDocument pesxDoc;
        try
        {
            pesxDoc = XDocument.Parse(pesx);
        }
        catch
        {
            return [];
        }
        var colorList = new List<ThreadColor>();
        foreach (var elem in pesxDoc.Root.Elements())
        {
            // A missing thread code counts as "0". Numeric codes are padded to three digits, so
            // "5" becomes "005" and "0" becomes "000".
            var string_threadcode = elem.Attribute(XName.Get("x-bilemb-threadcode"))?.Value?.ToString() ?? "0";
            if (int.TryParse(string_threadcode, System.Globalization.NumberStyles.Number, CultureInfo.InvariantCulture, out int i_threadcode))
            {
                string_threadcode = $"{i_threadcode:000}";
            }
            var brotherColors = BrotherColor.Colors.Where((c => c.ColorCode == string_threadcode));
            // A palette colour is added only when its code differs from the last entry added. A
            // run of elements with the same code therefore gives one colour.
            if (brotherColors.Any() && string_threadcode != colorList.LastOrDefault().ColorCode)
            {

                var bc = brotherColors.First();
                colorList.Add(new ThreadColor()
                {
                    BrandName = bc.BrandName,
                    BrandCode = bc.BrandCode,
                    ColorName = bc.ColorName,
                    ColorCode = bc.ColorCode,
                    R = bc.R,
                    G = bc.G,
                    B = bc.B
                });
            }
            else
            {
                // Reached when no palette entry has the code or it repeats the previous one. Only
                // code "000" with chart code 250 to 253 adds a colour, built from the stroke
                // attribute with the chart code as BrandCode.
                int type = int.Parse(elem.Attribute(XName.Get("x-bilemb-chartcode"))?.Value?.ToString() ?? "0");
                if (("000").Equals(string_threadcode) && type >= 250 && type <= 253)
                {
                    var color = GetColorLong(elem);
                    colorList.Add(new ThreadColor()
                    {
                        BrandName = "",
                        BrandCode = type,
                        ColorName = "",
                        ColorCode = "0",
                        R = color.R,
                        G = color.G,
                        B = color.B
                    });
                }
            }
        }
        return colorList;
    }

    public static CommonColor GetColorLong(XElement elem)
    {
        long colorInt = 0;
        // A missing stroke is read as "#000000". An unparseable one returns
        // CommonColor.EmptyColor.
        if (Rgb.Parse(elem.Attribute(XName.Get("stroke"))?.Value ?? "#000000", ref colorInt))
        {
            return CommonColor.FromARGB(colorInt);
        }
        return CommonColor.EmptyColor;
    }

    /// <summary>
    /// 若toppath無法下載，則調整範圍
    /// </summary>
    /// <param name="manager"></param>
    public static void SetFreeFormInWorkArea(IManager manager)
    {
        var implementer = manager.SelectionImpl;
        // Every non-image free form is selected, and the selection is left in place after the
        // method ends.
        var freeForms = manager.GetAllObjects<IFreeForm>().Where((obj => !obj.IsImage)).ToArray();
        implementer.Select(freeForms);
        var bounds = manager.SelectionManager.SelectionGroup.GetBounds();
        var area = manager.CanvasManager.CanvasArea;
        if (!area.Contains(bounds))
        {
            var percent = 0.99;
            // Each pass shrinks the group to 99% and moves its top-left 1% toward the area centre.
            // With centre (500,500) and top-left (-100,0), the target is (-94,5), a move of (6,5).
            // Bounds are re-read until the area contains them.
            while (!area.Contains(bounds))
            {
                var topLeft = bounds.TopLeft;
                var center = area.CenterPoint;
                var adjustPos = new DoublePoint(center.X + (topLeft.X - center.X) * percent, center.Y + (topLeft.Y - center.Y) * percent);
                manager.SCObjectImpl.StretchBySizeForGroup(bounds.Width * percent, bounds.Height * percent);
                manager.SCObjectImpl.MoveBy(adjustPos.X - topLeft.X, adjustPos.Y - topLeft.Y);
                bounds = manager.SelectionManager.SelectionGroup.GetBounds();
            }
        }
    }

    public static string GetDrawingPesx(IManager manager, HOOP_SIZE hoop_size, bool isUsedHoopMask)
    {
        // Layer order is reversed and only embroidery forms are kept. Each segment of every actual
        // figure becomes one vector.
        var drawing_vectors = manager.GetAllObjectsOnLayer<IFreeForm>().Reverse().Where((f => f.LineProp.CutDraw == CutDrawType.Emb)).SelectMany((Func<IFreeForm, IEnumerable<DrawVector>>)(freeForm => freeForm.Figure.ActualFigures.Figures.Select(seg =>
        {
            var polygon = seg.GetFlattened(5).Polygon;
            var line_color = BrotherColor.FromColor(freeForm.StrokeColor);
            var shape_color = BrotherColor.FromColor(freeForm.FillColor);
            // A stroke colour with no palette match sets the line type to NONE. A fill with no
            // match gives shape type 0.
            var line_type = (LINE_TYPE)((freeForm.LineProp.LineSewType == SewType.Running) ? LINE_TYPE.RUN : LINE_TYPE.SATIN);
            if (line_color == null)
                line_type = LINE_TYPE.NONE;
            var shape_type = (SHAPE_TYPE)(shape_color == null ? 0 : 1);

            return new DrawVector
            {
                points_num = polygon.Count,
                lineBrandCode = line_color?.BrandCode ?? 13,
                lineColorCode = line_color?.ColorCodeInt() ?? 900,
                line_type = line_type,
                x = ConvertFloatArray(polygon.Select((p => (float)Math.Round(p.X / 10.0, 1, MidpointRounding.AwayFromZero))).ToArray()),
                y = ConvertFloatArray(polygon.Select((p => (float)Math.Round(p.Y / 10.0, 1, MidpointRounding.AwayFromZero))).ToArray()),
                shapeBrandCode = shape_color?.BrandCode ?? 13,
                shapeColorCode = shape_color?.ColorCodeInt() ?? 900,
                shape_type = shape_type,
                isClosed = seg.Closed
            };
        }))).ToArray();
        
        var length_vectors = drawing_vectors.Length;
        int struct_size = Marshal.SizeOf<DrawVector>();
        // One block holds all structs back to back. With no vectors the block is zero-sized and
        // the service gets a count of 0.
        nint ptr = Marshal.AllocHGlobal(struct_size * length_vectors);

        for (int i = 0; i < length_vectors; i++)
            Marshal.StructureToPtr(drawing_vectors[i], ptr + i * struct_size, false);

        string pesx_content;
        try
        {
            pesx_content = ICM.Resolve<IFontService>().GetDrawingPesx(ptr, length_vectors, hoop_size, isUsedHoopMask);
        }
        finally
        {
            // Freed also when the native call throws.
            Marshal.FreeHGlobal(ptr);
            foreach (var a in drawing_vectors)
            {
                Marshal.FreeHGlobal(a.x);
                Marshal.FreeHGlobal(a.y);
            }
        }

        return pesx_content;
    }
    
    public static string GetDrawingDst(IManager manager, HOOP_SIZE hoop_size, bool isUsedHoopMask)
    {
        // Vectors are built exactly as in GetDrawingPesx. Only the IFontService call differs, and
        // the returned text is DST data despite the variable name.
        var drawing_vectors = manager.GetAllObjectsOnLayer<IFreeForm>()
            .Reverse().Where((f => f.LineProp.CutDraw == CutDrawType.Emb))
            .SelectMany((Func<IFreeForm, IEnumerable<DrawVector>>)(freeForm => freeForm.Figure.ActualFigures.Figures.Select(seg =>
            {
                var polygon = seg.GetFlattened(5).Polygon;
                var line_color = BrotherColor.FromColor(freeForm.StrokeColor);
                var shape_color = BrotherColor.FromColor(freeForm.FillColor);
                var line_type = (LINE_TYPE)((freeForm.LineProp.LineSewType == SewType.Running) ? LINE_TYPE.RUN : LINE_TYPE.SATIN);
                if (line_color == null)
                    line_type = LINE_TYPE.NONE;
                var shape_type = (SHAPE_TYPE)(shape_color == null ? 0 : 1);

                return new DrawVector
                {
                    points_num = polygon.Count,
                    lineBrandCode = line_color?.BrandCode ?? 13,
                    lineColorCode = line_color?.ColorCodeInt() ?? 900,
                    line_type = line_type,
                    x = ConvertFloatArray(polygon.Select((p => (float)Math.Round(p.X / 10.0, 1, MidpointRounding.AwayFromZero))).ToArray()),
                    y = ConvertFloatArray(polygon.Select((p => (float)Math.Round(p.Y / 10.0, 1, MidpointRounding.AwayFromZero))).ToArray()),
                    shapeBrandCode = shape_color?.BrandCode ?? 13,
                    shapeColorCode = shape_color?.ColorCodeInt() ?? 900,
                    shape_type = shape_type,
                    isClosed = seg.Closed
                };
            }))).ToArray();

        var length_vectors = drawing_vectors.Length;
        int struct_size = Marshal.SizeOf<DrawVector>();
        nint ptr = Marshal.AllocHGlobal(struct_size * length_vectors);

        for (int i = 0; i < length_vectors; i++)
            Marshal.StructureToPtr(drawing_vectors[i], ptr + i * struct_size, false);

        string pesx_content;
        try
        {
            pesx_content = ICM.Resolve<IFontService>().GetDrawingDst(ptr, length_vectors, hoop_size, isUsedHoopMask);
        }
        finally
        {
            Marshal.FreeHGlobal(ptr);
            foreach (var a in drawing_vectors)
            {
                Marshal.FreeHGlobal(a.x);
                Marshal.FreeHGlobal(a.y);
            }
        }

        return pesx_content;
    }

    /// <summary>
    /// The caller owns the returned block and must release it with Marshal.FreeHGlobal.
    /// </summary>
    private static IntPtr ConvertFloatArray(float[] data)
    {
        IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf<float>() * data.Length);
        Marshal.Copy(data, 0, ptr, data.Length);
        return ptr;
    }

    
    /// <summary>
    /// Only the two exact size pairs are recognised. Any other pair, such as (130,100), falls back
    /// to W100_H100.
    /// </summary>
    public static HOOP_SIZE GetEmbDrawingHoopSizeType(int w, int h)
    {
        return (w, h) switch
        {
            (100, 100) =>  HOOP_SIZE.W100_H100,
            (130, 180) =>  HOOP_SIZE.W130_H180,
            _ => HOOP_SIZE.W100_H100
        };
    }
}
