/*
 * Holds the input method's setting defaults and a converter that turns a downloaded Sogou .scel
 * word list into correction entries. Convert reads the list and rewrites each word's full pinyin
 * into double-pinyin keys through ZeroSmMap, SpSmMap and SpYmMap. It then cuts that code with the
 * main code table and joins the first candidate of each segment. Words whose result differs from
 * the real word become FixMbItem entries appended to the shared _fixmb list, and when EnableFix is
 * set they are also written to g_fix_auto.txt in the active scheme folder. The remaining members
 * are settings with their initial values.
 */
using System.Net.Http;
using System.Text;
using System.Text.Json;
using Cymeza.IMEWLConverter.Entities;
using Cymeza.IMEWLConverter.IME;

namespace VelmeRix;

public partial class ConfigManager
{
    private string[] VALIDTOKENS = new[] { "#beforequery", "#afterquery", "#beforecut", "#aftercut" };
    private readonly Dictionary<uint, List<MaBiaoItem>> _leadReplaceItems = new();
    private bool _syncComplete = true;
    /// <summary>
    /// Downloads the file at path, so path must be a URL that HttpClient accepts, and buffers the
    /// whole stream into a MemoryStream before SougouPinyinScel.Import reads it. For each word, the
    /// generated text is what the main table yields for its double-pinyin code, and only mismatches
    /// are kept.
    /// </summary>
    private async Task Convert(string path)
    {
        var stream = await new HttpClient().GetStreamAsync(path);
        var ms =  new MemoryStream();
        await stream.CopyToAsync(ms);
        var list = new SougouPinyinScel().Import(ms);
        var sb = new StringBuilder();
        foreach (var wl in list)
        {
            // Only words of four or more characters are examined; shorter ones are skipped.
            if (wl.Word.Length <= 3) continue;
            var pinyin = wl.PinYin;
            var pinyinList = string.Empty;
            foreach (var py in pinyin)
            {
                // The syllable is split into an initial (its first letter) and a final (the rest);
                // for "zhong" this gives "z" and "hong" before the fix-up below.
                var sm = py.Substring(0,1);
                var ym = py.Substring(1);
                // Only s, z and c can start a two-letter initial, so when the rest begins with 'h'
                // the h moves over: "zhong" becomes "zh" + "ong".
                if (sm == "s" || sm == "z" || sm == "c") // 单独处理 s,h,sh,z,c
                    if (ym[0] == 'h')
                    {
                        sm = sm + ym[0];
                        ym=ym.Substring(1);
                    }

                // Syllables listed in ZeroSmMap are looked up by the whole syllable and bypass the
                // initial and final tables. The value's first character becomes the initial key
                // and its second, if present, the final key, so a one-character value leaves the
                // final as split above.
                if (ZeroSmMap.TryGetValue(py, out var v))
                {
                    sm = v[0].ToString();
                    if (v.Length > 1) ym = v[1].ToString();
                }
                else
                {
                    // SpSmMap is searched in reverse: its values are pinyin initials and its keys
                    // are the keys typed for them. The loop has no break, so if several keys map
                    // to the same initial, the last one enumerated wins. An initial with no
                    // matching value is kept as is.
                    if (SpSmMap.ContainsValue(sm))
                        foreach (var key in SpSmMap.Keys)
                            if (SpSmMap[key] == sm)
                            {
                                sm = key;
                            }

                    // SpYmMap values are comma-separated lists of pinyin finals, and the first key
                    // whose list contains the final (after trimming spaces) replaces it. For
                    // example, a value "ong, iong" maps both "ong" and "iong" to its key. An
                    // unmatched final is left unchanged.
                    var find = false;
                    foreach (var key in SpYmMap.Keys)
                    {
                        foreach (var ym2 in SpYmMap[key].Split(','))
                            if (ym2.Trim() == ym)
                            {
                                ym = key;
                                find = true;
                                break;
                            }

                        if (find) break;
                    }
                }

                // Each syllable contributes its two parts in order, so a word's code is the
                // concatenation over all its syllables.
                pinyinList += sm + ym;
            }
            var wordBuilder = new StringBuilder();
            // Without a main table under MAIN_MB_NAME the generated word stays empty, which never
            // equals a real word, so every examined word becomes a correction entry.
            if (MainDb.TryGetValue(MAIN_MB_NAME, out var mbDb))
            {
                
                // Cut splits the code into segments; each segment contributes only the first
                // candidate from ResetCandiList, and segments with no candidates add nothing.
                var cr = mbDb.Cut(pinyinList);
                foreach (var segment in cr.SplitResult)
                {
                    var resetList = ResetCandiList(segment);
                    if (resetList == null || !resetList.Any()) continue;
                    var data = resetList.FirstOrDefault();
                    wordBuilder.Append(data?.Chinese);
                }
            }

            var word = wordBuilder.ToString();
            // Entries are dropped when the table already produces the word, or when the produced
            // text contains a "$cmd(" command.
            if (wl.Word==word || word.Contains("$cmd(")) continue;
            var fixData = new FixMbItem();
            fixData.Chinese = wl.Word;
            fixData.Syntax = word;
            // Index is the list's count before the add, so indexes follow insertion order across
            // repeated calls.
            fixData.Index = _fixmb.Count;
            _fixmb.Add(fixData);
            // Each line is the produced text, a tab, then the correct word, ending with CRLF.
            sb.Append($"{word}\t{wl.Word}\r\n");
            
        }

        // The file is overwritten with only this call's entries, while _fixmb has already received
        // them whether or not EnableFix is set.
        if(EnableFix)
           await File.WriteAllTextAsync(Path.Combine(BASE_PATH, ActiveSchemeName, "g_fix_auto.txt"), sb.ToString());
    }

