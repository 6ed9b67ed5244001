/*
 * Loads and tears down the code tables of the active input scheme. ReadDictFile reads a
 * tab-separated dictionary file, obeys "----key=value" header lines, and sends each entry to one
 * of three places: LeadDb keyed by lead key, MainDb keyed by table name, or _leadReplaceItems when
 * the code carries a '#' lead suffix. DealAssocLine turns association lines into history,
 * association or dual items, and expands bracketed option prefixes into every combination.
 * WorkMode chooses between TrieTreeDb (0) and SqliteDb (1), so the clear, release and reload
 * methods have to match the mode the tables were built in.
 */
using System.Collections.Concurrent;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Xml.Serialization;
using VelmeRix.Maui.Common;
using VelmeRix.Db;

namespace VelmeRix;
using MemoryPack;

public partial class ConfigManager
{
    /// <summary>
    /// Empties both trie tables and drops each entry's item list and root. It returns early while
    /// either dictionary is null. The foreach casts every value to TrieTreeDb, so this only works
    /// in WorkMode 0, which is the only mode in which ChangeScheme calls it.
    /// </summary>
    public void ClearMb()
    {
        if (MainDb == null || LeadDb == null) return; // no table loaded yet (fresh install)
        foreach (TrieTreeDb item in MainDb.Values)
        {
            item.MbItems?.Clear();
            item.MbItems = null;
            item.Root = null;
        }
        // The dictionary is cleared only after the loop, because clearing it while enumerating
        // Values would throw.
        MainDb.Clear();
        foreach (TrieTreeDb item in LeadDb.Values)
        {
            item.MbItems?.Clear();
            item.MbItems = null;
            item.Root = null;
        }

        LeadDb.Clear();
        // The single-word caches are emptied here as well, so the word lists that come from the
        // tables do not outlive the tables.
        _mainSingleWords?.Clear();
        _mainSingleWords = null;
        _assistSingleWords?.Clear();
        _mainSingleWords = null;
    }

    /// <summary>
    /// Drops the collections filled from text files: history, dual, association, fixed and the
    /// single-word caches. Afterwards these fields are null, and DealAssocLine calls Add on them
    /// without a null check, so it cannot run again until they are assigned anew.
    /// </summary>
    public void RelaseFileMb()
    {
        _historyMb?.Clear();
        _historyMb = null;
        _dualMb?.Clear();
        _dualMb = null;
        _assocMb?.Clear();
        _assocMb = null;
        _fixmb?.Clear();
        _fixmb = null;
        _mainSingleWords?.Clear();
        _mainSingleWords = null;
        _assistSingleWords?.Clear();
        _mainSingleWords = null;
    }

    /// <summary>
    /// Full teardown. It releases the file lists first, then either empties the trie tables or
    /// closes every SQLite connection, and finally nulls both dictionaries, the file config and
    /// _instance. Unlike ClearMb it does not null-check MainDb, LeadDb or MbItems, so calling it
    /// before a load or a second time throws NullReferenceException.
    /// </summary>
    public void Clear()
    {
        RelaseFileMb();
        if (WorkMode == 0)
        {
            foreach (TrieTreeDb item in MainDb.Values)
            {
                item.MbItems.Clear();
                item.MbItems = null;
                item.Root = null;
            }

            MainDb.Clear();
            foreach (TrieTreeDb item in LeadDb.Values)
            {
                item.MbItems.Clear();
                item.MbItems = null;
                item.Root = null;
            }

            LeadDb.Clear();

        }
        else
        {
            // In SQLite mode every table value has to be a SqliteDb, or the foreach cast throws.
            // The dictionaries are not cleared here, only dropped below.
            foreach (SqliteDb item in MainDb.Values)
            {
                item.CloseConntection();
            }

            foreach (SqliteDb item in LeadDb.Values)
            {
                item.CloseConntection();
            }


        }

        // Nulling after the branch leaves both modes without table dictionaries, so anything that
        // reads MainDb or LeadDb has to wait for a reload.
        MainDb = null;
        LeadDb = null;
        this.MabiaoFileConfig = null;
        _instance = null;

    }

