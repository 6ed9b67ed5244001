using Cymeza.IMEWLConverter.Entities;
using Cymeza.IMEWLConverter.IME;

namespace VelmeRix;

/// <summary>Imports Sogou .scel word libraries as [fix_mb] rules.</summary>
public static class SogouConvert
{
    /// <summary>
    /// Reads the word library at a local path or http(s) URL.
    /// </summary>
    public static List<WordLibrary> Parse(string path)
    {
        var data = path.StartsWith("http") ? new HttpClient().GetByteArrayAsync(path).Result : File.ReadAllBytes(path);
        return new SougouPinyinScel().Import(new MemoryStream(data));
    }
}

/// <summary>
/// Turns a parsed word library into fix rules of ConfigManager.FixMb: each word's pinyin is typed
/// as the scheme's double pinyin, and where the main table's cut of that code gives other text, a
/// rule turns that text into the word.
/// </summary>
public class SogouConvertTarget
{
    private readonly Dictionary<string, string> _smKeys = new();
    private readonly Dictionary<string, string> _ymKeys = new();
    private readonly Dictionary<string, string> _pyCodes = new();

    public List<WordLibrary> Words { get; }

    public SogouConvertTarget(List<WordLibrary> words)
    {
        Words = words;
    }

    /// <summary>
    /// The scheme's double-pinyin settings: [sp_sm] key=initial and [sp_ym] key=final,final become
    /// lookups from an initial and a final, each to the first key naming it.
    /// </summary>
    public void ApplyMetadata()
    {
        foreach (var (key, sm) in ConfigManager.Current.SpSmMap)
        {
            _smKeys.TryAdd(sm, key);
        }
        foreach (var (key, yms) in ConfigManager.Current.SpYmMap)
        {
            foreach (var ym in yms.Split(','))
            {
                _ymKeys.TryAdd(ym.Trim(), key);
            }
        }
    }

    /// <summary>
    /// The double-pinyin code of every pinyin in the library: [zero_sm] pinyin=keys gives the keys of
    /// a pinyin without an initial; otherwise the initial (zh, ch, sh or one letter) and the final
    /// are each replaced by their key where one names them.
    /// </summary>
    public void ApplyPyTable()
    {
        foreach (var py in Words.SelectMany(word => word.PinYin).Distinct())
        {
            var sm = py.Substring(0, 1);
            var ym = py.Substring(1);
            if ((sm == "s" || sm == "z" || sm == "c") && ym.StartsWith('h'))
            {
                sm += "h";
                ym = ym.Substring(1);
            }
            if (ConfigManager.Current.ZeroSmMap.TryGetValue(py, out var zero))
            {
                sm = zero[0].ToString();
                if (zero.Length > 1)
                {
                    ym = zero[1].ToString();
                }
            }
            else
            {
                sm = _smKeys.GetValueOrDefault(sm, sm);
                ym = _ymKeys.GetValueOrDefault(ym, ym);
            }
            _pyCodes[py] = sm + ym;
        }
    }

    /// <summary>
    /// Words of four or more characters only. The main table cuts the word's code and the first
    /// candidate of each segment (pinned "#固" entries first, "#删" ones dropped) makes the text
    /// typing gives; a rule is added when that text is not empty, differs from the word and holds
    /// no $cmd(.
    /// </summary>
    public void ApplyWordPy()
    {
        if (!ConfigManager.Current.MainDb.TryGetValue(ConfigManager.MAIN_MB_NAME, out var mbDb))
        {
            return;
        }
        foreach (var wl in Words)
        {
            if (wl.Word.Length <= 3)
            {
                continue;
            }
            var cut = mbDb.Cut(string.Concat(wl.PinYin.Select(py => _pyCodes[py])));
            if (cut == null)
            {
                continue;
            }
            var word = string.Concat(cut.SplitResult.Select(First).Where(item => item != null).Select(item => item.Chinese));
            if (string.IsNullOrEmpty(word) || wl.Word == word || word.Contains("$cmd("))
            {
                continue;
            }
            var fixMb = ConfigManager.Current.FixMb;
            fixMb.Add(new FixMbItem { Chinese = wl.Word, Syntax = word, Index = fixMb.Count });
        }
    }

    /// <summary>
    /// The first item ConfigManager.ResetCandiList would give for a segment.
    /// </summary>
    private static MaBiaoItem First(List<MaBiaoItem> list)
    {
        var dels = list.Where(item => item.Code.EndsWith("#删")).ToList();
        bool Deleted(MaBiaoItem item, string mark) => dels.Any(del => del.Chinese == item.Chinese && item.Code.Replace(mark, "") == del.Code.Replace("#删", ""));
        return list.Where(item => item.Code.EndsWith("#固") && !Deleted(item, "#固")).OrderBy(item => item.Index).FirstOrDefault()
            ?? list.FirstOrDefault(item => !item.Code.EndsWith("#固") && !item.Code.EndsWith("#删") && !string.IsNullOrEmpty(item.Chinese) && !Deleted(item, "#固"));
    }
}
