/*
 * Loads the input method's scheme settings and dictionary (code table) file lists, then decides
 * which dictionary groups must be re-read from their text sources and which can stay with the
 * binary files kept in the scheme's BINARY_MB_FOLDER. LoadBaseConfig chooses the scheme list and
 * the active scheme, and leaves IniTools on that scheme's ime.android.ini; LoadMbFile then reads
 * the main, assist, association, fix and binary lists from it. LoadDict compares those lists with
 * the write times recorded in MabiaoFileConfig through the Is...Changed checks, and reloads only
 * the groups that differ or whose binary files are missing. After that it applies pending lead
 * replacements. The reader methods parse local, remote or .scel sources into the shared
 * collections, and ResetCandiList orders candidate lists by their pin and delete markers.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.Provider;
using Android.Views.InputMethods;
using Java.Lang;
using Microsoft.Maui.ApplicationModel;
using VelmeRix.Db;
using VelmeRix.Maui.Common;
using SharpCompress.Common;
using JsonSerializer = System.Text.Json.JsonSerializer;

namespace VelmeRix;

public partial class ConfigManager
{
    /// <summary>
    /// Static, so it writes instance settings through _instance. It has to run before LoadMbFile,
    /// because LoadMbFile reads IniTools without initialising it and so reads whichever file
    /// IniTools.Init last opened.
    /// </summary>
    private static void LoadBaseConfig()
    {
        if(File.Exists(CONFIG_FILE_PATH))
        {
            // The global config's scheme section maps index keys to scheme folder names, and the
            // active entry holds one of those index keys.
            IniTools.Init(CONFIG_FILE_PATH);
            AvailbleSchemes = new List<string>();
            //读取方案
            var keys = IniTools.ReadKeys("scheme");
            foreach(var key in keys)
            {
                var schemeName = IniTools.ReadValue("scheme", key);
                // A listed scheme is offered only when its folder exists under BASE_PATH and holds
                // ime.android.ini. Empty values and folders that are gone are dropped silently.
                if(!string.IsNullOrEmpty(schemeName) && Directory.Exists(Path.Combine(BASE_PATH,schemeName)) && File.Exists(Path.Combine(BASE_PATH,schemeName,"ime.android.ini")))
                {
                    AvailbleSchemes.Add(schemeName);
                }
            }
            // An active scheme that is already set is kept, so this call does not overwrite a
            // scheme chosen at run time.
            if(string.IsNullOrEmpty(ActiveSchemeName))
            {
                activeSchemeIndex = IniTools.ReadValue("ime", "active");
                // Two lookups: ime/active gives a key such as "2", and scheme/2 gives the folder
                // name stored under that key.
                ActiveSchemeName = IniTools.ReadValue("scheme", activeSchemeIndex);
            }
            ActiveSkinName = IniTools.ReadValue("skin", "android");
            ActiveColorScheme = IniTools.ReadValue("color", "android");
        }
        else
        {
            // With no global config file, schemes are found by scanning folders. The index is set
            // to "0" because there is no scheme section to index into.
            activeSchemeIndex = "0";
            //尝试从文件夹里加载
            var dirs = Directory.GetDirectories(BASE_PATH);
            AvailbleSchemes = new List<string>();
            foreach(var dir in dirs)
            {
                var name = Path.GetFileName(dir);
                // This scan accepts folders that hold ime.ini, whereas the branch above requires
                // ime.android.ini.
                if(File.Exists(Path.Combine(dir,"ime.ini")))
                {
                    // A folder whose name starts with "1-" becomes active. If several folders
                    // match, the last one in enumeration order wins; if none match,
                    // ActiveSchemeName keeps its previous value.
                    if(name.StartsWith("1-"))
                    {
                        ActiveSchemeName = name;
                    }
                    AvailbleSchemes.Add(name);
                }
            }
        }
        var path = Path.Combine(BASE_PATH, ActiveSchemeName ?? "", "ime.android.ini"); // no active scheme on a fresh install
        if(File.Exists(path))
        {
            // From here on IniTools points at the scheme file, and the binary_main, main_mb and
            // other sections read by LoadMbFile come from this file.
            IniTools.Init(path);
            if(IniTools.ContainsValue("ime", "compress"))
            {
                // The compress flag is on only when the value is exactly 1; any other number turns
                // it off. A missing key leaves the current setting unchanged.
                _instance.CompressMbFile = IniTools.ReadValue<int>("ime", "compress") == 1;
            }
            if(IniTools.ContainsValue("ime", "workmode"))
            {
                _instance.WorkMode = IniTools.ReadValue<int>("ime", "workmode");
            }
        }
    }

    /// <summary>
    /// Rebuilds every file list from scratch on each call, so entries removed from the ini
    /// disappear. Within each section, files are listed in key order.
    /// </summary>
    private void LoadMbFile()
    {
        MainMbFiles.Clear();
        AssistMbFiles.Clear();
        AssocMbFiles.Clear();
        BinaryMainMbFiles.Clear();
        BinaryAssocMbFiles.Clear();
        FixMbFiles.Clear();
        var binaryMains = IniTools.ReadKeys("binary_main");
        if(binaryMains != null)
        {
            foreach(var key in binaryMains)
            {
                var value = IniTools.ReadValue("binary_main", key);
                if(!string.IsNullOrEmpty(value))
                {
                    // Entries are resolved against the active scheme folder through RawFilePath
                    // before the existence check.
                    var path = Path.Combine(BASE_PATH, ActiveSchemeName, value).RawFilePath(value);
                    // Entries starting with $userpath$ skip both the duplicate check and the
                    // existence check, so they are always listed. Other entries need an existing
                    // file and must not already be in the list.
                    if(value.StartsWith("$userpath$") || (!string.IsNullOrEmpty(value) && !BinaryMainMbFiles.Contains(value) && File.Exists(path)))
                    {
                        Logger?.Log("添加binary_main：" + value);
                        BinaryMainMbFiles.Add(value);
                    }
                }
            }
        }
        var binaryAssocs = IniTools.ReadKeys("binary_assoc");
        if(binaryAssocs != null)
        {
            foreach(var key in binaryAssocs)
            {
                var value = IniTools.ReadValue("binary_assoc", key);
                if(!string.IsNullOrEmpty(value))
                {
                    var path = Path.Combine(BASE_PATH, ActiveSchemeName, value).RawFilePath(value);
                    if(value.StartsWith("$userpath$") || (!string.IsNullOrEmpty(value) && !BinaryAssocMbFiles.Contains(value) && File.Exists(path)))
                    {
                        Logger?.Log("添加binary_assoc：" + value);
                        BinaryAssocMbFiles.Add(value);
                    }
                }
            }
        }
        var mains = IniTools.ReadKeys("main_mb");
        if(mains != null)
        {
            foreach(var key in mains)
            {
                var value = IniTools.ReadValue("main_mb", key);
                if(!string.IsNullOrEmpty(value))
                {
                    var path = Path.Combine(BASE_PATH, ActiveSchemeName, value).RawFilePath(value);
                    if(value.StartsWith("$userpath$") || (!MainMbFiles.Contains(value) && File.Exists(path)))
                    {
                        Logger?.Log("添加main_mb：" + value);
                        MainMbFiles.Add(value);
                    }
                }
            }
        }
        // Assist groups come from sections assist_1_mb through assist_99_mb. Each file is stored
        // under its section number, so a file from assist_3_mb goes into AssistMbFiles[3]; numbers
        // with no section create no key.
        for(int i = 1; i < 100; i++)
        {
            var assists = IniTools.ReadKeys("assist_" + i + "_mb");
            if(assists != null)
            {
                foreach(var key in assists)
                {
                    var value = IniTools.ReadValue("assist_" + i + "_mb", key);
                    if(!string.IsNullOrEmpty(value))
                    {
                        var path = Path.Combine(BASE_PATH, ActiveSchemeName, value).RawFilePath(value);
                        // Unlike the other sections, assist entries get no duplicate check, so the
                        // same file can appear twice in one group.
                        if(value.StartsWith("$userpath$") || File.Exists(path))
                        {
                            Logger?.Log("添加assist_mb：" + value);
                            if(AssistMbFiles.TryGetValue((byte)i, out var assistMb))
                            {
                                assistMb.Add(value);
                            }
                            else
                            {
                                AssistMbFiles.Add((byte)i, new List<string> { value });
                            }
                        }
                    }
                }
            }
        }
        var assocs = IniTools.ReadKeys("assoc_mb");
        if(assocs != null)
        {
            foreach(var key in assocs)
            {
                var value = IniTools.ReadValue("assoc_mb", key);
                if(!string.IsNullOrEmpty(value))
                {
                    var path = Path.Combine(BASE_PATH, ActiveSchemeName, value).RawFilePath(value);
                    // Values starting with http are accepted as remote sources without an
                    // existence or duplicate check; ReadAssocDictFile later downloads them.
                    if(value.StartsWith("$userpath$") || (!AssocMbFiles.Contains(value) && File.Exists(path)) || value.StartsWith("http"))
                    {
                        Logger?.Log("添加assoc_mb：" + value);
                        AssocMbFiles.Add(value);
                    }
                }
            }
        }
        var fixmbs = IniTools.ReadKeys("fix_mb");
        if(fixmbs != null)
        {
            foreach(var key in fixmbs)
            {
                var value = IniTools.ReadValue("fix_mb", key);
                if(!string.IsNullOrEmpty(value))
                {
                    var path = Path.Combine(BASE_PATH, ActiveSchemeName, value).RawFilePath(value);
                    // The same rules as for association files apply: $userpath$ and http entries
                    // pass unchecked, and local files must exist and not be listed yet.
                    if(value.StartsWith("$userpath$") || (!FixMbFiles.Contains(value) && File.Exists(path)) || value.StartsWith("http"))
                    {
                        Logger?.Log("添加fix_mb：" + value);
                        FixMbFiles.Add(value);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns true when the main dictionary has to be rebuilt from text. Creating a missing config
    /// or missing time map counts as a change, and so does any exception.
    /// </summary>
    private bool IsMainMbFileChanged(bool schemeChange = false)
    {
        try
        {
            if(MabiaoFileConfig == null)
            {
                MabiaoFileConfig = new MabiaoFileConfig();
                MabiaoFileConfig.MainFileLoadedTime = new Dictionary<string, DateTime>();
                return true;
            }
            if(MabiaoFileConfig.MainFileLoadedTime == null)
            {
                MabiaoFileConfig.MainFileLoadedTime = new Dictionary<string, DateTime>();
                return true;
            }
            // The recorded entry count must equal the listed main files plus 2, or exactly the
            // listed count when schemeChange is set. For example, with 3 main files, 5 recorded
            // times are expected normally and 3 after a scheme change.
            if(MabiaoFileConfig.MainFileLoadedTime.Count != MainMbFiles.Count + (schemeChange ? 0 : 2))
            {
                return true;
            }
            if(MainMbFiles == null)
            {
                return true;
            }
            foreach(var file in MainMbFiles)
            {
                if(MabiaoFileConfig.MainFileLoadedTime.TryGetValue(file, out var time))
                {
                    // A file counts as unchanged only when its current write time matches the
                    // recorded one exactly. Missing files and $userpath$ entries both read as
                    // DateTime.MinValue, so they stay unchanged for as long as they remain that
                    // way.
                    if(GetLastWriteTime(file) != time)
                    {
                        return true;
                    }
                    continue;
                }
                return true;
            }
            return false;
        }
        catch(System.Exception)
        {
            return true;
        }
    }

    /// <summary>
    /// Mirrors IsMainMbFileChanged for association files, except the recorded count must equal the
    /// list count exactly.
    /// </summary>
    private bool IsAssocMbFileChanged()
    {
        try
        {
            if(MabiaoFileConfig == null)
            {
                MabiaoFileConfig = new MabiaoFileConfig();
                MabiaoFileConfig.AssocFileLoadedTime = new Dictionary<string, DateTime>();
                return true;
            }
            if(MabiaoFileConfig.AssocFileLoadedTime == null)
            {
                MabiaoFileConfig.AssocFileLoadedTime = new Dictionary<string, DateTime>();
                return true;
            }
            if(MabiaoFileConfig.AssocFileLoadedTime.Count != AssocMbFiles.Count)
            {
                return true;
            }
            if(AssocMbFiles == null)
            {
                return true;
            }
            foreach(var file in AssocMbFiles)
            {
                if(MabiaoFileConfig.AssocFileLoadedTime.TryGetValue(file, out var time))
                {
                    if(GetLastWriteTime(file) != time)
                    {
                        return true;
                    }
                    continue;
                }
                return true;
            }
            return false;
        }
        catch(System.Exception)
        {
            return true;
        }
    }

    /// <summary>
    /// Turns a list entry into a comparable timestamp. Entries whose resolved path starts with
    /// $userpath$, and files that do not exist, all yield DateTime.MinValue, so these comparisons
    /// never throw on a missing file.
    /// </summary>
    private DateTime GetLastWriteTime(string fileName)
    {
        string itemPath = Path.Combine(BASE_PATH, ActiveSchemeName, fileName).RawFilePath(fileName);
        if(!itemPath.StartsWith("$userpath$") && File.Exists(itemPath))
        {
            return File.GetLastWriteTime(itemPath);
        }
        return DateTime.MinValue;
    }

    /// <summary>
    /// The recorded count is compared with the total number of files across all assist groups. For
    /// example, groups 1:{a,b} and 2:{c} must match 3 recorded times; groups holding a null list
    /// add nothing.
    /// </summary>
    private bool IsAssistMbFileChanged()
    {
        try
        {
            if(MabiaoFileConfig == null)
            {
                MabiaoFileConfig = new MabiaoFileConfig();
                MabiaoFileConfig.AssistFileLoadedTime = new Dictionary<string, DateTime>();
                return true;
            }
            if(MabiaoFileConfig.AssistFileLoadedTime == null)
            {
                MabiaoFileConfig.AssistFileLoadedTime = new Dictionary<string, DateTime>();
                return true;
            }
            var count = 0;
            if(AssistMbFiles == null)
            {
                return true;
            }
            foreach(var key in AssistMbFiles.Keys)
            {
                if(AssistMbFiles[key] != null)
                    count += AssistMbFiles[key].Count;
            }
            if(MabiaoFileConfig.AssistFileLoadedTime.Count != count)
            {
                return true;
            }
            foreach(var key in AssistMbFiles.Keys)
            {
                foreach(var file in AssistMbFiles[key])
                {
                    if(MabiaoFileConfig.AssistFileLoadedTime.TryGetValue(file, out var time))
                    {
                        if(GetLastWriteTime(file) != time)
                        {
                            return true;
                        }
                        continue;
                    }
                    return true;
                }
            }
            return false;
        }
        catch(System.Exception)
        {
            return true;
        }
    }

    /// <summary>
    /// Reports whether any file that fed the lead tables (MabiaoFileConfig.LeadFiles) has a
    /// different write time, or has left the file lists. Unlike the other checks it has no
    /// try/catch, and with no config it returns false.
    /// </summary>
    private bool IsLeadMbChanged()
    {
        if(MabiaoFileConfig != null && MabiaoFileConfig.MainFileLoadedTime != null)
        {
            foreach(var file in MabiaoFileConfig.MainFileLoadedTime.Keys)
            {
                if(MabiaoFileConfig.MainFileLoadedTime.TryGetValue(file, out var time))
                {
                    if(GetLastWriteTime(file) != time && MabiaoFileConfig.LeadFiles.Contains(file))
                    {
                        return true;
                    }
                }
            }
            foreach(var file in MabiaoFileConfig.MainFileLoadedTime.Keys)
            {
                // Any recorded $userpath$ entry counts as a change here. So does a lead file that
                // is recorded but no longer listed in MainMbFiles.
                if(file.StartsWith("$userpath$") || (!MainMbFiles.Contains(file) && MabiaoFileConfig.LeadFiles.Contains(file)))
                {
                    return true;
                }
            }
        }
        if(MabiaoFileConfig != null && MabiaoFileConfig.AssistFileLoadedTime != null)
        {
            foreach(var file in MabiaoFileConfig.AssistFileLoadedTime.Keys)
            {
                if(MabiaoFileConfig.AssistFileLoadedTime.TryGetValue(file, out var time))
                {
                    if(GetLastWriteTime(file) != time && MabiaoFileConfig.LeadFiles.Contains(file))
                    {
                        return true;
                    }
                }
            }
            foreach(var file in MabiaoFileConfig.AssistFileLoadedTime.Keys)
            {
                foreach(var list in AssistMbFiles.Values)
                {
                    // Each recorded assist file is checked against every assist group separately,
                    // so a recorded lead file that any one group lacks counts as a change.
                    if(file.StartsWith("$userpath$") || (!list.Contains(file) && MabiaoFileConfig.LeadFiles.Contains(file)))
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Loads the main, assist, association and fix groups in that order, then applies lead
    /// replacements. The local functions share loadMainBin, leadMbChanged and mainMbLoaded, so a
    /// decision made in one step carries into the next.
    /// </summary>
    private void LoadDict(bool schemeChange = false)
    {
        var watch = new Stopwatch();
        watch.Start();
        var loadMainBin = false;
        var leadMbChanged = false;
        var mainMbLoaded = false;
        void LoadMainMbFiles()
        {
            // Marks the main load as done, so the assist step does not trigger a second main load.
            mainMbLoaded = true;
            MainDb ??= new();
            if(MainDb.ContainsKey(MAIN_MB_NAME))
            {
                // The old main table is dropped so that ReadDictFile builds it again from scratch
                // instead of adding to stale entries.
                MainDb.TryRemove(MAIN_MB_NAME, out _);
            }
            var binPath = Path.Combine(BASE_PATH, ActiveSchemeName, BINARY_MB_FOLDER);
            if(!leadMbChanged)
            {
                // This runs before the config is replaced from disk, so the check uses the times
                // still held in memory from the last load.
                leadMbChanged = IsLeadMbChanged();
            }
            try
            {
                var fileConfigPath = Path.Combine(binPath, MB_FILE_CONFIG_BIN_NAME);
                if(File.Exists(fileConfigPath))
                {
                    // Restores the saved file config from the binary folder, decompressing when
                    // CompressMbFile is set. A null result is treated like a missing file.
                    var configTemp = fileConfigPath.DeserializeFromFile<MabiaoFileConfig>(_instance.CompressMbFile);
                    if(configTemp == null)
                    {
                        // Without a usable saved config, everything starts empty and the lead data
                        // is marked changed, which forces a full lead rebuild.
                        MabiaoFileConfig = new MabiaoFileConfig();
                        leadMbChanged = true;
                        MabiaoFileConfig.LeadKeys = new List<uint>();
                        LeadDb = new ConcurrentDictionary<uint, IMaBiaoDb>();
                        MabiaoFileConfig.LeadFiles = new List<string>();
                        MabiaoFileConfig.MaBiaoConfigs = new Dictionary<uint, MaBiaoConfig>();
                        MabiaoFileConfig.MainFileLoadedTime = new Dictionary<string, DateTime>();
                        MabiaoFileConfig.AssistFileLoadedTime = new Dictionary<string, DateTime>();
                        MabiaoFileConfig.AssocFileLoadedTime = new Dictionary<string, DateTime>();
                    }
					else
					{
                        configTemp.MainFileLoadedTime ??= new Dictionary<string, DateTime>();
                        configTemp.AssistFileLoadedTime ??= new Dictionary<string, DateTime>();
                        configTemp.AssocFileLoadedTime ??= new Dictionary<string, DateTime>();
                        // When lead files changed, the lead keys, lead files and LeadDb are reset
                        // and rebuilt by the reads below. MaBiaoConfigs and the recorded times are
                        // kept.
                        if(leadMbChanged)
                        {
                            configTemp.LeadKeys = new List<uint>();
                            LeadDb = new ConcurrentDictionary<uint, IMaBiaoDb>();
                            configTemp.LeadFiles = new List<string>();
                        }
						this.MabiaoFileConfig = configTemp;
					}
				}
				else
				{
                    MabiaoFileConfig = new MabiaoFileConfig();
                    leadMbChanged = true;
                    MabiaoFileConfig.LeadKeys = new List<uint>();
                    LeadDb = new ConcurrentDictionary<uint, IMaBiaoDb>();
                    MabiaoFileConfig.LeadFiles = new List<string>();
                    MabiaoFileConfig.MaBiaoConfigs = new Dictionary<uint, MaBiaoConfig>();
                    MabiaoFileConfig.MainFileLoadedTime = new Dictionary<string, DateTime>();
                    MabiaoFileConfig.AssistFileLoadedTime = new Dictionary<string, DateTime>();
                    MabiaoFileConfig.AssocFileLoadedTime = new Dictionary<string, DateTime>();
                }
            }
            catch(System.Exception e)
            {
                // A failed restore is only logged; MabiaoFileConfig keeps whatever value it had
                // before this block.
                Logger?.Log("恢复config.bin失败," + e.Message);
            }
            if(WorkMode == 0)
            {
                // LoadBinaryMain is tried only in work mode 0. Its result decides whether text
                // files already covered by the binary data are skipped.
                loadMainBin = LoadBinaryMain();
            }
            foreach(var file in MainMbFiles)
            {
                // A text file is skipped only when the binary load succeeded and its bare file
                // name is listed in BinaryMainMbFiles. Otherwise its write time is recorded and
                // its contents are read into the main table.
                if(!loadMainBin || !BinaryMainMbFiles.Contains(Path.GetFileName(file)))
                {
                    var time = GetLastWriteTime(file);
                    if(!MabiaoFileConfig.MainFileLoadedTime.ContainsKey(file))
                    {
                        MabiaoFileConfig.MainFileLoadedTime.Add(file, time);
                    }
                    else
                    {
                        MabiaoFileConfig.MainFileLoadedTime[file] = time;
                    }
                    ReadDictFile(file, MAIN_MB_NAME);
                }
            }
        }
        void LoadAssistMbFiles()
        {
            if(MainDb.ContainsKey(ASSIST_MB_NAME))
            {
                MainDb.TryRemove(ASSIST_MB_NAME, out _);
            }
            // Times are cleared before the reads, so files dropped from the assist lists do not
            // linger and break the count check in IsAssistMbFileChanged.
            MabiaoFileConfig.AssistFileLoadedTime.Clear();
            foreach(var key in AssistMbFiles.Keys)
            {
                foreach(var file in AssistMbFiles[key])
                {
                    // The group number is passed along, so each file's entries are tagged with the
                    // assist group it came from.
                    ReadDictFile(file, ASSIST_MB_NAME, key);
                    var time = GetLastWriteTime(file);
                    if(!MabiaoFileConfig.AssistFileLoadedTime.ContainsKey(file))
                    {
                        MabiaoFileConfig.AssistFileLoadedTime.Add(file, time);
                    }
                    else
                    {
                        MabiaoFileConfig.AssistFileLoadedTime[file] = time;
                    }
                }
            }
        }
        void ReadAssocMbFiles()
        {
            // All three association collections are replaced, so entries from the previous load do
            // not survive a reload.
            _historyMb = new List<HistoryMbItem>();
            _assocMb = new List<AssocMbItem>();
            _dualMb = new Dictionary<string, List<DualMbItem>>();
            var assocLoaded = false;
            if(WorkMode == 0)
            {
                assocLoaded = LoadBinaryAssoc();
            }
            MabiaoFileConfig.AssocFileLoadedTime.Clear();
            foreach(var file in AssocMbFiles)
            {
                if(!assocLoaded || !BinaryAssocMbFiles.Contains(Path.GetFileName(file)))
                {
                    var time = GetLastWriteTime(file);
                    if(!MabiaoFileConfig.AssocFileLoadedTime.ContainsKey(file))
                    {
                        MabiaoFileConfig.AssocFileLoadedTime.Add(file, time);
                    }
                    else
                    {
                        MabiaoFileConfig.AssocFileLoadedTime[file] = time;
                    }
                    // Remote http entries are also read here; their write time is always
                    // DateTime.MinValue.
                    ReadAssocDictFile(file);
                }
            }
            // The history list is read from sys-history.txt in the scheme folder every time
            // association files are reloaded.
            ReadHistoryDictFile("sys-history.txt");
        }
        if(IsMainMbFileChanged(schemeChange))
        {
            LoadMainMbFiles();
        }
        else
        {
            // Even with unchanged sources, the main table is rebuilt from text when either binary
            // file is missing.
            var indexPath = Path.Combine(BASE_PATH, ActiveSchemeName, BINARY_MB_FOLDER, "mb.main.index.bin");
            var dataPath = Path.Combine(BASE_PATH, ActiveSchemeName, BINARY_MB_FOLDER, "mb.main.data.bin");
            if(!File.Exists(indexPath) || !File.Exists(dataPath))
            {
                LoadMainMbFiles();
            }
        }
        // A lead change found during the main step also forces the assist reload. leadMbChanged is
        // checked first, so IsAssistMbFileChanged is not called when it is already true.
        if(leadMbChanged || IsAssistMbFileChanged())
        {
            if(!leadMbChanged)
            {
                leadMbChanged = IsLeadMbChanged();
            }
            // When lead data changed but the main step was skipped, main files are loaded before
            // assist files, so the lead tables are rebuilt from both sources.
            if(leadMbChanged && !mainMbLoaded)
            {
                LoadMainMbFiles();
            }
            LoadAssistMbFiles();
        }
        else
        {
            var indexPath = Path.Combine(BASE_PATH, ActiveSchemeName, BINARY_MB_FOLDER, "mb.assist.index.bin");
            var dataPath = Path.Combine(BASE_PATH, ActiveSchemeName, BINARY_MB_FOLDER, "mb.assist.data.bin");
            if(!File.Exists(indexPath) || !File.Exists(dataPath))
            {
                LoadAssistMbFiles();
            }
        }
        if(IsAssocMbFileChanged())
        {
            ReadAssocMbFiles();
        }
        else
        {
            var assocPath = Path.Combine(BASE_PATH, ActiveSchemeName, BINARY_MB_FOLDER, ASSOCMB_BIN_NAME);
            var dualPath = Path.Combine(BASE_PATH, ActiveSchemeName, BINARY_MB_FOLDER, DUALMB_BIN_NAME);
            var historyPath = Path.Combine(BASE_PATH, ActiveSchemeName, BINARY_MB_FOLDER, HISTORYMB_BIN_NAME);
            // The association group is rebuilt from text when any of its three binary files
            // (association, dual, history) is missing.
            if(!File.Exists(assocPath) || !File.Exists(dualPath) || !File.Exists(historyPath))
            {
                ReadAssocMbFiles();
            }
            if(_historyMb == null) System.Console.WriteLine(HistoryMb.Count);
            if(_dualMb == null) System.Console.WriteLine(DualMb.Count);
            if(_assocMb == null) System.Console.WriteLine(AssocMb.Count);
        }
        // The fix list restarts empty, and each fix file appends in list order, so item indexes
        // follow file order.
        _fixmb = [];
        foreach(var file in FixMbFiles)
        {
            ReadFixFile(file);
        }
        // Applies queued lead replacements to the lead table with the same code. Codes with no
        // table in LeadDb are skipped, and the whole queue is cleared afterwards, so each batch is
        // applied once.
        foreach(var code in _leadReplaceItems.Keys)
        {
            if(LeadDb.TryGetValue(code, out var mabiao))
            {
                foreach(var item in _leadReplaceItems[code])
                {
                    // Each code has the form raw#position with an optional third part; the delete
                    // marker in that third part makes this a removal. Position "x-3" gives pos 2,
                    // the third candidate, and a position with no '-' gives 0.
                    var isDelete = item.Code.Split('#').Length > 2 && item.Code.Split("#")[2] == "删";
                    var rawCode = item.Code.RawCode();
                    var posStr = item.Code.Split("#")[1];
                    var pos = 0;
                    if(posStr.Contains("-"))
                    {
                        pos = posStr.Split('-')[1].ToInt32() - 1;
                    }
                    // Fetches every candidate for the raw code (the limit is int.MaxValue), so pos
                    // can point at any existing entry.
                    var list = mabiao.Search(rawCode, int.MaxValue, false, true)?.ToList() ?? [];
                    if(list.Any())
                    {
                        // Changes to existing candidates are made only for TrieTreeDb tables. A
                        // position past the end of the list changes nothing.
                        if(mabiao is TrieTreeDb trieDb)
                        {
                            if(isDelete)
                            {
                                mabiao.Remove(rawCode, item.Chinese);
                            }
                            else if(pos < list.Count)
                            {
                                // This overwrites the text of the candidate found by Search in
                                // place, without removing it and adding it back.
                                list[pos].Chinese = item.Chinese;
                            }

                        }
                    }
                    else if(!isDelete)
                    {
                        // With no candidate for the code, the word is added as a new entry. Its
                        // Index is offset by the table's MaxCount; for example, item index 2 with
                        // MaxCount 1000 gives 1002.
                        var newItem = new MaBiaoItem();
                        newItem.Code = rawCode;
                        newItem.Chinese = item.Chinese;
                        newItem.Index = item.Index + mabiao.MaxCount;
                        mabiao.Add(newItem);
                    }
                }
            }
        }
        _leadReplaceItems.Clear();
        watch.Stop();
        Logger?.Log("加载码表耗时：" + watch.ElapsedMilliseconds + "ms");
    }

    /// <summary>
    /// Reads one fix source into _fixmb. The source can be a URL, a Sogou .scel file or a
    /// tab-separated text file. Lines that fail are logged one by one and do not stop the rest of
    /// the file.
    /// </summary>
    private void ReadFixFile(string fileName)
    {
        if(fileName.StartsWith("http"))
        {
            if(fileName.EndsWith("type=sogou"))
            {
                // Sogou downloads and local .scel files are converted on a background task that
                // this method waits for, so _fixmb is whole before the next fix file is read and
                // before it is written to the binary file. Conversion errors are swallowed.
                Task.Run(async () =>
                {
                    try
                    {
                        await DealSogouScel(fileName);
                        SerializeObjToBinFile(FIXMB_BIN_NAME, _fixmb);
                    }
                    catch(System.Exception)
                    {
                    }
                }).Wait();
                return;
            }
            // Remote text is downloaded with a blocking wait and split on CRLF only.
            var str = new System.Net.Http.HttpClient().GetStringAsync(fileName).Result;
            var lines = str.Split("\r\n");
            foreach(var line in lines)
            {
                try
                {
                    DealFixLine(line);
                }
                catch(System.Exception)
                {
                    Logger?.Log("码表" + Path.GetFileName(fileName) + ", line:" + line + "处理失败!");
                }
            }
        }
        else
        {
            var path = Path.Combine(BASE_PATH, ActiveSchemeName, fileName).RawFilePath(fileName);
            // Missing local files are skipped quietly; $userpath$ entries are passed through
            // without the existence check.
            if(!fileName.StartsWith("$userpath$") && !File.Exists(path))
            {
                return;
            }
            if(Path.GetExtension(fileName) == ".scel")
            {
                Task.Run(async () =>
                {
                    try
                    {
                        await DealSogouScel(fileName);
                        SerializeObjToBinFile(FIXMB_BIN_NAME, _fixmb);
                    }
                    catch(System.Exception)
                    {
                    }
                }).Wait();
                return;
            }
            // Lines that fail are logged and skipped, so one bad line does not stop the rest of
            // the file.
            var lines = path.ReadAllLines();
            foreach(var line in lines)
            {
                try
                {
                    DealFixLine(line);
                }
                catch(System.Exception)
                {
                    Logger?.Log("码表" + Path.GetFileName(fileName) + ", line:" + line + "处理失败!");
                }
            }
        }
    }

    /// <summary>
    /// Converts one Sogou dictionary, given as a URL or as a path inside the active scheme folder.
    /// A local path that does not exist returns without doing anything.
    /// </summary>
    async Task DealSogouScel(string path)
    {
		if(!path.StartsWith("http"))
		{
            path = Path.Combine(BASE_PATH, ActiveSchemeName, path);
			if(!File.Exists(path))
			{
				return;
			}
		}
		var timer = new Stopwatch();
        timer.Start();
        // The parsed dictionary is applied in three steps: metadata, then the pinyin table, then
        // the word pinyin.
        var target = new SogouConvertTarget(SogouConvert.Parse(path));
        target.ApplyMetadata();
        target.ApplyPyTable();
        target.ApplyWordPy();
        timer.Stop();
        Logger?.Log("加载码表耗时：" + timer.ElapsedMilliseconds + "ms");
    }

    /// <summary>
    /// Orders a candidate list: pinned entries come first, sorted by Index, then the remaining
    /// entries. Entries cancelled by a matching delete marker and entries with empty text are
    /// dropped. The input must hold MaBiaoItem objects, because the Cast fails on anything else.
    /// </summary>
    IEnumerable<MaBiaoItem> ResetCandiList(IEnumerable<BaseItem> originList)
    {
        var list = originList.Cast<MaBiaoItem>();
        var pinned = list.Where((MaBiaoItem item) => { return item.Code.EndsWith("#固"); }).OrderBy(item => item.Index).ToList();
        var destroyed = list.Where((MaBiaoItem item) => { return item.Code.EndsWith("#删"); }).ToList();
        var others = list.Where((MaBiaoItem item) => { return !item.Code.EndsWith("#固") && !item.Code.EndsWith("#删"); }).ToList();

        // The walk runs backwards so that removing from others does not skip the next element.
        for(int i = others.Count - 1; i >= 0; i--)
        {
            var item1 = others[i];
            //去掉空词条
            if(string.IsNullOrEmpty(item1.Chinese))
            {
                others.Remove(item1);
            }
            //去掉被删除的词条
            foreach(var item2 in destroyed)
            {
                // A delete entry removes a normal entry with the same text whose code equals the
                // delete entry's code without its marker. For example, "abc#删" removes the entry
                // with code abc.
                if(item1.Chinese == item2.Chinese && item1.Code == item2.Code.Replace("#删", ""))
                {
                    others.Remove(item1);
                }
            }
            //去掉已经固定位置的词条
            foreach(var item2 in pinned)
            {
                // A normal entry that also exists in pinned form is removed, so it shows only
                // once, at its pinned place.
                if(item1.Chinese == item2.Chinese && item1.Code == item2.Code.Replace("#固", ""))
                {
                    others.Remove(item1);
                }
            }
        }
        for(int i = pinned.Count - 1; i >= 0; i--)
        {
            var item1 = pinned[i];
            //去掉已经删除的词条
            foreach(var item2 in destroyed)
            {
                // A delete marker outranks a pin, so a word that is both pinned and deleted for
                // the same code is dropped.
                if(item1.Chinese == item2.Chinese && item1.Code.Replace("#固", "") == item2.Code.Replace("#删", ""))
                {
                    pinned.Remove(item1);
                }
            }
        }
        // Pinned entries keep their marker in Code. MabiaoItemComparer then removes any remaining
        // duplicates.
        return pinned.Concat(others).Distinct(new MabiaoItemComparer());
    }

    /// <summary>
    /// Parses one fix line of the form syntax, tab, word. Lines starting with "--" are comments,
    /// lines without a tab are ignored, and fields after the second are dropped.
    /// </summary>
    private void DealFixLine(string line)
    {
        if(line.StartsWith("--"))
        {
            return;
        }
        var strs = line.Split("\t");
        if(strs.Length < 1)
        {
            return;
        }
        if(strs.Length >= 2)
        {
            var item = new FixMbItem();
            item.Chinese = strs[1];
            item.Syntax = strs[0];
            // The index is the item's position in _fixmb, so order follows the file lines and the
            // order in which files were read.
            item.Index = _fixmb.Count;
            _fixmb.Add(item);
        }
    }

    /// <summary>
    /// Reads history entries of the form word#index from the active scheme folder. Comment lines
    /// starting with "--" and lines without '#' are skipped, and an index that does not parse
    /// leaves Index unset.
    /// </summary>
    private void ReadHistoryDictFile(string fileName)
    {
        var path = Path.Combine(BASE_PATH, ActiveSchemeName, fileName);
        if(!File.Exists(path))
        {
            return;
        }
        var lines = path.ReadAllLines();
        foreach(var line in lines)
        {
            try
            {
                if(line.StartsWith("--"))
                {
                    continue;
                }
                var strs = line.Split('#');
                if(strs.Length < 2)
                {
                    continue;
                }
                var item = new HistoryMbItem();
                item.Chinese = strs[0];
                if(int.TryParse(strs[1], out int index))
                {
                    item.Index = index;
                }
                _historyMb.Add(item);
            }
            catch(System.Exception)
            {
                Logger?.Log("码表" + fileName + "加载失败!");
            }
        }
    }

    /// <summary>
    /// Reads one association source, local or remote. A header line such as "----MatchCode= ab "
    /// sets the prefix "ab" for every following line until the next such header; the key is matched
    /// case-insensitively.
    /// </summary>
    private void ReadAssocDictFile(string fileName)
    {
        Logger?.Log("处理文件:" + fileName);
        var prefix = string.Empty;
        if(fileName.StartsWith("http"))
        {
            var str = new System.Net.Http.HttpClient().GetStringAsync(fileName).Result;
            var lines = str.Split("\r\n");
            foreach(var line in lines)
            {
                if(line.StartsWith("----"))
                {
                    var header = line.Replace("----", "").Split('=');
                    if(header[0].ToLower() == "matchcode")
                    {
                        prefix = header[1].Trim();
                    }
                }
                try
                {
                    // Header lines are also passed to DealAssocLine after their prefix is taken.
                    DealAssocLine(line, prefix);
                }
                catch(System.Exception)
                {
                    Logger?.Log("码表" + Path.GetFileName(fileName) + ", line:" + line + "处理失败!");
                }
            }
        }
        else
        {
            var path = Path.Combine(BASE_PATH, ActiveSchemeName, fileName).RawFilePath(fileName);
            if(!fileName.StartsWith("$userpath$") && !File.Exists(path))
            {
                return;
            }
            // For $userpath$ entries the existence check is skipped, so this read relies on
            // RawFilePath resolving the entry to a readable path.
            var lines = path.ReadAllLines();
            foreach(var line in lines)
            {
                if(line.StartsWith("----"))
                {
                    var header = line.Replace("----", "").Split('=');
                    if(header[0].ToLower() == "matchcode")
                    {
                        prefix = header[1].Trim();
                    }
                }
                try
                {
                    DealAssocLine(line, prefix);
                }
                catch(System.Exception)
                {
                    Logger?.Log("码表" + Path.GetFileName(fileName) + ", line:" + line + "处理失败!");
                }
            }
        }
    }
}
