/*
 * Drives FreeEditableScrollView and RotateGestureDetector with synthetic MotionEvents on the main
 * looper. The first test lays the view out at 1000 x 1200 px, lets the looper settle and draws a
 * horizontal pen stroke. It then checks the document's figure, the touch-state callbacks and the
 * saved PNG. The second test checks the order of rotate callbacks while a second finger is down.
 */
using Android.App;
using Android.OS;
using Android.Views;
using FreeEditView.Android.Views;
using FreeEditView.Core;
using SkiaSharp;
using Xunit;
using static FreeEditView.Core.FreeEditableViewModel;

namespace TelmeVo.Tests.FreeEditView;

/// <summary>007's scroll view on the Android stand-in, touched by the device's finger.</summary>
[Collection("MainLooper")]
public class FreeEditViewAndroidTests
{
    [Fact]
    public void PenStrokeOnTheScrollViewLandsInTheDocumentAndTheViewsPng()
    {
        // Prepares the main looper that RunUntilIdle pumps below.
        Looper.PrepareMainLooper();
        var view = new FreeEditableScrollView(Application.Context);
        view.Layout(0, 0, 1000, 1200);
        // Lets the work that layout triggers finish before the view model is set up.
        Looper.MainLooper.RunUntilIdle();
        var vm = view.EditableView.ViewModel;
        vm.CreateNew(new FreeEditCanvasSize(100, 100));
        vm.Document.SetPenMode(BrushMode.Pen);
        vm.EditMode = FreeEditMode.Draw;
        var touches = new List<TouchState>();
        view.TouchChanged = touches.Add;

        // 1 px is 10 SC; the canvas starts 100 px down.
        long time = SystemClock.UptimeMillis();
        // Each event comes 16 ms after the one before, all at y 300 px. Since the canvas starts
        // 100 px down, that is canvas y 200 px, or 2000 SC.
        void Finger(MotionEventActions action, float x) => view.DispatchTouchEvent(MotionEvent.Obtain(time, time += 16, action, x, 300, 0));
        Finger(MotionEventActions.Down, 100);
        for (int x = 110; x <= 900; x += 10)
        {
            Finger(MotionEventActions.Move, x);
        }
        Finger(MotionEventActions.Up, 900);
        Looper.MainLooper.RunUntilIdle();

        var bounds = Assert.Single(vm.Document.GetAllObjects()).Figure.ActualFigures.Bounds;
        // x 100 to 900 px becomes 1000 to 9000 SC, a width of 8000. The stroke lies at 2000 SC
        // and, being straight, has no height.
        Assert.Equal((1000, 2000, 8000, 0), (Math.Round(bounds.X), Math.Round(bounds.Y), Math.Round(bounds.Width), Math.Round(bounds.Height)));
        // One Touched and one NotTouch are reported for the whole stroke, not one for each move.
        Assert.Equal(new[] { TouchState.Touched, TouchState.NotTouch }, touches);

        var png = Path.Combine(Path.GetTempPath(), $"free-editable-view-{Guid.NewGuid():N}.png");
        try
        {
            view.EditableView.SavePng(png);
            using var bitmap = SKBitmap.Decode(png);
            Assert.Equal((1000, 1200), (bitmap.Width, bitmap.Height));
            // A point on the stroke is dark, y 700 px lies on the blank canvas, and y 50 px, above
            // the canvas, shows the view model's background colour.
            Assert.True(bitmap.GetPixel(500, 300).Red < 100);
            Assert.Equal(SKColors.White, bitmap.GetPixel(500, 700));
            Assert.Equal(vm.BackgroundColor, bitmap.GetPixel(500, 50));
        }
        finally
        {
            // The PNG is deleted even when an assert fails.
            File.Delete(png);
        }
    }

    [Fact]
    public void TwoFingersTurningAreReportedFromTheSecondFingersDownToItsUp()
    {
        var calls = new List<string>();
        var detector = new RotateGestureDetector(new RotateListener(calls));
        // The first n of the x positions 100 and 300 are paired with the given y values, so one y
        // means a single finger at x 100 and two mean both fingers.
        void Fingers(MotionEventActions action, params float[] ys) => detector.OnTouchEvent(MotionEvent.Obtain(0, 0, action, new float[] { 100, 300 }[..ys.Length], ys));
        Fingers(MotionEventActions.Down, 300);
        Fingers(MotionEventActions.Pointer2Down, 300, 300);
        // The second finger moves 20 px down while the first stays put, which turns the line
        // between them.
        Fingers(MotionEventActions.Move, 300, 320);
        Fingers(MotionEventActions.Pointer2Up, 300, 320);
        Fingers(MotionEventActions.Up, 300);
        // start must come first and end last, with at least one rotate between them.
        Assert.Equal(("start", "end"), (calls[0], calls[^1]));
        Assert.Contains("rotate", calls);
    }

    private class RotateListener(List<string> calls) : RotateGestureDetector.IRotateGestureListener
    {
        public void OnRotateStart() => calls.Add("start");
        public void OnRotate(RotateGestureDetector detector) => calls.Add("rotate");
        public void OnRotateEnd() => calls.Add("end");
    }
}
