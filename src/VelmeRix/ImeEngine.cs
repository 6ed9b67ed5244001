using System.Text.RegularExpressions;

namespace VelmeRix;

/// <summary>
/// The process-wide query engine: it looks the typed code up and holds the candidate lists the
/// keyboard shows. Current does not load settings, because it is reached while they load.
/// </summary>
public class ImeEngine
{
    public static ImeEngine Current { get; } = new();

    /// <summary>
    /// Every candidate of the last query or association, paged into CandiList, with the kind and
    /// delete-prefix flag of each.
    /// </summary>
    List<BaseItem> _allItems = [];
    int[] _allAssocIndex = [];
    int[] _allDeletePrefixIndex = [];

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
    /// <summary>
    /// The candidates fill more than one page.
    /// </summary>
    public bool HasNextPage { get; private set; }
    /// <summary>
    /// Longer codes exist below the current code.
    /// </summary>
    public bool HasNextItem { get; private set; }
    public bool PreHasNextItem { get; private set; }
    public bool PreIsEmptyCuted { get; private set; }
    /// <summary>
    /// The code found nothing in the tables.
    /// </summary>
    public bool EmptyMode { get; set; }
    /// <summary>
    /// The empty code was cut into segments that give the candidates.
    /// </summary>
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
    /// Per candidate: 0 a plain entry, 1 a dual or association entry found by its prefix, 2 one
    /// found by a regex prefix.
    /// </summary>
    public int[] AssocIndex { get; private set; } = [];
    /// <summary>
    /// Per candidate: 1 when choosing it deletes the committed prefix.
    /// </summary>
    public int[] DeletePrefixIndex { get; private set; } = [];

    /// <summary>
    /// Looks code up: the lead table of FirstKeyCode in lead mode (the code without its lead
    /// key), else the main tables, with the script hooks around it. An empty code is cut into
    /// segments when [ime] empty=2, and dual entries after the last commits are put in.
    /// </summary>
    public void ProcessInput(string code, string extra)
    {
        var config = ConfigManager.Current;
        PreCandiList = [.. CandiList ?? []];
        PreHasNextItem = HasNextItem;
        PreIsEmptyCuted = EmptyCuted;
        CurrentText = code;
        CurrentPage = 0;
        HasNextItem = false;
        EmptyMode = false;
        EmptyCuted = false;
        EmptyCutDisplayCode = string.Empty;
        var query = config.Engine?.BeforeQuery(code, this);
        if (string.IsNullOrEmpty(query))
        {
            query = code;
        }
        OminiMode = config.EnableOminiQuery && query.Contains(ConfigManager.OmniKeyChar);

        var items = new List<MaBiaoItem>();
        if (FirstCharIsLeadKey && config.LeadDb.TryGetValue(FirstKeyCode, out var leadDb))
        {
            items.AddRange(Lookup(leadDb, query.Substring(1), false, true));
        }
        else
        {
            var types = config.InputMode == 3 ? config.UsedAssistTypes2 : config.InputMode == 1 ? config.UsedAssistTypes : config.UsedAssistTypes1;
            foreach (var (name, db) in config.MainDb)
            {
                items.AddRange(Lookup(db, query, OminiMode, name != ConfigManager.ASSIST_MB_NAME).Where(item => types.Contains(item.Type)));
            }
        }
        if (config.OrderCandi)
        {
            items = [.. items.OrderBy(item => item.Type).ThenBy(item => item.Code.Length).ThenBy(item => item.Index).ThenBy(item => item.Code)];
        }
        else
        {
            items = [.. items.OrderBy(item => item.Index)];
        }
        items = [.. TrieTreeDb.ResetCandiList(items).Take(OminiMode ? config.OmniCandiCount : config.MaxCandiCount)];

        EmptyMode = items.Count == 0 && !string.IsNullOrEmpty(query);
        var cutting = EmptyMode && !HasNextItem && !OminiMode && !FirstCharIsLeadKey && config.EmptyAction == 2 && config.Engine?.BeforeCut(query, this) != false;
        if (cutting && config.MainDb.TryGetValue(ConfigManager.MAIN_MB_NAME, out var mainDb))
        {
            var cut = mainDb.Cut(query);
            // A cut whose segments do not cover the whole code is no cut.
            if (cut != null && cut.SplitResult.Count > 0 && cut.SplitResult.All(list => list.Count > 0)
                && string.Concat(cut.SplitCodes.Select(split => split.Replace("$$", "").RawCode())) == query)
            {
                // Each candidate is the whole text: the first word of every segment but the last,
                // then one of the last segment's words.
                EmptyCuted = true;
                EmptyCutDisplayCode = string.Join(" ", cut.SplitCodes.Select(split => split.Replace("$$", "")));
                var prefix = string.Concat(cut.SplitResult.SkipLast(1).Select(list => list[0].Chinese));
                foreach (var last in cut.SplitResult[^1].Take(config.EmptyCutCandiCount))
                {
                    items.Add(new MaBiaoItem { Code = query, Chinese = prefix + last.Chinese, Index = last.Index, Type = last.Type });
                }
            }
        }

        var candidates = new List<BaseItem>(items);
        if (config.EnableDual && !FirstCharIsLeadKey && !OminiMode)
        {
            InsertDual(candidates, query);
        }
        SetItems(candidates);
        if (cutting)
        {
            config.Engine?.AfterCut(query, this);
        }
        config.Engine?.AfterQuery(query, this);
    }

