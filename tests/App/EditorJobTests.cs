using Newtonsoft.Json.Linq;
using SkiaSharp;
using Xunit;

namespace TelmeVo.Tests.App;

/// <summary>The editor's jobs (5 drawing and editing, 6 background image, 7 saving) as a user does them on the device.</summary>
public class EditorJobTests
{
    private static bool Dark(SKBitmap bitmap, int x, int y) => bitmap.GetPixel(x, y).Red < 100;

    private static bool White(SKBitmap bitmap, int x, int y) => bitmap.GetPixel(x, y) == SKColors.White;

    [Fact]
    public void Job5_PenLinesAreDrawnCorrectedSelectedRetypedMovedRotatedScaledErasedAndUndone()
    {
        using var device = new DeviceRun();
        device.Run($"""
            tap agree_eula_button
            tap layout_my_creation_create
            tap pen_setting_btn
            seek pen_line_correction_seekbar 100
            tap pen_setting_close_btn
            stroke embroidery_draw_scroll_view 200 800 260 808 320 792 380 808 440 792 500 808 560 792 620 808 680 792 740 800
            tap satin_btn
            stroke embroidery_draw_scroll_view 200 1500 800 1500
            png editable_view {device.File("drawn.png")}
            tab main_edit_toolbar Select
            down embroidery_draw_scroll_view 500 1500
            up 500 1500
            tap running_edit_btn
            stroke embroidery_draw_scroll_view 500 1500 500 1300
            pinch embroidery_draw_scroll_view 400 1300 600 1300 500 1200 500 1400
            pinch embroidery_draw_scroll_view 300 1300 700 1300 400 1300 600 1300
            tab main_edit_toolbar Eraser
            stroke embroidery_draw_scroll_view 400 1300 600 1300
            png editable_view {device.File("erased.png")}
            tap main_edit_undo_btn
            tap main_edit_undo_btn
            png editable_view {device.File("undone.png")}

            """);

        using (var drawn = SKBitmap.Decode(device.File("drawn.png")))
        {
            Assert.True(Dark(drawn, 440, 800) && White(drawn, 440, 791), "the wavy line is straightened by the correction");
            Assert.True(Dark(drawn, 500, 1510), "the satin line is wide");
        }
        // the satin line, selected, made running, moved up, turned upright and halved, then erased across
        using (var erased = SKBitmap.Decode(device.File("erased.png")))
        {
            Assert.True(Dark(erased, 500, 1180) && Dark(erased, 500, 1420), "the upright line");
            Assert.True(White(erased, 500, 1120) && White(erased, 500, 1500) && White(erased, 300, 1300), "neither longer, left below nor lying");
            Assert.True(White(erased, 508, 1180), "a running line is narrow");
            Assert.True(White(erased, 500, 1300), "the eraser's cut");
        }
        using var undone = SKBitmap.Decode(device.File("undone.png"));
        Assert.True(Dark(undone, 500, 1300) && Dark(undone, 500, 1120), "the cut and the halving undone");
    }

    [Fact]
    public void Job5_ALineTurnedByTwoFingersWhoseLineGoesPastLevelTurnsOnTheSameWay()
    {
        using var device = new DeviceRun();
        device.Run($"""
            tap agree_eula_button
            tap layout_my_creation_create
            tap satin_btn
            stroke embroidery_draw_scroll_view 200 1500 800 1500
            tab main_edit_toolbar Select
            down embroidery_draw_scroll_view 500 1500
            up 500 1500
            pinch embroidery_draw_scroll_view 600 1500 400 1500 577 1564 423 1436
            pinch embroidery_draw_scroll_view 400 1540 600 1460 400 1460 600 1540
            png editable_view {device.File("turned.png")}

            """);

        // turned clockwise, then further clockwise (the fingers' line passing level) until the canvas' bottom edge stops it
        using var turned = SKBitmap.Decode(device.File("turned.png"));
        Assert.True(Dark(turned, 400, 1378) && Dark(turned, 600, 1606), "falling to the right");
        Assert.True(White(turned, 400, 1556) && White(turned, 600, 1428), "not flipped to rise to the right");
    }

