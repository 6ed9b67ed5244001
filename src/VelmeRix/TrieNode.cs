namespace VelmeRix;

/// <summary>
/// A trie node keyed by the byte index of a key in ConfigManager.KeyMap. Written by
/// TrieSerializer, not MemoryPack.
/// </summary>
public class TrieNode
{
    /// <summary>
    /// Null until the first child is added.
    /// </summary>
    public CustomNodeDictionary ChildNode { get; set; }
    /// <summary>
    /// The first item of this code, -1 when there is none.
    /// </summary>
    public int MbIndex { get; set; } = -1;
    /// <summary>
    /// All items of this code once it has two or more; empty before that.
    /// </summary>
    public int[] MbItemIndexs { get; set; } = [];

    /// <summary>
    /// Drops the child maps that Remove has left empty, through the whole subtree, so that a
    /// leaf holds no map.
    /// </summary>
    public void TrimExcess()
    {
        if (ChildNode == null)
        {
            return;
        }
        if (!ChildNode.Any())
        {
            ChildNode = null;
            return;
        }
        foreach (var child in ChildNode.Values)
        {
            child.TrimExcess();
        }
    }
}
