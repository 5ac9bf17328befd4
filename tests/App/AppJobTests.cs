using SkiaSharp;
using Xunit;

namespace TelmeVo.Tests.App;

/// <summary>The app's jobs as a user does them on the device: the device program plays a script and the test reads what it showed.</summary>
public class AppJobTests
{
    /// <summary>Accepting the licence, then a new design with one pen line, saved as Flower.</summary>
    private const string AcceptAndSaveAFlower = """
        tap agree_eula_button
        tap layout_my_creation_create
        stroke embroidery_draw_scroll_view 200 800 450 1050 700 1300
        tap main_edit_save_tev
        type edit_text Flower
        answer positive
        wait main_edit_save_tev
        toasts
        nav

        """;

    [Fact]
    public void Job1_TheFirstStartAsksForTheLicenceDecliningClosesTheAppAndAcceptingOpensMyCreationsFromThenOn()
    {
        using var device = new DeviceRun();
        Assert.Contains("= activity EULAActivity\n> nav\n= app closed", device.Run("nav\n"));

        var accepted = device.Run("tap agree_eula_button\nscreen\n");
        Assert.Contains("= activity EULAActivity\n> tap agree_eula_button\n= activity MainActivity", accepted);
        Assert.Contains("layout_my_creation_count TextView \"0/20 files\"", accepted);
        Assert.Contains("messageText TextView \"No designs yet\"", accepted);

        var again = device.Run("screen\n");
        Assert.DoesNotContain("EULAActivity", again);
        Assert.Contains("main_nav BottomNavigationView menu nav_my_creations(My Creations)*", again);
    }

    [Fact]
    public void Job13_UsageIsUploadedAfterTheLicenceIsAcceptedOnlyWithTheUsersConsent()
    {
        using var consenting = new DeviceRun();
        var first = consenting.Run("wait 500\nuploads\ntap agree_send_data_check\ntap agree_eula_button\nuploads 1\n");
        Assert.Contains("> uploads\n> tap agree_send_data_check", first);
        Assert.Contains("upload: {\"common.terminal.clientId\":", first);
        Assert.Contains("\"common.count\":1}", consenting.Run("uploads 1\n"));

        using var declining = new DeviceRun();
        Assert.DoesNotContain("upload:", declining.Run("tap agree_eula_button\nwait 1000\nuploads\n"));
        Assert.DoesNotContain("upload:", declining.Run("wait 1000\nuploads\n"));
    }

    [Fact]
    public void Job2_ASavedDesignIsListedWithItsThumbnailAndOpensInTheEditorAsItWasDrawn()
    {
        using var device = new DeviceRun();
        var output = device.Run(AcceptAndSaveAFlower.Replace("tap main_edit_save_tev", $"png editable_view {device.File("drawn.png")}\ntap main_edit_save_tev") + $"screen\nchoose layout_my_creation_recycler Flower\npng editable_view {device.File("opened.png")}\n");

        Assert.Contains("toast: \"Saved.\"", output);
        Assert.Contains("layout_my_creation_count TextView \"1/20 files\"", output);
        Assert.Contains("my_creation_item_thumbnail AppCompatImageView image 200x200", output);
        Assert.Contains("my_creation_item_name TextView \"Flower\"", output);
        Assert.EndsWith("= activity EmbroideryDrawActivity\n> png editable_view " + device.File("opened.png") + "\nsaved " + device.File("opened.png") + " (1080x2340)\n", output);
        foreach (var png in new[] { "drawn.png", "opened.png" })
        {
            using var bitmap = SKBitmap.Decode(device.File(png));
            Assert.True(bitmap.GetPixel(450, 1050).Red < 100, png + ": the line");
            Assert.Equal(SKColors.White, bitmap.GetPixel(450, 900));
        }
    }

    [Fact]
    public void Job3_SelectingADesignCountsItBackLeavesSelectModeAndSelectingAllAndConfirmingTheDeleteEmptiesMyCreations()
    {
        using var device = new DeviceRun();
        var output = device.Run(AcceptAndSaveAFlower + """
            menu my_creation_title_edit
            choose layout_my_creation_recycler Flower
            screen
            back
            screen
            menu my_creation_title_edit
            tap layout_my_creation_dicison
            screen
            tap layout_my_creation_apply_del
            screen
            answer positive
            screen

            """);

        Assert.Contains("layout_my_creation_apply_text TextView \"1 files\"\n    layout_my_creation_apply_del AppCompatImageButton\n> back", output);
        Assert.Contains("\"New\"\n  main_nav BottomNavigationView menu nav_my_creations(My Creations)*,nav_setting(Settings)\n> menu my_creation_title_edit", output);
        Assert.Contains("layout_my_creation_apply_text TextView \"1 files\"", output);
        Assert.Contains("android:message TextView \"Delete the selected files?\"", output);
        Assert.EndsWith("messageText TextView \"No designs yet\"\n        layout_my_creation_create ExtendedFloatingActionButton \"New\"\n  main_nav BottomNavigationView menu nav_my_creations(My Creations)*,nav_setting(Settings)\n", output);
        Assert.Empty(Directory.GetDirectories(Path.Combine(device.Data, "files", "MyCreations")));
    }

    [Fact]
    public void Job4_NewDesignOpensTheEditorOnAnEmptyCanvasUntilMyCreationsHoldsTwentyDesigns()
    {
        using var device = new DeviceRun();
        var output = device.Run(AcceptAndSaveAFlower.Replace("tap layout_my_creation_create\n", $"tap layout_my_creation_create\npng editable_view {device.File("new.png")}\n"));
        Assert.Contains("> tap layout_my_creation_create\n= activity EmbroideryDrawActivity", output);
        using (var bitmap = SKBitmap.Decode(device.File("new.png")))
            Assert.Equal(SKColors.White, bitmap.GetPixel(450, 1050));

        var saved = Directory.GetDirectories(Path.Combine(device.Data, "files", "MyCreations")).Single();
        for (var i = 1; i < 20; i++)
        {
            var copy = Directory.CreateDirectory($"{saved}{i}").FullName;
            foreach (var file in Directory.GetFiles(saved)) File.Copy(file, Path.Combine(copy, Path.GetFileName(file)));
        }
        Assert.EndsWith("> tap layout_my_creation_create\n> toasts\ntoast: \"The maximum number of files is reached. Delete some files first.\"\n",
            device.Run("tap layout_my_creation_create\ntoasts\n"));
    }
}
