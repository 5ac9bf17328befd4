/*
 * Defines the protobuf-net message classes that describe a cutting and drawing design file. A file
 * header, a cut-data header and per-path sections hold paths, images, text and edit permissions.
 * Paths are built from nested lists: a segment section holds outlines, and each outline holds a
 * list of items that are either a straight line or a cubic Bezier. Each item is a protobuf oneof
 * kept in a DiscriminatedUnionObject. OriginalPathSection uses the same pattern to hold either a
 * line segment section or a rhinestone segment section. Each class implements IExtensible, so
 * fields that no property maps are kept and written back when the object is serialized again.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace Fcmxcore
{
    /// <summary>
    /// Design-wide metadata. Each string property pairs a DefaultValue of "" with an initializer of
    /// "". protobuf-net then skips writing empty strings, and an absent field reads back as ""
    /// rather than null.
    /// </summary>
    [global::ProtoBuf.ProtoContractAttribute()]
    public class FileHeaderSection : global::ProtoBuf.IExtensible
    {
        /// <summary>
        /// Lazily created store for fields whose tags no property maps. protobuf-net fills it on
        /// read and writes it back, so a read-modify-write cycle keeps data this class does not
        /// model.
        /// </summary>
        private global::ProtoBuf.IExtension __pbn__extensionData;
        /// <summary>
        /// Explicit interface member that protobuf-net calls. It passes createIfMissing through, so
        /// the store is only allocated when an unknown field is actually met or written.
        /// </summary>
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

        /// <summary>
        /// Each ProtoMember tag is the wire identity of the field. Renaming the property is
        /// harmless, but changing the number breaks reading of existing files.
        /// </summary>
        [global::ProtoBuf.ProtoMemberAttribute(1, Name = @"file_version")]
        [global::System.ComponentModel.DefaultValue("")]
        public string FileVersion { get; set; } = "";

        [global::ProtoBuf.ProtoMemberAttribute(2, Name = @"select_label_name")]
        [global::System.ComponentModel.DefaultValue("")]
        public string SelectLabelName { get; set; } = "";

        [global::ProtoBuf.ProtoMemberAttribute(3, Name = @"design_name")]
        [global::System.ComponentModel.DefaultValue("")]
        public string DesignName { get; set; } = "";

        [global::ProtoBuf.ProtoMemberAttribute(4, Name = @"author_name")]
        [global::System.ComponentModel.DefaultValue("")]
        public string AuthorName { get; set; } = "";

        [global::ProtoBuf.ProtoMemberAttribute(5, Name = @"copyright_notice")]
        [global::System.ComponentModel.DefaultValue("")]
        public string CopyrightNotice { get; set; } = "";

        /// <summary>
        /// Integers without a DefaultValue attribute still default to 0. protobuf-net's implicit
        /// zero default omits a 0, so a thumbnail width of 0 and a missing width read back the
        /// same.
        /// </summary>
        [global::ProtoBuf.ProtoMemberAttribute(6, Name = @"thumbnail_block_size_width")]
        public int ThumbnailBlockSizeWidth { get; set; }

        [global::ProtoBuf.ProtoMemberAttribute(7, Name = @"thumbnail_block_size_height")]
        public int ThumbnailBlockSizeHeight { get; set; }

        /// <summary>
        /// Image data is carried as a string, not bytes, so any binary content must be text-encoded
        /// by the caller before it is stored here.
        /// </summary>
        [global::ProtoBuf.ProtoMemberAttribute(8, Name = @"thumbnail_image")]
        [global::System.ComponentModel.DefaultValue("")]
        public string ThumbnailImage { get; set; } = "";

        [global::ProtoBuf.ProtoMemberAttribute(9, Name = @"storage_machine_model_id")]
        [global::System.ComponentModel.DefaultValue("")]
        public string StorageMachineModelId { get; set; } = "";

        /// <summary>
        /// uint is written as an unsigned varint, so values above int.MaxValue round-trip without
        /// becoming negative.
        /// </summary>
        [global::ProtoBuf.ProtoMemberAttribute(10, Name = @"save_machine_ver")]
        public uint SaveMachineVer { get; set; }

        [global::ProtoBuf.ProtoMemberAttribute(11, Name = @"save_os_ver")]
        [global::System.ComponentModel.DefaultValue("")]
        public string SaveOsVer { get; set; } = "";

    }

    /// <summary>
    /// Describes the cutting area. The doubles are written as 64-bit fixed fields, and a value of
    /// 0.0 is omitted and reads back as 0.0.
    /// </summary>
    [global::ProtoBuf.ProtoContractAttribute()]
    public class CutDataHeaderSection : global::ProtoBuf.IExtensible
    {
        private global::ProtoBuf.IExtension __pbn__extensionData;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

        /// <summary>
        /// No range check is made here; any int, including negative values, is stored and written
        /// as it is.
        /// </summary>
        [global::ProtoBuf.ProtoMemberAttribute(1, Name = @"cutting_mat_id")]
        public int CuttingMatId { get; set; }

        [global::ProtoBuf.ProtoMemberAttribute(2, Name = @"cutting_area_width")]
        public double CuttingAreaWidth { get; set; }

        [global::ProtoBuf.ProtoMemberAttribute(3, Name = @"cutting_area_height")]
        public double CuttingAreaHeight { get; set; }

    }

    /// <summary>
    /// A straight segment holds only an end point. Neither segment type stores its own start, so
    /// the only start coordinates in these types are the StartPointCoordinates pairs on the segment
    /// sections.
    /// </summary>
    [global::ProtoBuf.ProtoContractAttribute()]
    public class SegmentLine : global::ProtoBuf.IExtensible
    {
        private global::ProtoBuf.IExtension __pbn__extensionData;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

        /// <summary>
        /// X and Y of 0.0 are not written, so a line ending at the origin serializes as an empty
        /// message that still marks the line case.
        /// </summary>
        [global::ProtoBuf.ProtoMemberAttribute(1, Name = @"x")]
        public double X { get; set; }

        [global::ProtoBuf.ProtoMemberAttribute(2, Name = @"y")]
        public double Y { get; set; }

    }

    /// <summary>
    /// Cubic Bezier segment with two control points and an end point, six doubles in all.
    /// </summary>
    [global::ProtoBuf.ProtoContractAttribute()]
    public class SegmentBezier : global::ProtoBuf.IExtensible
    {
        private global::ProtoBuf.IExtension __pbn__extensionData;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

        /// <summary>
        /// Tags 1–6 go control1, control2, end, each as an x/y pair. Reordering the properties in
        /// source does not change the wire order.
        /// </summary>
        [global::ProtoBuf.ProtoMemberAttribute(1, Name = @"control1_x")]
        public double Control1X { get; set; }

        [global::ProtoBuf.ProtoMemberAttribute(2, Name = @"control1_y")]
        public double Control1Y { get; set; }

        [global::ProtoBuf.ProtoMemberAttribute(3, Name = @"control2_x")]
        public double Control2X { get; set; }

        [global::ProtoBuf.ProtoMemberAttribute(4, Name = @"control2_y")]
        public double Control2Y { get; set; }

        /// <summary>
        /// The end point is the last pair. A consumer that walks segments uses EndX/EndY, like a
        /// line's X/Y, as the current point.
        /// </summary>
        [global::ProtoBuf.ProtoMemberAttribute(5, Name = @"end_x")]
        public double EndX { get; set; }

        [global::ProtoBuf.ProtoMemberAttribute(6, Name = @"end_y")]
        public double EndY { get; set; }

    }

    /// <summary>
    /// Oneof wrapper: at most one of Line and Bezier is active at a time. Both share the single
    /// union field below.
    /// </summary>
    [global::ProtoBuf.ProtoContractAttribute()]
    public class SegmentLineOrBezier : global::ProtoBuf.IExtensible
    {
        private global::ProtoBuf.IExtension __pbn__extensionData;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

        /// <summary>
        /// Holds the active case number (1 for line, 2 for bezier) together with the object.
        /// Assigning either property overwrites it, so setting Bezier after Line makes Line read
        /// back as null.
        /// </summary>
        private global::ProtoBuf.DiscriminatedUnionObject __pbn__segment;

        /// <summary>
        /// Tag 1 on the wire and discriminator 1 in the union must stay equal. The getter, setter,
        /// ShouldSerialize and Reset members all test the same number.
        /// </summary>
        [global::ProtoBuf.ProtoMemberAttribute(1, Name = @"line")]
        public SegmentLine Line
        {
            get
            {
                // Returns the object only while case 1 is active. For example, after Bezier = b,
                // Is(1) is false and this yields null even though a line was set earlier.
                return __pbn__segment.Is(1) ? ((SegmentLine)__pbn__segment.Object) : null;
            }
            set
            {
                // Replaces the whole union, not just the line slot. Whatever bezier was held is
                // dropped.
                __pbn__segment = new global::ProtoBuf.DiscriminatedUnionObject(1, value);
            }
        }
        /// <summary>
        /// protobuf-net calls this by naming convention to decide whether to write tag 1. It is
        /// true only while the line case is active, so a cleared or bezier-holding item writes no
        /// line field.
        /// </summary>
        public bool ShouldSerializeLine() => __pbn__segment.Is(1);
        /// <summary>
        /// Clears the union only if case 1 is the active one. With a bezier active this call leaves
        /// the bezier untouched.
        /// </summary>
        public void ResetLine() => global::ProtoBuf.DiscriminatedUnionObject.Reset(ref __pbn__segment, 1);

        /// <summary>
        /// Tag 2 and discriminator 2 pair the same way as the line case. Keep the two numbers in
        /// step if either changes.
        /// </summary>
        [global::ProtoBuf.ProtoMemberAttribute(2, Name = @"bezier")]
        public SegmentBezier Bezier
        {
            get
            {
                // Null unless case 2 is active. A segment read from a stream that held only a line
                // returns null here.
                return __pbn__segment.Is(2) ? ((SegmentBezier)__pbn__segment.Object) : null;
            }
            set
            {
                __pbn__segment = new global::ProtoBuf.DiscriminatedUnionObject(2, value);
            }
        }
        /// <summary>
        /// Controls emission of tag 2. When neither case has been set, both ShouldSerialize methods
        /// are false and the item serializes as an empty message.
        /// </summary>
        public bool ShouldSerializeBezier() => __pbn__segment.Is(2);
        /// <summary>
        /// Like ResetLine, this only clears when case 2 is current; with a line active nothing
        /// changes.
        /// </summary>
        public void ResetBezier() => global::ProtoBuf.DiscriminatedUnionObject.Reset(ref __pbn__segment, 2);

    }

    /// <summary>
    /// Standalone list of line-or-bezier items. Its shape matches the list inside Outline but
    /// carries no control code.
    /// </summary>
    [global::ProtoBuf.ProtoContractAttribute()]
    public class SegmentList : global::ProtoBuf.IExtensible
    {
        private global::ProtoBuf.IExtension __pbn__extensionData;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

        /// <summary>
        /// Get-only and pre-created: protobuf-net appends decoded items to this instance. Each
        /// element is written as its own repeated tag-1 entry, so an empty list writes nothing.
        /// </summary>
        [global::ProtoBuf.ProtoMemberAttribute(1, Name = @"line_or_bezier")]
        public List<SegmentLineOrBezier> LineOrBeziers { get; } = new List<SegmentLineOrBezier>();

    }

    /// <summary>
    /// One outline: a control code followed by its ordered segments. Order in the list is the
    /// drawing order as stored.
    /// </summary>
    [global::ProtoBuf.ProtoContractAttribute()]
    public class Outline : global::ProtoBuf.IExtensible
    {
        private global::ProtoBuf.IExtension __pbn__extensionData;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

        /// <summary>
        /// Line is 0, so it is the implicit default. An outline whose code is Line omits the field,
        /// and a missing field reads back as Line.
        /// </summary>
        [global::ProtoBuf.ProtoContract()]
        public enum LineType
        {
            [global::ProtoBuf.ProtoEnum(Name = @"LINE")]
            Line = 0,
            [global::ProtoBuf.ProtoEnum(Name = @"BEZIER")]
            Bezier = 1,
        }

        /// <summary>
        /// Nothing here checks that the code agrees with the union cases in the list below. An
        /// outline marked Bezier may still contain line items.
        /// </summary>
        [global::ProtoBuf.ProtoMemberAttribute(1, Name = @"outline_control_code")]
        public Outline.LineType OutlineControlCode { get; set; }

        /// <summary>
        /// Repeated field appended to on read, in the same way as SegmentList.LineOrBeziers.
        /// </summary>
        [global::ProtoBuf.ProtoMemberAttribute(2, Name = @"line_or_bezier")]
        public List<SegmentLineOrBezier> LineOrBeziers { get; } = new List<SegmentLineOrBezier>();

    }

    /// <summary>
    /// A path made of outlines with a start point and a closed flag. This is one of the two cases
    /// an OriginalPathSection can hold.
    /// </summary>
    [global::ProtoBuf.ProtoContractAttribute()]
    public class LineSegmentSection : global::ProtoBuf.IExtensible
    {
        private global::ProtoBuf.IExtension __pbn__extensionData;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

        /// <summary>
        /// false is the default and is omitted, so an open path and a path that never set this flag
        /// read back the same.
        /// </summary>
        [global::ProtoBuf.ProtoMemberAttribute(1, Name = @"closed")]
        public bool Closed { get; set; }

        /// <summary>
        /// Start point of the path. Segment items hold only end and control points, so this pair is
        /// where drawing begins.
        /// </summary>
        [global::ProtoBuf.ProtoMemberAttribute(2, Name = @"start_point_coordinates_x")]
        public double StartPointCoordinatesX { get; set; }

        [global::ProtoBuf.ProtoMemberAttribute(3, Name = @"start_point_coordinates_y")]
        public double StartPointCoordinatesY { get; set; }

        /// <summary>
        /// Outlines in stored order. The list is created up front and filled by appending during
        /// deserialization.
        /// </summary>
        [global::ProtoBuf.ProtoMemberAttribute(4, Name = @"outline")]
        public List<Outline> Outlines { get; } = new List<Outline>();

    }

    /// <summary>
    /// Same shape as LineSegmentSection plus a stone size. Here stone_size takes tag 1, so closed,
    /// start point and outline sit at tags 2–5, each one higher than in LineSegmentSection. Bytes
    /// of one type therefore cannot be read as the other.
    /// </summary>
    [global::ProtoBuf.ProtoContractAttribute()]
    public class RhinestoneSegmentSection : global::ProtoBuf.IExtensible
    {
        private global::ProtoBuf.IExtension __pbn__extensionData;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

        /// <summary>
        /// Plain int with an implicit default of 0 and no range check in this class.
        /// </summary>
        [global::ProtoBuf.ProtoMemberAttribute(1, Name = @"stone_size")]
        public int StoneSize { get; set; }

        [global::ProtoBuf.ProtoMemberAttribute(2, Name = @"closed")]
        public bool Closed { get; set; }

        [global::ProtoBuf.ProtoMemberAttribute(3, Name = @"start_point_coordinates_x")]
        public double StartPointCoordinatesX { get; set; }

        [global::ProtoBuf.ProtoMemberAttribute(4, Name = @"start_point_coordinates_y")]
        public double StartPointCoordinatesY { get; set; }

        /// <summary>
        /// Tag 5 here, against tag 4 in LineSegmentSection, because of the extra leading stone_size
        /// field.
        /// </summary>
        [global::ProtoBuf.ProtoMemberAttribute(5, Name = @"outline")]
        public List<Outline> Outlines { get; } = new List<Outline>();

    }

    /// <summary>
    /// Per-path settings: operation type, flags and an optional transform.
    /// </summary>
    [global::ProtoBuf.ProtoContractAttribute()]
    public class PathHeaderSection : global::ProtoBuf.IExtensible
    {
        private global::ProtoBuf.IExtension __pbn__extensionData;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

        /// <summary>
        /// None is 0 and therefore the default. A header with no cut_draw field reads as None, and
        /// a None value is not written.
        /// </summary>
        [global::ProtoBuf.ProtoContract()]
        public enum CutDrawType
        {
            [global::ProtoBuf.ProtoEnum(Name = @"NONE")]
            None = 0,
            [global::ProtoBuf.ProtoEnum(Name = @"CUT")]
            Cut = 1,
            [global::ProtoBuf.ProtoEnum(Name = @"DRAW")]
            Draw = 2,
            [global::ProtoBuf.ProtoEnum(Name = @"EMBOSS")]
            Emboss = 3,
            [global::ProtoBuf.ProtoEnum(Name = @"FOIL")]
            Foil = 4,
            [global::ProtoBuf.ProtoEnum(Name = @"PERFORATING")]
            Perforating = 5,
            [global::ProtoBuf.ProtoEnum(Name = @"GUIDELINE")]
            Guideline = 6,
            [global::ProtoBuf.ProtoEnum(Name = @"CUTDRAW")]
            Cutdraw = 7,
            [global::ProtoBuf.ProtoEnum(Name = @"PRINT")]
            Print = 8,
            [global::ProtoBuf.ProtoEnum(Name = @"EMBROIDERY")]
            Embroidery = 9,
        }

        /// <summary>
        /// Enum values outside the declared list can still arrive from a stream. The property type
        /// does not restrict the stored int.
        /// </summary>
        [global::ProtoBuf.ProtoMemberAttribute(1, Name = @"cut_draw")]
        public PathHeaderSection.CutDrawType CutDraw { get; set; }

        [global::ProtoBuf.ProtoMemberAttribute(2, Name = @"closed")]
        public bool Closed { get; set; }

        [global::ProtoBuf.ProtoMemberAttribute(3, Name = @"rhinestone")]
        public bool Rhinestone { get; set; }

        /// <summary>
        /// Tags jump from 3 to 6. Fields 4 and 5 in a stream have no property and end up in the
        /// extension store.
        /// </summary>
        [global::ProtoBuf.ProtoMemberAttribute(6, Name = @"paint_the_face_when_drawing")]
        public bool PaintTheFaceWhenDrawing { get; set; }

        [global::ProtoBuf.ProtoMemberAttribute(7, Name = @"correction_by_scanner_correction_value")]
        public bool CorrectionByScannerCorrectionValue { get; set; }

        /// <summary>
        /// Reference type with no initializer, so it is null when absent on read. Callers must
        /// null-check before reading M11 and the other values.
        /// </summary>
        [global::ProtoBuf.ProtoMemberAttribute(8, Name = @"matrix")]
        public MatrixTransform Matrix { get; set; }

    }

    /// <summary>
    /// A path: a header plus exactly one of two segment-section kinds, chosen by the oneof in the
    /// field below.
    /// </summary>
    [global::ProtoBuf.ProtoContractAttribute()]
    public class OriginalPathSection : global::ProtoBuf.IExtensible
    {
        private global::ProtoBuf.IExtension __pbn__extensionData;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

        /// <summary>
        /// Union for tags 2 and 3. Setting LineSegment drops any RhinestoneSegment and the reverse.
        /// The header's Rhinestone flag is a separate field that nothing in this class keeps in
        /// step with the active case.
        /// </summary>
        private global::ProtoBuf.DiscriminatedUnionObject __pbn__SegmentSection;

        /// <summary>
        /// Ordinary field outside the union; it is kept whichever segment case is set.
        /// </summary>
        [global::ProtoBuf.ProtoMemberAttribute(1, Name = @"path_header_section")]
        public PathHeaderSection PathHeaderSection { get; set; }

        /// <summary>
        /// Line-segment case, union discriminator 2, wire tag 2.
        /// </summary>
        [global::ProtoBuf.ProtoMemberAttribute(2, Name = @"line_segment")]
        public LineSegmentSection LineSegment
        {
            get
            {
                return __pbn__SegmentSection.Is(2) ? ((LineSegmentSection)__pbn__SegmentSection.Object) : null;
            }
            set
            {
                // Overwrites the union with case 2, discarding any rhinestone section held before.
                __pbn__SegmentSection = new global::ProtoBuf.DiscriminatedUnionObject(2, value);
            }
        }
        /// <summary>
        /// Lets protobuf-net write tag 2 only while the line-segment case is current.
        /// </summary>
        public bool ShouldSerializeLineSegment() => __pbn__SegmentSection.Is(2);
        /// <summary>
        /// Clears only when case 2 is active; a held rhinestone section is kept.
        /// </summary>
        public void ResetLineSegment() => global::ProtoBuf.DiscriminatedUnionObject.Reset(ref __pbn__SegmentSection, 2);

        /// <summary>
        /// Rhinestone case, discriminator 3. Its getter returns null while the line-segment case is
        /// active.
        /// </summary>
        [global::ProtoBuf.ProtoMemberAttribute(3, Name = @"rhinestone_segment")]
        public RhinestoneSegmentSection RhinestoneSegment
        {
            get
            {
                return __pbn__SegmentSection.Is(3) ? ((RhinestoneSegmentSection)__pbn__SegmentSection.Object) : null;
            }
            set
            {
                __pbn__SegmentSection = new global::ProtoBuf.DiscriminatedUnionObject(3, value);
            }
        }
        /// <summary>
        /// ShouldSerialize and Reset for case 3 mirror those for case 2, testing discriminator 3.
        /// </summary>
        public bool ShouldSerializeRhinestoneSegment() => __pbn__SegmentSection.Is(3);
        public void ResetRhinestoneSegment() => global::ProtoBuf.DiscriminatedUnionObject.Reset(ref __pbn__SegmentSection, 3);

    }

    /// <summary>
    /// Six doubles: four matrix cells plus an x and y offset. Zero cells are omitted on write. For
    /// example, with M11 = 1, M22 = 1 and all other cells 0, only tags 1 and 4 are emitted.
    /// </summary>
    [global::ProtoBuf.ProtoContractAttribute()]
    public class MatrixTransform : global::ProtoBuf.IExtensible
    {
        private global::ProtoBuf.IExtension __pbn__extensionData;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

        /// <summary>
        /// A matrix message present with all fields omitted reads back as all zeros, not as
        /// identity values.
        /// </summary>
        [global::ProtoBuf.ProtoMemberAttribute(1, Name = @"m11")]
        public double M11 { get; set; }

        [global::ProtoBuf.ProtoMemberAttribute(2, Name = @"m12")]
        public double M12 { get; set; }

        [global::ProtoBuf.ProtoMemberAttribute(3, Name = @"m21")]
        public double M21 { get; set; }

        [global::ProtoBuf.ProtoMemberAttribute(4, Name = @"m22")]
        public double M22 { get; set; }

        /// <summary>
        /// This and offsetY set only a tag, so protobuf-net takes the field's name from the
        /// property. The tag numbers 5 and 6 are what matter on the wire.
        /// </summary>
        [global::ProtoBuf.ProtoMemberAttribute(5)]
        public double offsetX { get; set; }

        [global::ProtoBuf.ProtoMemberAttribute(6)]
        public double offsetY { get; set; }

    }

    /// <summary>
    /// Options attached to an image: a flag, a second image string, a style string and a
    /// background-removal flag.
    /// </summary>
    [global::ProtoBuf.ProtoContractAttribute()]
    public class AiTransformParameterSection : global::ProtoBuf.IExtensible
    {
        private global::ProtoBuf.IExtension __pbn__extensionData;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

        /// <summary>
        /// false is the default and is not written.
        /// </summary>
        [global::ProtoBuf.ProtoMemberAttribute(1, Name = @"is_ai_transform_available")]
        public bool IsAiTransformAvailable { get; set; }

        /// <summary>
        /// A text string with DefaultValue "", so an empty image is omitted and reads back as "".
        /// </summary>
        [global::ProtoBuf.ProtoMemberAttribute(2, Name = @"base64image")]
        [global::System.ComponentModel.DefaultValue("")]
        public string Base64image { get; set; } = "";

        [global::ProtoBuf.ProtoMemberAttribute(3, Name = @"ai_image_style")]
        [global::System.ComponentModel.DefaultValue("")]
        public string AiImageStyle { get; set; } = "";

        [global::ProtoBuf.ProtoMemberAttribute(4, Name = @"is_remove_background")]
        public bool IsRemoveBackground { get; set; }

    }

    /// <summary>
    /// Placed raster image: image text, an optional transform, flags, an effect string and optional
    /// transform parameters.
    /// </summary>
    [global::ProtoBuf.ProtoContractAttribute()]
    public class ImageElement : global::ProtoBuf.IExtensible
    {
        private global::ProtoBuf.IExtension __pbn__extensionData;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

        [global::ProtoBuf.ProtoMemberAttribute(1, Name = @"base64image")]
        [global::System.ComponentModel.DefaultValue("")]
        public string Base64image { get; set; } = "";

        /// <summary>
        /// Null when absent on read. It uses the same MatrixTransform type as the path headers.
        /// </summary>
        [global::ProtoBuf.ProtoMemberAttribute(2, Name = @"matrix")]
        public MatrixTransform Matrix { get; set; }

        [global::ProtoBuf.ProtoMemberAttribute(3, Name = @"dpi_aware")]
        public bool DpiAware { get; set; }

        [global::ProtoBuf.ProtoMemberAttribute(4, Name = @"effect")]
        [global::System.ComponentModel.DefaultValue("")]
        public string Effect { get; set; } = "";

        /// <summary>
        /// Nested message that is null unless present in the stream. Its own fields fall back to
        /// the defaults described on that class.
        /// </summary>
        [global::ProtoBuf.ProtoMemberAttribute(5, Name = @"ai_transform_parameter")]
        public AiTransformParameterSection AiTransformParameter { get; set; }

    }

    /// <summary>
    /// Text object settings, with separate font fields for two platforms selected by Os.
    /// </summary>
    [global::ProtoBuf.ProtoContractAttribute()]
    public class TextHeaderSection : global::ProtoBuf.IExtensible
    {
        private global::ProtoBuf.IExtension __pbn__extensionData;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

        /// <summary>
        /// Strings pair DefaultValue "" with an initializer of "", so empty values are omitted on
        /// write.
        /// </summary>
        [global::ProtoBuf.ProtoMemberAttribute(1, Name = @"text")]
        [global::System.ComponentModel.DefaultValue("")]
        public string Text { get; set; } = "";

        [global::ProtoBuf.ProtoMemberAttribute(2, Name = @"win_font_name")]
        [global::System.ComponentModel.DefaultValue("")]
        public string WinFontName { get; set; } = "";

        /// <summary>
        /// Style and weight are raw ints. This class does not interpret or range-check them.
        /// </summary>
        [global::ProtoBuf.ProtoMemberAttribute(3, Name = @"win_font_style")]
        public int WinFontStyle { get; set; }

        [global::ProtoBuf.ProtoMemberAttribute(4, Name = @"win_font_weight")]
        public int WinFontWeight { get; set; }

        [global::ProtoBuf.ProtoMemberAttribute(5, Name = @"width")]
        public double Width { get; set; }

        [global::ProtoBuf.ProtoMemberAttribute(6, Name = @"height")]
        public double Height { get; set; }

        [global::ProtoBuf.ProtoMemberAttribute(7, Name = @"win_font_size")]
        public double WinFontSize { get; set; }

        [global::ProtoBuf.ProtoMemberAttribute(8, Name = @"letter_spacing")]
        public double LetterSpacing { get; set; }

        [global::ProtoBuf.ProtoMemberAttribute(9, Name = @"letter_spacing_unit")]
        public int LetterSpacingUnit { get; set; }

        /// <summary>
        /// Tags 10 and 11 are not declared. Such fields in a stream go to the extension store.
        /// </summary>
        [global::ProtoBuf.ProtoMemberAttribute(12, Name = @"os")]
        public int Os { get; set; }

        [global::ProtoBuf.ProtoMemberAttribute(13, Name = @"mac_font_name")]
        [global::System.ComponentModel.DefaultValue("")]
        public string MacFontName { get; set; } = "";

        /// <summary>
        /// ulong is written as an unsigned varint, so every bit of the mask round-trips.
        /// </summary>
        [global::ProtoBuf.ProtoMemberAttribute(15, Name = @"mac_font_trait_mask")]
        public ulong MacFontTraitMask { get; set; }

        /// <summary>
        /// Declared after tag 15 but numbered 14. The tag, not the source position, identifies the
        /// field.
        /// </summary>
        [global::ProtoBuf.ProtoMemberAttribute(14, Name = @"mac_font_weight")]
        public int MacFontWeight { get; set; }

        [global::ProtoBuf.ProtoMemberAttribute(16, Name = @"is_flip_horizontal")]
        public bool IsFlipHorizontal { get; set; }

        [global::ProtoBuf.ProtoMemberAttribute(17, Name = @"is_flip_vertical")]
        public bool IsFlipVertical { get; set; }

        [global::ProtoBuf.ProtoMemberAttribute(18, Name = @"mac_font_face_name")]
        [global::System.ComponentModel.DefaultValue("")]
        public string MacFontFaceName { get; set; } = "";

        /// <summary>
        /// Scale doubles default to 0.0, and 0.0 is omitted. A value never set therefore reads back
        /// as 0, not 1.
        /// </summary>
        [global::ProtoBuf.ProtoMemberAttribute(19, Name = @"scale_x")]
        public double ScaleX { get; set; }

        [global::ProtoBuf.ProtoMemberAttribute(20, Name = @"scale_y")]
        public double ScaleY { get; set; }

        [global::ProtoBuf.ProtoMemberAttribute(21, Name = @"fitting_origin")]
        public double FittingOrigin { get; set; }

        [global::ProtoBuf.ProtoMemberAttribute(22, Name = @"fitting_horizontal_align")]
        public int FittingHorizontalAlign { get; set; }

        [global::ProtoBuf.ProtoMemberAttribute(23, Name = @"fitting_vertical_align")]
        public int FittingVerticalAlign { get; set; }

        [global::ProtoBuf.ProtoMemberAttribute(24, Name = @"fitting_direction")]
        public int FittingDirection { get; set; }

    }

    /// <summary>
    /// Per-design usage permissions and edit limits, mostly bool flags that default to false when
    /// absent.
    /// </summary>
    [global::ProtoBuf.ProtoContractAttribute()]
    public class DataEditInformationSection : global::ProtoBuf.IExtensible
    {
        private global::ProtoBuf.IExtension __pbn__extensionData;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);
        /// <summary>
        /// Free is 0, so it is the default. A missing or omitted status reads as Free.
        /// </summary>
        [global::ProtoBuf.ProtoContractAttribute()]
        public enum AvailabilityStatus
        {
            [global::ProtoBuf.ProtoEnum(Name = @"FREE")]
            Free = 0,
            [global::ProtoBuf.ProtoEnum(Name = @"UNPURCHASED")]
            Unpurchased = 1,
            [global::ProtoBuf.ProtoEnum(Name = @"PURCHASED")]
            Purchased = 2,
        }
        /// <summary>
        /// Unknown is 0 and acts as the default value on read and write.
        /// </summary>
        [global::ProtoBuf.ProtoContractAttribute()]
        public enum LicenseType
        {
            [global::ProtoBuf.ProtoEnum(Name = @"UNKNOWN")]
            Unknown = 0,
            [global::ProtoBuf.ProtoEnum(Name = @"DISNEY")]
            Disney = 1,
        }

        /// <summary>
        /// Identifier held as plain text. Its format is not checked here.
        /// </summary>
        [global::ProtoBuf.ProtoMemberAttribute(1, Name = @"data_uuid")]
        [global::System.ComponentModel.DefaultValue("")]
        public string DataUuid { get; set; } = "";

        [global::ProtoBuf.ProtoMemberAttribute(2, Name = @"short_name")]
        [global::System.ComponentModel.DefaultValue("")]
        public string ShortName { get; set; } = "";

        [global::ProtoBuf.ProtoMemberAttribute(3, Name = @"can_use_commercial")]
        public bool CanUseCommercial { get; set; }

        [global::ProtoBuf.ProtoMemberAttribute(4, Name = @"can_edit_on_machine")]
        public bool CanEditOnMachine { get; set; }

        [global::ProtoBuf.ProtoMemberAttribute(5, Name = @"can_edit_on_telvarix")]
        public bool CanEditOnTelvarix { get; set; }

        /// <summary>
        /// Tag-only attribute, so the field name comes from the property. The tag number 6 is what
        /// the stream uses.
        /// </summary>
        [global::ProtoBuf.ProtoMemberAttribute(6)]
        public DataEditInformationSection.AvailabilityStatus availability_status { get; set; }

        [global::ProtoBuf.ProtoMemberAttribute(7, Name = @"can_flip")]
        public bool CanFlip { get; set; }

        [global::ProtoBuf.ProtoMemberAttribute(8, Name = @"has_charactor")]
        public bool HasCharactor { get; set; }

        /// <summary>
        /// Max and min are independent ints. No check that min ≤ max is made in this class.
        /// </summary>
        [global::ProtoBuf.ProtoMemberAttribute(9, Name = @"scale_rate_max")]
        public int ScaleRateMax { get; set; }

        [global::ProtoBuf.ProtoMemberAttribute(10, Name = @"scale_rate_min")]
        public int ScaleRateMin { get; set; }

        [global::ProtoBuf.ProtoMemberAttribute(11, Name = @"keep_aspect_ratio")]
        public bool KeepAspectRatio { get; set; }

        [global::ProtoBuf.ProtoMemberAttribute(12, Name = @"minimum_available_version")]
        [global::System.ComponentModel.DefaultValue("")]
        public string MinimumAvailableVersion { get; set; } = "";

        [global::ProtoBuf.ProtoMemberAttribute(13, Name = @"pattern_url")]
        [global::System.ComponentModel.DefaultValue("")]
        public string PatternUrl { get; set; } = "";

        /// <summary>
        /// Enum field at tag 14. A 0 value, Unknown, is not written.
        /// </summary>
        [global::ProtoBuf.ProtoMemberAttribute(14)]
        public DataEditInformationSection.LicenseType license_type { get; set; }

        /// <summary>
        /// The last five flags, tags 15–19, are bools defaulting to false. A design that omits them
        /// reads back with every one of these false.
        /// </summary>
        [global::ProtoBuf.ProtoMemberAttribute(15, Name = @"can_combination")]
        public bool CanCombination { get; set; }

        [global::ProtoBuf.ProtoMemberAttribute(16, Name = @"can_grouping")]
        public bool CanGrouping { get; set; }

        [global::ProtoBuf.ProtoMemberAttribute(17, Name = @"can_welding")]
        public bool CanWelding { get; set; }

        [global::ProtoBuf.ProtoMemberAttribute(18, Name = @"can_effect")]
        public bool CanEffect { get; set; }

        [global::ProtoBuf.ProtoMemberAttribute(19, Name = @"can_color_shuffle")]
        public bool CanColorShuffle { get; set; }

    }

}
#pragma warning restore CS1591, CS0612, CS3021, IDE1006
