using MemoryPack;

namespace VelmeRix.Maui;

/// <summary>
/// One clipboard history entry; the history is saved as List&lt;ClipItem&gt; in clip.bin.
/// </summary>
[MemoryPackable]
public partial class ClipItem
{
    public string Content { get; set; }

    public DateTime ClipTime { get; set; }

    public bool Pined { get; set; }
}

/// <summary>
/// One grapheme of a clipboard text in the split view.
/// </summary>
public class ClipSpiltItem
{
    public string Value { get; init; }

    public int Position { get; init; }

    public bool IsSelected { get; set; }
}

/// <summary>
/// One symbol in the symbol panel.
/// </summary>
public class SymbolItem
{
    public string Value { get; set; }
}
