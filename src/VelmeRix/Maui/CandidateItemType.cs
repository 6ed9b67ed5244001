namespace VelmeRix.Maui;

/// <summary>
/// Values of MaBiaoItem.Type that mark items the views make themselves, not table entries.
/// </summary>
public static class CandidateItemType
{
    /// <summary>
    /// Placeholder item of an empty floating list. 255 also hides the hint code (MbItemTools).
    /// </summary>
    public const byte FirstLoad = 255;
}
