// Stand-in for Android.Content.Res: the device's resources and configuration (orientation, keyboard, night mode).
namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        public static Resources System { get; } = new Resources();
        public Configuration Configuration { get; } = new Configuration();
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();
    }

    public class Configuration : Java.Lang.Object
    {
        public Orientation Orientation { get; set; } = Orientation.Portrait;
        public KeyboardType Keyboard { get; set; } = KeyboardType.NoKeys;
        public bool IsNightModeActive { get; set; }
    }

    public enum Orientation { Undefined = 0, Portrait = 1, Landscape = 2 }

    public enum KeyboardType { Undefined = 0, NoKeys = 1, Qwerty = 2, Twelvekey = 3 }
}
