// Stand-in of Android.Content.Res.Resources: reads the installed app's resource table (res/resources.txt, written by the
// stand-in's resource step) and resolves ids, names, strings, colours and dimensions.
using System.Globalization;

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        record Entry(string Type, string Name, int Id, char Kind, string[] Values);

        static Resources? shared;
        readonly Dictionary<int, Entry> byId = new();
        readonly Dictionary<(string, string), Entry> byName = new();

        /// <summary>The folder holding the app's resources (res/ beside the program).</summary>
        internal static string ResDir => Path.Combine(AppContext.BaseDirectory, "res");
        internal static Resources Shared => shared ??= new Resources();
        /// <summary>
        /// Android's system Resources hold only the framework's resources; here it is the same
        /// table as the app's, so app ids resolve through it too.
        /// </summary>
        public static Resources System => Shared;

        Resources()
        {
            var table = Path.Combine(ResDir, "resources.txt");
            if (File.Exists(table))
                foreach (var line in File.ReadAllLines(table))
                {
                    var c = line.Split('\t');
                    if (c.Length < 4) continue;
                    var e = new Entry(c[0], c[1], Convert.ToInt32(c[2], 16), c[3][0], c.Skip(4).Select(Unescape).ToArray());
                    byId[e.Id] = e;
                    byName[(e.Type, e.Name)] = e;
                }
            foreach (var type in typeof(Android.Resource).GetNestedTypes())
                foreach (var f in type.GetFields())
                    if (f.GetValue(null) is int id) byId.TryAdd(id, new Entry(FrameworkType(type.Name), "android:" + Snake(f.Name), id, '-', []));
        }

        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new();
        public Configuration Configuration { get; } = new();

        Entry Get(int id) => byId.TryGetValue(id, out var e) ? e : throw new NotFoundException($"Resource ID #0x{id:x}");

        public string GetResourceEntryName(int resid) => Get(resid).Name;
        public string GetResourceTypeName(int resid) => Get(resid).Type;
        /// <summary>
        /// The package part is always the fixed text app here, not the app's package name as
        /// Android gives.
        /// </summary>
        public string GetResourceName(int resid) => AppInfo() + ":" + Get(resid).Type + "/" + Get(resid).Name;
        static string AppInfo() => "app";

        public int GetIdentifier(string name, string? defType, string? defPackage)
        {
            var slash = name.IndexOf('/');
            var type = slash > 0 ? name[..slash].TrimStart('@', '+') : defType ?? "";
            var n = slash > 0 ? name[(slash + 1)..] : name;
            // defPackage is ignored here; Android uses it to choose between the app's and other
            // packages' resources.
            return byName.TryGetValue((type, n), out var e) ? e.Id
                : byId.Values.FirstOrDefault(x => x.Type == type && x.Name == n)?.Id ?? 0;
        }

        public string GetString(int id) => Resolve(Value(id, "string"));
        /// <summary>
        /// string.Format reads {0}-style placeholders, so Android specifiers such as %1$s or %d are
        /// left as written here, where Android fills them in.
        /// </summary>
        public string GetString(int id, params Java.Lang.Object[] formatArgs) => string.Format(GetString(id), formatArgs);
        public Java.Lang.ICharSequence GetText(int id) => new Java.Lang.String(GetString(id));
        public string[] GetStringArray(int id) => Get(id).Values.Select(Resolve).ToArray();
        public int GetInteger(int id) => int.Parse(Resolve(Value(id, "integer")), CultureInfo.InvariantCulture);
        public bool GetBoolean(int id) => Resolve(Value(id, "bool")) == "true";
        public Android.Graphics.Color GetColor(int id) => new(ParseColor(Value(id, "color")));
        public Android.Graphics.Color GetColor(int id, Theme? theme) => GetColor(id);
        public ColorStateList GetColorStateList(int id) => ColorStateList.ValueOf(GetColor(id));
        public float GetDimension(int id) => ParseDimension(Value(id, "dimen"));
        /// <summary>
        /// Zero and negative sizes both come out as 1 here; Android gives 0 for zero and keeps a
        /// negative size negative.
        /// </summary>
        public int GetDimensionPixelSize(int id) => (int)MathF.Max(MathF.Round(GetDimension(id)), 1);
        public int GetDimensionPixelOffset(int id) => (int)GetDimension(id);

        string Value(int id, string type)
        {
            var e = Get(id);
            if (e.Kind != 'v') throw new NotFoundException($"Resource ID #0x{id:x} is not a {type}");
            return e.Values[0];
        }

        /// <summary>The path of a file resource (layout, menu, drawable ...), or null.</summary>
        internal string? FilePath(int id) => byId.TryGetValue(id, out var e) && e.Kind == 'f' ? Path.Combine(ResDir, e.Values[0]) : null;

        /// <summary>Follows "@type/name" references to the text they stand for.</summary>
        internal string Resolve(string value)
        {
            while (value.StartsWith('@') && value.Contains('/') && byName.TryGetValue(Key(value), out var e) && e.Kind == 'v') value = e.Values[0];
            return value;
        }

        /// <summary>The id that "@type/name", "@+id/name" or "@android:type/name" names (0 if none).</summary>
        internal int IdOf(string reference)
        {
            if (reference.StartsWith("@android:"))
                return byId.Values.FirstOrDefault(e => e.Name == "android:" + reference[(reference.IndexOf('/') + 1)..])?.Id ?? 0;
            return byName.TryGetValue(Key(reference), out var e) ? e.Id : 0;
        }

        static (string, string) Key(string reference)
        {
            var r = reference.TrimStart('@', '+');
            var slash = r.IndexOf('/');
            return slash < 0 ? ("", r) : (r[..slash], r[(slash + 1)..]);
        }

        internal int ParseColor(string value)
        {
            value = Resolve(value);
            if (value == "@android:color/white") return unchecked((int)0xffffffff);
            if (value == "@android:color/black") return unchecked((int)0xff000000);
            if (!value.StartsWith('#')) return 0;
            var hex = value[1..];
            if (hex.Length <= 4) hex = string.Concat(hex.Select(ch => $"{ch}{ch}"));
            var argb = uint.Parse(hex, NumberStyles.HexNumber);
            return unchecked((int)(hex.Length == 6 ? 0xff000000 | argb : argb));
        }

        internal float ParseDimension(string value)
        {
            value = Resolve(value);
            var unit = new string(value.SkipWhile(ch => char.IsDigit(ch) || ch == '.' || ch == '-').ToArray());
            if (!float.TryParse(value[..^unit.Length], NumberStyles.Float, CultureInfo.InvariantCulture, out var n)) return 0;
            return unit switch
            {
                "dp" or "dip" => n * DisplayMetrics.Density,
                "sp" => n * DisplayMetrics.ScaledDensity,
                "pt" => n * DisplayMetrics.Xdpi / 72,
                _ => n,
            };
        }

        static string Unescape(string v) => global::System.Text.RegularExpressions.Regex.Replace(v, @"\\(.)", m => m.Groups[1].Value switch { "t" => "\t", "n" => "\n", var x => x });
        static string FrameworkType(string cls) => cls switch { "Attribute" => "attr", "Id" => "id", "Color" => "color", "Style" => "style", "Drawable" => "drawable", "Layout" => "layout", _ => cls.ToLowerInvariant() };
        static string Snake(string name) => global::System.Text.RegularExpressions.Regex.Replace(name, "(?<=[a-z0-9])([A-Z])", "_$1").ToLowerInvariant();

        public class Theme : Java.Lang.Object { }

        public class NotFoundException(string message) : Exception(message);
    }

    public class Configuration : Java.Lang.Object
    {
        public Java.Util.Locale Locale => new(global::System.Globalization.CultureInfo.CurrentCulture.Name);
    }

    public class ColorStateList : Java.Lang.Object
    {
        public ColorStateList(int[][] states, int[] colors) { States = states; Colors = colors; }
        public int[][] States { get; }
        public int[] Colors { get; }
        public int DefaultColor => Colors.Length > 0 ? Colors[^1] : 0;
        public static ColorStateList ValueOf(Android.Graphics.Color color) => new([[]], [color.ToArgb()]);
    }
}

namespace Java.Util
{
    public class Locale(string tag) : Java.Lang.Object
    {
        public string Language => tag.Split('-')[0];
        public override string ToString() => tag.Replace('-', '_');
    }
}

namespace Android.Util
{
    public class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels => AndroidStandIn.Device.ScreenWidth;
        public int HeightPixels => AndroidStandIn.Device.ScreenHeight;
        public float Density => AndroidStandIn.Device.Density;
        /// <summary>
        /// Ignores the user's font scale, which Android multiplies into scaledDensity.
        /// </summary>
        public float ScaledDensity => Density;
        public float Xdpi => Density * 160;
        public float Ydpi => Density * 160;
    }

    public enum ComplexUnitType { Px = 0, Dip = 1, Sp = 2, Pt = 3 }

    public static class TypedValue
    {
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics? metrics) => unit switch
        {
            ComplexUnitType.Dip or ComplexUnitType.Sp => value * (metrics?.Density ?? 1),
            ComplexUnitType.Pt => value * (metrics?.Xdpi ?? 160) / 72,
            _ => value,
        };
    }
}
