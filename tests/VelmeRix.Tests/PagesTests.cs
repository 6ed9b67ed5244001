using Device;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.ApplicationModel;
using VelmeRix.Maui;
using VelmeRix.Maui.Common;
using VelmeRix.Maui.Pages;

namespace VelmeRix.Tests;

/// <summary>The settings app's pages through the device's app mode: MainPage's rows, the base, skin and about pages, the file explorer and editor.</summary>
public class PagesTests
{
    /// <summary>The shipped configuration in the config folder (as 初始化 leaves it), then the app opened on MainPage.</summary>
    static (AppScreen App, string BasePath) Open()
    {
        var basePath = TestPhone.BootShipped();
        var app = new AppScreen();
        app.Launch();
        Assert.IsType<MainPage>(app.Page);
        return (app, basePath);
    }

    /// <summary>Runs the commands and returns what the device printed after the last.</summary>
    static string Run(AppScreen app, params string[] commands)
    {
        var output = new StringWriter();
        foreach (var command in commands)
        {
            Assert.True(app.Command(command), command);
            output.GetStringBuilder().Clear();
            app.Print(output);
        }
        return output.ToString();
    }

    /// <summary>Job 14: each MainPage row; the skin page opens only once VelmeRix is the default input method.</summary>
    [Fact]
    public void MainPageRowsAskAndroidSwitchThemeAndOpenPages()
    {
        var (app, _) = Open();
        using var _app = app;
        Assert.Contains("~ opened: android.settings.INPUT_METHOD_SETTINGS", Run(app, "tap 启用输入法"));
        Assert.Contains("~ input method picker shown", Run(app, "tap 切换输入法"));
        Run(app, "tap 重载码表", "yes");
        Assert.Contains("重载输入法配置成功!", app.Toasts);
        Assert.Contains("~ theme: Dark", Run(app, "tap 主题切换", "tap 暗色主题"));
        Assert.Equal(AppTheme.Dark, Microsoft.Maui.Controls.Application.Current.UserAppTheme);

        Run(app, "tap 皮肤设置");
        Assert.Contains("不是默认 输入法，无法进入设置", app.Toasts);
        Assert.IsType<MainPage>(app.Page);
        Run(app, "default-ime on", "tap 皮肤设置");
        Assert.IsType<SkinSettingPage>(app.Page);
        Run(app, "back", "tap 基本设置");
        Assert.IsType<BaseSettingPage>(app.Page);
        Run(app, "back", "tap 关于");
        Assert.IsType<AboutPage>(app.Page);
        Assert.Equal(typeof(CustomTableViewRender), Microsoft.Maui.MauiApplication.Current.Services
            .GetRequiredService<Microsoft.Maui.IMauiHandlersFactory>().GetHandlerType(typeof(Microsoft.Maui.Controls.TableView)));
    }

