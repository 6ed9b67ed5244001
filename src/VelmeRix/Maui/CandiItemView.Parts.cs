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
    /// Recolours a split-clip cell: ClipSpiltBtnCheckColor/ClipSpiltTextCheckColor when selected, else
    /// the item colours TabItemColor/ItemTextColor.
    /// </summary>
    public void ChangeColor(bool selected)
    {
        var keyboard = Common.KeyboardLoader.Keyboards[0];
        var night = _inputService.CandiViewIsNightMode() ? 1 : 0;
        var back = selected ? keyboard.ClipSpiltBtnCheckColor : keyboard.TabItemColor;
        var text = selected ? keyboard.ClipSpiltTextCheckColor : keyboard.ItemTextColor;
        if (back != null)
        {
            SetBackgroundColor(back[night]);
        }
        if (text != null)
        {
            SetTextColor(text[night]);
        }
    }

    /// <summary>
    /// Key-press feedback: a vibration when [kb] vibrator is on ([kb] vibratortime, vibratorstrength).
    /// </summary>
    public void PerformTouchFeedback()
    {
        if (ConfigManager.Current.Vibrator > 0)
        {
            var time = ConfigManager.Current.VibratorTime > 0 ? ConfigManager.Current.VibratorTime : 20;
            var strength = ConfigManager.Current.VibratorStrength > 0 ? ConfigManager.Current.VibratorStrength : Android.OS.VibrationEffect.DefaultAmplitude;
            (_context.GetSystemService(Android.Content.Context.VibratorService) as Android.OS.Vibrator)?.Vibrate(Android.OS.VibrationEffect.CreateOneShot(time, strength));
        }
    }
}
