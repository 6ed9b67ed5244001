using System.Text;

namespace VelmeRix;

/// <summary>
/// Writes a trie depth first. Each node is: MbIndex + 1, the count of MbItemIndexs and its
/// values, the count of children, then for each child its key byte followed by the child node.
/// Every number is a 7-bit encoded int, so -1 (stored as 0) and small indexes take one byte.
/// </summary>
public static class TrieSerializer
{
    public static byte[] Serialize(TrieNode node)
    {
        using var ms = new MemoryStream();
        using (var writer = new BinaryWriter(ms, Encoding.UTF8, true))
        {
            Write(writer, node);
        }
        return ms.ToArray();
    }

    public static TrieNode Deserialize(Stream stream)
    {
        using var reader = new BinaryReader(stream, Encoding.UTF8, true);
        return Read(reader);
    }

    static void Write(BinaryWriter writer, TrieNode node)
    {
        writer.Write7BitEncodedInt(node.MbIndex + 1);
        var indexs = node.MbItemIndexs ?? [];
        writer.Write7BitEncodedInt(indexs.Length);
        foreach (var index in indexs)
        {
            writer.Write7BitEncodedInt(index);
        }
        var children = node.ChildNode?.ToList() ?? [];
        writer.Write7BitEncodedInt(children.Count);
        foreach (var child in children)
        {
            writer.Write(child.Key);
            Write(writer, child.Value);
        }
    }

    static TrieNode Read(BinaryReader reader)
    {
        var node = new TrieNode();
        node.MbIndex = reader.Read7BitEncodedInt() - 1;
        var count = reader.Read7BitEncodedInt();
        if (count > 0)
        {
            var indexs = new int[count];
            for (var i = 0; i < count; i++)
            {
                indexs[i] = reader.Read7BitEncodedInt();
            }
            node.MbItemIndexs = indexs;
        }
        var childCount = reader.Read7BitEncodedInt();
        if (childCount > 0)
        {
            node.ChildNode = new CustomNodeDictionary();
            for (var i = 0; i < childCount; i++)
            {
                var key = reader.ReadByte();
                node.ChildNode.Add(key, Read(reader));
            }
        }
        return node;
    }
}