    /// <summary>
    /// The entries of text in one table; HasNextItem is set when longer codes lie below it. An
    /// omni pattern goes through the table's single characters.
    /// </summary>
    IEnumerable<MaBiaoItem> Lookup(IMaBiaoDb db, string text, bool omni, bool main)
    {
        if (omni)
        {
            var words = main ? ConfigManager.Current.MainSingleWords : ConfigManager.Current.AssistSingleWords;
            return words == null ? [] : db.Search(text, ConfigManager.Current.OmniCandiCount, true, false, main);
        }
        var found = db.Search(text, int.MaxValue, false, true)?.ToList() ?? [];
        HasNextItem |= db.Search(text, found.Count + 1, true, true)?.Any(item => item.Code.RawCode() != text) == true;
        return found;
    }

    /// <summary>
    /// Puts the dual entries that follow the last commits ([assoc] dualhistory of them) for code
    /// into the candidates, at [assoc] dualpos (0 first, -1 the entry's own index, n the n-th).
    /// </summary>
    void InsertDual(List<BaseItem> candidates, string code)
    {
        var config = ConfigManager.Current;
        var duals = config.DualMb;
        if (!duals.TryGetValue(code, out var group))
        {
            duals.TryGetValue(ConfigManager.DEFAULT_DUAL_NAME, out group);
        }
        foreach (var prefix in Enumerable.Reverse(HistoryInput.Concat(config.DualHistory) ?? []))
        {
            var found = (group ?? []).Where(item => item.Prefix == prefix && (config.DualShowCode ? item.Code.StartsWith(code) : item.Code == code)).ToList();
            if (config.EnableRegexPrefix)
            {
                found.AddRange((config.RegexDualMb ?? []).Where(item => item.Code == code && Regex.IsMatch(prefix, item.Prefix)));
            }
            if (found.Count == 0)
            {
                continue;
            }
            foreach (var dual in Enumerable.Reverse(found.DistinctBy(item => item.Chinese).ToList()))
            {
                var position = config.DualInsertPosition == -1 ? dual.Index : config.DualInsertPosition;
                position = Math.Clamp(position - 1, 0, candidates.Count);
                if (config.DualReplaceOrder && position < candidates.Count)
                {
                    candidates.RemoveAt(position);
                }
                candidates.Insert(position, dual);
            }
            return;
        }
    }

    public void GetCandiList()
    {
        var size = Math.Max(1, ConfigManager.Current.PageCandiCount);
        var start = Math.Max(0, CurrentPage * size);
        var count = Math.Clamp(_allItems.Count - start, 0, size);
        CandiList = _allItems.GetRange(Math.Min(start, _allItems.Count), count);
        AssocIndex = _allAssocIndex[Math.Min(start, _allItems.Count)..][..count];
        DeletePrefixIndex = _allDeletePrefixIndex[Math.Min(start, _allItems.Count)..][..count];
        HasNextPage = _allItems.Count > size;
    }