    /// <summary>
    /// Parses one association line. A line that starts with "--" is a comment. The fields are split
    /// on '#' first; a line with no '#' is split on '&amp;' and treated as combine mode, which
    /// needs at least five parts. Exactly two '#' fields make a history entry, for example "w#3"
    /// gives Chinese "w" and Index 3. Five or more fields go to one of the two expanders. Three or
    /// four '#' fields, and '&amp;' lines with fewer than five parts, are silently ignored.
    /// </summary>
    private void DealAssocLine(string line, string matchCode)
    {
        if (line.StartsWith("--"))
            return;
        //禁止前面不加分类直接加联想阈值
        if (line.Contains("\t") && line.Split('\t').Length >= 2)
            return;

        // Dual items are grouped by matchCode, so an empty one falls back to DEFAULT_DUAL_NAME and
        // every dual list gets a key.
        if (string.IsNullOrEmpty(matchCode))
            matchCode = DEFAULT_DUAL_NAME;
        // This runs after the tab check, so only a real tab in the file makes the check skip the
        // line. An escaped "\t" passes the check and becomes a real tab in the stored text.
        line = line.Replace("\\r", "\r").Replace("\\n", "\n").Replace("\\t", "\t");
        string[] fields = line.Split('#');
        bool combineWord = false;
        if (fields.Length < 2)
        {
            fields = line.Split('&');
            //词组代替模式
            combineWord = true;
            // A combine line must hold at least one prefix, one word, a code, an index and a
            // remove flag, so a two-part '&' line never becomes a history item.
            if (fields.Length < 5)
                return;
        }

        // If the second field is not an integer, Index keeps its default value.
        if (fields.Length == 2)
        {
            HistoryMbItem item = new HistoryMbItem();
            item.Chinese = fields[0];
            if (int.TryParse(fields[1], out int index))
                item.Index = index;

            _historyMb.Add(item);
            return;
        }

        // The last three fields are always code, index and remove flag, shared by every prefix on
        // the line, so five fields is the smallest usable entry.
        if (fields.Length >= 5)
        {
            if (combineWord)
            {
                DealCombineAssocLine(matchCode, fields);
            }
            else
            {
                DealAssocNormalLine(matchCode, fields);
            }
        }
    }
    /// <summary>
    /// 所有词为分词编码，可组成新词
    /// </summary>
    private void DealCombineAssocLine(string matchCode, string[] fields)
    {
        // Each adjacent pair fields[i] and fields[i+1] among the leading fields acts as a prefix
        // and the word that follows it. The loop stops before fields[Length-4], so every prefix
        // has a following field. For example, ["ab","x","","2","0"] gives one association item
        // with Prefix "ab", Chinese "x", Index 2 and RemovePrefix false.
        for (int i = 0; i < fields.Length - 4; i++)
        {
            string fstChar = string.Empty;
            // When a field ends in a bracket group, fstChar is its last three characters with the
            // brackets removed, so "ab[c]" gives "c". trdChar reads the first three characters of
            // the next field in the same way. When the two match, the pair shares that character.
            // A bracketed field shorter than three characters makes Substring throw.
            if (fields[i].Contains("[") && fields[i].EndsWith("]"))
            {
                fstChar = fields[i].Substring(fields[i].Length - 3).Replace("[", "").Replace("]", "");
            }
            string trdChar = string.Empty;
            if (fields[i + 1].StartsWith("[") && fields[i + 1].Contains("]"))
            {
                trdChar = fields[i + 1].Substring(0, 3).Replace("[", "").Replace("]", "");
            }
            string firstPrefix = fields[i];
            string secondChinese = fields[i + 1].Replace("[", "").Replace("]", "");
            string code = fields[fields.Length - 3];
            var prefixs = new List<OptionPrefix>();
            //判断是否存在选项
            if (!firstPrefix.StartsWith("^") && !firstPrefix.EndsWith("$") && firstPrefix.Contains("[") && firstPrefix.Contains("]"))
            {
                if (!string.IsNullOrEmpty(trdChar))
                {
                    secondChinese = fields[i + 1].Replace("[", "").Replace("]", "");
                }
                // addChinese is the next field without its leading three-character group, so
                // "[c]def" gives "def". It is used when a generated prefix already ends in the
                // shared character, so that character is not produced twice.
                string addChinese = string.IsNullOrEmpty(trdChar) ? string.Empty : fields[i + 1].Substring(3).Replace("[", "").Replace("]", "");
                //解析可能的变化
                OptionPrefix opitonPrefix = new OptionPrefix();
                bool hasStart = false;
                // Scans the prefix once. Text inside [...] becomes one option group whose
                // alternatives are split on '|', and every character outside brackets becomes a
                // fixed element. For example, "a[b|cd]_" gives fixed 'a', the options {b, cd}, and
                // fixed '_'.
                for (int j = 0; j < firstPrefix.Length; j++)
                {
                    char c = firstPrefix[j];
                    if (c == '[')
                    {
                        hasStart = true;
                        opitonPrefix = new OptionPrefix();
                        opitonPrefix.IsOption = true;
                        opitonPrefix.Options = new List<string>();
                        continue;
                    }
                    if (c == ']')
                    {
                        hasStart = false;
                        prefixs.Add(opitonPrefix);
                        continue;
                    }
                    if (hasStart)
                    {
                        if (c != '|')
                        {
                            // A character followed by more letters starts a multi-letter option.
                            // The inner while gathers characters until the next '|' or ']', and j
                            // advances with it so those characters are not seen again by the outer
                            // loop.
                            if (j + 1 < firstPrefix.Length)
                            {
                                //本次和下次都是分隔符或右括号，表示单独编码
                                var nextTmpChar = firstPrefix[j + 1];
                                if (nextTmpChar == '|' || nextTmpChar == ']')
                                {
                                    opitonPrefix.Options.Add(c.ToString());
                                    continue;
                                }
                                // 寻找下一个分隔符
                                string option = c.ToString();
                                while (nextTmpChar != '|' && nextTmpChar != ']' && j + 1 < firstPrefix.Length)
                                {
                                    option += nextTmpChar;
                                    j++;
                                    nextTmpChar = firstPrefix[j + 1];
                                }
                                opitonPrefix.Options.Add(option);
                                continue;
                            }
                            else
                            {
                                // The last character of an unclosed group is recorded in its
                                // options. The group itself is never added to prefixs, because
                                // that only happens at ']'.
                                opitonPrefix.Options.Add(c.ToString());
                                continue;
                            }
                        }
                        // '|' only separates alternatives and adds nothing.
                        continue;
                    }
                    prefixs.Add(new OptionPrefix()
                    {
                        IsOption = false,
                        CharItem = c
                    });
                }
                // Builds every prefix variant, starting from one empty string. Each fixed
                // character other than '_' is appended to every variant, and each option group
                // adds one new variant per option while keeping the old ones. For example,
                // "a[b|cd]" gives "a", then "a", "ab" and "acd". legalTmp collects only the fixed
                // characters, "a" here.
                var prefixList = new List<string>();
                prefixList.Add("");
                string legalTmp = "";
                foreach (var opt in prefixs)
                {
                    if (!opt.IsOption)
                    {
                        //不是选项，将该字母加入每个选项
                        if (opt.CharItem != '_')
                        {
                            legalTmp += opt.CharItem;
                            for (int k = 0; k < prefixList.Count; k++)
                            {
                                //tab处理。末尾非编码部分不能为空
                                if (firstPrefix[0] == '[' && firstPrefix[firstPrefix.Length - 1] == '_' && string.IsNullOrEmpty(prefixList[k]))
                                    continue;
                                prefixList[k] += opt.CharItem;
                            }
                        }

                        continue;
                    }
                    //选项，将该选项的字母分别组合到原有的前缀上
                    for (int k = prefixList.Count - 1; k >= 0; k--)
                    {
                        foreach (var item in opt.Options)
                        {
                            prefixList.Add(prefixList[k] + item);
                        }
                    }
                }
                //不希望直接匹配词条时，删掉合法编码的记录
                if (fields[0].EndsWith("_"))
                {
                    for (int k = prefixList.Count - 1; k >= 0; k--)
                    {
                        foreach (var opt in prefixs)
                        {
                            if (!opt.IsOption)
                            {
                                var charItem = opt.CharItem;
                                if (charItem.ToString() == prefixList[k])
                                {
                                    prefixList.RemoveAt(k);
                                    break;
                                }
                            }
                        }
                        if (prefixList[k] == legalTmp)
                        {
                            prefixList.RemoveAt(k);
                        }
                    }
                }
                // Each non-empty variant makes one entry. An empty code field makes an association
                // item; a code makes a dual item filed under matchCode. For example, "[x|y]b_"
                // leaves "", "xb" and "yb", because the tab rule keeps 'b' off the empty start;
                // only "xb" and "yb" reach here.
                foreach (var item in prefixList)
                {
                    if (!string.IsNullOrEmpty(item))
                    {
                        if (string.IsNullOrEmpty(fields[fields.Length - 3]))
                        {
                            AssocMbItem dao = new AssocMbItem();
                            // When the pair is linked by a shared character and the variant
                            // already ends in it, the word without that character is stored;
                            // otherwise the full next field, brackets removed, is stored.
                            if (!string.IsNullOrEmpty(fstChar) && fstChar == trdChar)
                            {
                                if (item.EndsWith(fstChar))
                                {
                                    dao.Prefix = item.RemoveEscapeChar();
                                    dao.Chinese = addChinese;
                                }
                                else
                                {
                                    dao.Prefix = item.RemoveEscapeChar();
                                    dao.Chinese = secondChinese;
                                }
                            }
                            else
                            {
                                dao.Prefix = item.RemoveEscapeChar();
                                dao.Chinese = secondChinese;
                            }
                            // A non-numeric index keeps the default value. RemovePrefix is true
                            // only for the value 1.
                            if (int.TryParse(fields[fields.Length - 2], out int index))
                            {
                                dao.Index = index;
                            }
                            if (int.TryParse(fields[fields.Length - 1], out int indexRemove))
                            {
                                dao.RemovePrefix = indexRemove == 1;
                            }
                            _assocMb.Add(dao);
                        }
                        else//带排列词
                        {
                            DualMbItem daoDual = new DualMbItem();
                            daoDual.Code = code;
                            if (!string.IsNullOrEmpty(fstChar) && fstChar == trdChar)
                            {
                                string cons = string.Empty;
                                // Joins the word fields from i+1 to Length-4. Where a field's last
                                // three characters equal the next field's first three, the current
                                // field's copy of that group is dropped, so "[c]de[f]" and "[f]gh"
                                // join to "[c]de[f]gh". After the brackets are removed this
                                // becomes "cdefgh".
                                for (int j = i + 1; j < fields.Length - 3; j++)
                                {
                                    string cur = fields[j];
                                    string next = fields[j + 1];
                                    if (j + 1 == fields.Length - 3)
                                    {
                                        cons += cur;
                                        break;
                                    }

                                    string currLast = cur.Substring(cur.Length - 3, 3);
                                    string nextFirst = next.Substring(0, 3);
                                    if (currLast == nextFirst)
                                    {
                                        string curTmp = cur.Remove(cur.Length - 3);
                                        cons += curTmp;
                                        continue;
                                    }
                                    cons += cur;
                                }
                                cons = cons.Replace("[", "").Replace("]", "");
                                if (item.EndsWith(fstChar))
                                {
                                    daoDual.Prefix = item.RemoveEscapeChar();
                                    // Substring(1) drops the leading shared character, because the
                                    // variant already ends in it. In the example above this gives
                                    // "defgh".
                                    daoDual.Chinese = cons.Substring(1);
                                }
                                else
                                {
                                    daoDual.Prefix = item.RemoveEscapeChar();
                                    daoDual.Chinese = cons;
                                }
                            }
                            else
                            {
                                daoDual.Prefix = item.RemoveEscapeChar();
                                // Without a shared character the word fields are simply joined.
                                // For ["ab","x","y","k","1","0"] with i = 0, Take(2) gives "xy".
                                daoDual.Chinese = string.Join("", fields.Skip(i + 1).Take(fields.Length - 3 - i - 1)).Replace("[", "").Replace("]", "");
                            }
                            if (int.TryParse(fields[fields.Length - 2], out int index))
                            {
                                daoDual.Index = index;
                            }
                            if (int.TryParse(fields[fields.Length - 1], out int indexRemove))
                            {
                                daoDual.RemovePrefix = indexRemove == 1;
                            }
                            // The extra association item reuses index and indexRemove from the
                            // TryParse calls above. TryParse sets them to 0 on failure, so that
                            // item then gets Index 0 and RemovePrefix false.
                            if (AssocWithDualMb)
                            {
                                AssocMbItem daoAssoc = new AssocMbItem();
                                if (!string.IsNullOrEmpty(fstChar) && fstChar == trdChar)
                                {

                                    if (item.EndsWith(fstChar))
                                    {
                                        daoAssoc.Prefix = item.RemoveEscapeChar();
                                        daoAssoc.Chinese = addChinese;
                                    }
                                    else
                                    {
                                        daoAssoc.Prefix = item.RemoveEscapeChar();
                                        daoAssoc.Chinese = secondChinese;
                                    }
                                }
                                else
                                {
                                    daoAssoc.Prefix = item.RemoveEscapeChar();
                                    daoAssoc.Chinese = secondChinese;
                                }
                                daoAssoc.Index = index;
                                daoAssoc.RemovePrefix = indexRemove == 1;
                                _assocMb.Add(daoAssoc);
                            }
                            // Dual items build up in one list per matchCode, and the list is
                            // created when its first item arrives.
                            if (_dualMb.TryGetValue(matchCode, out List<DualMbItem> items))
                            {
                                items.Add(daoDual);
                            }
                            else
                            {
                                _dualMb.Add(matchCode, new List<DualMbItem>() { daoDual });
                            }
                        }

                    }
                }
                // Expanded prefixes are done, so the unexpanded path below is skipped for this
                // pair.
                continue;
            }


            // Unexpanded prefixes are stored exactly as written, after RemoveEscapeChar, with the
            // same code, index and flag handling as the expanded path.
            if (string.IsNullOrEmpty(fields[fields.Length - 3]))
            {
                AssocMbItem dao = new AssocMbItem();
                dao.Prefix = firstPrefix.RemoveEscapeChar();
                dao.Chinese = secondChinese;
                if (int.TryParse(fields[fields.Length - 2], out int index))
                {
                    dao.Index = index;
                }
                if (int.TryParse(fields[fields.Length - 1], out int indexRemove))
                {
                    dao.RemovePrefix = indexRemove == 1;
                }
                _assocMb.Add(dao);
            }
            else//带排列词
            {
                // The dual word is the same bracket-free join of the word fields as in the
                // unlinked expanded case.
                DualMbItem daoDual = new DualMbItem() { Prefix = firstPrefix.RemoveEscapeChar(), Chinese = string.Join("", fields.Skip(i + 1).Take(fields.Length - 3 - i - 1)).Replace("[", "").Replace("]", ""), Code = code };
                if (int.TryParse(fields[fields.Length - 2], out int index))
                {
                    daoDual.Index = index;
                }
                if (int.TryParse(fields[fields.Length - 1], out int indexRemove))
                {
                    daoDual.RemovePrefix = indexRemove == 1;
                }
                // With AssocWithDualMb set, the prefix is also linked to just the next word as an
                // association item, using the index and flag parsed above.
                if (AssocWithDualMb)
                {
                    AssocMbItem daoAssoc = new AssocMbItem();
                    daoAssoc.Prefix = firstPrefix.RemoveEscapeChar();
                    daoAssoc.Chinese = secondChinese;
                    daoAssoc.Index = index;
                    daoAssoc.RemovePrefix = indexRemove == 1;
                    _assocMb.Add(daoAssoc);
                }

                if (_dualMb.TryGetValue(matchCode, out List<DualMbItem> items))
                {
                    items.Add(daoDual);
                }
                else
                {
                    _dualMb.Add(matchCode, new List<DualMbItem>() { daoDual });
                }
            }
        }
    }

