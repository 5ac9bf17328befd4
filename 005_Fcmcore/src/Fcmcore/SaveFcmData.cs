/*
 * Protobuf-net contract classes describing a saved cutting file as a tree: a root with a file
 * header, a cut-area header and a piece table, whose pieces each hold a list of paths. Each path
 * picks one of two count records and one of two geometry records, either outline curves or a list
 * of circle points. Only the numbers in the ProtoMember attributes reach the wire, so renumbering
 * any member breaks reading of existing files. Every class keeps fields it does not recognise in
 * its extension store, so data written by a newer schema survives a read and write cycle.
 */
namespace Fcmcore
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.ComponentModel;
    using global::System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Root message with three optional sub-messages on fields 1 to 3; any of them stays null after
    /// reading a stream that lacks that field.
    /// </summary>
    [global::ProtoBuf.ProtoContract()]
    public class SaveFcmData : global::ProtoBuf.IExtensible
    {
        /// <summary>
        /// Holds fields whose numbers no member here declares; protobuf-net fills it on read and
        /// writes it back on save, so unknown data is kept rather than dropped. Each nested class
        /// below repeats this same pattern.
        /// </summary>
        private global::ProtoBuf.IExtension __pbn__extensionData;
        /// <summary>
        /// Explicit interface method used by protobuf-net; with createIfMissing false it can return
        /// null, and with true it allocates the store on first use.
        /// </summary>
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

        [global::ProtoBuf.ProtoMember(1, Name = @"file_header")]
        public Fcmcore.SaveFcmData.FileHeaderSection FileHeader { get; set; }

        [global::ProtoBuf.ProtoMember(2, Name = @"cut_data_header")]
        public Fcmcore.SaveFcmData.CutDataHeaderSection CutDataHeader { get; set; }

        [global::ProtoBuf.ProtoMember(3, Name = @"piece_table_header")]
        public Fcmcore.SaveFcmData.PieceTableHeaderSection PieceTableHeader { get; set; }

        /// <summary>
        /// File-level metadata: an identifier string, a thumbnail with its block dimensions, and
        /// machine model, version and file-type numbers.
        /// </summary>
        [global::ProtoBuf.ProtoContract]
        public class FileHeaderSection : global::ProtoBuf.IExtensible
        {
            private global::ProtoBuf.IExtension __pbn__extensionData;
            global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
                => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

            /// <summary>
            /// DefaultValue matches the initializer, so an empty identifier counts as the default
            /// and is left out when writing, and reading a file without field 1 yields "" rather
            /// than null.
            /// </summary>
            [global::ProtoBuf.ProtoMember(1, Name = @"format_identifier")]
            [global::System.ComponentModel.DefaultValue("")]
            public string FormatIdentifier { get; set; } = "";

            /// <summary>
            /// Plain int fields use varint encoding, so a negative width or height would take ten
            /// bytes on the wire; zero is the implicit default and is not written.
            /// </summary>
            [global::ProtoBuf.ProtoMember(2, Name = @"thumbnail_block_size_width")]
            public int ThumbnailBlockSizeWidth { get; set; }

            [global::ProtoBuf.ProtoMember(3, Name = @"thumbnail_block_size_height")]
            public int ThumbnailBlockSizeHeight { get; set; }

            /// <summary>
            /// Null unless the stream carries field 4; nothing in this class checks the byte length
            /// against the width and height fields.
            /// </summary>
            [global::ProtoBuf.ProtoMember(4, Name = @"thumbnail_bytes")]
            public byte[] ThumbnailBytes { get; set; }

            /// <summary>
            /// Same empty-string default handling as FormatIdentifier: it reads back as "" when
            /// absent.
            /// </summary>
            [global::ProtoBuf.ProtoMember(5, Name = @"storage_machine_model_id")]
            [global::System.ComponentModel.DefaultValue("")]
            public string StorageMachineModelId { get; set; } = "";

            /// <summary>
            /// Unsigned values; a zero version or type is the default and is omitted, so a file
            /// cannot tell "zero" apart from "not written".
            /// </summary>
            [global::ProtoBuf.ProtoMember(6, Name = @"save_machine_ver")]
            public uint SaveMachineVer { get; set; }

            [global::ProtoBuf.ProtoMember(7, Name = @"file_type")]
            public uint FileType { get; set; }

        }

        /// <summary>
        /// Cut-area settings: a mat number, area size, alignment switches and up to four alignment
        /// mark coordinate pairs.
        /// </summary>
        [global::ProtoBuf.ProtoContract]
        public class CutDataHeaderSection : global::ProtoBuf.IExtensible
        {
            private global::ProtoBuf.IExtension __pbn__extensionData;
            global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
                => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

            [global::ProtoBuf.ProtoMember(1, Name = @"cutting_mat_id")]
            public uint CuttingMatId { get; set; }

            [global::ProtoBuf.ProtoMember(2, Name = @"cut_area_width")]
            public uint CutAreaWidth { get; set; }

            [global::ProtoBuf.ProtoMember(3, Name = @"cut_area_height")]
            public uint CutAreaHeight { get; set; }

            [global::ProtoBuf.ProtoMember(4, Name = @"align_mark_needed")]
            public bool AlignMarkNeeded { get; set; }

            [global::ProtoBuf.ProtoMember(5, Name = @"align_flag")]
            public uint AlignFlag { get; set; }

            /// <summary>
            /// The mark count is stored on its own; the four coordinate pairs below always exist as
            /// properties, and nothing here ties how many are meaningful to this count.
            /// </summary>
            [global::ProtoBuf.ProtoMember(6, Name = @"align_mark_count")]
            public uint AlignMarkCount { get; set; }

            /// <summary>
            /// Mark coordinates are signed, unlike the unsigned area width and height, so marks may
            /// sit at negative positions.
            /// </summary>
            [global::ProtoBuf.ProtoMember(7, Name = @"align_mark1_x")]
            public int AlignMark1X { get; set; }

            [global::ProtoBuf.ProtoMember(8, Name = @"align_mark1_y")]
            public int AlignMark1Y { get; set; }

            [global::ProtoBuf.ProtoMember(9, Name = @"align_mark2_x")]
            public int AlignMark2X { get; set; }

            [global::ProtoBuf.ProtoMember(10, Name = @"align_mark2_y")]
            public int AlignMark2Y { get; set; }

            [global::ProtoBuf.ProtoMember(11, Name = @"align_mark3_x")]
            public int AlignMark3X { get; set; }

            [global::ProtoBuf.ProtoMember(12, Name = @"align_mark3_y")]
            public int AlignMark3Y { get; set; }

            [global::ProtoBuf.ProtoMember(13, Name = @"align_mark4_x")]
            public int AlignMark4X { get; set; }

            [global::ProtoBuf.ProtoMember(14, Name = @"align_mark4_y")]
            public int AlignMark4Y { get; set; }

        }

        /// <summary>
        /// Table of pieces: a stored type total followed by the repeated piece headers.
        /// </summary>
        [global::ProtoBuf.ProtoContract]
        public class PieceTableHeaderSection : global::ProtoBuf.IExtensible
        {
            private global::ProtoBuf.IExtension __pbn__extensionData;
            global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
                => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

            /// <summary>
            /// Stored separately from PieceHeaderSections; nothing keeps it equal to the list
            /// length, so code that builds or reads a file must set or check it itself.
            /// </summary>
            [global::ProtoBuf.ProtoMember(1, Name = @"total_number_of_piece_types")]
            public uint TotalNumberOfPieceTypes { get; set; }

            /// <summary>
            /// Get-only and created with the object, so the list is never null; protobuf-net adds
            /// each repeated field-2 entry to this existing list when reading.
            /// </summary>
            [global::ProtoBuf.ProtoMember(2, Name = @"piece_header_section")]
            public List<PieceTableHeaderSection.PieceHeaderSection> PieceHeaderSections { get; } = new List<PieceTableHeaderSection.PieceHeaderSection>();

            /// <summary>
            /// One piece: its size, six float coefficients, flags, a path count and the list of its
            /// paths.
            /// </summary>
            [global::ProtoBuf.ProtoContract]
            public class PieceHeaderSection : global::ProtoBuf.IExtensible
            {
                private global::ProtoBuf.IExtension __pbn__extensionData;
                global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
                    => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

                [global::ProtoBuf.ProtoMember(1, Name = @"width")]
                public int Width { get; set; }

                [global::ProtoBuf.ProtoMember(2, Name = @"height")]
                public int Height { get; set; }

                /// <summary>
                /// The six floats sit on fields 3 to 8 in the order a11, a21, a12, a22, a13, a23,
                /// which is not the order their names would sort; changing the numbers would swap
                /// values in existing files.
                /// </summary>
                [global::ProtoBuf.ProtoMember(3, Name = @"a11")]
                public float A11 { get; set; }

                [global::ProtoBuf.ProtoMember(4, Name = @"a21")]
                public float A21 { get; set; }

                [global::ProtoBuf.ProtoMember(5, Name = @"a12")]
                public float A12 { get; set; }

                [global::ProtoBuf.ProtoMember(6, Name = @"a22")]
                public float A22 { get; set; }

                [global::ProtoBuf.ProtoMember(7, Name = @"a13")]
                public float A13 { get; set; }

                [global::ProtoBuf.ProtoMember(8, Name = @"a23")]
                public float A23 { get; set; }

                [global::ProtoBuf.ProtoMember(9, Name = @"piece_flag")]
                public uint PieceFlag { get; set; }

                /// <summary>
                /// Like TotalNumberOfPieceTypes, this count is independent of
                /// PathHeaderSections.Count.
                /// </summary>
                [global::ProtoBuf.ProtoMember(10, Name = @"path_count")]
                public uint PathCount { get; set; }

                [global::ProtoBuf.ProtoMember(11, Name = @"is_roll_feeder")]
                public bool IsRollFeeder { get; set; }

                [global::ProtoBuf.ProtoMember(12, Name = @"path_header_section")]
                public List<PathHeaderSection> PathHeaderSections { get; } = new List<PathHeaderSection>();

                /// <summary>
                /// One path. It carries two separate one-of groups: fields 1 and 2 share
                /// __pbn__LineType, and fields 11 and 12 share __pbn__segment_section, so at most
                /// one member of each pair holds a value at a time.
                /// </summary>
                [global::ProtoBuf.ProtoContract]
                public class PathHeaderSection : global::ProtoBuf.IExtensible
                {
                    private global::ProtoBuf.IExtension __pbn__extensionData;
                    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
                        => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

                    /// <summary>
                    /// Field 12 of the segment union; it shares its backing store with LineSegment
                    /// on field 11.
                    /// </summary>
                    [global::ProtoBuf.ProtoMember(12, Name = @"rhinestone_segment")]
                    public RhineStoneSegmentSection RhinestoneSegment
                    {
                        // Returns null whenever the union currently holds field 11 or nothing, so
                        // a null result does not mean no segment was stored.
                        get => __pbn__segment_section.Is(12) ? ((RhineStoneSegmentSection)__pbn__segment_section.Object) : null;
                        // Assigning overwrites the shared union, which discards any LineSegment
                        // set earlier.
                        set => __pbn__segment_section = new global::ProtoBuf.DiscriminatedUnionObject(12, value);
                    }
                    /// <summary>
                    /// protobuf-net calls this before writing; only the union member that is
                    /// currently active is emitted.
                    /// </summary>
                    public bool ShouldSerializeRhinestoneSegment() => __pbn__segment_section.Is(12);
                    /// <summary>
                    /// Clears the union only if it currently holds field 12; an active LineSegment
                    /// is left untouched.
                    /// </summary>
                    public void ResetRhinestoneSegment() => global::ProtoBuf.DiscriminatedUnionObject.Reset(ref __pbn__segment_section, 12);

                    /// <summary>
                    /// Backing store for the line and rhinestone members; its default state matches
                    /// neither field, so both getters return null on a fresh object.
                    /// </summary>
                    private global::ProtoBuf.DiscriminatedUnionObject __pbn__LineType;
                    /// <summary>
                    /// Field 1 of the LineType union; setting it replaces any rhinestone value.
                    /// </summary>
                    [global::ProtoBuf.ProtoMember(1)]
                    public Line line
                    {
                        get => __pbn__LineType.Is(1) ? ((Line)__pbn__LineType.Object) : null;
                        set => __pbn__LineType = new global::ProtoBuf.DiscriminatedUnionObject(1, value);
                    }
                    public bool ShouldSerializeline() => __pbn__LineType.Is(1);
                    public void Resetline() => global::ProtoBuf.DiscriminatedUnionObject.Reset(ref __pbn__LineType, 1);

                    /// <summary>
                    /// Field 2 of the same union; the getter returns null while line is the active
                    /// member.
                    /// </summary>
                    [global::ProtoBuf.ProtoMember(2)]
                    public Rhinestone rhinestone
                    {
                        get => __pbn__LineType.Is(2) ? ((Rhinestone)__pbn__LineType.Object) : null;
                        set => __pbn__LineType = new global::ProtoBuf.DiscriminatedUnionObject(2, value);
                    }
                    public bool ShouldSerializerhinestone() => __pbn__LineType.Is(2);
                    public void Resetrhinestone() => global::ProtoBuf.DiscriminatedUnionObject.Reset(ref __pbn__LineType, 2);

                    [global::ProtoBuf.ProtoMember(3, Name = @"is_open")]
                    public bool IsOpen { get; set; }

                    /// <summary>
                    /// Defaults to CutDrawType.None (0), which is not written. Without a Name,
                    /// protobuf-net uses the member name only for schema naming; the binary form
                    /// uses field 4.
                    /// </summary>
                    [global::ProtoBuf.ProtoMember(4)]
                    public CutDrawType cut_draw_type { get; set; }

                    [global::ProtoBuf.ProtoMember(5, Name = @"paint_the_face_when_drawing")]
                    public bool PaintTheFaceWhenDrawing { get; set; }

                    [global::ProtoBuf.ProtoMember(6, Name = @"need_adjust_position")]
                    public bool NeedAdjustPosition { get; set; }

                    [global::ProtoBuf.ProtoMember(7, Name = @"prohibition_of_edit")]
                    public bool ProhibitionOfEdit { get; set; }

                    [global::ProtoBuf.ProtoMember(8, Name = @"prohibition_of_edit2")]
                    public bool ProhibitionOfEdit2 { get; set; }

                    [global::ProtoBuf.ProtoMember(9, Name = @"is_only_for_draw")]
                    public bool IsOnlyForDraw { get; set; }

                    [global::ProtoBuf.ProtoMember(10, Name = @"prohibition_of_edit3")]
                    public bool ProhibitionOfEdit3 { get; set; }


                    /// <summary>
                    /// Declared after RhinestoneSegment uses it, which C# allows; both segment
                    /// properties read and write this one field.
                    /// </summary>
                    private global::ProtoBuf.DiscriminatedUnionObject __pbn__segment_section;
                    [global::ProtoBuf.ProtoMember(11, Name = @"line_segment")]
                    public LineSegmentSection LineSegment
                    {
                        get => __pbn__segment_section.Is(11) ? ((LineSegmentSection)__pbn__segment_section.Object) : null;
                        set => __pbn__segment_section = new global::ProtoBuf.DiscriminatedUnionObject(11, value);
                    }
                    public bool ShouldSerializeLineSegment() => __pbn__segment_section.Is(11);
                    public void ResetLineSegment() => global::ProtoBuf.DiscriminatedUnionObject.Reset(ref __pbn__segment_section, 11);


                    /// <summary>
                    /// Count record chosen when the path's LineType union holds field 1.
                    /// </summary>
                    [global::ProtoBuf.ProtoContract]
                    public class Line : global::ProtoBuf.IExtensible
                    {
                        private global::ProtoBuf.IExtension __pbn__extensionData;
                        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
                            => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

                        [global::ProtoBuf.ProtoMember(1, Name = @"line_count")]
                        public uint LineCount { get; set; }

                        [global::ProtoBuf.ProtoMember(2, Name = @"point_count")]
                        public uint PointCount { get; set; }

                    }

                    /// <summary>
                    /// Count record chosen when the union holds field 2; it carries only a point
                    /// count.
                    /// </summary>
                    [global::ProtoBuf.ProtoContract]
                    public class Rhinestone : global::ProtoBuf.IExtensible
                    {
                        private global::ProtoBuf.IExtension __pbn__extensionData;
                        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
                            => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

                        [global::ProtoBuf.ProtoMember(1, Name = @"point_count")]
                        public uint PointCount { get; set; }

                    }

                    /// <summary>
                    /// Outline geometry on field 11: a closed flag, a signed start point and a list
                    /// of outlines.
                    /// </summary>
                    [global::ProtoBuf.ProtoContract]
                    public class LineSegmentSection : global::ProtoBuf.IExtensible
                    {
                        private global::ProtoBuf.IExtension __pbn__extensionData;
                        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
                            => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

                        [global::ProtoBuf.ProtoMember(1, Name = @"closed")]
                        public bool Closed { get; set; }

                        [global::ProtoBuf.ProtoMember(2, Name = @"start_point_coordinates_x")]
                        public int StartPointCoordinatesX { get; set; }

                        [global::ProtoBuf.ProtoMember(3, Name = @"start_point_coordinates_y")]
                        public int StartPointCoordinatesY { get; set; }

                        /// <summary>
                        /// Never null; each field-4 entry read from a stream is appended in order,
                        /// so outline order follows the file.
                        /// </summary>
                        [global::ProtoBuf.ProtoMember(4, Name = @"outline_list")]
                        public List<Outline> OutlineLists { get; } = new List<Outline>();

                        /// <summary>
                        /// One outline: a control code saying which kind of segment follows, and
                        /// its segment list.
                        /// </summary>
                        [global::ProtoBuf.ProtoContract]
                        public class Outline : global::ProtoBuf.IExtensible
                        {
                            private global::ProtoBuf.IExtension __pbn__extensionData;
                            global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
                                => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

                            /// <summary>
                            /// Line is 0, so an outline with no control code written reads back as
                            /// Line.
                            /// </summary>
                            [global::ProtoBuf.ProtoContract]
                            public enum LineType
                            {
                                [global::ProtoBuf.ProtoEnum(Name = @"LINE")]
                                Line = 0,
                                [global::ProtoBuf.ProtoEnum(Name = @"BEZIER")]
                                Bezier = 1,
                            }

                            [global::ProtoBuf.ProtoMember(1, Name = @"outline_control_code")]
                            public Outline.LineType OutlineControlCode { get; set; }

                            /// <summary>
                            /// Never null; repeated field 2 entries are appended in stream order.
                            /// </summary>
                            [global::ProtoBuf.ProtoMember(2, Name = @"line_or_bezier")]
                            public List<SegmentLineOrBezier> LineOrBeziers { get; } = new List<SegmentLineOrBezier>();

                        }

                    }

                    /// <summary>
                    /// Circle-point geometry on field 12: one radius for the whole segment and a
                    /// list of centre points.
                    /// </summary>
                    [global::ProtoBuf.ProtoContract]
                    public class RhineStoneSegmentSection : global::ProtoBuf.IExtensible
                    {
                        private global::ProtoBuf.IExtension __pbn__extensionData;
                        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
                            => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

                        [global::ProtoBuf.ProtoMember(1, Name = @"radius")]
                        public uint Radius { get; set; }

                        /// <summary>
                        /// Never null; points keep the order they had in the file.
                        /// </summary>
                        [global::ProtoBuf.ProtoMember(2, Name = @"point")]
                        public List<Point> Points { get; } = new List<Point>();

                        /// <summary>
                        /// A signed integer coordinate pair; zero coordinates are not written and
                        /// read back as 0.
                        /// </summary>
                        [global::ProtoBuf.ProtoContract]
                        public class Point : global::ProtoBuf.IExtensible
                        {
                            private global::ProtoBuf.IExtension __pbn__extensionData;
                            global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
                                => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

                            [global::ProtoBuf.ProtoMember(1, Name = @"x")]
                            public int X { get; set; }

                            [global::ProtoBuf.ProtoMember(2, Name = @"y")]
                            public int Y { get; set; }

                        }

                    }

                    /// <summary>
                    /// Wire values are the numbers assigned here, with no member for 6, so existing
                    /// numbers must stay as they are; None is 0 and therefore the value read when
                    /// field 4 is absent.
                    /// </summary>
                    [global::ProtoBuf.ProtoContract]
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
                        [global::ProtoBuf.ProtoEnum(Name = @"CUTDRAW")]
                        Cutdraw = 7,
                    } 
                } 
            } 
        } 
    } 
}