    /// <summary>
    /// After a commit: the association entries of the committed text (or of the last commits
    /// joined, [assoc] maxcount of them), regex prefixes with [assoc] regexprefix, and with
    /// [assoc] historycomplete the rest of a sys-history text the commits begin.
    /// </summary>
    public void StartAssoc(string text)
    {
        var config = ConfigManager.Current;
        var prefixes = string.IsNullOrEmpty(text) ? HistoryInput.Concat(config.AssocMaxCount) ?? [] : [text];
        var items = new List<BaseItem>();
        foreach (var prefix in Enumerable.Reverse(prefixes))
        {
            items.AddRange(config.AssocMb.Where(item => item.Prefix == prefix).OrderBy(item => item.Index));
            if (config.EnableRegexPrefix)
            {
                items.AddRange((config.RegexAssocMb ?? []).Where(item => Regex.IsMatch(prefix, item.Prefix)));
            }
        }
        if (config.EnableHistory)
        {
            var position = Math.Clamp(config.HistoryInsertPosition - 1, 0, items.Count);
            foreach (var prefix in prefixes.Where(prefix => prefix.Length >= config.AssocHistoryStartLength))
            {
                foreach (var history in config.HistoryMb.Where(item => item.Chinese.Length > prefix.Length && item.Chinese.StartsWith(prefix)).OrderBy(item => item.Index))
                {
                    items.Insert(Math.Min(position++, items.Count), new AssocMbItem { Prefix = prefix, Chinese = history.Chinese.Substring(prefix.Length), Index = history.Index });
                }
            }
        }
        CurrentPage = 0;
        SetItems([.. items.DistinctBy(item => item.Chinese).Take(config.MaxCandiCount)]);
        AssocSuccess = CandiList.Count > 0;
    }

    /// <summary>
    /// Keeps the candidates with their kinds, in traditional characters with [ime] hans2hant, and
    /// shows the current page.
    /// </summary>
    void SetItems(List<BaseItem> items)
    {
        var config = ConfigManager.Current;
        _allAssocIndex = [.. items.Select(item => item switch
        {
            DualMbItem dual => config.RegexDualMb?.Contains(dual) == true ? 2 : 1,
            AssocMbItem assoc => config.RegexAssocMb?.Contains(assoc) == true ? 2 : 1,
            _ => 0
        })];
        _allDeletePrefixIndex = [.. items.Select(item => item is DualMbItem { RemovePrefix: true } || item is AssocMbItem { RemovePrefix: true } ? 1 : 0)];
        _allItems = config.EnableHansToHant ? [.. items.Select(ToHant)] : items;
        FullCandiList = _allItems;
        GetCandiList();
    }

    static BaseItem ToHant(BaseItem item)
    {
        var text = Maui.Converters.HansConverter.Convert(item.Chinese);
        if (text == item.Chinese)
        {
            return item;
        }
        return item switch
        {
            DualMbItem dual => new DualMbItem { Code = dual.Code, Chinese = text, Index = dual.Index, Type = dual.Type, Prefix = dual.Prefix, RemovePrefix = dual.RemovePrefix },
            AssocMbItem assoc => new AssocMbItem { Code = assoc.Code, Chinese = text, Index = assoc.Index, Type = assoc.Type, Prefix = assoc.Prefix, RemovePrefix = assoc.RemovePrefix },
            MaBiaoItem entry => new MaBiaoItem { Code = entry.Code, Chinese = text, Index = entry.Index, Type = entry.Type },
            _ => new BaseItem { Chinese = text }
        };
    }

    /// <summary>
    /// In empty-cut mode, the item to commit for the chosen segment. The cut candidates already
    /// hold the whole text, so it is the item itself.
    /// </summary>
    public BaseItem ReplaceItem(int index, BaseItem item)
    {
        return item;
    }

    public void ResetImeEngineState()
    {
        CurrentText = string.Empty;
        CurrentIemMode = ImeMode.Normal;
        FirstCharIsLeadKey = false;
        FirstKeyCode = 0;
        CurrentPage = 0;
        HasNextPage = false;
        HasNextItem = false;
        EmptyMode = false;
        EmptyCuted = false;
        EmptyCutDisplayCode = string.Empty;
        OminiMode = false;
        AssocSuccess = false;
        PreCandiList = [];
        SetItems([]);
    }
}
