// Stand-in of the device's content providers: MediaStore lists the images of the gallery folder the device sets
// (AndroidStandIn.Device.GalleryFolder, one album per folder); files open by content:// or file:// uri. Also the cursors.
using System.Globalization;
using System.Text.RegularExpressions;
using Android.Database;

namespace Android.Content
{
    public class ContentResolver : Java.Lang.Object
    {
        internal static ContentResolver Shared { get; } = new();
        static readonly Dictionary<string, long> ids = new();
        static readonly string[] ImageExtensions = [".jpg", ".jpeg", ".png", ".bmp", ".gif", ".webp", ".heic"];
        internal static readonly Dictionary<string, string> SharedFiles = new();

        /// <summary>The file a content:// or file:// uri stands for.</summary>
        internal static string? FilePath(Android.Net.Uri? uri)
        {
            if (uri == null) return null;
            if (uri.Scheme == "file") return uri.Path;
            if (SharedFiles.TryGetValue(uri.ToString(), out var shared)) return shared;
            var id = Android.Content.ContentUris.ParseId(uri);
            // every uri handed out has its id here, a picture just inserted (still empty) too
            lock (ids) return id < 0 ? null : ids.FirstOrDefault(p => p.Value == id).Key;
        }

        public Stream? OpenInputStream(Android.Net.Uri uri) => FilePath(uri) is { } p && File.Exists(p) ? File.OpenRead(p) : throw new Java.IO.FileNotFoundException(uri.ToString());
        public Stream? OpenOutputStream(Android.Net.Uri uri) => FilePath(uri) is { } p ? File.Create(p) : throw new Java.IO.FileNotFoundException(uri.ToString());
        public string? GetType(Android.Net.Uri uri) => FilePath(uri) is { } p ? MimeType(p) : null;

        /// <summary>A new picture in the gallery (its file is empty until something writes to it).</summary>
        public Android.Net.Uri? Insert(Android.Net.Uri url, ContentValues? values)
        {
            var folder = Path.Combine(AndroidStandIn.Device.GalleryFolder, values?.GetAsString("relative_path") ?? "Pictures");
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, values?.GetAsString("_display_name") ?? DateTime.Now.Ticks + ".jpg");
            File.WriteAllBytes(path, []);
            return Android.Content.ContentUris.WithAppendedId(Android.Provider.MediaStore.Images.Media.ExternalContentUri, IdOf(path));
        }

        /// <summary>The gallery's pictures with the asked columns; the selection may use =, !=, &lt;, &gt;, IN, AND, OR and ?-arguments.</summary>
        public ICursor? Query(Android.Net.Uri uri, string[]? projection, string? selection, string[]? selectionArgs, string? sortOrder)
        {
            var rows = Rows();
            var id = Android.Content.ContentUris.ParseId(uri);
            if (id >= 0) rows = rows.Where(r => (long)r["_id"]! == id).ToList();
            // Only the forms the Selection class parses are understood; an operator such as LIKE
            // or IS NULL makes its term false here, where SQLite would evaluate it.
            if (!string.IsNullOrWhiteSpace(selection)) rows = rows.Where(r => new Selection(selection, selectionArgs ?? []).Matches(r)).ToList();
            // Only the first sort column and an optional DESC are used, and further ORDER BY keys
            // are ignored. A column the rows lack leaves them in path order.
            var order = (sortOrder ?? "date_modified DESC").Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (rows.Count > 0 && rows[0].ContainsKey(order[0]))
            {
                rows = rows.OrderBy(r => r[order[0]] as IComparable).ToList();
                if (order.Length > 1 && order[1].Equals("DESC", StringComparison.OrdinalIgnoreCase)) rows.Reverse();
            }
            var columns = projection ?? (rows.Count > 0 ? rows[0].Keys.ToArray() : ["_id"]);
            var cursor = new MatrixCursor(columns);
            foreach (var r in rows) cursor.AddRow(columns.Select(c => r.TryGetValue(c, out var v) ? v : null));
            return cursor;
        }

