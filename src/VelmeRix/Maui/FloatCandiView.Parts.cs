using CustomKeyboard = VelmeRix.Maui.Common.CustomKeyboard;

namespace VelmeRix.Maui;

partial class FloatCandiView
{
    public partial class FloatCandiItemView
    {
        /// <summary>
        /// Renders the candidate (text, code, order number); a CandidateItemType.FirstLoad
        /// placeholder shows nothing. Members only for now: the real drawing comes with the panels
        /// issue.
        /// </summary>
        public void DrawValue()
        {
            Text = _value is MaBiaoItem { Type: CandidateItemType.FirstLoad } ? string.Empty : _value?.Chinese;
        }

        /// <summary>
        /// Key-press feedback. Members only for now.
        /// </summary>
        public void PerformTouchFeedback()
        {
        }
    }

    /// <summary>
    /// Background, border and shadow of the popup (FloatCandiBackgroundColor,
    /// FloatCandiBorderColor, FloatShadowRadius). Members only for now.
    /// </summary>
    public void SetBackGround(CustomKeyboard keyboard, bool nightMode)
    {
    }
}
