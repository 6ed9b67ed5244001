namespace VelmeRix.Maui;

/// <summary>
/// Clipboard history, newest first, kept in the config folder (clip.bin). At most [ime] clipmaxcount
/// entries; unpinned entries older than [ime] clipkeepdays days are dropped.
/// </summary>
public static class ClipTools
{
    public static List<ClipItem> ClipItems { get; set; } = [];

    private static string FilePath => Path.Combine(ConfigManager.BASE_PATH, "clip.bin");

    public static void LoadClipItems()
    {
        ClipItems = FilePath.DeserializeFromFile<List<ClipItem>>(false) ?? [];
        RemoveExpiredItems();
    }

    /// <summary>
    /// The text goes first; an entry with the same text moves up and keeps its pin. Past the limit the
    /// oldest unpinned entries go.
    /// </summary>
    public static void AddItem(string content)
    {
        var old = ClipItems.FirstOrDefault(item => item.Content == content);
        if (old != null)
        {
            ClipItems.Remove(old);
        }
        ClipItems.Insert(0, new ClipItem { Content = content, ClipTime = DateTime.Now, Pined = old?.Pined ?? false });
        for (var i = ClipItems.Count - 1; i >= 0 && ClipItems.Count > ConfigManager.Current.ClipMaxCount; i--)
        {
            if (!ClipItems[i].Pined)
            {
                ClipItems.RemoveAt(i);
            }
        }
        Save();
    }

    /// <summary>
    /// Pins the entry, or unpins a pinned one.
    /// </summary>
    public static void PinItem(string content)
    {
        var item = ClipItems.FirstOrDefault(item => item.Content == content);
        if (item != null)
        {
            item.Pined = !item.Pined;
            Save();
        }
    }

    public static Task RemoveItem(string content)
    {
        ClipItems.RemoveAll(item => item.Content == content);
        Save();
        return Task.CompletedTask;
    }

    public static void RemoveExpiredItems()
    {
        var expired = DateTime.Now.AddDays(-ConfigManager.Current.ClipKeepDays);
        if (ClipItems.RemoveAll(item => !item.Pined && item.ClipTime < expired) > 0)
        {
            Save();
        }
    }

    private static void Save()
    {
        ClipItems.SerializeToFile(FilePath, false);
    }
}
