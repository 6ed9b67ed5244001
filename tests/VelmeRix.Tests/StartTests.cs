using Device;
using VelmeRix.Maui;
using VelmeRix.Maui.Common;

namespace VelmeRix.Tests;

public class StartTests
{
    /// <summary>
    /// Jobs 13 and 1: the app opens on MainPage, 初始化 answered yes extracts velmerix.tar into the config
    /// folder, then the keyboard starts in a text field on that scheme and skin.
    /// </summary>
    [Fact]
    public void InitializeThenKeyboardStartsOnTheExtractedScheme()
    {
        var basePath = TestPhone.Boot();
        using (var app = new AppScreen())
        {
            app.Launch();
            Assert.IsType<MainPage>(app.Page);
            Assert.True(app.Command("tap 初始化"));
            Assert.True(app.Command("yes"));
            Assert.Contains("配置已解压!", app.Toasts);
        }
        Assert.True(File.Exists(Path.Combine(basePath, "ime.ini")));

        var keyboard = new KeyboardScreen();
        keyboard.Start();
        Assert.True(File.Exists(Path.Combine(basePath, ConfigManager.ActiveSchemeName, "ime.android.ini")));
        Assert.True(File.Exists(Path.Combine(basePath, "skins", ConfigManager.ActiveSkinName)));
        Assert.True(KeyboardLoader.Keyboards.Count >= 3);
        Assert.NotEmpty(KeyboardLoader.Keyboards[keyboard.KeyboardIndex].Keys);
        Assert.True(KeyboardScreen.Tables.Sum(table => table.Entries) > 0);
    }
}