    public bool CompressMbFile { get; set; } = true;

    /// <summary>
    /// Starts at -1, as does UserIndex below.
    /// </summary>
    public int TotalUserCount { get; set; } = -1;

    public int UserIndex { get; set; } = -1;

    public List<string> MainMbFiles { get; set; } = new();

    public Dictionary<byte, List<string>> AssistMbFiles { get; set; } = new();

    public List<string> AssocMbFiles { get; set; } = new();

    public List<string> BinaryMainMbFiles { get; set; } = new();

    public List<string> BinaryAssocMbFiles { get; set; } = new();

    public List<string> FixMbFiles { get; set; } = new();

    public string NumberChangedSymbols { get; set; } = ",./;'[]\\!@#$%^&*()";

    public int AutoHideStatusWinDelay { get; set; } = 1500;

    public bool ShowAssocWin { get; set; } = true;

    public bool AutoHideAssocWin { get; set; } = true;

    public int HistoryInsertPosition { get; set; } = 1;

    public int AssocHistoryStartLength { get; set; } = 4;

    public int DictMinWidth { get; set; } = 230;

    public int DictMaxWidth { get; set; } = 400;

    public int DictMaxWordCount { get; set; } = 120;

    public int FixHistory { get; set; } = 3;

    public int VoiceVolume { get; set; } = 70;

    public int VoiceSpeed { get; set; } = 1;

    public int VoiceIndex { get; set; } = 1;

    public bool NewWordUseDefaultPosition { get; set; } = true;

    public Dictionary<string, string> SpSmMap { get; set; } = new();

    public Dictionary<string, string> SpYmMap { get; set; } = new();

    public Dictionary<string, string> ZeroSmMap { get; set; } = new();

    public CandiFormStyle CandiFormStyle { get; set; } = new();

    /// <summary>
    /// Starts as IntPtr.Zero, meaning no parent window handle.
    /// </summary>
    public nint ParentHwnd { get; set; } = IntPtr.Zero;

    /// <summary>
    /// Every KEY_ array declared here starts empty except KEY_PUSH, which holds "_", and
    /// KEY_ASSOC_PUSH, which holds "_", ";" and ",".
    /// </summary>
    public string[] KEY_MY { get; set; } = [];

    public string[] KEY_PUSH { get; set; } = ["_"];

    public string[] KEY_ASSOC_PUSH { get; set; } = ["_", ";", ","];

    public string[] KEY_CLEAN { get; set; } = [];

    public string[] KEY_PUSHCODE { get; set; } = [];

    public string[] KEY_PUSH2 { get; set; } = [];

    public string[] KEY_PUSH3 { get; set; } = [];

