/*
 * Settings object marked [MemoryPackable], so MemoryPack can serialize it to bytes and back.
 */
using MemoryPack;

namespace VelmeRix;

[MemoryPackable]
public partial class MaBiaoConfig
{
    public string[] LeadKey { get; set; }
    public string Syntax { get; set; }
    public string ConfigFilePath { get; set; }
    public byte CandiPos { get; set; }
    public byte IsMuiltCn { get; set; }

    public string SkinConfigPath { get; set; }
}
