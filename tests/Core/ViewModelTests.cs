/*
 * Drives the screens' view models through the same calls the views make. Raised turns a
 * PropertyChanged notification into a task with a ten-second timeout. Each test subscribes before
 * triggering the change, so a notification raised at once is not missed. The My Creations test
 * relies on SaveToLocal's message reaching an open view model, and the preview test sends a DST to
 * a machine that writes into a temporary folder.
 */
using System.ComponentModel;
using Android.OS;
using EmbMachineSDK.Core;
using Machine;
using Newtonsoft.Json;
using TelmeVo.Core.Models;
using TelmeVo.Core.Models.Common;
using TelmeVo.Core.Models.DataBase;
using TelmeVo.Core.Models.EmbDraw;
using TelmeVo.Core.Models.Services;
using TelmeVo.Core.Models.Utils;
using TelmeVo.Core.ViewModels;
using TelmeVo.Core.ViewModels.SettingInfomation;
using Xunit;

namespace TelmeVo.Tests;

/// <summary>The view models the app's screens bind to, over the real core (drawings, My Creations, profile, stand-in machine).</summary>
[Collection("ScanCanvas")]
public class ViewModelTests
{
    public ViewModelTests() => CoreSetup.Ensure();

    /// <summary>
    /// Completes on the first PropertyChanged for the given name. The handler stays attached, and
    /// later raises are ignored through TrySetResult. The returned task throws TimeoutException
    /// after ten seconds.
    /// </summary>
    private static Task Raised(INotifyPropertyChanged model, string name)
    {
        var raised = new TaskCompletionSource();
        model.PropertyChanged += (_, e) => { if (e.PropertyName == name) raised.TrySetResult(); };
        return raised.Task.WaitAsync(TimeSpan.FromSeconds(10));
    }

    [Fact]
    public void SettingsGiveTheSupportAddressAndTheLicenceTextListsThePackages()
    {
        Assert.StartsWith("https://", new SettingsViewModel().AppSupport);
        // Each package must appear at the start of a non-empty line that also contains "License".
        var lines = new LicenseViewModel().License.Split('\n', StringSplitOptions.RemoveEmptyEntries);
        Assert.All(new[] { "SkiaSharp", "Svg.Skia", "MathNet.Numerics", "Newtonsoft.Json", "protobuf-net", "sqlite-net-pcl", "Unity" },
            package => Assert.Contains(lines, l => l.StartsWith(package) && l.Contains("License")));
    }

    [Fact]
    public async Task MyCreationsListsWhatIsSavedAndLosesWhatIsDeleted()
    {
        using var model = new MyCreationsViewModel();
        // Subscribed before GetUserStorageData, so the TotalNum raise is caught even if it comes
        // at once.
        var loaded = Raised(model, "TotalNum");
        model.GetUserStorageData(false);
        await loaded;
        // Taken after loading, so the checks below hold whatever the folder already held.
        var before = model.SavedList.Count;

        var reloaded = Raised(model, "TotalNum");
        SaveUtil.Instance.Reset(SaveType.Embroidery, EmbroideryTests.Drawing(), null);
        Assert.Equal(SaveResultType.Saved, SaveUtil.Instance.SaveToLocal("Rose"));
        await reloaded; // the save's UpdateCreationList message reloads the list
        var rose = Assert.Single(model.SavedList, s => s.Name == "Rose");
        // The info text is FileCount filled with count/20; for example, two creations before the
        // save give 3/20.
        Assert.Equal(string.Format(TelmeVo.Core.I18N.FileCount, $"{before + 1}/20"), model.StorageDataInfo);

        model.EditMode = MyCreationsViewModel.Mode.Apply;
        rose.Selected = true;
        bool? ok = null;
        model.DeleteStorageData((b, _) => ok = b);
        // The delete callback is delivered through the main looper, so the looper is pumped until
        // ok is set or ten seconds pass.
        Assert.True(Looper.MainLooper.RunUntil(() => ok != null, TimeSpan.FromSeconds(10)));
        Assert.True(ok);
        Assert.DoesNotContain(rose, model.SavedList);
        // The creation's whole folder is gone, not just its files.
        Assert.False(Directory.Exists(Path.GetDirectoryName(rose.LocalFileName.GetMycreaionsSavePath())));
    }

    [Fact]
    public async Task ThePreviewSendsTheDstToTheSelectedMachineAndReportsAFullMachine()
    {
        // A fresh user, so the machine selected below is the only one in the profile.
        DataContext.Instance.LoadDBWithUser(Guid.NewGuid().ToString("N"));
        var drawing = EmbroideryTests.Drawing();
        var (_, pesx) = EmbroideryUtil.CreatePesx(drawing, HOOP_SIZE.W100_H100);
        var dst = EmbroideryUtil.GetDrawingDst(drawing, HOOP_SIZE.W100_H100, false);
        var bytes = Convert.FromBase64String(dst);
        var folder = Directory.CreateTempSubdirectory().FullName;
        // The machine's room is one and a half times the DST's length: a 1000-byte DST gives 1500,
        // enough for one copy but not two.
        using var machine = EmbroideryMachine.Start("Studio", "02-00-5E-10-20-50", 100000, bytes.Length * 3 / 2, folder);
        DataContext.Instance.UserProfile.SelectedMachineInfoJson = JsonConvert.SerializeObject(new MachineInfo { Name = "Studio", IpAddress = machine.Address.ToString() });

        using var model = new EmbDesignEditPreviewViewModel { PreviewSourceData = new PreviewSourceData(pesx, dst, null) };
        // Subscribed before OnCreateView, which loads the PESX into the layout and raises this
        // property.
        var loaded = Raised(model, nameof(model.IsLayoutDelegateCorrectlyInitialized));
        model.OnCreateView();
        await loaded;
        Assert.True(model.IsLayoutDelegateCorrectlyInitialized);
        Assert.True(model.LayoutDelegate!.TotalStitchCount > 0);
        Assert.True(model.CanUpload);

        await model.TransferData();
        Assert.Equal(TransferErrorCode.Success, model.TransferStatus);
        // The machine stores the exact DST bytes as a single file.
        Assert.Equal(bytes, File.ReadAllBytes(Assert.Single(Directory.GetFiles(folder))));
        await model.TransferData(); // the machine has room left for half of it
        Assert.Equal(TransferErrorCode.ErrorFileSizeOver, model.TransferStatus);
        // The refused transfer writes no second file.
        Assert.Single(Directory.GetFiles(folder));
        Directory.Delete(folder, true);
    }
}
