/*
 * Runs the main settings page of an Android input method. On load it reads key=value options from
 * a packaged config.ini, checks whether this app's input method is enabled and is the system
 * default, and loads the core configuration. Buttons open the system input-method settings or
 * picker, push modal setting pages, reload the configuration, or reset it: the data directory is
 * backed up or cleared, then a packaged tar archive is unpacked. Fields set by ReadLocalConfig
 * steer the reset and the extraction, so it runs before them.
 */
using CommunityToolkit.Maui.Alerts;
using System.Collections.Immutable;
using System.IO.Compression;
using System.Text;
using Android.Content;
using Android.Provider;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using AndroidX.AppCompat.App;
using CommunityToolkit.Maui.Core;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Platform;
using Microsoft.Maui.Storage;
using VelmeRix.Core;
using VelmeRix.Core.Utilities;
using VelmeRix.Core.Utilities.Http;
using VelmeRix.Maui.Pages;
using VelmeRix.Maui.Utilities;
using SharpCompress.Archives.Tar;
using SharpCompress.Common;
using SharpCompress.Readers;
using SharpCompress.Readers.Tar;
using SharpCompress.Writers;
using Application = Microsoft.Maui.Controls.Application;
using CheckBox = Android.Widget.CheckBox;
using Environment = System.Environment;
using Settings = Microsoft.Maui.Storage.Preferences;

namespace VelmeRix.Maui;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class MainPage : ContentPage
{
    /// <summary>
    /// Static so the static ExtractFromStream can read it. Holds the file names from pz_white_list,
    /// split on ';'. It stays null when the key is absent, and then no file is protected. Names are
    /// compared against bare file names, never against paths.
    /// </summary>
    static string[] _pz_white_list;
    /// <summary>
    /// When true, a reset does not move the data directory to a "-bak" backup, so the archive is
    /// unpacked over the existing contents.
    /// </summary>
    bool _pz_always_extract = false;
    /// <summary>
    /// Only ever set to true here. After one check finds the input method enabled, it stays true
    /// for the life of the page.
    /// </summary>
    private bool hasEnableInputMethod = false;
    /// <summary>
    /// Set by NotifyUser before its first await, so a handler that calls NotifyUser and then reads
    /// this field sees the fresh value.
    /// </summary>
    private bool _isDefaultIm = false;
    /// <summary>
    /// Taken from sy_detail. It decides whether CheckEnv writes status text into the enable cell's
    /// Detail.
    /// </summary>
    private bool _showDetail = false;
    /// <summary>
    /// When true, a reset deletes the files under BASE_PATH, except whitelisted names, before
    /// extracting.
    /// </summary>
    private bool _pz_extract_delete = false;
    /// <summary>
    /// Name of the packaged archive asset. The pz_zip_name key can override it.
    /// </summary>
    private string _pz_zip_name = "velmerix.tar";
    public MainPage()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Order matters: the logger is set first, then ReadLocalConfig sets BASE_PATH from pz_path
    /// before LoadConfig uses it. Any exception in these steps ends initialisation and shows its
    /// message in a toast.
    /// </summary>
    private void MainPage_OnLoaded(object sender, EventArgs e)
    {
        try
        {
            ConfigManager.Logger = new AndroidLogger();
            ReadLocalConfig();
            CheckEnv();
            ConfigManager.Current.LoadConfig("", true, "", false);
            NotifyUser();
            // The 10-second recheck catches an input method the user enables meanwhile. It waits
            // on a pool thread, then runs CheckEnv on the main thread because CheckEnv may change
            // a cell.
            Task.Run(async () =>
            {
                await Task.Delay(10000);
                MainThread.BeginInvokeOnMainThread(CheckEnv);
            });
        }
        catch (Exception exception)
        {
            Toast.Make("初始化出现异常!\r\n原因为:" + exception.Message).Show();
        }
    }

