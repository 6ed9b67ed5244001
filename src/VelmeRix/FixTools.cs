/*
 * Applies configured correction rules to the text formed by appending newly typed text to text
 * already entered. AutoFix turns each rule's Syntax into a regular expression, either used as is
 * or built from '#'-separated parts, and runs it over the current result. On a match it replaces
 * the whole result with the rule's Chinese and reports through out parameters whether a fix
 * happened and which already-entered text the caller should remove. Parts that carry a code are
 * also checked against the main single-word table, which is cached on first use. Rules run in list
 * order, each on the result left by earlier ones.
 */
using System.Text.RegularExpressions;

namespace VelmeRix;

public class FixTools
{

    /// <summary>
    /// Returns the corrected text, or originStr + appendStr when nothing applies. haveFixed becomes
    /// true on the first successful match and stays true. deleteString comes from the last
    /// successful match and is empty if there was none. Passing fullMatch false turns off the
    /// length filter at the top of the rule loop.
    /// </summary>
    public static string AutoFix(string originStr, string appendStr, out bool haveFixed, out string deleteString, bool fullMatch = true)
    {
        var stopWatch = new System.Diagnostics.Stopwatch();//记录结束时间
        stopWatch.Start();
        var resultString = originStr + appendStr;
        haveFixed = false;
        ConfigManager.Logger?.Log("AutoFix Start");
        var mbList = ConfigManager.Current.FixMb;
        var fixLength = ConfigManager.Current.FixLength;
        deleteString = string.Empty;
        if (mbList == null)
        {
            haveFixed = false;
            // Returns before the timing log is written, with deleteString still empty.
            return resultString;
        }
        // Longer text is never corrected: with FixLength 4, "abcde" comes back as is.
        if (resultString.Length > fixLength)
        {
            stopWatch.Stop();
            ConfigManager.Logger?.Log("AutoFix Cost:" + stopWatch.ElapsedMilliseconds + "ms");
            return resultString;
        }
        var haveFixSucess = false;
        foreach (var item in mbList)
        {
            // With fullMatch on, a '#' rule whose replacement lacks $1 is tried only when the text
            // is exactly as long as the replacement.
            if (item.Syntax.Contains("#") && !item.Chinese.Contains("$1") && resultString.Length != item.Chinese.Length && fullMatch)
            {
                continue;
            }
            //完整匹配
            var isSingleWordMatch = false;
            var regexString = string.Empty;
            var singleWordCodeList = new List<string>();
            // Example: Syntax "x#的" yields the pattern [\w\W]的 and codes ["x", ""]. On "好的", the
            // first char must have a single-word code containing x, and the second char must be 的.
            if (item.Syntax.Contains("#"))
            {
                var parts = item.Syntax.Split("#");
                foreach (var part in parts)
                {
                    // A lone ideograph in U+4E00–U+9FA5 is matched literally and gets an empty
                    // code.
                    if (part.Length == 1 && part[0] >= '\u4E00' && part[0] <= '\u9FA5')
                    {
                        regexString += part;
                        singleWordCodeList.Add(string.Empty);
                        continue;
                    }

                    // Any other part without '_' matches one char of any kind, and its text is
                    // kept as the code that char's entry must contain.
                    if (!part.Contains("_") && part.Length >= 1)//# ## 直接忽略
                    {
                        isSingleWordMatch = true;
                        regexString += @"[\w\W]";
                        singleWordCodeList.Add(part);
                    }
                    else if (part.Contains("_"))
                    {
                        // Each '_' becomes one any-char inside a capture group that $1 can refer
                        // to; other chars in the same part add nothing to the pattern.
                        singleWordCodeList.Add(string.Empty);
                        regexString += "(";
                        foreach (var ch in part)
                        {
                            if (ch == '_')
                            {
                                regexString += @"[\w\W]";
                            }
                        }
                        regexString += ")";
                    }
                }
            }
            else
            {
                regexString = item.Syntax;
            }
            // Runs on resultString as changed by earlier rules, and all matches of one rule are
            // found before any of them is applied.
            var matchs = new Regex(regexString).Matches(resultString);
            if (matchs.Count <= 0)
            {
                continue;
            }

            foreach (Match searchMatch in matchs)
            {
                if (!searchMatch.Success)
                {
                    continue;
                }
                var matchWordString = searchMatch.Value;
                ConfigManager.Logger?.Log("AutoFix Prcoess");
                if (isSingleWordMatch)
                {
                    _singleWordMb ??= ConfigManager.Current.MainSingleWords;
                    haveFixSucess = true;
                    // RemoveEmptyEntries drops the same empty parts that the pattern build
                    // skipped, so segments[i] lines up with singleWordCodeList[i] and position
                    // moves through the matched chars in step.
                    var segments = item.Syntax.Split('#', StringSplitOptions.RemoveEmptyEntries);
                    var position = 0;
                    for (var i = 0; i < singleWordCodeList.Count; i++)
                    {
                        var code = singleWordCodeList[i];
                        // Pairs the i-th segment with the chars of the match it covers: a '_'
                        // group passes whatever it holds, other segments cover one char.
                        if (segments[i].Contains('_'))
                        {
                            position += segments[i].Count(c => c == '_');
                            continue;
                        }
                        var k = segments[i][0];
                        var matchWord = matchWordString[position++];

                        if (string.IsNullOrEmpty(code) && (k != matchWord))
                        {
                            haveFixSucess = false;
                            break;
                        }
                        else if (!string.IsNullOrEmpty(code))
                        {
                            // Where yields null only when the single-word table is null; if no
                            // entry exists for the char, the rule fails after the loop below.
                            var entries = _singleWordMb?.Where(t => t.Chinese == matchWord.ToString());
                            if(entries == null)
                            {
                                haveFixSucess = false;
                                break;
                            }
                            haveFixSucess = false;
                            foreach (var entry in entries)
                            {
                                // This is a substring test, so code x passes for an entry coded
                                // xyz.
                                if (entry.Code.Contains(code))
                                {
                                    haveFixSucess = true;
                                    break;
                                }
                            }
                            if (!haveFixSucess)
                            {
                                break;
                            }
                        }
                    }
                    if (haveFixSucess)
                    {
                        ConfigManager.Logger?.Log("AutoFix " + item.Syntax);
                        // Cuts appendStr from the end of the match: match 好的 with appendStr 的
                        // gives deleteString 好.
                        if (!string.IsNullOrEmpty(appendStr) && matchWordString.EndsWith(appendStr))
                        {
                            deleteString = matchWordString.Substring(0, matchWordString.Length - appendStr.Length);
                        }
                        else
                        {
                            deleteString = matchWordString;
                        }
                        // The whole result, not only the matched span, becomes the replacement,
                        // and a later successful match overwrites it.
                        resultString = item.Chinese;
                    }
                    if (haveFixSucess)
                    {
                        haveFixed = haveFixSucess;
                    }
                }

                else
                {
                    var fixString = item.Chinese;
                    if (fixString.Contains("$1"))
                    {
                        // $1 takes the first capture group. Only the matched text is rewritten,
                        // and that rewritten text then becomes the whole result.
                        fixString = new Regex(regexString).Replace(matchWordString, fixString);
                    }
                    ConfigManager.Logger?.Log("AutoFix " + item.Syntax);
                    if (!string.IsNullOrEmpty(appendStr) && matchWordString.EndsWith(appendStr))
                    {
                        deleteString = matchWordString.Substring(0, matchWordString.Length - appendStr.Length);
                    }
                    else
                    {
                        deleteString = matchWordString;
                    }
                    resultString = fixString;
                    haveFixSucess = true;
                    if (haveFixSucess)
                    {
                        haveFixed = haveFixSucess;
                    }
                }
            }
        }
        stopWatch.Stop();
        ConfigManager.Logger?.Log("AutoFix Cost:" + stopWatch.ElapsedMilliseconds + "ms");
        return resultString;
    }
    private static List<MaBiaoItem>? _singleWordMb;//字词码表
}
