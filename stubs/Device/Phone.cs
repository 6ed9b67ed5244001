// Stand-in for the phone: gives the program what Android and MAUI's Android layer would give it.
using System.Reflection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Storage;
using VelmeRix.Maui.Platforms.Android;

namespace Device;

public static class Phone
{
    public const string PackageName = "com.velmerix.ime";
    public const string VersionName = "1.0";

    /// <summary>The manifest's normal permissions: Android grants them at install.</summary>
    static readonly string[] InstallPermissions = [Android.Manifest.Permission.Internet, "android.permission.ACCESS_NETWORK_STATE",
        "android.permission.VIBRATE", "android.permission.RECEIVE_BOOT_COMPLETED"];

    /// <summary>Folder of the app package files (the MAUI raw assets).</summary>
    public static string RawFolder => Path.Combine(AppContext.BaseDirectory, "Raw");

    /// <summary>The main thread's context: awaits on it come back through the main looper, as on Android.</summary>
    public static readonly MainThreadContext MainContext = new();

    /// <summary>Boots the phone on a data folder: the application context, then MAUI's Android services.</summary>
    public static void Start(string dataDir)
    {
        Directory.CreateDirectory(dataDir);
        // The screen: a 1080×2400 phone at 440 dpi (density 2.75), as the keyboard's sizes are taken from it.
        var screen = Android.Content.Res.Resources.System.DisplayMetrics;
        (screen.WidthPixels, screen.HeightPixels, screen.Density, screen.ScaledDensity) = (1080, 2400, 2.75f, 2.75f);
        SetInternal(typeof(FileSystem), "SetCurrent", new PackageFiles());
        SetInternal(typeof(AppInfo), "SetCurrent", new PackageInfo());
        SetInternal(typeof(MainThread), "SetCustomImplementation", (Func<bool>)(() => true),
            (Action<Action>)(action => new Android.OS.Handler(Android.OS.Looper.MainLooper).Post(action)));
        DispatcherProvider.SetCurrent(LooperDispatcher.Provider);
        SetInternal(typeof(Browser), "SetDefault", new ViewIntentBrowser());
        lock (Android.App.Application.GrantedPermissions)
            Android.App.Application.GrantedPermissions.UnionWith(InstallPermissions);
        var application = new MainApplication(IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer);
        Android.App.Application.SetUp(dataDir, PackageName, application);
        _imeSettingFile = Path.Combine(dataDir, "default_input_method");
        SetDefaultInputMethod(File.Exists(_imeSettingFile) && File.ReadAllText(_imeSettingFile) == ImeId);
        application.OnCreate();
    }

    /// <summary>
    /// Runs the main looper until the work a command started is done: nothing due is queued and no
    /// async handler begun on the main thread is still running, or one waits for the user.
    /// </summary>
    public static void Settle(Func<bool> waitsForUser = null)
    {
        var previous = SynchronizationContext.Current;
        SynchronizationContext.SetSynchronizationContext(MainContext);
        try
        {
            var until = DateTime.UtcNow.AddSeconds(60);
            while (true)
            {
                Android.OS.Looper.MainLooper.RunPending();
                if (MainContext.Running == 0 || waitsForUser?.Invoke() == true || DateTime.UtcNow > until)
                    break;
                Thread.Sleep(5);
            }
            Android.OS.Looper.MainLooper.RunPending();
        }
        finally
        {
            SynchronizationContext.SetSynchronizationContext(previous);
        }
    }

    /// <summary>The phone's own keyboard, default on a fresh phone, and VelmeRix's input method as the system names them.</summary>
    internal const string StockImeId = "com.android.inputmethod.latin/.LatinIME", ImeId = PackageName + "/VelmeRix.Android.InputService";
    static string _imeSettingFile;

