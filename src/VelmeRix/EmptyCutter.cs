// Own code missing from the first commit: the phrase check of the empty-code cut (GAPS §2). Only the members its
// callers use; the check itself comes with its own issue.
namespace VelmeRix;

public static class EmptyCutter
{
    public static void Init()
    {
    }

    public static void Release()
    {
    }

    /// <summary>
    /// Whether the previous and the current segment candidates join into a phrase: the phrase item
    /// and the list to keep, both non-null when they do.
    /// </summary>
    public static (MaBiaoItem? Item1, List<MaBiaoItem>? Item2) PhraseExist(List<MaBiaoItem> prev, List<MaBiaoItem> cur)
    {
        return (null, null);
    }
}
