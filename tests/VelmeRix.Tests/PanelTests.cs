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
}