    /// <summary>
    /// The secure setting default_input_method holds a component name of the form "package/class".
    /// Only the package part is compared, ignoring case, so "com.example.ime/.Svc" matches package
    /// com.example.ime. A null or empty setting falls to the else branch and counts as default.
    /// </summary>
    public async void NotifyUser()
    {
        var defaultValue = Android.Provider.Settings.Secure.GetString(global::Android.App.Application.Context.ContentResolver, "default_input_method");

        if (!string.IsNullOrEmpty(defaultValue) && defaultValue.Split('/')[0].ToLower() != AppInfo.Current.PackageName.ToLower())
        {
            _isDefaultIm = false;
            await Toast.Make("当前不是默认输入法!\n请启用并切换输入法!", ToastDuration.Short, 16).Show();
        }
        else
        {
            _isDefaultIm = true;
        }
    }
    public void CheckEnv()
    {
        try
        {
            // Each enabled entry's Id has the same "package/class" form. A null Id gives null and
            // never matches.
            var inputMethodManager = global::Android.App.Application.Context.GetSystemService(Context.InputMethodService).JavaCast<InputMethodManager>();
            foreach (var inputMethodInfo in inputMethodManager.EnabledInputMethodList)
            {
                if (inputMethodInfo.Id?.Split('/')[0].ToLower() == AppInfo.Current.PackageName.ToLower())
                {
                    hasEnableInputMethod = true;
                    break;
                }
            }

            // Status text is written only when details are shown. With sy_detail=0 the cell stays
            // blank.
            if (hasEnableInputMethod)
            {
                if (_showDetail)
                {
                    TxtEnableInputMethod.Detail = "已启用";
                }
            }
            else
            {
                if (_showDetail)
                {
                    TxtEnableInputMethod.Detail = "未启用，点击按钮启用输入法";
                }
            }
        }
        catch (Exception e)
        {
        }
    }

    /// <summary>
    /// Reads config.ini line by line, skipping blank lines and lines that start with '#'. Each
    /// recognised key takes effect at once, so a later line for the same key overrides an earlier
    /// one. If a recognised key has no '=', arr[1] throws, the catch ends reading, and later lines
    /// are not applied.
    /// </summary>
    private void ReadLocalConfig()
    {
        try
        {
            // Blocks on the async open with .Result, because this method is synchronous.
            var fileStream = FileSystem.OpenAppPackageFileAsync("config.ini");
            using (StreamReader sr = new StreamReader(fileStream.Result))
            {
                while (!sr.EndOfStream)
                {
                    string str = sr.ReadLine();
                    if (!string.IsNullOrEmpty(str)&&!str.StartsWith("#"))
                    {
                        // Splits on every '=', so "pz_zip_name=a=b.tar" gives arr[1] = "a".
                        var arr = str.Split('=');
                        if (arr[0] == "pz_path")
                        {
                            // pz_path names a folder under the app's external files directory. Its
                            // absolute path becomes the shared BASE_PATH used by reset, extraction
                            // and the explorer.
                            ConfigManager.BASE_PATH = global::Android.App.Application.Context.GetExternalFilesDir(arr[1]).AbsolutePath;
                        }

                        if (arr[0] == "pz_zip_name")
                        {
                            _pz_zip_name = arr[1];
                        }

                        if (arr[0] == "pz_always_extract")
                        {
                            _pz_always_extract = arr[1] == "1";
                        }
                        if (arr[0] == "pz_extract_delete")
                        {
                            _pz_extract_delete = arr[1] == "1";
                        }
                        if (arr[0] == "pz_white_list")
                        {
                            // For example, "user.dict;custom.txt" gives two names, and files with
                            // either name are kept during a reset.
                            _pz_white_list = arr[1].Split(';');
                        }
                        // Only the value "0" clears the four section titles. Any other value
                        // leaves them as they are.
                        if(arr[0] == "sy_section_title" && arr[1] == "0")
                        {
                            SectionMain.Title = string.Empty;
                            SectionReload.Title = string.Empty;
                            SectionSetting.Title = string.Empty;
                            SectionOther.Title = string.Empty;
                        }
                        if(arr[0] == "sy_detail")
                        {
                            if (arr[1] == "0")
                            {
                                _showDetail = false;
                                // With detail text removed, every row is a single line, so uneven
                                // rows are turned off and a fixed height is used.
                                MainView.HasUnevenRows = false;
                                MainView.RowHeight = 42;
                                // A snapshot of the section's cells. Only ImageCell entries carry
                                // a Detail to clear.
                                foreach (var info in SectionMain.ToImmutableList())
                                {
                                    if (info is ImageCell cell)
                                    {
                                        cell.Detail = string.Empty;
                                    }
                                }
                                // This cell lives in SectionReload, which no loop covers, so it is
                                // cleared by name.
                                TxtReloadSetting.Detail = string.Empty;
                                foreach (var info in SectionSetting.ToImmutableList())
                                {
                                    if (info is ImageCell cell)
                                    {
                                        cell.Detail = string.Empty;
                                    }
                                }
                                foreach (var info in SectionOther.ToImmutableList())
                                {
                                    if (info is ImageCell cell)
                                    {
                                        cell.Detail = string.Empty;
                                    }
                                }
                                // Forces a new layout so the rows are measured again without
                                // detail text.
                                ForceLayout();
                            }
                            else
                            {
                                _showDetail = true;
                            }
                        }
                    }
                }

            }
        }
        catch (Exception e)
        {
            // Settings applied before the failing line stay in effect.
            return;
        }
    }

