/*
 * Static app-wide state shared across pages and activities; Messages starts as an empty list, and
 * every other property is null or default until something assigns it.
 */
using AndroidX.Activity.Result;
using AndroidX.AppCompat.App;
using VelmeRix.Core.Helpers;

namespace VelmeRix.Maui;

public class GlobalContext
{
    public static List<Message.Content> Messages { get; set; } = new List<Message.Content>();
    public static AppCompatActivity CurrentActivity { get; set; }
    public static Android.Content.PM.ComponentEnabledState OriginState { get; set; }
    public static bool BlockReloadKeyboard { get; set; }

    // 全局服务
    public static InputService InputService { get; set; }
    public static ActivityResultLauncher OpenTreeLauncher { get; set; }

}