    public string[] KEY_PUSH4 { get; set; } = [];

    public string[] KEY_CONFIG { get; set; } = [];

    public string[] KEY_SCHEME { get; set; } = [];

    public string[] KEY_ENG { get; set; } = [];

    public string[] KEY_OMINI_QUERY { get; set; } = [];

    public string[] KEY_DUALCANDI { get; set; } = [];

    public string[] KEY_DING { get; set; } = [];

    public string[] KEY_YYSB { get; set; } = [];

    public bool ShiftPushCode { get; set; } = true;

    public bool KeepState { get; set; } = true;

    public bool ShowStatusWin { get; set; } = true;

    public bool ShowCandiWin { get; set; } = true;

    public bool FloatShowCandiWin { get; set; } = true;

    public string[] ForceShow { get; set; } = [];

    public int ShowCandiCount { get; set; } = 4;

    public int FloatCandiCount { get; set; } = 1;

    public int PageCandiCount { get; set; } = 5;

    public int EmbedMode { get; set; } = 1;

    public int MaxCleanScreenCount { get; set; } = 12;

    public bool AutoPush { get; set; } = true;

    public bool AutoDing { get; set; } = true;

    public int AutoPushCodeLength { get; set; } = 4;

    public bool EnableOminiQuery { get; set; } = true;

    public int HintCodeLength { get; set; } = 2;

    public int ShowPhrase { get; set; } = 1;

    public int InputMode { get; set; } = 1;

    public bool EnableDual { get; set; } = true;

    public int DualCodeLength { get; set; } = 2;

    public int DualHistory { get; set; } = 2;

    public bool AssocWithDualMb { get; set; } = true;

    public bool DualShowCode { get; set; } = true;

    public bool CharSpilt { get; set; } = true;

    public int PhrasePos { get; set; } = 1;

    public bool DualCandiLoadAssist { get; set; } = true;

    /// <summary>
    /// Defaults to the parent folder of BASE_PATH; Path.GetDirectoryName returns null when
    /// BASE_PATH is a root path.
    /// </summary>
    public string WebDavBaseDir { get; set; } = Path.GetDirectoryName(BASE_PATH);

    public string WebDavPassword { get; set; } = "";

    public int AutoSyncDelay { get; set; } = 4;

    public string UploadBlockFilter { get; set; } = "";

    public string DownloadBlockFilter { get; set; } = "";

    public string UploadWhiteFilter { get; set; } = "";

    public string DownloadWhiteFilter { get; set; } = "";

    public int AutoHideAssocWinDelay { get; set; } = 800;

    public int DingCodeLength { get; set; } = 5;

    public bool DualCandiAutoMove { get; set; } = true;

    public int AssocMaxCount { get; set; } = 3;

    public int ImeMode { get; set; } = 2;

    public string FallbackFont { get; set; } = "";

    public string AssistMark { get; set; } = "*";

    public int MaxCandiCount { get; set; } = 30;

    public int OmniCandiCount { get; set; } = 150;

    public int EmptyDingLength { get; set; } = 6;

    public int EmptyDingPushLength { get; set; } = 2;

    public int EmptyDingStartLength { get; set; } = 3;

    public int EmptyMaxLength { get; set; } = 4;

    public bool SymbolToHistory { get; set; } = true;

    public bool RepeatIgnoreSymbol { get; set; } = true;

    public int LeadFirstCount { get; set; } = 3;

    public string ReportUrl { get; set; } = "1";

    public bool OrderCandi { get; set; } = true;

    public string CodeMap { get; set; } = "";

    public int EmptyCandiCount { get; set; } = 3;

    public int EmptyCutCandiCount { get; set; } = 3;

    public int EngWordCount { get; set; } = 3;

    public int EngWordPos { get; set; } = 1;

    public string[] NightTime { get; set; } = [];

    public bool AutoChangeKeyboardType { get; set; } = true;

    public float KeyboardHeightScale { get; set; } = 1f;

    /// <summary>
    /// new byte[1] is a single element holding 0, whereas the three numbered variants below start
    /// with both 0 and 1.
    /// </summary>
    public byte[] UsedAssistTypes { get; set; } = new byte[1];

    public byte[] UsedAssistTypes1 { get; set; } = [0, 1];

