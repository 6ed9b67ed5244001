/*
 * Lets the user choose a keyboard skin (.xpa files) and a colour scheme (.xp files) from the skins
 * folder under ConfigManager.BASE_PATH, shows preview images for the active skin, and edits
 * keyboard padding, height scale and landscape values. On load it fills both pickers, preselects
 * the entries matching ConfigManager.ActiveSkinName and ActiveColorScheme, and only afterwards
 * attaches the selection handlers. A picker change writes the choice to the config INI through
 * SetBaseValue, updates ConfigManager and calls KeyboardLoader.LoadKeyboards. Each numeric setting
 * is prompted for, stored on ConfigManager.Current, saved with UtilTools.SetImeValue and shown
 * again through LoadConfigVal.
 */
using System.Globalization;
using VelmeRix.Maui.Common;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace VelmeRix.Maui.Pages;

public partial class SkinSettingPage : ContentPage
{
    #region 初始化和构造
    public SkinSettingPage()
    {
        InitializeComponent();

        Title = "皮肤设置";
        NavigationPage.SetHasBackButton(this, true);
    }

    private void SkinSettingPage_OnLoaded(object? sender, EventArgs e)
    {
        try
        {
            LoadConfigVal();
            PickerSkin.Items?.Clear();
            // -1 means no file matched the active name, so the picker is left with no selection.
            var index = -1;
            var skinFolder = System.IO.Path.Combine(ConfigManager.BASE_PATH, "skins");
            if(System.IO.Directory.Exists(skinFolder))
            {
                // Names are sorted so that the loop index i equals the picker position; for
                // example, files b.xpa and a.xpa with active skin b.xpa become [a.xpa, b.xpa] and
                // give index 1.
                var file = System.IO.Directory.GetFiles(skinFolder, "*.xpa").Select(System.IO.Path.GetFileName).OrderBy(f => f).ToArray();
                for(var i = 0; i < file.Length; i++)
                {
                    var filePath = file[i];
                    PickerSkin.Items?.Add(System.IO.Path.GetFileName(filePath) ?? "");
                    if(ConfigManager.ActiveSkinName == System.IO.Path.GetFileName(filePath)) index = i;
                }
                if(index >= 0) PickerSkin.SelectedIndex = index;

                PickerColor.Items?.Clear();
                index = -1;
                file = System.IO.Directory.GetFiles(skinFolder, "*.xp").Select(System.IO.Path.GetFileName).OrderBy(f => f).ToArray();
                for(var i = 0; i < file.Length; i++)
                {
                    var filePath = file[i];
                    PickerColor.Items?.Add(System.IO.Path.GetFileName(filePath) ?? "");
                    if(ConfigManager.ActiveColorScheme == System.IO.Path.GetFileName(filePath)) index = i;
                }
                if(index >= 0) PickerColor.SelectedIndex = index;

                // The handlers are attached after SelectedIndex is set, so preselecting the
                // current skin and colour does not run them and does not rewrite the INI or reload
                // keyboards.
                PickerSkin.SelectedIndexChanged += PickerSkin_OnSelectedIndexChanged;
                PickerColor.SelectedIndexChanged += PickerColorOnSelectedIndexChanged;
            }
            // Runs even when the skins folder is missing; LoadPreviewFile checks its own folder.
            LoadPreviewFile();
        }
        catch(Exception exception)
        {
            // Any failure while building the lists is shown to the user as a toast carrying the
            // exception message.
            CommunityToolkit.Maui.Alerts.Toast.Make("加载皮肤列表出现异常!\r\n原因为:" + exception.Message).Show();
        }
    }

    /// <summary>
    /// Padding values are held in pixels and converted with Px2Dpi for display. The portrait height
    /// scale and alpha use the current culture, while the landscape height scale uses the invariant
    /// culture.
    /// </summary>
    private void LoadConfigVal()
    {
        KbPadLeft.Detail = ConfigManager.Current.PaddingLeft.Px2Dpi().ToString();
        KbPadRight.Detail = ConfigManager.Current.PaddingRight.Px2Dpi().ToString();
        KbPadBottom.Detail = ConfigManager.Current.PaddingBottom.Px2Dpi().ToString();
        KbHeightScale.Detail = ConfigManager.Current.KeyboardHeightScale.ToString(CultureInfo.CurrentCulture);
        KbLandcapeHeightScale.Detail = ConfigManager.Current.LandscapeHeightScale.ToString(CultureInfo.InvariantCulture);
        KbLandcapeWidth.Detail = ConfigManager.Current.LandscapeWidth.ToString();
        KbLandcapeAlpha.Detail = ConfigManager.Current.LandscapeAlpha.ToString(CultureInfo.CurrentCulture);
    }

