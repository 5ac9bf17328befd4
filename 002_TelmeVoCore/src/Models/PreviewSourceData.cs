/*
 * Carries the data for a preview, namely the source type, preview files, pesx and dst strings and
 * a pattern, as a JSON object with snake-case property names.
 */
using TelmeVo.Core.Models.Patterns;
using Newtonsoft.Json;

namespace TelmeVo.Core.Models;

[JsonObject, Serializable]
public class PreviewSourceData
{
    /// <summary>
    /// Newtonsoft sets these private setters during deserialization because each property carries
    /// JsonProperty.
    /// </summary>
    [JsonProperty("preview_sourect_type")]
    public PreviewSourceType SourceType { get; private set; }

    [JsonProperty("preview_file")]
    public IList<string> PreviewFile { get; private set; }

    [JsonProperty("pesx")]
    public string Pesx { get; private set; }

    [JsonProperty("dst")]
    public string Dst { get; private set; }

    [JsonProperty("pattern")]
    public Pattern Pattern { get; set; }

    public PreviewSourceData(
        string pesx,
        string dst,
        Pattern pattern)
    {
        // The public constructor always marks the source as Drawing and leaves PreviewFile null.
        SourceType = PreviewSourceType.Drawing;
        Pesx = pesx;
        Dst = dst;
        Pattern = pattern;
    }

    private PreviewSourceData() { }
}
