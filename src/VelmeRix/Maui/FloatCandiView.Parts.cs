using Android.OS;
using CustomKeyboard = VelmeRix.Maui.Common.CustomKeyboard;

namespace VelmeRix.Maui;

partial class FloatCandiView
{
    public partial class FloatCandiItemView
    {
        /// <summary>
        /// Renders the candidate text in the FloatCandi* colours, the selected
        /// one in the Sel colours; a CandidateItemType.FirstLoad placeholder shows nothing.
        /// </summary>
        public void DrawValue()
        {
            if (_value is MaBiaoItem { Type: CandidateItemType.FirstLoad })
            {
                Text = string.Empty;
                return;
            }
            var keyboard = Common.KeyboardLoader.Keyboards[0];
            var night = _inputService.CandiViewIsNightMode() ? 1 : 0;
            Text = _value?.Chinese;
            var color = IsSelected ? keyboard.FloatCandiSelColor : keyboard.FloatCandiColor;
            if (color != null)
            {
                SetTextColor(color[night]);
            }
        }

        /// <summary>
        /// Key-press feedback: a vibration when [kb] vibrator is on.
        /// </summary>
        public void PerformTouchFeedback()
        {
            if (ConfigManager.Current.Vibrator > 0)
            {
                var time = ConfigManager.Current.VibratorTime > 0 ? ConfigManager.Current.VibratorTime : 20;
                var strength = ConfigManager.Current.VibratorStrength > 0 ? ConfigManager.Current.VibratorStrength : VibrationEffect.DefaultAmplitude;
                (_context.GetSystemService(Android.Content.Context.VibratorService) as Vibrator)?.Vibrate(VibrationEffect.CreateOneShot(time, strength));
            }
        }
    }

    /// <summary>
    /// Background of the popup (FloatCandiBackgroundColor).
    /// </summary>
    public void SetBackGround(CustomKeyboard keyboard, bool nightMode)
    {
        var night = nightMode ? 1 : 0;
        if (keyboard.FloatCandiBackgroundColor != null)
        {
            _host?.SetBackgroundColor(keyboard.FloatCandiBackgroundColor[night]);
        }
    }
}