        static List<Dictionary<string, object?>> Rows()
        {
            var root = AndroidStandIn.Device.GalleryFolder;
            if (!Directory.Exists(root)) return [];
            return Directory.EnumerateFiles(root, "*", SearchOption.AllDirectories)
                .Where(f => ImageExtensions.Contains(Path.GetExtension(f).ToLowerInvariant()) && new FileInfo(f).Length > 0)
                .OrderBy(f => f, StringComparer.Ordinal)
                .Select(f =>
                {
                    var info = new FileInfo(f);
                    var folder = Path.GetRelativePath(root, info.DirectoryName!);
                    var (w, h) = Size(f);
                    // Orientation is always 0 here, whereas MediaStore reports the stored EXIF
                    // rotation of an image.
                    return new Dictionary<string, object?>
                    {
                        ["_id"] = IdOf(f), ["_data"] = f, ["_display_name"] = info.Name, ["mime_type"] = MimeType(f),
                        ["_size"] = info.Length, ["width"] = w, ["height"] = h, ["duration"] = 0L, ["orientation"] = 0,
                        ["media_type"] = 1, ["date_modified"] = new DateTimeOffset(info.LastWriteTimeUtc).ToUnixTimeSeconds(),
                        ["date_added"] = new DateTimeOffset(info.CreationTimeUtc).ToUnixTimeSeconds(),
                        ["datetaken"] = new DateTimeOffset(info.LastWriteTimeUtc).ToUnixTimeMilliseconds(),
                        ["bucket_id"] = (long)(uint)StringComparer.Ordinal.GetHashCode(folder), ["bucket_display_name"] = folder == "." ? Path.GetFileName(root) : Path.GetFileName(folder),
                        ["relative_path"] = folder == "." ? "" : folder.Replace('\\', '/') + "/",
                    };
                }).ToList();
        }

        static long IdOf(string path)
        {
            lock (ids) return ids.TryGetValue(path, out var id) ? id : ids[path] = ids.Count + 1;
        }

        static (int, int) Size(string path)
        {
            using var codec = SkiaSharp.SKCodec.Create(path);
            return codec == null ? (0, 0) : (codec.Info.Width, codec.Info.Height);
        }

        internal static string MimeType(string path) => Path.GetExtension(path).ToLowerInvariant() switch
        {
            ".png" => "image/png", ".gif" => "image/gif", ".bmp" => "image/bmp", ".webp" => "image/webp", ".heic" => "image/heic", _ => "image/jpeg",
        };

        /// <summary>A small reader of SQL where-clauses over one row.</summary>
        sealed class Selection(string text, string[] args)
        {
            readonly List<string> tokens = Regex.Matches(text, @"\s*(<>|!=|>=|<=|[=<>(),?]|'[^']*'|[\w.]+)").Select(m => m.Groups[1].Value).ToList();
            int pos, arg;
            Dictionary<string, object?> row = new();

            public bool Matches(Dictionary<string, object?> r) { row = r; pos = arg = 0; return Or(); }

            bool Or() { bool v = And(); while (Peek("OR")) { pos++; v |= And(); } return v; }
            bool And() { bool v = Term(); while (Peek("AND")) { pos++; v &= Term(); } return v; }

            bool Term()
            {
                if (Peek("(")) { pos++; bool v = Or(); pos++; return v; }
                if (Peek("NOT")) { pos++; return !Term(); }
                var left = Value();
                var op = tokens[pos++].ToUpperInvariant();
                if (op == "IN")
                {
                    pos++;
                    var set = new List<string?>();
                    while (!Peek(")")) { set.Add(Value()); if (Peek(",")) pos++; }
                    pos++;
                    return set.Contains(left);
                }
                var right = Value();
                int c = double.TryParse(left, NumberStyles.Float, CultureInfo.InvariantCulture, out var a) && double.TryParse(right, NumberStyles.Float, CultureInfo.InvariantCulture, out var b)
                    ? a.CompareTo(b) : string.CompareOrdinal(left, right);
                return op switch { "=" => c == 0, "!=" or "<>" => c != 0, ">" => c > 0, "<" => c < 0, ">=" => c >= 0, "<=" => c <= 0, _ => false };
            }

