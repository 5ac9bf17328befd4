/*
 * Exercises the SaveUtil singleton through Reset, SaveToLocal and the auto-save listener, against
 * the folder the environment service reports for My Creations. Each test calls Reset on a drawing
 * first, because the singleton carries over whatever the previous test left in it. Each test also
 * removes the folders it made, so that later folder counts start from what was there before.
 */
using System.Xml.Linq;
using Newtonsoft.Json;
using ScanCanvas.Tool;
using TelmeVo.Core.Models;
using TelmeVo.Core.Models.Common;
using TelmeVo.Core.Models.Services;
using TelmeVo.Core.Models.Utils;
using TelmeVo.Tests.ScanCanvas;
using Xunit;

namespace TelmeVo.Tests;

/// <summary>SaveUtil on a drawing made as the editor makes it: My Creations and the auto-saved copy.</summary>
[Collection("ScanCanvas")]
public class SaveTests
{
    /// <summary>
    /// Expression-bodied, so the path is resolved again on each access, after CoreSetup.Ensure has
    /// run in the constructor.
    /// </summary>
    private static string MyCreations => ICM.Resolve<IEnvironmentService>().MyCreationSavePath;

    public SaveTests() => CoreSetup.Ensure();

    [Fact]
    public void SaveToLocalStoresTheSvgThumbnailAndJsonUnderMyCreations()
    {
        SaveUtil.Instance.Reset(SaveType.Embroidery, EmbroideryTests.Drawing(), null);
        Assert.Equal(SaveResultType.Saved, SaveUtil.Instance.SaveToLocal("My design"));
        // saved again at once (the same folder name within the second, or a new one): the last copy stays, once
        Assert.Equal(SaveResultType.Saved, SaveUtil.Instance.SaveToLocal("My design"));

        // Only one folder ending in _My design may exist, which shows the second save left a
        // single copy behind.
        var folder = Assert.Single(Directory.GetDirectories(MyCreations, "*_My design"));
        // ThumbnailPath lies inside the saved folder; the test relies on this to find the folder
        // and delete it.
        Assert.Equal(Path.GetDirectoryName(SaveUtil.Instance.ThumbnailPath), folder);
        var svg = XDocument.Load(Path.Combine(folder, "My design.drawing_svg")).Root!;
        // Two path elements, one for each stroke of the drawing: the running line and the satin
        // line.
        Assert.Equal(2, svg.Descendants().Count(e => e.Name.LocalName == "path"));
        Assert.NotNull(svg.Element("embdrawdata"));
        Assert.NotEmpty(svg.Element("telvarix-thumbnail")!.Value);
        // The first four bytes of the PNG signature show that the thumbnail file holds a PNG
        // image.
        Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(Path.Combine(folder, "My design.drawing_thumbnail"))[..4]);
        var json = JsonConvert.DeserializeObject<SavedThumbnail>(File.ReadAllText(Path.Combine(folder, "My design.drawing_json")))!;
        // The JSON's Size must equal the byte length of the saved SVG file, cast to int.
        Assert.Equal(("My design", (int)new FileInfo(Path.Combine(folder, "My design.drawing_svg")).Length), (json.Name, json.Size));
        Directory.Delete(folder, true);
    }

    [Fact]
    public void ABadNameAndASaveBeyondTheLimitAreRefused()
    {
        Assert.True("My design".CheckFileName());
        // Each of these names must fail CheckFileName: an empty name, names holding '/', ':' or
        // '|', and a 50-character name. The name is passed as the assert message, so a failure
        // shows which one.
        Assert.All(new[] { "", "a/b", "a:b", "a|b", new string('x', 50) }, name => Assert.False(name.CheckFileName(), name));

        // Creates SaveUtil.MaxFileSize empty folders, numbered upward from the current folder
        // count, so that My Creations then holds at least the limit.
        var filled = Enumerable.Range(Directory.GetDirectories(MyCreations).Length, SaveUtil.MaxFileSize)
            .Select(i => Directory.CreateDirectory(Path.Combine(MyCreations, $"0_filler{i}")).FullName).ToList();
        SaveUtil.Instance.Reset(SaveType.Embroidery, EmbroideryTests.Drawing(), null);
        // CanSave already reports the limit before any save is tried, and SaveToLocal returns
        // MaxSpace instead of writing.
        Assert.False(SaveUtil.Instance.CanSave);
        Assert.Equal(SaveResultType.MaxSpace, SaveUtil.Instance.SaveToLocal("One more"));
        // A non-recursive Directory.Delete is enough, because the filler folders are empty.
        filled.ForEach(f => Directory.Delete(f));
    }

    [Fact]
    public async Task AutoSaveKeepsTheLastUnsavedDrawingUntilItIsSaved()
    {
        var manager = ManagerTests.NewManager();
        manager.ToolManager.ChangeTool<ToolInputFreeHand>();
        var save = SaveUtil.Instance;
        save.Reset(SaveType.Embroidery, manager, null);
        // Completed by AutoSavedAction; TrySetResult returns false instead of throwing if a second
        // auto-save arrives.
        var autoSaved = new TaskCompletionSource();
        save.AutoSavedAction = () => autoSaved.TrySetResult();
        save.AddAutoSaveListener();
        try
        {
            ManagerTests.Stroke(manager, (1000, 1000), (5000, 1000));
            // WaitAsync throws TimeoutException if no auto-save follows the stroke within ten
            // seconds.
            await autoSaved.Task.WaitAsync(TimeSpan.FromSeconds(10));
        }
        finally
        {
            // The listener is removed even after a timeout, so the singleton does not keep
            // auto-saving into later tests.
            save.RemoveAutoSaveListener();
        }

        // An auto-saved copy does not count as saved: NeedSave stays true until SaveToLocal runs.
        Assert.True(save.NeedSave);
        var last = save.GetLastNotSaveFilePath();
        // The auto-saved file holds exactly one path, the single stroke drawn above.
        Assert.Single(XDocument.Load(last).Descendants(), e => e.Name.LocalName == "path");

        Assert.Equal(SaveResultType.Saved, save.SaveToLocal("Kept"));
        // After a real save, no unsaved copy is reported any more.
        Assert.True(string.IsNullOrEmpty(save.GetLastNotSaveFilePath()));
        Directory.Delete(Path.GetDirectoryName(save.ThumbnailPath)!, true);
    }
}
