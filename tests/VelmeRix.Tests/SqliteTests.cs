using System.Text;
using VelmeRix.Db;

namespace VelmeRix.Tests;

/// <summary>[ime] workmode=1 keeps the tables in SQLite; [fix_mb] .scel files become fix rules.</summary>
public class SqliteTests
{
    const string Ini = "[ime]\ncompress=0\nworkmode={0}\n[main_mb]\n1=main.txt\n[assist_1_mb]\n1=lead.txt\n[assoc_mb]\n1=assoc.txt\n";

    // Children are added out of key order (ab before aa), codes hold several items, a pinned one and an index.
    static readonly (string, string)[] Files =
    [
        ("main.txt", "节\tab\n工\ta\n式\taa\n藏\taa\n工工\taaaa\n节节\tabab\n花\tac\n戒\taa#固\n茂\tad\t2\n草\tab\n菜\tba\n工作\tawtw\n"),
        ("lead.txt", "----leadkey=75\n。\ta\n，\tb\n"),
        ("assoc.txt", "你#们#m#1#0\n"),
    ];

    static List<string> Answers(ConfigManager config)
    {
        string Show(IEnumerable<MaBiaoItem> items) => items == null ? "null" : string.Join(",", items.Select(i => i?.Chinese + ":" + i?.Code + ":" + i?.Index));
        var main = config.MainDb[ConfigManager.MAIN_MB_NAME];
        var answers = new List<string>();
        // "" and "z" cover the empty code and a code with no match.
        foreach (var code in new[] { "", "a", "aa", "ab", "abab", "ba", "aw", "z" })
        {
            answers.Add(Show(main.Search(code, 10, false, true)));
            answers.Add(Show(main.Search(code, 10, true, true)));
            answers.Add(Show(main.Search(code, 3, true, false)));
            answers.Add(Show(main.Search(code, 2, true, true)));
        }
        foreach (var text in new[] { "abac", "abab", "aaaaab", "baab", "aab", "ab", "a", "awtwab" })
        {
            var cut = main.Cut(text);
            answers.Add(cut == null ? "null" : string.Join("|", cut.SplitCodes) + " " + string.Join("|", cut.SplitResult.Select(Show)) + " " + cut.IsCuted);
        }
        answers.Add(Show(config.LeadDb[75].Search("a", 10, false, true)));
        answers.Add(Show(config.LeadDb[75].Search("", 10, true, true)));
        return answers;
    }

    [Fact]
    public void SqliteTablesAnswerAsTheTrieAndReopen()
    {
        var basePath = TestPhone.Boot();
        TestPhone.WriteScheme(basePath, string.Format(Ini, 0), Files);
        ConfigManager.Current.LoadConfig();
        var trie = Answers(ConfigManager.Current);
        Assert.IsType<TrieTreeDb>(ConfigManager.Current.MainDb[ConfigManager.MAIN_MB_NAME]);
        Assert.Contains("式:aa:2,藏:aa:3,戒:aa#固:7", trie);

        basePath = TestPhone.Boot();
        TestPhone.WriteScheme(basePath, string.Format(Ini, 1), Files);
        ConfigManager.Current.LoadConfig();
        Assert.IsType<SqliteDb>(ConfigManager.Current.MainDb[ConfigManager.MAIN_MB_NAME]);
        // The whole ordered list must match, so item order, limits and cut results all count, not
        // just the set of words.
        Assert.Equal(trie, Answers(ConfigManager.Current));
        var folder = Path.Combine(basePath, "wubi", ConfigManager.BINARY_MB_FOLDER);
        // The 75 in mb_1_75 follows leadkey=75 in lead.txt.
        Assert.True(File.Exists(Path.Combine(folder, "mb_0_0.db")));
        Assert.True(File.Exists(Path.Combine(folder, "mb_1_75.db")));

        // A restart opens the .db files through mb.config.bin instead of reading the text tables.
        File.Delete(Path.Combine(basePath, "wubi", "main.txt"));
        TestPhone.Idle();
        // Dropping the instance makes the next LoadConfig start as a restart would.
        ConfigManager.SetInstace(null);
        ConfigManager.Current.LoadConfig();
        Assert.Equal(trie, Answers(ConfigManager.Current));
    }

