/*
 * Declares a protobuf-net message tree and, in a second namespace, P/Invoke signatures for a
 * native library named FCM that take byte buffers in and hand byte buffers back. LoadFcmData holds
 * three optional sections: a file header, a cut-area header with four alignment-mark coordinate
 * pairs, and a piece table. In the piece table, each piece carries six affine-matrix entries,
 * flags and a list of paths. Each path holds at most one of two segment kinds, a line segment made
 * of outlines or a rhinestone set of points, kept in one shared discriminated-union slot. Every
 * message implements IExtensible, so fields with tags it does not map are kept on read and written
 * back on serialize. Each native conversion entry point takes a managed array plus its length and
 * returns a native pointer plus a length, and FreeMemory is declared beside them.
 */
using Fcmcore;
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security;

namespace Fcmcore
{
    /// <summary>
    /// Root message. Its three sections use tags 1 to 3 and are nullable references, so a section
    /// absent from the input stays null after deserialization and must be checked before its fields
    /// are read.
    /// </summary>
    [ProtoContract()]
    public class LoadFcmData : IExtensible
    {
        [global::ProtoBuf.ProtoMember(1, Name = @"file_header", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public FileHeaderSection? FileHeader { get; set; }

        [global::ProtoBuf.ProtoMember(2, Name = @"cut_data_header", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public CutDataHeaderSection? CutDataHeader { get; set; }

        [global::ProtoBuf.ProtoMember(3, Name = @"piece_table_header", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public PieceTableHeaderSection? PieceTableHeader { get; set; }

        /// <summary>
        /// Holds fields whose tags this class does not map. protobuf-net stores them here and
        /// writes them out again on serialize, so unknown data survives a read-then-write round
        /// trip.
        /// </summary>
        private IExtension __pbn__extensionData;
        /// <summary>
        /// Extensible.GetExtensionObject creates the backing store lazily, only when
        /// createIfMissing is true. A call with false on a message that never saw unknown fields
        /// gets no store back.
        /// </summary>
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
            => Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

        /// <summary>
        /// The string fields start as the empty string and carry DefaultValue(""), so protobuf-net
        /// treats "" as the default and omits them when writing. A message read without them leaves
        /// them empty rather than null.
        /// </summary>
        [global::ProtoBuf.ProtoContract()]
        public class FileHeaderSection : IExtensible
        {
            [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"format_identifier", DataFormat = global::ProtoBuf.DataFormat.Default), global::System.ComponentModel.DefaultValue("")]
            public string FormatIdentifier { get; set; } = "";

            [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"file_version", DataFormat = global::ProtoBuf.DataFormat.Default), global::System.ComponentModel.DefaultValue("")]
            public string FileVersion { get; set; } = "";

            [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"content_id", DataFormat = global::ProtoBuf.DataFormat.Default)]
            public uint ContentId { get; set; }

            [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name = @"short_name", DataFormat = global::ProtoBuf.DataFormat.Default)]
            public byte[] ShortName { get; set; }

            [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name = @"long_name", DataFormat = global::ProtoBuf.DataFormat.Default)]
            public byte[] LongName { get; set; }

            [global::ProtoBuf.ProtoMember(6, IsRequired = false, Name = @"auther_name", DataFormat = global::ProtoBuf.DataFormat.Default)]
            public byte[] AutherName { get; set; }

            [global::ProtoBuf.ProtoMember(7, IsRequired = false, Name = @"copyright", DataFormat = global::ProtoBuf.DataFormat.Default)]
            public byte[] Copyright { get; set; }

            /// <summary>
            /// Thumbnail width and height are separate from ThumbnailBytes, and nothing in this
            /// class checks the byte array's length against width times height.
            /// </summary>
            [global::ProtoBuf.ProtoMember(8, IsRequired = false, Name = @"thumbnail_block_size_width", DataFormat = global::ProtoBuf.DataFormat.Default)]
            public int ThumbnailBlockSizeWidth { get; set; }

            [global::ProtoBuf.ProtoMember(9, IsRequired = false, Name = @"thumbnail_block_size_height", DataFormat = global::ProtoBuf.DataFormat.Default)]
            public int ThumbnailBlockSizeHeight { get; set; }

            [global::ProtoBuf.ProtoMember(10, IsRequired = false, Name = @"thumbnail_bytes", DataFormat = global::ProtoBuf.DataFormat.Default)]
            public byte[] ThumbnailBytes { get; set; }

            [global::ProtoBuf.ProtoMember(11, IsRequired = false, Name = @"storage_machine_model_id", DataFormat = global::ProtoBuf.DataFormat.Default), global::System.ComponentModel.DefaultValue("")]
            public string StorageMachineModelId { get; set; } = "";

            /// <summary>
            /// Unsigned fields are varints with zero as the implicit default, so a value of 0 is
            /// not written at all and values up to 127 take one byte.
            /// </summary>
            [global::ProtoBuf.ProtoMember(12, IsRequired = false, Name = @"save_machine_ver", DataFormat = global::ProtoBuf.DataFormat.Default)]
            public uint SaveMachineVer { get; set; }

            [global::ProtoBuf.ProtoMember(13, IsRequired = false, Name = @"file_type", DataFormat = global::ProtoBuf.DataFormat.Default)]
            public uint FileType { get; set; }


            private IExtension __pbn__extensionData;
            IExtension IExtensible.GetExtensionObject(bool createIfMissing)
                => Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);
           }

