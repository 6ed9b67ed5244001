// Stand-in for Android.App: Application (set up by the device on its data folder), Activity, Service, Dialog and managers.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace Android.App
{
    public class Application : ContextWrapper
    {
        internal static string DataDir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "android-data");
        internal static string PackageNameValue = "";

        public Application() { }
        protected Application(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) { }

        public static Context Context { get; private set; }

        /// <summary>Stub-only: the device makes the application context on its data folder (the app's own Application subclass, or a plain one).</summary>
        public static void SetUp(string dataDir, string packageName, Application application = null)
        {
            DataDir = dataDir;
            PackageNameValue = packageName;
            System.IO.Directory.CreateDirectory(dataDir);
            Context = application ?? new Application();
            // A phone booted again runs none of the receivers, observers or main-thread work an earlier run left,
            // and shows none of its windows.
            lock (receivers) receivers.Clear();
            Android.OS.Looper.MainLooper.Clear();
            lock (ContentResolver.Instance.observers) ContentResolver.Instance.observers.Clear();
            foreach (var popup in new System.Collections.Generic.List<Android.Widget.PopupWindow>(Android.Widget.PopupWindow.Showing))
                popup.Dismiss();
        }

        public virtual void OnCreate() { }

        /// <summary>Stub-only: the permissions the device grants (CheckSelfPermission answers from it).</summary>
        public static readonly HashSet<string> GrantedPermissions = new HashSet<string>();

        /// <summary>Stub-only: StartActivity / StartActivityForResult / SendBroadcast (kind, sender, intent, request code or -1).</summary>
        public static event Action<string, Context, Intent, int> IntentSent;

        /// <summary>Stub-only: Activity.RequestPermissions (activity, permissions, request code); the device answers through OnRequestPermissionsResult.</summary>
        public static event Action<Activity, string[], int> PermissionsRequested;

        internal static void RaiseIntentSent(string kind, Context sender, Intent intent, int requestCode) => IntentSent?.Invoke(kind, sender, intent, requestCode);
        internal static void RaisePermissionsRequested(Activity activity, string[] permissions, int requestCode) => PermissionsRequested?.Invoke(activity, permissions, requestCode);
    }

    public class Activity : ContextWrapper
    {
        public Application Application => (Application)Application.Context;
        public virtual Android.Views.Window Window { get; set; }
        /// <summary>Stub-only: set by Finish().</summary>
        public bool IsFinishing { get; private set; }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }

        /// <summary>Stub-only: the device creates the activity the way Android does.</summary>
        public void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);
        /// <summary>Stub-only: the device answers a StartActivityForResult.</summary>
        public void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);

        public virtual void StartActivityForResult(Intent intent, int requestCode) => Application.RaiseIntentSent("StartActivityForResult", this, intent, requestCode);
        public void RequestPermissions(string[] permissions, int requestCode) => Application.RaisePermissionsRequested(this, permissions, requestCode);
        public virtual bool ShouldShowRequestPermissionRationale(string permission) => false;
        public virtual void Finish() => IsFinishing = true;
    }

    public abstract class Service : ContextWrapper
    {
        public virtual void OnCreate() { }
        public virtual void OnDestroy() { }
        public void StopSelf() { }
    }

    public class Dialog : Java.Lang.Object
    {
        public virtual Android.Views.Window Window { get; set; }
    }

    public enum Result { Canceled = 0, FirstUser = 1, Ok = -1 }

    public class ActivityManager : Java.Lang.Object
    {
        public void GetMemoryInfo(MemoryInfo outInfo) { }

        public class MemoryInfo : Java.Lang.Object
        {
            public bool LowMemory { get; set; }
        }
    }

    public enum UiNightMode { Auto = 0, No = 1, Yes = 2 }

    public class UiModeManager : Java.Lang.Object
    {
        public UiNightMode NightMode { get; set; } = UiNightMode.No;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public ConfigChanges ConfigurationChanges { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public bool Exported { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public bool ResizeableActivity { get; set; }
        public string Label { get; set; }
        public string Name { get; set; }
        public string Theme { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public string Name { get; set; }
    }
}
