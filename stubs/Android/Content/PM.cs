// Stand-in for Android.Content.PM: PackageManager keeping component states, permissions and manifest enums.
using System;
using System.Collections.Generic;

namespace Android.Content.PM
{
    public class PackageManager : Java.Lang.Object
    {
        internal static readonly PackageManager Instance = new PackageManager();
        private readonly Dictionary<ComponentName, ComponentEnabledState> states = new Dictionary<ComponentName, ComponentEnabledState>();

        public ComponentEnabledState GetComponentEnabledSetting(ComponentName componentName)
        {
            lock (states) return states.TryGetValue(componentName, out var state) ? state : ComponentEnabledState.Default;
        }

        public void SetComponentEnabledSetting(ComponentName componentName, ComponentEnabledState newState, ComponentEnableOption flags)
        {
            // Flags are ignored here; on Android, leaving out DontKillApp kills the app.
            lock (states) states[componentName] = newState;
        }
    }

    public class PackageInfo : Java.Lang.Object
    {
    }

    public class ApplicationInfo : Java.Lang.Object
    {
        // The one app's user id; Android.Systems.Os.Stat gives files this owner.
        internal const int AppUid = 10123;
        public int Uid { get; set; } = AppUid;
    }

    public enum ComponentEnabledState { Default = 0, Enabled = 1, Disabled = 2 }

    [Flags]
    public enum ComponentEnableOption { DontKillApp = 1 }

    public enum Permission { Denied = -1, Granted = 0 }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 128,
        ScreenLayout = 256,
        UiMode = 512,
        ScreenSize = 1024,
        SmallestScreenSize = 2048,
        Density = 4096,
    }

    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1 }
}
