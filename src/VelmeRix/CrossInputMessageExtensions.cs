using MemoryPack;

namespace VelmeRix;

/// <summary>The MemoryPack form of a cross-device input message.</summary>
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
