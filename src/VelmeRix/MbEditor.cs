// Own code missing from the first commit: the user-dictionary editor (GAPS §2). Only the members its callers use;
// the editing itself comes with its own issue.
namespace VelmeRix;

/// <summary>
/// Stores learned words and candidate moves in the user files and the live tables.
/// </summary>
public class MbEditor
{
    public static MbEditor Current { get; } = new();

    /// <summary>
    /// Runs after every table load.
    /// </summary>
    public void LoadReset()
    {
    }

    public void AddItem(MaBiaoItem item, string file, bool flag)
    {
    }

    /// <summary>
    /// promoted was moved to the first place, displaced was there before.
    /// </summary>
    public void MoveOrder(BaseItem promoted, BaseItem displaced)
    {
    }
}
