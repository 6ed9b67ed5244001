using Device;

namespace VelmeRix.Tests;

/// <summary>The panels opened by the shipped skin's keys: all candidates, clipboard history, split clipboard, symbols.</summary>
public class PanelTests
{
    static KeyboardScreen StartKeyboard(bool extract = true)
    {
        if (extract)
        {
            TestPhone.BootShipped();
        }
        var screen = new KeyboardScreen();
        screen.Start();
        TestPhone.Idle();
        return screen;
    }

    static void Run(KeyboardScreen screen, params string[] commands)
    {
        foreach (var command in commands)
            Assert.True(screen.Command(command), command);
    }

    /// <summary>Job 8: all candidates, the symbol tabs, and the split clipboard's drag selection; a tap after a long press without a drag selects.</summary>
    [Fact]
    public void PanelsListCandidatesSymbolsAndSplitClips()
    {
        var screen = StartKeyboard();
        Run(screen, "touch n", "touch i", "touch 全部候选");
        Assert.Contains("panel: 1.你 2.呢", TestPhone.Printed(screen.Print));
        Run(screen, "item 2");
        Assert.Equal("呢", screen.Field.Text);

        Run(screen, "touch 符号表", "tab 2");
        Assert.Contains("panel: 1.， 2.。 3.、", TestPhone.Printed(screen.Print));
        Run(screen, "item 3");
        Assert.Equal("呢、", screen.Field.Text);

        Run(screen, "copy 拆分剪贴", "touch 剪贴板", "swipe 1 right", "drag 2 3", "itemlong 1", "item 4", "menu 返回");
        Assert.Equal("呢、拆分剪贴", screen.Field.Text);
    }

    /// <summary>Job 10 and 8: a copy is captured first, pasted, pinned, kept over a restart, swiped away.</summary>
    [Fact]
    public void ClipboardHistoryCapturesPinsSurvivesRestartAndDeletes()
    {
        var screen = StartKeyboard();
        Run(screen, "copy 甲");
        Thread.Sleep(250); // copies closer than 200 ms count as one
        Run(screen, "copy 乙", "touch 剪贴板");
        Assert.Contains("panel: 1.乙 2.甲", TestPhone.Printed(screen.Print));
        Run(screen, "item 1");
        Assert.Equal("乙", screen.Field.Text);
        Run(screen, "touch 剪贴板", "itemlong 2");
        Assert.Contains("panel: 1.乙 2.📌甲", TestPhone.Printed(screen.Print));

        screen.Service.OnDestroy();
        screen = StartKeyboard(extract: false);
        Run(screen, "touch 剪贴板", "swipe 2 left", "swipe 1 left");
        Assert.Contains("panel: 1.📌甲", TestPhone.Printed(screen.Print));
    }

    /// <summary>
    /// Job 8 with full-width mode and a skin whose English keyboard has the clipboard key (password fields get the
    /// number keyboard): a pasted clip stays as copied, the panel returns to the English keyboard it was opened from.
    /// </summary>
    [Fact]
    public void ClipsPasteAsCopiedInFullWidthModeAndPanelsReturnToEnglish()
    {
        var basePath = TestPhone.BootShipped();
        var ini = Path.Combine(basePath, "pinyin", "ime.android.ini");
        File.WriteAllText(ini, File.ReadAllText(ini).Replace("[ime]\n", "[ime]\nquanjiao=1\n"));
        File.Copy(Path.Combine(basePath, "skins", "default.xpa"), Path.Combine(basePath, "skins", "clip.xpa"));
        File.WriteAllText(Path.Combine(basePath, "ime.ini"), File.ReadAllText(Path.Combine(basePath, "ime.ini")).Replace("android=default.xpa", "android=clip.xpa"));
        using (var skin = System.IO.Compression.ZipFile.Open(Path.Combine(basePath, "skins", "clip.xpa"), System.IO.Compression.ZipArchiveMode.Update))
        {
            var entry = skin.GetEntry("skin.ini");
            string text;
            using (var reader = new StreamReader(entry.Open()))
                text = reader.ReadToEnd();
            entry.Delete();
            using var writer = new StreamWriter(skin.CreateEntry("skin.ini").Open());
            writer.Write(text.Replace("[type]\n0=2\n1=2\n2=2\n", "[type]\n0=2\n1=2\n2=5\n") + "\n[en_4_7]\nlabel=剪贴板\ncode=-4\ncmd=1\ncmdstr=$cmd(showclipboard)\n");
        }
        var screen = StartKeyboard(extract: false);
        Run(screen, "copy 123", "touch 剪贴板", "item 1");
        Assert.Equal("123", screen.Field.Text);
        Run(screen, "touch 中/英", "touch 剪贴板", "menu 返回");
        Assert.Equal("en", VelmeRix.Maui.Common.KeyboardLoader.Keyboards[screen.KeyboardIndex].Name);
    }
}
