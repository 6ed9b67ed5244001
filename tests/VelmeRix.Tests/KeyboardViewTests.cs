using Device;
using VelmeRix.Maui.Common;

namespace VelmeRix.Tests;

/// <summary>The soft keyboard on the shipped skin: touches on its keys and candidates drive the service.</summary>
public class KeyboardViewTests
{
    /// <summary>The shipped configuration extracted as 初始化 does, then the device's keyboard on a text field.</summary>
    static KeyboardScreen StartKeyboard()
    {
        TestPhone.BootShipped();
        var screen = new KeyboardScreen();
        screen.Start();
        // The first start writes its table caches in the background; a person types after that.
        TestPhone.Idle();
        return screen;
    }

    static void Touch(KeyboardScreen screen, params string[] labels)
    {
        foreach (var label in labels)
            Assert.True(screen.Command("touch " + label), label);
    }

    static string Shown(KeyboardScreen screen) => KeyboardLoader.Keyboards[screen.KeyboardIndex].Name;

    /// <summary>Job 2: code letters, space, a candidate tap, Backspace (held: repeats), Enter.</summary>
    [Fact]
    public void TouchesTypeCodesAndCommitCandidates()
    {
        var screen = StartKeyboard();

        Touch(screen, "n", "i");
        Assert.Equal("ni", screen.Field.Text);
        Assert.Contains("drawn: 你 呢", TestPhone.Printed(screen.Print));
        Touch(screen, "空格");
        Assert.Equal("你", screen.Field.Text);

        Touch(screen, "h", "a", "o");
        Assert.True(screen.Command("candi 2"));
        Assert.Equal("你号", screen.Field.Text);

        Touch(screen, "w", "o", "⌫");
        Assert.Equal("w", screen.Service.CurrentInputBuffer);
        Touch(screen, "⌫", "⌫");
        Assert.Equal("你", screen.Field.Text);

        Touch(screen, "a", "b", "c", "⏎");
        Assert.Equal("你abc", screen.Field.Text);
        Assert.True(screen.Command("long ⌫"));
        Assert.Equal("", screen.Field.Text);
    }

    /// <summary>Job 3: the symbol and number keyboards, English mode with shift and caps lock, back to Chinese.</summary>
    [Fact]
    public void KeyboardsSwitchAndEnglishTypesWithShiftAndCaps()
    {
        var screen = StartKeyboard();

        Touch(screen, "符", "，", "@");
        Assert.Equal("sym", Shown(screen));
        Touch(screen, "123", "1", "8", ".", "5", "返回");
        Assert.Equal("cn", Shown(screen));
        Assert.Equal("，@18.5", screen.Field.Text);

        Touch(screen, "中/英", "h", "i", "⇧", "K", "o");
        Assert.Equal("en", Shown(screen));
        Touch(screen, "⇧", "⇧", "O", "K");
        Assert.Equal("enu", Shown(screen));
        Touch(screen, "⇧", "x", "英/中", "n", "i", "空格");
        Assert.Equal("，@18.5hiKoOKx你", screen.Field.Text);
    }
}
