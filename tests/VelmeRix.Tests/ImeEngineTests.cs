using Device;
using VelmeRix.Maui;

namespace VelmeRix.Tests;

/// <summary>The keyboard service types codes into the query engine and commits its candidates.</summary>
public class ImeEngineTests
{
    const string Table = "工\ta\n式\taa\n藏\taa\n七\taa\n工工\taaaa\n我\tq\n们\tw\n我们\tqw\n的\tr\n";
    const string Assoc = "我#们##1#0\n我们#的##1#0\n";

    static string Boot(string ime = "", params (string Name, string Text)[] files)
    {
        // The shipped package gives the skin the keyboard starts with.
        var basePath = TestPhone.BootShipped();
        Directory.CreateDirectory(Path.Combine(basePath, "wubi", "scripts"));
        TestPhone.WriteScheme(basePath, "[ime]\ncompress=0\n" + ime + "\n[kb]\ncandicount=2\n[assoc]\nenable=1\n[main_mb]\n1=main.txt\n2=lead.txt\n[assoc_mb]\n1=assoc.txt\n[lead_map]\n39=75\n",
            [("main.txt", Table), ("assoc.txt", Assoc), .. files]);
        ConfigManager.Current.LoadConfig();
        HistoryInput.ClearAutoWordList();
        // HistoryInput keeps the single characters of the first table it coded words with.
        typeof(HistoryInput).GetField("_singleWordMb", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)!.SetValue(null, null);
        ImeEngine.Current.ResetImeEngineState();
        return basePath;
    }

    /// <summary>The keyboard started in a text field by the device.</summary>
    static KeyboardScreen StartKeyboard()
    {
        var keyboard = new KeyboardScreen();
        keyboard.Start();
        return keyboard;
    }

    static string[] Texts(IEnumerable<BaseItem> items) => items.Select(item => item.Chinese).ToArray();

    [Fact]
    public void TypedCodeShowsItsCandidatesInTableOrderAndSpaceCommitsTheFirst()
    {
        Boot();
        var keyboard = StartKeyboard();

        keyboard.Command("type aa");
        Assert.Equal(new[] { "式", "藏" }, Texts(ImeEngine.Current.CandiList));

        keyboard.Command("touch 空格");
        Assert.Equal("式", keyboard.Field.Text);
    }

    [Fact]
    public void ACodeWithMoreCandidatesThanAPagePages()
    {
        Boot();
        var keyboard = StartKeyboard();
        var service = keyboard.Service;
        keyboard.Command("type aa");
        Assert.True(ImeEngine.Current.HasNextPage);

        service.NextPagce();
        Assert.Equal(new[] { "七" }, Texts(ImeEngine.Current.CandiList));
        service.NextPagce();
        Assert.Equal(1, ImeEngine.Current.CurrentPage);
        Assert.Equal(new[] { "七" }, Texts(ImeEngine.Current.CandiList));
        service.PrevPage();
        service.PrevPage();
        Assert.Equal(0, ImeEngine.Current.CurrentPage);
        Assert.Equal(new[] { "式", "藏" }, Texts(ImeEngine.Current.CandiList));
    }

    [Fact]
    public void AnUnknownCodeShowsNoneAndIsCutWhenTheEmptyActionIsOn()
    {
        Boot();
        var keyboard = StartKeyboard();
        keyboard.Command("type aq");
        Assert.Empty(ImeEngine.Current.CandiList);
        Assert.True(ImeEngine.Current.EmptyMode);
        Assert.False(ImeEngine.Current.EmptyCuted);

        keyboard.Command("touch ⌫");
        keyboard.Command("touch ⌫");
        ConfigManager.Current.EmptyAction = 2; // [ime] empty=2
        keyboard.Command("type aq");
        Assert.True(ImeEngine.Current.EmptyCuted);
        Assert.Equal("a q", ImeEngine.Current.EmptyCutDisplayCode);
        Assert.Equal("工我", ImeEngine.Current.CandiList[0].Chinese);
    }

    /// <summary>
    /// Job 5: a cut covers the whole code, or there is none: a cut that stops early (qx), a cut past its prefixes
    /// (aaab) and a segment without candidates (he+n… in heng) leave the code shown with no candidates.
    /// </summary>
    [Fact]
    public void AnEmptyCodeCutCoversTheWholeCodeOrShowsNothing()
    {
        Boot("empty=2", ("main.txt", Table + "和\the\n那\tna\n"));
        var keyboard = StartKeyboard();
        foreach (var code in new[] { "qx", "aaab", "heng" })
        {
            keyboard.Command("type " + code);
            Assert.Equal(code, keyboard.Service.CurrentInputBuffer);
            Assert.Empty(ImeEngine.Current.CandiList);
            keyboard.Command("open");
        }
    }

