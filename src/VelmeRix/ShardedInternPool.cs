/*
 * Interns strings in two phases, with all state held in static fields. In the build phase, each
 * distinct string is copied once into mutable ordinal dictionaries, and Intern returns that stored
 * copy. The dictionaries are split by length into short and long groups, and by hash into shards
 * within each group. BuildCompleted turns every shard into a read-only FrozenDictionary; after
 * that, Intern only looks strings up and never adds any. ReBuild drops the frozen shards and
 * starts the build phase again with empty ones.
 */
using System.Collections.Frozen;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelmeRix;

public static class ShardedInternPool
{
    /// <summary>
    /// Strings up to and including this length go to the short shards, so a 16-char string is short
    /// and a 17-char one is long.
    /// </summary>
    private const int ShortStringThreshold = 16;

    private const int ShortShardCount = 8;
    private const int LongShardCount = 2;

    private static Dictionary<string, string>[] _shortShards;
    private static Dictionary<string, string>[] _longShards;

    private static FrozenDictionary<string, string>[] _frozenShortShards;
    private static FrozenDictionary<string, string>[] _frozenLongShards;

    static ShardedInternPool()
    {
        _shortShards = CreateShards(ShortShardCount, 1024);
        _longShards = CreateShards(LongShardCount, 256);
    }

    private static Dictionary<string, string>[] CreateShards(int shardCount, int initialCapacity)
    {
        var shards = new Dictionary<string, string>[shardCount];
        for (var i = 0; i < shardCount; i++)
            shards[i] = new Dictionary<string, string>(initialCapacity, StringComparer.Ordinal);
        return shards;
    }

    private static int GetShardIndex(string str, int shardCount)
    {
        // Folds the high 16 bits into the low 16 before the modulo, e.g. hash 0x12345678 gives
        // 0x1234 ^ 0x5678 = 0x444C = 17484, and 17484 % 8 = 4. The string hash is fixed within one
        // process, so a string picks the same shard before and after freezing.
        var hash = (uint)str.GetHashCode();
        hash = (hash >> 16) ^ (hash & 0xFFFF);
        return (int)(hash % shardCount);
    }

    /// <summary>
    /// Each frozen shard keeps the index of its mutable source, so GetShardIndex still finds every
    /// string. The method then forces a full collection and prints the managed heap in whole
    /// megabytes, where integer division turns 5,500,000 bytes into 5.
    /// </summary>
    public static void BuildCompleted()
    {
        if (_shortShards != null) _frozenShortShards = FreezeShards(_shortShards);
        if (_longShards != null) _frozenLongShards = FreezeShards(_longShards);

        _shortShards = null;
        _longShards = null;
        GC.Collect();
        GC.WaitForPendingFinalizers();
        Console.WriteLine(GC.GetTotalMemory(true) / 1024 / 1024);
    }

    /// <summary>
    /// Intern returns to the dynamic path because it tests _frozenShortShards for null; the long
    /// shards here start at capacity 32 rather than 256.
    /// </summary>
    public static void ReBuild()
    {
        _frozenLongShards = null;
        _frozenShortShards = null;
        _shortShards = CreateShards(ShortShardCount, 1024);
        _longShards = CreateShards(LongShardCount, 32);
    }

    private static FrozenDictionary<string, string>[] FreezeShards(Dictionary<string, string>[] shards)
    {
        return shards
            .Select(s => s.ToFrozenDictionary(StringComparer.Ordinal))
            .ToArray();
    }

    public static string Intern(string str)
    {
        if (string.IsNullOrEmpty(str))
            return str;

        // A null frozen short-shard array marks the build phase, so this test alone chooses
        // between adding and lookup-only.
        if (_frozenShortShards == null) return InternDynamic(str);

        return InternFrozen(str);
    }

    private static string InternDynamic(string str)
    {
        var shards = str.Length <= ShortStringThreshold ? _shortShards : _longShards;
        var idx = GetShardIndex(str, shards.Length);

        if (shards[idx].TryGetValue(str, out var existing))
            return existing;

        // Every caller, the first included, gets the stored copy, which is also the key, so the
        // pool holds one instance of each string.
        var copy = new string(str.AsSpan());
        shards[idx][copy] = copy;
        return copy;
    }

    private static string InternFrozen(string str)
    {
        var frozen = str.Length <= ShortStringThreshold ? _frozenShortShards : _frozenLongShards;
        var idx = GetShardIndex(str, frozen.Length);

        if (frozen[idx].TryGetValue(str, out var interned))
            return interned;

        // A miss returns a fresh copy that is not stored, so two misses on the same text give two
        // different instances.
        return new string(str.AsSpan());
    }

    /// <summary>
    /// Prints the long-shard counts first, then the short ones, then the heap size in whole
    /// megabytes, and reads the frozen arrays only.
    /// </summary>
    public static void Dump()
    {
        foreach (var pool in _frozenLongShards)
            Console.WriteLine(pool.Count);
        foreach (var pool in _frozenShortShards)
            Console.WriteLine(pool.Count);
        Console.WriteLine(GC.GetTotalMemory(true) / 1024 / 1024);
    }
}