        /// <summary>
        /// The tags here jump from 4 to 6, so a field with tag 5 in the input matches no property
        /// and is kept only in the extension data.
        /// </summary>
        [global::ProtoBuf.ProtoContract()]
        public class CutDataHeaderSection : IExtensible
        {
            [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"cutting_mat_id", DataFormat = global::ProtoBuf.DataFormat.Default)]
            public uint CuttingMatId { get; set; }

            [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"cut_area_width", DataFormat = global::ProtoBuf.DataFormat.Default)]
            public uint CutAreaWidth { get; set; }

            [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"cut_area_height", DataFormat = global::ProtoBuf.DataFormat.Default)]
            public uint CutAreaHeight { get; set; }

            [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name = @"seam_allowance_width", DataFormat = global::ProtoBuf.DataFormat.Default)]
            public uint SeamAllowanceWidth { get; set; }

            [global::ProtoBuf.ProtoMember(6, IsRequired = false, Name = @"align_mark_needed", DataFormat = global::ProtoBuf.DataFormat.Default)]
            public bool AlignMarkNeeded { get; set; }

            [global::ProtoBuf.ProtoMember(7, IsRequired = false, Name = @"align_flag", DataFormat = global::ProtoBuf.DataFormat.Default)]
            public uint AlignFlag { get; set; }

            /// <summary>
            /// AlignMarkCount is stored independently. Nothing here ties it to how many of the four
            /// coordinate pairs below hold meaningful values, and all four pairs are always present
            /// as properties.
            /// </summary>
            [global::ProtoBuf.ProtoMember(8, IsRequired = false, Name = @"align_mark_count", DataFormat = global::ProtoBuf.DataFormat.Default)]
            public uint AlignMarkCount { get; set; }

            /// <summary>
            /// Mark coordinates are signed ints with DataFormat.Default, which protobuf-net writes
            /// as plain varints, not ZigZag. A value of 300 therefore costs two bytes, while any
            /// negative value, such as -1, costs ten.
            /// </summary>
            [global::ProtoBuf.ProtoMember(9, IsRequired = false, Name = @"align_mark1_x", DataFormat = global::ProtoBuf.DataFormat.Default)]
            public int AlignMark1X { get; set; }

            [global::ProtoBuf.ProtoMember(10, IsRequired = false, Name = @"align_mark1_y", DataFormat = global::ProtoBuf.DataFormat.Default)]
            public int AlignMark1Y { get; set; }

            [global::ProtoBuf.ProtoMember(11, IsRequired = false, Name = @"align_mark2_x", DataFormat = global::ProtoBuf.DataFormat.Default)]
            public int AlignMark2X { get; set; }

            [global::ProtoBuf.ProtoMember(12, IsRequired = false, Name = @"align_mark2_y", DataFormat = global::ProtoBuf.DataFormat.Default)]
            public int AlignMark2Y { get; set; }

            [global::ProtoBuf.ProtoMember(13, IsRequired = false, Name = @"align_mark3_x", DataFormat = global::ProtoBuf.DataFormat.Default)]
            public int AlignMark3X { get; set; }

            [global::ProtoBuf.ProtoMember(14, IsRequired = false, Name = @"align_mark3_y", DataFormat = global::ProtoBuf.DataFormat.Default)]
            public int AlignMark3Y { get; set; }

            [global::ProtoBuf.ProtoMember(15, IsRequired = false, Name = @"align_mark4_x", DataFormat = global::ProtoBuf.DataFormat.Default)]
            public int AlignMark4X { get; set; }

            [global::ProtoBuf.ProtoMember(16, IsRequired = false, Name = @"align_mark4_y", DataFormat = global::ProtoBuf.DataFormat.Default)]
            public int AlignMark4Y { get; set; }

            private IExtension __pbn__extensionData;
            IExtension IExtensible.GetExtensionObject(bool createIfMissing)
                => Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);
        }

        /// <summary>
        /// The only member uses tag 6. Tags 1 to 5 in the input match nothing in this class and go
        /// to its extension data.
        /// </summary>
        [global::ProtoBuf.ProtoContract()]
        public class PieceTableHeaderSection : IExtensible
        {
            /// <summary>
            /// The list is get-only and created inline, so protobuf-net appends each decoded tag-6
            /// entry to it. Merging into an existing instance adds to the entries already present
            /// rather than replacing them.
            /// </summary>
            [global::ProtoBuf.ProtoMember(6, Name = @"piece_header_section", DataFormat = global::ProtoBuf.DataFormat.Default)]
            public List<PieceHeaderSection> PieceHeaderSections { get; } = new List<PieceHeaderSection>();

            private IExtension __pbn__extensionData;
            IExtension IExtensible.GetExtensionObject(bool createIfMissing)
                => Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

            [global::ProtoBuf.ProtoContract()]
            public class PieceHeaderSection : IExtensible
            {
                /// <summary>
                /// Width and height here are recorded as the values before the affine
                /// transformation held in the entries below.
                /// </summary>
                [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"piece_width_before_affine_transformation", DataFormat = global::ProtoBuf.DataFormat.Default)]
                public int PieceWidthBeforeAffineTransformation { get; set; }

                [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"piece_height_before_affine_transformation", DataFormat = global::ProtoBuf.DataFormat.Default)]
                public int PieceHeightBeforeAffineTransformation { get; set; }

                /// <summary>
                /// The six matrix entries take tags 3 to 8 in column order: a11, a21, a12, a22,
                /// a13, a23. Floats use fixed 32-bit encoding, so each non-zero entry costs five
                /// bytes and zeros are omitted. An identity matrix (a11 = a22 = 1, rest 0)
                /// therefore writes ten bytes.
                /// </summary>
                [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"affine_transformation_matrix_a11", DataFormat = global::ProtoBuf.DataFormat.Default)]
                public float AffineTransformationMatrixA11 { get; set; }

                [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name = @"affine_transformation_matrix_a21", DataFormat = global::ProtoBuf.DataFormat.Default)]
                public float AffineTransformationMatrixA21 { get; set; }

                [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name = @"affine_transformation_matrix_a12", DataFormat = global::ProtoBuf.DataFormat.Default)]
                public float AffineTransformationMatrixA12 { get; set; }

                [global::ProtoBuf.ProtoMember(6, IsRequired = false, Name = @"affine_transformation_matrix_a22", DataFormat = global::ProtoBuf.DataFormat.Default)]
                public float AffineTransformationMatrixA22 { get; set; }

                [global::ProtoBuf.ProtoMember(7, IsRequired = false, Name = @"affine_transformation_matrix_a13", DataFormat = global::ProtoBuf.DataFormat.Default)]
                public float AffineTransformationMatrixA13 { get; set; }

                [global::ProtoBuf.ProtoMember(8, IsRequired = false, Name = @"affine_transformation_matrix_a23", DataFormat = global::ProtoBuf.DataFormat.Default)]
                public float AffineTransformationMatrixA23 { get; set; }

                /// <summary>
                /// Both limits are plain ints. Nothing here checks that the expansion limit is at
                /// or above the reduction limit.
                /// </summary>
                [global::ProtoBuf.ProtoMember(9, IsRequired = false, Name = @"expansion_limit_value", DataFormat = global::ProtoBuf.DataFormat.Default)]
                public int ExpansionLimitValue { get; set; }

                [global::ProtoBuf.ProtoMember(10, IsRequired = false, Name = @"reduction_limit_value", DataFormat = global::ProtoBuf.DataFormat.Default)]
                public int ReductionLimitValue { get; set; }

                [global::ProtoBuf.ProtoMember(11, IsRequired = false, Name = @"label_info", DataFormat = global::ProtoBuf.DataFormat.Default)]
                public int LabelInfo { get; set; }

                /// <summary>
                /// IsPacked writes all labels as one length-delimited block under a single tag.
                /// Labels {1, 2, 3} become tag byte 98, a length byte of 3, then three value bytes,
                /// five bytes in total instead of six unpacked. The array is null, not empty, when
                /// no labels were read, and LabelInfo is a separate field not derived from it.
                /// </summary>
                [global::ProtoBuf.ProtoMember(12, IsRequired = false, Name = @"piece_label", DataFormat = global::ProtoBuf.DataFormat.Default, IsPacked = true)]
                public int[] PieceLabels { get; set; }

                /// <summary>
                /// Each flag is a varint 0 or 1. False is the implicit default and is never
                /// written, so a flag absent from the input reads as false.
                /// </summary>
                [global::ProtoBuf.ProtoMember(13, IsRequired = false, Name = @"license_design", DataFormat = global::ProtoBuf.DataFormat.Default)]
                public bool LicenseDesign { get; set; }

                [global::ProtoBuf.ProtoMember(14, IsRequired = false, Name = @"seam_allowance", DataFormat = global::ProtoBuf.DataFormat.Default)]
                public bool SeamAllowance { get; set; }

                [global::ProtoBuf.ProtoMember(15, IsRequired = false, Name = @"prohibition_of_seam_allowance_setting", DataFormat = global::ProtoBuf.DataFormat.Default)]
                public bool ProhibitionOfSeamAllowanceSetting { get; set; }

                [global::ProtoBuf.ProtoMember(16, IsRequired = false, Name = @"no_aspect_ratio_change_prohibited", DataFormat = global::ProtoBuf.DataFormat.Default)]
                public bool NoAspectRatioChangeProhibited { get; set; }

                [global::ProtoBuf.ProtoMember(17, IsRequired = false, Name = @"judge_by_using_perfect_mask_at_auto_layout", DataFormat = global::ProtoBuf.DataFormat.Default)]
                public bool JudgeByUsingPerfectMaskAtAutoLayout { get; set; }

                [global::ProtoBuf.ProtoMember(18, IsRequired = false, Name = @"test_pattern", DataFormat = global::ProtoBuf.DataFormat.Default)]
                public bool TestPattern { get; set; }

                [global::ProtoBuf.ProtoMember(19, IsRequired = false, Name = @"prohibition_of_edit", DataFormat = global::ProtoBuf.DataFormat.Default)]
                public bool ProhibitionOfEdit { get; set; }

                [global::ProtoBuf.ProtoMember(20, IsRequired = false, Name = @"prohibition_of_tool", DataFormat = global::ProtoBuf.DataFormat.Default)]
                public bool ProhibitionOfTool { get; set; }

                [global::ProtoBuf.ProtoMember(21, IsRequired = false, Name = @"prohibition_of_edit2", DataFormat = global::ProtoBuf.DataFormat.Default)]
                public bool ProhibitionOfEdit2 { get; set; }

                [global::ProtoBuf.ProtoMember(22, IsRequired = false, Name = @"prohibition_of_edit3", DataFormat = global::ProtoBuf.DataFormat.Default)]
                public bool ProhibitionOfEdit3 { get; set; }

                [global::ProtoBuf.ProtoMember(23, IsRequired = false, Name = @"prohibition_of_external_save", DataFormat = global::ProtoBuf.DataFormat.Default)]
                public bool ProhibitionOfExternalSave { get; set; }

                [global::ProtoBuf.ProtoMember(24, IsRequired = false, Name = @"prohibition_of_internal_save", DataFormat = global::ProtoBuf.DataFormat.Default)]
                public bool ProhibitionOfInternalSave { get; set; }

                /// <summary>
                /// RestrictionFlag is a uint stored beside the separate bool prohibition flags, and
                /// nothing in this class keeps the two consistent.
                /// </summary>
                [global::ProtoBuf.ProtoMember(25, IsRequired = false, Name = @"restriction_flag", DataFormat = global::ProtoBuf.DataFormat.Default)]
                public uint RestrictionFlag { get; set; }

                /// <summary>
                /// This list behaves like the piece list: it is get-only and filled by appending,
                /// so paths keep the order they had on the wire.
                /// </summary>
                [global::ProtoBuf.ProtoMember(26, Name = @"path_header_section", DataFormat = global::ProtoBuf.DataFormat.Default)]
                public List<PathHeaderSection> PathHeaderSections { get; } = new List<PathHeaderSection>();

                private IExtension __pbn__extensionData;
                IExtension IExtensible.GetExtensionObject(bool createIfMissing)
                    => Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

                [global::ProtoBuf.ProtoContract()]
                public class PathHeaderSection : IExtensible
                {
                    [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"open_or_close_path", DataFormat = global::ProtoBuf.DataFormat.Default)]
                    public bool OpenOrClosePath { get; set; }

                    [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"path_to_cut", DataFormat = global::ProtoBuf.DataFormat.Default)]
                    public bool PathToCut { get; set; }

                    [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"path_to_draw", DataFormat = global::ProtoBuf.DataFormat.Default)]
                    public bool PathToDraw { get; set; }

                    [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name = @"target_seam_allowance", DataFormat = global::ProtoBuf.DataFormat.Default)]
                    public bool TargetSeamAllowance { get; set; }

                    [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name = @"rhinestone", DataFormat = global::ProtoBuf.DataFormat.Default)]
                    public bool Rhinestone { get; set; }

                    [global::ProtoBuf.ProtoMember(6, IsRequired = false, Name = @"paint_the_face_when_drawing", DataFormat = global::ProtoBuf.DataFormat.Default)]
                    public bool PaintTheFaceWhenDrawing { get; set; }

                    [global::ProtoBuf.ProtoMember(7, IsRequired = false, Name = @"correction_by_scanner_correction_value", DataFormat = global::ProtoBuf.DataFormat.Default)]
                    public bool CorrectionByScannerCorrectionValue { get; set; }

                    [global::ProtoBuf.ProtoMember(8, IsRequired = false, Name = @"prohibition_of_edit", DataFormat = global::ProtoBuf.DataFormat.Default)]
                    public bool ProhibitionOfEdit { get; set; }

                    [global::ProtoBuf.ProtoMember(9, IsRequired = false, Name = @"add_additional_line_at_draw", DataFormat = global::ProtoBuf.DataFormat.Default)]
                    public bool AddAdditionalLineAtDraw { get; set; }

                    [global::ProtoBuf.ProtoMember(10, IsRequired = false, Name = @"prohibition_of_edit2", DataFormat = global::ProtoBuf.DataFormat.Default)]
                    public bool ProhibitionOfEdit2 { get; set; }

                    [global::ProtoBuf.ProtoMember(11, IsRequired = false, Name = @"is_only_for_draw", DataFormat = global::ProtoBuf.DataFormat.Default)]
                    public bool IsOnlyForDraw { get; set; }

                    [global::ProtoBuf.ProtoMember(12, IsRequired = false, Name = @"is_emboss", DataFormat = global::ProtoBuf.DataFormat.Default)]
                    public bool IsEmboss { get; set; }

                    [global::ProtoBuf.ProtoMember(13, IsRequired = false, Name = @"is_foil", DataFormat = global::ProtoBuf.DataFormat.Default)]
                    public bool IsFoil { get; set; }

                    [global::ProtoBuf.ProtoMember(14, IsRequired = false, Name = @"is_perforating", DataFormat = global::ProtoBuf.DataFormat.Default)]
                    public bool IsPerforating { get; set; }

                    [global::ProtoBuf.ProtoMember(15, IsRequired = false, Name = @"prohibition_of_edit3", DataFormat = global::ProtoBuf.DataFormat.Default)]
                    public bool ProhibitionOfEdit3 { get; set; }

                    /// <summary>
                    /// Shared storage for the segment oneof: one struct holding a discriminator and
                    /// one object. At most one of LineSegment (tag 16) and RhinestoneSegment (tag
                    /// 17) can be set at a time. A fresh instance's default discriminator matches
                    /// neither tag, so both getters start as null.
                    /// </summary>
                    private ProtoBuf.DiscriminatedUnionObject __pbn__segment_section;

                    /// <summary>
                    /// The getter returns null unless the stored discriminator is 16. The setter
                    /// overwrites the shared slot, so setting a LineSegment after a
                    /// RhinestoneSegment discards the rhinestone data, and only tag 16 is written
                    /// afterwards.
                    /// </summary>
                    [global::ProtoBuf.ProtoMember(16, Name = @"line_segment", DataFormat = global::ProtoBuf.DataFormat.Default)]
                    public LineSegmentSection LineSegment
                    {
                        get => __pbn__segment_section.Is(16) ? ((LineSegmentSection)__pbn__segment_section.Object) : null;
                        set => __pbn__segment_section = new global::ProtoBuf.DiscriminatedUnionObject(16, value);
                    }
                    /// <summary>
                    /// protobuf-net calls this to decide whether to write tag 16. Output therefore
                    /// follows which case was set last, because only that case's discriminator is
                    /// stored.
                    /// </summary>
                    public bool ShouldSerializeLineSegment() => __pbn__segment_section.Is(16);
                    /// <summary>
                    /// Clears the slot only when it currently holds tag 16. If the rhinestone case
                    /// is active, the call leaves it untouched.
                    /// </summary>
                    public void ResetLineSegment() => global::ProtoBuf.DiscriminatedUnionObject.Reset(ref __pbn__segment_section, 16);

                    /// <summary>
                    /// Mirrors LineSegment for tag 17. For example, setting LineSegment and then
                    /// RhinestoneSegment makes LineSegment read null while
                    /// ShouldSerializeRhinestoneSegment returns true.
                    /// </summary>
                    [global::ProtoBuf.ProtoMember(17, Name = @"rhinestone_segment", DataFormat = global::ProtoBuf.DataFormat.Default)]
                    public RhineStoneSegmentSection RhinestoneSegment
                    {
                        get => __pbn__segment_section.Is(17) ? ((RhineStoneSegmentSection)__pbn__segment_section.Object) : null;
                        set => __pbn__segment_section = new global::ProtoBuf.DiscriminatedUnionObject(17, value);
                    }
                    public bool ShouldSerializeRhinestoneSegment() => __pbn__segment_section.Is(17);
                    public void ResetRhinestoneSegment() => global::ProtoBuf.DiscriminatedUnionObject.Reset(ref __pbn__segment_section, 17);

                    /// <summary>
                    /// Holds a start coordinate pair followed by an ordered outline list. Nothing
                    /// here requires the list to be non-empty.
                    /// </summary>
                    [global::ProtoBuf.ProtoContract()]
                    public class LineSegmentSection : IExtensible
                    {
                        [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"start_point_coordinates_x", DataFormat = global::ProtoBuf.DataFormat.Default)]
                        public int StartPointCoordinatesX { get; set; }

                        [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"start_point_coordinates_y", DataFormat = global::ProtoBuf.DataFormat.Default)]
                        public int StartPointCoordinatesY { get; set; }

                        /// <summary>
                        /// The list is get-only and filled by appending, so outlines keep their
                        /// wire order.
                        /// </summary>
                        [global::ProtoBuf.ProtoMember(3, Name = @"outline_list", DataFormat = global::ProtoBuf.DataFormat.Default)]
                        public List<Outline> OutlineLists { get; } = new List<Outline>();

                        private IExtension __pbn__extensionData;
                        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
                            => Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

                        /// <summary>
                        /// IsLine and IsBezier are two independent bools. Nothing here stops both
                        /// or neither from being true, so code that branches on them has to choose
                        /// which one to test first.
                        /// </summary>
                        [global::ProtoBuf.ProtoContract()]
                        public class Outline : IExtensible
                        {
                            [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"is_line", DataFormat = global::ProtoBuf.DataFormat.Default)]
                            public bool IsLine { get; set; }

                            [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"is_bezier", DataFormat = global::ProtoBuf.DataFormat.Default)]
                            public bool IsBezier { get; set; }

                            /// <summary>
                            /// Entries are appended in the order they appear on the wire, and the
                            /// list is empty, not null, when none were read.
                            /// </summary>
                            [global::ProtoBuf.ProtoMember(3, Name = @"line_or_bezier", DataFormat = global::ProtoBuf.DataFormat.Default)]
                            public List<SegmentLineOrBezier> LineOrBeziers { get; } = new List<SegmentLineOrBezier>();

                            private IExtension __pbn__extensionData;
                            IExtension IExtensible.GetExtensionObject(bool createIfMissing)
                                => Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);
                        }
                    }

                    /// <summary>
                    /// Count is stored as its own field. Nothing here sets it from Points, so it
                    /// can differ from Points.Count after a read or an edit.
                    /// </summary>
                    [global::ProtoBuf.ProtoContract()]
                    public class RhineStoneSegmentSection : IExtensible
                    {
                        [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"attribute", DataFormat = global::ProtoBuf.DataFormat.Default)]
                        public uint Attribute { get; set; }

                        [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"count", DataFormat = global::ProtoBuf.DataFormat.Default)]
                        public uint Count { get; set; }

                        [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"radius", DataFormat = global::ProtoBuf.DataFormat.Default)]
                        public uint Radius { get; set; }

                        [global::ProtoBuf.ProtoMember(4, Name = @"point", DataFormat = global::ProtoBuf.DataFormat.Default)]
                        public List<Point> Points { get; } = new List<Point>();

                        private IExtension __pbn__extensionData;
                        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
                            => Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

                        /// <summary>
                        /// X and Y use the same plain varint int encoding as the alignment marks,
                        /// so each negative coordinate costs ten bytes.
                        /// </summary>
                        [global::ProtoBuf.ProtoContract()]
                        public class Point : IExtensible
                        {
                            [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"x", DataFormat = global::ProtoBuf.DataFormat.Default)]
                            public int X { get; set; }

                            [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"y", DataFormat = global::ProtoBuf.DataFormat.Default)]
                            public int Y { get; set; }

                            private IExtension __pbn__extensionData;
                            IExtension IExtensible.GetExtensionObject(bool createIfMissing)
                                => Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);
                        }
                    }

                    private IExtension __pbn__extensionData;
                    IExtension IExtensible.GetExtensionObject(bool createIfMissing)
                        => Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);
                }
            }
        }
    }

}

