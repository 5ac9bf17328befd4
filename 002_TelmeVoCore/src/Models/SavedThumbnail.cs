/*
 * Describes a saved file and its thumbnail, and formats its update time and byte size for display.
 * AndroidOldSavedThumbnail repeats the same fields and helpers but stores paths instead of file
 * names.
 */
using TelmeVo.Core.Models.Common;
using System.Globalization;

namespace TelmeVo.Core.Models;

public class SavedThumbnail
{
    public FileType Type { get; set; }
    public String Name { get; set; }
    public int Size { get; set; }
    public int CreatedAt { get; set; }
    public int UpdatedAt { get; set; }
    public String LocalFileName { get; set; }
    public String TempFileName { get; set; }
    public bool Selected { get; set; }
    public String ThumbnailName { get; set; }
    public Byte[] ThumbnailData { get; set; }
    public bool Downloaded { get; set; } = true;
    public string MinimumAvailableVersion { get; set; }
    public string GetUpdateDateString(bool is24Hour = true)
    {
        try
        {
            // UpdatedAt holds Unix seconds, converted to the device's local time zone before
            // formatting.
            DateTimeOffset convertedDate = DateTimeOffset.FromUnixTimeSeconds(this.UpdatedAt).ToLocalTime();
            // Month and day have no leading zeros, while year, hour and minute use fixed widths.
            string resultDate =
                convertedDate.ToString("yyyy-M-d", CultureInfo.CurrentCulture);

            //午前の指定方法が相違
            string resultTime =
                convertedDate.ToString(is24Hour ? "HH:mm" : "hh:mm tt", CultureInfo.CurrentCulture);

            return resultDate + " " + resultTime;
        }
        catch
        {
            // Any formatting failure yields an empty string rather than an exception.
            return string.Empty;
        }
    }
    public string GetFileSizeString()
    {
        // Size is in bytes. Megabytes are rounded to one decimal before the comparison, so e.g.
        // 1,020,000 bytes gives 996.1 KB but 1.0 MB and is shown as MB.
        var kSize = (float)this.Size / 1024;
        var mSize = (float)Math.Round((double)kSize / 1024, 1);
        if (mSize < 1)
        {
            // e.g. 524,288 bytes gives 512 KB and 0.5 MB, which is below 1, so the text is
            // "512KB".
            return Math.Round((double)kSize, 1).ToString("0.#") + "KB";
        }
        else
        {
            // The space in the format string adds a leading space; e.g. 3,000,000 bytes gives "
            // 2.9MB".
            return String.Format("{0: 0.#}", mSize) + "MB";
        }
    }
}

/// <summary>
/// Same formatting rules as SavedThumbnail; only the file fields hold paths instead of names.
/// </summary>
public class AndroidOldSavedThumbnail
{
    public FileType Type { get; set; }
    public String Name { get; set; }
    public int Size { get; set; }
    public int CreatedAt { get; set; }
    public int UpdatedAt { get; set; }
    public String LocalFilePath { get; set; }
    public String TempFilePath { get; set; }
    public bool Selected { get; set; }
    public String ThumbnailPath { get; set; }
    public Byte[] ThumbnailData { get; set; }
    public bool Downloaded { get; set; } = true;
    public string MinimumAvailableVersion { get; set; }
    public string GetUpdateDateString(bool is24Hour = true)
    {
        try
        {
            DateTimeOffset convertedDate = DateTimeOffset.FromUnixTimeSeconds(this.UpdatedAt).ToLocalTime();
            string resultDate =
                convertedDate.ToString("yyyy-M-d", CultureInfo.CurrentCulture);

            //午前の指定方法が相違
            string resultTime =
                convertedDate.ToString(is24Hour ? "HH:mm" : "hh:mm tt", CultureInfo.CurrentCulture);

            return resultDate + " " + resultTime;
        }
        catch
        {
            return string.Empty;
        }
    }
    public string GetFileSizeString()
    {
        var kSize = (float)this.Size / 1024;
        var mSize = (float)Math.Round((double)kSize / 1024, 1);
        if (mSize < 1)
        {
            return Math.Round((double)kSize, 1).ToString("0.#") + "KB";
        }
        else
        {
            return String.Format("{0: 0.#}", mSize) + "MB";
        }
    }
}
