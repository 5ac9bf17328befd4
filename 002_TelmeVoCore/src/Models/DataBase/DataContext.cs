/*
 * Holds app-wide state in one lazily created instance: the user profile, the per-user SQLite
 * handler, drawing categories and three font lists. LoadDBWithUser must run before anything is
 * saved. It opens the user's database file, and LoadUserProfile then reads or creates the profile
 * row and saves it. Until then DatabaseHandler is null, IsLoginComplete reports false and
 * SaveUserProfile writes nothing.
 */
using TelmeVo.Core.Models.Common;
using TelmeVo.Core.Models.Patterns;
using TelmeVo.Core.Models.Services;
using TelmeVo.Core.Models.Utils;
using System.Linq;
using static TelmeVo.Core.Models.Utils.SaveUtilExtension;

namespace TelmeVo.Core.Models.DataBase;

public class DataContext
{
    private static readonly Lazy<DataContext> _lazyInstance = new(() => new());

    /// <summary>
    /// Any exception from creating the profile or deleting the cache folder is swallowed, so
    /// construction never throws. If userProfile stays null, the UserProfile getter creates it
    /// later.
    /// </summary>
    private DataContext()
    {
        try
        {
            userProfile = new UserProfile();
            DeleteAppCahceFloder();
        }
        catch
        {
        }

    }

    public static DataContext Instance => _lazyInstance.Value;

    private UserProfile userProfile;
    public UserProfile UserProfile
    {
        get
        {
            if (userProfile == null)
            {
                userProfile = new UserProfile();
            }
            return userProfile;
        }
        private set
        {
            userProfile = value;
            SaveUserProfile();
        }
    }

    //FreeEditView繪圖分類
    List<PatternType> patternTypes = [];
    public IList<Category> DrawCategorys = [];

    /// <summary>
    /// Returns -1 when no database is open. Otherwise it returns UpdateModel's row count.
    /// </summary>
    public int SaveUserProfile()
    {
        lock (_lazyInstance)
        {
            return DatabaseHandler?.UpdateModel(userProfile) ?? -1;
        }
    }

    public bool IsLoginComplete()
    {
        return DatabaseHandler != null;
    }

    public DatabaseHandler DatabaseHandler { get; private set; }

    /// <summary>
    /// A missing row is inserted first. The following SaveUserProfile then finds a row and updates
    /// it rather than inserting a second one.
    /// </summary>
    private void LoadUserProfile()
    {
        var profile = DatabaseHandler?.GetDataModel<UserProfile>();
        if (profile != null)
        {
            userProfile = profile;
        }
        else
        {
            var p = new UserProfile();
            userProfile = p;
            DatabaseHandler?.InsertModel(p);
        }
        SaveUserProfile();
    }
    
    public void LoadDBWithUser(string uuid)
    {
        lock (_lazyInstance)
        {
            // The file is named after the user id, so uuid "abc" gives "abc.db3" under
            // AppDataRootPath.
            var path = Path.Combine(ICM.Resolve<IEnvironmentService>().AppDataRootPath, uuid + ".db3");
            // Any open handler is closed before the new one is opened, so the context keeps only
            // one connection.
            if (DatabaseHandler != null)
            {
                DatabaseHandler.Close();
                DatabaseHandler = null;
            }
            DatabaseHandler = new DatabaseHandler(path);
        }
        // This runs outside the lock and reads through the new handler.
        LoadUserProfile();
    }

    public List<PatternType> PatternTypes
    {
        set
        {
            patternTypes = value;
            // Categories come from the first entry whose type is DrawingPatterns. With no such
            // entry, DrawCategorys becomes null rather than empty.
            DrawCategorys = patternTypes.FirstOrDefault(e => e.PatternDataType == PatternDataType.DrawingPatterns)?.Categories?.ToList();
        }
        get
        {
            return patternTypes;
        }
    }

    public List<FontEntity> EmbroideryFontEntities = [];
    public List<FontEntity> PrintFontEntities = [];
    public List<FontEntity> CutFontEntities = [];
}
