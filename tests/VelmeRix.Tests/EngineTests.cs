namespace VelmeRix.Tests;

/// <summary>The engine reads a scheme from the config folder and its table answers codes.</summary>
public class EngineTests
{
    [Fact]
    public void SchemeLoadsAndMainTableAnswersCodes()
    {
        var basePath = TestPhone.Boot();
        TestPhone.WriteScheme(basePath, "[ime]\ncompress=0\n[main_mb]\n1=main.txt\n",
            ("main.txt", "工\ta\n戈\tagnt\n式\taa\n工工\taaaa\n藏\taa\n"));

        var config = ConfigManager.Current;
        config.LoadConfig();

        Assert.Equal(basePath, ConfigManager.BASE_PATH);
        Assert.Equal("wubi", ConfigManager.ActiveSchemeName);
        var main = config.MainDb[ConfigManager.MAIN_MB_NAME];
        Assert.Equal(new[] { "工" }, main.Search("a", 10, false, true).Select(i => i.Chinese));
        Assert.Equal(new[] { "式", "藏" }, main.Search("aa", 10, false, true).Select(i => i.Chinese));
        Assert.Empty(main.Search("zz", 10, false, true) ?? []);
    }

    /// <summary>The single characters of assist types moved to the main list are kept with the main ones only.</summary>
    [Fact]
    public void AssistTypesMovedToMainLeaveTheAssistSingleWords()
    {
        var basePath = TestPhone.Boot();
        TestPhone.WriteScheme(basePath, "[ime]\ncompress=0\nassisttomaintype=2\n[main_mb]\n1=main.txt\n[assist_1_mb]\n1=one.txt\n[assist_2_mb]\n1=two.txt\n",
            ("main.txt", "工\ta\n"), ("one.txt", "乙\tb\n"), ("two.txt", "丙\tc\n"));

        var config = ConfigManager.Current;
        config.LoadConfig();
        TestPhone.Idle();

        Assert.Equal(new[] { "乙" }, config.AssistSingleWords.Select(i => i.Chinese));
        Assert.Equal(new[] { "工", "丙" }, config.MainSingleWords.Select(i => i.Chinese));
    }
}
