namespace VelmeRix.Core.Management;

/// <summary>
/// Key codes of the soft keyboard that no real key sends.
/// </summary>
public enum LorbenorKeyBoardKeyType
{
    /// <summary>
    /// A skin code= entry that is neither a number, an ASCII_MAP name nor one character.
    /// </summary>
    KEYCODE_DUMMY_UDEF = int.MinValue
}
