using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using ScanCanvas.Figure;
using ScanCanvas.Figure.LineProperty;
using ScanCanvas.Figure.Paint;
using ScanCanvas.Figure.Svg;
using ScanCanvas.Figure.Svg.PathData;
using ScanCanvas.Geometry;
using ScanCanvas.SCUIElements;

namespace ScanCanvas.Figure
{
    public partial class FreeFormBuilder
    {
        /// <summary>
        /// Free forms from SVG text (also the stitch engine's PESX), each path or image one free form.
        /// The x-bilemb-* attributes of a path go to AdditionalInformation.
        /// </summary>
        /// <param name="createGroup">Each g element becomes a group; otherwise its content stands alone.</param>
        /// <param name="useViewBox">The viewBox's origin goes to (0, 0).</param>
        /// <param name="addCutDraw">The paths take the cut/draw type the SVG names.</param>
        /// <param name="useColorConvert">Unused: colours are taken as they are.</param>
        /// <param name="addSingleGroup">All objects go into one group.</param>
        public static SvgBuildResult BuildFromSvg(IManager manager, string content, bool createGroup = true, bool useViewBox = true,
            bool addCutDraw = false, bool useColorConvert = false, bool addSingleGroup = false)
        {
            var parsed = SvgParser.ParseXml(content, Global.SvgImportConfig, useViewBox);
            if (parsed.Error != SvgBuildResult.SvgBuildError.None)
            {
                return new SvgBuildResult { Error = parsed.Error };
            }
            var forms = new List<IFreeForm>();
            var objects = Build(manager, parsed.Root, createGroup, addCutDraw, forms);
            if (addSingleGroup && objects.Count > 0)
            {
                objects = new List<IScanCanvasObject> { MakeGroup(objects) };
            }
            return new SvgBuildResult { FreeForms = forms.ToArray(), ScanCanvasObjects = objects.ToArray() };
        }

        private static SCGroup MakeGroup(List<IScanCanvasObject> items)
        {
            var group = new SCGroup();
            foreach (var item in items)
            {
                group.Items.Add(item);
                if (item is BaseFreeForm form) form.Parent = group;
                if (item is SCGroup child) child.Parent = group;
            }
            return group;
        }

        private static List<IScanCanvasObject> Build(IManager manager, SvgGroupData node, bool createGroup, bool addCutDraw, List<IFreeForm> forms)
        {
            var objects = new List<IScanCanvasObject>();
            foreach (var child in node.Children)
            {
                if (child is SvgGroupData group)
                {
                    var items = Build(manager, group, createGroup, addCutDraw, forms);
                    if (createGroup && items.Count > 0) objects.Add(MakeGroup(items));
                    else objects.AddRange(items);
                    continue;
                }
                BaseFreeForm form;
                if (child is SvgPathData path)
                {
                    form = (BaseFreeForm)Create(manager, false, path.Segments);
                    form.SetStrokeThickness((int)path.StrokeThickness);
                    form.StrokeColor = path.Stroke?.Color ?? 0;
                    form.FillColor = path.Fill?.Color ?? 0;
                    form.AdditionalInformation = path.AdditionalInformation;
                    form.Visible = path.Visible;
                    if (addCutDraw && path.CutDraw.HasValue) form.LineProp.CutDraw = path.CutDraw.Value;
                    if (path.SewType.HasValue) form.LineProp.LineSewType = path.SewType.Value;
                }
                else
                {
                    var image = (SvgImageData)child;
                    form = (BaseFreeForm)new FreeFormBuilder(FigureType.Image, image.Base64Image).Build(manager);
                    var size = form.Figure.GetNativeShape<ImageShape>().ImageSize;
                    form.Element.SetMatrixTransform(new Matrix(Matrix.Create(image.Width / size.Width, 0, 0, image.Height / size.Height, 0, 0) * image.Transform));
                    form.Element.UpdateToActualFigure();
                    form.Visible = image.Visible;
                }
                forms.Add(form);
                objects.Add(form);
            }
            return objects;
        }
    }
}

namespace ScanCanvas
{
    public partial class Manager
    {
        private static string Num(double v) => v.ToString("0.###", CultureInfo.InvariantCulture);

        /// <summary>
        /// The document as SVG: width and height in mm, coordinates in SC, objects back to front.
        /// </summary>
        public string ToSvg()
        {
            var area = CanvasManager.CanvasArea;
            var svg = new StringBuilder($"<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"{Num(area.Width / 100)}mm\" height=\"{Num(area.Height / 100)}mm\" viewBox=\"{Num(area.X)} {Num(area.Y)} {Num(area.Width)} {Num(area.Height)}\">");
            var transform = new Transform();
            void Write(IScanCanvasObject obj)
            {
                if (obj is BaseFreeForm form)
                {
                    svg.Append(form.Element.ToSvg(transform));
                }
                else if (obj is IGroup group)
                {
                    svg.Append("<g>");
                    foreach (var item in group.Items.Items.Reverse())
                    {
                        Write(item);
                    }
                    svg.Append("</g>");
                }
            }
            foreach (var layer in LayerManager.Layers.Items)
            {
                foreach (var item in layer.Items.Items.Reverse())
                {
                    Write(item);
                }
            }
            return svg.Append("</svg>").ToString();
        }

        /// <summary>
        /// The lines as PESX, back to front: one path per figure, "m x y l dx dy ..." in mm from
        /// the canvas' top-left, with the free form's x-bilemb-* attributes.
        /// </summary>
        /// <param name="embroideryOnly">Only the embroidery lines.</param>
        public string ToPesx(bool embroideryOnly)
        {
            var area = CanvasManager.CanvasArea;
            var pesx = new StringBuilder($"<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"{Num(area.Width / 100)}mm\" height=\"{Num(area.Height / 100)}mm\" viewBox=\"0 0 {Num(area.Width / 100)} {Num(area.Height / 100)}\">");
            var forms = GetAllObjects<BaseFreeForm>().Reverse()
                .Where(f => f.Visible && !f.IsImage && (!embroideryOnly || f.LineProp.CutDraw == CutDrawType.Emb));
            foreach (var form in forms)
            {
                foreach (var figure in form.Figure.ActualFigures.GetFlattened(5).Figures)
                {
                    var pts = figure.Polygon.Select(p => (X: (p.X - area.X) / 100, Y: (p.Y - area.Y) / 100)).ToList();
                    if (figure.Closed) pts.Add(pts[0]);
                    var d = new StringBuilder($"m {Num(pts[0].X)} {Num(pts[0].Y)} l");
                    for (int i = 1; i < pts.Count; i++)
                    {
                        d.Append($" {Num(pts[i].X - pts[i - 1].X)} {Num(pts[i].Y - pts[i - 1].Y)}");
                    }
                    pesx.Append($"<path d=\"{d}\" stroke=\"#{form.StrokeColor & 0xFFFFFF:x6}\" fill=\"none\" {form.AdditionalInformation}/>");
                }
            }
            return pesx.Append("</svg>").ToString();
        }
    }
}
