namespace VelmeRix;

/// <summary>
/// Tells the cut of an empty code (TrieTreeDb.Cut) whether two segments join into a phrase of
/// the main table.
/// </summary>
public static class EmptyCutter
{
    /// <summary>
    /// The phrases (texts of more than one character) of the main table, made on first use since
    /// the tables may still be loading when the keyboard starts.
    /// </summary>
    private static HashSet<string>? _phrases;

    public static void Init()
    {
        _phrases = null;
    }

    public static void Release()
    {
        _phrases = null;
    }

    /// <summary>
    /// Whether the previous and the current segment candidates join into a phrase: the phrase item
    /// and the list to keep, both non-null when they do. The item is the previous candidate that
    /// begins the phrase, the list the current candidates that end one after it.
    /// </summary>
    public static (MaBiaoItem? Item1, List<MaBiaoItem>? Item2) PhraseExist(List<MaBiaoItem> prev, List<MaBiaoItem> cur)
    {
        if (_phrases == null)
        {
            if (!ConfigManager.Current.MainDb.TryGetValue(ConfigManager.MAIN_MB_NAME, out var main))
            {
                return (null, null);
            }
            _phrases = main.Search("", main.MaxCount, true, true).Select(item => item.Chinese).Where(text => text?.Length > 1).ToHashSet();
        }
        foreach (var item in prev)
        {
            var keep = cur.Where(next => next != null && _phrases.Contains(item.Chinese + next.Chinese)).ToList();
            if (keep.Count > 0)
            {
                return (item, keep);
            }
        }
        return (null, null);
    }
}
