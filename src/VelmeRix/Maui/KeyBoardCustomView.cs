using Android.Runtime;
using VelmeRix.Maui.Common;
using Context = Android.Content.Context;
using IAttributeSet = Android.Util.IAttributeSet;

namespace VelmeRix.Maui;

/// <summary>
/// The soft keyboard with its candidate bar, inflated from keyboard_view as Resource.Id.keyboard.
/// Members only for now: drawing, touches and feedback come with the keyboard issue.
/// </summary>
class KeyBoardCustomView : BaseCandiView
{
    public KeyBoardCustomView(Context context, IAttributeSet attrs) : base(context, attrs)
    {
    }

    protected KeyBoardCustomView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
    {
    }

    /// <summary>
    /// Position in KeyboardLoader.Keyboards of the keyboard shown.
    /// </summary>
    public int KeyboardIndex { get; private set; }

    public bool IsNightMode { get; private set; }

    public void InitKeyboard(int index)
    {
        KeyboardIndex = index;
        Keyboard = KeyboardLoader.Keyboards[index];
    }

    public bool ReadIsNightMode()
    {
        return ConfigManager.Current.IsNightMode;
    }

    public void CheckIsNightMode()
    {
        IsNightMode = ReadIsNightMode();
    }

    public override void CleanCandiRegion(bool force = true, bool drawCandi = false)
    {
    }

    public override void ShowCandiList(bool forceReturn = false)
    {
    }

    /// <param name="index">-1 keeps the current keyboard</param>
    public override void ToggleKeyBoard(int index, bool force = false)
    {
        if (index >= 0)
        {
            InitKeyboard(index);
        }
    }

    public override void ShowClipboard()
    {
    }

    public override void ResetToDefaultState()
    {
    }

    public void ReloadKeyBoard()
    {
    }

    public override void ReloadKeyBoard(bool force)
    {
    }

    public override void ReloadKeyBoard(int index)
    {
    }

    public override void ChangeNightMode()
    {
    }
}