    /// <summary>
    /// The preview folder is the skin file name without its extension, for example skins/blue for
    /// blue.xpa. If that folder is absent, the previous ItemsSource is left unchanged.
    /// </summary>
    private void LoadPreviewFile()
    {
        var pFolder = System.IO.Path.Combine(ConfigManager.BASE_PATH, "skins", System.IO.Path.GetFileNameWithoutExtension(ConfigManager.ActiveSkinName));
        if(System.IO.Directory.Exists(pFolder))
        {
            // Clearing ItemsSource first makes the view rebind to the new list rather than keep
            // the old one.
            PreviewView.ItemsSource = null;
            var file = System.IO.Directory.GetFiles(pFolder, "preview-*");
            var liPreviewModel = new List<PreviewModel>();
            foreach(var fil in file)
            {
                var fileName = System.IO.Path.Combine(pFolder, fil);
                if(System.IO.File.Exists(fileName))
                {
                    var fileImageSource = new FileImageSource();
                    fileImageSource.File = fileName;
                    // Name keeps the path string returned by GetFiles, not just the bare file
                    // name.
                    liPreviewModel.Add(new PreviewModel
                    {
                        Name = fil,
                        ImgSource = fileImageSource
                    });
                }
            }

            ConfigManager.Logger.Log($"当前预览文件数量:{liPreviewModel.Count}", null);
            PreviewView.ItemsSource = liPreviewModel;
        }
    }

    /// <summary>
    /// An empty or null selection is ignored. The INI entry in section color, key android, is
    /// written before the try block, so errors from SetBaseValue are not caught here.
    /// </summary>
    private void PickerColorOnSelectedIndexChanged(object? sender, EventArgs e)
    {
        var selectVal = PickerColor.SelectedItem?.ToString();
        if(string.IsNullOrEmpty(selectVal)) return;
        SetBaseValue("color", "android", selectVal);


        try
        {
            if(!string.IsNullOrEmpty(ConfigManager.BASE_PATH))
            {
                ConfigManager.ActiveColorScheme = selectVal;
                // Keyboards are rebuilt for the current skin with the new colour scheme, which was
                // set on the line above.
                VelmeRix.Maui.Common.KeyboardLoader.LoadKeyboards(Android.App.Application.Context, ConfigManager.ActiveSkinName, true);
            }
        }
        catch(Exception exception)
        {
        }
    }

    #endregion

    #region 列表控件选择事件

    /// <summary>
    /// Same flow as the colour picker, but ActiveSkinName must be set before LoadPreviewFile
    /// because the preview folder is derived from it.
    /// </summary>
    private void PickerSkin_OnSelectedIndexChanged(object? sender, EventArgs e)
    {
        var selectVal = PickerSkin.SelectedItem?.ToString();
        if(string.IsNullOrEmpty(selectVal)) return;
        SetBaseValue("skin", "android", selectVal);

        try
        {
            if(!string.IsNullOrEmpty(ConfigManager.BASE_PATH))
            {
                ConfigManager.ActiveSkinName = selectVal;
                VelmeRix.Maui.Common.KeyboardLoader.LoadKeyboards(Android.App.Application.Context, selectVal, true);
                LoadPreviewFile();
            }
        }
        catch(Exception exception)
        {
        }
    }

    #endregion

    /// <summary>
    /// Writes only when the config file already exists. Init, WriteValue and Save must run in that
    /// order for the change to reach disk.
    /// </summary>
    public static void SetBaseValue(string section, string keyName, string keyVal)
    {
        var filePath = ConfigManager.CONFIG_FILE_PATH;
        if(File.Exists(filePath))
        {
            IniTools.Init(filePath);
            IniTools.WriteValue(section, keyName, keyVal);
            IniTools.Save();
        }
    }

    #region 具体功能按键操作事件

    /// <summary>
    /// The prompt limits input to 5 characters and starts from the current padding in dpi. Cancel
    /// or empty input returns early. The value is stored in pixels via Dpi2Px, while the raw dpi
    /// string is what gets persisted.
    /// </summary>
    private async void SetKeyBoardPadLeft(object? sender, EventArgs e)
    {
        var input = await DisplayPromptAsync("设置", null, "确定", "取消", null, 5, Keyboard.Numeric, ConfigManager.Current.PaddingLeft.Px2Dpi().ToString());
        if(string.IsNullOrEmpty(input)) return;
        ConfigManager.Current.PaddingLeft = input.ToFloat().Dpi2Px();
        UtilTools.SetImeValue("kb", "padleft", input);
        // Keyboards are reloaded so the new padding takes effect, and LoadConfigVal then refreshes
        // the displayed values.
        VelmeRix.Maui.Common.KeyboardLoader.LoadKeyboards(Android.App.Application.Context, ConfigManager.ActiveSkinName, true);
        LoadConfigVal();
    }