    /// <summary>
    /// Parses a '#' line that has five or more fields. Every field before Length-4 is its own
    /// prefix, and all of them share the word field at Length-4, the code, the index and the flag.
    /// A word written as "[x|y]" yields one item per alternative, while "x|y" without brackets
    /// stays one word. The prefix expansion repeats the rules of DealCombineAssocLine in a separate
    /// copy, so a change to those rules has to be made in both. This path never adds the extra
    /// association items that AssocWithDualMb controls.
    /// </summary>
    private void DealAssocNormalLine(string matchCode, string[] fields)
    {
        for (int i = 0; i < fields.Length - 4; i++)
        {
            string firstPrefix = fields[i];
            string secondPart = fields[fields.Length - 4];
            string code = fields[fields.Length - 3];
            string[] chinesePart = null;
            // Each prefix variant gets one item for every word alternative, so two variants and
            // two alternatives give four items.
            if (secondPart.Contains("[") && secondPart.Contains("]"))
            {
                chinesePart = secondPart.Replace("[", "").Replace("]", "").Split('|');
            }
            else
            {
                chinesePart = new string[] { secondPart };
            }
            //判断是否存在选项
            var prefixs = new List<OptionPrefix>();
            // As in combine mode, anchored prefixes and prefixes without brackets are stored
            // without expansion.
            if (!firstPrefix.StartsWith("^") && !firstPrefix.EndsWith("$") && firstPrefix.Contains("[") && firstPrefix.Contains("]"))
            {
                //解析可能的变化
                OptionPrefix opitonPrefix = new OptionPrefix();
                bool hasStart = false;
                for (int j = 0; j < firstPrefix.Length; j++)
                {
                    char c = firstPrefix[j];
                    if (c == '[')
                    {
                        hasStart = true;
                        opitonPrefix = new OptionPrefix();
                        opitonPrefix.IsOption = true;
                        opitonPrefix.Options = new List<string>();
                        continue;
                    }
                    if (c == ']')
                    {
                        hasStart = false;
                        prefixs.Add(opitonPrefix);
                        continue;
                    }
                    if (hasStart)
                    {
                        if (c != '|')
                        {
                            if (j + 1 < firstPrefix.Length)
                            {
                                //本次和下次都是分隔符或右括号，表示单独编码
                                var nextTmpChar = firstPrefix[j + 1];
                                if (nextTmpChar == '|' || nextTmpChar == ']')
                                {
                                    opitonPrefix.Options.Add(c.ToString());
                                    continue;
                                }
                                // 寻找下一个分隔符
                                string option = c.ToString();
                                while (nextTmpChar != '|' && nextTmpChar != ']' && j + 1 < firstPrefix.Length)
                                {
                                    option += nextTmpChar;
                                    j++;
                                    nextTmpChar = firstPrefix[j + 1];
                                }
                                opitonPrefix.Options.Add(option);
                                continue;
                            }
                            else
                            {
                                opitonPrefix.Options.Add(c.ToString());
                                continue;
                            }
                        }
                        continue;
                    }
                    prefixs.Add(new OptionPrefix()
                    {
                        IsOption = false,
                        CharItem = c
                    });
                }
                // The expansion gives the same results as in combine mode. For example, "[x|y]b_"
                // produces "xb" and "yb", and the empty start string is skipped below.
                var prefixList = new List<string>();
                prefixList.Add("");
                string legalTmp = "";
                foreach (var opt in prefixs)
                {
                    if (!opt.IsOption)
                    {
                        //不是选项，将该字母加入每个选项
                        if (opt.CharItem != '_')
                        {
                            legalTmp += opt.CharItem;
                            for (int k = 0; k < prefixList.Count; k++)
                            {
                                //tab处理。末尾非编码部分不能为空
                                if (firstPrefix[0] == '[' && firstPrefix[firstPrefix.Length - 1] == '_' && string.IsNullOrEmpty(prefixList[k]))
                                    continue;
                                prefixList[k] += opt.CharItem;
                            }
                        }
                        continue;
                    }
                    //选项，将该选项的字母分别组合到原有的前缀上
                    for (int k = prefixList.Count - 1; k >= 0; k--)
                    {
                        foreach (var item in opt.Options)
                        {
                            prefixList.Add(prefixList[k] + item);
                        }
                    }
                }
                //不希望直接匹配词条时，删掉合法编码的记录
                if (fields[0].EndsWith("_"))
                {
                    for (int k = prefixList.Count - 1; k >= 0; k--)
                    {
                        foreach (var opt in prefixs)
                        {
                            if (!opt.IsOption)
                            {
                                var charItem = opt.CharItem;
                                if (charItem.ToString() == prefixList[k])
                                {
                                    prefixList.RemoveAt(k);
                                    break;
                                }
                            }
                        }

                        if (prefixList[k] == legalTmp)
                        {
                            prefixList.RemoveAt(k);
                        }
                    }
                }
                foreach (var item in prefixList)
                {
                    if (!string.IsNullOrEmpty(item))
                    {
                        // An empty code field makes association items, one for each word
                        // alternative.
                        if (string.IsNullOrEmpty(fields[fields.Length - 3]))
                        {
                            foreach (var itemChs in chinesePart)
                            {
                                AssocMbItem item2 = new AssocMbItem();
                                item2.Prefix = item.RemoveEscapeChar();
                                item2.Chinese = itemChs;
                                if (int.TryParse(fields[fields.Length - 2], out int index))
                                {
                                    item2.Index = index;
                                }
                                if (int.TryParse(fields[fields.Length - 1], out int indexRemove))
                                {
                                    item2.RemovePrefix = indexRemove == 1;
                                }
                                _assocMb.Add(item2);
                            }

                        }
                        else//带排列词
                        {
                            // With a code, dual items are filed under matchCode, one for each word
                            // alternative.
                            foreach (var itemChs in chinesePart)
                            {
                                DualMbItem item2 = new DualMbItem();
                                item2.Code = code;
                                item2.Prefix = item.RemoveEscapeChar();
                                item2.Chinese = itemChs;
                                if (int.TryParse(fields[fields.Length - 2], out int index))
                                {
                                    item2.Index = index;
                                }
                                if (int.TryParse(fields[fields.Length - 1], out int indexRemove))
                                {
                                    item2.RemovePrefix = indexRemove == 1;
                                }
                                if (_dualMb.TryGetValue(matchCode, out List<DualMbItem> items))
                                {
                                    items.Add(item2);
                                }
                                else
                                {
                                    _dualMb.Add(matchCode, new List<DualMbItem>() { item2 });
                                }
                            }
                        }

                    }
                }
                continue;
            }


            //都是不带前缀的情况
            if (string.IsNullOrEmpty(fields[fields.Length - 3]))
            {
                foreach (var itemChs in chinesePart)
                {
                    AssocMbItem item2 = new AssocMbItem();
                    item2.Prefix = firstPrefix.RemoveEscapeChar();
                    item2.Chinese = itemChs;
                    if (int.TryParse(fields[fields.Length - 2], out int index))
                    {
                        item2.Index = index;
                    }
                    if (int.TryParse(fields[fields.Length - 1], out int indexRemove))
                    {
                        item2.RemovePrefix = indexRemove == 1;
                    }

                    _assocMb.Add(item2);
                }

            }
            else//带排列词
            {
                foreach (var itemChs in chinesePart)
                {
                    DualMbItem item2 = new DualMbItem();
                    item2.Prefix = firstPrefix.RemoveEscapeChar();
                    item2.Chinese = itemChs;
                    item2.Code = code;
                    if (int.TryParse(fields[fields.Length - 2], out int index))
                    {
                        item2.Index = index;
                    }
                    if (int.TryParse(fields[fields.Length - 1], out int indexRemove))
                    {
                        item2.RemovePrefix = indexRemove == 1;
                    }
                    if (_dualMb.TryGetValue(matchCode, out List<DualMbItem> items))
                    {
                        items.Add(item2);
                    }
                    else
                    {
                        _dualMb.Add(matchCode, new List<DualMbItem>() { item2 });
                    }
                }
            }

        }
    }
    /// <summary>
    /// Reads one dictionary file. By default each data line is "Chinese&lt;TAB&gt;code", with an
    /// optional third column that sets an explicit index. Header lines "----key=value" change the
    /// parsing state for all later lines. With lead keys set, each entry goes into the lead tables
    /// and, depending on LeadToMain and LeadToAssist, into MainDb. Without them, the entry goes
    /// into MainDb, or into _leadReplaceItems when its code carries a '#' lead suffix. Entries with
    /// no explicit index get the table's MaxCount plus startPos.
    /// </summary>
    private void ReadDictFile(string fileName, string mbType, byte type = 0)
    {
        Logger?.Log("处理文件:" + fileName);
        string path = Path.Combine(BASE_PATH, ActiveSchemeName, fileName).RawFilePath(fileName);
        // A missing file is skipped without logging. Names that start with "$userpath$" skip this
        // check and are always read.
        if (!fileName.StartsWith("$userpath$") && !File.Exists(path))
            return;
        int codeColumn = 1;
        int chineseColumn = 0;
        byte candiPos = 0;
        byte muiltCn = 0;
        int startPos = 0;
        string[] leadKeys = null;
        // One config object serves the whole file and is stored under every lead key. Directives
        // that come after a lead key change the object already stored.
        MaBiaoConfig maBiaoConfig = new MaBiaoConfig();
        foreach (var line in path.ReadAllLines())
        {
            try
            {
                // Header lines also start with "--", so after being applied here they are skipped
                // as data below. A known key written without '=' throws at leadKeyLine[1], and the
                // catch logs the line.
                if (line.StartsWith("----"))
                {
                    string[] leadKeyLine = line.Replace("----", "").Split('=');
                    if (leadKeyLine[0].ToLower() == "leadkey")
                    {
                        leadKeys = leadKeyLine[1].Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        maBiaoConfig.LeadKey = leadKeys;
                    }
                    if (leadKeyLine[0].ToLower() == "syntax")
                    {
                        string[] syntax = leadKeyLine[1].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                        // Only "code,cn" swaps the columns. Any other value keeps the default
                        // order but is still recorded in Syntax.
                        if (syntax[0].Trim() == "code" && syntax[1].Trim() == "cn")
                        {
                            chineseColumn = 1;
                            codeColumn = 0;
                        }
                        maBiaoConfig.Syntax = leadKeyLine[1];
                    }
                    if (leadKeyLine[0].ToLower() == "candipos")
                    {
                        // byte.TryParse sets the value to 0 on failure, so an unreadable value
                        // resets the setting rather than keeping the previous one.
                        byte.TryParse(leadKeyLine[1].Trim(), out candiPos);
                        maBiaoConfig.CandiPos = candiPos;
                    }
                    if (leadKeyLine[0].ToLower() == "muiltcn")
                    {
                        byte.TryParse(leadKeyLine[1].Trim(), out muiltCn);
                        maBiaoConfig.IsMuiltCn = muiltCn;
                    }
                    if (leadKeyLine[0].ToLower() == "config")
                    {
                        string configPath = leadKeyLine[1].Trim();
                        // Config paths are relative to the scheme folder, and skin paths are
                        // relative to the shared skins folder.
                        maBiaoConfig.ConfigFilePath = Path.Combine(BASE_PATH, ActiveSchemeName, configPath);
                    }
                    if (leadKeyLine[0].ToLower() == "skin")
                    {
                        string skin = leadKeyLine[1].Trim();
                        maBiaoConfig.SkinConfigPath = Path.Combine(BASE_PATH, "skins", skin);
                    }
                    if (leadKeyLine[0].ToLower() == "startpos")
                    {
                        int.TryParse(leadKeyLine[1].Trim(), out startPos);
                    }
                    if (leadKeyLine[0].ToLower() == "mbtype")
                    {
                        // mbtype replaces the type argument for every line that follows, and that
                        // type decides which table MainDb uses.
                        byte.TryParse(leadKeyLine[1].Trim(), out type);
                    }
                }
                if (line.StartsWith("--"))
                    continue;
                string[] mbTmp = line.Split('\t');
                if (mbTmp.Length < 2)
                    continue;
                MaBiaoItem item = new MaBiaoItem();
                item.Chinese = mbTmp[chineseColumn];
                item.Code = mbTmp[codeColumn];
                item.Type = type;
                // -1 means no explicit index. It is read only when the line has exactly three
                // columns.
                int index = -1;
                if (mbTmp.Length == 3)
                {
                    index = mbTmp[2].ToInt32(-1);
                }
                if (leadKeys != null && leadKeys.Length > 0)
                {
                    foreach (var itemKey in leadKeys)
                    {
                        uint leadKey = 0;
                        // A lead key that is not numeric is looked up by value in KeyMap, and the
                        // last match wins. A name that is not found leaves 0, and that key is
                        // skipped.
                        if (!uint.TryParse(itemKey, out leadKey))
                        {
                            foreach (var key in KeyMap.Keys)
                            {
                                if (KeyMap[key] == itemKey)
                                {
                                    leadKey = key;
                                }
                            }
                        }

                        if (leadKey != 0)
                        {
                            // The file name is recorded once, and the shared config replaces any
                            // earlier config for the same key.
                            if (!MabiaoFileConfig.LeadFiles.Contains(fileName))
                            {
                                MabiaoFileConfig.LeadFiles.Add(fileName);
                            }
                            if (MabiaoFileConfig.MaBiaoConfigs.ContainsKey(leadKey))
                            {
                                MabiaoFileConfig.MaBiaoConfigs[leadKey] = maBiaoConfig;
                            }
                            else
                            {
                                MabiaoFileConfig.MaBiaoConfigs.TryAdd(leadKey, maBiaoConfig);
                            }
                            if (LeadDb.TryGetValue(leadKey, out IMaBiaoDb db))
                            {
                                // For example, MaxCount 120 and startPos 1000 give an index of
                                // 1120, unless the line set one.
                                item.Index = index != -1 ? index : db.MaxCount + startPos;
                                db.Add(item);
                            }
                            else
                            {
                                // In trie mode a new lead table is a TrieTreeDb. Otherwise it is a
                                // SqliteDb marked as a lead table for this key, with its
                                // connection opened for the current type.
                                if (WorkMode == 0)
                                {
                                    db = new TrieTreeDb();

                                }
                                else
                                {
                                    db = new SqliteDb();
                                    ((SqliteDb)db).LeadMaBiao = true;
                                    ((SqliteDb)db).LeadCode = leadKey;
                                    ((SqliteDb)db).InitConnection(type);
                                    
                                }
                                db.Add(item);

                                LeadDb.TryAdd(leadKey, db);
                            }
                            if (!MabiaoFileConfig.LeadKeys.Contains(leadKey))
                            {
                                MabiaoFileConfig.LeadKeys.Add(leadKey);
                            }
                        }
                    }
                    // With LeadToMain set, lead entries are also copied into the main table: the
                    // one named mbType, or MAIN_MB_NAME when the type is in ExtendTypes.
                    if (LeadToMain)
                    {
                        string dict = mbType;
                        if (ExtendTypes.Contains(type))
                        {
                            dict = MAIN_MB_NAME;
                        }
                        if (MainDb.TryGetValue(dict, out IMaBiaoDb db))
                        {
                            item.Index = index != -1 ? index : db.MaxCount + startPos;
                            db.Add(item);
                        }
                        else
                        {
                            if (WorkMode == 0)
                            {
                                db = new TrieTreeDb();
                            }
                            else
                            {
                                db = new SqliteDb() { LeadMaBiao = false };
                                ((SqliteDb)db).InitConnection(type);
                            }
                            item.Index = index != -1 ? index : db.MaxCount + startPos;
                            db.Add(item);
                            MainDb.TryAdd(dict, db);
                        }
                        // With muiltcn=1, every column from index 2 onward becomes another
                        // candidate with the same code, indexed from MaxCount plus startPos, and
                        // any explicit index is ignored. On a three-column line, column 2 serves
                        // as both the index and an extra candidate.
                        if (muiltCn == 1)
                        {
                            for (int j = 2; j < mbTmp.Length; j++)
                            {
                                MaBiaoItem itemCn = new MaBiaoItem();
                                itemCn.Chinese = mbTmp[j];
                                itemCn.Code = mbTmp[codeColumn];
                                itemCn.Index = db.MaxCount + startPos;
                                itemCn.Type = type;
                                db.Add(itemCn);
                            }
                        }
                    }

                    // LeadToAssist copies only entries whose type is above zero, and it uses the
                    // same table choice as LeadToMain.
                    if (LeadToAssist && type > 0)
                    {
                        string dict = mbType;
                        if (ExtendTypes.Contains(type))
                        {
                            dict = MAIN_MB_NAME;
                        }
                        if (MainDb.TryGetValue(dict, out IMaBiaoDb db))
                        {
                            item.Index = index != -1 ? index : db.MaxCount + startPos;
                            db.Add(item);
                        }
                        else
                        {
                            if (WorkMode == 0)
                            {
                                db = new TrieTreeDb();
                            }
                            else
                            {
                                db = new SqliteDb() { LeadMaBiao = false };
                                ((SqliteDb)db).InitConnection(type);
                            }
                            item.Index = index != -1 ? index : db.MaxCount + startPos;
                            db.Add(item);
                            MainDb.TryAdd(dict, db);
                        }
                        if (muiltCn == 1)
                        {
                            for (int j = 2; j < mbTmp.Length; j++)
                            {
                                MaBiaoItem itemCn = new MaBiaoItem();
                                itemCn.Chinese = mbTmp[j];
                                itemCn.Code = mbTmp[codeColumn];
                                itemCn.Index = db.MaxCount + startPos;
                                itemCn.Type = type;
                                db.Add(itemCn);
                            }
                        }
                    }
                }
                else
                {
                    // Without lead keys the table name follows the same rule: mbType, or
                    // MAIN_MB_NAME for extended types.
                    string dict = mbType;
                    if (ExtendTypes.Contains(type))
                    {
                        dict = MAIN_MB_NAME;
                    }
                    //替换引导码
                    if (item.Code.Contains("#") && item.Code.Split("#")[1] != "固" && item.Code.Split("#")[1] != "删")
                    {
                        string leadKeyTmp = item.Code.Split("#")[1];
                        int offset = 0;
                        if (leadKeyTmp.Contains("-"))
                        {
                            var keyAndOffset = leadKeyTmp.Split('-');
                            leadKeyTmp = keyAndOffset[0];
                            // The stored offset is one less than the written value, so "-0" gives
                            // -1 and the entry is dropped by the check below.
                            offset = keyAndOffset[1].ToInt32(0) - 1;
                        }
                        uint leadKey = 0;
                        if (!uint.TryParse(leadKeyTmp, out leadKey))
                        {
                            // A lead key that is not numeric is resolved from its character with
                            // FindKeyByChar.
                            leadKey = UtilTools.FindKeyByChar(leadKeyTmp);
                        }
                        if (leadKey >= 0 && offset >= 0)
                        {
                            // Only the first item for a key gets Index = startPos. Later items for
                            // the same key are appended without an index.
                            if (_leadReplaceItems.TryGetValue(leadKey, out var list))
                            {
                                list.Add(item);
                            }
                            else
                            {
                                item.Index = startPos;
                                _leadReplaceItems.Add(leadKey, new List<MaBiaoItem>() { item });
                            }
                        }
                    }
                    else
                    {
                        if (MainDb.TryGetValue(dict, out IMaBiaoDb db))
                        {
                            item.Index = index != -1 ? index : db.MaxCount + startPos;
                            db.Add(item);
                        }
                        else
                        {
                            if (WorkMode == 0)
                            {
                                db = new TrieTreeDb();
                            }
                            else
                            {
                                db = new SqliteDb() { LeadMaBiao = false };
                                ((SqliteDb)db).InitConnection(type);
                            }
                            item.Index = index != -1 ? index : db.MaxCount + startPos;
                            db.Add(item);


                            MainDb.TryAdd(dict, db);
                        }
                        if (muiltCn == 1)
                        {
                            for (int j = 2; j < mbTmp.Length; j++)
                            {
                                MaBiaoItem itemCn = new MaBiaoItem();
                                itemCn.Chinese = mbTmp[j];
                                itemCn.Code = mbTmp[codeColumn];
                                itemCn.Type = type;
                                itemCn.Index = db.MaxCount + startPos;
                                db.Add(itemCn);
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Any failure on a line is logged and reading continues with the next line, so one
                // bad entry does not stop the file.
                Logger?.Log("码表" + fileName + ", line:" + line + "处理失败!");
            }
            // In SQLite mode every table flushes its rows after each processed line. Lines left by
            // continue, such as comments and lines with one column, skip this step.
            if (WorkMode == 1)
            {
                foreach (var itemMb in MainDb.Values)
                {
                    ((SqliteDb)itemMb).RawAddRows();
                }
                foreach (var itemMb in LeadDb.Values)
                {
                    ((SqliteDb)itemMb).RawAddRows();
                }
            }
        }


    }

    /// <summary>
    /// Closes every SQLite connection but keeps both dictionaries, so InitDb can reopen them. The
    /// cast means this is only valid in WorkMode 1.
    /// </summary>
    public void ReleaseDb()
    {
        foreach (SqliteDb item in MainDb.Values)
        {
            item.CloseConntection();
        }

        foreach (SqliteDb item in LeadDb.Values)
        {
            item.CloseConntection();
        }
    }
    /// <summary>
    /// Reopens the table connections using the current file config, the counterpart to ReleaseDb.
    /// </summary>
    public void InitDb()
    {
        InitDbConnection(MabiaoFileConfig);
    }

    /// <summary>
    /// Reloads tables and config when their files on disk are newer. If the binary config is
    /// missing, the text tables are parsed again. Otherwise the binary tables are reloaded when the
    /// file is more than 60 seconds newer than the last load. For example, a load time of T and a
    /// write at T+30s skips the reload, while a write at T+90s reloads and sets the load time to
    /// T+90s.
    /// </summary>
    public void CheckMbTime()
    {
        if (WorkMode == 1) return;//  Sqlite方式下单独工具处理更安全

        var folder = Path.Combine(BASE_PATH, ActiveSchemeName, BINARY_MB_FOLDER);
        ReadBasePath(true);
        string mbFile = Path.Combine(folder, MB_FILE_CONFIG_BIN_NAME);
        if (!File.Exists(mbFile))
        {
            LoadMbFile();
            LoadMb(true);
            return;
        }
        var lastModified = File.GetLastWriteTime(mbFile);
        string configFile = Path.Combine(BASE_PATH, ActiveSchemeName, "ime.windows.ini");
        if (lastModified - _dbLoadedTime > TimeSpan.FromSeconds(60))
        {
            // The timestamp is updated before loading, so a load that fails is not retried until
            // the file changes again.
            _dbLoadedTime = lastModified;

            if (File.Exists(mbFile))
            {
                try
                {
                    // The intern pool is rebuilt before the binary tables are loaded again.
                    ShardedInternPool.ReBuild();
                    var sw = new Stopwatch();
                    sw.Start();
                    LoadMbBinFile(true);
                    sw.Stop();
                    Logger?.Log($"加载bin数据成功，文件：{mbFile}, 耗时:{sw.ElapsedMilliseconds}ms.");
                }
                catch (Exception ex)
                {
                    Logger?.Log("加载bin数据失败，文件：" + mbFile);
                }
            }
            else
            {
                Logger?.Log("没有bin文件：" + mbFile);
            }
        }
        lastModified = File.GetLastWriteTime(configFile);
        // The ini is reloaded only after a first load has set _configLoadedTime, and only when it
        // is more than five seconds newer than that load.
        if (_configLoadedTime != DateTime.MinValue && lastModified - _configLoadedTime > TimeSpan.FromSeconds(5))
        {
            _configLoadedTime = lastModified;

            LoadConfig("");
        }
    }
    /// <summary>
    /// Switches to another scheme. It tears down according to WorkMode, rebuilds the intern pool,
    /// then reloads config, ini, the text table list, the binary config, the binary tables and the
    /// dictionary, in that order.
    /// </summary>
    public void ChangeScheme()
    {
        if (WorkMode == 0)
        {
            // Trie mode drops both the tables and the file-loaded lists. SQLite mode only closes
            // connections and keeps those lists.
            ClearMb();
            RelaseFileMb();
        }
        else
        {
            ReleaseDb();
        }
        ShardedInternPool.ReBuild();
        LoadConfig();
        IniTools.Init(Path.Combine(BASE_PATH, ActiveSchemeName, "ime.android.ini"));
        LoadMbFile();
        LoadConfigBinFile();
        LoadMbBinFileSync();
        LoadDict(true);
    }
}