    /// <summary>
    /// Starting an activity from the application context needs the NewTask flag. CheckEnv runs
    /// again 5 seconds later to pick up a change made in the settings screen.
    /// </summary>
    private void SetInputMethod_Clicked(object sender, EventArgs e)
        {
            var intent = new Intent();
            intent.SetFlags(ActivityFlags.NewTask);
            intent.SetAction(Android.Provider.Settings.ActionInputMethodSettings);
            global::Android.App.Application.Context.StartActivity(intent);
            Task.Run(async () =>
            {
                await Task.Delay(5000);
                MainThread.BeginInvokeOnMainThread(CheckEnv);
            });
        }

        /// <summary>
        /// Shows the system picker for switching the default input method. _isDefaultIm is
        /// refreshed only when a later handler calls NotifyUser.
        /// </summary>
        private void SetKeyboard_Clicked(object sender, EventArgs e)
        {
            var inputMethodManager = global::Android.App.Application.Context.GetSystemService(Context.InputMethodService).JavaCast<InputMethodManager>();
            inputMethodManager.ShowInputMethodPicker();
        }


        /// <summary>
        /// Back closes the top modal page first and returns true to consume the press. With no
        /// modal pages it returns false, and the default back handling applies.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (Navigation.ModalStack.Count > 0)
            {
                Navigation.PopModalAsync();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Every Go* handler refreshes the default-input-method status, then pushes the target page
        /// wrapped in a NavigationPage as a modal. It skips the push when Shell's current page is
        /// already of that type. A failure is logged and shown in a toast.
        /// </summary>
        private async void GoBase_OnClicked(object sender, EventArgs e)
        {
            NotifyUser();
            try
            {
                if (Shell.Current.CurrentPage.GetType() != typeof(VelmeRix.Maui.Pages.BaseSettingPage))
                {
                    var page = new NavigationPage(new VelmeRix.Maui.Pages.BaseSettingPage());
                    await Navigation.PushModalAsync(page);
                }
            }
            catch (Exception exception)
            {
                ConfigManager.Logger?.Log("跳转异常:" + exception);
                Toast.Make("跳转出现异常，重启程序重试").Show();
            }
        }
        /// <summary>
        /// Skin settings open only when this app is the default input method. Otherwise a toast is
        /// shown and nothing is pushed.
        /// </summary>
        private async void GoSkin_OnClicked(object sender, EventArgs e)
        {
            NotifyUser();
            if (!_isDefaultIm)
            {
                Toast.Make("不是默认 输入法，无法进入设置").Show();
                return;
            }
            try
            {
                if (Shell.Current.CurrentPage.GetType() != typeof(VelmeRix.Maui.Pages.SkinSettingPage))
                {
                    var page = new NavigationPage(new VelmeRix.Maui.Pages.SkinSettingPage());
                    await Navigation.PushModalAsync(page);
                }
            }
            catch (Exception exception)
            {
                ConfigManager.Logger?.Log("跳转异常:" + exception);
                Toast.Make("跳转出现异常，重启程序重试").Show();
            }
        }
        private async void GoSync_OnClicked(object sender, EventArgs e)
        {
            NotifyUser();
            try
            {
                if (Shell.Current.CurrentPage.GetType() != typeof(VelmeRix.Maui.Pages.SyncSettingPage))
                {
                    var page = new NavigationPage(new VelmeRix.Maui.Pages.SyncSettingPage());
                    await Navigation.PushModalAsync(page);
                }
            }
            catch (Exception exception)
            {
                ConfigManager.Logger?.Log("跳转异常:" + exception);
                Toast.Make("跳转出现异常，重启程序重试").Show();
            }
        }

        private async void GoAbout_OnClicked(object sender, EventArgs e)
        {
            NotifyUser();
            try
            {
                if (Shell.Current.CurrentPage.GetType() != typeof(VelmeRix.Maui.Pages.AboutPage))
                {
                    var page = new NavigationPage(new VelmeRix.Maui.Pages.AboutPage());
                    await Navigation.PushModalAsync(page);
                }
            }
            catch (Exception exception)
            {
                ConfigManager.Logger?.Log("跳转异常:" + exception);
                Toast.Make("跳转出现异常，重启程序重试").Show();
            }
        }

        /// <summary>
        /// Asks for confirmation before reloading. The success toast appears only when LoadConfig
        /// returns without throwing.
        /// </summary>
        private async void ReloadSetting_Clicked(object sender, EventArgs e)
        {
            NotifyUser();

            bool confirm = await DisplayAlert("是否重载?", "是否需要重载输入法配置?", "是", "否");
            if (confirm)
            {
                try
                {
                    ConfigManager.Current.LoadConfig("", true, "", true);
                }
                catch (Exception exception)
                {
                    Toast.Make("重载输入法配置失败!").Show();
                    return;
                }

                Toast.Make("重载输入法配置成功!").Show();
            }
        }
        /// <summary>
        /// Reset order: read config.ini again, back up or clear BASE_PATH, unpack the archive,
        /// reload the configuration. All file work runs off the UI thread, and any failure shows
        /// the failure toast.
        /// </summary>
        private async void OverwriteSetting_Clicked(object sender, EventArgs e)
        {
            NotifyUser();
            try
            {
                bool confirm = await DisplayAlert("是否初始化输入法?", "是否初始化输入法为最新状态?", "是", "否");
                if (confirm)
                {
                    // Read again so that BASE_PATH, the switches and the whitelist are current
                    // before any directory is touched.
                    ReadLocalConfig();
                    await Task.Run(() =>
                    {
                        // An old "-bak" is removed first because Directory.Move throws when the
                        // destination exists. After the move BASE_PATH no longer exists, so the
                        // delete step below has effect only when always-extract is on.
                        if (!_pz_always_extract && Directory.Exists(ConfigManager.BASE_PATH))
                        {
                            if (Directory.Exists(ConfigManager.BASE_PATH + "-bak"))
                            {
                                Directory.Delete(ConfigManager.BASE_PATH + "-bak", true);
                            }

                            Directory.Move(ConfigManager.BASE_PATH, ConfigManager.BASE_PATH + "-bak");
                        }

                        // Deletes files only; directories stay. With a null whitelist every file
                        // is removed.
                        if (_pz_extract_delete && Directory.Exists(ConfigManager.BASE_PATH))
                        {
                            var files = Directory.GetFiles(ConfigManager.BASE_PATH, "*.*", SearchOption.AllDirectories);
                            foreach (var s in files)
                            {
                                if(_pz_white_list == null || !_pz_white_list.Contains(Path.GetFileName(s)))
                                    File.Delete(s);
                            }
                        }
                        // A blocking wait is used inside Task.Run so extraction stays off the UI
                        // thread and its exceptions reach the catch below.
                        ExtractSettings().GetAwaiter().GetResult();
                        ConfigManager.Current.LoadConfig("", true, "", true);
                    });

                    await Toast.Make("配置已解压!").Show();
                }
            }
            catch (Exception exception)
            {
                await Toast.Make("配置解压失败!").Show();
            }
        }
        /// <summary>
        /// Creates BASE_PATH, then copies the whole archive asset into memory and hands the buffer
        /// to ExtractFromStream.
        /// </summary>
        private async Task ExtractSettings()
        {
            Directory.CreateDirectory(ConfigManager.BASE_PATH);
            ConfigManager.Logger?.Log("解压文件:" + _pz_zip_name);
            // 打开资源文件流
           
            using var stream = await FileSystem.OpenAppPackageFileAsync(_pz_zip_name);
            MemoryStream ms = new MemoryStream();
            await stream.CopyToAsync(ms);
            // 释放资源流
            await  stream.DisposeAsync();
    
            // 将压缩文件解压到指定目录
            ExtractFromStream(ms);
            await ms.DisposeAsync();
        }

        /// <summary>
        /// Extracts to the root of the external files directory, not to BASE_PATH, so each entry's
        /// key supplies its own relative path. For example, entry "data/a.txt" lands at
        /// root/data/a.txt. Directory entries are skipped, because ExtractFullPath creates the
        /// parent folders.
        /// </summary>
        private static void ExtractFromStream(MemoryStream ms)
        {
            string extractTo = string.Empty;
            extractTo = global::Android.App.Application.Context.GetExternalFilesDir("").AbsolutePath;
            try
            {
                ReaderOptions ro = new ReaderOptions() ;
                // Entry names are decoded with Encoding.Default.
                ro.ArchiveEncoding.Default = Encoding.Default;
                var archive = TarArchive.Open(ms,ro);

                var extractionOptions = new ExtractionOptions()
                {
                    Overwrite = true,
                    ExtractFullPath = true
                };
                // 解压所有文件到指定的目标路径
                var reader = archive.ExtractAllEntries();
                while (reader.MoveToNextEntry())
                {
                    if (!reader.Entry.IsDirectory)
                    {
                        string fullPath = Path.Combine(extractTo, reader.Entry.Key);
                        // A whitelisted file is written only when it does not exist yet. With
                        // "user.dict" whitelisted, an existing user.dict survives a reset
                        // untouched.
                        if (_pz_white_list != null && _pz_white_list.Contains(Path.GetFileName(fullPath)))
                        {
                            if (!File.Exists(fullPath))
                            {
                                reader.WriteEntryToDirectory(extractTo, extractionOptions);
                            }
                        }
                        else
                        {
                            // Any other existing file is deleted before the entry is written
                            // again.
                            if (File.Exists(fullPath))
                                File.Delete(fullPath);
                            reader.WriteEntryToDirectory(extractTo, extractionOptions);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Rethrows so the failure reaches the reset handler's catch.
                throw;
            }
        }

        /// <summary>
        /// Navigates to the Shell route "explorer" and passes BASE_PATH as the path query value.
        /// </summary>
        private async void OpenFileExplorer()
        {
            await Shell.Current.GoToAsync("explorer?path=" + ConfigManager.BASE_PATH);
        }

        /// <summary>
        /// Starts a GET request and returns without waiting for it.
        /// </summary>
        private void RequestNetworkPermission()
        {
            var hc = new HttpClient();
            hc.GetStringAsync("https://www.baidu.com");
        }

        /// <summary>
        /// Cancelling returns "取消", and dismissing the sheet may give null. Both fall to default,
        /// so the theme is kept, but the night mode below is still applied again from the current
        /// value.
        /// </summary>
        private async void ThemeChanged_OnClicked(object sender, EventArgs e)
        {
            string action = await DisplayActionSheet("请选择主题", "取消", null, "亮色主题", "暗色主题", "跟随系统");
            switch (action)
            {
                case "亮色主题":
                    Application.Current.UserAppTheme = AppTheme.Light;
                    break;
                case "暗色主题":
                    Application.Current.UserAppTheme = AppTheme.Dark;
                    break;
                case "跟随系统":
                    Application.Current.UserAppTheme = AppTheme.Unspecified;
                    break;
                default:
                    break;
            }
           // Maps the MAUI theme to the AppCompat night mode. Unspecified, and any other value,
           // means following the system.
           int theme= Application.Current.UserAppTheme switch
            {
                AppTheme.Light => AppCompatDelegate.ModeNightNo, // 设置为亮主题
                AppTheme.Dark => AppCompatDelegate.ModeNightYes, // 设置为暗主题
              _=>  AppCompatDelegate.ModeNightFollowSystem //跟随
            };
           
            // 应用用户切换后的夜间模式
            AndroidX.AppCompat.App.AppCompatDelegate.DefaultNightMode = theme;
            // Recolours the status and navigation bars with MainView's background. When there is
            // no current activity, both calls are skipped.
            global::Android.App.Activity activity = GlobalContext.CurrentActivity;
            activity?.Window.SetStatusBarColor(MainView.BackgroundColor.ToPlatform());
            activity?.Window.SetNavigationBarColor(MainView.BackgroundColor.ToPlatform());
            this.UpdateChildrenLayout();
            this.ForceLayout();
        }

        /// <summary>
        /// Subscribed handler with no work to do on unload.
        /// </summary>
        private void MainPage_OnUnloaded(object sender, EventArgs e)
        {

        }
    }