    public byte[] UsedAssistTypes2 { get; set; } = [0, 1];

    public byte[] UsedAssistTypes3 { get; set; } = [0, 1];

    public byte[] AssistToMainTypes { get; set; } = [];

    /// <summary>
    /// A .NET custom format giving the year, then the month and day without leading zeros, each
    /// followed by its Chinese unit character.
    /// </summary>
    public string LeadDateFormat { get; set; } = "yyyy年M月d日";

    public int SlowLimitTime { get; set; } = 1000;

    public string ReplaceList { get; set; } = string.Empty;

    public string SpaceText { get; set; } = string.Empty;

    public int TranslateEngine { get; set; } = 1;

    public int TranslateInsertPos { get; set; } = 1;

    public string[] TranslateAppList { get; set; } = [];

    public string[] CutPushRules { get; set; } = [];

    public bool UnicodeSupport { get; set; } = true;

    public int ItemLayoutType { get; set; } = 1;

    public int ItemCount { get; set; } = 6;

    public bool HardwareFloat { get; set; } = true;

    public uint[] BlockKeys { get; set; } = [];

    /// <summary>
    /// Held as a string containing a digit, like KeyShowCandiType further down.
    /// </summary>
    public string ShowCandiType { get; set; } = "4";

    public int KdxfIatMode { get; set; } = 2;
    public bool KdxfAiEnable { get; set; } = true;

    public int AutoWordMaxCount { get; set; } = 3;

    public string OrderSpilt { get; set; } = ".";

    public float LandscapeAlpha { get; set; } = 0.7f;
    public bool LandspaceFloat { get; set; } = true; // 横屏候选词悬浮

    public string IntelligenceSymbols { get; set; } = ",./;\\!#$:?";

    public uint[] HardwareBlockKeys { get; set; } = [];

    public bool CtrlShowCandiWin { get; set; } = true;

    public byte[] ExtendTypes { get; set; } = [];

    public bool KeyCandiUseCandiColor { get; set; } = true;

    public string KeyShowCandiType { get; set; } = "1";

    public float KeyCandiTextSize { get; set; } = 53;

    public int AdjustSymbolDelay { get; set; } = 1000;

    public int ClipKeepDays { get; set; } = 10;

    public int ClipMaxCount { get; set; } = 300;

    public bool CandiFollow { get; set; } = true;

    public int LandCandiYOffset { get; set; } = 15;

    public int LandAppendHeight { get; set; } = 10;

    public bool FloatCondi { get; set; } = true;

    /// <summary>
    /// Bare file names with no directory part, as are the two paths that follow.
    /// </summary>
    public string SysUserFilePath { get; set; } = "sys-user.txt";

    public string SysResetFilePath { get; set; } = "sys-reset.txt";

    public string SysAutoWordFilePath { get; set; } = "sys-autoword.txt";

    public bool NumPadPush { get; set; } = true;

    public bool NumberTo16 { get; set; } = true;

    public bool LandspaceFloatFollow { get; set; } = true;

    public int EmptyReverseCutLength { get; set; } = 4;

    public string[] KEY_FORCE_ENG { get; set;} = [];

    public string[] KEY_FORCE_CHS { get; set;} = [];
    public string[] KEY_DEBUG { get; set; } = [];

    public bool SaveHistory { get; set; } = true;

    public int FtpPort { get; set; } = -1;

    public bool ClipAutoReturnMain { get; set; } = true;

    public float WebViewWidthScale { get; set; } = 0.7f;

    public float WebViewHeightScale { get; set; } = 0.5f;

    public bool FloatWebView { get; set; } = true;

    public bool WebViewAutoClose { get; set; } = true;

    public int SwipeRange { get; set; } = 100;

    public int SwipeRange2 { get; set; } = 50;

    public bool QuickPaste { get; set; } = true;

    public int QuickPasteCheck { get; set; } = 15;

    private string _webDavServer = "";

    /// <summary>
    /// Holds three values for an option prefix: a flag, a list of option strings and a single
    /// character.
    /// </summary>
    private class OptionPrefix
    {
        public bool IsOption { get; set; }

        public List<string> Options { get; set; }

        public char CharItem { get; set; }
    }
}
