using Android.App;
using Android.Runtime;
using EmbMachineSDK.Android;
using TelmeVo.android.ServicesProvider;
using TelmeVo.Core.Models.Common;
using TelmeVo.Core.Models.DataBase;
using TelmeVo.Core.Models.Services;

namespace TelmeVo.android;

/// <summary>
/// The app's start: registers the platform services with ICM, each after the services its
/// constructor resolves, initialises the machine SDK and opens the user's database, before any
/// screen is created.
/// </summary>
[Application]
public class MainApplication : Application
{
    public MainApplication()
    {
    }

    public MainApplication(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
    {
    }

    public override void OnCreate()
    {
        base.OnCreate();
        ICM.RegisterInstance<IFileService>(new FileServiceBase());
        ICM.RegisterInstance<IEnvironmentService>(new EnvironmentServiceProvier());
        // Built at each use: its key comes from the placeholders, so encrypted reads and writes fail
        // (FileServiceBase reports the failure) instead of the start.
        ICM.RegisterType<IAESService, AESServiceProvider>();
        ICM.RegisterInstance<IFontService>(new FontServiceProvider());
        ICM.RegisterInstance<IImageCompressionService>(new ImageCompressionProvider());
        EmbMachineSDKImpl.Init();
        LoadUserDatabase();
    }

    /// <summary>
    /// The user's database file is named by the user's id: the one found in the app's data folder,
    /// or, on the first start, the id of the new profile.
    /// </summary>
    private static void LoadUserDatabase()
    {
        var dataFolder = ICM.Resolve<IEnvironmentService>().AppDataRootPath;
        var database = Directory.GetFiles(dataFolder, "*.db3").FirstOrDefault();
        var userId = database != null ? Path.GetFileNameWithoutExtension(database) : DataContext.Instance.UserProfile.UserUUID;
        DataContext.Instance.LoadDBWithUser(userId);
    }
}