    private async void SetKeyBoardPadRight(object? sender, EventArgs e)
    {
        var input = await DisplayPromptAsync("设置", null, "确定", "取消", null, 5, Keyboard.Numeric, ConfigManager.Current.PaddingRight.Px2Dpi().ToString());
        if(string.IsNullOrEmpty(input)) return;
        ConfigManager.Current.PaddingRight = input.ToFloat().Dpi2Px();
        UtilTools.SetImeValue("kb", "padright", input);
        VelmeRix.Maui.Common.KeyboardLoader.LoadKeyboards(Android.App.Application.Context, ConfigManager.ActiveSkinName, true);
        LoadConfigVal();
    }

    private async void SetKeyBoardPadBottom(object? sender, EventArgs e)
    {
        var input = await DisplayPromptAsync("设置", null, "确定", "取消", null, 5, Keyboard.Numeric, ConfigManager.Current.PaddingBottom.Px2Dpi().ToString());
        if(string.IsNullOrEmpty(input)) return;
        ConfigManager.Current.PaddingBottom = input.ToFloat().Dpi2Px();
        UtilTools.SetImeValue("kb", "padbottom", input);
        VelmeRix.Maui.Common.KeyboardLoader.LoadKeyboards(Android.App.Application.Context, ConfigManager.ActiveSkinName, true);
        LoadConfigVal();
    }

    /// <summary>
    /// Unlike the padding setters, this one does not reload the keyboards after saving.
    /// </summary>
    private async void SetKeyBoardHeightScale(object? sender, EventArgs e)
    {
        var input = await DisplayPromptAsync("设置", null, "确定", "取消", null, 5, Keyboard.Numeric, ConfigManager.Current.KeyboardHeightScale.ToString(CultureInfo.CurrentCulture));
        if(string.IsNullOrEmpty(input)) return;
        ConfigManager.Current.KeyboardHeightScale = input.ToFloat();
        UtilTools.SetImeValue("kb", "keyboardheightscale", input);
        LoadConfigVal();
    }

    /// <summary>
    /// LandscapeWidth is a string, so the input is stored and persisted as typed, without numeric
    /// conversion.
    /// </summary>
    private async void SetKbLandcapeWidth(object? sender, EventArgs e)
    {
        var input = await DisplayPromptAsync("设置", null, "确定", "取消", null, 5, Keyboard.Numeric, ConfigManager.Current.LandscapeWidth);
        if(string.IsNullOrEmpty(input)) return;
        ConfigManager.Current.LandscapeWidth = input;
        UtilTools.SetImeValue("kb", "landscapewidth", input);
        LoadConfigVal();
    }

    /// <summary>
    /// Alpha is parsed with ToFloat and shown again using the current culture.
    /// </summary>
    private async void SetKbLandcapeAlpha(object? sender, EventArgs e)
    {
        var input = await DisplayPromptAsync("设置", null, "确定", "取消", null, 5, Keyboard.Numeric, ConfigManager.Current.LandscapeAlpha.ToString(CultureInfo.CurrentCulture));
        if(string.IsNullOrEmpty(input)) return;
        ConfigManager.Current.LandscapeAlpha = input.ToFloat();
        UtilTools.SetImeValue("kb", "landscapealpha", input);
        LoadConfigVal();
    }

    private async void SetKbLandcapeHeightScale(object? sender, EventArgs e)
    {
        var input = await DisplayPromptAsync("设置", null, "确定", "取消", null, 5, Keyboard.Numeric, ConfigManager.Current.LandscapeHeightScale.ToString(CultureInfo.CurrentCulture));
        if(string.IsNullOrEmpty(input)) return;
        ConfigManager.Current.LandscapeHeightScale = input.ToFloat();
        UtilTools.SetImeValue("kb", "landscapeheightscale", input);
        LoadConfigVal();
    }

    /// <summary>
    /// Item type bound to PreviewView: one entry per preview file, holding its path and a
    /// FileImageSource.
    /// </summary>
    private class PreviewModel
    {
        public string Name { get; set; }
        public ImageSource ImgSource { get; set; }
    }
    #endregion
}
