// Own code missing from the first commit: the Sogou .scel import of [fix_mb] (GAPS §2). Only the members
// ConfigManager.DealSogouScel uses; the import itself comes with its own issue.
using Cymeza.IMEWLConverter.Entities;

namespace VelmeRix;

public static class SogouConvert
{
    /// <summary>
    /// Reads the word library at a local path or http(s) URL.
    /// </summary>
    public static List<WordLibrary> Parse(string path)
    {
        return [];
    }
}

/// <summary>
/// Turns a parsed word library into fix rules of ConfigManager.FixMb.
/// </summary>
public class SogouConvertTarget
{
    public List<WordLibrary> Words { get; }

    public SogouConvertTarget(List<WordLibrary> words)
    {
        Words = words;
    }

    public void ApplyMetadata()
    {
    }

    public void ApplyPyTable()
    {
    }

    public void ApplyWordPy()
    {
    }
}
