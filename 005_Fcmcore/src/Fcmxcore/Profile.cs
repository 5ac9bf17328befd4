/*
 * Protocol-buffer message contracts for protobuf-net that describe a piece: PieceSection pairs an
 * OriginalPieceHeaderSection with either an image or a list of paths, and the header nests text,
 * draw-vector and edit-information sections. DrawVectorSection carries sewing settings, and
 * PieceTableHeader holds a bare count. Every class implements IExtensible so that fields read from
 * the wire but not declared here survive a read-then-write round trip.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ProtoBuf;

namespace Fcmxcore
{
	[ProtoContract]
	public class OriginalPieceHeaderSection : IExtensible
	{
		/// <summary>
		/// protobuf-net parks unknown fields here during deserialization and writes them back on
		/// serialization; it stays null until the first unknown field or createIfMissing call.
		/// </summary>
		private IExtension __pbn__extensionData;
		IExtension IExtensible.GetExtensionObject(bool createIfMissing)
			=> Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

		[ProtoMember(1, Name = @"group_id")]
		public int GroupId { get; set; }
		[ProtoMember(2, Name = @"free_form_id")]
		public int FreeFormId { get; set; }
		[ProtoMember(3, Name = @"stroke_thickness")]
		public int StrokeThickness { get; set; }
		[ProtoMember(4, Name = @"stroke_color")]
		public long StrokeColor { get; set; }
		[ProtoMember(5, Name = @"fill_color")]
		public long FillColor { get; set; }
		[ProtoMember(6, Name = @"rotation_angle")]
		public double RotationAngle { get; set; }
		/// <summary>
		/// No Name is given, so the schema name falls back to the property name line_type; the wire
		/// tag 7 is what decides compatibility.
		/// </summary>
		[ProtoMember(7)]
		public LineType line_type { get; set; }
		/// <summary>
		/// The initializer and DefaultValue agree on the empty string, so an unset or empty name is
		/// treated as the default and omitted from the output.
		/// </summary>
		[ProtoMember(8, Name = @"name"), DefaultValue("")]
		public string Name { get; set; } = "";
		[ProtoMember(9, Name = @"text_header")]
		public TextHeaderSection TextHeader { get; set; }
		[ProtoMember(10, Name = @"locked")]
		public bool Locked { get; set; }
		[ProtoMember(11, Name = @"visible")]
		public bool Visible { get; set; }
		[ProtoMember(12, Name = @"pierce")]
		public bool Pierce { get; set; }
		[ProtoMember(13, Name = @"pierce_spacing")]
		public double PierceSpacing { get; set; }
		[ProtoMember(14, Name = @"fill"), DefaultValue("")]
		public string Fill { get; set; } = "";
		[ProtoMember(15, Name = @"cut_draw")]
		public CutDrawType CutDraw { get; set; }
		[ProtoMember(16, Name = @"asura_type")]
		public int AsuraType { get; set; }
		[ProtoMember(17, Name = @"draw_header")]
		public DrawVectorSection DrawHeader { get; set; }
		[ProtoMember(18, Name = @"additional_information"), DefaultValue("")]
		public string AdditionalInformation { get; set; } = "";
		[ProtoMember(19, Name = @"original_width")]
		public double OriginalWidth { get; set; }
		[ProtoMember(20, Name = @"original_height")]
		public double OriginalHeight { get; set; }
		[ProtoMember(21, Name = @"pattern_edit_param")]
		public DataEditInformationSection PatternEditParam { get; set; }

		[ProtoContract]
		public enum LineType
		{
			[ProtoEnum(Name = @"NONE")]
			None = 0,
			[ProtoEnum(Name = @"LINE")]
			Line = 1,
			[ProtoEnum(Name = @"DASHED_LINE1_1")]
			DashedLine11 = 2,
			[ProtoEnum(Name = @"DASHED_LINE1_3")]
			DashedLine13 = 3,
			[ProtoEnum(Name = @"DASHED_LINE3_1")]
			DashedLine31 = 4,
			[ProtoEnum(Name = @"DASHED_LINE3_3")]
			DashedLine33 = 5,
			[ProtoEnum(Name = @"DASHED_LINE3_6")]
			DashedLine36 = 6,
			[ProtoEnum(Name = @"DASHED_LINE3_9")]
			DashedLine39 = 7,
			[ProtoEnum(Name = @"DASHED_LINE9_3")]
			DashedLine93 = 8
		}

		[ProtoContract]
		public enum CutDrawType
		{
			[ProtoEnum(Name = @"UNDEFINED")]
			Undefined = 0,
			[ProtoEnum(Name = @"CUT")]
			Cut = 1,
			[ProtoEnum(Name = @"DRAW")]
			Draw = 2,
			[ProtoEnum(Name = @"EMBOSS")]
			Emboss = 3,
			[ProtoEnum(Name = @"FOIL")]
			Foil = 4,
			[ProtoEnum(Name = @"PERFORATING")]
			Perforating = 5,
			[ProtoEnum(Name = @"GUIDELINE")]
			Guideline = 6,
			[ProtoEnum(Name = @"CUTDRAW")]
			Cutdraw = 7,
			[ProtoEnum(Name = @"PRINT")]
			Print = 8,
			[ProtoEnum(Name = @"EMBROIDERY")]
			Embroidery = 9
		}

	}

	[ProtoContract]
	public class PieceSection : IExtensible
	{
		private IExtension __pbn__extensionData;
		IExtension IExtensible.GetExtensionObject(bool createIfMissing)
			=> Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

		[ProtoMember(1, Name = @"piece_header")]
		public OriginalPieceHeaderSection PieceHeader { get; set; }
		
		/// <summary>
		/// Backs a protobuf oneof: Image (tag 2) and Path (tag 3) share this single slot, so at
		/// most one of them is set at a time.
		/// </summary>
		private DiscriminatedUnionObject __pbn__section;

		/// <summary>
		/// The getter checks the stored tag. After Path is assigned, the slot holds tag 3, so Image
		/// returns null and only field 3 is written.
		/// </summary>
		[ProtoMember(2, Name = @"image")]
		public ImageElement Image { get{ return __pbn__section.Is(2) ? (ImageElement)__pbn__section.Object : default(ImageElement); } set { __pbn__section = new DiscriminatedUnionObject(2, value); } }
		/// <summary>
		/// protobuf-net calls this ShouldSerialize method to decide whether to emit field 2, which
		/// keeps a null Image from being written when Path is set.
		/// </summary>
		public bool ShouldSerializeImage() => __pbn__section.Is(2);
		/// <summary>
		/// Clears the slot only when it currently holds tag 2, so calling this while Path is set
		/// leaves Path intact.
		/// </summary>
		public void ResetImage() => DiscriminatedUnionObject.Reset(ref __pbn__section, 2);

		[ProtoMember(3, Name = @"path")]
		public  OriginalPathSectionList Path { get{ return __pbn__section.Is(3) ?  (OriginalPathSectionList)__pbn__section.Object : default(OriginalPathSectionList); } set { __pbn__section = new DiscriminatedUnionObject(3, value); } }
		public bool ShouldSerializePath() => __pbn__section.Is(3);
		public void ResetPath() => DiscriminatedUnionObject.Reset(ref __pbn__section, 3);

		[ProtoContract]
		public class OriginalPathSectionList : IExtensible
		{
			private IExtension __pbn__extensionData;
			IExtension IExtensible.GetExtensionObject(bool createIfMissing)
				=> Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

			/// <summary>
			/// The property is get-only and created up front, so it is never null; deserialization
			/// adds items to this list rather than replacing it.
			/// </summary>
			[ProtoMember(1, Name = @"paths")]
			public List<OriginalPathSection> Paths { get; } = new List<OriginalPathSection>();

		}
	}

	[ProtoContract]
	public class DrawVectorSection : IExtensible
	{
		private IExtension __pbn__extensionData;
		IExtension IExtensible.GetExtensionObject(bool createIfMissing)
			=> Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

		/// <summary>
		/// Only tags 3 and 10 are declared, so any other tags found on the wire go into the
		/// extension data.
		/// </summary>
		[ProtoMember(3, Name = @"line_sew_type")]
		public SewType LineSewType { get; set; }
		[ProtoMember(10, Name = @"satin_zigzag_width")]
		public int SatinZigzagWidth { get; set; }

		[ProtoContract]
		public enum SewType
		{
			[ProtoEnum(Name = @"NONE")]
			None = 0,
			[ProtoEnum(Name = @"RUNNING")]
			Running = 1,
			[ProtoEnum(Name = @"SATIN")]
			Satin = 2
		}

	}

	[ProtoContract]
	public class PieceTableHeader : IExtensible
	{
		private IExtension __pbn__extensionData;
		IExtension IExtensible.GetExtensionObject(bool createIfMissing)
			=> Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

		/// <summary>
		/// Nothing in this code checks Count against the length of any collection.
		/// </summary>
		[ProtoMember(1, Name = @"count")]
		public int Count { get; set; }
	}
}
