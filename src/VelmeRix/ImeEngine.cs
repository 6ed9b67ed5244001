// Own code missing from the first commit: the query engine (GAPS §2). Only the members its callers use, as plain
// state; the queries themselves (ProcessInput, GetCandiList, StartAssoc, ...) come with their own issue.
namespace VelmeRix;

/// <summary>
/// The process-wide query engine: it looks the typed code up and holds the candidate lists the
/// keyboard shows. Current does not load settings, because it is reached while they load.
/// </summary>
public class ImeEngine
{
    public static ImeEngine Current { get; } = new();

    /// <summary>
    /// The current page of candidates.
    /// </summary>
    public List<BaseItem> CandiList { get; set; } = [];
    /// <summary>
    /// All candidates, for the all-candidates panel.
    /// </summary>
    public List<BaseItem> FullCandiList { get; set; } = [];
    /// <summary>
    /// The candidates of the previous code.
    /// </summary>
    public List<BaseItem> PreCandiList { get; private set; } = [];
    /// <summary>
    /// The code being searched.
    /// </summary>
    public string CurrentText { get; set; } = string.Empty;
    public ImeMode CurrentIemMode { get; set; } = ImeMode.Normal;
    public bool FirstCharIsLeadKey { get; set; }
    /// <summary>
    /// The key code selecting ConfigManager.LeadDb[key] in lead mode.
    /// </summary>
    public uint FirstKeyCode { get; set; }
    /// <summary>
    /// Load the lead table's own settings with the next query.
    /// </summary>
    public bool ForceLoadConfig { get; set; }
    public int CurrentPage { get; set; }
    public bool HasNextPage { get; private set; }
    /// <summary>
    /// Longer codes exist below the current code.
    /// </summary>
    public bool HasNextItem { get; private set; }
    public bool PreHasNextItem { get; private set; }
    public bool PreIsEmptyCuted { get; private set; }
    public bool EmptyMode { get; set; }
    public bool EmptyCuted { get; set; }
    /// <summary>
    /// The code with its segment separators after an empty-code cut.
    /// </summary>
    public string EmptyCutDisplayCode { get; private set; } = string.Empty;
    /// <summary>
    /// A backtick wildcard search is active.
    /// </summary>
    public bool OminiMode { get; private set; }
    /// <summary>
    /// StartAssoc produced candidates.
    /// </summary>
    public bool AssocSuccess { get; set; }
    /// <summary>
    /// Per candidate: its kind (1 or 2 for an automatic dual hit).
    /// </summary>
    public int[] AssocIndex { get; private set; } = [];
    /// <summary>
    /// Per candidate: whether choosing it deletes the committed prefix.
    /// </summary>
    public int[] DeletePrefixIndex { get; private set; } = [];

    public void ProcessInput(string code, string extra)
    {
    }

    public void GetCandiList()
    {
    }

    public void StartAssoc(string text)
    {
    }

    /// <summary>
    /// In empty-cut mode, the item to commit for the chosen segment.
    /// </summary>
    public BaseItem ReplaceItem(int index, BaseItem item)
    {
        return item;
    }

    public void ResetImeEngineState()
    {
    }
}
