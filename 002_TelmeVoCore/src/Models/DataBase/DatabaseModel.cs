/*
 * Base for stored models: an auto-incremented integer key in column id.
 */
using SQLite;

namespace TelmeVo.Core.Models.DataBase;

public class DatabaseModel
{
    [PrimaryKey, AutoIncrement, Column("id")]
    public int UniversallyUniqueIdentifier { set; get; } = 1;
}
