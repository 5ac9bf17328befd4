/*
 * Round-trips the SaveFcmData and LoadFcmData protobuf-net contracts through a memory stream and
 * compares the result field by field. The two aliases name each contract's nested path header
 * type. The save test checks that a line and a bezier in one outline each keep only their own
 * case. The load test checks which of two path segments set in turn survives the trip.
 */
using Fcmcore;
using Fcmxcore;
using ProtoBuf;
using Xunit;
using LoadPath = Fcmcore.LoadFcmData.PieceTableHeaderSection.PieceHeaderSection.PathHeaderSection;
using SavePath = Fcmcore.SaveFcmData.PieceTableHeaderSection.PieceHeaderSection.PathHeaderSection;

namespace TelmeVo.Tests;

public class FcmTests
{
    /// <summary>
    /// Serializes into a MemoryStream and deserializes a new T from it. Without resetting Position
    /// to 0, Deserialize would start at the end of the stream and find nothing to read.
    /// </summary>
    private static T RoundTrip<T>(T value)
    {
        using var stream = new MemoryStream();
        Serializer.Serialize(stream, value);
        stream.Position = 0;
        return Serializer.Deserialize<T>(stream);
    }

    /// <summary>
    /// Builds a segment with only its Bezier case set: Control1X is x, EndX is twice x and EndY is
    /// 3.5. For example, Bezier(4) gives 4, 8 and 3.5.
    /// </summary>
    private static SegmentLineOrBezier Bezier(double x) => new() { Bezier = new SegmentBezier { Control1X = x, EndX = x * 2, EndY = 3.5 } };

    [Fact]
    public void SaveFcmDataSurvivesARoundTrip()
    {
        var outline = new SavePath.LineSegmentSection.Outline();
        outline.LineOrBeziers.Add(new SegmentLineOrBezier { Line = new SegmentLine { X = 1.25, Y = -2 } });
        outline.LineOrBeziers.Add(Bezier(4));
        var segment = new SavePath.LineSegmentSection { Closed = true, StartPointCoordinatesX = 10, StartPointCoordinatesY = -20 };
        segment.OutlineLists.Add(outline);
        var path = new SavePath { IsOpen = true, LineSegment = segment, line = new SavePath.Line { LineCount = 2, PointCount = 3 } };
        var piece = new SaveFcmData.PieceTableHeaderSection.PieceHeaderSection { Width = 300, Height = 200, A11 = 1.5f, PathCount = 1 };
        piece.PathHeaderSections.Add(path);
        var data = new SaveFcmData
        {
            FileHeader = new SaveFcmData.FileHeaderSection { FormatIdentifier = "FCM", StorageMachineModelId = "1SNJ", SaveMachineVer = 7 },
            PieceTableHeader = new SaveFcmData.PieceTableHeaderSection { TotalNumberOfPieceTypes = 1 },
        };
        data.PieceTableHeader.PieceHeaderSections.Add(piece);

        var back = RoundTrip(data);

        Assert.Equal("1SNJ", back.FileHeader.StorageMachineModelId);
        // The expected value is written as 7u to match the unsigned field.
        Assert.Equal(7u, back.FileHeader.SaveMachineVer);
        var backPiece = Assert.Single(back.PieceTableHeader.PieceHeaderSections);
        Assert.Equal((300, 200, 1.5f), (backPiece.Width, backPiece.Height, backPiece.A11));
        var backPath = Assert.Single(backPiece.PathHeaderSections);
        // Neither rhinestone member was set, so both come back null rather than as empty objects.
        Assert.Null(backPath.RhinestoneSegment);
        Assert.Null(backPath.rhinestone);
        Assert.Equal(3u, backPath.line.PointCount);
        Assert.Equal((true, 10, -20), (backPath.LineSegment.Closed, backPath.LineSegment.StartPointCoordinatesX, backPath.LineSegment.StartPointCoordinatesY));
        var items = Assert.Single(backPath.LineSegment.OutlineLists).LineOrBeziers;
        Assert.Equal((1.25, -2.0), (items[0].Line.X, items[0].Line.Y));
        // Each item keeps only the case it was given: the line has no Bezier, and the bezier has
        // no Line.
        Assert.Null(items[0].Bezier);
        Assert.Null(items[1].Line);
        Assert.Equal((4.0, 8.0, 3.5), (items[1].Bezier.Control1X, items[1].Bezier.EndX, items[1].Bezier.EndY));
    }

    [Fact]
    public void LoadFcmDataSurvivesARoundTripAndTheLastOneofCaseWins()
    {
        var outline = new LoadPath.LineSegmentSection.Outline { IsBezier = true };
        outline.LineOrBeziers.Add(Bezier(6));
        var segment = new LoadPath.LineSegmentSection { StartPointCoordinatesX = 5 };
        segment.OutlineLists.Add(outline);
        var path = new LoadPath { PathToCut = true, RhinestoneSegment = new LoadPath.RhineStoneSegmentSection() };
        // LineSegment is assigned after RhinestoneSegment, and the test expects it to be the case
        // that survives the round trip.
        path.LineSegment = segment;
        var piece = new LoadFcmData.PieceTableHeaderSection.PieceHeaderSection();
        piece.PathHeaderSections.Add(path);
        var data = new LoadFcmData
        {
            FileHeader = new LoadFcmData.FileHeaderSection { FileVersion = "2", ContentId = 42, ShortName = new byte[] { 1, 2 } },
            PieceTableHeader = new LoadFcmData.PieceTableHeaderSection(),
        };
        data.PieceTableHeader.PieceHeaderSections.Add(piece);

        var back = RoundTrip(data);

        Assert.Equal(("2", 42u), (back.FileHeader.FileVersion, back.FileHeader.ContentId));
        Assert.Equal(new byte[] { 1, 2 }, back.FileHeader.ShortName);
        // CutDataHeader was never set, so it stays null.
        Assert.Null(back.CutDataHeader);
        var backPath = Assert.Single(Assert.Single(back.PieceTableHeader.PieceHeaderSections).PathHeaderSections);
        Assert.True(backPath.PathToCut);
        Assert.Null(backPath.RhinestoneSegment);
        Assert.Equal(5, backPath.LineSegment.StartPointCoordinatesX);
        var backOutline = Assert.Single(backPath.LineSegment.OutlineLists);
        Assert.True(backOutline.IsBezier);
        // Bezier(6) doubles 6 into EndX, giving 12.
        Assert.Equal(12.0, Assert.Single(backOutline.LineOrBeziers).Bezier.EndX);
    }
}
