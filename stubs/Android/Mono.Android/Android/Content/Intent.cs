// Stand-in of Android.Content: Intent, ComponentName, ContentValues, ContentUris, dialog interfaces; and Android.Net.Uri.
using Android.OS;

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags { NewTask = 0x10000000, ClearTop = 0x4000000, NoHistory = 0x40000000 }

    public class ComponentName(string packageName, string className) : Java.Lang.Object
    {
        public string PackageName { get; } = packageName;
        public string ClassName { get; } = className;
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionMain = "android.intent.action.MAIN";

        public Intent() { }
        public Intent(string? action) { Action = action; }
        public Intent(string? action, Android.Net.Uri? uri) { Action = action; Data = uri; }
        public Intent(Context? packageContext, Type type) { ComponentType = type; }

        /// <summary>The activity class the intent names, if it names one.</summary>
        public Type? ComponentType { get; }
        public string? Action { get; private set; }
        public Android.Net.Uri? Data { get; private set; }
        public ActivityFlags Flags { get; private set; }
        public Bundle Extras { get; } = new();

        public Intent SetAction(string? action) { Action = action; return this; }
        public Intent SetData(Android.Net.Uri? data) { Data = data; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent PutExtra(string? name, string? value) { Extras.PutString(name, value); return this; }
        public Intent PutExtra(string? name, int value) { Extras.PutInt(name, value); return this; }
        public Intent PutExtra(string? name, long value) { Extras.PutLong(name, value); return this; }
        public Intent PutExtra(string? name, float value) { Extras.PutFloat(name, value); return this; }
        public Intent PutExtra(string? name, bool value) { Extras.PutBoolean(name, value); return this; }
        public Intent PutExtra(string? name, IParcelable? value) { Extras.PutParcelable(name, value); return this; }
        public Intent PutExtras(Bundle extras) { Extras.PutAll(extras); return this; }
        public string? GetStringExtra(string? name) => Extras.GetString(name);
        public int GetIntExtra(string? name, int defaultValue) => Extras.GetInt(name, defaultValue);
        public float GetFloatExtra(string? name, float defaultValue) => Extras.GetFloat(name, defaultValue);
        public bool GetBooleanExtra(string? name, bool defaultValue) => Extras.GetBoolean(name, defaultValue);
        public Java.Lang.Object? GetParcelableExtra(string? name) => Extras.GetParcelable(name);

        /// <summary>The activity that would handle the intent on the device, or null if none would.</summary>
        public ComponentName? ResolveActivity(Android.Content.PM.PackageManager pm) => pm.ResolveActivityFor(this);

        public override string ToString() => $"Intent {{ act={Action} dat={Data} cmp={ComponentType?.Name} }}";
    }

    public class ContentValues : Java.Lang.Object
    {
        internal readonly Dictionary<string, object?> Values = new();
        public void Put(string? key, string? value) => Values[key!] = value;
        public void Put(string? key, int value) => Values[key!] = value;
        public void Put(string? key, long value) => Values[key!] = value;
        public string? GetAsString(string? key) => key != null && Values.TryGetValue(key, out var v) ? v?.ToString() : null;
    }

    public static class ContentUris
    {
        public static Android.Net.Uri WithAppendedId(Android.Net.Uri contentUri, long id) => Android.Net.Uri.Parse(contentUri.ToString().TrimEnd('/') + "/" + id);
        /// <summary>
        /// Text that is not a number gives -1 here, whereas Android's ContentUris.parseId throws
        /// NumberFormatException for it and gives -1 only when there is no last segment.
        /// </summary>
        public static long ParseId(Android.Net.Uri contentUri) => long.TryParse(contentUri.LastPathSegment, out var id) ? id : -1;
    }

    public interface IDialogInterface
    {
        void Cancel();
        void Dismiss();
    }

    public interface IDialogInterfaceOnCancelListener
    {
        void OnCancel(IDialogInterface? dialog);
    }

    public interface IDialogInterfaceOnDismissListener
    {
        void OnDismiss(IDialogInterface? dialog);
    }

    public class DialogClickEventArgs(int which) : EventArgs
    {
        public int Which { get; } = which;
    }
}

namespace Android.Net
{
    public sealed class Uri : Java.Lang.Object, IParcelable
    {
        readonly System.Uri? uri;
        readonly string text;
        Uri(string text) { this.text = text; System.Uri.TryCreate(text, UriKind.Absolute, out uri); }
        public static Uri Parse(string? uriString) => new(uriString ?? "");
        public static Uri FromFile(Java.IO.File file) => new("file://" + file.AbsolutePath);
        public static Uri FromParts(string? scheme, string? ssp, string? fragment) => new($"{scheme}:{ssp}{(fragment == null ? "" : "#" + fragment)}");
        public string? Scheme => text.Contains(':') ? text[..text.IndexOf(':')] : null;
        public string? Authority => uri?.Authority;
        /// <summary>
        /// A text that System.Uri cannot read as an absolute uri, such as a bare relative path,
        /// gives a null path here, while Android still parses a path from it.
        /// </summary>
        public string? Path => uri == null ? null : global::System.Uri.UnescapeDataString(uri.AbsolutePath);
        public string? LastPathSegment => Path?.TrimEnd('/').Split('/').LastOrDefault();
        public override string ToString() => text;
        public override bool Equals(object? o) => o is Uri u && u.text == text;
        public override int GetHashCode() => text.GetHashCode();
        public int DescribeContents() => 0;
        public void WriteToParcel(Parcel dest, ParcelableWriteFlags flags) => dest.WriteString(text);
    }
}
