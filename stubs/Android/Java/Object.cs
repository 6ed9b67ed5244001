// Stand-in for Mono.Android's Java.Lang.Object and its peers: plain .NET objects, no JNI behind them.
using System;
using Android.Runtime;

namespace Android.Runtime
{
    public interface IJavaObject : IDisposable
    {
        IntPtr Handle { get; }
    }

    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name) { Name = name; }
        public RegisterAttribute(string name, string signature, string connector) { Name = name; }
        public string Name { get; }
        public bool DoNotGenerateAcw { get; set; }
        public int ApiSince { get; set; }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.All)]
    public class AnnotationAttribute : Attribute
    {
        public AnnotationAttribute(string name) { }
    }

    public static class Extensions
    {
        public static TResult JavaCast<TResult>(this IJavaObject instance) where TResult : class, IJavaObject
            => (TResult)(object)instance;
    }
}

namespace Java.Lang
{
    public partial class Object : IJavaObject
    {
        public Object() { }
        public Object(IntPtr handle, JniHandleOwnership transfer) { }

        public IntPtr Handle => IntPtr.Zero;

        public virtual void Dispose() => Dispose(true);

        protected virtual void Dispose(bool disposing) { }

        public static implicit operator Object(string value) => new JavaString(value);

        public virtual string ToString(string format) => ToString();
    }

    /// <summary>A Java string boxed as an object (what <c>implicit operator Object(string)</c> gives).</summary>
    public sealed class JavaString : Object, ICharSequence
    {
        public JavaString(string value) { Value = value ?? ""; }
        public string Value { get; }
        public int Length() => Value.Length;
        public override string ToString() => Value;
    }

    public interface ICharSequence : IJavaObject
    {
        int Length();
    }

    public class Exception : System.Exception
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
        public Exception(string message, System.Exception inner) : base(message, inner) { }
    }
}

namespace Java.Lang.Annotation
{
    public interface IAnnotation : IJavaObject { }
}

namespace Java.Interop
{
    public interface IJavaPeerable : System.IDisposable { }
}
