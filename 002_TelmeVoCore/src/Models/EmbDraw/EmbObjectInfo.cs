/*
 * Describes one finished embroidery object for JSON transfer: its pesx text, thumbnail path, size
 * in millimetres, time, stitch count, thread colours and source pattern ids. ToJson serialises a
 * list of them with Newtonsoft and omits null members, so an unset Name or ThumbnailPath is absent
 * from the output.
 */
using TelmeVo.Core.Models.Patterns;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TelmeVo.Core.Models.EmbDraw;

[JsonObject]
public class EmbObjectInfo
{
    public string ObjectId { set; get; }
    public string ThumbnailPath { set; get; }
    public string PesxContent { set; get; }
    public string Name { set; get; }
    public double WidthMM { set; get; }
    public double HeightMM { set; get; }
    public double Minute { set; get; }
    public int Stitchs { set; get; }
    public bool IsUploaded { set; get; }
    public bool CanUseCommercial { set; get; }

    public List<ThreadColor> Colors { set; get; } = [];
    public string[] IncludedPatternIds = [];
}

public static class EmbObjectInfoExtension
{
    public static string ToJson(this IList<EmbObjectInfo> info)
    {
        var settings = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore
        };
        return JsonConvert.SerializeObject(info, settings);
    }
}
