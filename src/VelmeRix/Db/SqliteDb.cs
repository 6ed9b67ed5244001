using System.Text;
using Microsoft.Data.Sqlite;

namespace VelmeRix.Db;

/// <summary>
/// A code table kept in binary-mbs/mb_0_0.db (main), mb_0_1.db (assist) or mb_1_&lt;leadkey&gt;.db.
/// Each row keeps its trie node (the code's keys as TrieTreeDb maps them, one char per key) and its
/// path (per key, the id of the first row that made that node, as 8 hex digits), so ORDER BY path, id
/// is the depth-first order of TrieTreeDb. A query loads only the rows it can reach into a small
/// TrieTreeDb and asks that, so the answers and the state Cut keeps between calls are TrieTreeDb's.
/// </summary>
public class SqliteDb : IMaBiaoDb
{
    private readonly TrieTreeDb _trie = new();
    private readonly List<(MaBiaoItem Item, int Id, string Node, string Path)> _pending = [];
    private SqliteConnection _connection;
    private readonly Dictionary<string, SqliteCommand> _commands = [];

    public bool LeadMaBiao { get; set; }
    public uint LeadCode { get; set; }
    public int MaxCount { get; private set; }

    /// <summary>
    /// 0 main, 1 assist; a lead table sets LeadMaBiao and LeadCode first and opens 0.
    /// </summary>
    public void OpenDb(int type)
    {
        Open(type, false);
    }

    /// <summary>
    /// Starts an empty table for a text load: type 0 is the main file, any other the assist file.
    /// </summary>
    public void InitConnection(byte type)
    {
        Open(type, true);
    }

    private void Open(int type, bool create)
    {
        var name = LeadMaBiao ? "mb_1_" + LeadCode + ".db" : "mb_0_" + (type == 0 ? 0 : 1) + ".db";
        var folder = Path.Combine(ConfigManager.BASE_PATH, ConfigManager.ActiveSchemeName, ConfigManager.BINARY_MB_FOLDER);
        Directory.CreateDirectory(folder);
        _connection = new SqliteConnection("Data Source=" + Path.Combine(folder, name) + ";Pooling=False");
        _connection.Open();
        if (create)
        {
            Execute("DROP TABLE IF EXISTS mb");
        }
        Execute("PRAGMA synchronous=OFF");
        Execute("PRAGMA journal_mode=MEMORY");
        Execute("CREATE TABLE IF NOT EXISTS mb(id INTEGER PRIMARY KEY, code TEXT, chinese TEXT, idx INTEGER, type INTEGER, node TEXT, path TEXT, removed INTEGER DEFAULT 0)");
        Execute("CREATE INDEX IF NOT EXISTS mb_node ON mb(node)");
        Execute("CREATE INDEX IF NOT EXISTS mb_path ON mb(path, id)");
        MaxCount = Convert.ToInt32(Scalar("SELECT COUNT(*) FROM mb"));
    }

    /// <summary>
    /// Writes the rows buffered by Add, in one transaction.
    /// </summary>
    public void RawAddRows()
    {
        lock (_trie)
        {
            if (_pending.Count == 0)
            {
                return;
            }
            using var transaction = _connection.BeginTransaction();
            var command = Command("INSERT INTO mb(id, code, chinese, idx, type, node, path) VALUES($id, $code, $chinese, $idx, $type, $node, $path)");
            command.Transaction = transaction;
            foreach (var (item, id, node, path) in _pending)
            {
                command.Parameters.Clear();
                command.Parameters.AddWithValue("$id", id);
                command.Parameters.AddWithValue("$code", item.Code);
                command.Parameters.AddWithValue("$chinese", (object)item.Chinese ?? DBNull.Value);
                command.Parameters.AddWithValue("$idx", item.Index);
                command.Parameters.AddWithValue("$type", item.Type);
                command.Parameters.AddWithValue("$node", node);
                command.Parameters.AddWithValue("$path", path);
                command.ExecuteNonQuery();
            }
            transaction.Commit();
            _pending.Clear();
        }
    }

    public void CloseConntection()
    {
        lock (_trie)
        {
            foreach (var command in _commands.Values)
            {
                command.Dispose();
            }
            _commands.Clear();
            _connection?.Close();
            _connection = null;
        }
    }