    /// <summary>A dual entry inside a cut takes the keys it matched, also when the same keys follow.</summary>
    [Fact]
    public void ADualEntryInACutTakesTheKeysItMatched()
    {
        Boot("empty=2", ("main.txt", "我\tq\n们\tw\n"), ("assoc.txt", "我#门#w#0#0\n"));
        ImeEngine.Current.ProcessInput("qww", "");
        Assert.True(ImeEngine.Current.EmptyCuted);
        Assert.Equal("q w w", ImeEngine.Current.EmptyCutDisplayCode);
        Assert.Equal("我门们", ImeEngine.Current.CandiList[0].Chinese);
    }

    [Fact]
    public void ALeadKeySearchesItsLeadTable()
    {
        Boot("", ("lead.txt", "----leadkey=75\n北京\tbj\n背景\tbj\n"));
        var keyboard = StartKeyboard();
        keyboard.Command("touch '");
        keyboard.Command("touch '");
        Assert.Equal("''", keyboard.Service.CurrentInputBuffer); // a second lead key types its own character, as a hardware one does
        keyboard.Command("open");
        keyboard.Command("touch '");
        keyboard.Command("type bj");
        Assert.Equal(new[] { "北京", "背景" }, Texts(ImeEngine.Current.CandiList));
    }

    [Fact]
    public void ACommitOffersTheAssociationOfTheCommittedWord()
    {
        Boot();
        var keyboard = StartKeyboard();
        keyboard.Command("type q");
        keyboard.Command("touch 空格");

        Assert.Equal("我", keyboard.Field.Text);
        Assert.True(ImeEngine.Current.AssocSuccess);
        Assert.Equal(new[] { "们" }, Texts(ImeEngine.Current.CandiList));
    }

    /// <summary>A combine line ("&amp;") whose prefix holds options gives the next field to each form of the prefix.</summary>
    [Fact]
    public void ACombineLineWithPrefixOptionsAssociatesTheNextField()
    {
        Boot("", ("assoc.txt", "我[们|的]&工&&1&0\n"));
        var keyboard = StartKeyboard();
        keyboard.Command("type q");
        keyboard.Command("touch 空格");

        Assert.Equal(new[] { "工" }, Texts(ImeEngine.Current.CandiList));
    }

    [Fact]
    public void AnAutomaticWordIsOfferedSavedWhenChosenAndFoundAfterRestart()
    {
        var basePath = Boot();
        WaitFor(() => !ConfigManager.Current.IsMabiaoLading);
        var keyboard = StartKeyboard();
        foreach (var command in new[] { "type r", "touch 空格", "type a", "touch 空格", "type ra" })
        {
            keyboard.Command(command);
        }
        Assert.Equal(new[] { "的工" }, Texts(ImeEngine.Current.CandiList));
        keyboard.Command("candi 1");

        Assert.Equal("的工的工", keyboard.Field.Text);
        Assert.Equal("的工\tra\n", File.ReadAllText(Path.Combine(basePath, "wubi", "sys-autoword.txt")));
        ConfigManager.SetInstace(null);
        WaitFor(() => ConfigManager.Current.MainDb?.ContainsKey(ConfigManager.MAIN_MB_NAME) == true
            && ConfigManager.Current.MainDb[ConfigManager.MAIN_MB_NAME].Search("ra", 10, false, true)?.Any() == true);
        ConfigManager.Current.LoadConfig();
        ImeEngine.Current.ProcessInput("ra", "");
        Assert.Equal(new[] { "的工" }, Texts(ImeEngine.Current.CandiList));
    }

    /// <summary>Phrases whose codes collide with an earlier automatic word do not stop the longer ones being coded.</summary>
    [Fact]
    public void AutomaticWordsGoOnPastAPhraseWithAnEarlierCode()
    {
        Boot();
        WaitFor(() => !ConfigManager.Current.IsMabiaoLading);
        var keyboard = StartKeyboard();
        // 的式 and 的藏 both code raa; 式的藏 codes ara.
        foreach (var command in new[] { "type r", "touch 空格", "type aa", "touch 空格", "type r", "touch 空格", "type aa", "candi 2", "type ara" })
        {
            keyboard.Command(command);
        }
        Assert.Equal(new[] { "式的藏" }, Texts(ImeEngine.Current.CandiList));
    }

