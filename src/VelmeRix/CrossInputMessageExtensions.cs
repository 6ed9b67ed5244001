// Own code missing from the first commit: the MemoryPack form of a cross-device input message (GAPS §2).
using MemoryPack;

namespace VelmeRix;

public static class CrossInputMessageExtensions
{
    /// <summary>
    /// The receiver reads it back with MemoryPackSerializer.Deserialize&lt;CrossInputMessage&gt;.
    /// </summary>
    public static byte[] Serialize(this CrossInputMessage msg)
    {
        return MemoryPackSerializer.Serialize(msg);
    }
}