            string? Value()
            {
                var t = tokens[pos++];
                if (t == "?") return args[arg++];
                if (t.StartsWith('\'')) return t.Trim('\'');
                return row.TryGetValue(t, out var v) ? Convert.ToString(v, CultureInfo.InvariantCulture) : t;
            }

            bool Peek(string t) => pos < tokens.Count && tokens[pos].Equals(t, StringComparison.OrdinalIgnoreCase);
        }
    }
}

namespace Android.Database
{
    public interface ICursor : IDisposable
    {
        int Count { get; }
        int Position { get; }
        bool IsClosed { get; }
        string[] GetColumnNames();
        int GetColumnIndex(string? columnName);
        int GetColumnIndexOrThrow(string? columnName);
        string? GetString(int columnIndex);
        int GetInt(int columnIndex);
        long GetLong(int columnIndex);
        bool IsNull(int columnIndex);
        bool MoveToPosition(int position);
        bool MoveToFirst();
        bool MoveToNext();
        void Close();
    }

    /// <summary>A cursor over rows held in memory.</summary>
    public class MatrixCursor : Java.Lang.Object, ICursor
    {
        readonly string[] columns;
        readonly List<object?[]> rows = new();

        public MatrixCursor(string[] columnNames) { columns = columnNames; }
        public void AddRow(Java.Lang.Object?[]? columnValues) => AddRow(columnValues?.Cast<object?>() ?? []);
        public void AddRow(IEnumerable<object?> columnValues) => rows.Add(columnValues.ToArray());

        public int Count => rows.Count;
        public int Position { get; private set; } = -1;
        public bool IsClosed { get; private set; }
        public string[] GetColumnNames() => columns;
        public int GetColumnIndex(string? columnName) => Array.IndexOf(columns, columnName);
        public int GetColumnIndexOrThrow(string? columnName) => GetColumnIndex(columnName) is var i && i >= 0 ? i : throw new ArgumentException("column '" + columnName + "' does not exist");
        object? Cell(int i) => rows[Position][i];
        public string? GetString(int columnIndex) => Cell(columnIndex) is { } v ? Convert.ToString(v is Java.Lang.Object o ? o.ToString() : v, CultureInfo.InvariantCulture) : null;
        public int GetInt(int columnIndex) => (int)GetLong(columnIndex);
        /// <summary>
        /// A value that is not a whole number in text, such as 1.5 or a word, gives 0 here.
        /// Android's MatrixCursor truncates a Number and throws NumberFormatException for other
        /// text.
        /// </summary>
        public long GetLong(int columnIndex) => long.TryParse(GetString(columnIndex), NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v : 0;
        public bool IsNull(int columnIndex) => Cell(columnIndex) == null;
        public bool MoveToPosition(int position)
        {
            Position = Math.Clamp(position, -1, rows.Count);
            return position >= 0 && position < rows.Count;
        }
        public bool MoveToFirst() => MoveToPosition(0);
        public bool MoveToNext() => MoveToPosition(Position + 1);
        public void Close() => IsClosed = true;
        protected override void Dispose(bool disposing) => Close();
    }

    /// <summary>Several cursors read one after the other (with the first one's columns).</summary>
    public class MergeCursor : MatrixCursor
    {
        /// <summary>
        /// Unlike Android's MergeCursor, which reads through to whichever source is current, this
        /// copies every row as text when built. It keeps only the first non-null cursor's columns,
        /// matched by name and null where a source lacks one, and leaves each source after its last
        /// row.
        /// </summary>
        public MergeCursor(ICursor?[] cursors) : base(cursors.FirstOrDefault(c => c != null)?.GetColumnNames() ?? [])
        {
            foreach (var c in cursors)
            {
                if (c == null) continue;
                c.MoveToPosition(-1);
                while (c.MoveToNext())
                    AddRow(GetColumnNames().Select(n => c.GetColumnIndex(n) is var i && i >= 0 && !c.IsNull(i) ? (object?)c.GetString(i) : null));
            }
        }
    }
}

namespace Java.IO
{
    public class FileNotFoundException(string message) : IOException(message);
}