    /// <summary>Job 12: in work mode 1, MainPage's 重载码表 rebuilds the SQLite tables from the text tables.</summary>
    [Fact]
    public void ReloadRebuildsTheSqliteTables()
    {
        var basePath = TestPhone.Boot();
        TestPhone.WriteScheme(basePath, string.Format(Ini, 1), Files);
        using var app = new Device.AppScreen();
        app.Launch();
        TestPhone.Idle();
        // The word is appended after launch, so only the reload can bring it into the table.
        File.AppendAllText(Path.Combine(basePath, "wubi", "main.txt"), "新\tzz\n");
        Assert.True(app.Command("tap 重载码表"));
        Assert.True(app.Command("yes"));
        TestPhone.Idle();
        Assert.Equal("新", ConfigManager.Current.MainDb[ConfigManager.MAIN_MB_NAME].Search("zz", 10, false, true).Single().Chinese);
    }

    /// <summary>A tiny .scel: the word-group count at 0x120, the pinyin table at 0x1540, the groups at 0x2628.</summary>
    static byte[] Scel(params (string Word, string[] PinYin)[] words)
    {
        var pys = words.SelectMany(w => w.PinYin).Distinct().ToList();
        var ms = new MemoryStream();
        var w = new BinaryWriter(ms);
        // SetLength zero-fills every gap up to the groups, so the unwritten header bytes read as
        // zero.
        ms.SetLength(0x2628);
        ms.Position = 0x120;
        w.Write(words.Length);
        ms.Position = 0x130;
        w.Write(Encoding.Unicode.GetBytes("测试词库"));
        ms.Position = 0x1540;
        w.Write(pys.Count);
        foreach (var py in pys)
        {
            // pys holds distinct entries, so IndexOf gives each pinyin its own index: an=0,
            // zhuang=1 … ru=5.
            w.Write((short)pys.IndexOf(py));
            // The length is in bytes of UTF-16, two per char: "zhuang" gives 12.
            w.Write((short)(py.Length * 2));
            w.Write(Encoding.Unicode.GetBytes(py));
        }
        ms.Position = 0x2628;
        foreach (var (word, pinyin) in words)
        {
            w.Write((short)1);
            // This is the byte length of the index list: four syllables give 8.
            w.Write((short)(pinyin.Length * 2));
            foreach (var py in pinyin)
                w.Write((short)pys.IndexOf(py));
            w.Write((short)(word.Length * 2));
            w.Write(Encoding.Unicode.GetBytes(word));
            // Each word is followed by a 10-byte extra block, left zero.
            w.Write((short)10);
            w.Write(new byte[10]);
        }
        return ms.ToArray();
    }

    [Fact]
    public void ScelFileYieldsFixRules()
    {
        var basePath = TestPhone.Boot();
        TestPhone.WriteScheme(basePath,
            "[ime]\ncompress=0\nworkmode=1\n[main_mb]\n1=main.txt\n[assoc_mb]\n1=assoc.txt\n[fix]\nenable=1\nfixlength=8\n[fix_mb]\n1=words.scel\n" +
            "[sp_sm]\nv=zh\ni=ch\nu=sh\nk=sh\n[sp_ym]\nd=uang,iang\nh=ang\n[zero_sm]\nan=aj\n",
            ("main.txt", "按\taj\n安\taj\n装\tvd\n方\tfh\n法\tfa\n输\tuu\n书\tku\n入\tru\n"),
            ("assoc.txt", "你#们#m#1#0\n"));
        // 安装方法 types as 按装方法 (an=aj by [zero_sm], zh+uang=vd, f+ang=fh); 输入方法 as 书入方法 (sh is k, the first
        // key naming it); 方法 is too short.
        File.WriteAllBytes(Path.Combine(basePath, "wubi", "words.scel"), Scel(
            ("安装方法", ["an", "zhuang", "fang", "fa"]), ("输入方法", ["shu", "ru", "fang", "fa"]), ("方法", ["fang", "fa"])));

        ConfigManager.Current.LoadConfig();
        var config = ConfigManager.Current;
        // FixMb can still be filling after LoadConfig returns, so this polls for both rules for at
        // most 100 × 50 ms = 5 s.
        for (var i = 0; i < 100 && config.FixMb.Count < 2; i++)
            Thread.Sleep(50);

        Assert.Equal(["按装方法>安装方法", "书入方法>输入方法"], config.FixMb.Select(f => f.Syntax + ">" + f.Chinese));
        Assert.Equal("安装方法", FixTools.AutoFix("", "按装方法", out var haveFixed, out _));
        Assert.True(haveFixed);
    }
}
