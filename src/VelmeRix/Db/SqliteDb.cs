// Own code missing from the first commit: the SQLite table storage of [ime] workmode=1 (GAPS §2). Only the members
// its callers use; the storage itself comes with its own issue.
namespace VelmeRix.Db;

/// <summary>
/// A code table kept in binary-mbs/mb_0_0.db (main), mb_0_1.db (assist) or mb_1_&lt;leadkey&gt;.db.
/// </summary>
public class SqliteDb : IMaBiaoDb
{
    public bool LeadMaBiao { get; set; }
    public uint LeadCode { get; set; }
    public int MaxCount { get; private set; }

    /// <summary>
    /// 0 main, 1 assist; a lead table sets LeadMaBiao and LeadCode first and opens 0.
    /// </summary>
    public void OpenDb(int type)
    {
    }

    public void InitConnection(byte type)
    {
    }

    /// <summary>
    /// Writes the rows buffered by Add.
    /// </summary>
    public void RawAddRows()
    {
    }

    public void CloseConntection()
    {
    }

    public void Remove(string code, string chinese)
    {
    }

    public void Add(MaBiaoItem item)
    {
    }

    public EmptyCutModel Cut(string text)
    {
        return new EmptyCutModel();
    }

    public IEnumerable<MaBiaoItem> Search(string text, int maxCount, bool all, bool phrase = false, bool main = true)
    {
        return [];
    }
}