namespace FCM.Core
{
    /// <summary>
    /// P/Invoke declarations for a native library loaded by the name FCM. The runtime adds the
    /// platform's prefix and extension when probing, for example FCM.dll on Windows or libFCM.so on
    /// Linux.
    /// </summary>
    internal static class NativeMethods
    {
        private const string DllName = "FCM";

        /// <summary>
        /// The in modifier passes the nint by readonly reference, so the native side receives the
        /// address of the caller's pointer variable, not the pointer value. This entry is Cdecl
        /// while the conversion entries are StdCall. On 64-bit both names select the same
        /// convention, but on 32-bit x86 each must match its native export or the stack is left
        /// unbalanced.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, EntryPoint = nameof(FreeMemory))]
        internal static extern void FreeMemory(in nint ptr);

        /// <summary>
        /// src is a blittable byte array pinned for the call, so native code reads the managed
        /// memory directly and srcLength must not exceed src.Length. CharSet.Ansi affects only
        /// string and char parameters, which none of these signatures have. On return, dest is a
        /// native address of destLength bytes that managed code can read only by copying, for
        /// example with Marshal.Copy.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall, EntryPoint = nameof(FcmData_FromFCM), CharSet = CharSet.Ansi)]
        internal static extern void FcmData_FromFCM(byte[] src, int srcLength, out nint dest, out int destLength);

        /// <summary>
        /// Same signature and marshalling as FcmData_FromFCM: one pinned input array with its
        /// length in, one native pointer and byte count out.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall, EntryPoint = nameof(FcmData_SaveFCM), CharSet = CharSet.Ansi)]
        internal static extern void FcmData_SaveFCM(byte[] src, int srcLength, out nint dest, out int destLength);

        /// <summary>
        /// Same in/out shape as the two FcmData entries. The result comes back through dest and
        /// destLength as native bytes, not as a managed string.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall, EntryPoint = nameof(Fcmx_ToXml), CharSet = CharSet.Ansi)]
        internal static extern void Fcmx_ToXml(byte[] bytes, int length, out nint dest, out int destLength);

        /// <summary>
        /// Same shape again: the input array and its length go in, and a native pointer with its
        /// byte count comes out, to be copied before the pointer is passed to FreeMemory.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall, EntryPoint = nameof(Fcmx_FromXml), CharSet = CharSet.Ansi)]
        internal static extern void Fcmx_FromXml(byte[] bytes, int length, out nint dest, out int destLength);
    }
}
