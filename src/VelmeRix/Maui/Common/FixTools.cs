/*
 * Applies configured correction rules to a short piece of committed text and reports whether any
 * rule rewrote it. AutoFix reads the rule list and length limit from ConfigManager.Current on each
 * call and turns each rule's Syntax into a regular expression. For each match it either checks
 * per-character code conditions against the cached single-character table or substitutes the
 * rule's Chinese text directly. Rules run in list order, and each one sees the text as earlier
 * rules left it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using Android.Util;
using Microsoft.Maui.Controls;
using VelmeRix;
using VelmeRix.Models;

namespace VelmeRix.Maui.Common
{
    public class FixTools
    {
        /// <summary>
        /// Single-character table, cached on the first call and shared by later calls; it is read
        /// only when a rule has a code condition.
        /// </summary>
        private static List<MaBiaoItem>? _singleWordMb = null;
        /// <summary>
        /// Returns the corrected text; haveFixed ends true only when at least one match led to a
        /// replacement, and stays false when there is no rule list.
        /// </summary>
        public static string AutoFix(string str, out bool haveFixed)
        {
            if (_singleWordMb == null)
            {
                _singleWordMb = ConfigManager.Current.MainSingleWords;
            }

            haveFixed = false;
            Log.Debug("VelmeRix", "AutoFix Start");
            List<FixMbItem>? fixMbs = ConfigManager.Current.FixMb;
            int length = ConfigManager.Current.FixLength;
            if (fixMbs == null)
            {
                haveFixed = false;
                return str;
            }

            // Only text up to FixLength characters is examined, so with a limit of 4 a
            // five-character string comes back unchanged.
            if (str.Length <= length)
            {
                bool isConfitionMatch = false;
                foreach (FixMbItem item in fixMbs)
                {
                    if (item.Syntax.Contains("#") && !item.Chinese.Contains("$1") && str.Length < item.Chinese.Length)
                    {
                        //匹配条件不够长，直接略
                        continue;
                    }

                    // hasLas marks a rule with at least one code-condition segment; such rules
                    // take the condition-checking branch below instead of direct substitution.
                    bool hasLas = false;
                    string pettern = string.Empty;
                    List<string> conditions = new List<string>();
                    // A Syntax with '#' is a sequence of segments. A single CJK character
                    // (U+4E00–U+9FA5) matches itself, and an underscore run becomes a captured
                    // group with one arbitrary character per underscore. Other non-empty text
                    // matches one arbitrary character whose codes must contain that text.
                    // conditions gets one entry per non-empty segment.
                    if (item.Syntax.Contains("#"))
                    {

                        // For example, "的#de" yields the pattern 的[\w\W] with conditions ["",
                        // "de"], while "__#了" yields ([\w\W][\w\W])了 with no code condition.
                        string[] strs = item.Syntax.Split('#');
                        foreach (string t in strs)
                        {
                            if (t.Length == 1 && (t[0] >= 0x4E00 && t[0] <= 0x9FA5))//是汉字
                            {
                                pettern += t;
                                conditions.Add("");
                            }
                            else if (!t.Contains("_") && t.Length >= 1)
                            {
                                hasLas = true;
                                pettern += "[\\w\\W]";
                                conditions.Add(t);
                            }
                            else if (t.Contains("_"))
                            {
                                conditions.Add("");
                                pettern += "(";
                                foreach (char ch in t)
                                {
                                    if (ch == '_')
                                    {
                                        pettern += "[\\w\\W]";
                                    }
                                }

                                pettern += ")";
                            }
                        }
                    }
                    else
                    {
                        // Without '#', Syntax is used verbatim as a .NET regular expression, and
                        // the rule always takes the direct-substitution branch.
                        pettern = item.Syntax;
                    }

                    Regex regex = new Regex(pettern);
                    // Matches come from str as it stood before this rule's replacements, while
                    // each replacement below applies to the updated str.
                    MatchCollection matchs = regex.Matches(str);
                    if (matchs.Count > 0)
                    {
                        foreach (Match match in matchs)
                        {
                            if (match.Success)
                            {
                                string value = match.Value;
                                Log.Debug("VelmeRix", "AutoFix Prcoess");
                                if (hasLas)
                                {
                                    isConfitionMatch = true;
                                    // The i-th condition belongs to the i-th non-empty segment of the syntax.
                                    var segments = item.Syntax.Split('#', StringSplitOptions.RemoveEmptyEntries);
                                    // A literal segment must equal the matched character at the
                                    // same index. A condition segment passes when some
                                    // single-character entry for that character has a Code
                                    // containing the condition. With "的#de", the match "的X" passes
                                    // only if one of X's codes contains "de".
                                    for (int i = 0; i < conditions.Count; i++)
                                    {
                                        string condition = conditions[i];
                                        char fixPosWord = segments[i][0];
                                        char matchWord = value[i];
                                        if (string.IsNullOrEmpty(condition) && fixPosWord != matchWord)
                                        {
                                            isConfitionMatch = false;
                                            break;
                                        }
                                        if (!string.IsNullOrEmpty(condition))
                                        {
                                            IEnumerable<MaBiaoItem>? matchWords = _singleWordMb.Where(t => t.Chinese == matchWord.ToString());
                                            if (matchWords == null)
                                            {
                                                isConfitionMatch = false;
                                                break;
                                            }
                                            else
                                            {
                                                isConfitionMatch = false;
                                                foreach (MaBiaoItem t in matchWords)
                                                {
                                                    if (t.Code.Contains(condition))
                                                    {
                                                        isConfitionMatch = true;
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    if (isConfitionMatch)
                                    {
                                        Log.Debug("VelmeRix", "AutoFix " + item.Syntax);
                                        // Replace rewrites every occurrence of the matched text in
                                        // str, not only the place where it was found.
                                        str = str.Replace(value, item.Chinese);
                                    }

                                    if (isConfitionMatch)
                                    {
                                        haveFixed = isConfitionMatch;
                                    }
                                }
                                else
                                {
                                    // When the replacement holds $1, running the same pattern's
                                    // Replace over the match fills in the first group. With "__#了"
                                    // and Chinese "$1啦", the match "ab了" becomes "ab啦".
                                    string f = item.Chinese;
                                    if (f.Contains("$1"))
                                    {
                                        Regex replaceRegex = new Regex(pettern);
                                        f = replaceRegex.Replace(value, f);
                                    }
                                    Log.Debug("VelmeRix", "AutoFix " + item.Syntax);
                                    str = str.Replace(value, f);
                                    isConfitionMatch = true;
                                    if (isConfitionMatch)
                                    {
                                        haveFixed = isConfitionMatch;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return str;
        }
    }
}
