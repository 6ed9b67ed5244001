using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Device;
using VelmeRix.Maui;

namespace VelmeRix.Tests;

/// <summary>The lead calculator's conversions, $cmd candidates and simplified→traditional candidates.</summary>
public class CommandTests
{
    /// <summary>
    /// The shipped package in a fresh data folder with more [ime] keys and sections in its scheme, the service
    /// started on a text field as Android does.
    /// </summary>
    static (InputService Service, TextFieldConnection Field) StartKeyboard(string imeSettings = "", string moreSections = "", string moreEntries = "")
    {
        // The screen size and density are fixed before the service is created, so every run sees
        // the same screen.
        var screen = Android.Content.Res.Resources.System.DisplayMetrics;
        (screen.WidthPixels, screen.HeightPixels, screen.Density, screen.ScaledDensity) = (1080, 2400, 2.75f, 2.75f);
        var basePath = TestPhone.BootShipped();
        var ini = Path.Combine(basePath, "pinyin", "ime.android.ini");
        // Extra keys go right after "[ime]\n" so they belong to that section, and extra sections
        // go at the end; the file must use "\n" line endings, or the keys are dropped.
        File.WriteAllText(ini, File.ReadAllText(ini).Replace("[ime]\n", "[ime]\n" + imeSettings) + moreSections);
        File.AppendAllText(Path.Combine(basePath, "pinyin", "pinyin.txt"), moreEntries);
        // Input history is static and would otherwise carry over from an earlier test.
        HistoryInput.Clear();
        var service = new InputService();
        service.OnCreate();
        service.OnInitializeInterface();
        var field = new TextFieldConnection();
        var info = new EditorInfo { InputType = Android.Text.InputTypes.ClassText };
        service.AttachInputField(info, field);
        service.SetInputView(service.OnCreateInputView());
        service.OnStartInputView(info, false);
        Phone.Settle();
        // The single-character cache that automatic words read is written in the background.
        TestPhone.Idle();
        return (service, field);
    }

    static void Touch(InputService service, string label)
    {
        var view = service.CandiView;
        var key = view.Keyboard.Keys.First(k => k.Label == label);
        var x = key.X + key.Width / 2;
        // Key Y counts from the top of the keys; without a status window the candidate row sits
        // above them in this view, so the tap moves down by its height.
        var y = key.Y + key.Height / 2 + (view.Keyboard.HasStatusWin ? 0 : view.Keyboard.CandiHeight);
        // A Down and an Up at one point make a tap.
        view.DispatchTouchEvent(MotionEvent.Obtain(Looper.Now, Looper.Now, MotionEventActions.Down, x, y, 0));
        view.DispatchTouchEvent(MotionEvent.Obtain(Looper.Now, Looper.Now, MotionEventActions.Up, x, y, 0));
        Phone.Settle();
    }

    /// <summary>Types text as the device's "type" command does, then commits the first candidate with the space key.</summary>
    static void TypeAndCommit(InputService service, string code)
    {
        foreach (var c in code)
            service.AppendInputBuffer(c);
        Touch(service, "空格");
    }

    static string[] Candidates() => ImeEngine.Current.CandiList.Select(item => item.Chinese).ToArray();

    [Fact]
    public void LeadCalculatorGivesDatesMoneyHexUnicodeAndArithmetic()
    {
        var (service, _) = StartKeyboard();
        string[] Calculate(string input)
        {
            // Each input starts from a cleared screen and the "'" key, so one calculation doesn't
            // feed the next.
            service.ClearScreen();
            Touch(service, "'");
            foreach (var c in input)
                service.AppendInputBuffer(c);
            return Candidates();
        }

        Assert.Equal(new[] { "2024年2月10日", "甲辰年正月初一" }, Calculate("2024.2.10"));
        // A whole number is also a code point: its character comes second.
        Assert.Equal(new[] { "壹仟贰佰叁拾肆元整", "Ӓ", "04D2" }, Calculate("1234"));
        // 20013 is 0x4E2D, the code point of 中, as 1234 is 0x04D2.
        Assert.Equal("中", Calculate("20013")[1]);
        Assert.Equal(new[] { "3*4=12", "12" }, Calculate("3*4"));
    }