    /// <summary>
    /// Lines of the main table coded x#K-n replace candidate n of x in lead table K, x#K#删 deletes it, and a code K
    /// lacks gets the word; a slot past the candidates or a delete of a code K lacks changes nothing.
    /// </summary>
    [Fact]
    public void LeadReplacementLinesChangeDeleteOrAddOnlyWhatTheyName()
    {
        Boot("", ("lead.txt", "----leadkey=75\n北京\tbj\n背景\tbj\n北极星\tbjx\n"),
            ("main.txt", Table + "北平\tbj#75-1\n背景\tbj#75#删\n句号\tbj#75-5\n冰箱\tbx#75\n测试\tbjx#75#删\n办\tb#75#删\n"));
        var lead = ConfigManager.Current.LeadDb[39];
        Assert.Equal(new[] { "北平" }, Texts(lead.Search("bj", 10, false, true)));
        Assert.Equal(new[] { "冰箱" }, Texts(lead.Search("bx", 10, false, true)));
        Assert.Equal(new[] { "北极星" }, Texts(lead.Search("bjx", 10, false, true)));
        Assert.Empty(lead.Search("b", 10, false, true));
    }

    [Fact]
    public void TheExtraWordsOfAMultiWordLineFollowItsFirstWord()
    {
        Boot("", ("main.txt", Table + "----muiltcn=1\n甲乙\tjy\t丙丁\t戊己\n"));
        ImeEngine.Current.ProcessInput("jy", "");
        Assert.Equal(new[] { "甲乙", "丙丁", "戊己" }, Texts(ImeEngine.Current.FullCandiList));
    }

    [Fact]
    public void ACommitFollowedByADualCodeOffersTheDualEntryFirst()
    {
        Boot("", ("assoc.txt", "我#门#w#0#0\n"));
        var keyboard = StartKeyboard();
        keyboard.Command("type q");
        keyboard.Command("touch 空格");
        keyboard.Command("type w");

        Assert.Equal(new[] { "门", "们" }, Texts(ImeEngine.Current.CandiList));
        Assert.Equal(new[] { 1, 0 }, ImeEngine.Current.AssocIndex);
    }

    [Fact]
    public void PagingStopsAtTheLastAndTheFirstPage()
    {
        Boot();
        var engine = ImeEngine.Current;
        engine.ProcessInput("q", "");
        Assert.False(engine.HasNextPage);
        engine.ProcessInput("aa", "");
        engine.CurrentPage = 2;
        engine.GetCandiList();
        Assert.Empty(engine.CandiList);
        Assert.Empty(engine.AssocIndex);
        engine.CurrentPage = 1;
        engine.GetCandiList();
        Assert.Equal(new[] { "七" }, Texts(engine.CandiList));
        Assert.Equal(new[] { "式", "藏", "七" }, Texts(engine.FullCandiList));
    }

    [Fact]
    public void PinnedEntriesComeFirstAndDeletedOnesAreGone()
    {
        Boot("", ("main.txt", Table + "七\taa#固\n式\taa#删\n"));
        ImeEngine.Current.ProcessInput("aa", "");
        Assert.Equal(new[] { "七", "藏" }, Texts(ImeEngine.Current.FullCandiList));
    }

    [Fact]
    public void OmniSearchMatchesEveryKeyAtTheBacktick()
    {
        Boot();
        WaitFor(() => !ConfigManager.Current.IsMabiaoLading);
        ImeEngine.Current.ProcessInput("a`", "");
        Assert.True(ImeEngine.Current.OminiMode);
        Assert.Equal(new[] { "式", "藏", "七" }, Texts(ImeEngine.Current.FullCandiList));
    }

    [Fact]
    public void ScriptHooksRunAroundTheQueryAndTheCut()
    {
        Boot("empty=2", ("scripts/hooks.jsx", "#beforequery\nif (text == 'zz') return 'aa';\n#afterquery\ninstance.CandiList.Reverse();\n"
            + "#beforecut\nif (text == 'aw') return false;\n#aftercut\ninstance.CandiList.Clear();\n"));
        WaitFor(() => ConfigManager.Current.Engine != null);
        var engine = ImeEngine.Current;

        engine.ProcessInput("zz", "");
        Assert.Equal(new[] { "藏", "式" }, Texts(engine.CandiList));
        engine.ProcessInput("aw", "");
        Assert.False(engine.EmptyCuted);
        engine.ProcessInput("aq", "");
        Assert.True(engine.EmptyCuted);
        Assert.Empty(engine.CandiList);
    }

