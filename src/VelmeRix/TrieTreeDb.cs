/*
 * Stores code-table entries (MaBiaoItem) in the flat MbItems list and indexes them in a trie. A
 * node's child keys are each code character's position in ConfigManager.KeyMap.Values, cast to
 * byte. A node refers to its entries by MbItems position: MbIndex for one entry, MbItemIndexs for
 * several. Search looks up exact codes, gathers whole subtrees or matches omni-key patterns. Cut
 * splits a run of keys into segments of candidates: PositiveCut pairs candidates through
 * EmptyCutter.PhraseExist, inserts dual-table entries via GetDualItem and lets push keys pick a
 * ranked candidate, while _prevItems, _currentText and _omini carry state between calls.
 */
using VelmeRix.Maui;
using System.Globalization;
using System.Text;

namespace VelmeRix
{
    /// <summary>
    /// Implements IMaBiaoDb over the trie. Add only appends to MbItems and Remove only edits node
    /// references. Lookups read ConfigManager.Current at call time, so configuration changes apply
    /// to the next lookup without rebuilding.
    /// </summary>
    public class TrieTreeDb : IMaBiaoDb
    {
        /// <summary>
        /// Root of the trie. Its own entries, if any, belong to the empty code, which the string
        /// Search overloads return for empty text.
        /// </summary>
        public TrieNode Root { get; set; } = new TrieNode();
        /// <summary>
        /// Entries in insertion order. Node indexes point into this list, so positions must never
        /// shift, and Add relies on Count being the next free position.
        /// </summary>
        public List<MaBiaoItem> MbItems { get; set; } = new();
        /// <summary>
        /// Context for phrase pairing in PositiveCut: normally a one-item list from GetCombineList
        /// holding the joined codes and text of the segments so far, or null for no context.
        /// PositiveCut does not reset it on entry, so a value left by the previous call is the
        /// context for the first segment.
        /// </summary>
        private List<MaBiaoItem> _prevItems;
        /// <summary>
        /// Text of the most recent public Search; CombineResult compares entry code lengths against
        /// it while _omini is set.
        /// </summary>
        private string _currentText;
        /// <summary>
        /// True when the most recent public Search contained the omni key. CombineResult reads it
        /// even when PhraseExistText calls it, so it then reflects that earlier Search.
        /// </summary>
        private bool _omini;
        public int MaxCount => MbItems.Count;

        /// <summary>
        /// Removes every item at the code's node whose Chinese matches. Only node references are
        /// dropped. MbItems keeps the entries, so other indexes keep their positions and MaxCount
        /// still counts them. A code with no node removes nothing.
        /// </summary>
        public void Remove(string code, string chinese)
        {
            var node = Root;
            foreach (var c in code)
            {
                var index = (byte)ConfigManager.KeyMap.Values.IndexOf(c.ToString());
                if (index == -1)
                {
                    return;
                }
                if (node.ChildNode != null && node.ChildNode.TryGetValue(index, out var item))
                {
                    node = item;
                }
                else
                {
                    return;
                }
            }
            // Readers use MbItemIndexs whenever it is non-empty and MbIndex only otherwise, so the
            // removal edits whichever of the two they would read.
            if (node.MbItemIndexs.Length > 0)
            {
                node.MbItemIndexs = node.MbItemIndexs.Where(idx => MbItems[idx]?.Chinese != chinese).ToArray();
            }
            else if (node.MbIndex != -1)
            {
                // Only a single entry whose Chinese matches is cleared; -1 marks the node as
                // holding no entry.
                if (MbItems[node.MbIndex]?.Chinese == chinese)
                {
                    node.MbIndex = -1;
                }
            }
        }

        /// <summary>
        /// Walks the code from Root, creating missing child nodes, and records mbIndex at the final
        /// node. It does not touch MbItems, so the public Add must append the item at that same
        /// position.
        /// </summary>
        private void Add(string code, int mbIndex)
        {
            var node = Root;
            foreach (var c in code)
            {
                var index = (byte)ConfigManager.KeyMap.Values.IndexOf(c.ToString());
                // Child dictionaries are created lazily, so leaf nodes keep ChildNode null; Search
                // and CombineResult check for that.
                node.ChildNode ??= new CustomNodeDictionary();
                if (node.ChildNode.TryGetValue(index, out var item))
                {
                    node = item;
                }
                else
                {
                    var newItem = new TrieNode();
                    node.ChildNode[index] = newItem;
                    node = newItem;
                }
            }

            // The first entry goes into MbIndex alone. A second entry creates MbItemIndexs holding
            // both, and later ones are appended unless already present. Example: adding 7, 9, 12
            // and then 9 again gives MbIndex 7 and MbItemIndexs {7, 9, 12}. MbIndex stays set
            // after the array exists.
            if (node.MbIndex == -1)
            {
                node.MbIndex = mbIndex;
            }
            else if (node.MbItemIndexs.Length == 0)
            {
                node.MbItemIndexs = new int[] { node.MbIndex, mbIndex };
            }
            else if (node.MbItemIndexs.Contains(mbIndex) == false)
            {
                // Grows the array by one through a copy so insertion order is kept; readers see
                // this order before any sorting.
                var tempArray = new int[node.MbItemIndexs.Length + 1];
                Array.Copy(node.MbItemIndexs, tempArray, node.MbItemIndexs.Length);
                tempArray[node.MbItemIndexs.Length] = mbIndex;
                node.MbItemIndexs = tempArray;
            }
        }

        /// <summary>
        /// Indexes the item under its RawCode() before appending it, so the index passed,
        /// MbItems.Count, is exactly where the item lands.
        /// </summary>
        public void Add(MaBiaoItem item)
        {
            var code = item.Code.RawCode();
            Add(code, MbItems.Count);
            MbItems.Add(item);
        }

        /// <summary>
        /// May return null when PositiveCut finds no usable prefix or the first key is unmapped.
        /// </summary>
        public EmptyCutModel Cut(string text)
        {
            return Cut(Root, text);
        }