    [Fact]
    public void CmdEntriesRepeatRunScriptsAndEdit()
    {
        var (service, field) = StartKeyboard(moreEntries: "$cmd(js:nosuchfn())\tzzcw\n$cmd(executescript:missing.js)\tzzjb\n$cmd(js:getClipText())\tzzjt\n");
        TypeAndCommit(service, "wo");
        // zzcf commits the last word again, zzrq today's date, and zzqs clears the field.
        TypeAndCommit(service, "zzcf");
        Assert.Equal("我我", field.Text);
        TypeAndCommit(service, "zzrq");
        Assert.Equal("我我" + DateTime.Now.ToString("yyyy年M月d日"), field.Text);
        TypeAndCommit(service, "zzqs");
        Assert.Equal("", field.Text);

        // A failing script commits nothing and typing goes on; a script reads the clipboard as it is when it runs.
        TypeAndCommit(service, "zzcw");
        TypeAndCommit(service, "zzjb");
        ((Android.Content.ClipboardManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.ClipboardService)).Text = "外Y";
        TypeAndCommit(service, "zzjt");
        TypeAndCommit(service, "wo");
        Assert.Equal("外Y我", field.Text);
    }

    [Fact]
    public void Hans2HantOffersTraditionalCandidates()
    {
        var (service, _) = StartKeyboard();
        // Turned on after start: the next input already reads it.
        ConfigManager.Current.EnableHansToHant = true;
        service.AppendInputBuffer('w');
        foreach (var c in "omen")
            service.AppendInputBuffer(c);
        Assert.Equal("我們", Candidates()[0]);
    }

    [Fact]
    public void ExtendCandiAddsExtensionDictionaryWordsAndEnglishWords()
    {
        var (service, _) = StartKeyboard("extendcandi=1\nextenddict=1\n", "[dict]\nenable=1\n");
        foreach (var c in "ni")
            service.AppendInputBuffer(c);
        Assert.Equal(new[] { "你", "您" }, Candidates()[..2]);
        service.ClearScreen();
        foreach (var c in "wo")
            service.AppendInputBuffer(c);
        Assert.Equal(new[] { "我", "word", "work", "world", "握" }, Candidates()[..5]);
    }

    [Fact]
    public void LunarDateAtTheEdgesAndInLeapMonths()
    {
        Assert.Equal("辛丑年正月初一", new ChineseDateTime(new DateTime(1901, 2, 19)).ToChineseString());
        Assert.Equal("庚申年腊月廿九", new ChineseDateTime(new DateTime(2101, 1, 28)).ToChineseString());
        // 2023 repeats its second month, 2033 its eleventh; the months after a leap month keep their names.
        Assert.Equal("癸卯年闰二月初一", new ChineseDateTime(new DateTime(2023, 3, 22)).ToChineseString());
        Assert.Equal("癸卯年三月初一", new ChineseDateTime(new DateTime(2023, 4, 20)).ToChineseString());
        Assert.Equal("癸丑年闰冬月初一", new ChineseDateTime(new DateTime(2033, 12, 22)).ToChineseString());
        Assert.Equal("癸丑年腊月初一", new ChineseDateTime(new DateTime(2034, 1, 20)).ToChineseString());
    }

    [Fact]
    public void MoneyInCapitalNumeralsHandlesZerosFenAndLargeAmounts()
    {
        Assert.Equal("零元整", new MoneyConverter(0).Convert());
        Assert.Equal("伍分", new MoneyConverter(0.05).Convert());
        Assert.Equal("壹元伍角整", new MoneyConverter(1.5).Convert());
        // The empty hundreds and tens make a single 零, and the empty jiao another 零 before 伍分.
        Assert.Equal("壹仟零肆元零伍分", new MoneyConverter(1004.05).Convert());
        Assert.Equal("壹拾万零壹拾元整", new MoneyConverter(100010).Convert());
        // In groups of four digits, 1,0001,0000: a 零 stands for the empty thousands of the 万
        // group.
        Assert.Equal("壹亿零壹万元整", new MoneyConverter(100010000).Convert());
        // 10^12 is ten thousand 亿, written 万亿.
        Assert.Equal("壹万亿元整", new MoneyConverter(1e12).Convert());
        Assert.Equal("壹万贰仟叁佰肆拾伍亿陆仟柒佰捌拾玖万零壹佰贰拾叁元肆角伍分", new MoneyConverter(1234567890123.45).Convert());
    }
}
