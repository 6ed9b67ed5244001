// Stand-in for the phone: gives the program what Android and MAUI's Android layer would give it.
using System.Reflection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;
using VelmeRix.Maui.Platforms.Android;

namespace Device;

public static class Phone
{
    public const string PackageName = "com.velmerix.ime";
    public const string VersionName = "1.0";

    /// <summary>Folder of the app package files (the MAUI raw assets).</summary>
    public static string RawFolder => Path.Combine(AppContext.BaseDirectory, "Raw");

    /// <summary>Boots the phone on a data folder: the application context, then MAUI's Android services.</summary>
    public static void Start(string dataDir)
    {
        Directory.CreateDirectory(dataDir);
        SetInternal(typeof(FileSystem), "SetCurrent", new PackageFiles());
        SetInternal(typeof(AppInfo), "SetCurrent", new PackageInfo());
        SetInternal(typeof(MainThread), "SetCustomImplementation", (Func<bool>)(() => true),
            (Action<Action>)(action => new Android.OS.Handler(Android.OS.Looper.MainLooper).Post(action)));
        var application = new MainApplication(IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer);
        Android.App.Application.SetUp(dataDir, PackageName, application);
        application.OnCreate();
    }

    static void SetInternal(Type type, string method, params object[] args) =>
        type.GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic)!.Invoke(null, args);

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
