// Stand-in of the Java.* basics of the Android binding: Object, Class, Runnable, CharSequence, boxed values, weak references.
namespace Java.Lang
{
    public class Object : IDisposable
    {
        public Object() { }
        /// <summary>
        /// The handle and the transfer are ignored: no Java peer backs these objects, so Handle is
        /// always zero.
        /// </summary>
        public Object(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) { }
        public IntPtr Handle => IntPtr.Zero;
        public Class Class => Class.FromType(GetType());
        public virtual bool Equals(Object? obj) => ReferenceEquals(this, obj);
        public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }
        public static implicit operator Object(string value) => new String(value);
        public static implicit operator Object(int value) => new Integer(value);
        public static implicit operator Object(long value) => Long.ValueOf(value);
        protected virtual void Dispose(bool disposing) { }
    }

    public sealed class Class : Object
    {
        readonly Type type;
        Class(Type type) { this.type = type; }
        public static Class FromType(Type type) => new(type);
        /// <summary>
        /// Names come from the CLR type, not from a Java class, so they can differ from what the
        /// binding reports.
        /// </summary>
        public string SimpleName => type.Name;
        public string Name => type.FullName ?? type.Name;
        public ClassLoader ClassLoader => new();
    }

    public class ClassLoader : Object { }

    public interface IRunnable
    {
        void Run();
    }

    public class Runnable : Object, IRunnable
    {
        readonly Action action;
        public Runnable(Action handler) { action = handler; }
        public void Run() => action();
    }

    public interface ICharSequence : IEnumerable<char>
    {
        int Length();
        char CharAt(int index);
        string ToString();
    }

    public sealed class String : Object, ICharSequence
    {
        readonly string value;
        public String(string value) { this.value = value ?? ""; }
        public int Length() => value.Length;
        public char CharAt(int index) => value[index];
        public override string ToString() => value;
        public IEnumerator<char> GetEnumerator() => value.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => value.GetEnumerator();
    }

    public sealed class Integer(int value) : Object
    {
        public int IntValue() => value;
        public override string ToString() => value.ToString();
        public override int GetHashCode() => value;
        public override bool Equals(object? o) => o is Integer i && i.IntValue() == value;
    }

    public sealed class Long : Object
    {
        readonly long value;
        Long(long value) { this.value = value; }
        public static Long ValueOf(long value) => new(value);
        public long LongValue() => value;
        public override string ToString() => value.ToString();
        public override int GetHashCode() => (int)(value ^ (value >>> 32));
        public override bool Equals(object? o) => o is Long l && l.value == value;
    }
}

namespace Java.Lang.Ref
{
    public class WeakReference : Java.Lang.Object
    {
        readonly System.WeakReference<object> target;
        public WeakReference(Java.Lang.Object referent) { target = new(referent); }
        public Java.Lang.Object? Get() => target.TryGetTarget(out var o) ? (Java.Lang.Object)o : null;
    }
}

namespace Java.Interop
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ExportFieldAttribute(string name) : Attribute
    {
        public string Name { get; } = name;
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Property)]
    public sealed class RegisterAttribute(string name) : Attribute
    {
        public string Name { get; } = name;
        public bool DoNotGenerateAcw { get; set; }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    public static class Extensions
    {
        /// <summary>
        /// A plain CLR cast, with no lookup through JNI: it throws InvalidCastException when the
        /// CLR type does not implement T, while the binding can return a new wrapper for a Java
        /// interface.
        /// </summary>
        public static T JavaCast<T>(this Java.Lang.Object? instance) where T : class => (T)(object)instance!;
    }
}
