/*
 * Checks that DataContext keeps one SQLite database per user. LoadDBWithUser switches the current
 * UserProfile, SaveUserProfile writes it, and loading the same user again reads the stored values
 * back.
 */
using EmbMachineSDK.Core;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using SQLite;
using TelmeVo.Core;
using TelmeVo.Core.Models.DataBase;
using Xunit;

namespace TelmeVo.Tests;

[Collection("Machine")]
public class StorageTests
{
    public StorageTests() => CoreSetup.Ensure();

    [Fact]
    public void TheUserProfileIsSavedPerUserAndReadBack()
    {
        // A fresh random user for each run, so no earlier database can supply the values.
        var user = Guid.NewGuid().ToString("N");
        var data = DataContext.Instance;
        data.LoadDBWithUser(user);
        data.UserProfile.AgreeUserLicense = true;
        data.UserProfile.EmbroideryDrawBackgroundOpacity = 70;
        data.UserProfile.SelectedMachineInfoJson = JsonConvert.SerializeObject(new MachineInfo { Name = "My Machine", IpAddress = "127.0.0.1" });
        Assert.Equal(1, data.SaveUserProfile());
        var id = data.UserProfile.UserUUID;

        data.LoadDBWithUser(Guid.NewGuid().ToString("N"));
        Assert.False(data.UserProfile.AgreeUserLicense);
        // A new user gets the defaults: the licence is not agreed and the opacity is 40.
        Assert.Equal(40, data.UserProfile.EmbroideryDrawBackgroundOpacity);

        data.LoadDBWithUser(user);
        Assert.Equal((true, 70, id, "My Machine"),
            (data.UserProfile.AgreeUserLicense, data.UserProfile.EmbroideryDrawBackgroundOpacity, data.UserProfile.UserUUID, data.UserProfile.GetSelectedMachine()?.Name));

        // the columns carry the names UserProfile gives them
        using var db = new SQLiteConnection(Path.Combine(FileSystem.AppDataDirectory, user + ".db3"));
        // The database file is named after the user with a .db3 suffix under the app data
        // directory. The column must be called agree_user_license, not by the property's name.
        Assert.Contains("agree_user_license", db.GetTableInfo(nameof(UserProfile)).Select(c => c.Name));
    }
}
