// Stand-in of Android.Text: char sequences with spans, text watchers, input filters, link movement, IP formatting.
using Java.Lang;

namespace Android.Text
{
    [Flags]
    public enum InputTypes { Null = 0, ClassText = 1, TextFlagNoSuggestions = 0x80000 }

    public enum SpanTypes { ExclusiveExclusive = 33, InclusiveExclusive = 17, InclusiveInclusive = 18 }

    public interface ISpanned : ICharSequence
    {
        Java.Lang.Object[] GetSpans(int start, int end, Java.Lang.Class? type);
        int GetSpanStart(Java.Lang.Object tag);
        int GetSpanEnd(Java.Lang.Object tag);
    }

    public interface IEditable : ISpanned { }

    public class SpannableString : Java.Lang.Object, IEditable
    {
        readonly string text;
        readonly List<(Java.Lang.Object What, int Start, int End)> spans = new();
        public SpannableString(string text) { this.text = text ?? ""; }
        public SpannableString(ICharSequence text) : this(text.ToString()) { }
        /// <summary>
        /// Flags are dropped, and setting the same object twice adds a second entry; Android moves
        /// the existing span instead.
        /// </summary>
        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags) => spans.Add((what, start, end));
        /// <summary>
        /// The type is ignored, so every kind of span comes back; Android returns only spans of the
        /// given class.
        /// </summary>
        public Java.Lang.Object[] GetSpans(int start, int end, Java.Lang.Class? type) =>
            spans.Where(s => s.Start < end && s.End > start).Select(s => s.What).ToArray();
        public int GetSpanStart(Java.Lang.Object tag) => spans.Find(s => s.What == tag) is { What: not null } s ? s.Start : -1;
        public int GetSpanEnd(Java.Lang.Object tag) => spans.Find(s => s.What == tag) is { What: not null } s ? s.End : -1;
        public int Length() => text.Length;
        public char CharAt(int index) => text[index];
        public override string ToString() => text;
        public IEnumerator<char> GetEnumerator() => text.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => text.GetEnumerator();
    }

    public interface ITextWatcher
    {
        void AfterTextChanged(IEditable? s);
        void BeforeTextChanged(ICharSequence? s, int start, int count, int after);
        void OnTextChanged(ICharSequence? s, int start, int before, int count);
    }

    public class TextChangedEventArgs(ICharSequence text, int start, int before, int after) : EventArgs
    {
        public IEnumerable<char> Text { get; } = text;
        public int Start { get; } = start;
        public int BeforeCount { get; } = before;
        public int AfterCount { get; } = after;
    }

    public interface IInputFilter
    {
        ICharSequence? FilterFormatted(ICharSequence? source, int start, int end, ISpanned? dest, int dstart, int dend);
    }

    /// <summary>Keeps the text at most Max characters long.</summary>
    public class InputFilterLengthFilter(int max) : Java.Lang.Object, IInputFilter
    {
        public int Max { get; } = max;

        public ICharSequence? FilterFormatted(ICharSequence? source, int start, int end, ISpanned? dest, int dstart, int dend)
        {
            int keep = Max - ((dest?.Length() ?? 0) - (dend - dstart));
            if (keep <= 0) return new Java.Lang.String("");
            if (keep >= end - start) return null;
            // Android backs off one character rather than split a surrogate pair; this cut always
            // takes exactly keep characters.
            return new Java.Lang.String(source!.ToString()!.Substring(start, keep));
        }
    }
}

namespace Android.Text.Style
{
    public abstract class ClickableSpan : Java.Lang.Object
    {
        public abstract void OnClick(Android.Views.View widget);
    }
}

namespace Android.Text.Method
{
    public interface IMovementMethod { }

    /// <summary>With it, a tap on a text view clicks the text's ClickableSpan.</summary>
    public class LinkMovementMethod : Java.Lang.Object, IMovementMethod
    {
        public static LinkMovementMethod Instance { get; } = new();
    }
}

namespace Android.Text.Format
{
    public static class Formatter
    {
        /// <summary>An IPv4 address held as Android holds it (first octet in the lowest byte), as dotted text.</summary>
        public static string FormatIpAddress(int ipv4Address) =>
            $"{ipv4Address & 0xff}.{(ipv4Address >> 8) & 0xff}.{(ipv4Address >> 16) & 0xff}.{(ipv4Address >> 24) & 0xff}";
    }
}

namespace Android.Util
{
    [Flags]
    public enum Base64Flags { Default = 0, NoPadding = 1, NoWrap = 2 }

    public static class Base64
    {
        public static byte[] Decode(string str, Base64Flags flags) => Convert.FromBase64String(str);
        /// <summary>
        /// Flags are ignored: output is always padded and unwrapped, whereas Android's Default flag
        /// wraps lines with newlines.
        /// </summary>
        public static string EncodeToString(byte[] input, Base64Flags flags) => Convert.ToBase64String(input);
    }
}
