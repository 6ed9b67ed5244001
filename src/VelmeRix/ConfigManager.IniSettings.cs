/*
 * Reads the active scheme's INI settings into the ConfigManager's properties, then loads the word
 * tables, the skin and the lead-key remaps, and finally starts script loading in the background.
 * LoadConfig points the static IniTools at one file, and every later ContainsValue, ReadValue and
 * ReadKeys call reads from that file. Almost every setting is assigned only when its key exists,
 * so an absent key leaves the value from an earlier load or the property's initial value in place;
 * a few keys reset to empty or to a default instead. Table loading depends on WorkMode and
 * ExtendTypes, which are read earlier, and the lead remap edits tables that loading fills, so the
 * order of the regions matters.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Hardware.Lights;
using Android.Icu.Text;
using Android.Icu.Util;
using Android.Util;
using Android.Widget;
using AndroidX.DocumentFile.Provider;
using CommunityToolkit.Maui.Core.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using VelmeRix.MIUI;
using VelmeRix.Translate;
using VelmeRix.Utils;
using VelmeRix.Maui.Common;
using SharpCompress.Common;
using SharpCompress.Readers;
using System.Collections.Concurrent;
using System.IO.Compression;
using System.Reflection.Emit;
using WebDav;
using static Java.Util.Jar.Attributes;
using static Microsoft.Maui.LifecycleEvents.AndroidLifecycle;

namespace VelmeRix;

public partial class ConfigManager
{


    /// <summary>
    /// 加载配置
    /// </summary>
    public bool LoadConfig(string filePath = "", bool loadMb = true, string skinConfigFile = "", bool forceLoad = false)
    {
        // Runs before any use of BASE_PATH, which every path below starts from: the scheme file,
        // the binary table folder and the skins folder.
        ReadBasePath(true);
        // When the base folder does not exist yet, it is created and the method returns false at
        // once, so no settings are read, no tables or skin are loaded and LoadScripts is not
        // started. This is the only path that returns false; every other path returns true,
        // including one where an exception is caught.
        if (!Directory.Exists(BASE_PATH))
        {
            Directory.CreateDirectory(BASE_PATH);
            return false;
        }
        try
        {
            // An explicit filePath replaces the scheme's own file for this load. In that case
            // _configLoadedTime is not touched, so it still holds the write time from the last
            // load of the default file.
            if (!string.IsNullOrEmpty(filePath))
            {
                IniTools.Init(filePath);
            }
            else
            {
                // The default file is BASE_PATH/ActiveSchemeName/ime.android.ini. Its last write
                // time is taken after Init, so _configLoadedTime matches the file that was just
                // opened.
                string configPath = Path.Combine(BASE_PATH, ActiveSchemeName, "ime.android.ini");
                IniTools.Init(configPath);
                _configLoadedTime = File.GetLastWriteTime(configPath);
            }
            #region 基础配置

            // Flags are stored as integers in the file and only 1 means true, so 0, 2 or any other
            // number gives false. Each read is guarded by ContainsValue, so an absent key leaves
            // the property as it was and does not reset it to a default.
            if (IniTools.ContainsValue("ime", "statuswin"))
            {
                ShowStatusWin = IniTools.ReadValue<int>("ime", "statuswin") == 1;
            }
            if (IniTools.ContainsValue("ime", "candiwin"))
            {
                ShowCandiWin = IniTools.ReadValue<int>("ime", "candiwin") == 1;
            }
            if (IniTools.ContainsValue("ime", "floatcandiwin"))
            {
                FloatShowCandiWin = IniTools.ReadValue<int>("ime", "floatcandiwin") == 1;
            }
            if (IniTools.ContainsValue("ime", "showcount"))
            {
                ShowCandiCount = IniTools.ReadValue<int>("ime", "showcount");
            }
            if (IniTools.ContainsValue("ime", "floatshowcount"))
            {
                FloatCandiCount = IniTools.ReadValue<int>("ime", "floatshowcount");
            }
            if (IniTools.ContainsValue("ime", "forceshow"))
            {
                // forceshow is split on ';' with empty items dropped, so "a;;b;" gives ["a", "b"]
                // and an empty value gives an empty array.
                ForceShow = IniTools.ReadValue("ime", "forceshow").Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            }
            if (IniTools.ContainsValue("ime", "showtype"))
            {
                // showtype is kept as the raw string, with no parsing or validation here.
                ShowCandiType = IniTools.ReadValue("ime", "showtype");
            }
            if (IniTools.ContainsValue("ime", "fullcode"))
            {
                ShowFullCode = IniTools.ReadValue<int>("ime", "fullcode") == 1;
            }
            if (IniTools.ContainsValue("ime", "adjustsymboldelay"))
            {
                AdjustSymbolDelay = IniTools.ReadValue<int>("ime", "adjustsymboldelay");
            }
            if (IniTools.ContainsValue("ime", "intelligsymbol"))
            {
                IntelligenceSymbols = IniTools.ReadValue<string>("ime", "intelligsymbol");
            }
            if (IniTools.ContainsValue("ime", "maxcandicount"))
            {
                MaxCandiCount = IniTools.ReadValue<int>("ime", "maxcandicount");
            }
            if (IniTools.ContainsValue("ime", "assistmark"))
            {
                AssistMark = IniTools.ReadValue<string>("ime", "assistmark");
            }
            if (IniTools.ContainsValue("ime", "addwordorder"))
            {
                AddWordOrder = IniTools.ReadValue<int>("ime", "addwordorder");
            }
            if (IniTools.ContainsValue("ime", "omnicandicount"))
            {
                OmniCandiCount = IniTools.ReadValue<int>("ime", "omnicandicount");
            }
            if (IniTools.ContainsValue("ime", "assistcandicount"))
            {
                AssistCandiCount = IniTools.ReadValue<int>("ime", "assistcandicount");
            }
            if (IniTools.ContainsValue("ime", "emptycandicount"))
            {
                EmptyCandiCount = IniTools.ReadValue<int>("ime", "emptycandicount");
            }
            if (IniTools.ContainsValue("ime", "emptycutcandicount"))
            {
                EmptyCutCandiCount = IniTools.ReadValue<int>("ime", "emptycutcandicount");
            }
            if (IniTools.ContainsValue("ime", "engwordcount"))
            {
                EngWordCount = IniTools.ReadValue<int>("ime", "engwordcount");
            }
            if (IniTools.ContainsValue("ime", "engwordpos"))
            {
                EngWordPos = IniTools.ReadValue<int>("ime", "engwordpos");
            }


            // Assist type lists are '+'-separated byte numbers, so "1+2+3" gives [1, 2, 3]. Empty
            // parts are kept, so "1++2" or an empty value passes an empty string to byte.Parse,
            // and a number above 255 overflows a byte. Either one throws, the catch at the end
            // logs it, and every setting after this point stays unread for this load.
            if (IniTools.ContainsValue("ime", "usedassisttype"))
            {
                string assist_type = IniTools.ReadValue("ime", "usedassisttype");
                UsedAssistTypes = assist_type.Split(new char[] { '+' }, StringSplitOptions.None)
                    .Select(byte.Parse).ToArray();
            }
            // usedassisttype1 to usedassisttype3 use the same format and the same failure rules,
            // and each fills its own array on its own; a missing key leaves only that array as it
            // was.
            if (IniTools.ContainsValue("ime", "usedassisttype1"))
            {
                string assist_type = IniTools.ReadValue("ime", "usedassisttype1");
                UsedAssistTypes1 = assist_type.Split(new char[] { '+' }, StringSplitOptions.None)
                    .Select(byte.Parse).ToArray();
            }
            if (IniTools.ContainsValue("ime", "usedassisttype2"))
            {
                string assist_type = IniTools.ReadValue("ime", "usedassisttype2");
                UsedAssistTypes2 = assist_type.Split(new char[] { '+' }, StringSplitOptions.None)
                    .Select(byte.Parse).ToArray();
            }
            if (IniTools.ContainsValue("ime", "usedassisttype3"))
            {
                string assist_type = IniTools.ReadValue("ime", "usedassisttype3");
                UsedAssistTypes3 = assist_type.Split(new char[] { '+' }, StringSplitOptions.None)
                    .Select(byte.Parse).ToArray();
            }
            // extendtype uses the same '+' byte format, but the literal "0" means no extension
            // types and leaves ExtendTypes as it was instead of emptying it.
            if (IniTools.ContainsValue("ime", "extendtype"))
            {
                string extend_type = IniTools.ReadValue("ime", "extendtype");
                if (extend_type != "0")
                {
                    //读取配置文件
                    var configPath = Path.Combine(Path.Combine(BASE_PATH, ActiveSchemeName,BINARY_MB_FOLDER), MB_FILE_CONFIG_BIN_NAME);
                    // The newly parsed list is compared with the list kept from the previous load
                    // to find out whether the cached binary table state still matches the scheme.
                    // configPath above points at the cached config file in BINARY_MB_FOLDER, which
                    // is the only file this comparison can delete.
                    var extendTypes = extend_type.Split(new char[] { '+' }, StringSplitOptions.None)
                        .Select(byte.Parse).ToArray();
                    // A length change counts only when an earlier list exists. If ExtendTypes is
                    // empty, this branch is skipped, and a non-empty new list fails the
                    // equal-length test as well, so nothing is reset and the new list is simply
                    // stored.
                    if (ExtendTypes.Length > 0 && extendTypes.Length != ExtendTypes.Length)
                    {
                        //目前方案被重新定义，强制加载文件
                        MabiaoFileConfig.MainFileLoadedTime = null;
                        MabiaoFileConfig.AssistFileLoadedTime = null;
                        // The cached file is deleted only when this call is going to load tables
                        // (loadMb or forceLoad). Otherwise only the in-memory loaded-time markers
                        // on MabiaoFileConfig are cleared.
                        if (File.Exists(configPath) && (loadMb || forceLoad))
                        {
                            File.Delete(configPath);
                        }
                    }
                    else if (extendTypes.Length == ExtendTypes.Length)
                    {
                        // With equal lengths the lists are compared element by element and the
                        // loop stops at the first difference, so the markers are cleared and the
                        // file deleted at most once. Example: stored [1, 2] and file "1+3" differ
                        // at index 1, which triggers the reset; "1+2" changes nothing.
                        for (int i = 0; i < extendTypes.Length; i++)
                        {
                            if (extendTypes[i] != ExtendTypes[i])
                            {
                                //目前方案被重新定义，强制加载文件
                                MabiaoFileConfig.MainFileLoadedTime = null;
                                MabiaoFileConfig.AssistFileLoadedTime = null;
                                if (File.Exists(configPath) && (loadMb || forceLoad))
                                {
                                    File.Delete(configPath);
                                }
                                break;
                            }
                        }
                    }
                    // The new list is stored only after the comparison, so the next load compares
                    // against this one. Storing it first would make every comparison match and no
                    // reset would ever happen.
                    ExtendTypes = extendTypes;
                }
            }
            if (IniTools.ContainsValue("ime", "assisttomaintype"))
            {
                string assist_to_main = IniTools.ReadValue("ime", "assisttomaintype");
                // As with extendtype, "0" leaves AssistToMainTypes as it was; any other value is
                // parsed as '+'-separated bytes and can throw in the same way.
                if (assist_to_main != "0")
                {
                    AssistToMainTypes = assist_to_main.Split(new char[] { '+' }, StringSplitOptions.None)
                        .Select(byte.Parse).ToArray();
                }
            }
            if (IniTools.ContainsValue("ime", "reloadignoreassist"))
            {
                ReloadIgnoreAssistMb = IniTools.ReadValue<int>("ime", "reloadignoreassist") == 1;
            }
            if (IniTools.ContainsValue("ime", "extendcandi"))
            {
                ExtendCandi = IniTools.ReadValue<int>("ime", "extendcandi") == 1;
            }
            if (IniTools.ContainsValue("ime", "extenddict"))
            {
                ExtendDict = IniTools.ReadValue<int>("ime", "extenddict") == 1;
            }
            if (IniTools.ContainsValue("ime", "dictpos"))
            {
                DictPosition = IniTools.ReadValue<int>("ime", "dictpos");
            }
            if (IniTools.ContainsValue("ime", "leaddateformat"))
            {
                LeadDateFormat = IniTools.ReadValue("ime", "leaddateformat");
            }
            if (IniTools.ContainsValue("ime", "errorlogtofie"))
            {
                ErrorLogToFile = IniTools.ReadValue<int>("ime", "errorlogtofie") == 1;
            }
            if (IniTools.ContainsValue("ime", "ctrlspacechangen"))
            {
                CtrlSpaceChangeEn = IniTools.ReadValue<int>("ime", "ctrlspacechangen") == 1;
            }
            if (IniTools.ContainsValue("ime", "shiftspacechangquan"))
            {
                ShiftSpaceChangeQuan = IniTools.ReadValue<int>("ime", "shiftspacechangquan") == 1;
            }
            if (IniTools.ContainsValue("ime", "ctrlshowcandiwin"))
            {
                CtrlShowCandiWin = IniTools.ReadValue<int>("ime", "ctrlshowcandiwin") == 1;
            }
            if (IniTools.ContainsValue("ime", "commapaged"))
            {
                CommaPaged = IniTools.ReadValue<int>("ime", "commapaged") == 1;
            }
            if (IniTools.ContainsValue("ime", "quanjiao"))
            {
                EnableQuan = IniTools.ReadValue<int>("ime", "quanjiao") == 1;
            }
            if (IniTools.ContainsValue("ime", "cnuseensymbol"))
            {
                CnUseEnSymbol = IniTools.ReadValue<int>("ime", "cnuseensymbol") == 1;
            }
            if (IniTools.ContainsValue("ime", "sysdual"))
            {
                SysDual = IniTools.ReadValue<int>("ime", "sysdual") == 1;
            }

            if (IniTools.ContainsValue("ime", "slowlimittime"))
            {
                SlowLimitTime = IniTools.ReadValue<int>("ime", "slowlimittime");
            }
            if (IniTools.ContainsValue("ime", "candifollow"))
            {
                CandiFollow = IniTools.ReadValue<int>("ime", "candifollow") == 1;
            }

            if (IniTools.ContainsValue("ime", "candipos"))
            {
                CandiPos = IniTools.ReadValue<int>("ime", "candipos");
            }
            if (IniTools.ContainsValue("ime", "candiposx"))
            {
                CandiPosX = IniTools.ReadValue<int>("ime", "candiposx");
            }
            if (IniTools.ContainsValue("ime", "candiposy"))
            {
                CandiPosY = IniTools.ReadValue<int>("ime", "candiposy");
            }
            if (IniTools.ContainsValue("ime", "blockkeys"))
            {
                // blockkeys is a space-separated list. An item that parses as an unsigned number
                // is used directly as a key code, and anything else, such as a single letter, is
                // looked up with UtilTools.FindKeyByChar. Example: "66 a" gives 66 followed by
                // whatever FindKeyByChar returns for "a".
                string[] keys = IniTools.ReadValue("ime", "blockkeys").Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                var keyCodes = new List<uint>();
                foreach (var item in keys)
                {
                    if (uint.TryParse(item, out var keyCode))
                    {
                        keyCodes.Add(keyCode);
                    }
                    else
                    {
                        keyCodes.Add(UtilTools.FindKeyByChar(item));
                    }

                }
                BlockKeys = keyCodes.ToArray();
            }
            else if (ImeEngine.Current.CurrentIemMode == global::VelmeRix.ImeMode.Embed)
            {
                // A missing blockkeys key clears the list only in Embed mode; in other modes the
                // list from the previous load is kept.
                BlockKeys = [];
            }
            if (IniTools.ContainsValue("ime", "hardwareblockkeys"))
            {
                string keyStr = IniTools.ReadValue("ime", "hardwareblockkeys");
                var keyCodes = new List<uint>();
                // Unlike blockkeys, hardwareblockkeys has no separator and is walked one character
                // at a time. So "12" gives the codes 1 and 2, not 12, and a space in the value
                // goes to FindKeyByChar like any other character.
                foreach (var item in keyStr)
                {
                    if (uint.TryParse(item.ToString(), out var keyCode))
                    {
                        keyCodes.Add(keyCode);
                    }
                    else
                    {
                        keyCodes.Add(UtilTools.FindKeyByChar(item.ToString()));
                    }
                }
                HardwareBlockKeys = keyCodes.ToArray();
            }
            else if (ImeEngine.Current.CurrentIemMode == global::VelmeRix.ImeMode.Embed)
            {
                // Embed mode also empties the hardware list when its key is missing; other modes
                // keep the old list.
                HardwareBlockKeys = [];
            }


            // Each key in cn_symbol_map overrides part of the English-to-Chinese symbol table.
            // ResetEnCnMap runs before any override is applied, and only when the section has at
            // least one key.
            string[] maps = IniTools.ReadKeys("cn_symbol_map", true);
            if (maps != null && maps.Length > 0)
            {
                ResetEnCnMap();
                // For each EN_CN_MAP entry, a section key equal to the entry's own key replaces
                // the whole mapped string. Otherwise every section key found inside the mapped
                // string is replaced as a substring. Example: an entry whose value is "ab", with
                // no override for its own key and an override a=x, becomes "xb". Each value that
                // is put in is also appended to ReplaceList.
                foreach (var key in EN_CN_MAP.Keys)
                {
                    if (maps.Contains(key))
                    {
                        string val = IniTools.ReadValue("cn_symbol_map", key);
                        EN_CN_MAP[key] = val;
                        ReplaceList += val;
                    }
                    else
                    {
                        // Substring overrides are applied one after another in the order ReadKeys
                        // returns them, and each Contains check sees the already edited string, so
                        // a later override can match text that an earlier one inserted.
                        foreach (var item in maps)
                        {
                            if (EN_CN_MAP[key].Contains(item))
                            {
                                string val = IniTools.ReadValue("cn_symbol_map", item);
                                EN_CN_MAP[key] = EN_CN_MAP[key].Replace(item, val);
                                ReplaceList += val;
                            }
                        }
                    }
                }
            }
            else if (ImeEngine.Current.CurrentIemMode == global::VelmeRix.ImeMode.Embed)
            {
                // Embed mode with no overrides still resets the symbol table; other modes keep
                // whatever the previous load left in it.
                ResetEnCnMap();
            }
            if (IniTools.ContainsValue("ime", "dingcode"))
            {
                string dingCode = IniTools.ReadValue("ime", "dingcode");
                // dingcode is split on single spaces with empty parts kept, so two spaces in a row
                // produce an empty entry in DingCode.
                DingCode = dingCode.Split(' ', StringSplitOptions.None);
            }
            if (IniTools.ContainsValue("ime", "compress"))
            {
                CompressMbFile = IniTools.ReadValue<int>("ime", "compress") == 1;
            }
            if (IniTools.ContainsValue("ime", "quickpaste"))
            {
                QuickPaste = IniTools.ReadValue<int>("ime", "quickpaste") == 1;
            }
            if (IniTools.ContainsValue("ime", "quickpastecheck"))
            {
                QuickPasteCheck = IniTools.ReadValue<int>("ime", "quickpastecheck");
            }
            #endregion

            #region 外观配置

            // Font settings from the kb section are stored as raw strings; nothing here checks
            // that the named font exists.
            if (IniTools.ContainsValue("kb", "candifont"))
            {
                CandiFont = IniTools.ReadValue("kb", "candifont");
            }
            if (IniTools.ContainsValue("kb", "labelfont"))
            {
                LabelFont = IniTools.ReadValue("kb", "labelfont");
            }
            if (IniTools.ContainsValue("kb", "smallfont"))
            {
                SmallLabelFont = IniTools.ReadValue("kb", "smallfont");
            }
            if (IniTools.ContainsValue("kb", "candiblodfont"))
            {
                CandiBlodFont = IniTools.ReadValue("kb", "candiblodfont");
            }
            if (IniTools.ContainsValue("kb", "labelblodfont"))
            {
                LabelBlodFont = IniTools.ReadValue("kb", "labelblodfont");
            }
            if (IniTools.ContainsValue("kb", "smallblodfont"))
            {
                SmallLabelBlodFont = IniTools.ReadValue("kb", "smallblodfont");
            }
            if (IniTools.ContainsValue("kb", "keyshowcandi"))
            {
                // Appearance flags in the kb section follow the same rule as the ime section: only
                // 1 is true, and an absent key keeps the old value.
                KeyShowCandi = IniTools.ReadValue<int>("kb", "keyshowcandi") == 1;
            }
            if (IniTools.ContainsValue("kb", "keyshowcanditype"))
            {
                KeyShowCandiType = IniTools.ReadValue("kb", "keyshowcanditype");
            }
            if (IniTools.ContainsValue("kb", "keycandiusecandicolor"))
            {
                KeyCandiUseCandiColor = IniTools.ReadValue<int>("kb", "keycandiusecandicolor") == 1;
            }
            if (IniTools.ContainsValue("kb", "autonightmode"))
            {
                AutoNightMode = IniTools.ReadValue<int>("kb", "autonightmode") == 1;
            }
            // night is applied only while automatic night mode is off. autonightmode is read just
            // above, so the file's own value decides; moving this block above that read would test
            // the value from the previous load.
            if (IniTools.ContainsValue("kb", "night") && !AutoNightMode)
            {
                IsNightMode = IniTools.ReadValue<int>("kb", "night") == 1;
            }

            if (IniTools.ContainsValue("kb", "nighttime"))
            {
                string nightTime = IniTools.ReadValue("kb", "nighttime");
                // nighttime must contain a dash, and "A-B" gives two parts. A value without a dash
                // leaves NightTime unchanged, and a value with more dashes gives more than two
                // parts.
                if (nightTime.Contains("-"))
                {
                    NightTime = nightTime.Split("-", StringSplitOptions.None);
                }
            }

            if (IniTools.ContainsValue("kb", "manualstopautonight"))
            {
                ManualStopAutoNight = IniTools.ReadValue<int>("kb", "manualstopautonight") == 1;
            }
            if (IniTools.ContainsValue("kb", "autochangekeyboardtype"))
            {
                AutoChangeKeyboardType = IniTools.ReadValue<int>("kb", "autochangekeyboardtype") == 1;
            }
            if (IniTools.ContainsValue("kb", "candicount"))
            {
                PageCandiCount = IniTools.ReadValue<int>("kb", "candicount");
            }

            if (IniTools.ContainsValue("kb", "keyboardheightscale"))
            {
                // Scale factors such as keyboardheightscale and the landscape scale and alpha are
                // stored as floats exactly as read, with no unit conversion.
                KeyboardHeightScale = IniTools.ReadValue<float>("kb", "keyboardheightscale");
            }

            if (IniTools.ContainsValue("kb", "vibrator"))
            {
                Vibrator = IniTools.ReadValue<int>("kb", "vibrator");
            }
            if (IniTools.ContainsValue("kb", "keymusic"))
            {
                KeyMusic = IniTools.ReadValue<int>("kb", "keymusic") == 1;
            }
            if (IniTools.ContainsValue("kb", "landscapefloat"))
            {
                LandspaceFloat = IniTools.ReadValue<int>("kb", "landscapefloat") == 1;
            }
            if (IniTools.ContainsValue("kb", "fixscroll"))
            {
                FixScroll = IniTools.ReadValue<int>("kb", "fixscroll") == 1;
            }
            if (IniTools.ContainsValue("kb", "landscapefloatfollow"))
            {
                LandspaceFloatFollow = IniTools.ReadValue<int>("kb", "landscapefloatfollow") == 1;
            }
            if (IniTools.ContainsValue("kb", "landscapex"))
            {
                LandscapeX = IniTools.ReadValue<int>("kb", "landscapex");
            }
            if (IniTools.ContainsValue("kb", "landscapey"))
            {
                LandscapeY = IniTools.ReadValue<int>("kb", "landscapey");
            }
            if (IniTools.ContainsValue("kb", "landscapeheightscale"))
            {
                LandscapeHeightScale = IniTools.ReadValue<float>("kb", "landscapeheightscale");
            }
            if (IniTools.ContainsValue("kb", "landscapewidth"))
            {
                LandscapeWidth = IniTools.ReadValue<string>("kb", "landscapewidth");
            }
            if (IniTools.ContainsValue("kb", "landscapealpha"))
            {
                LandscapeAlpha = IniTools.ReadValue<float>("kb", "landscapealpha");
            }
            if (IniTools.ContainsValue("kb", "landappendheight"))
            {
                LandAppendHeight = IniTools.ReadValue<int>("kb", "landappendheight");
            }
            if (IniTools.ContainsValue("kb", "landcandiyoffset"))
            {
                LandCandiYOffset = IniTools.ReadValue<int>("kb", "landcandiyoffset");
            }
            if (IniTools.ContainsValue("kb", "candisize"))
            {
                // Text sizes in this block are stored after Sp2Px, so CandiTextSize and its
                // neighbours hold converted values rather than the raw numbers in the file.
                CandiTextSize = IniTools.ReadValue<float>("kb", "candisize").Sp2Px();
            }
            if (IniTools.ContainsValue("kb", "keycandisize"))
            {
                KeyCandiTextSize = IniTools.ReadValue<float>("kb", "keycandisize").Sp2Px();
            }
            if (IniTools.ContainsValue("kb", "codesize"))
            {
                CandiCodeSize = IniTools.ReadValue<float>("kb", "codesize").Sp2Px();
            }
            if (IniTools.ContainsValue("kb", "ordersize"))
            {
                CandiOrderSize = IniTools.ReadValue<float>("kb", "ordersize").Sp2Px();
            }

            if (IniTools.ContainsValue("kb", "hardwarefloat"))
            {
                HardwareFloat = IniTools.ReadValue<int>("kb", "hardwarefloat") == 1;
            }
            if (IniTools.ContainsValue("kb", "showsoftkeyboard"))
            {
                ShowSoftKeyboard = IniTools.ReadValue<int>("kb", "showsoftkeyboard") == 1;
            }
            if (IniTools.ContainsValue("kb", "floatcandi"))
            {
                FloatCondi = IniTools.ReadValue<int>("kb", "floatcandi") == 1;
            }
            if (IniTools.ContainsValue("kb", "floatcandifollow"))
            {
                FloatCandiFollow = IniTools.ReadValue<int>("kb", "floatcandifollow") == 1;
            }
            if (IniTools.ContainsValue("kb", "floatcodetype"))
            {
                FloatCodeType = IniTools.ReadValue<int>("kb", "floatcodetype");
            }
            if (IniTools.ContainsValue("kb", "floatwebview"))
            {
                FloatWebView = IniTools.ReadValue<int>("kb", "floatwebview") == 1;
            }
            if (IniTools.ContainsValue("kb", "webviewwidthscale"))
            {
                WebViewWidthScale = IniTools.ReadValue<float>("kb", "webviewwidthscale");
            }
            if (IniTools.ContainsValue("kb", "webviewheightscale"))
            {
                WebViewHeightScale = IniTools.ReadValue<float>("kb", "webviewheightscale");
            }
            if (IniTools.ContainsValue("kb", "webviewx"))
            {
                WebViewX = IniTools.ReadValue<float>("kb", "webviewx");
            }
            if (IniTools.ContainsValue("kb", "webviewy"))
            {
                WebViewY = IniTools.ReadValue<float>("kb", "webviewy");
            }
            if (IniTools.ContainsValue("kb", "webviewautoclose"))
            {
                WebViewAutoClose = IniTools.ReadValue<int>("kb", "webviewautoclose") == 1;
            }
            if (IniTools.ContainsValue("kb", "showbacklight"))
            {
                ShowBackLight = IniTools.ReadValue<int>("kb", "showbacklight") == 1;
            }
            if (IniTools.ContainsValue("kb", "showparticle"))
            {
                ShowParticle = IniTools.ReadValue<int>("kb", "showparticle") == 1;
            }
            if (IniTools.ContainsValue("kb", "spaceshowspeed"))
            {
                SpaceShowSpeed = IniTools.ReadValue<int>("kb", "spaceshowspeed") == 1;
            }
            if (IniTools.ContainsValue("kb", "floatmaxwidth"))
            {
                var outMetrics = Android.App.Application.Context.Resources.DisplayMetrics;
                int screenWidth = outMetrics.WidthPixels;
                string floatMaxWidth = IniTools.ReadValue("kb", "floatmaxwidth");
                // A value containing '%' is a share of the current screen width in pixels: "50%"
                // on a screen 1080 pixels wide gives 540. "0%" leaves FloatMaxWidth as it was. Any
                // other value is a plain number that is passed through Dpi2Px and truncated to
                // int.
                if (floatMaxWidth.Contains("%"))
                {
                    var perce = floatMaxWidth.Replace("%", "").ToDouble();
                    if (perce != 0)
                    {
                        FloatMaxWidth = (int)(screenWidth * (perce / 100.0));
                    }
                }
                else
                {
                    FloatMaxWidth = (int)floatMaxWidth.ToFloat().Dpi2Px();
                }
            }
            else
            {
                // With no floatmaxwidth key the width is reset to 95% of the screen width, for
                // example 1026 on a 1080-pixel screen, and not kept from an earlier load.
                var outMetrics = Android.App.Application.Context.Resources.DisplayMetrics;
                int screenWidth = outMetrics.WidthPixels;
                FloatMaxWidth = (int)(screenWidth * 0.95);
            }
            if (IniTools.ContainsValue("kb", "size"))
            {
                DefaultSize = IniTools.ReadValue<float>("kb", "size").Sp2Px();
            }
            if (IniTools.ContainsValue("kb", "longsize"))
            {
                LangLabelSize = IniTools.ReadValue<float>("kb", "longsize").Sp2Px();
            }
            if (IniTools.ContainsValue("kb", "smallsize"))
            {
                SmallTextSize = IniTools.ReadValue<float>("kb", "smallsize").Sp2Px();
            }
            if (IniTools.ContainsValue("kb", "previewtextsize"))
            {
                PreviewTextSize = IniTools.ReadValue<float>("kb", "previewtextsize").Sp2Px();
            }
            if (IniTools.ContainsValue("kb", "padbottom"))
            {
                // Paddings go through Dpi2Px and stay as floats.
                PaddingBottom = IniTools.ReadValue<float>("kb", "padbottom").Dpi2Px();
            }
            if (IniTools.ContainsValue("kb", "padleft"))
            {
                PaddingLeft = IniTools.ReadValue<float>("kb", "padleft").Dpi2Px();
            }
            if (IniTools.ContainsValue("kb", "padright"))
            {
                PaddingRight = IniTools.ReadValue<float>("kb", "padright").Dpi2Px();
            }
            if (IniTools.ContainsValue("kb", "swiperange"))
            {
                // The swipe ranges and the cancel distance are converted the same way and then
                // truncated to int, so a converted value of 30.7 is stored as 30.
                SwipeRange = (int)IniTools.ReadValue<float>("kb", "swiperange").Dpi2Px();
            }
            if (IniTools.ContainsValue("kb", "swiperange2"))
            {
                SwipeRange2 = (int)IniTools.ReadValue<float>("kb", "swiperange2").Dpi2Px();
            }
            if (IniTools.ContainsValue("kb", "swipecancel"))
            {
                SwipCancel = (int)IniTools.ReadValue<float>("kb", "swipecancel").Dpi2Px();
            }
            if (IniTools.ContainsValue("kb", "langpresstime"))
            {
                // The three long-press timings are stored as read, with no unit conversion.
                LongPressTime = IniTools.ReadValue<int>("kb", "langpresstime");
            }
            if (IniTools.ContainsValue("kb", "langpresscanceltime"))
            {
                LongPressCancelTime = IniTools.ReadValue<int>("kb", "langpresscanceltime");
            }
            if (IniTools.ContainsValue("kb", "langpresspushtime"))
            {
                LongPressPushTime = IniTools.ReadValue<int>("kb", "langpresspushtime");
            }
            if (IniTools.ContainsValue("kb", "preview"))
            {
                EnablePreview = IniTools.ReadValue<int>("kb", "preview") == 1;
            }
            if (IniTools.ContainsValue("kb", "longpress"))
            {
                EnableLongPress = IniTools.ReadValue<int>("kb", "longpress") == 1;
            }
            if (IniTools.ContainsValue("kb", "swipe"))
            {
                EnableSwipe = IniTools.ReadValue<int>("kb", "swipe") == 1;
            }
            if (IniTools.ContainsValue("kb", "expandcount"))
            {
                ExpandCount = IniTools.ReadValue<int>("kb", "expandcount");
            }
            if (IniTools.ContainsValue("kb", "blob"))
            {
                KeyBoardBlob = IniTools.ReadValue<int>("kb", "blob") == 1;
            }
            if (IniTools.ContainsValue("kb", "spacetext"))
            {
                SpaceText = IniTools.ReadValue("kb", "spacetext");
            }
            else if (ImeEngine.Current.CurrentIemMode == global::VelmeRix.ImeMode.Embed)
            {
                // When spacetext is missing, Embed mode blanks SpaceText and other modes keep the
                // old label.
                SpaceText = string.Empty;
            }
            if (IniTools.ContainsValue("kb", "label"))
            {
                HideLabel = IniTools.ReadValue<int>("kb", "label");
            }
            if (IniTools.ContainsValue("kb", "smalllabel"))
            {
                HideSmallLabel = IniTools.ReadValue<int>("kb", "smalllabel");
            }
            if (IniTools.ContainsValue("kb", "expandtype"))
            {
                ExpandType = IniTools.ReadValue<int>("kb", "expandtype");
            }
            if (IniTools.ContainsValue("kb", "subbtnpos"))
            {
                SubBtnPos = IniTools.ReadValue<int>("kb", "subbtnpos");
            }
            if (IniTools.ContainsValue("kb", "candiheight"))
            {
                var outMetrics = Android.App.Application.Context.Resources.DisplayMetrics;
                int screenHeight = outMetrics.HeightPixels;
                string candiHeight = IniTools.ReadValue("kb", "candiheight");
                // A value containing '%' is a share of the screen height in pixels: "30%" on a
                // screen 2400 pixels tall gives 720. "0%" leaves CandiHeight unchanged.
                if (candiHeight.Contains("%"))
                {
                    var perce = candiHeight.Replace("%", "").ToDouble();
                    if (perce != 0)
                    {
                        CandiHeight = (int)(screenHeight * (perce / 100.0));
                    }
                }
                else
                {
                    // For a plain number the key is read a second time, as a float, and passed
                    // through Dpi2Px.
                    float height = IniTools.ReadValue<float>("kb", "candiheight");
                    CandiHeight = height.Dpi2Px();
                }
            }
            if (IniTools.ContainsValue("kb", "vibratortime"))
            {
                VibratorTime = IniTools.ReadValue<int>("kb", "vibratortime");
            }
            if (IniTools.ContainsValue("kb", "vibratorstrength"))
            {
                VibratorStrength = IniTools.ReadValue<int>("kb", "vibratorstrength");
            }
            if (IniTools.ContainsValue("kb", "itemcount"))
            {
                ItemCount = IniTools.ReadValue<int>("kb", "itemcount");

            }
            if (IniTools.ContainsValue("kb", "itemlayouttype"))
            {
                ItemLayoutType = IniTools.ReadValue<int>("kb", "itemlayouttype");

            }
            if (IniTools.ContainsValue("kb", "floatcandidirection"))
            {
                FloatCandiDirection = IniTools.ReadValue<int>("kb", "floatcandidirection");
            }
            if (IniTools.ContainsValue("kb", "floatxoffset"))
            {
                FloatXOffset = IniTools.ReadValue<int>("kb", "floatxoffset");
            }
            if (IniTools.ContainsValue("kb", "floatyoffset"))
            {
                FloatYOffset = IniTools.ReadValue<int>("kb", "floatyoffset");
            }
            if (IniTools.ContainsValue("kb", "floatyoffset2"))
            {
                FloatYOffset2 = IniTools.ReadValue<int>("kb", "floatyoffset2");
            }
            if (IniTools.ContainsValue("kb", "musicvolume"))
            {
                string volume = IniTools.ReadValue("kb", "musicvolume");
                // "L,R" gives separate left and right volumes, so "0.5,0.8" gives [0.5, 0.8]. A
                // single number is used for both channels, and only the first two comma-separated
                // parts are read.
                if (volume.Contains(","))
                {
                    float leftVol = volume.Split(',', StringSplitOptions.None)[0].ToFloat();
                    float rightVol = volume.Split(',', StringSplitOptions.None)[1].ToFloat();
                    MusicVolume = [leftVol, rightVol];
                }
                else
                {
                    float vol = volume.ToFloat();
                    MusicVolume = [vol, vol];
                }
            }
            #endregion

            #region 翻译配置
            if (IniTools.ContainsValue("translate", "app"))
            {
                // The translate app list is split on ';' with empty parts kept, unlike forceshow,
                // so a trailing ';' adds an empty entry.
                TranslateAppList = IniTools.ReadValue("translate", "app").Split(';', StringSplitOptions.None);
            }
            if (IniTools.ContainsValue("translate", "entertranslate"))
            {
                EntertTranslate = IniTools.ReadValue<int>("translate", "entertranslate") == 1;
            }
            if (IniTools.ContainsValue("translate", "insertpos"))
            {
                TranslateInsertPos = IniTools.ReadValue<int>("translate", "insertpos");
            }
            if (IniTools.ContainsValue("translate", "engine"))
            {
                TranslateEngine = IniTools.ReadValue<int>("translate", "engine");
            }

            #endregion

            #region 方案配置

            if (IniTools.ContainsValue("ime", "name"))
            {
                // ShortSchemeName comes from ime/name in the file; ActiveSchemeName, which chose
                // the file, is not changed here.
                ShortSchemeName = IniTools.ReadValue("ime", "name");
            }
            if (IniTools.ContainsValue("ime", "workmode"))
            {
                // WorkMode read here later decides, in the table-loading region of this same call,
                // whether forcing clears the in-memory tables (0) or database files are removed
                // (1).
                WorkMode = IniTools.ReadValue<int>("ime", "workmode");
            }
            if (IniTools.ContainsValue("ime", DEFAULT_DUAL_NAME))
            {
                // The key read for DefaultState is whatever DEFAULT_DUAL_NAME holds, not a literal
                // written in this method.
                DefaultState = IniTools.ReadValue<int>("ime", DEFAULT_DUAL_NAME);
            }
            if (IniTools.ContainsValue("ime", "keepstate"))
            {
                KeepState = IniTools.ReadValue<int>("ime", "keepstate") == 1;
            }
            if (IniTools.ContainsValue("ime", "leadtomain"))
            {
                LeadToMain = IniTools.ReadValue<int>("ime", "leadtomain") == 1;
            }
            if (IniTools.ContainsValue("ime", "leadtoassist"))
            {
                LeadToAssist = IniTools.ReadValue<int>("ime", "leadtoassist") == 1;
            }
            if (IniTools.ContainsValue("ime", "phrasetoword"))
            {
                PhraseToWord = IniTools.ReadValue<int>("ime", "phrasetoword") == 1;
            }
            if (IniTools.ContainsValue("ime", "shiftpushcode"))
            {
                ShiftPushCode = IniTools.ReadValue<int>("ime", "shiftpushcode") == 1;
            }
            if (IniTools.ContainsValue("ime", "hint"))
            {
                HintCodeLength = IniTools.ReadValue<int>("ime", "hint");
            }
            if (IniTools.ContainsValue("ime", "hintempty"))
            {
                HintEmpty = IniTools.ReadValue<int>("ime", "hintempty") == 1;
            }
            if (IniTools.ContainsValue("ime", "hintlead"))
            {
                HintLead = IniTools.ReadValue<int>("ime", "hintlead") == 1;
            }
            if (IniTools.ContainsValue("ime", "omniquery"))
            {
                EnableOminiQuery = IniTools.ReadValue<int>("ime", "omniquery") == 1;
            }
            if (IniTools.ContainsValue("ime", "push"))
            {
                AutoPush = IniTools.ReadValue<int>("ime", "push") == 1;
            }
            if (IniTools.ContainsValue("ime", "ding"))
            {
                AutoDing = IniTools.ReadValue<int>("ime", "ding") == 1;
            }
            if (IniTools.ContainsValue("ime", "order"))
            {
                OrderCandi = IniTools.ReadValue<int>("ime", "order") == 1;
            }
            if (IniTools.ContainsValue("ime", "wordorder"))
            {
                WordOrder = IniTools.ReadValue<int>("ime", "wordorder");
            }
            if (IniTools.ContainsValue("ime", "processeng"))
            {
                EnableProcessEngStatus = IniTools.ReadValue<int>("ime", "processeng") == 1;
            }
            if (IniTools.ContainsValue("ime", "codemap"))
            {
                CodeMap = IniTools.ReadValue<string>("ime", "codemap");
            }
            if (IniTools.ContainsValue("ime", "pushcodelength"))
            {
                AutoPushCodeLength = IniTools.ReadValue<int>("ime", "pushcodelength");
            }
            if (IniTools.ContainsValue("ime", "pushwhengemax"))
            {
                AutoPushWhenGEMaxLength = IniTools.ReadValue<int>("ime", "pushwhengemax");
            }
            if (IniTools.ContainsValue("ime", "maxcleancount"))
            {
                MaxCleanScreenCount = IniTools.ReadValue<int>("ime", "maxcleancount");
            }
            if (IniTools.ContainsValue("ime", "shownextitem"))
            {
                ShowNexItem = IniTools.ReadValue<int>("ime", "shownextitem") == 1;
            }
            if (IniTools.ContainsValue("ime", "autophrase"))
            {
                AutoPhrase = IniTools.ReadValue<int>("ime", "autophrase") == 1;
            }
            if (IniTools.ContainsValue("ime", "move"))
            {
                AutoMove = IniTools.ReadValue<int>("ime", "move") == 1;
            }
            if (IniTools.ContainsValue("ime", "showphrase"))
            {
                ShowPhrase = IniTools.ReadValue<int>("ime", "showphrase");
            }
            if (IniTools.ContainsValue("ime", "inputmode"))
            {
                InputMode = IniTools.ReadValue<int>("ime", "inputmode");
            }
            // embedmode is ignored while ForceSetEmbedMode is set, so an EmbedMode set from
            // elsewhere survives a reload of the file.
            if (IniTools.ContainsValue("ime", "embedmode") && !ForceSetEmbedMode)
            {
                EmbedMode = IniTools.ReadValue<int>("ime", "embedmode");
            }
            if (IniTools.ContainsValue("ime", "disablenumpush"))
            {
                DisableNumPush = IniTools.ReadValue<int>("ime", "disablenumpush") == 1;
            }
            if (IniTools.ContainsValue("ime", "numpadpush"))
            {
                NumPadPush = IniTools.ReadValue<int>("ime", "numpadpush") == 1;
            }
            if (IniTools.ContainsValue("ime", "numto16"))
            {
                NumberTo16 = IniTools.ReadValue<int>("ime", "numto16") == 1;
            }
            if (IniTools.ContainsValue("ime", "leadfirstcount"))
            {
                LeadFirstCount = IniTools.ReadValue<int>("ime", "leadfirstcount");
            }
            if (IniTools.ContainsValue("ime", "clipmaxcount"))
            {
                ClipMaxCount = IniTools.ReadValue<int>("ime", "clipmaxcount");
            }
            if (IniTools.ContainsValue("ime", "clipkeepdays"))
            {
                ClipKeepDays = IniTools.ReadValue<int>("ime", "clipkeepdays");
            }
            if (IniTools.ContainsValue("ime", "xoffset"))
            {
                CandiXOffset = IniTools.ReadValue<int>("ime", "xoffset");
            }
            if (IniTools.ContainsValue("ime", "yoffset"))
            {
                CandiYOffset = IniTools.ReadValue<int>("ime", "yoffset");
            }
            if (IniTools.ContainsValue("ime", "capsblocktime"))
            {
                CapsBlockTime = IniTools.ReadValue<int>("ime", "capsblocktime");
            }
            if (IniTools.ContainsValue("ime", "capswaittime"))
            {
                CapsWaitTime = IniTools.ReadValue<int>("ime", "capswaittime");
            }
            if (IniTools.ContainsValue("ime", "numsymbol"))
            {
                NumberChangedSymbols = IniTools.ReadValue<string>("ime", "numsymbol");
            }
            if (IniTools.ContainsValue("ime", "symboltohistory"))
            {
                SymbolToHistory = IniTools.ReadValue<int>("ime", "symboltohistory") == 1;
            }
            if (IniTools.ContainsValue("ime", "repeatignoresymbol"))
            {
                RepeatIgnoreSymbol = IniTools.ReadValue<int>("ime", "repeatignoresymbol") == 1;
            }
            if (IniTools.ContainsValue("ime", "showorder"))
            {
                ShowOrder = IniTools.ReadValue<int>("ime", "showorder") == 1;
            }
            if (IniTools.ContainsValue("ime", "orderspilt"))
            {
                OrderSpilt = IniTools.ReadValue("ime", "orderspilt");
            }
            if (IniTools.ContainsValue("voice", "enable"))
            {
                EnableVoice = IniTools.ReadValue<int>("voice", "enable") == 1;
            }
            if (IniTools.ContainsValue("voice", "speed"))
            {
                VoiceSpeed = IniTools.ReadValue<int>("voice", "speed");
            }
            if (IniTools.ContainsValue("voice", "volume"))
            {
                VoiceVolume = IniTools.ReadValue<int>("voice", "volume");
            }
            if (IniTools.ContainsValue("voice", "index"))
            {
                VoiceIndex = IniTools.ReadValue<int>("voice", "index");
            }
            if (IniTools.ContainsValue("fix", "enable"))
            {
                EnableFix = IniTools.ReadValue<int>("fix", "enable") == 1;
            }
            if (IniTools.ContainsValue("fix", "fixlength"))
            {
                FixLength = IniTools.ReadValue<int>("fix", "fixlength");
            }
            if (IniTools.ContainsValue("fix", "history"))
            {
                FixHistory = IniTools.ReadValue<int>("fix", "history");
            }
            #endregion

            #region 联想/二重/历史配置

            if (IniTools.ContainsValue("assoc", "enable"))
            {
                EnableAssoc = IniTools.ReadValue<int>("assoc", "enable") == 1;
            }
            if (IniTools.ContainsValue("assoc", "dual"))
            {
                EnableDual = IniTools.ReadValue<int>("assoc", "dual") == 1;
            }
            if (IniTools.ContainsValue("assoc", "regexprefix"))
            {
                EnableRegexPrefix = IniTools.ReadValue<int>("assoc", "regexprefix") == 1;
            }
            if (IniTools.ContainsValue("assoc", "dualcodelength"))
            {
                DualCodeLength = IniTools.ReadValue<int>("assoc", "dualcodelength");
            }
            if (IniTools.ContainsValue("assoc", "dualhistory"))
            {
                DualHistory = IniTools.ReadValue<int>("assoc", "dualhistory");
            }
            if (IniTools.ContainsValue("assoc", "historycomplete"))
            {
                EnableHistory = IniTools.ReadValue<int>("assoc", "historycomplete") == 1;
            }
            if (IniTools.ContainsValue("assoc", "assocdual"))
            {
                AssocWithDualMb = IniTools.ReadValue<int>("assoc", "assocdual") == 1;
            }
            if (IniTools.ContainsValue("assoc", "dualshowcode"))
            {
                DualShowCode = IniTools.ReadValue<int>("assoc", "dualshowcode") == 1;
            }
            if (IniTools.ContainsValue("assoc", "maxcount"))
            {
                // Because of the ContainsValue guard, the fallback 3 given to ReadValue is never
                // used for a missing key; a missing key keeps the previous AssocMaxCount.
                AssocMaxCount = IniTools.ReadValue<int>("assoc", "maxcount", 3);
            }
            if (IniTools.ContainsValue("assoc", "historystart"))
            {
                AssocHistoryStartLength = IniTools.ReadValue<int>("assoc", "historystart");
            }
            if (IniTools.ContainsValue("assoc", "historypos"))
            {
                HistoryInsertPosition = IniTools.ReadValue<int>("assoc", "historypos");
            }
            if (IniTools.ContainsValue("assoc", "assocpos"))
            {
                AssocInsertPosition = IniTools.ReadValue<int>("assoc", "assocpos");
            }
            if (IniTools.ContainsValue("assoc", "dualpos"))
            {
                DualInsertPosition = IniTools.ReadValue<int>("assoc", "dualpos");
            }
            if (IniTools.ContainsValue("assoc", "hidedelay"))
            {
                // The same applies to the fallback 800: an absent hidedelay key keeps the previous
                // delay.
                AutoHideAssocWinDelay = IniTools.ReadValue<int>("assoc", "hidedelay", 800);
            }
            if (IniTools.ContainsValue("assoc", "autohide"))
            {
                AutoHideAssocWin = IniTools.ReadValue<int>("assoc", "autohide") == 1;
            }
            if (IniTools.ContainsValue("assoc", "showwin"))
            {
                ShowAssocWin = IniTools.ReadValue<int>("assoc", "showwin") == 1;
            }
            if (IniTools.ContainsValue("assoc", "dualreplace"))
            {
                DualReplaceOrder = IniTools.ReadValue<int>("assoc", "dualreplace") == 1;
            }
            #endregion

            #region 按键配置
            if (IniTools.ContainsValue("key", "my"))
            {
                // Each key binding string is turned into key codes by ToKeys; an absent binding
                // keeps its previous codes.
                KEY_MY = IniTools.ReadValue<string>("key", "my").ToKeys();
            }
            if (IniTools.ContainsValue("key", "push"))
            {
                KEY_PUSH = IniTools.ReadValue<string>("key", "push").ToKeys();
            }
            if (IniTools.ContainsValue("key", "clean"))
            {
                KEY_CLEAN = IniTools.ReadValue<string>("key", "clean").ToKeys();
            }
            if (IniTools.ContainsValue("key", "pushcode"))
            {
                KEY_PUSHCODE = IniTools.ReadValue<string>("key", "pushcode").ToKeys();
            }
            if (IniTools.ContainsValue("key", "push2"))
            {
                KEY_PUSH2 = IniTools.ReadValue<string>("key", "push2").ToKeys();
            }
            if (IniTools.ContainsValue("key", "push3"))
            {
                KEY_PUSH3 = IniTools.ReadValue<string>("key", "push3").ToKeys();
            }
            if (IniTools.ContainsValue("key", "push4"))
            {
                KEY_PUSH4 = IniTools.ReadValue<string>("key", "push4").ToKeys();
            }
            if (IniTools.ContainsValue("key", "config"))
            {
                KEY_CONFIG = IniTools.ReadValue<string>("key", "config").ToKeys();
            }
            if (IniTools.ContainsValue("key", "scheme"))
            {
                KEY_SCHEME = IniTools.ReadValue<string>("key", "scheme").ToKeys();
            }
            if (IniTools.ContainsValue("key", "eng"))
            {
                KEY_ENG = IniTools.ReadValue<string>("key", "eng").ToKeys();
            }
            if (IniTools.ContainsValue("key", "moni"))
            {
                KEY_OMINI_QUERY = IniTools.ReadValue<string>("key", "moni").ToKeys();
            }
            if (IniTools.ContainsValue("key", "dualcandi"))
            {
                KEY_DUALCANDI = IniTools.ReadValue<string>("key", "dualcandi").ToKeys();
            }
            if (IniTools.ContainsValue("key", "ding"))
            {
                KEY_DING = IniTools.ReadValue<string>("key", "ding").ToKeys();
            }

            if (IniTools.ContainsValue("key", "assocpush"))
            {
                KEY_ASSOC_PUSH = IniTools.ReadValue<string>("key", "assocpush").ToKeys();
            }
            if (IniTools.ContainsValue("key", "forceeng"))
            {
                KEY_FORCE_ENG = IniTools.ReadValue<string>("key", "forceeng").ToKeys();
            }
            if (IniTools.ContainsValue("key", "forecechs"))
            {
                KEY_FORCE_CHS = IniTools.ReadValue<string>("key", "forecechs").ToKeys();
            }
            if (IniTools.ContainsValue("key", "debug"))
            {
                KEY_DEBUG = IniTools.ReadValue<string>("key", "debug").ToKeys();
            }
            if (IniTools.ContainsValue("key", "yysb"))
            {
                KEY_YYSB = IniTools.ReadValue<string>("key", "yysb").ToKeys();
            }
            #endregion

            #region 词典配置
            if (IniTools.ContainsValue("dict", "enable"))
            {
                EnableDict = IniTools.ReadValue<int>("dict", "enable") == 1;
            }
            // ReadDictStyle runs on every load that gets this far, whether or not dict/enable is
            // present.
            ReadDictStyle();
            #endregion

            #region webdav配置
            // Empty or missing WebDAV strings keep the previous values, so clearing a value in the
            // file does not clear it here; only a missing basedir becomes the config folder's name.
            string basedir = IniTools.ReadValue<string>("webdav", "basedir");
            if (!string.IsNullOrEmpty(basedir))
            {
                WebDavBaseDir = basedir;
            }
            else
            {
                WebDavBaseDir = Path.GetFileName(BASE_PATH);
            }
            string server = IniTools.ReadValue<string>("webdav", "server");
            if (!string.IsNullOrEmpty(server))
            {
                WebDavServer = server;
            }
            string username = IniTools.ReadValue<string>("webdav", "username");
            if (!string.IsNullOrEmpty(username))
            {
                WebDavUserName = username;
            }
            string password = IniTools.ReadValue<string>("webdav", "password");
            if (!string.IsNullOrEmpty(password))
            {
                WebDavPassword = password;
            }
            // These five WebDAV values have no ContainsValue guard, so they are assigned on every
            // load whatever the file holds. For a missing key they take whatever ReadValue returns
            // in that case.
            AutoSyncConfig = IniTools.ReadValue<int>("webdav", "auto") == 1;
            AutoSyncDelay = IniTools.ReadValue<int>("webdav", "delay");
            AutoSyncConflict1 = IniTools.ReadValue<int>("webdav", "conflict1");
            AutoSyncConflict2 = IniTools.ReadValue<int>("webdav", "conflict2");
            AutoSyncConflict3 = IniTools.ReadValue<int>("webdav", "conflict3");
            // The four upload and download filters are guarded again, so an absent filter keeps
            // its previous string.
            if (IniTools.ContainsValue("webdav", "upblockfilter"))
            {
                UploadBlockFilter = IniTools.ReadValue<string>("webdav", "upblockfilter");
            }
            if (IniTools.ContainsValue("webdav", "upwhitefilter"))
            {
                UploadWhiteFilter = IniTools.ReadValue<string>("webdav", "upwhitefilter");
            }
            if (IniTools.ContainsValue("webdav", "downblockfilter"))
            {
                DownloadBlockFilter = IniTools.ReadValue<string>("webdav", "downblockfilter");
            }
            if (IniTools.ContainsValue("webdav", "downwhitefilter"))
            {
                DownloadWhiteFilter = IniTools.ReadValue<string>("webdav", "downwhitefilter");
            }
            #endregion

            #region 大码配置
            if (IniTools.ContainsValue("ime", "dingcodelength"))
            {
                DingCodeLength = IniTools.ReadValue<int>("ime", "dingcodelength");
            }
            if (IniTools.ContainsValue("ime", "report"))
            {
                ReportUrl = IniTools.ReadValue<string>("ime", "report");
            }
            #endregion

            #region 按键重映射配置
            if (IniTools.ContainsValue("ime", "keymap"))
            {
                EnableKeyMap = IniTools.ReadValue<int>("ime", "keymap") == 1;
            }
            #endregion

            #region 讯飞AI配置
            if (IniTools.ContainsValue("xfai", "enable"))
            {
                // The enable flags here pass 1 as the fallback, but the guard means an absent key
                // keeps the previous value instead of turning the feature on.
                KdxfAiEnable = IniTools.ReadValue<int>("xfai", "enable", 1) == 1;
            }
            if (IniTools.ContainsValue("xfai", "url"))
            {
                // URLs, ids and credentials in the xfai and xfyy sections are stored as plain
                // strings exactly as read, each only when its key is present.
                KdxfAiUrl = IniTools.ReadValue("xfai", "url");
            }
            if (IniTools.ContainsValue("xfai", "appid"))
            {
                KdxfAiAppId = IniTools.ReadValue("xfai", "appid");
            }
            if (IniTools.ContainsValue("xfai", "appkey"))
            {
                KdxfAiAppKey = IniTools.ReadValue("xfai", "appkey");
            }

            if (IniTools.ContainsValue("xfai", "appsecret"))
            {
                KdxfAiAppSecret = IniTools.ReadValue("xfai", "appsecret");
            }
            if (IniTools.ContainsValue("xfai", "version"))
            {
                KdxfAiVersion = IniTools.ReadValue("xfai", "version");
            }
            if (IniTools.ContainsValue("xfai", "userid"))
            {
                KdxfAiUserId = IniTools.ReadValue("xfai", "userid");
            }
            if (IniTools.ContainsValue("xfyy", "mode"))
            {
                KdxfIatMode = IniTools.ReadValue<int>("xfyy", "mode");
            }
            if (IniTools.ContainsValue("xfyy", "url"))
            {
                KdxfIatUrl = IniTools.ReadValue("xfyy", "url");
            }
            if (IniTools.ContainsValue("xfyy", "appid"))
            {
                KdxfIatAppId = IniTools.ReadValue("xfyy", "appid");
            }
            if (IniTools.ContainsValue("xfyy", "appkey"))
            {
                KdxfIatAppKey = IniTools.ReadValue("xfyy", "appkey");
            }

            if (IniTools.ContainsValue("xfyy", "appsecret"))
            {
                KdxfIatAppSecret = IniTools.ReadValue("xfyy", "appsecret");
            }

            #endregion

            #region openai配置
            if (IniTools.ContainsValue("openai", "enable"))
            {
                // As above, the fallback 1 does not apply to a missing openai enable key.
                OpenAiEnable = IniTools.ReadValue<int>("openai", "enable", 1) == 1;
            }
            if (IniTools.ContainsValue("openai", "url"))
            {
                OpenAiUrl = IniTools.ReadValue("openai", "url");
            }
            if (IniTools.ContainsValue("openai", "apikey"))
            {
                OpenAiKey = IniTools.ReadValue("openai", "apikey");
            }
            if (IniTools.ContainsValue("openai", "model"))
            {
                OpenAiModel = IniTools.ReadValue("openai", "model");
            }
            #endregion
            #region ocr配置
            if (IniTools.ContainsValue("ocr", "type"))
            {
                // OcrType is a bool: type 1 gives true and any other number gives false.
                OcrType = IniTools.ReadValue<int>("ocr", "type", 1) == 1;
            }
            if (IniTools.ContainsValue("ocr", "apikey"))
            {
                OcrApiKey = IniTools.ReadValue("ocr", "apikey");
            }
            if (IniTools.ContainsValue("ocr", "secretkey"))
            {
                OcrSecretkey = IniTools.ReadValue("ocr", "secretkey");
            }
            #endregion

            #region keymap配置
            // KeyMaps is replaced with a new dictionary before reading, so mappings removed from
            // the file also disappear from memory. Dictionary.Add throws if the same key is added
            // twice, which would end the load in the catch below.
            KeyMaps = new Dictionary<string, string>();
            string[] keyMapKeys = IniTools.ReadKeys("keymap", true);
            if (keyMapKeys != null && keyMapKeys.Length > 0)
            {
                foreach (string key in keyMapKeys)
                {
                    string keyMap = IniTools.ReadValue("keymap", key);
                    KeyMaps.Add(key, keyMap);
                }
            }
            #endregion

            #region 兵集配置
            if (IniTools.ContainsValue("ime", "bingji"))
            {
                EnableBingJi = IniTools.ReadValue<int>("ime", "bingji") == 1;
            }
            BingJiList = new Dictionary<string, string>();
            string[] bingjiConfig = IniTools.ReadKeys("bingji", true);
            if (bingjiConfig != null && bingjiConfig.Length > 0)
            {
                foreach (string key in bingjiConfig)
                {
                    // BingJiList is also rebuilt from scratch. Each value has the form "A#B" and
                    // is stored reversed, keyed by the part after '#', so "x#y" adds key "y" with
                    // value "x". A value without '#' makes configs[1] throw, and two values with
                    // the same part after '#' make Add throw; either one ends the load in the
                    // catch.
                    var configs = IniTools.ReadValue("bingji", key).Split('#', StringSplitOptions.None);
                    BingJiList.Add(configs[1], configs[0]);
                }
            }
            #endregion

            #region 多端粘贴配置
            if (IniTools.ContainsValue("ime", "clipsyncid"))
            {
                ClipSyncId = IniTools.ReadValue("ime", "clipsyncid");
            }
            if (IniTools.ContainsValue("ime", "clipsync"))
            {
                ClipSync = IniTools.ReadValue<int>("ime", "clipsync") == 1;
            }
            #endregion

            #region 多端输入配置
            if (IniTools.ContainsValue("ime", "crossinput"))
            {
                CrossInput = IniTools.ReadValue<int>("ime", "crossinput") == 1;
            }
            if (IniTools.ContainsValue("ime", "crossips"))
            {
                // crossips is split on ';' with empty entries dropped, so stray separators add no
                // blank addresses.
                CrossInputIps = IniTools.ReadValue("ime", "crossips").Split(';', StringSplitOptions.RemoveEmptyEntries);
            }
            #endregion

            #region 上屏规则
            if (IniTools.ContainsValue("ime", "cutpushrule"))
            {
                // cutpushrule holds '|'-separated rules with empty ones dropped.
                CutPushRules = IniTools.ReadValue("ime", "cutpushrule").Split('|', StringSplitOptions.RemoveEmptyEntries);
            }
            #endregion

            #region ftp端口
            if (IniTools.ContainsValue("ime", "ftpport"))
            {
                FtpPort = IniTools.ReadValue<int>("ime", "ftpport");
            }
            #endregion

            #region 模式
            if (IniTools.ContainsValue("ime", "imemode"))
            {
                // The this. prefix names the ImeMode property; the Embed checks above write the
                // enum as global::VelmeRix.ImeMode because the property shares its name.
                this.ImeMode = IniTools.ReadValue<int>("ime", "imemode");
            }
            #endregion

            #region 回退字体
            if (IniTools.ContainsValue("ime", "fallback"))
            {
                // fallback is one of the few keys that resets when missing: FallbackFont becomes
                // an empty string rather than keeping the old font.
                FallbackFont = IniTools.ReadValue("ime", "fallback");
            }
            else
            {
                FallbackFont = "";
            }
            #endregion

            #region 未知编码处理
            if (IniTools.ContainsValue("ime", "empty"))
            {
                // The handling of codes with no match is read field by field; each one keeps its
                // old value when its key is absent.
                EmptyAction = IniTools.ReadValue<int>("ime", "empty");
            }
            if (IniTools.ContainsValue("ime", "emptyding"))
            {
                EmptyDing = IniTools.ReadValue<int>("ime", "emptyding") == 1;
            }
            if (IniTools.ContainsValue("ime", "emptydinglen"))
            {
                EmptyDingLength = IniTools.ReadValue<int>("ime", "emptydinglen");
            }
            if (IniTools.ContainsValue("ime", "emptydingstart"))
            {
                EmptyDingStartLength = IniTools.ReadValue<int>("ime", "emptydingstart");
            }
            if (IniTools.ContainsValue("ime", "emptydingpush"))
            {
                EmptyDingPushLength = IniTools.ReadValue<int>("ime", "emptydingpush");
            }
            if (IniTools.ContainsValue("ime", "emptypushtype"))
            {
                EmptyPushType = IniTools.ReadValue<int>("ime", "emptypushtype");
            }
            if (IniTools.ContainsValue("ime", "emptyreversecutlen"))
            {
                EmptyReverseCutLength = IniTools.ReadValue<int>("ime", "emptyreversecutlen");
            }
            if (IniTools.ContainsValue("ime", "emptymaxlen"))
            {
                EmptyMaxLength = IniTools.ReadValue<int>("ime", "emptymaxlen");
            }
            if (IniTools.ContainsValue("ime", "emptyautopush"))
            {
                EmptyAutoPush = IniTools.ReadValue<int>("ime", "emptyautopush") == 1;
            }
            #endregion

            if (IniTools.ContainsValue("ime", "adddefault"))
            {
                NewWordUseDefaultPosition = IniTools.ReadValue<int>("ime", "adddefault") == 1;
            }
            if (IniTools.ContainsValue("ime", "leadshowhistory"))
            {
                LeadShowHistory = IniTools.ReadValue<int>("ime", "leadshowhistory") == 1;
            }
            if (IniTools.ContainsValue("ime", "autowordmaxcount"))
            {
                AutoWordMaxCount = IniTools.ReadValue<int>("ime", "autowordmaxcount");
            }
            if (IniTools.ContainsValue("ime", "enableunicode"))
            {
                UnicodeSupport = IniTools.ReadValue<int>("ime", "enableunicode") == 1;
            }
            if (IniTools.ContainsValue("ime", "savehistory"))
            {
                SaveHistory = IniTools.ReadValue<int>("ime", "savehistory") == 1;
            }
            if (IniTools.ContainsValue("ime", "addwordpath"))
            {
                SysUserFilePath = IniTools.ReadValue("ime", "addwordpath");
            }
            if (IniTools.ContainsValue("ime", "sysuserpath"))
            {
                // Both addwordpath and sysuserpath write SysUserFilePath. sysuserpath is read
                // second, so it wins when both are present.
                SysUserFilePath = IniTools.ReadValue("ime", "sysuserpath");
            }
            if (IniTools.ContainsValue("ime", "sysresetpath"))
            {
                SysResetFilePath = IniTools.ReadValue("ime", "sysresetpath");
            }
            if (IniTools.ContainsValue("ime", "sysautowordpath"))
            {
                SysAutoWordFilePath = IniTools.ReadValue("ime", "sysautowordpath");
            }
            if (IniTools.ContainsValue("ime", "hans2hant"))
            {
                EnableHansToHant = IniTools.ReadValue<int>("ime", "hans2hant") == 1;
            }

            // Three sections fill three maps through one loop, and the section name picks the
            // target map; an empty or missing section is skipped.
            string[] sections = ["sp_sm", "sp_ym", "zero_sm"];

            foreach (var item in sections)
            {
                var keys = IniTools.ReadKeys(item, true);
                if (keys == null || keys.Length == 0)
                {
                    continue;
                }
                foreach (var key in keys)
                {
                    var value = IniTools.ReadValue(item, key);

                    if (item == "sp_sm")
                    {
                        // TryAdd does not overwrite and these maps are not cleared in this method,
                        // so a key already present from an earlier load keeps its first value and
                        // only new keys are added.
                        SpSmMap.TryAdd(key, value);
                    }
                    else if (item == "sp_ym")
                    {
                        SpYmMap.TryAdd(key,value);
                    }
                    else if (item == "zero_sm")
                    {
                        ZeroSmMap.TryAdd(key,value);
                    }
                }
            }



            #region 码表加载

            // Tables are loaded when forced, or on a call that asks for them while
            // MabiaoFileConfig is still null. A later reload with loadMb true but tables already
            // in place skips this block.
            if (forceLoad || (loadMb && MabiaoFileConfig == null))
            {
                // Forcing deletes the two binary word files and the cached config. In trie mode
                // ClearMb then empties the in-memory tables so LoadMb rebuilds everything from
                // source; work mode 1 closes and removes its database files below.
                if (forceLoad)
                {
                    string binPath = Path.Combine(BASE_PATH, ActiveSchemeName, BINARY_MB_FOLDER, MAIN_WORD_BIN_NAME);
                    if (File.Exists(binPath))
                    {
                        File.Delete(binPath);
                    }
                    binPath = Path.Combine(BASE_PATH, ActiveSchemeName, BINARY_MB_FOLDER, ASSIST_WORD_BIN_NAME);
                    if (File.Exists(binPath))
                    {
                        File.Delete(binPath);
                    }
                    binPath = Path.Combine(BASE_PATH, ActiveSchemeName, BINARY_MB_FOLDER, MB_FILE_CONFIG_BIN_NAME);
                    if (File.Exists(binPath))
                    {
                        File.Delete(binPath);
                    }
                    if (WorkMode == 0)
                    {
                        ClearMb();
                    }
                }
                if (WorkMode == 1)
                {
                    // In work mode 1 the database files are removed every time this block runs,
                    // including a first load that was not forced, before LoadMbFile and
                    // LoadMb(true) rebuild the tables.
                    RemoveSqliteDbFiles();
                }
                LoadMbFile();
                LoadMb(true);
            }
            if (MainMbFiles.Count == 0)
            {
                // LoadMbFile still runs when MainMbFiles is empty after the block above, even on
                // calls that asked for no table load.
                LoadMbFile();
            }
            #endregion

            #region 皮肤加载

            var skinPath = Path.Combine(BASE_PATH, "skins", ActiveSkinName);
            // A skin file passed by the caller wins when it exists. Otherwise
            // BASE_PATH/skins/ActiveSkinName is used if that file exists, and when neither exists
            // LoadSkinConfig is not called.
            if (!string.IsNullOrEmpty(skinConfigFile) && File.Exists(skinConfigFile))
            {
                LoadSkinConfig(skinConfigFile);
            }
            else if (File.Exists(skinPath))
            {
                LoadSkinConfig(skinPath);
            }
            #endregion
            #region 首字母特殊映射
            // Lead remapping must run after the tables are loaded, because it edits LeadKeys and
            // LeadDb, which that step fills. Keys and values are key codes. Code 0, whether
            // missing or unparsable, skips the entry. Before any table is loaded there is nothing
            // to remap.
            var leadkeys = IniTools.ReadKeys("lead_map", true);
            if (leadkeys != null && leadkeys.Length > 0 && MabiaoFileConfig != null)
            {
                foreach (var item in leadkeys)
                {
                    var fromKey = item.ToUInt32();
                    var toKey = IniTools.ReadValue<uint>("lead_map", item, 0u);
                    if (fromKey != 0 && toKey != 0)
                    {
                        // On a hardware keyboard the mapping moves fromKey to toKey: fromKey
                        // leaves LeadKeys, toKey is added once, and LeadDb's entry under fromKey
                        // moves to toKey. Example: 65=66 moves LeadDb[65] to 66, but if 66 already
                        // has an entry, the entry from 65 is dropped and the existing one is kept.
                        if (IsHardwareKeyboard)
                        {
                            MabiaoFileConfig?.LeadKeys.Remove(fromKey);
                            if (!MabiaoFileConfig.LeadKeys.Contains(toKey))
                            {
                                MabiaoFileConfig.LeadKeys.Add(toKey);
                            }

                            if (LeadDb.TryGetValue(fromKey, out var value))
                            {
                                LeadDb.TryRemove(fromKey, out _);
                                if (!LeadDb.ContainsKey(toKey))
                                {
                                    LeadDb.TryAdd(toKey, value);
                                }
                            }
                        }
                        else
                        {
                            // Otherwise the direction is reversed, and only when toKey is already
                            // a lead key: it is swapped for fromKey, and LeadDb's entry moves from
                            // toKey to fromKey under the same keep-existing rule. With 65=66 and
                            // 66 not a lead key, nothing changes.
                            if (MabiaoFileConfig.LeadKeys.Contains(toKey))
                            {
                                MabiaoFileConfig.LeadKeys.Remove(toKey);
                                if (!MabiaoFileConfig.LeadKeys.Contains(fromKey))
                                {
                                    MabiaoFileConfig.LeadKeys.Add(fromKey);
                                }
                                if (LeadDb.TryGetValue(toKey, out var value))
                                {
                                    LeadDb.TryRemove(toKey, out _);
                                    if (!LeadDb.ContainsKey(fromKey))
                                    {
                                        LeadDb.TryAdd(fromKey, value);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            #endregion
        }
        catch (Exception ex)
        {
            // On any exception the loading flag is cleared and the error is logged. Settings
            // assigned before the failure keep their new values, later ones keep their old values,
            // and execution continues to LoadScripts and the true return.
            _mbLoading = false;
            Logger?.Log("配置加载失败!", ex);
        }


        // Scripts load on a thread-pool task that is not awaited, so LoadConfig returns before
        // they finish. This runs after a normal load and after a caught failure, but not after the
        // early false return.
        Task.Run(LoadScripts);
        return true;
    }
}