    /// <summary>
    /// What a person does in the system's keyboard settings: VelmeRix enabled and made the default input method
    /// (Settings.Secure "default_input_method"), or the phone's own keyboard back as default. Kept in the data folder.
    /// </summary>
    public static void SetDefaultInputMethod(bool velmerix)
    {
        lock (Android.Provider.Settings.Secure.Values)
            Android.Provider.Settings.Secure.Values[Android.Provider.Settings.Secure.DefaultInputMethod] = velmerix ? ImeId : StockImeId;
        var enabled = new Android.Views.InputMethods.InputMethodManager().EnabledInputMethodList;
        enabled.Clear();
        enabled.Add(new Android.Views.InputMethods.InputMethodInfo("com.android.inputmethod.latin", ".LatinIME"));
        if (velmerix)
            enabled.Add(new Android.Views.InputMethods.InputMethodInfo(PackageName, "VelmeRix.Android.InputService"));
        File.WriteAllText(_imeSettingFile, velmerix ? ImeId : StockImeId);
    }

    static void SetInternal(Type type, string method, params object[] args) =>
        type.GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic)!.Invoke(null, args);

    /// <summary>Android's main-thread synchronization context; counts the async void handlers still running.</summary>
    public sealed class MainThreadContext : SynchronizationContext
    {
        int _running;
        public int Running => Volatile.Read(ref _running);
        public override void Post(SendOrPostCallback d, object state) =>
            new Android.OS.Handler(Android.OS.Looper.MainLooper).Post(() => d(state));
        public override void OperationStarted() => Interlocked.Increment(ref _running);
        public override void OperationCompleted() => Interlocked.Decrement(ref _running);
    }

    /// <summary>MAUI's dispatcher on Android: work goes to the main looper.</summary>
    sealed class LooperDispatcher : IDispatcher, IDispatcherProvider
    {
        public static readonly LooperDispatcher Provider = new();
        public IDispatcher GetForCurrentThread() => this;
        public bool IsDispatchRequired => false;
        public bool Dispatch(Action action) => new Android.OS.Handler(Android.OS.Looper.MainLooper).Post(action);
        public bool DispatchDelayed(TimeSpan delay, Action action) =>
            new Android.OS.Handler(Android.OS.Looper.MainLooper).PostDelayed(action, (long)delay.TotalMilliseconds);
        public IDispatcherTimer CreateTimer() => throw new NotSupportedException("no dispatcher timers on the phone stand-in");
    }

    /// <summary>MAUI's browser on Android: the link goes to Android as an ACTION_VIEW intent.</summary>
    class ViewIntentBrowser : IBrowser
    {
        public Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options)
        {
            var intent = new Android.Content.Intent(Android.Content.Intent.ActionView, Android.Net.Uri.Parse(uri.AbsoluteUri));
            intent.SetFlags(Android.Content.ActivityFlags.NewTask);
            Android.App.Application.Context.StartActivity(intent);
            return Task.FromResult(true);
        }
    }

    class PackageFiles : IFileSystem
    {
        public string CacheDirectory => Android.App.Application.Context.GetExternalFilesDir("cache").AbsolutePath;
        public string AppDataDirectory => Android.App.Application.Context.GetExternalFilesDir("").AbsolutePath;
        public Task<Stream> OpenAppPackageFileAsync(string filename) =>
            Task.FromResult<Stream>(File.OpenRead(Path.Combine(RawFolder, filename)));
        public Task<bool> AppPackageFileExistsAsync(string filename) =>
            Task.FromResult(File.Exists(Path.Combine(RawFolder, filename)));
    }

    class PackageInfo : IAppInfo
    {
        public string PackageName => Phone.PackageName;
        public string Name => "VelmeRix";
        public string VersionString => VersionName;
        public Version Version => new(VersionName);
        public string BuildString => "1";
        public void ShowSettingsUI() { }
        public AppTheme RequestedTheme => Microsoft.Maui.Controls.Application.Current?.UserAppTheme ?? AppTheme.Light;
        public AppPackagingModel PackagingModel => AppPackagingModel.Packaged;
        public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;
    }
}