    /// <summary>
    /// Job 15: a base switch, a skin and a colour scheme picked, a padding prompt and an about link write and do what they
    /// say; the keyboard started afterwards (a new service process) reads them back: 简繁转换 turns 这 into 這, the picked
    /// skin is shown in the scheme's 0x ARGB colours, and with 显示候选 off there is no candidate bar until the switch is
    /// on again.
    /// </summary>
    [Fact]
    public void SettingPagesWriteTheirKeysAndTheKeyboardFollows()
    {
        var (app, basePath) = Open();
        using var _app = app;
        File.Copy(Path.Combine(basePath, "skins", "default.xpa"), Path.Combine(basePath, "skins", "blue.xpa"));
        using (var scheme = System.IO.Compression.ZipFile.Open(Path.Combine(basePath, "skins", "hex.xp"), System.IO.Compression.ZipArchiveMode.Create))
        using (var writer = new StreamWriter(scheme.CreateEntry("color.ini").Open()))
            writer.Write("[color]\nkey=0xFF1A73E8,0x3C3D40\n");
        Assert.Contains("简繁转换 [on]", Run(app, "tap 基本设置", "toggle 简繁转换"));
        Assert.Contains("显示候选 [off]", Run(app, "toggle 显示候选"));
        Assert.Contains("‹blue.xpa›", Run(app, "back", "default-ime on", "tap 皮肤设置", "pick blue.xpa"));
        Assert.Contains("‹hex.xp›", Run(app, "pick hex.xp"));
        Assert.Contains("键盘左边距 · 10" + Environment.NewLine, Run(app, "tap 键盘左边距", "answer 10"));
        Assert.Contains("~ opened: android.intent.action.VIEW https://velmerix.example/", Run(app, "back", "tap 关于", "tap 官网:https://velmerix.example"));
        var ini = File.ReadAllText(Path.Combine(basePath, "pinyin", "ime.android.ini"));
        Assert.Contains("hans2hant=1", ini);
        Assert.Contains("padleft=10", ini);
        Assert.Contains("android=blue.xpa", File.ReadAllText(Path.Combine(basePath, "ime.ini")));

        TestPhone.Idle();
        ConfigManager.SetInstace(null);
        (ConfigManager.ActiveSchemeName, ConfigManager.ActiveSkinName) = (null, null);
        var keyboard = new KeyboardScreen();
        keyboard.Start();
        TestPhone.Idle();
        Assert.Equal("blue.xpa", ConfigManager.ActiveSkinName);
        Assert.Equal([unchecked((int)0xFF1A73E8), 0x3C3D40], VelmeRix.Maui.Common.KeyboardLoader.Keyboards[0].BtnBackColor.Select(c => c.ToArgb()));
        Assert.True(ConfigManager.Current.EnableHansToHant);
        keyboard.Command("type zhe");
        Assert.Equal("這", ImeEngine.Current.CandiList[0].Chinese);
        Assert.Contains("drawn: " + Environment.NewLine, TestPhone.Printed(keyboard.Print));
        Assert.True(keyboard.Command("touch 空格"));
        Assert.Equal("這", keyboard.Field.Text);

        Assert.Contains("显示候选 [on]", Run(app, "back", "tap 基本设置", "toggle 显示候选"));
        keyboard.Command("type zhe");
        Assert.Contains("drawn: 這", TestPhone.Printed(keyboard.Print));
    }

    /// <summary>
    /// Job 15: a value written under section and key names in mixed case is read by those names, and saved in place of
    /// the file's line for that key.
    /// </summary>
    [Fact]
    public void IniValuesWrittenUnderMixedCaseNamesAreReadAndSaved()
    {
        var file = Path.GetTempFileName();
        File.WriteAllText(file, "[kb]\npadleft=1\n");
        IniTools.Init(file);
        IniTools.WriteValue("KB", "PadLeft", "2");
        Assert.Equal("2", IniTools.ReadValue("KB", "PadLeft"));
        IniTools.Save();
        IniTools.Init(file);
        Assert.Equal("2", IniTools.ReadValue("kb", "padleft"));
        Assert.Equal("[kb]\npadleft=2\n", File.ReadAllText(file).ReplaceLineEndings("\n"));
        File.Delete(file);
    }

    /// <summary>Job 17: a folder whose name has a space and '+' opens, a .txt is edited (tab, save), a file is deleted after its alert.</summary>
    [Fact]
    public void ExplorerOpensFoldersEditsAndDeletesFiles()
    {
        var (app, basePath) = Open();
        using var _app = app;
        var folder = Path.Combine(basePath, "my dir+1");
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "note.txt"), "a=1\n");
        File.WriteAllText(Path.Combine(folder, "gone.txt"), "x");

        Assert.Contains("my dir+1", Run(app, "go explorer?path=" + basePath));
        Assert.Contains("note.txt", Run(app, "tap my dir+1"));
        Assert.Equal(folder, Assert.IsType<FileExplorerPage>(app.Page).BasePath);
        Assert.Contains("«⇥a=1⏎»", Run(app, "tap note.txt", "tap Tab"));
        Run(app, "tap 保存");
        Assert.Equal("\ta=1\n", File.ReadAllText(Path.Combine(folder, "note.txt")));

        Assert.Contains("[Delete]", Run(app, "back", "long gone.txt"));
        Run(app, "tap Delete", "yes");
        Assert.False(File.Exists(Path.Combine(folder, "gone.txt")));
        Assert.True(File.Exists(Path.Combine(folder, "note.txt")));
    }
}
