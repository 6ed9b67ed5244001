using MemoryPack;

namespace VelmeRix;

/// <summary>
/// Which table files were built into which caches, and when. MemoryPack stores members in
/// declared order, so reordering them breaks an existing mb.config.bin.
/// </summary>
[MemoryPackable]
public partial class MabiaoFileConfig
{
    /// <summary>
    /// Main table key ("main", "assist") to its cache file prefix "mb." + key.
    /// </summary>
    public Dictionary<string, string> MainTreeFiles { get; set; } = new();
    /// <summary>
    /// Lead key code to its cache file prefix "mb." + key.
    /// </summary>
    public Dictionary<uint, string> LeadTreeFiles { get; set; } = new();
    /// <summary>
    /// Key codes that start a lead table.
    /// </summary>
    public List<uint> LeadKeys { get; set; } = new();
    public List<string> LeadFiles { get; set; } = new();
    public Dictionary<uint, MaBiaoConfig> MaBiaoConfigs { get; set; } = new();
    public Dictionary<string, DateTime> MainFileLoadedTime { get; set; } = new();
    public Dictionary<string, DateTime> AssistFileLoadedTime { get; set; } = new();
    public Dictionary<string, DateTime> AssocFileLoadedTime { get; set; } = new();
}
