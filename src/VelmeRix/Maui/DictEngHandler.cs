namespace VelmeRix.Maui;

/// <summary>
/// English word source of the dictionary engine ([dict] enable=1): the scheme's engword.txt, one word
/// a line. Search gives up to [ime] engwordcount words that start with a code; ExtendCandiConverter
/// places them at [ime] engwordpos.
/// </summary>
public static class DictEngHandler
{
    public const string FILE_NAME = "engword.txt";

    private static List<string> _words = [];

    public static void Init()
    {
        var path = Path.Combine(ConfigManager.BASE_PATH, ConfigManager.ActiveSchemeName, FILE_NAME);
        _words = ConfigManager.Current.EnableDict && File.Exists(path)
            ? File.ReadLines(path).Where(word => word.Length > 0).ToList()
            : [];
    }

    public static List<string> Search(string code)
    {
        if (string.IsNullOrEmpty(code))
        {
            return [];
        }
        return _words.Where(word => word.StartsWith(code, StringComparison.OrdinalIgnoreCase))
            .Take(ConfigManager.Current.EngWordCount).ToList();
    }
}
