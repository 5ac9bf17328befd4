using Android.OS;
using AndroidStandIn;
using TelmeVo.android;
using TelmeVo.android.Views;
using Xunit;

namespace TelmeVo.Tests.App;

[CollectionDefinition("App", DisableParallelization = true)]
public class AppCollection { }

/// <summary>The app started as the device starts it: its Application, then the launcher activity, on the main loop.</summary>
[Collection("App")]
public class AppStartTests
{
    [Fact]
    public void AFreshStartShowsTheLicenceAgreementOverMyCreations()
    {
        Device.DataRoot = Directory.CreateTempSubdirectory("telmevo-app").FullName;
        Looper.PrepareMainLooper();
        var app = new MainApplication();
        app.OnCreate();
        Device.Launch(typeof(MainActivity));
        Looper.MainLooper.RunUntilIdle();

        Assert.Collection(Device.Activities, a => Assert.IsType<MainActivity>(a), a => Assert.IsType<EULAActivity>(a));
        Assert.Single(Directory.GetFiles(Path.Combine(Device.DataRoot, "files"), "*.db3"));
    }
}