        /// <summary>
        /// Finds a dual-table entry whose Prefix equals the joined text before the keys and whose
        /// Code matches code. The table comes from ConfigManager.Current.DualMb with code as key,
        /// or else the DEFAULT_DUAL_NAME table. If the chosen table has no match and is not the
        /// default table, the default table is searched too. Returns the first match left after
        /// repeated Chinese is dropped, or null.
        /// </summary>
        private MaBiaoItem? GetDualSearchFirst(string prefix, string code)
        {
            List<DualMbItem>? dualMb = null;

            var hasDefault = false;
            // hasDefault records that the default table is already in use, which stops the second
            // default search below.
            if (!ConfigManager.Current.DualMb.TryGetValue(code, out dualMb))
            {
                if (ConfigManager.Current.DualMb.ContainsKey(ConfigManager.DEFAULT_DUAL_NAME))
                {
                    hasDefault = true;
                    dualMb = ConfigManager.Current.DualMb[ConfigManager.DEFAULT_DUAL_NAME];
                }
            };
            if (dualMb == null)
            {
                return null;
            }
            // Empty code returns null even when a table exists; in prefix mode every Code would
            // start with it.
            if (string.IsNullOrEmpty(code))
            {
                return null;
            }
            IEnumerable<DualMbItem>? dualItems;
            // With DualShowCode the code only has to begin an entry's Code, so code ab matches
            // entries coded ab and abc; otherwise only exact codes match.
            if (ConfigManager.Current.DualShowCode)
            {
                // Lists over 100000 entries are filtered with PLINQ. Without AsOrdered, PLINQ does
                // not keep list order, so on such lists the entry returned first need not be the
                // earliest one.
                if (dualMb.Count > 100000)
                {
                    dualItems = dualMb.AsParallel().Where(item => item.Prefix == prefix && item.Code.StartsWith(code));
                }
                else
                {
                    dualItems = dualMb.Where(item => item.Prefix == prefix && item.Code.StartsWith(code));
                }
            }
            else
            {
                if (dualMb.Count > 100000)
                {
                    dualItems = dualMb.AsParallel().Where(item => item.Prefix == prefix && item.Code == code);
                }
                else
                {
                    dualItems = dualMb.Where(item => item.Prefix == prefix && item.Code == code);
                }
            }
            // The queries are deferred; Any runs the filter here, and the fallback replaces
            // dualItems with a query over the default table.
            if (!dualItems.Any())
            {
                if (!hasDefault)
                {
                    if (ConfigManager.Current.DualMb.TryGetValue(ConfigManager.DEFAULT_DUAL_NAME, out dualMb) == true)
                    {
                        if (ConfigManager.Current.DualShowCode)
                        {
                            if (dualMb.Count > 100000)
                            {
                                dualItems = dualMb.AsParallel().Where(item => item.Prefix == prefix && item.Code.StartsWith(code));
                            }
                            else
                            {
                                dualItems = dualMb.Where(item => item.Prefix == prefix && item.Code.StartsWith(code));
                            }
                        }
                        else
                        {
                            if (dualMb.Count > 100000)
                            {
                                dualItems = dualMb.AsParallel().Where(item => item.Prefix == prefix && item.Code == code);
                            }
                            else
                            {
                                dualItems = dualMb.Where(item => item.Prefix == prefix && item.Code == code);
                            }
                        }
                    }
                }
            }
            if (dualItems != null)
            {
                // Keeps one entry per Chinese text, the first of each group.
                dualItems = dualItems.GroupBy(item => item.Chinese).Select(item => item.First());
                if (dualItems != null && dualItems.Any())
                {
                    return dualItems.FirstOrDefault();
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the candidates stored on this one node, not its descendants. It reads up to
        /// MaxCandiCount indexes, keeps only the types allowed for the input mode, applies
        /// ResetCandiList and sorts. A null node gives an empty list.
        /// </summary>
        private List<MaBiaoItem> GetNodeMbList(TrieNode? node, string text = "", bool all = false)
        {
            List<MaBiaoItem> list = new();
            if (MbItems == null)
            {
                return list;
            }
            if (node != null)
            {
                int[]? indexs = null;
                if (node.MbItemIndexs != null && node.MbItemIndexs.Length > 0)
                {
                    indexs = node.MbItemIndexs;
                }
                else if (node.MbIndex != -1)
                {
                    indexs = new[] { node.MbIndex };
                }

                if (indexs != null)
                {
                    foreach (var idx in indexs)
                    {
                        // The cap counts raw entries before filtering. With MaxCandiCount 5, all
                        // false and eight indexes, only the first five are read, and fewer may
                        // survive the type filter and ResetCandiList.
                        if (list.Count >= ConfigManager.Current.MaxCandiCount)
                        {
                            break;
                        }
                        if (idx >= 0)
                        {
                            var item = MbItems[idx];
                            // With all set, only items whose Code starts with text are kept;
                            // otherwise the text parameter is not used.
                            if (!all || (all && item.Code.StartsWith(text)))
                            {
                                list.Add(item);
                            }
                        }
                    }
                }
            }

            // InputMode 3 uses UsedAssistTypes2, mode 1 uses UsedAssistTypes, and any other mode
            // uses UsedAssistTypes1. PositiveCut picks the same set for its own filtering.
            var filterTypes = ConfigManager.Current.UsedAssistTypes1;
            if (ConfigManager.Current.InputMode == 3)
            {
                filterTypes = ConfigManager.Current.UsedAssistTypes2;
            }
            else if (ConfigManager.Current.InputMode == 1)
            {
                filterTypes = ConfigManager.Current.UsedAssistTypes;
            }
            list = list.Where(item => filterTypes.Contains(item.Type)).ToList();

            list = ResetCandiList(list);

            // OrderCandi sorts by Type, then shorter Code, then Index, then Code; otherwise the
            // sort is by Index alone. OrderBy is stable, so ties keep the ResetCandiList order, in
            // which #固 items come first.
            if (ConfigManager.Current.OrderCandi)
            {
                list = list.OrderBy(item => item.Type).ThenBy(item => item.Code.Length).ThenBy(item => item.Index).ThenBy(item => item.Code).ToList();
            }
            else
            {
                list = list.OrderBy(item => item.Index).ToList();
            }
            return list;
        }



        /// <summary>
        /// Builds one joined item from the first candidate of each segment in [startIndex,
        /// endIndex): their codes are concatenated, and so is their Chinese. Segments without
        /// candidates add nothing. The result is always a one-item list, even for an empty range,
        /// and serves as phrase context or as a tail to pair against.
        /// </summary>
        private List<MaBiaoItem> GetCombineList(List<List<MaBiaoItem>> list, int startIndex, int endIndex)
        {
            List<MaBiaoItem> result = new List<MaBiaoItem>();
            var code = string.Empty;
            var chinese = string.Empty;
            for (int i = startIndex; i < endIndex; i++)
            {
                var item = list[i];
                if (item.Count > 0)
                {
                    code += item[0].Code;
                    // A first candidate whose Chinese starts with $cmd is run through
                    // ZhiTongCommand.ProcessCommand with false as its last argument. Only the
                    // returned text is joined, and only when the command was processed, but the
                    // candidate's code is still added.
                    if (item[0].Chinese.StartsWith("$cmd"))
                    {
                        var returnStr = "";
                        var pc = ZhiTongCommand.ProcessCommand(GlobalContext.InputService, item[0].Chinese, ref returnStr, false);
                        if (pc.IsProcessCommand)
                        {
                            chinese += returnStr;
                        }
                    }
                    else
                    {
                        chinese += item[0].Chinese;
                    }
                }
            }
            // The joined item has Type 0 and Index 0.
            var cmbItem = new MaBiaoItem() { Code = code, Type = 0, Index = 0, Chinese = chinese };
            result.Add(cmbItem);

            return result;
        }

        /// <summary>
        /// Splits the keys greedily from left to right. Each pass first lets GetDualItem take keys
        /// after existing segments. It then grows a prefix of cut keys and tries, in order, to pair
        /// it with the context in _prevItems, with a following word, or with tails of earlier
        /// segments. Failing these, it commits a plain prefix through CheckText, PrevNodeSearchText
        /// or PhraseExistText. Each commit appends candidates to list and a code to codes, shortens
        /// text and resets cut to 1. Returns null for an unmapped first key or, in one path, when
        /// no prefix has candidates.
        /// </summary>
        private EmptyCutModel? PositiveCut(TrieNode node, string text)
        {
            // IndexOf returns an int here, so an unmapped first key is detected and Cut returns
            // null.
            if (ConfigManager.KeyMap.Values.IndexOf(text[0].ToString()) == -1)
            {
                return null;
            }
            List<List<MaBiaoItem>> list = new();
            List<string> codes = new();
            var filterTypes = ConfigManager.Current.UsedAssistTypes1;
            if (ConfigManager.Current.InputMode == 3)
            {
                filterTypes = ConfigManager.Current.UsedAssistTypes2;
            }
            else if (ConfigManager.Current.InputMode == 1)
            {
                filterTypes = ConfigManager.Current.UsedAssistTypes;
            }
            // cut is the prefix length now tried. prevNode is the node for one key fewer, set
            // whenever cut grows. hasCutDown becomes true at the first successful pairing and is
            // reported as IsCuted. MAX_COUNT, taken from AutoPushCodeLength, bounds how many keys
            // a lookahead may span.
            var cut = 1;
            TrieNode? prevNode = null;
            string prevText = string.Empty;
            var hasCutDown = false;
            var MAX_COUNT = ConfigManager.Current.AutoPushCodeLength;
            while (!string.IsNullOrEmpty(text))
            {
                // Once a segment exists, dual-table entries are tried against the keys left. The
                // prefix is formed from the first candidates of at most the last three segments;
                // with five segments the start index is 2. The inner loop repeats while
                // GetDualItem consumes keys and keys remain.
                if (list.Count > 0)
                {
                    while (prevText != text)
                    {
                        var tempText = text;
                        GetDualItem(ref text, list, list.Count < 3 ? 0 : list.Count - 3);
                        if (tempText == text)
                        {
                            break;
                        }
                        else
                        {
                            // Records the consumed keys as the segment's code: with tempText abcd
                            // and text cd left this is ab; when every key was taken it is the
                            // whole tempText.
                            codes.Add(!string.IsNullOrEmpty(text) ? tempText.Remove(tempText.Length - text.Length) : tempText);
                        }
                    }
                    // Dual entries took every key, so the cut ends.
                    if (string.IsNullOrEmpty(text))
                    {
                        break;
                    }
                }
                (MaBiaoItem? Item1, List<MaBiaoItem>? Item2) pair = (null, null);
                // While at least cut keys remain, the first cut keys are looked up. Otherwise the
                // last branches hand the leftover keys to prevNode's candidates or end the loop.
                if (text.Length >= cut)
                {
                    var searchText = text.Substring(0, cut);
                    var lastNode = Search(node, searchText);
                    var items = GetNodeMbList(lastNode);
                    // Parsed as (candidates and no context) or context, so with context the
                    // pairing branches run even when the prefix itself has no candidates.
                    if (items.Count > 0 && _prevItems == null || _prevItems != null)
                    {
                        var searchLen = 1;
                        if (_prevItems != null)
                        {
                            string phraseText = string.Empty;
                            // First tries to pair the context with the candidates of the cut-key
                            // prefix; on success both parts of the returned pair are set.
                            pair = EmptyCutter.PhraseExist(_prevItems, items);
                            if (pair.Item1 != null && pair.Item2 != null)
                            {
                                if (!hasCutDown)
                                {
                                    hasCutDown = true;
                                }
                                var pretem = pair.Item1;
                                var pairItems = pair.Item2;
                                List<MaBiaoItem?>? items2 = null;
                                searchLen = cut;
                                // Extends the prefix one key at a time while the context still
                                // pairs with it, keeping the last pair found in pretem and pairItems.
                                // It stops past min(remaining keys, MAX_COUNT).
                                while (pair.Item1 != null && pair.Item2 != null)
                                {
                                    searchLen++;
                                    var maxLen = text.Length > MAX_COUNT ? MAX_COUNT : text.Length;
                                    if (searchLen > maxLen)
                                    {
                                        break;
                                    }
                                    phraseText = text.Substring(0, searchLen);
                                    var lastNode2 = Search(node, phraseText);
                                    items2 = GetNodeMbList(lastNode2);
                                    pair = EmptyCutter.PhraseExist(_prevItems, items2);
                                    if (pair.Item1 != null)
                                    {
                                        pretem = pair.Item1;
                                    }
                                    if (pair.Item2 != null)
                                    {
                                        pairItems = pair.Item2;
                                    }
                                }

                                // A pairing was found and the last longer lookup still had
                                // candidates. The last pairing list becomes a segment and
                                // searchLen - 1 keys are consumed. Example: the context pairs at
                                // one and at two keys, and the three-key candidates do not pair,
                                // so two keys are consumed. If the last lookup had no candidates,
                                // items2 is empty and this step is skipped.
                                if (items2 != null && items2.Any())
                                {
                                    list.Add(pairItems);
                                    codes.Add(pairItems[0].Code);
                                    _prevItems = GetCombineList(list, 0, list.Count);
                                    text = text.Substring(searchLen - 1);
                                    cut = 1;
                                    prevNode = null;
                                    continue;
                                }
                                // Reached when no longer prefix fits in the keys left, for example
                                // when a single key left pairs with the context. The pairing is
                                // committed or, failing that, the plain candidates with the keys
                                // left as code; either way the loop ends.
                                if (searchLen > text.Length)
                                {
                                    if (pair.Item1 != null && pair.Item2 != null)
                                    {
                                        if (!hasCutDown)
                                        {
                                            hasCutDown = true;
                                        }
                                        // When the last segment holds several candidates, only
                                        // those whose Chinese equals the paired item's Chinese are
                                        // kept, so that segment agrees with the pairing.
                                        if (list[list.Count - 1].Count > 1)
                                        {
                                            for (int i = list[list.Count - 1].Count - 1; i >= 0; i--)
                                            {
                                                if (list[list.Count - 1][i].Chinese != pretem.Chinese)
                                                {
                                                    list[list.Count - 1].RemoveAt(i);
                                                }
                                            }
                                        }
                                        list.Add(pair.Item2);
                                        codes.Add(pair.Item2[0].Code);
                                    }
                                    else if (items.Count > 0)
                                    {
                                        codes.Add(text);
                                        list.Add(items);
                                    }
                                    _prevItems = GetCombineList(list, 0, list.Count);
                                    break;
                                }
                            }
                            else if (_prevItems.Any())
                            {
                                // Context exists, but the cut-key candidates do not pair with it.
                                // Longer prefixes, up to min(keys left, MAX_COUNT), are tried
                                // against the context, and the first that pairs is committed.
                                var n = 1;
                                searchLen = cut;
                                MaBiaoItem? pretem = null;
                                List<MaBiaoItem> prelist = null;
                                bool hasDown = false;
                                while (searchLen <= text.Length)
                                {
                                    searchLen++;
                                    var maxLen = text.Length > MAX_COUNT ? MAX_COUNT : text.Length;
                                    if (searchLen > maxLen)
                                    {
                                        break;
                                    }
                                    phraseText = text.Substring(0, searchLen);
                                    var lastNode2 = Search(node, phraseText);
                                    if (lastNode2 != null)
                                    {
                                        var items2 = GetNodeMbList(lastNode2);
                                        if (items2.Count != 0)
                                        {
                                            pair = EmptyCutter.PhraseExist(_prevItems, items2);
                                            if (pair.Item1 != null && pair.Item2 != null)
                                            {
                                                if (!hasCutDown)
                                                {
                                                    hasCutDown = true;
                                                }
                                                pretem = pair.Item1;
                                                prelist = pair.Item2;
                                                list.Add(prelist);
                                                codes.Add(prelist[0].Code);
                                                _prevItems = GetCombineList(list, 0, list.Count);
                                                // Consumes searchLen keys, the whole paired prefix.
                                                // The context just rebuilt is then cleared and set
                                                // to null, so the next segment starts without
                                                // context.
                                                text = text.Substring(searchLen);
                                                cut = 1;
                                                prevNode = null;
                                                hasDown = true;
                                                _prevItems?.Clear();
                                                _prevItems = null;
                                                break;
                                            }
                                        }
                                    }
                                }
                                // hasDown marks a committed segment, so the outer loop restarts
                                // with cut 1.
                                if (hasDown)
                                {
                                    continue;
                                }
                                else
                                {
                                    // With no direct pair, tails of the earlier segments (segments
                                    // n to the end, n starting at 1) are tried against the current
                                    // candidates. Once every tail has been tried, the prefix grows
                                    // by one key and the tails are tried again, starting from
                                    // the cut keys the current candidates belong to.
                                    searchLen = cut;
                                    var tail = GetCombineList(list, n, list.Count);
                                    while (n < list.Count)
                                    {
                                        pair = EmptyCutter.PhraseExist(tail, items);
                                        if (pair.Item1 != null && pair.Item2 != null)
                                        {
                                            if (!hasCutDown)
                                            {
                                                hasCutDown = true;
                                            }
                                            pretem = pair.Item1;
                                            prelist = pair.Item2;
                                            if (list[list.Count - 1].Count > 1)
                                            {
                                                for (int i = list[list.Count - 1].Count - 1; i >= 0; i--)
                                                {
                                                    if (list[list.Count - 1][i].Chinese != pretem.Chinese)
                                                    {
                                                        list[list.Count - 1].RemoveAt(i);
                                                    }
                                                }
                                            }
                                            list.Add(prelist);
                                            codes.Add(prelist[0].Code);
                                            _prevItems = GetCombineList(list, 0, list.Count);
                                            text = text.Substring(searchLen);
                                            cut = 1;
                                            prevNode = null;
                                            hasDown = true;
                                            _prevItems?.Clear();
                                            _prevItems = null;
                                            break;
                                        }
                                        n++;
                                        if (n >= list.Count)
                                        {
                                            n = 1;
                                            searchLen++;
                                            var maxLen = text.Length > MAX_COUNT ? MAX_COUNT : text.Length;
                                            if (searchLen > maxLen)
                                            {
                                                break;
                                            }
                                            phraseText = text.Substring(0, searchLen);

                                            var lastNode2 = Search(node, phraseText);
                                            items = GetNodeMbList(lastNode2);
                                        }
                                        tail = GetCombineList(list, n, list.Count);
                                    }
                                    if (hasDown)
                                    {
                                        continue;
                                    }

                                    // Nothing paired, so the context is dropped for the steps that
                                    // follow.
                                    _prevItems?.Clear();
                                    _prevItems = null;
                                    // If nothing has paired yet in this call and more than two
                                    // keys remain, PhraseExistText is tried when exactly three or
                                    // at least MAX_COUNT keys are left. If it commits nothing, the
                                    // first two keys are committed through CheckText.
                                    if (!hasCutDown && text.Length > 2)
                                    {
                                        var hasFour = false;
                                        if (text.Length >= MAX_COUNT || text.Length == 3)
                                        {
                                            text = PhraseExistText(ref hasFour);
                                        }
                                        if (hasFour)
                                        {
                                            continue;
                                        }
                                        // pText is the first two keys; its second key may be a
                                        // push key that selects a ranked candidate of the one-key
                                        // prefix.
                                        var pText = text.Substring(0, 2);
                                        var lastKey = pText.Substring(pText.Length - 1);
                                        int keyIndex = -1;
                                        if (ConfigManager.Current.KEY_PUSH.Contains(lastKey))
                                        {
                                            keyIndex = 0;
                                        }
                                        else if (ConfigManager.Current.KEY_PUSH2.Contains(lastKey))
                                        {
                                            keyIndex = 1;
                                        }
                                        else if (ConfigManager.Current.KEY_PUSH3.Contains(lastKey))
                                        {
                                            keyIndex = 2;
                                        }
                                        else if (ConfigManager.Current.KEY_PUSH4.Contains(lastKey))
                                        {
                                            keyIndex = 3;
                                        }

                                        // Example: a second key in KEY_PUSH3 takes the third
                                        // candidate of the one-key node after ResetCandiList; with
                                        // fewer candidates the list is empty and the loop ends
                                        // below.
                                        if (keyIndex >= 0)
                                        {
                                            lastNode = Search(node, pText.Substring(0, pText.Length - 1));
                                            items = GetNodeMbList(lastNode);
                                            items = ResetCandiList(items);
                                            items = items.Skip(keyIndex).Take(1).ToList();
                                        }
                                        else
                                        {
                                            lastNode = Search(node, pText);
                                            items = GetNodeMbList(lastNode);
                                        }
                                        // No candidates: the loop ends and the segments built so
                                        // far are returned.
                                        if (!items.Any())
                                        {
                                            break;
                                        }
                                        CheckText(pText, items, 2);
                                        continue;
                                    }
                                    // After a pairing in this call, or with at most two keys left,
                                    // the prefix grows by one key and its node is remembered for
                                    // PrevNodeSearchText.
                                    cut++;
                                    prevNode = lastNode;
                                    continue;
                                }
                            }
                        }

                        // Reached when nothing paired in this pass. The keys after the prefix are
                        // scanned for a second word that pairs with the prefix's candidates, its
                        // length growing from one while cut plus that length stays within min(keys
                        // left, MAX_COUNT).
                        if (pair.Item1 == null && pair.Item2 == null)
                        {
                            searchLen = 0;
                            var searchText2 = string.Empty;
                            (MaBiaoItem item, List<MaBiaoItem> items) pretem = (null, null);
                            var pairLen = 0;
                            while (cut + searchLen <= text.Length)
                            {
                                searchLen++;
                                var maxLen = text.Length > MAX_COUNT ? MAX_COUNT : text.Length;
                                if (cut + searchLen > maxLen)
                                {
                                    break;
                                }
                                searchText2 = text.Substring(cut, searchLen);
                                var lastNode2 = Search(node, searchText2);
                                if (lastNode2 != null)
                                {
                                    var items2 = GetNodeMbList(lastNode2);
                                    if (items2.Count != 0)
                                    {
                                        pair = EmptyCutter.PhraseExist(items, items2);
                                        if (pair.Item1 != null && pair.Item2 != null)
                                        {
                                            if (!hasCutDown)
                                            {
                                                hasCutDown = true;
                                            }
                                            pretem.item = pair.Item1;
                                            pretem.items = pair.Item2;
                                            // Each later match overwrites the earlier one, so the
                                            // longest pairing second word wins.
                                            pairLen = searchLen;
                                        }
                                    }
                                }
                            }
                            // Both words become segments: first the single paired item of the
                            // prefix, then the second word's paired list.
                            if (pretem.item != null && pretem.items != null)
                            {
                                list.Add(new List<MaBiaoItem>() { pretem.item });
                                list.Add(pretem.items);
                                codes.Add(pretem.item.Code);
                                codes.Add(pretem.items[0].Code);
                                _prevItems = GetCombineList(list, 0, list.Count);
                                // Both words are consumed, cut keys plus the second word's length;
                                // with cut 2 and pairLen 2, four keys are dropped.
                                cut = cut + pairLen;
                                if (cut > text.Length)
                                {
                                    break;
                                }
                                text = text.Substring(cut);
                                cut = 1;
                                prevNode = null;
                            }
                            else if (list.Any())
                            {
                                // No following word pairs, but segments exist. Tails of earlier
                                // segments are paired with the candidates, and the prefix grows
                                // once every tail has been tried. Prefixes here may grow to all
                                // keys left rather than MAX_COUNT. On success searchLen keys are
                                // consumed and the context is dropped.
                                var n = 1;
                                searchLen = cut;
                                var tail = GetCombineList(list, n, list.Count);
                                bool hasDown = false;
                                while (n < list.Count)
                                {
                                    pair = EmptyCutter.PhraseExist(tail, items);
                                    if (pair.Item1 != null && pair.Item2 != null)
                                    {
                                        if (!hasCutDown)
                                        {
                                            hasCutDown = true;
                                        }
                                        pretem.item = pair.Item1;
                                        pretem.items = pair.Item2;
                                        if (items != null)
                                        {
                                            if (list[list.Count - 1].Count > 1)
                                            {
                                                for (int i = list[list.Count - 1].Count - 1; i >= 0; i--)
                                                {
                                                    if (list[list.Count - 1][i].Chinese != pretem.item.Chinese)
                                                    {
                                                        list[list.Count - 1].RemoveAt(i);
                                                    }
                                                }
                                            }
                                            list.Add(pretem.items);
                                            codes.Add(pretem.items[0].Code);
                                            _prevItems = GetCombineList(list, 0, list.Count);
                                            text = text.Substring(searchLen);
                                            cut = 1;
                                            prevNode = null;
                                            hasDown = true;
                                            _prevItems?.Clear();
                                            _prevItems = null;
                                            break;
                                        }
                                    }
                                    n++;
                                    if (n >= list.Count)
                                    {
                                        n = 1;
                                        searchLen++;
                                        if (searchLen > text.Length)
                                        {
                                            break;
                                        }
                                        searchText2 = text.Substring(0, searchLen);

                                        var lastNode2 = Search(node, searchText2);
                                        items = GetNodeMbList(lastNode2);
                                    }
                                    tail = GetCombineList(list, n, list.Count);
                                }
                                // No tail paired, so the prefix grows by one key.
                                if (!hasDown)
                                {
                                    cut++;
                                    prevNode = lastNode;
                                }
                            }
                            else
                            {
                                // With no segments and no pairing, the prefix is committed at an
                                // even length if nothing has paired yet; otherwise it grows.
                                // Example: five keys, MAX_COUNT 4, nothing pairing. cut 1 grows to
                                // 2. At 2, PhraseExistText tries the first four keys, and if that
                                // commits nothing, CheckText commits the first two.
                                if (cut % 2 == 0 && !hasCutDown)
                                {
                                    var hasFour = false;
                                    if (cut == 2)
                                    {
                                        if (text.Length >= MAX_COUNT || text.Length == 3)
                                        {
                                            text = PhraseExistText(ref hasFour);
                                        }
                                    }
                                    if (!hasFour)
                                    {
                                        items = GetNodeMbList(lastNode);
                                        // CheckText commits the prefix, or a push-key pick when
                                        // the following key is a push key.
                                        CheckText(searchText, items, cut);
                                    }
                                }
                                else
                                {
                                    cut++;
                                    prevNode = lastNode;
                                }
                                continue;
                            }
                        }
                    }
                    else if (cut == text.Length && lastNode != null && lastNode.ChildNode != null && lastNode.ChildNode.Any())
                    {//判断是否有下级,有则补齐
                        codes.Add(searchText);
                        // Takes up to MaxCandiCount entries from this node's subtree as the final
                        // segment and consumes the last keys. Unlike other segments, these skip
                        // the type filter and ResetCandiList.
                        items = Search(searchText, ConfigManager.Current.MaxCandiCount, true, true).ToList();
                        list.Add(items);
                        text = string.Empty;
                    }
                    else
                    {
                        // No candidates and no context at cut keys. The shortest longer prefix
                        // that has candidates, up to min(keys left, MAX_COUNT), is committed
                        // through CheckText; failing that, the shorter prefix in prevNode is used.
                        if (cut < text.Length)
                        {
                            var n = cut;
                            bool hasNode = false;
                            string searchText2 = string.Empty;
                            List<MaBiaoItem> items2 = null;
                            // n ends at the first longer length with candidates. If none is found,
                            // it ends at text.Length when all keys left were within reach, or at
                            // MAX_COUNT + 1 when more keys were left.
                            while (n < text.Length)
                            {
                                n++;
                                var maxLen = text.Length > MAX_COUNT ? MAX_COUNT : text.Length;
                                if (n > maxLen)
                                {
                                    break;
                                }
                                searchText2 = text.Substring(0, n);
                                var lastNode2 = Search(node, searchText2);
                                items2 = GetNodeMbList(lastNode2);
                                if (items2.Any())
                                {
                                    hasNode = true;
                                    break;
                                }
                            }
                            if (hasNode && items2 != null)
                            {
                                CheckText(searchText2, items2, n);
                            }
                            else if (prevNode != null)
                            {
                                PrevNodeSearchText(searchText);
                            }
                            else if (prevNode == null && n == text.Length)
                            {
                                // No prefix up to the full keys had candidates and no shorter node
                                // is remembered, so the whole cut returns null, discarding the
                                // segments already built.
                                return null;
                            }
                            else
                            {
                                break;
                            }
                        }
                        else if (prevNode != null)
                        {
                            // The prefix reached the last key without candidates, so it falls back
                            // to the shorter prefix held in prevNode.
                            PrevNodeSearchText(searchText);
                        }
                        else
                        {
                            break;
                        }
                    }
                }
                else if (prevNode != null)
                {
                    // The prefix ran past the keys left. The remembered shorter node's candidates
                    // take the remaining keys as their code, and the loop ends.
                    var prevItems = GetNodeMbList(prevNode);
                    codes.Add(text);
                    list.Add(prevItems);
                    break;
                }
                else
                {
                    break;
                }
            }

            // IsCuted reports whether any pairing happened; SplitCodes and SplitResult hold the
            // codes and candidate lists gathered step by step.
            return new EmptyCutModel()
            {
                SplitCodes = codes,
                SplitResult = list,
                IsCuted = hasCutDown
            };

            // Local helper that shares text, cut, prevNode, codes and list with PositiveCut.
            // prevNode holds the node of the prefix one key shorter than searchText. If
            // searchText's last key is a push key, it picks the candidate of its rank from
            // prevNode's list; the code becomes searchText plus $$, and cut keys are consumed.
            // Otherwise prevNode's candidates are committed under the shorter code.
            void PrevNodeSearchText(string searchText)
            {
                var prefixCode = searchText.Remove(searchText.Length - 1);
                var prevNodeItems = GetNodeMbList(prevNode);
                prevNodeItems = ResetCandiList(prevNodeItems);
                var lastKey = searchText.Substring(searchText.Length - 1);
                int keyIndex = -1;
                if (ConfigManager.Current.KEY_PUSH.Contains(lastKey))
                {
                    keyIndex = 0;
                }
                else if (ConfigManager.Current.KEY_PUSH2.Contains(lastKey))
                {
                    keyIndex = 1;
                }
                else if (ConfigManager.Current.KEY_PUSH3.Contains(lastKey))
                {
                    keyIndex = 2;
                }
                else if (ConfigManager.Current.KEY_PUSH4.Contains(lastKey))
                {
                    keyIndex = 3;
                }
                if (keyIndex >= 0)
                {
                    codes.Add(searchText + "$$");
                    list.Add(prevNodeItems.Skip(keyIndex).Take(1).ToList());
                    text = text.Substring(cut);
                    _prevItems = GetCombineList(list, 0, list.Count);
                    cut = 1;
                    prevNode = null;
                    return;
                }
                // Example: searchText abc, with c not a push key, commits ab with prevNode's
                // candidates and leaves text starting at c. This path does not rebuild _prevItems,
                // while the push-key path above does.
                codes.Add(prefixCode);
                list.Add(prevNodeItems);
                text = text.Substring(cut - 1);
                cut = 1;
                prevNode = null;
            }

            // Local helper that commits searchText, which covers the first startIndex keys,
            // together with its candidates.
            void CheckText(string searchText, List<MaBiaoItem> items, int startIndex)
            {
                // No key follows the prefix, so it is committed as it is and every covered key is
                // consumed; prevNode is left unchanged here.
                if (startIndex + 1 > text.Length)
                {
                    codes.Add(searchText);
                    list.Add(items);
                    _prevItems = GetCombineList(list, 0, list.Count);
                    text = text.Substring(startIndex);
                    cut = 1;
                    return;
                }
                items = ResetCandiList(items);
                // The key after the prefix decides the outcome: KEY_PUSH through KEY_PUSH4 map to
                // ranks 0 to 3.
                var nextKey = text.Substring(startIndex, 1);
                int keyIndex = -1;
                if (ConfigManager.Current.KEY_PUSH.Contains(nextKey))
                {
                    keyIndex = 0;
                }
                else if (ConfigManager.Current.KEY_PUSH2.Contains(nextKey))
                {
                    keyIndex = 1;
                }
                else if (ConfigManager.Current.KEY_PUSH3.Contains(nextKey))
                {
                    keyIndex = 2;
                }
                else if (ConfigManager.Current.KEY_PUSH4.Contains(nextKey))
                {
                    keyIndex = 3;
                }
                // Example: with searchText ab and a next key in KEY_PUSH2, the code becomes ab
                // plus that key plus $$, the second candidate alone forms the segment, and three
                // keys are consumed. With fewer candidates the segment is empty. _prevItems is not
                // rebuilt here.
                if (keyIndex >= 0)
                {
                    codes.Add(searchText + nextKey + "$$");
                    list.Add(items.Skip(keyIndex).Take(1).ToList());
                    text = text.Substring(startIndex + 1);
                    cut = 1;
                    prevNode = null;
                    return;
                }
                // For an ordinary next key, the full candidate list is committed, the context is
                // rebuilt, and that key starts the next segment.
                codes.Add(searchText);
                list.Add(items);
                _prevItems = GetCombineList(list, 0, list.Count);
                text = text.Substring(startIndex);
                cut = 1;
                prevNode = null;
            }

            // Local helper that tries one phrase code: all three keys when exactly three remain,
            // else MAX_COUNT keys. Callers only call it when one of those lengths is available. It
            // sets hasFour when it commits a segment. Its return value is text, already updated
            // through the shared variable.
            string PhraseExistText(ref bool hasFour)
            {
                // Example: with MAX_COUNT 4 and six keys left, the first four keys are tried; with
                // three left, all three are tried.
                var phraseLen = text.Length == 3 ? 3 : MAX_COUNT;
                var phraseCode = text.Substring(0, phraseLen);
                var phraseNode = Search(node, phraseCode);
                if (phraseNode != null)
                {
                    var phraseItems = GetNodeMbList(phraseNode);
                    if (phraseItems.Any())
                    {
                        hasFour = true;
                        // The phrase node has its own candidates, so CheckText commits them and
                        // handles a push key that follows.
                        CheckText(phraseCode, phraseItems, phraseLen);
                    }
                    else if (phraseLen == 3)
                    {
                        // Three keys reach a node that has no candidates of its own. Its subtree
                        // entries, type-filtered and cut to EmptyCandiCount, form the segment, and
                        // the three keys are consumed.
                        var allItems = new List<MaBiaoItem>();
                        CombineResult(phraseNode, ConfigManager.Current.MaxCandiCount, allItems, true);
                        allItems = allItems.Where(item => filterTypes.Contains(item.Type)).ToList();
                        if (allItems.Any())
                        {
                            hasFour = true;
                            var candis = allItems.Take(ConfigManager.Current.EmptyCandiCount).ToList();
                            codes.Add(phraseCode);
                            list.Add(candis);
                            _prevItems = GetCombineList(list, 0, list.Count);
                            text = text.Substring(phraseLen);
                            cut = 1;
                            prevNode = null;
                        }
                    }
                }
                else
                {
                    // No node exists for the phrase code; a push key as its last key shortens the
                    // phrase by one.
                    var lastKey = phraseCode.Substring(phraseCode.Length - 1);
                    int keyIndex = -1;
                    if (ConfigManager.Current.KEY_PUSH.Contains(lastKey))
                    {
                        keyIndex = 0;
                        phraseLen--;
                    }
                    else if (ConfigManager.Current.KEY_PUSH2.Contains(lastKey))
                    {
                        keyIndex = 1;
                        phraseLen--;
                    }
                    else if (ConfigManager.Current.KEY_PUSH3.Contains(lastKey))
                    {
                        keyIndex = 2;
                        phraseLen--;
                    }
                    else if (ConfigManager.Current.KEY_PUSH4.Contains(lastKey))
                    {
                        keyIndex = 3;
                        phraseLen--;
                    }
                    // Only a four-key attempt reaches this, since phraseLen is now 3. The first
                    // three keys are looked up, falling back to type-filtered subtree entries, and
                    // the push key's rank picks one candidate. All four keys are consumed, and the
                    // code gets the push key plus $$.
                    if (keyIndex >= 0 && phraseLen == 3 && phraseCode.Substring(phraseLen, 1) == lastKey)
                    {
                        phraseCode = phraseCode.Substring(0, phraseLen);
                        phraseNode = Search(node, phraseCode);
                        var phraseItems = GetNodeMbList(phraseNode);
                        if (!phraseItems.Any())
                        {
                            CombineResult(phraseNode, ConfigManager.Current.MaxCandiCount, phraseItems, true);
                            phraseItems = phraseItems.Where(item => filterTypes.Contains(item.Type)).ToList();
                        }
                        if (phraseItems.Any())
                        {
                            hasFour = true;
                            phraseItems = ResetCandiList(phraseItems);
                            var candis = phraseItems.Skip(keyIndex).Take(1).ToList();
                            codes.Add(phraseCode + lastKey + "$$");
                            list.Add(candis);
                            _prevItems = GetCombineList(list, 0, list.Count);
                            text = text.Substring(phraseLen + 1);
                            cut = 1;
                            prevNode = null;
                        }
                    }
                }
                return text;
            }
        }

        /// <summary>
        /// Applies the #固 and #删 suffix rules to a candidate list. Items whose Code ends in #删 are
        /// never returned. Each such item removes normal items with the same Chinese and RawCode().
        /// It also cancels a #固 item with the same Chinese and the same code once the suffixes are
        /// stripped. Items ending in #固 go first, ordered by Index, and replace normal items with
        /// the same Chinese and RawCode(). Normal items with empty Chinese are dropped, and
        /// MabiaoItemComparer removes duplicates.
        /// </summary>
        internal static List<MaBiaoItem> ResetCandiList(IEnumerable<MaBiaoItem> list)
        {
            List<MaBiaoItem> guds = list.Where(item => item.Code.EndsWith("#固")).OrderBy(item => item.Index).ToList();
            List<MaBiaoItem> dels = list.Where(item => item.Code.EndsWith("#删")).ToList();
            List<MaBiaoItem> items = list.Where(item => !item.Code.EndsWith("#固") && !item.Code.EndsWith("#删")).ToList();
            // Walks backwards so that removals do not shift the positions still to visit.
            for (int i = items.Count - 1; i >= 0; i--)
            {
                var item = items[i];
                if (string.IsNullOrEmpty(item.Chinese))
                {
                    items.Remove(item);
                }
                foreach (var del in dels)
                {
                    if (item.Chinese == del.Chinese && item.Code.RawCode() == del.Code.RawCode())
                    {
                        items.Remove(item);
                    }
                }
                foreach (var gud in guds)
                {
                    if (item.Chinese == gud.Chinese && item.Code.RawCode() == gud.Code.RawCode())
                    {
                        items.Remove(item);
                    }
                }
            }
            for (int i = guds.Count - 1; i >= 0; i--)
            {
                var gud = guds[i];
                foreach (var del in dels)
                {
                    if (gud.Chinese == del.Chinese && gud.Code.Replace("#固", "") == del.Code.Replace("#删", ""))
                    {
                        guds.Remove(gud);
                    }
                }
            }
            // The #固 items come first, then the remaining normal items in their incoming order.
            list = guds.Concat(items);
            list = list.Distinct(new MabiaoItemComparer());
            return list.ToList();
        }

        /// <summary>
        /// A single key skips PositiveCut. Its exact node's entries form the only segment, without
        /// type filtering, ResetCandiList or pairing, and IsCuted keeps its default.
        /// </summary>
        private EmptyCutModel Cut(TrieNode node, string text)
        {
            if (text.Length == 1)
            {
                var items = Search(text);
                return new EmptyCutModel() { SplitCodes = new() { text }, SplitResult = new() { items } };
            }
            return PositiveCut(node, text);
        }
        /// <summary>
        /// Joins the first candidate of each segment from startIndex onward as the prefix; a segment
        /// without candidates adds nothing. The whole remaining text is tried as
        /// a code first and consumed entirely on a match. After that, lengths from min(text.Length,
        /// MAX_COUNT) down to 1 are tried, and the first hit is consumed.
        /// </summary>
        private void GetDualItem(ref string text, List<List<MaBiaoItem>> list, int startIndex)
        {
            var MAX_COUNT = ConfigManager.Current.AutoPushCodeLength;
            // No segments from startIndex on leaves nothing to form a prefix, so the recursion
            // stops here.
            if (startIndex >= list.Count)
            {
                return;
            }
            var sb = new StringBuilder();

            // Example: segments whose first candidates read X, Y and Z give the prefix XYZ; an
            // empty segment appends nothing.
            for (int i = startIndex; i < list.Count; i++)
            {
                var item = list[i];
                sb.Append(item.FirstOrDefault()?.Chinese);
            }
            var dualItem = GetDualSearchFirst(sb.ToString(), text);
            var dualText = text;
            if (dualItem == null)
            {
                // Example with MAX_COUNT 4 and text abcdef: after the whole text fails, abcd, abc,
                // ab and a are tried, and the first match's keys are consumed.
                for (int len = (text.Length > MAX_COUNT ? MAX_COUNT : text.Length); len >= 1; len--)
                {
                    dualText = text.Substring(0, len);
                    dualItem = GetDualSearchFirst(sb.ToString(), dualText);
                    if (dualItem != null)
                    {
                        text = text.Substring(len);
                        break;
                    }
                }
            }
            else
            {
                text = string.Empty;
            }
            if (dualItem != null)
            {
                if (dualItem is DualMbItem dualMbItem)
                {
                    // DualInsertPosition -1 defers to the entry's own Index. Position 0 puts the
                    // entry in front; a larger value is a 1-based rank among the normal candidates
                    // of the consumed keys.
                    var dualIndex = ConfigManager.Current.DualInsertPosition;
                    if (dualIndex == -1)
                    {
                        dualIndex = dualMbItem.Index;
                    }

                    // With RemovePrefix, when the joined prefix equals the entry's Prefix, the
                    // segments that formed it are removed, so the entry stands in for them.
                    if (dualMbItem.RemovePrefix && sb.ToString() == dualMbItem.Prefix)
                    {
                        for (int i = list.Count - 1; i >= startIndex; i--)
                        {
                            list.RemoveAt(i);
                        }
                    }

                    var candidates = new List<MaBiaoItem>();

                    // At position 0 the entry leads. The normal candidates of the consumed keys
                    // follow unless DualReplaceOrder is set, in which case the entry stands alone.
                    if (dualIndex == 0)
                    {
                        candidates.Add(dualMbItem);
                        if (ConfigManager.Current.DualReplaceOrder == false)
                        {
                            var lastNode = Search(Root, dualText);
                            var items = GetNodeMbList(lastNode);
                            candidates.AddRange(items);
                        }

                    }
                    else
                    {
                        // Example at position 2, with candidates A, B, C and entry D: insertion
                        // gives A, D, B, C, and DualReplaceOrder gives A, D, C. With fewer than
                        // two candidates, D is appended.
                        var lastNode = Search(Root, dualText);
                        var items = GetNodeMbList(lastNode);
                        if (items.Count >= dualIndex)
                        {
                            if (ConfigManager.Current.DualReplaceOrder)
                            {
                                items.RemoveAt(dualIndex - 1);
                            }
                            items.Insert(dualIndex - 1, dualMbItem);
                        }
                        else
                        {
                            items.Add(dualMbItem);
                        }
                        candidates.AddRange(items);
                    }
                    // The candidates form one new segment at the end of list; PositiveCut records
                    // the consumed keys as its code.
                    list.Add(candidates);
                    return;
                }
            }
            // No entry matched this prefix, so the oldest segment is dropped from the prefix and
            // the search repeats, for example XYZ, then YZ, then Z, until no segments remain.
            startIndex++;
            GetDualItem(ref text, list, startIndex);

        }

        /// <summary>
        /// Exact lookup without filters or sorting. Returns the entries of the node reached by
        /// text, skipping out-of-range indexes. Empty text gives Root's entries, and a code with no
        /// trie path gives an empty list.
        /// </summary>
        private List<MaBiaoItem> Search(string text)
        {
            List<MaBiaoItem> values = new();
            var node = Search(Root, text);
            if (node != null)
            {
                if ((node.MbItemIndexs != null && node.MbItemIndexs.Length > 0) || node.MbIndex != -1)
                {
                    if (node.MbItemIndexs != null && node.MbItemIndexs.Length > 0)
                    {
                        foreach (var idx in node.MbItemIndexs)
                        {
                            if (idx < MbItems.Count && idx >= 0)
                            {
                                values.Add(MbItems[idx]);
                            }
                        }
                    }
                    else if (node.MbIndex != -1)
                    {
                        values.Add(MbItems[node.MbIndex]);
                    }

                }
            }
            return values;
        }

        /// <summary>
        /// Walks text from Root whatever node is passed; node is returned only for empty text.
        /// Returns null as soon as a key has no child.
        /// </summary>
        private TrieNode Search(TrieNode node, string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return node;
            }
            if (Root == null)
            {
                return null;
            }
            var n = Root;
            foreach (var item in text)
            {
                var index = (byte)ConfigManager.KeyMap.Values.IndexOf(item.ToString());
                if (index == -1)
                {
                    return null;
                }
                if (n.ChildNode == null)
                {
                    return null;
                }
                if (n.ChildNode.TryGetValue(index, out var child))
                {
                    n = child;
                }
                else
                {
                    return null;
                }
            }
            return n;
        }

        /// <summary>
        /// With all false, returns the entries of the exact node whose RawCode() equals text. With
        /// all true, returns the entries of the node and its subtree via CombineResult. When the
        /// omni key appears anywhere in text, all is forced on and phrase off, and candidates come
        /// from the single-word lists, matched position by position. Returns null when text has no
        /// trie path.
        /// </summary>
        public IEnumerable<MaBiaoItem> Search(string text, int maxCount, bool all, bool phrase, bool main = true)
        {
            var checkCommon = false;
            // Only the first character of OmniKeyChar counts as the omni key.
            foreach (var item in text)
            {
                if (item == ConfigManager.OmniKeyChar[0])
                {
                    all = true;
                    checkCommon = true;
                    break;
                }
            }
            if (checkCommon)
            {
                phrase = false;
            }
            // CombineResult reads these fields later, including in calls made outside this method.
            _currentText = text;
            _omini = checkCommon;
            TrieNode? node = null;

            if (!_omini)
            {
                node = Search(Root, text);
                // A missing path returns null rather than an empty list, so callers that enumerate
                // the result must allow for it.
                if (node == null && !string.IsNullOrEmpty(text))
                {
                    return null;
                }
            }

            if (!all && node != null)
            {
                var items = new List<MaBiaoItem>();

                int[] indexs = null;
                if (node.MbItemIndexs != null && node.MbItemIndexs.Length > 0)
                {
                    indexs = node.MbItemIndexs;
                }
                else if (node.MbIndex != -1)
                {
                    indexs = new[] { node.MbIndex };
                }
                if (MbItems == null)
                {
                    ConfigManager.Logger.Log("MbItems IS NULL...???");
                }
                if (indexs != null && MbItems != null)
                {
                    foreach (var idx in indexs)
                    {
                        if (items.Count >= maxCount)
                        {
                            break;
                        }
                        if (idx < MbItems.Count && idx >= 0)
                        {
                            var item = MbItems[idx];
                            // Keeps only entries whose RawCode() equals text exactly, up to
                            // maxCount.
                            if (item.Code.RawCode() == text)
                            {
                                items.Add(item);
                            }
                        }
                    }
                }
                // phrase false keeps only entries whose Chinese is a single text element.
                // StringInfo counts text elements, so one character written as a surrogate pair
                // still counts as one.
                if (!phrase)
                {
                    items = items.Where(item => new StringInfo(item.Chinese).LengthInTextElements == 1).ToList();
                }
                return items;
            }

            var list = new List<MaBiaoItem>();
            if (!string.IsNullOrEmpty(text) && _omini)
            {
                // With the omni key, the whole single-word list for main or assist input is the
                // pool, and the trie is not used.
                list.AddRange(main ? ConfigManager.Current.MainSingleWords : ConfigManager.Current.AssistSingleWords);
            }
            else if (node != null)
            {
                CombineResult(node, maxCount, list, phrase);
            }

            // Positions holding ordinary keys must match exactly, and lengths must be equal.
            // Example: for three keys whose middle one is the omni key, positions 0 and 2 are
            // checked, so a three-key code that agrees at both ends passes whatever its middle key
            // is.
            if (checkCommon)
            {
                char[] c = _currentText.ToCharArray();
                List<int> commonIndex = new List<int>();
                for (int i = 0; i < c.Length; i++)
                {
                    if (c[i] != ConfigManager.OmniKeyChar[0])
                    {
                        commonIndex.Add(i);
                    }
                }
                list = list.Where(item => CheckItem(item.Code, _currentText, commonIndex, c)).OrderBy(item => item.Code.Length).Take(maxCount).ToList();
            }

            if (!phrase)
            {
                list = list.Where(item => new StringInfo(item.Chinese).LengthInTextElements == 1).ToList();
            }
            return list;
        }

        /// <summary>
        /// True when code has input's length and agrees with it at every position listed in
        /// commonIndex; charArray holds input's characters.
        /// </summary>
        private static bool CheckItem(string code, string input, List<int> commonIndex, char[] charArray)
        {
            if (code.Length != input.Length)
            {
                return false;
            }
            foreach (var index in commonIndex)
            {
                if (code[index] != charArray[index])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Collects depth first: the node's own entries, then each child in the order
        /// ChildNode.Values yields them. It stops descending once list reaches maxCount, but it
        /// adds a node's entries whole. With maxCount 5, three entries collected and four at the
        /// next node, list ends with seven.
        /// </summary>
        private void CombineResult(TrieNode? node, int maxCount, List<MaBiaoItem> list, bool phrase)
        {
            if (node == null)
            {
                return;
            }
            if (list.Count >= maxCount)
            {
                return;
            }
            int[] indexs = null;
            if (node.MbItemIndexs != null && node.MbItemIndexs.Length > 0)
            {
                indexs = node.MbItemIndexs;
            }
            else if (node.MbIndex != -1)
            {
                indexs = new[] { node.MbIndex };
            }
            if (indexs != null)
            {
                var result = new List<MaBiaoItem>();
                if (MbItems == null)
                {
                    ConfigManager.Logger.Log("MbItems IS NULL...???");
                }
                else
                {
                    foreach (var idx in indexs)
                    {
                        if (result.Count >= maxCount)
                        {
                            break;
                        }
                        if (idx < MbItems.Count && idx >= 0)
                        {
                            result.Add(MbItems[idx]);
                        }
                    }
                }
                IEnumerable<MaBiaoItem> values;
                if (!phrase)
                {
                    values = result.Where(item => new StringInfo(item.Chinese).LengthInTextElements == 1);
                }
                else
                {
                    values = result;
                }
                // While the last public Search used the omni key, only entries with as many keys
                // as its text are kept.
                if (_omini)
                {
                    values = values.Where(item => item.Code.Length == _currentText.Length);
                }
                list.AddRange(values);

                if (list.Count >= maxCount)
                {
                    return;
                }
            }
            if (node.ChildNode == null)
            {
                return;
            }
            foreach (var item in node.ChildNode.Values)
            {
                CombineResult(item, maxCount, list, phrase);
            }
        }
    }
}
