using MemoryPack;

namespace VelmeRix;

/// <summary>
/// Base of every candidate shown in the candidate lists. Not persisted itself.
/// </summary>
public class BaseItem
{
    public string Chinese { get; set; }
}

/// <summary>
/// One code-table entry. MemoryPack stores members in declared order (the inherited Chinese
/// included), so reordering them breaks existing mb.*.bin files.
/// </summary>
[MemoryPackable]
public partial class MaBiaoItem : BaseItem
{
    public string Code { get; set; }
    /// <summary>
    /// -1 means "no position": new MaBiaoItem() is ConfigManager.EmptyMbItem, and the service
    /// commits an item only when its Index is 0 or more.
    /// </summary>
    public int Index { get; set; } = -1;
    public byte Type { get; set; }
}

/// <summary>
/// A "dual" follow-up candidate: Code typed right after the committed text Prefix.
/// </summary>
[MemoryPackable]
public partial class DualMbItem : MaBiaoItem
{
    public string Prefix { get; set; }
    /// <summary>
    /// The committed prefix is deleted when this item is chosen.
    /// </summary>
    public bool RemovePrefix { get; set; }
}

/// <summary>
/// An association candidate offered after the committed text Prefix.
/// </summary>
[MemoryPackable]
public partial class AssocMbItem : MaBiaoItem
{
    public string Prefix { get; set; }
    public bool RemovePrefix { get; set; }
}

/// <summary>
/// A history-completion word (sys-history.txt) with its rank.
/// </summary>
[MemoryPackable]
public partial class HistoryMbItem : BaseItem
{
    public int Index { get; set; }
}

/// <summary>
/// An auto-correction rule: text matching Syntax is replaced by Chinese. Index is its position
/// in ConfigManager.FixMb.
/// </summary>
[MemoryPackable]
public partial class FixMbItem
{
    public string Syntax { get; set; }
    public string Chinese { get; set; }
    public int Index { get; set; }
}

/// <summary>
/// Result of cutting an empty code into segments: SplitResult[i] holds the candidates of
/// SplitCodes[i]. Not persisted.
/// </summary>
public class EmptyCutModel
{
    public List<string> SplitCodes { get; init; } = [];
    public List<List<MaBiaoItem>> SplitResult { get; init; } = [];
    public bool IsCuted { get; init; }
}

/// <summary>
/// Two entries are the same candidate when both Code and Chinese are equal.
/// </summary>
public class MabiaoItemComparer : IEqualityComparer<MaBiaoItem>
{
    public bool Equals(MaBiaoItem x, MaBiaoItem y)
    {
        if (ReferenceEquals(x, y)) return true;
        if (x == null || y == null) return false;
        return x.Code == y.Code && x.Chinese == y.Chinese;
    }

    public int GetHashCode(MaBiaoItem obj)
    {
        return HashCode.Combine(obj.Code, obj.Chinese);
    }
}
