// Stand-in for Android's Java.Lang (Runnable, Thread, Class) and Java.Lang.Reflect: plain .NET types.
using System;
using System.Reflection;

namespace Java.Lang
{
    public interface IRunnable : Android.Runtime.IJavaObject
    {
        void Run();
    }

    public class Runnable : Object, IRunnable
    {
        private readonly Action handler;
        public Runnable(Action handler) { this.handler = handler; }
        public virtual void Run() => handler?.Invoke();
    }

    public class Thread : Object
    {
    }

    /// <summary>A Java class name, and the .NET type behind it where there is one.</summary>
    public sealed class Class : Object
    {
        private Class(string name, Type type) { Name = name; Type = type; }
        public string Name { get; }
        /// <summary>Stub-only: the .NET type this class stands for (null for a Java-only name).</summary>
        public Type Type { get; }

        public static Class FromType(Type type) => new Class(type.FullName, type);
        public static Class ForName(string className) => new Class(className, System.Type.GetType(className));

        public Reflect.Method GetDeclaredMethod(string name, params Class[] parameterTypes)
            => new Reflect.Method(name, Type?.GetMethod(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly));

        public override string ToString() => "class " + Name;
    }
}

namespace Java.Lang.Reflect
{
    public sealed class Method : Java.Lang.Object
    {
        private readonly MethodInfo method;
        internal Method(string name, MethodInfo method) { Name = name; this.method = method; }
        public string Name { get; }

        // A method the runtime here does not have (e.g. dalvik.system.VMDebug's) does nothing.
        public Java.Lang.Object Invoke(Java.Lang.Object obj, params Java.Lang.Object[] args)
            => method?.Invoke(obj, args) as Java.Lang.Object;
    }
}

namespace Java.Util.Concurrent
{
    public interface IExecutor : Android.Runtime.IJavaObject
    {
        void Execute(Java.Lang.IRunnable command);
    }
}

namespace Java.Util.Jar
{
    public class Attributes : Java.Lang.Object
    {
    }
}

namespace Java.Interop
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ExportAttribute : Attribute
    {
        public ExportAttribute(string name) { Name = name; }
        public string Name { get; }
    }
}
