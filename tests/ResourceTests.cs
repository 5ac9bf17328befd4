/*
 * Checks the resource layer. Every public static string property of StringRes must return visible
 * text, and ResourcesLoader lists, reads and falls back for embedded files by name.
 */
using System.Reflection;
using TelmeVo.Resource;
using Xunit;

namespace TelmeVo.Tests;

public class ResourceTests
{
    [Fact]
    public void StringResGivesATextForEveryKey()
    {
        var keys = typeof(StringRes).GetProperties(BindingFlags.Public | BindingFlags.Static)
            .Where(p => p.PropertyType == typeof(string)).ToList();
        // Pins the key count at 95, so adding or removing a string property means updating this
        // number.
        Assert.Equal(95, keys.Count);
        Assert.All(keys, p => Assert.False(string.IsNullOrWhiteSpace((string)p.GetValue(null)), p.Name));
    }

    [Fact]
    public void ResourcesLoaderReturnsEachEmbeddedFileByItsName()
    {
        var names = ResourcesLoader.GetNames();
        Assert.Contains("BrotherColor.json", names);
        Assert.Contains("mat_12.svg", names);
        Assert.Contains(ResourcesLoader.GetString("BrotherColor.json"), s => s == '[');
        Assert.StartsWith("<svg", ResourcesLoader.GetString("uneditable.svg"));
        // Compares the first four bytes with the start of the PNG signature: 0x89, then the
        // letters P, N, G.
        Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, ResourcesLoader.GetBytes("stitch_pattern_25.png").Take(4));
        // An unknown name gives an empty string or an empty byte array rather than an exception.
        Assert.Equal("", ResourcesLoader.GetString("missing.svg"));
        Assert.Empty(ResourcesLoader.GetBytes("missing.png"));
    }
}
