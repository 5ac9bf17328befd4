/*
 * Wraps a sqlite-net connection to one database file and creates the UserProfile table when it
 * opens. Each public helper runs under a private lock, so calls on one handler are serialised.
 * List results are copied out of the table query while the lock is still held.
 */
using SQLite;

namespace TelmeVo.Core.Models.DataBase;

public class DatabaseHandler : SQLiteConnection
{
    private readonly object locker = new object();

    public DatabaseHandler(string dbfile) : base(dbfile)
    {
        IntiTable();
    }

    private void IntiTable()
    {
        CreateTableModel<UserProfile>();
    }

    public IList<T> GetDataModels<T>() where T : DatabaseModel, new()
    {
        lock (locker)
        {
            return [.. Table<T>()];
        }
    }

    public List<T> GetTable<T>() where T : DatabaseModel, new()
    {
        lock (locker)
        {
            return [.. Table<T>()];
        }
    }

    public T GetDataModel<T>() where T : DatabaseModel, new()
    {
        lock (locker)
        {
            return Table<T>().FirstOrDefault();
        }
    }

    /// <summary>
    /// Chooses Insert when the table for T has no row at all, and Update otherwise. The check
    /// ignores the item's key, so it fits single-row tables such as the profile.
    /// </summary>
    public int UpdateModel<T>(T item) where T : DatabaseModel, new()
    {
        lock (locker)
        {
            if (GetDataModel<T>() == null)
            {
                return Insert(item);
            }
            else
            {
                return Update(item);
            }
        }
    }

    public int InsertModel<T>(T item) where T : DatabaseModel, new()
    {
        lock (locker)
        {
            return Insert(item);
        }
    }

    public int DeleteModel<T>(T item) where T : DatabaseModel, new()
    {
        lock (locker)
        {
            return Delete(item);
        }
    }

    public int DeleteAllModel<T>() where T : DatabaseModel, new()
    {
        lock (locker)
        {
            return DeleteAll<T>();

        }
    }

    public void CreateTableModel<T>() where T : DatabaseModel, new()
    {
        lock (locker)
        {
            CreateTable<T>();
        }
    }
}
