// Stand-in for Android.Content's Intent, IntentFilter, ComponentName and BroadcastReceiver: plain values.
using System;
using System.Collections.Generic;

namespace Android.Content
{
    public class Intent : Java.Lang.Object
    {
        public const string ActionBootCompleted = "android.intent.action.BOOT_COMPLETED";
        public const string ActionMyPackageReplaced = "android.intent.action.MY_PACKAGE_REPLACED";
        public const string ActionUserPresent = "android.intent.action.USER_PRESENT";
        public const string ActionView = "android.intent.action.VIEW";
        public const string CategoryDefault = "android.intent.category.DEFAULT";

        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
        public Intent(Context packageContext, Type type) { Component = new ComponentName(packageContext, Java.Lang.Class.FromType(type)); }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; set; }
        public ComponentName Component { get; set; }
        public ActivityFlags Flags { get; set; }
        public List<string> Categories { get; } = new List<string>();
        public Android.OS.Bundle Extras { get; } = new Android.OS.Bundle();

        public Intent SetAction(string action) { Action = action; return this; }
        public Intent SetData(Android.Net.Uri data) { Data = data; return this; }
        public Intent SetComponent(ComponentName component) { Component = component; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent AddCategory(string category) { Categories.Add(category); return this; }
        public Intent PutExtra(string name, string value) { Extras.Values[name] = value; return this; }
        public Intent PutExtra(string name, Android.OS.IParcelable value) { Extras.Values[name] = value; return this; }
        public string GetStringExtra(string name) => Extras.GetString(name);

        // Some activity handles every intent here; the device decides what it does.
        public ComponentName ResolveActivity(PM.PackageManager pm) => Component ?? new ComponentName(Action ?? "", "");

        public override string ToString() => $"Intent {{ act={Action} dat={Data} cmp={Component} }}";
    }

    public class IntentFilter : Java.Lang.Object
    {
        private readonly List<string> actions = new List<string>();
        public IntentFilter() { }
        public void AddAction(string action) => actions.Add(action);
        public bool HasAction(string action) => actions.Contains(action);
    }

    public sealed class ComponentName : Java.Lang.Object
    {
        /// <summary>
        /// A null context gives a null package here, while Android throws.
        /// </summary>
        public ComponentName(Context context, Java.Lang.Class cls) { PackageName = context?.PackageName; Class = cls; ClassName = cls.Name; }
        public ComponentName(string package, string className) { PackageName = package; ClassName = className; }
        public string PackageName { get; }
        public string ClassName { get; }
        /// <summary>Stub-only: the class named, when made from a Class.</summary>
        public Java.Lang.Class Class { get; }
        /// <summary>
        /// Unlike Android, the package name is not compared.
        /// </summary>
        public override bool Equals(object obj) => obj is ComponentName other && other.ClassName == ClassName;
        public override int GetHashCode() => ClassName?.GetHashCode() ?? 0;
        public override string ToString() => $"{PackageName}/{ClassName}";
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; }
        public bool Exported { get; set; }
        public string Name { get; set; }
    }
}
