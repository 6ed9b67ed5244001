namespace VelmeRix.Maui;

/// <summary>
/// Clipboard history, newest first. Members only for now; storage comes with the clipboard issue.
/// </summary>
public static class ClipTools
{
    public static List<ClipItem> ClipItems { get; set; } = [];

    public static void LoadClipItems()
    {
    }

    public static void AddItem(string content)
    {
    }

    public static void PinItem(string content)
    {
    }

    public static Task RemoveItem(string content)
    {
        return Task.CompletedTask;
    }

    public static void RemoveExpiredItems()
    {
    }
}