    /// <summary>
    /// As TrieTreeDb.Remove: the node is found by walking the code's keys, passing over keys that
    /// lead nowhere, and its rows with this Chinese stop being answered but still count in MaxCount.
    /// </summary>
    public void Remove(string code, string chinese)
    {
        lock (_trie)
        {
            RawAddRows();
            var node = string.Empty;
            foreach (var c in code)
            {
                if (FirstRow(node + NodeKey(c.ToString()), false) != null)
                {
                    node += NodeKey(c.ToString());
                }
            }
            var command = Command("UPDATE mb SET removed = 1 WHERE node = $node AND chinese = $chinese", ("$node", node), ("$chinese", chinese));
            command.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// Buffers the item until RawAddRows. The item is kept, not copied, so changes the loader makes
    /// to it before the rows are written are stored, as they are in TrieTreeDb.
    /// </summary>
    public void Add(MaBiaoItem item)
    {
        lock (_trie)
        {
            var id = MaxCount;
            var node = NodeKey(item.Code.RawCode());
            var path = new StringBuilder();
            var known = string.Empty;
            for (var len = node.Length; len > 0; len--)
            {
                var row = FirstRow(node.Substring(0, len), true);
                if (row != null)
                {
                    known = row.Value.Path.Substring(0, len * 8);
                    break;
                }
            }
            path.Append(known);
            while (path.Length < node.Length * 8)
            {
                path.Append(id.ToString("x8"));
            }
            _pending.Add((item, id, node, path.ToString()));
            MaxCount++;
        }
    }

    /// <summary>
    /// Loads, for every piece of text that Cut can look up, the node's rows, its first descendant
    /// and the first MaxCandiCount + 1 rows under it.
    /// </summary>
    public EmptyCutModel Cut(string text)
    {
        lock (_trie)
        {
            RawAddRows();
            var rows = new List<(MaBiaoItem Item, int Id, string Node, string Path, bool Removed)>();
            for (var start = 0; start < text.Length; start++)
            {
                for (var end = start + 1; end <= text.Length; end++)
                {
                    var node = NodeKey(text.Substring(start, end - start));
                    var first = FirstRow(node, false);
                    if (first != null)
                    {
                        var path = first.Value.Path.Substring(0, node.Length * 8);
                        rows.AddRange(Subtree(path, ConfigManager.Current.MaxCandiCount + 1));
                        rows.AddRange(Rows("SELECT * FROM mb WHERE path > $lo AND path < $hi ORDER BY path, id LIMIT 1", ("$lo", path), ("$hi", path + "g")));
                    }
                }
            }
            Load(rows);
            return _trie.Cut(text);
        }
    }

    /// <summary>
    /// Loads the code's node (its rows and one row below it), or with all the rows under it in
    /// depth-first order, more each time while the answer may reach past what was loaded.
    /// </summary>
    public IEnumerable<MaBiaoItem> Search(string text, int maxCount, bool all, bool phrase = false, bool main = true)
    {
        lock (_trie)
        {
            RawAddRows();
            // A backtick search reads the single-word lists, not the table.
            if (text.Contains('`'))
            {
                return _trie.Search(text, maxCount, all, phrase, main);
            }
            var node = NodeKey(text);
            var first = FirstRow(node, false);
            if (first == null)
            {
                Load([]);
                return _trie.Search(text, maxCount, all, phrase, main);
            }
            var path = first.Value.Path.Substring(0, node.Length * 8);
            if (!all)
            {
                var rows = Rows("SELECT * FROM mb WHERE node = $node ORDER BY id", ("$node", node));
                rows.Add(first.Value);
                Load(rows);
                return _trie.Search(text, maxCount, all, phrase, main)?.ToList();
            }
            for (long limit = Math.Max(maxCount, 16); ; limit *= 2)
            {
                var rows = Subtree(path, limit);
                Load(rows);
                var list = _trie.Search(text, maxCount, all, phrase, main)?.ToList();
                if (list == null || list.Count >= maxCount || rows.Count < limit)
                {
                    return list;
                }
            }
        }
    }

    /// <summary>
    /// The first limit rows under the node with this path, in depth-first order, with the rest of
    /// the last node's rows so that no node is cut short.
    /// </summary>
    private List<(MaBiaoItem Item, int Id, string Node, string Path, bool Removed)> Subtree(string path, long limit)
    {
        var rows = Rows("SELECT * FROM mb WHERE path >= $lo AND path < $hi ORDER BY path, id LIMIT $limit", ("$lo", path), ("$hi", path + "g"), ("$limit", limit));
        if (rows.Count > 0 && rows.Count >= limit)
        {
            var last = rows[rows.Count - 1];
            rows.AddRange(Rows("SELECT * FROM mb WHERE path = $path AND id > $id ORDER BY id", ("$path", last.Path), ("$id", last.Id)));
        }
        return rows;
    }

    /// <summary>
    /// Rebuilds the inner trie from rows sorted depth first, so its children come in the order
    /// TrieTreeDb made them; removed rows are dropped from their nodes as TrieTreeDb.Remove does.
    /// </summary>
    private void Load(IEnumerable<(MaBiaoItem Item, int Id, string Node, string Path, bool Removed)> rows)
    {
        var trie = new TrieTreeDb();
        foreach (var row in rows.DistinctBy(row => row.Id).OrderBy(row => row.Path, StringComparer.Ordinal).ThenBy(row => row.Id))
        {
            var index = trie.MbItems.Count;
            trie.Add(row.Item);
            if (row.Removed)
            {
                var node = trie.Root;
                foreach (var c in row.Node)
                {
                    node.ChildNode.TryGetValue((byte)(c - 0x100), out node);
                }
                node.MbItemIndexs = node.MbItemIndexs.Where(idx => idx != index).ToArray();
                if (node.MbIndex == index)
                {
                    node.MbIndex = -1;
                }
            }
        }
        _trie.Root = trie.Root;
        _trie.MbItems = trie.MbItems;
    }

    /// <summary>
    /// A row whose node starts with node (a buffered one too when pending), or null when the trie
    /// has no such node.
    /// </summary>
    private (MaBiaoItem Item, int Id, string Node, string Path, bool Removed)? FirstRow(string node, bool pending)
    {
        if (pending)
        {
            foreach (var row in _pending)
            {
                if (row.Node.StartsWith(node, StringComparison.Ordinal))
                {
                    return (row.Item, row.Id, row.Node, row.Path, false);
                }
            }
        }
        var rows = Rows("SELECT * FROM mb WHERE node >= $lo AND node < $hi LIMIT 1", ("$lo", node), ("$hi", node + "\u0200"));
        return rows.Count > 0 ? rows[0] : null;
    }

    private List<(MaBiaoItem Item, int Id, string Node, string Path, bool Removed)> Rows(string sql, params (string Name, object Value)[] values)
    {
        var rows = new List<(MaBiaoItem Item, int Id, string Node, string Path, bool Removed)>();
        var command = Command(sql, values);
        using var reader = command.ExecuteReader();
        while (reader.Read())
        {
            var item = new MaBiaoItem
            {
                Code = reader.GetString(1),
                Chinese = reader.IsDBNull(2) ? null : reader.GetString(2),
                Index = reader.GetInt32(3),
                Type = (byte)reader.GetInt32(4)
            };
            rows.Add((item, reader.GetInt32(0), reader.GetString(5), reader.GetString(6), reader.GetInt32(7) == 1));
        }
        return rows;
    }

    /// <summary>
    /// The trie key of each character: its place in ConfigManager.KeyMap as a byte, so every key
    /// not in KeyMap is 255 as in TrieTreeDb, kept as one char from U+0100 up.
    /// </summary>
    private static string NodeKey(string code)
    {
        var sb = new StringBuilder();
        foreach (var c in code)
        {
            sb.Append((char)(0x100 + (byte)ConfigManager.KeyMap.Values.IndexOf(c.ToString())));
        }
        return sb.ToString();
    }

    private SqliteCommand Command(string sql, params (string Name, object Value)[] values)
    {
        if (!_commands.TryGetValue(sql, out var command))
        {
            command = _connection.CreateCommand();
            command.CommandText = sql;
            _commands[sql] = command;
        }
        command.Parameters.Clear();
        foreach (var (name, value) in values)
        {
            command.Parameters.AddWithValue(name, value);
        }
        return command;
    }

    private void Execute(string sql)
    {
        var command = Command(sql);
        command.ExecuteNonQuery();
    }

    private object Scalar(string sql)
    {
        var command = Command(sql);
        return command.ExecuteScalar();
    }
}
