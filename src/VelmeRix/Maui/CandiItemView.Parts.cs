namespace VelmeRix.Maui;

public partial class CandiItemView<T>
{
    /// <summary>
    /// Shows the value by its type; a symbol tab shows its name.
    /// </summary>
    private void ShowValue()
    {
        Text = _value switch
        {
            ClipItem clip => clip.Content,
            BaseItem item => item.Chinese,
            SymbolItem symbol => symbol.Value,
            ClipSpiltItem spilt => spilt.Value,
            KeyValuePair<string, string> tab => tab.Key,
            _ => _value?.ToString()
        };
    }

    /// <summary>
    /// Recolours a split-clip cell (ClipSpiltBtnCheckColor, ClipSpiltTextCheckColor). Members only
    /// for now; the colours come with the panels issue.
    /// </summary>
    public void ChangeColor(bool selected)
    {
    }

    /// <summary>
    /// Key-press feedback ([kb] vibrator, vibratortime, vibratorstrength). Members only for now.
    /// </summary>
    public void PerformTouchFeedback()
    {
    }
}
