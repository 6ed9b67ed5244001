using View = Android.Views.View;

namespace VelmeRix.Maui;

/// <summary>
/// The panels in subLayout: clipboard, all candidates, symbols. Members only for now; the panels
/// come with the panels issue.
/// </summary>
public partial class InputService
{
    public void ShowClipView(List<ClipItem> list)
    {
    }

    public void ShowAllCandiView()
    {
    }

    /// <summary>
    /// Draws the panel background (SubContentBackImage, SubContentBackColor) on view.
    /// </summary>
    private void DrawMainBackground(View view)
    {
    }

    /// <summary>
    /// Draws the background of the panel content (detailView).
    /// </summary>
    private void DrawContentBackground()
    {
    }
}
