using Android.Widget;
using Device;
using VelmeRix.Maui;

namespace VelmeRix.Tests;

/// <summary>A hardware keyboard with the floating candidate window, and the floating web panel.</summary>
public class HardwareKeyboardTests
{
    /// <summary>
    /// Job 9: hardware keys type a code, the floating window shows its candidates at the cursor the field reports,
    /// space and a digit commit, the English toggle key types letters, a held Backspace repeats; a $cmd(gourl:…)
    /// candidate opens the web panel, which gets the soft keyboard's keys as script calls.
    /// </summary>
    [Fact]
    public void HardwareKeysTypeInTheFloatingWindowAndTheWebPanelGetsKeys()
    {
        var scheme = Path.Combine(TestPhone.BootShipped(), "pinyin");
        var ini = File.ReadAllText(Path.Combine(scheme, "ime.android.ini"));
        File.WriteAllText(Path.Combine(scheme, "ime.android.ini"),
            ini.Replace("[kb]\n", "[kb]\nfloatcandifollow=1\n").Replace("[key]\n", "[key]\neng=lshift\n").Replace("[ime]\n", "[ime]\ncnuseensymbol=1\n"));
        File.AppendAllText(Path.Combine(scheme, "pinyin.txt"), "$cmd(gourl:https://example.com/keys.html)\tzzwy\n");
        var keyboard = new HardwareKeyboard();
        try
        {
            keyboard.Start();
            TestPhone.Idle();
            var field = keyboard.Screen.Field;

            Assert.True(keyboard.Command("keys ,")); // 中文使用英文标点
            Assert.True(keyboard.Command("keys nihao"));
            Assert.True(keyboard.Command("press space"));
            // The system log, which other apps may read, gets neither the typed keys nor the text committed.
            var log = new StringWriter();
            var stderr = Console.Error;
            Console.SetError(log);
            try
            {
                Assert.True(keyboard.Command("keys wo"));
                var window = PopupWindow.Showing.OfType<FloatCandiView>().Single();
                Assert.Contains("我 握 卧", TestPhone.Printed(keyboard.Print));
                Assert.Equal(40 + 22 + 2 * 44, window.X); // at the cursor after ,你好, on the line above it
                Assert.InRange(window.Y, 300 - 60, 300);
                Assert.True(keyboard.Command("press 2"));
                Assert.Equal(",你好握", field.Text);
                Assert.False(window.IsShowing);
            }
            finally
            {
                Console.SetError(stderr);
            }
            Assert.DoesNotMatch("(?m)[wo]\\r?$|握", log.ToString());
            Assert.True(keyboard.Command("keys 0jt")); // 0 is the shipped lead key
            Assert.Contains("→ ← ↑ ↓ ↔", TestPhone.Printed(keyboard.Print));
            Assert.True(keyboard.Command("press space"));

            Assert.True(keyboard.Command("press shift"));
            Assert.True(keyboard.Command("keys hi abcdefghijklmnopq"));
            Assert.True(keyboard.Command("press shift"));
            Assert.Equal(",你好握→hi abcdefghijklmnopq", field.Text);
            Assert.True(keyboard.Command("hold backspace 1000"));
            Assert.Equal(",你好握→hi abc", field.Text); // 1 + 13 deletions in a second

            Assert.True(keyboard.Command("keys zzwy"));
            Assert.True(keyboard.Command("press space"));
        }
        finally
        {
            if (KeyEventHandler.IsEng)
                keyboard.Command("press shift");
            Android.Content.Res.Resources.System.Configuration.Keyboard = Android.Content.Res.KeyboardType.NoKeys;
        }
        var panel = PopupWindow.Showing.OfType<FloatWebView>().Single();
        var web = (Android.Webkit.WebView)((Android.Views.ViewGroup)panel.ContentView).GetChildAt(1);
        Assert.Equal("https://example.com/keys.html", web.Url);
        panel.Dismiss();

        var screen = new KeyboardScreen();
        screen.Start();
        Assert.True(screen.Command("type zzwy"));
        Assert.True(screen.Command("touch 空格"));
        Assert.True(screen.Command("touch q"));
        Assert.Contains("FloatWebView at (0, 0): «https://example.com/keys.html»  scripts: onKeyUp(\"\\u7A7A\\u683C\") onKeyDown(\"q\") onKeyUp(\"q\")", TestPhone.Printed(screen.Print));
        foreach (var popup in PopupWindow.Showing.ToList())
            popup.Dismiss();
    }
}