    [Fact]
    public void Job6_TheBackgroundComesFromTheGalleryOrTheCameraTakesItsOpacityAndIsDeletedAndARefusedPermissionIsExplained()
    {
        using var device = new DeviceRun();
        void Picture(string file, int width, int height, SKColor color)
        {
            using var bitmap = new SKBitmap(width, height);
            bitmap.Erase(color);
            Directory.CreateDirectory(Path.GetDirectoryName(file)!);
            using var png = File.Create(file);
            bitmap.Encode(png, SKEncodedImageFormat.Png, 100);
        }
        Picture(device.File("gallery/Holiday/red.png"), 300, 200, SKColors.Red);
        Picture(device.File("camera.png"), 200, 300, SKColors.Blue);
        var output = device.Run($"""
            tap agree_eula_button
            tap layout_my_creation_create
            tab main_edit_toolbar Background
            wait itemView
            choose recycler_view 0
            wait embroidery_draw_scroll_view
            png editable_view {device.File("gallery.png")}
            seek change_canvas_brightness_seekBar 100
            png editable_view {device.File("opaque.png")}
            tap change_image_btn
            tap bnt_camera
            wait embroidery_draw_scroll_view
            png editable_view {device.File("photo.png")}
            tap bg_image_delete_relativeLayout
            png editable_view {device.File("deleted.png")}
            tap main_edit_done_tev
            screen

            """, "--camera", device.File("camera.png"));

        Assert.Contains("main_edit_toolbar TabLayout tab 1 selected", output); // back to the pen
        using (var gallery = SKBitmap.Decode(device.File("gallery.png")))
            Assert.Equal((new SKColor(255, 153, 153), SKColors.White), (gallery.GetPixel(540, 1170), gallery.GetPixel(540, 700))); // 40 % over white, fitted across
        using (var opaque = SKBitmap.Decode(device.File("opaque.png")))
            Assert.Equal(SKColors.Red, opaque.GetPixel(540, 1170));
        using (var camera = SKBitmap.Decode(device.File("photo.png")))
            Assert.Equal((SKColors.Blue, SKColors.White), (camera.GetPixel(540, 700), camera.GetPixel(100, 1170))); // fitted upright
        using (var deleted = SKBitmap.Decode(device.File("deleted.png")))
            Assert.Equal(SKColors.White, deleted.GetPixel(540, 1170));

        using var refusing = new DeviceRun();
        var refused = refusing.Run("tap agree_eula_button\ntap layout_my_creation_create\ntab main_edit_toolbar Background\nscreen\ntap open_settings\nintents\n",
            "--deny", "android.permission.READ_MEDIA_IMAGES");
        Assert.Contains("bnt_camera AppCompatImageButton disabled", refused);
        Assert.Contains("open_settings TextView \"Photo access is not allowed. Allow it in the settings. Open settings\"", refused);
        Assert.Contains("intent: android.settings.APPLICATION_DETAILS_SETTINGS package:", refused);
    }

    [Fact]
    public void Job7_SavesUnderACheckedNameSavesAsAnotherAndOffersTheUnsavedEditAtTheNextStart()
    {
        using var device = new DeviceRun();
        var output = device.Run("""
            tap agree_eula_button
            tap layout_my_creation_create
            stroke embroidery_draw_scroll_view 200 800 450 1050 700 1300
            tap main_edit_save_tev
            type edit_text Ro/se:*?
            screen
            answer positive
            wait main_edit_save_tev
            stroke embroidery_draw_scroll_view 200 1500 800 1500
            tap main_edit_save_tev
            tap tvSave
            wait main_edit_save_tev
            tap main_edit_save_tev
            tap tvSaveAs
            screen
            type edit_text 12345678901234567890123456789012345678901234567890123
            answer positive
            wait main_edit_save_tev
            toasts
            stroke embroidery_draw_scroll_view 200 1600 800 1600
            wait 1000

            """);
        Assert.Contains("edit_text TextInputEditText \"Rose\"", output);
        Assert.Contains("edit_text TextInputEditText \"Rose\"", output[output.IndexOf("> tap tvSaveAs")..]); // save as starts from the name
        Assert.Contains("toast: \"Saved.\"\ntoast: \"Saved.\"\ntoast: \"Saved.\"\n", output);
        var saved = Directory.GetDirectories(Path.Combine(device.Data, "files", "MyCreations")).Select(Path.GetFileName).ToList();
        Assert.Equal(2, saved.Count); // the second save replaced the first
        Assert.Contains(saved, name => name!.EndsWith("_1234567890123456789012345678901234567890123456789")); // 49 characters at most
        var folder = Path.Combine(device.Data, "files", "MyCreations", saved.Single(name => name!.EndsWith("_Rose"))!);
        Assert.Equal("Rose", JObject.Parse(File.ReadAllText(Path.Combine(folder, "Rose.drawing_json")))["Name"]!.ToString());
        Assert.Contains("<svg", File.ReadAllText(Path.Combine(folder, "Rose.drawing_svg")));
        using (var thumbnail = SKBitmap.Decode(Path.Combine(folder, "Rose.drawing_thumbnail")))
            Assert.NotNull(thumbnail);

        // the last line was not saved: the next start offers it
        var next = device.Run($"wait\nscreen\nanswer positive\npng editable_view {device.File("offered.png")}\n");
        Assert.Contains("android:message TextView \"The last drawing was not saved. Open it?\"", next);
        using var offered = SKBitmap.Decode(device.File("offered.png"));
        Assert.True(Dark(offered, 500, 1600) && Dark(offered, 500, 1500));
    }
}
