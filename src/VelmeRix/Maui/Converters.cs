namespace VelmeRix.Maui.Converters;

/// <summary>
/// Extension dictionary ([ime] extenddict=1): the scheme's extenddict.txt, lines "word&lt;TAB&gt;extra",
/// gives extra candidates for a word; ExtendCandiConverter offers them.
/// </summary>
public static class ExtendDictConverter
{
    public const string FILE_NAME = "extenddict.txt";

    public static Dictionary<string, List<string>> Items { get; private set; } = new();

    public static void Init()
    {
        var items = new Dictionary<string, List<string>>();
        var path = Path.Combine(ConfigManager.BASE_PATH, ConfigManager.ActiveSchemeName, FILE_NAME);
        if (ConfigManager.Current.ExtendDict && File.Exists(path))
        {
            foreach (var line in File.ReadLines(path))
            {
                var fields = line.Split('\t');
                if (fields.Length < 2)
                {
                    continue;
                }
                if (!items.TryGetValue(fields[0], out var extras))
                {
                    items[fields[0]] = extras = new List<string>();
                }
                extras.Add(fields[1]);
            }
        }
        Items = items;
    }
}

/// <summary>
/// Extra candidates ([ime] extendcandi=1), added to ImeEngine.Current.CandiList after a search: the
/// extension-dictionary words of a candidate right after it ([ime] dictpos places them further on),
/// and the English words of the code at [ime] engwordpos.
/// </summary>
public static class ExtendCandiConverter
{
    /// <summary>
    /// Nothing to load: the extra candidates come from ExtendDictConverter and DictEngHandler.
    /// </summary>
    public static void Init()
    {
    }

    public static void ExntendCandi(string chinese, int index)
    {
        var list = ImeEngine.Current.CandiList;
        var code = (list[index] as MaBiaoItem)?.Code ?? ImeEngine.Current.CurrentText;
        if (ExtendDictConverter.Items.TryGetValue(chinese, out var extras))
        {
            var position = Math.Min(index + 1 + Math.Max(ConfigManager.Current.DictPosition, 0), list.Count);
            foreach (var extra in extras.Where(e => list.All(item => item.Chinese != e)))
            {
                list.Insert(position++, new MaBiaoItem { Code = code, Chinese = extra });
            }
        }
        var engPosition = Math.Min(Math.Max(ConfigManager.Current.EngWordPos, 0), list.Count);
        foreach (var word in DictEngHandler.Search(ImeEngine.Current.CurrentText).Where(w => list.All(item => item.Chinese != w)))
        {
            list.Insert(engPosition++, new MaBiaoItem { Code = ImeEngine.Current.CurrentText, Chinese = word });
        }
    }
}

/// <summary>
/// Simplified to traditional conversion ([ime] hans2hant=1): the scheme's hans2hant.txt, lines
/// "简&lt;TAB&gt;繁" of one character each. The engine passes candidates through Convert when the
/// setting is on; the map is loaded whatever the setting, since the settings page switches it at run time.
/// </summary>
public static class HansConverter
{
    public const string FILE_NAME = "hans2hant.txt";

    private static Dictionary<char, char> _map = new();

    public static void Init()
    {
        var map = new Dictionary<char, char>();
        var path = Path.Combine(ConfigManager.BASE_PATH, ConfigManager.ActiveSchemeName, FILE_NAME);
        if (File.Exists(path))
        {
            foreach (var line in File.ReadLines(path))
            {
                var fields = line.Split('\t');
                if (fields.Length >= 2 && fields[0].Length == 1 && fields[1].Length == 1)
                {
                    map[fields[0][0]] = fields[1][0];
                }
            }
        }
        _map = map;
    }

    public static string Convert(string text)
    {
        if (string.IsNullOrEmpty(text) || _map.Count == 0)
        {
            return text;
        }
        var chars = text.ToCharArray();
        for (var i = 0; i < chars.Length; i++)
        {
            if (_map.TryGetValue(chars[i], out var hant))
            {
                chars[i] = hant;
            }
        }
        return new string(chars);
    }
}
