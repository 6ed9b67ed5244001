// Stand-in for Android.Provider: Settings answered from values the device sets, and DocumentsContract names.
using System.Collections.Generic;
using Android.Content;

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionInputMethodSettings = "android.settings.INPUT_METHOD_SETTINGS";
        public const string ActionManageOverlayPermission = "android.settings.action.MANAGE_OVERLAY_PERMISSION";

        /// <summary>Stub-only: whether the app may draw over other apps (the device grants it).</summary>
        public static bool OverlayAllowed { get; set; }

        public static bool CanDrawOverlays(Context context) => OverlayAllowed;

        public static class Secure
        {
            public const string DefaultInputMethod = "default_input_method";

            /// <summary>Stub-only: the secure settings, e.g. "default_input_method" = "package/class".</summary>
            public static readonly Dictionary<string, string> Values = new Dictionary<string, string>();

            public static string GetString(ContentResolver resolver, string name)
            {
                lock (Values) return Values.TryGetValue(name, out var value) ? value : null;
            }
        }
    }

    public static class DocumentsContract
    {
        public const string ExtraInitialUri = "android.provider.extra.INITIAL_URI";
    }
}
