/*
 * Saves the document to an XML tree, and loads it back, with three parts under the root: a header
 * element, a Canvas element with the type and whole size in mm, and the document as SVG. ToXml
 * takes the size from the background panel and the objects from the manager's SVG export. FromXml
 * replaces the header and resets the canvas when asked. It then rebuilds the SVG into objects and
 * adds them through the manager.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using ScanCanvas.Figure;
using ScanCanvas.Structures;

namespace ScanCanvas.Fcmx
{
    public class FileHeaderSection
    {
        /// <summary>
        /// The machine model written into new files.
        /// </summary>
        public static string DefaultStorageMachineModelId { get; set; } = "";

        public string SelectLabelName { get; set; } = "";
        public string DesignName { get; set; } = "";
        public string AuthorName { get; set; } = "";
        public string CopyrightNotice { get; set; } = "";
        /// <summary>
        /// A PNG, base64.
        /// </summary>
        public string ThumbnailImage { get; set; } = "";
        public uint SaveMachineVer { get; set; }
        public string SaveOsVer { get; set; } = "";
        /// <summary>
        /// Takes DefaultStorageMachineModelId when the instance is created, so a later change to
        /// the default leaves existing headers alone; FromXml sets the file's value instead, or an
        /// empty string when it is absent.
        /// </summary>
        public string StorageMachineModelId { get; set; } = DefaultStorageMachineModelId;
    }

    /// <summary>
    /// A design file: its header, the canvas type and size, and the document as SVG.
    /// </summary>
    public class FcmxFile
    {
        private readonly IManager manager;

        public FcmxFile(IManager manager)
        {
            this.manager = manager;
        }

        public FileHeaderSection FileHeaderSection { get; private set; } = new FileHeaderSection();

        /// <summary>
        /// The file as XML; encrypted files are not written here.
        /// </summary>
        public XDocument ToXml(bool encrypt)
        {
            if (encrypt)
            {
                throw new NotSupportedException("encrypted FCMX");
            }
            var h = FileHeaderSection;
            // AllSize is in mm, which matches the Unit.MM that FromXml reads it back with.
            var size = manager.CanvasManager.CanvasBack.CurrentSizeInfo.AllSize;
            // Header strings become attributes, with null written as empty, and the thumbnail
            // becomes element text. When a type value has several enum names, which name is
            // written is not fixed, but Enum.Parse maps any of them back to the same value. ToSvg
            // must return one well-formed element, or XElement.Parse throws.
            return new XDocument(new XElement("fcmx",
                new XElement("FileHeaderSection",
                    new XAttribute(nameof(h.SelectLabelName), h.SelectLabelName ?? ""),
                    new XAttribute(nameof(h.DesignName), h.DesignName ?? ""),
                    new XAttribute(nameof(h.AuthorName), h.AuthorName ?? ""),
                    new XAttribute(nameof(h.CopyrightNotice), h.CopyrightNotice ?? ""),
                    new XAttribute(nameof(h.SaveMachineVer), h.SaveMachineVer),
                    new XAttribute(nameof(h.SaveOsVer), h.SaveOsVer ?? ""),
                    new XAttribute(nameof(h.StorageMachineModelId), h.StorageMachineModelId ?? ""),
                    new XElement(nameof(h.ThumbnailImage), h.ThumbnailImage ?? "")),
                new XElement("Canvas",
                    new XAttribute("Type", manager.CanvasManager.Type),
                    new XAttribute("Width", size.W),
                    new XAttribute("Height", size.H)),
                XElement.Parse(manager.ToSvg())));
        }

        /// <summary>
        /// Reads a file written by ToXml.
        /// </summary>
        /// <param name="clear">The file replaces the document and sets the canvas; otherwise its objects are added.</param>
        public void FromXml(string xml, bool clear)
        {
            var root = XDocument.Parse(xml).Root;
            var header = root.Element("FileHeaderSection");
            // A missing element or attribute reads as an empty string, so a file without a header
            // gives empty fields and SaveMachineVer 0.
            string Attr(XElement e, string name) => e?.Attribute(name)?.Value ?? "";
            FileHeaderSection = new FileHeaderSection
            {
                SelectLabelName = Attr(header, "SelectLabelName"),
                DesignName = Attr(header, "DesignName"),
                AuthorName = Attr(header, "AuthorName"),
                CopyrightNotice = Attr(header, "CopyrightNotice"),
                SaveMachineVer = uint.TryParse(Attr(header, "SaveMachineVer"), out var ver) ? ver : 0,
                SaveOsVer = Attr(header, "SaveOsVer"),
                StorageMachineModelId = Attr(header, "StorageMachineModelId"),
                ThumbnailImage = header?.Element("ThumbnailImage")?.Value ?? "",
            };
            // With clear false, the header is still replaced, the canvas is kept, and the file's
            // objects join the current document. A missing type or size makes Enum.Parse or
            // double.Parse throw after CreateNew has already run.
            if (clear)
            {
                var canvas = root.Element("Canvas");
                manager.CreateNew("");
                manager.SetCanvasType(Enum.Parse<CanvasMatType>(Attr(canvas, "Type")),
                    double.Parse(Attr(canvas, "Width"), CultureInfo.InvariantCulture), double.Parse(Attr(canvas, "Height"), CultureInfo.InvariantCulture),
                    Geometry.UnitConverter.Unit.MM);
            }
            // The element is matched by local name, so its namespace does not matter; without an
            // svg element, loading stops after the header and the canvas.
            var svg = root.Elements().FirstOrDefault(e => e.Name.LocalName == "svg");
            if (svg == null) return;
            var result = FreeFormBuilder.BuildFromSvg(manager, svg.ToString(), addCutDraw: true);
            // Throws InvalidCastException when the manager is some other IManager implementation.
            var m = (Manager)manager;
            foreach (var obj in result.ScanCanvasObjects)
            {
                m.AddToGroup(obj, null);
            }
        }
    }
}
