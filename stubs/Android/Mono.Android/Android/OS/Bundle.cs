// Stand-in of Android.OS Bundle and Parcel (values kept as they are, in order), IParcelable, and the public storage folders.
namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object?> values = new();
        public Bundle() { }
        public Bundle(Bundle? other) { if (other != null) foreach (var kv in other.values) values[kv.Key] = kv.Value; }
        public bool ContainsKey(string? key) => key != null && values.ContainsKey(key);
        public void PutAll(Bundle bundle) { foreach (var kv in bundle.values) values[kv.Key] = kv.Value; }
        /// <summary>
        /// A null key throws ArgumentNullException from the Dictionary here, while Android's Bundle
        /// accepts null keys.
        /// </summary>
        public void PutString(string? key, string? value) => values[key!] = value;
        public void PutInt(string? key, int value) => values[key!] = value;
        public void PutLong(string? key, long value) => values[key!] = value;
        public void PutFloat(string? key, float value) => values[key!] = value;
        public void PutBoolean(string? key, bool value) => values[key!] = value;
        public void PutParcelable(string? key, IParcelable? value) => values[key!] = value;
        public string? GetString(string? key) => key != null && values.TryGetValue(key, out var v) ? v as string : null;
        public int GetInt(string? key, int defaultValue = 0) => key != null && values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public long GetLong(string? key, long defaultValue = 0) => key != null && values.TryGetValue(key, out var v) && v is long l ? l : defaultValue;
        public float GetFloat(string? key, float defaultValue = 0) => key != null && values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public bool GetBoolean(string? key, bool defaultValue = false) => key != null && values.TryGetValue(key, out var v) && v is bool b ? b : defaultValue;
        public Java.Lang.Object? GetParcelable(string? key) => key != null && values.TryGetValue(key, out var v) ? v as Java.Lang.Object : null;
        public Java.Lang.Object? GetParcelable(string? key, Java.Lang.Class clazz) => GetParcelable(key);
    }

    [Flags]
    public enum ParcelableWriteFlags { None = 0, ReturnValue = 1 }

    public interface IParcelable
    {
        int DescribeContents();
        void WriteToParcel(Parcel dest, ParcelableWriteFlags flags);
    }

    public interface IParcelableCreator
    {
        Java.Lang.Object? CreateFromParcel(Parcel? source);
        Java.Lang.Object[]? NewArray(int size);
    }

    /// <summary>Values written in order and read back in the same order.</summary>
    public sealed class Parcel : Java.Lang.Object
    {
        readonly List<object?> values = new();
        int position;
        public static Parcel Obtain() => new();
        public void WriteString(string? value) => values.Add(value);
        public void WriteInt(int value) => values.Add(value);
        public void WriteLong(long value) => values.Add(value);
        public void WriteParcelable(IParcelable? p, ParcelableWriteFlags flags) => values.Add(p);
        public string? ReadString() => (string?)values[position++];
        public int ReadInt() => (int)values[position++]!;
        public long ReadLong() => (long)values[position++]!;
        public Java.Lang.Object? ReadParcelable(Java.Lang.ClassLoader? loader) => (Java.Lang.Object?)values[position++];
        public Java.Lang.Object? ReadParcelable(Java.Lang.ClassLoader? loader, Java.Lang.Class clazz) => ReadParcelable(loader);
        /// <summary>
        /// Position counts values, not bytes as on Android, so SetDataPosition(0) rewinds but other
        /// offsets do not match.
        /// </summary>
        public void SetDataPosition(int pos) => position = pos;
        public void Recycle() { }
    }

    public static class Environment
    {
        public const string DirectoryPictures = "Pictures";
        public const string DirectoryDcim = "DCIM";

        /// <summary>A public folder of the device's shared storage (the gallery folder).</summary>
        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
        {
            // The folder is created here; on Android it may not exist and the caller must create
            // it.
            var path = Path.Combine(AndroidStandIn.Device.GalleryFolder, type);
            Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }
    }
}
