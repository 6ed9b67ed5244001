// Stand-in for Android.OS: Build, Bundle, Environment, PowerManager and the small interfaces (IParcelable, IBinder).
using System.Collections.Generic;
using Android.Runtime;

namespace Android.OS
{
    public interface IParcelable : IJavaObject { }

    public interface IBinder : IJavaObject { }

    public sealed class Bundle : Java.Lang.Object
    {
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();
        public string GetString(string key) => Values.TryGetValue(key, out var value) ? value as string : null;
    }

    public static class Build
    {
        public static readonly string Board = "stub";
        public static readonly string Brand = "VelmeRix";
        public static readonly string Device = "device";
        public static readonly string Display = "stub-1";
        public static readonly string Host = "localhost";
        public static readonly string Id = "STUB";
        public static readonly string Manufacturer = "VelmeRix";
        public static readonly string Model = "Device";
        public static readonly string Product = "device";
        public static readonly string Tags = "release-keys";
        public static readonly string Type = "user";
        public static readonly string User = "build";

        public static class VERSION
        {
            /// <summary>
            /// Fixed at 33 here; Android reports the device's own level.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;
        }
    }

    public enum BuildVersionCodes { Lollipop = 21, N = 24, O = 26, P = 28, Q = 29, R = 30, S = 31, Tiramisu = 33 }

    public static class Environment
    {
        public static readonly string DirectoryDownloads = "Download";

        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
            => new Java.IO.File(System.IO.Path.Combine(Android.App.Application.DataDir, "storage", type));
    }

    public enum ThermalStatus { None = 0, Light = 1, Moderate = 2, Severe = 3, Critical = 4 }

    public class PowerManager : Java.Lang.Object
    {
        /// <summary>
        /// Always None here, whatever the device's thermal state.
        /// </summary>
        public ThermalStatus CurrentThermalStatus => ThermalStatus.None;
    }
}