    /// <summary>With move=1, a long press on a candidate of the floating window moves it first, and it stays first.</summary>
    [Fact]
    public void MovingACandidateFirstKeepsItAfterRestart()
    {
        Boot("move=1\n[key]\nmy=a");
        var keyboard = new HardwareKeyboard();
        try
        {
            keyboard.Start();
            WaitFor(() => !ConfigManager.Current.IsMabiaoLading);
            Assert.True(keyboard.Command("keys aa"));
            Assert.True(keyboard.Command("candilong 2"));
        }
        finally
        {
            Android.Content.Res.Resources.System.Configuration.Keyboard = Android.Content.Res.KeyboardType.NoKeys;
        }
        var engine = ImeEngine.Current;
        Assert.Equal("", keyboard.Screen.Field.Text);
        Assert.Equal(new[] { "藏", "式" }, Texts(engine.CandiList));

        ConfigManager.SetInstace(null);
        WaitFor(() => ConfigManager.Current.MainDb?.ContainsKey(ConfigManager.MAIN_MB_NAME) == true
            && ConfigManager.Current.MainDb[ConfigManager.MAIN_MB_NAME].Search("aa", 10, false, true).Any(item => item.Chinese == "藏" && item.Index == 0));
        ConfigManager.Current.LoadConfig();
        engine.ProcessInput("aa", "");
        Assert.Equal(new[] { "藏", "式", "七" }, Texts(engine.FullCandiList));
    }

    /// <summary>
    /// Job 7: a '#' fix rule replaces the text when each segment holds at its own character (a literal after a
    /// code of several letters too); a failing segment, first or last, leaves the text as committed.
    /// </summary>
    [Fact]
    public void FixRulesReplaceOnlyWhenEverySegmentHolds()
    {
        Boot("\n[fix]\nenable=1\nfixlength=8\n[fix_mb]\n1=fix.txt",
            ("main.txt", Table + "在\tzai\n接\tjie\n见\tjian\n"), ("fix.txt", "zai#见\t再见\nzai#jie\t再接\n"));
        WaitFor(() => !ConfigManager.Current.IsMabiaoLading);
        typeof(FixTools).GetField("_singleWordMb", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)!.SetValue(null, null);
        var keyboard = StartKeyboard();
        foreach (var (first, second, field) in new[] { ("zai", "jian", "再见"), ("jian", "jie", "再见见接"), ("jie", "zai", "再见见接接在") })
        {
            keyboard.Command("type " + first);
            keyboard.Command("touch 空格");
            keyboard.Command("type " + second);
            keyboard.Command("touch 空格");
            Assert.Equal(field, keyboard.Field.Text);
        }
    }

    /// <summary>A fix file named from the user folder ($userpath$, the folder picked on the sync page) is read there.</summary>
    [Fact]
    public void AFixFileInTheUserFolderIsRead()
    {
        var basePath = Boot("\n[fix]\nenable=1\nfixlength=8\n[fix_mb]\n1=$userpath$/user-fix.txt");
        var folder = Directory.CreateDirectory(Path.Combine(Path.GetDirectoryName(basePath)!, "user")).FullName;
        File.WriteAllText(Path.Combine(folder, "user-fix.txt"), "我我\t我\n");
        var editor = Android.App.Application.Context.GetSharedPreferences("DirPermission", Android.Content.FileCreationMode.Private).Edit();
        editor.PutString("uriTree", folder);
        editor.Apply();
        WaitFor(() => !ConfigManager.Current.IsMabiaoLading);
        ConfigManager.Current.LoadConfig(forceLoad: true);

        Assert.Equal("我", FixTools.AutoFix("我", "我", out var haveFixed, out _));
        Assert.True(haveFixed);
    }

    [Fact]
    public void Hans2HantTurnsTheCandidatesTraditional()
    {
        Boot("hans2hant=1", ("hans2hant.txt", "们\t們\n"));
        VelmeRix.Maui.Converters.HansConverter.Init();
        ImeEngine.Current.ProcessInput("qw", "");
        Assert.Equal(new[] { "我們" }, Texts(ImeEngine.Current.CandiList));
        Assert.Equal("我们", ConfigManager.Current.MainDb[ConfigManager.MAIN_MB_NAME].Search("qw", 10, false, true).Single().Chinese);
    }

    static void WaitFor(Func<bool> done)
    {
        for (var i = 0; i < 400 && !done(); i++)
        {
            Thread.Sleep(50);
        }
        Assert.True(done());
    }
}
