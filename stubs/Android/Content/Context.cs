// Stand-in for Android.Content.Context: the application's context on the device's data folder.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;

namespace Android.Content
{
    public abstract partial class Context : Java.Lang.Object
    {
        public const string ActivityService = "activity";
        public const string ClipboardService = "clipboard";
        public const string ConnectivityService = "connectivity";
        public const string InputMethodService = "input_method";
        public const string PowerService = "power";
        public const string UiModeService = "uimode";
        public const string VibratorService = "vibrator";

        private static readonly Dictionary<string, object> services = new Dictionary<string, object>();
        internal static readonly List<(BroadcastReceiver Receiver, IntentFilter Filter)> receivers = new List<(BroadcastReceiver, IntentFilter)>();
        private static readonly Dictionary<string, SharedPreferences> preferences = new Dictionary<string, SharedPreferences>();

        /// <summary>Stub-only: puts (or replaces) the service GetSystemService(name) returns.</summary>
        public static void RegisterSystemService(string name, object service)
        {
            lock (services) services[name] = service;
        }

        public virtual string PackageName => Application.PackageNameValue;
        public virtual Context ApplicationContext => Application.Context;
        public virtual ApplicationInfo ApplicationInfo { get; } = new ApplicationInfo();
        public virtual ContentResolver ContentResolver => ContentResolver.Instance;
        public virtual PackageManager PackageManager => PackageManager.Instance;
        public virtual Resources Resources => Resources.System;

        public virtual Java.IO.File GetExternalFilesDir(string type)
        {
            var dir = System.IO.Path.Combine(Application.DataDir, "files-external", type ?? "");
            System.IO.Directory.CreateDirectory(dir);
            return new Java.IO.File(dir);
        }

        public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
        {
            lock (preferences)
            {
                if (!preferences.TryGetValue(name, out var prefs))
                    preferences[name] = prefs = new SharedPreferences(System.IO.Path.Combine(Application.DataDir, "shared_prefs", name + ".json"));
                return prefs;
            }
        }

        public virtual Java.Lang.Object GetSystemService(string name)
        {
            lock (services)
            {
                if (!services.TryGetValue(name, out var service))
                {
                    service = name switch
                    {
                        ClipboardService => new ClipboardManager(),
                        ConnectivityService => new Android.Net.ConnectivityManager(),
                        ActivityService => new ActivityManager(),
                        PowerService => new Android.OS.PowerManager(),
                        UiModeService => new UiModeManager(),
                        VibratorService => new Android.OS.Vibrator(),
                        // The views half defines InputMethodManager; made here without naming it.
                        InputMethodService => Type.GetType("Android.Views.InputMethods.InputMethodManager") is Type t ? Activator.CreateInstance(t, true) : null,
                        _ => null,
                    };
                    if (service != null) services[name] = service;
                }
                return service as Java.Lang.Object;
            }
        }

        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (receivers) receivers.Add((receiver, filter));
            // Always null here, even where Android would return a matching sticky broadcast.
            return null;
        }

        public virtual void UnregisterReceiver(BroadcastReceiver receiver)
        {
            lock (receivers) receivers.RemoveAll(r => r.Receiver == receiver);
        }

        /// <summary>Delivers on the main thread to the registered receivers whose filter has the action, or to the named receiver class.</summary>
        public virtual void SendBroadcast(Intent intent)
        {
            Application.RaiseIntentSent("SendBroadcast", this, intent, -1);
            List<BroadcastReceiver> targets;
            lock (receivers)
                targets = receivers.FindAll(r => intent.Component != null
                        ? r.Receiver.GetType() == intent.Component.Class.Type
                        : r.Filter.HasAction(intent.Action))
                    .ConvertAll(r => r.Receiver);
            // A receiver named by class and not registered at run time is one the manifest declares.
            if (targets.Count == 0 && intent.Component?.Class.Type != null && typeof(BroadcastReceiver).IsAssignableFrom(intent.Component.Class.Type))
                targets.Add((BroadcastReceiver)Activator.CreateInstance(intent.Component.Class.Type));
            foreach (var receiver in targets)
                new Android.OS.Handler(Android.OS.Looper.MainLooper).Post(() => receiver.OnReceive(this, intent));
        }

        /// <summary>
        /// Only reported here; nothing is started as Android would.
        /// </summary>
        public virtual void StartActivity(Intent intent) => Application.RaiseIntentSent("StartActivity", this, intent, -1);

        public virtual Permission CheckSelfPermission(string permission)
        {
            lock (Application.GrantedPermissions)
                return Application.GrantedPermissions.Contains(permission) ? Permission.Granted : Permission.Denied;
        }

        /// <summary>
        /// Does nothing here, while Android grants the package access to the URI.
        /// </summary>
        public virtual void GrantUriPermission(string toPackage, Android.Net.Uri uri, ActivityFlags modeFlags) { }
    }

    public class ContextWrapper : Context
    {
        public ContextWrapper() { }
        public ContextWrapper(Context baseContext) { }
    }

    public enum FileCreationMode { Private = 0, Append = 32768 }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 1,
        GrantWriteUriPermission = 2,
        NewTask = 268435456,
    }
}
