using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using ScanCanvas.Figure.Svg;
using ScanCanvas.InputDevices;
using ScanCanvas.Structures;
using ScanCanvas.Text;

namespace ScanCanvas
{
    /// <summary>
    /// Canvas and mat types. The lower-case names and the Size_ names are other names of the same
    /// sizes; every custom size is FreeSize.
    /// </summary>
    public enum CanvasMatType
    {
        FreeSize,
        CustomSize = FreeSize,
        Size_Custom = FreeSize,
        Size_EmbCustom = FreeSize,
        custom = FreeSize,
        In12P,
        Size_12 = In12P,
        In12L,
        In24P,
        Size_24 = In24P,
        In24L,
        A4P,
        a4 = A4P,
        A4L,
        a4l = A4L,
        A3P,
        a3 = A3P,
        A3L,
        LetterP,
        letter = LetterP,
        LetterL,
        letterl = LetterL,
        LedgerP,
        ledgerp = LedgerP,
        LedgerL,
        ledger = LedgerL,
        LegalP,
        legalp = LegalP,
        LegalL,
        legal = LegalL,
        PostCardP,
        PostCardL,
        Tiling,
        ImageTraceMat,
        RollFeederP,
        RollFeederL,
        ForPrint24P,
        ForPrint34P
    }

    /// <summary>
    /// Stack puts new items first; Asc (FromBottom) appends them.
    /// </summary>
    public enum CollectionOrder
    {
        Asc,
        FromBottom = Asc,
        Stack
    }

    public enum FigureType
    {
        Path,
        Image,
        Area,
        Background,
        Invalid
    }

    public static class EnumExtension
    {
        public static T ToEnum<T>(string value, T defaultValue) where T : struct =>
            Enum.TryParse<T>(value, true, out var result) ? result : defaultValue;

        public static IEnumerable<T> GetValues<T>() => Enum.GetValues(typeof(T)).Cast<T>();

        /// <summary>
        /// The value's [Description], or its name when it has none.
        /// </summary>
        public static string GetDescription(this Enum value) =>
            value.GetType().GetField(value.ToString())?.GetCustomAttributes(typeof(DescriptionAttribute), false)
                .OfType<DescriptionAttribute>().FirstOrDefault()?.Description ?? value.ToString();
    }

    /// <summary>
    /// Keeps each image once: its base64 data, the URI it was read from and its decoded object,
    /// under one index.
    /// </summary>
    public static class ImageCacheManager
    {
        private class Entry
        {
            internal string Base64;
            internal string Uri;
            internal object Image;
        }

        private static readonly List<Entry> entries = new List<Entry>();
        private static readonly Dictionary<string, int> indexes = new Dictionary<string, int>();

        public static void Clear()
        {
            lock (entries)
            {
                entries.Clear();
                indexes.Clear();
            }
        }

        /// <summary>
        /// Turns a data URI or a file path into base64 data, remembering the file's URI.
        /// </summary>
        public static void CheckUri(ref string image)
        {
            if (image.StartsWith("data:", StringComparison.Ordinal))
            {
                image = image.Substring(image.IndexOf(',') + 1);
                return;
            }
            if (Uri.TryCreate(image, UriKind.Absolute, out var uri) && uri.IsFile && File.Exists(uri.LocalPath))
            {
                var base64 = Convert.ToBase64String(File.ReadAllBytes(uri.LocalPath));
                entries[GetImage(base64)].Uri = image;
                image = base64;
            }
        }

        /// <summary>
        /// The index of the image, added to the cache when it is new.
        /// </summary>
        public static int GetImage(string base64)
        {
            lock (entries)
            {
                if (!indexes.TryGetValue(base64, out var index))
                {
                    index = entries.Count;
                    entries.Add(new Entry { Base64 = base64 });
                    indexes[base64] = index;
                }
                return index;
            }
        }

        public static object GetImageObject(int index) => entries[index].Image;

        public static void SetImageObject(int index, object image) => entries[index].Image = image;

        public static string GetBase64Image(int index) => entries[index].Base64;

        public static string GetImageUri(int index) => entries[index].Uri;
    }

    public static class Extensions
    {
        /// <summary>
        /// The object followed by everything inside it, depth first.
        /// </summary>
        public static IEnumerable<T> ExpandGroup<T, TGroup>(this T obj, Func<TGroup, IEnumerable<T>> children) where TGroup : T
        {
            yield return obj;
            if (obj is TGroup group)
            {
                foreach (var child in children(group).ToList())
                {
                    foreach (var item in child.ExpandGroup(children))
                    {
                        yield return item;
                    }
                }
            }
        }

        public static IEnumerable<IScanCanvasObject> ExpandGroup(this IScanCanvasObject obj, Func<IGroup, IEnumerable<IScanCanvasObject>> children) =>
            obj.ExpandGroup<IScanCanvasObject, IGroup>(children);

        /// <summary>
        /// The only value, or default when there are none or several.
        /// </summary>
        public static T SingleValue<T>(this IEnumerable<T> values)
        {
            var list = values.Take(2).ToList();
            return list.Count == 1 ? list[0] : default;
        }

        public static T SingleValue<T>(this IEnumerable<T> values, Func<T, bool> predicate) => values.Where(predicate).SingleValue();
    }

    public static class Global
    {
        public static INativeOperator NativeOperator { get; private set; }
        public static IInputDevices InputDevices { get; private set; }
        public static SvgImportConfig SvgImportConfig { get; private set; }
        /// <summary>
        /// Font name to font file.
        /// </summary>
        public static Dictionary<string, string> FontMaps { get; set; }
        public static string MacDefaultFontName { get; set; }

        public static void Init(INativeOperator nativeOperator, IInputDevices inputDevices, FontCompatibilityConverter winFonts,
            FontCompatibilityConverter macFonts, SvgImportConfig svgImportConfig)
        {
            NativeOperator = nativeOperator;
            InputDevices = inputDevices;
            SvgImportConfig = svgImportConfig;
        }
    }
}
