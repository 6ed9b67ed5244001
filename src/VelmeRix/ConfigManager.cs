/*
 * Loads the active scheme's input dictionaries into memory and writes them back as binary files,
 * all under BASE_PATH/ActiveSchemeName/binary-mbs. In work mode 0, each main and lead table is a
 * TrieTreeDb rebuilt from an index file and a data file. The file prefixes for these pairs are
 * listed in mb.config.bin. In work mode 1, SQLite .db files are opened instead. If no binary set
 * yields a main table, LoadMb parses the text dictionaries and then writes the binary files in a
 * background task. Side tables (association, dual, history, fixed words and flat single-word
 * lists) load lazily in property getters, and the static loaders reach the live object only
 * through _instance, which SetInstace must set first.
 */
using CommunityToolkit.Maui.Storage;
using System.Text;
using Newtonsoft.Json; 
using ZXing.Mobile;
using Jint;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using VelmeRix.Db;

namespace VelmeRix;

public partial class ConfigManager
{
    /// <summary>
    /// Tries the prebuilt association and dual files first. If neither exists, it parses every text
    /// file in BinaryAssocMbFiles and writes both binary files, so the next run takes the fast
    /// path. Returns true when at least one binary file was present, even if its contents came back
    /// empty. Returns false when the text fallback ran or there was nothing to load.
    /// </summary>
    private bool LoadBinaryAssoc()
    {
        var binary_assoc_bin = Path.Combine(BASE_PATH, ActiveSchemeName, BINARY_MB_FOLDER,
            BINARY_ASSOC_BIN_NAME);
        var binary_dual_bin = Path.Combine(BASE_PATH, ActiveSchemeName, BINARY_MB_FOLDER,
            BINARY_DUAL_BIN_NAME);
        // Becomes true as soon as either binary file exists; this is what suppresses the text
        // fallback below.
        bool loaded = false;
        if (File.Exists(binary_assoc_bin))
        {
            // LoadListFromFile rebuilds the same folder path from the bare file name. A null
            // result keeps whatever _assocMb already held, yet still counts as loaded.
            var assocs = LoadListFromFile<AssocMbItem>(BINARY_ASSOC_BIN_NAME);
            if (assocs != null)
            {
                _assocMb = assocs;
            }
            loaded = true;
        }
        if (File.Exists(binary_dual_bin))
        {
            // The same CompressMbFile flag is passed when this file is written further down. The
            // file therefore reads back correctly as long as that setting has not changed between
            // the write and the read.
            _dualMb = ClassExtensions.DeserializeFromFile<Dictionary<string, List<DualMbItem>>>(binary_dual_bin, CompressMbFile);
            loaded = true;
        }

        // 如果不存在预编译二进制文件，则加载文本格式的码表并序列化为二进制格式
        if (BinaryAssocMbFiles.Count > 0 && !loaded)
        {
            // Text files are parsed in list order. The writes below save whatever _assocMb and
            // _dualMb hold once every file has been read.
            foreach (var file in BinaryAssocMbFiles)
            {
                ReadAssocDictFile(file);
            }
            // Because loaded is false here, neither binary file existed at the start. These checks
            // therefore normally pass, and both files are written.
            if (!File.Exists(binary_assoc_bin))
            {
                SerializeObjToBinFile(BINARY_ASSOC_BIN_NAME, _assocMb);
            }

            if (!File.Exists(binary_dual_bin))
            {
                _dualMb.SerializeToFile(binary_dual_bin, CompressMbFile);
            }
        }

        return loaded;
    }

    /// <summary>
    /// 加载二进制主码表
    /// </summary>
    private bool LoadBinaryMain()
    {
        // The main trie is stored as two files: an index file holding the trie root and a data
        // file holding the MaBiaoItem list. Both must exist for the fast path; otherwise every
        // text file in BinaryMainMbFiles is parsed into the MAIN_MB_NAME entry and then saved as
        // the same two files.
        var binary_main_index_bin = Path.Combine(BASE_PATH, ActiveSchemeName, BINARY_MB_FOLDER,
            BINARY_MAIN_INDEX_BIN_NAME);
        var binary_main_data_bin = Path.Combine(BASE_PATH, ActiveSchemeName, BINARY_MB_FOLDER,
            BINARY_MAIN_DATA_BIN_NAME);
        bool loaded = false;

        if (File.Exists(binary_main_index_bin) && File.Exists(binary_main_data_bin))
        {
            var node = binary_main_index_bin.DeserializeFromFile(CompressMbFile)!;
            var mbdata = binary_main_data_bin.DeserializeListFromFile<MaBiaoItem>(CompressMbFile);
            // If either part deserializes to null, nothing is registered. The method still reports
            // loaded as true, so the text fallback is skipped for this call.
            if (node != null && mbdata != null)
            {
                var db = new TrieTreeDb()
                {
                    Root = node, 
                    MbItems = mbdata
                };
                // Every trie loaded from disk in this class has TrimExcess applied to its root
                // before it is registered.
                db.Root?.TrimExcess();
                // ConcurrentDictionary.TryAdd keeps an existing entry. If MAIN_MB_NAME is already
                // present, the freshly read table is discarded.
                MainDb.TryAdd(MAIN_MB_NAME, db);
            }

            loaded = true;
        }

        // 如果不存在预编译二进制文件，则加载文本格式的码表并序列化为二进制格式
        if (BinaryMainMbFiles.Count > 0 && !loaded)
        {
            foreach (var file in BinaryMainMbFiles)
            {
                // All text files feed the same MAIN_MB_NAME target, so they accumulate into the
                // single table that is read back from MainDb for saving.
                ReadDictFile(file, MAIN_MB_NAME, 0);
            }

            // 加载完成后，将主码表序列化为二进制格式，以便下次加载时可以直接读取二进制文件而不必再处理文本格式的码表。
            if (!File.Exists(binary_main_index_bin) && !File.Exists(binary_main_data_bin))
            {
                if (MainDb.TryGetValue(MAIN_MB_NAME, out var maindb))
                {
                    var tdb = maindb as TrieTreeDb;
                    // Root goes to the index file and MbItems to the data file, the same split the
                    // fast path above reads back.
                    tdb.Root.SerializeToFile(binary_main_index_bin, CompressMbFile);
                    tdb.MbItems.SerializeToFile(binary_main_data_bin, CompressMbFile);
                }
            }
        }

        return loaded;
    }

    /// <summary>
    /// 把每个树和每个谐音树都序列化
    /// </summary>
    public void SearializeMb()
    {
        // Writes each table in MainDb and LeadDb as a pair of files named mb.<key>.index.bin and
        // mb.<key>.data.bin. It also records the prefix mb.<key> in MabiaoFileConfig so the static
        // loaders can find the pair. For example, key "main" gives mb.main.index.bin and
        // mb.main.data.bin. The config file is written last, after every pair.
        foreach (var key in MainDb.Keys)
        {
            var db = MainDb[key] as TrieTreeDb;
            var node = db.Root;
            var mbItems = db.MbItems;
            // 保存word码表,保证快速重新加载
            var bin_main_index_bin_name = "mb." + key + ".index.bin";
            var bin_main_index = Path.Combine(BASE_PATH, ActiveSchemeName, BINARY_MB_FOLDER, bin_main_index_bin_name);
            var bin_main_data_bin_name = "mb." + key + ".data.bin";
            var bin_main_data = Path.Combine(BASE_PATH, ActiveSchemeName, BINARY_MB_FOLDER, bin_main_data_bin_name);
            // An existing entry is left alone. A key registered earlier with a different prefix
            // therefore keeps that prefix, even though the files just written use mb.<key>.
            if (!MabiaoFileConfig.MainTreeFiles.ContainsKey(key))
            {
                MabiaoFileConfig.MainTreeFiles.Add(key, "mb." + key);
            }

            // Both files use the CompressMbFile flag that LoadMbBinFile and LoadMbBinFileSync pass
            // when reading them back.
            node.SerializeToFile(bin_main_index, CompressMbFile);
            mbItems.SerializeToFile(bin_main_data, CompressMbFile);
        }

        // Lead keys are uint codes turned into text. For example, key 7 becomes prefix mb.7 with
        // files mb.7.index.bin and mb.7.data.bin.
        foreach (var key in LeadDb.Keys)
        {
            var db = LeadDb[key] as TrieTreeDb;
            var node = db.Root;
            var mbItems = db.MbItems;
            // 保存word码表,保证快速重新加载
            var bin_lead_index_bin_name = "mb." + key + ".index.bin";
            var bin_lead_index = Path.Combine(BASE_PATH, ActiveSchemeName, BINARY_MB_FOLDER, bin_lead_index_bin_name);
            var bin_lead_data_bin_name = "mb." + key + ".data.bin";
            var bin_lead_data = Path.Combine(BASE_PATH, ActiveSchemeName, BINARY_MB_FOLDER, bin_lead_data_bin_name);

            if (!MabiaoFileConfig.LeadTreeFiles.ContainsKey(key))
            {
                MabiaoFileConfig.LeadTreeFiles.Add(key, "mb." + key.ToString());
            }

            node.SerializeToFile(bin_lead_index, CompressMbFile);
            mbItems.SerializeToFile(bin_lead_data, CompressMbFile);
        }

        // Written after both loops so that the stored MainTreeFiles and LeadTreeFiles include
        // every key added above.
        var bin_mb_file_config_path = Path.Combine(BASE_PATH, ActiveSchemeName, BINARY_MB_FOLDER, MB_FILE_CONFIG_BIN_NAME);
        this.MabiaoFileConfig.SerializeToFile(bin_mb_file_config_path, CompressMbFile);
    }

    /// <summary>
    /// Flattens the main and assist tables into plain lists so the single-word properties can load
    /// them without rebuilding tries. Each table is read with Search on an empty code, capped at
    /// its MaxCount. Assist items whose Type appears in AssistToMainTypes move to the main list.
    /// For example, with AssistToMainTypes = [2], an assist item of Type 2 ends up in
    /// mb.word.main.bin and all others in mb.word.assist.bin.
    /// </summary>
    static void SerializeSingleWord()
    {
        var mainDb = _instance.MainDb;
        List<MaBiaoItem> mains = [];
        if (mainDb.TryGetValue(MAIN_MB_NAME, out IMaBiaoDb mainMb))
        {
            mains = mainMb.Search("", mainMb.MaxCount, true).ToList();
        }
        if (mainDb.TryGetValue(ASSIST_MB_NAME, out IMaBiaoDb assistdb))
        {
            var assists = assistdb.Search("", assistdb.MaxCount, true).ToList();
            // With an empty AssistToMainTypes, no item moves and the assist list is written whole.
            if (_instance.AssistToMainTypes.Length > 0)
            {
                var temps = assists.Where(item => _instance.AssistToMainTypes.Contains(item.Type));
                // The spread creates a new list holding the original main items followed by the
                // moved assist items.
                mains = [.. mains.Concat(temps)];
                assists = assists.Where(item => !_instance.AssistToMainTypes.Contains(item.Type)).ToList();
            }
            _instance.SerializeObjToBinFile(ASSIST_WORD_BIN_NAME, assists);
            // The lists are cleared after writing so the large copies can be released once saved.
            assists.Clear();
            assists = null!;
        }

        // 保存主单字码表,保证快速重新加载
        if (mains != null)
        {
            // The main list is written only after the assist block, because that block may have
            // just added items to it.
            _instance.SerializeObjToBinFile(MAIN_WORD_BIN_NAME, mains);
            mains.Clear();
            mains = null!;
        }
    }

    /// <summary>
    /// 码表二进制文件名
    /// </summary>
    public const string MB_FILE_CONFIG_BIN_NAME = "mb.config.bin";

    /// <summary>
    /// 二进制文件夹名
    /// </summary>
    public const string BINARY_MB_FOLDER = "binary-mbs";

    /// <summary>
    /// 二进制联想词
    /// </summary>
    private const string BINARY_ASSOC_BIN_NAME = "binary.assoc.bin";


    /// <summary>
    /// 辅助二进制单字名
    /// </summary>
    private const string ASSIST_WORD_BIN_NAME = "mb.word.assist.bin";
    /// <summary>
    /// 主二进制单字名
    /// </summary>
    private const string MAIN_WORD_BIN_NAME = "mb.word.main.bin";

    /// <summary>
    /// 空前缀文件名
    /// </summary>
    private const string ASSOCMB_BIN_NAME = "mb.assoc.bin";

    /// <summary>
    /// 双汉词文件名,码表里设置@num
    /// </summary>
    private const string DUALMB_BIN_NAME = "mb.dual.bin";

    /// <summary>
    /// 历史上屏词文件名
    /// </summary>
    private const string HISTORYMB_BIN_NAME = "mb.history.bin";

    /// <summary>
    /// 固词
    /// </summary>
    private const string FIXMB_BIN_NAME = "mb.fix.bin";

    /// <summary>
    /// 二进制双汉词,码表里设置@num
    /// </summary>
    private const string BINARY_DUAL_BIN_NAME = "binary.dual.bin";

    /// <summary>
    /// 二进制主词索引
    /// </summary>
    private const string BINARY_MAIN_INDEX_BIN_NAME = "binary.main.index.bin";

    /// <summary>
    /// 二进制主词结果
    /// </summary>
    private const string BINARY_MAIN_DATA_BIN_NAME = "binary.main.data.bin";

    /// <summary>
    /// 动态词
    /// </summary>
    List<HistoryMbItem> _historyMb;

    /// <summary>
    /// 联想词
    /// </summary>
    List<AssocMbItem> _assocMb;

    /// <summary>
    /// 双汉词
    /// </summary>
    Dictionary<string, List<DualMbItem>> _dualMb;

    /// <summary>
    /// 固词
    /// </summary>
    List<FixMbItem> _fixmb;

    /// <summary>
    /// Flat single-word lists read lazily from mb.word.assist.bin and mb.word.main.bin, the files
    /// SerializeSingleWord writes.
    /// </summary>
    List<MaBiaoItem> _assistSingleWords;
    List<MaBiaoItem> _mainSingleWords;

    /// <summary>
    /// 联想词
    /// </summary>
    [JsonIgnore]
    public List<AssocMbItem> AssocMb
    {
        get
        {
            // This is a lazy load from mb.assoc.bin. If LoadBinaryAssoc or a text parse has
            // already filled _assocMb, this branch is skipped: the list is returned as is, and
            // RegexAssocMb is not rebuilt here.
            if (_assocMb == null)
            {
                _assocMb = LoadListFromFile<AssocMbItem>(ASSOCMB_BIN_NAME);
                if (_assocMb == null)
                {
                    _assocMb = [];
                }
                else
                {
                    // RegexAssocMb is reassigned only when the file yielded a list. The empty
                    // fallback above leaves it as it was.
                    RegexAssocMb = [];
                    for (int i = 0; i < _assocMb.Count; i++)
                    {
                        var item= _assocMb[i];
                        // Only prefixes wrapped as ^...$ are collected. For example, ^ab$
                        // qualifies, while ^ab or ab$ alone does not.
                        if (item.Prefix.StartsWith('^') && item.Prefix.EndsWith('$'))
                        {
                            RegexAssocMb.Add(item);
                        }
                    }
                }
            }

            return _assocMb;
        }
    }

    /// <summary>
    /// Assigned only by the AssocMb getter.
    /// </summary>
    public List<AssocMbItem> RegexAssocMb { get; private set; }
    /// <summary>
    /// Assigned only by the DualMb getter. It collects qualifying items from every key of the dual
    /// table into one flat list.
    /// </summary>
    public List<DualMbItem> RegexDualMb { get; private set; }

    /// <summary>
    /// 双汉词
    /// </summary>
    [JsonIgnore]
    public Dictionary<string, List<DualMbItem>> DualMb
    {
        get
        {
            // Same lazy pattern as AssocMb, reading mb.dual.bin. A key whose list is null is
            // skipped while collecting ^...$ prefixes.
            if (_dualMb == null)
            {
                _dualMb = LoadDualBinMabiao();
                if (_dualMb == null)
                {
                    _dualMb = [];
                }
                else
                {
                    RegexDualMb = [];
                    var keys=_dualMb.Keys;
                    foreach(var key in keys)
                    {
                        if (_dualMb[key]!=null)
                        {
                            foreach (var item in _dualMb[key])
                            {
                                if (item.Prefix.StartsWith('^') && item.Prefix.EndsWith('$'))
                                {
                                    RegexDualMb.Add(item);
                                }
                            }
                        }
                    }
                }
            }

            return _dualMb;
        }
    }

    /// <summary>
    /// Reads mb.dual.bin. LoadBinaryAssoc reads binary.dual.bin instead, so these are two separate
    /// files that both fill _dualMb.
    /// </summary>
    Dictionary<string, List<DualMbItem>> LoadDualBinMabiao()
    {
        return ClassExtensions.DeserializeFromFile
                <Dictionary<string, List<DualMbItem>>>
                (Path.Combine(BASE_PATH, ActiveSchemeName, BINARY_MB_FOLDER, DUALMB_BIN_NAME), CompressMbFile);
    }

    /// <summary>
    /// 历史上屏词
    /// </summary>
    [JsonIgnore]
    public List<HistoryMbItem> HistoryMb
    {
        get
        {
            // When the load yields null, history starts as an empty list. SerializeTempMb writes
            // it back to mb.history.bin.
            if (_historyMb == null)
            {
                _historyMb = LoadListFromFile<HistoryMbItem>(HISTORYMB_BIN_NAME);
                if (_historyMb == null)
                {
                    _historyMb = [];
                }
            }

            return _historyMb;
        }
    }

    /// <summary>
    /// 固词
    /// </summary>
    [JsonIgnore]
    public List<FixMbItem> FixMb
    {
        get
        {
            if (_fixmb == null)
            {
                // Same pattern as HistoryMb, backed by mb.fix.bin.
                _fixmb = LoadListFromFile<FixMbItem>(FIXMB_BIN_NAME);
                if (_fixmb == null)
                {
                    _fixmb = [];
                }
            }

            return _fixmb;
        }
    }
    [JsonIgnore]
    public List<MaBiaoItem> AssistSingleWords
    {
        get
        {
            // Unlike the lists above, there is no empty fallback. When the file yields null, this
            // property returns null, and the load is attempted again on the next access.
            if (_assistSingleWords == null)
            {
                _assistSingleWords = LoadListFromFile<MaBiaoItem>(ASSIST_WORD_BIN_NAME);
            }

            return _assistSingleWords;
        }
    }
    [JsonIgnore]
    public List<MaBiaoItem> MainSingleWords
    {
        get
        {
            if (_mainSingleWords == null)
            {
                // Same as AssistSingleWords, backed by mb.word.main.bin.
                _mainSingleWords = LoadListFromFile<MaBiaoItem>(MAIN_WORD_BIN_NAME);
            }

            return _mainSingleWords;
        }
    }

    /// <summary>
    /// Paired with SerializeObjToBinFile. Both resolve a bare file name inside the active scheme's
    /// binary folder and apply CompressMbFile, so any list written by one can be read by the other.
    /// </summary>
    List<T> LoadListFromFile<T>(string fileName) where T : class
    {
        return ClassExtensions.DeserializeListFromFile<T>(Path.Combine(BASE_PATH, ActiveSchemeName, BINARY_MB_FOLDER, fileName), CompressMbFile);
    }

    void SerializeObjToBinFile<T>(string fileName, List<T> items)
    {
        var file_path = Path.Combine(BASE_PATH, ActiveSchemeName, BINARY_MB_FOLDER, fileName);
        items.SerializeToFile(file_path, CompressMbFile);
    }

    /// <summary>
    /// Writes the four side tables to the files their lazy getters read: mb.history.bin,
    /// mb.dual.bin, mb.assoc.bin and mb.fix.bin. It works on the backing fields directly, so it
    /// never triggers those lazy loads itself.
    /// </summary>
    void SerializeTempMb()
    {
        SerializeObjToBinFile(HISTORYMB_BIN_NAME, _historyMb);
        var dual_path = Path.Combine(BASE_PATH, ActiveSchemeName, BINARY_MB_FOLDER, DUALMB_BIN_NAME);
        _dualMb.SerializeToFile(dual_path, CompressMbFile);
        SerializeObjToBinFile(ASSOCMB_BIN_NAME, _assocMb);
        SerializeObjToBinFile(FIXMB_BIN_NAME, _fixmb);
    }

    /// <summary>
    /// 设置实例
    /// </summary>
    /// <param name="instance"></param>
    public static void SetInstace(ConfigManager instance)
    {
        // The static loaders and SerializeSingleWord reach the configuration only through this
        // field.
        _instance = instance;
    }

    /// <summary>
    /// Synchronous counterpart of LoadMbBinFile. In work mode 1 it opens the SQLite files. In work
    /// mode 0 it rebuilds, on the calling thread, each trie listed in mb.config.bin. It never falls
    /// back to the text dictionaries and never saves single words. When the config file is absent,
    /// the tables stay as they are and only the editor reset and the intern-pool completion run.
    /// </summary>
    public static void LoadMbBinFileSync()
    {
        var fileConfig = LoadConfigBinFile();
        if (_instance.WorkMode == 1)
        {
            InitDbConnection(fileConfig);
            return;
        }
        if (_instance.WorkMode == 0)
        {
            if (fileConfig != null)
            {
                //试探性加载二进制码表
                //主词码表数据
                foreach (var mbName in fileConfig.MainTreeFiles.Keys)
                {
                    // MainTreeFiles maps a table name to a file prefix. For example, prefix
                    // mb.main gives mb.main.index.bin and mb.main.data.bin.
                    var prefixname = fileConfig.MainTreeFiles[mbName];
                    var bin_index_bin_name = prefixname + ".index.bin";
                    var bin_index_bin_path = Path.Combine(BASE_PATH, ActiveSchemeName, BINARY_MB_FOLDER, bin_index_bin_name);
                    var bin_data_bin_name = prefixname + ".data.bin";
                    var bin_data_bin_path = Path.Combine(BASE_PATH, ActiveSchemeName, BINARY_MB_FOLDER, bin_data_bin_name);

                    // A table whose file pair is incomplete is skipped without logging and stays
                    // absent from MainDb.
                    if (File.Exists(bin_index_bin_path) && File.Exists(bin_data_bin_path))
                    {
                        var node = ClassExtensions.DeserializeFromFile(bin_index_bin_path, _instance.CompressMbFile);
                        var mbdata = ClassExtensions.DeserializeListFromFile<MaBiaoItem>(bin_data_bin_path, _instance.CompressMbFile);
                        var db = new TrieTreeDb
                        {
                            Root = node,
                            MbItems = mbdata
                        };
                        db.Root?.TrimExcess();
                        // TryAdd leaves an entry already in MainDb untouched, so loading twice
                        // keeps the tables from the first load.
                        _instance.MainDb.TryAdd(mbName, db);
                    }
                }
                //谐音码表树数据
                foreach (var key in fileConfig.LeadTreeFiles.Keys)
                {
                    // LeadTreeFiles is keyed by the uint lead code, which becomes the LeadDb key
                    // for the rebuilt trie.
                    var prefixname = fileConfig.LeadTreeFiles[key];
                    var bin_index_bin_name = prefixname + ".index.bin";
                    var bin_index_bin_path = Path.Combine(BASE_PATH, ActiveSchemeName, BINARY_MB_FOLDER, bin_index_bin_name);
                    var bin_data_bin_name = prefixname + ".data.bin";
                    var bin_data_bin_path = Path.Combine(BASE_PATH, ActiveSchemeName, BINARY_MB_FOLDER, bin_data_bin_name);
                    var node = ClassExtensions.DeserializeFromFile(bin_index_bin_path, _instance.CompressMbFile);
                    var mbdata = ClassExtensions.DeserializeListFromFile<MaBiaoItem>(bin_data_bin_path, _instance.CompressMbFile);
                    if (File.Exists(bin_index_bin_path) && File.Exists(bin_data_bin_path))
                    {
                        var db = new TrieTreeDb
                        {
                            Root = node,
                            MbItems = mbdata
                        };
                        db.Root?.TrimExcess();
                        _instance.LeadDb.TryAdd(key, db);
                    }
                }
            }
            // Every loader in this class resets MbEditor and then marks the intern pool complete,
            // in that order, once the tables are in place.
            MbEditor.Current.LoadReset();
            ShardedInternPool.BuildCompleted();
        }
        return;
    }

    /// <summary>
    /// 加载码表二进制文件
    /// </summary>
    /// <param name="saveSingleWord">是否把单字保存一份,快速加载,当为True时,自动保存</param>
    public static void LoadMbBinFile(bool saveSingleWord = false)
    {
        // Uses the same work-mode split as LoadMbBinFileSync, but in work mode 0 the whole load
        // runs in a thread-pool task and this method returns immediately. Callers therefore cannot
        // assume MainDb is filled on return, and exceptions inside the task are not observed here.
        // After the binary pass, it can save single words, and it falls back to LoadMb when no
        // main-side table was loaded.
        var fileConfig = LoadConfigBinFile();
        if (_instance.WorkMode == 1)
        {
            InitDbConnection(fileConfig);
            return;
        }
        if (_instance.WorkMode == 0)
        {
            Task.Run(() =>
            {
                if (fileConfig != null)
                {
                    //试探性加载二进制码表
                    //主词码表数据
                    foreach (var mbName in fileConfig.MainTreeFiles.Keys)
                    {
                        var prefixname = fileConfig.MainTreeFiles[mbName];
                        var bin_index_bin_name = prefixname + ".index.bin";
                        var bin_index_bin_path = Path.Combine(BASE_PATH, ActiveSchemeName, BINARY_MB_FOLDER, bin_index_bin_name);
                        var bin_data_bin_name = prefixname + ".data.bin";
                        var bin_data_bin_path = Path.Combine(BASE_PATH, ActiveSchemeName, BINARY_MB_FOLDER, bin_data_bin_name);

                        if (File.Exists(bin_index_bin_path) && File.Exists(bin_data_bin_path))
                        {
                            var node = ClassExtensions.DeserializeFromFile(bin_index_bin_path, _instance.CompressMbFile);
                            var mbdata = ClassExtensions.DeserializeListFromFile<MaBiaoItem>(bin_data_bin_path, _instance.CompressMbFile);
                            var db = new TrieTreeDb
                            {
                                Root = node,
                                MbItems = mbdata
                            };
                            db.Root?.TrimExcess();
                            _instance.MainDb.TryAdd(mbName, db);
                        }
                    }
                    //谐音码表树数据
                    foreach (var key in fileConfig.LeadTreeFiles.Keys)
                    {
                        var prefixname = fileConfig.LeadTreeFiles[key];
                        var bin_index_bin_name = prefixname + ".index.bin";
                        var bin_index_bin_path = Path.Combine(BASE_PATH, ActiveSchemeName, BINARY_MB_FOLDER, bin_index_bin_name);
                        var bin_data_bin_name = prefixname + ".data.bin";
                        var bin_data_bin_path = Path.Combine(BASE_PATH, ActiveSchemeName, BINARY_MB_FOLDER, bin_data_bin_name);
                        var node = ClassExtensions.DeserializeFromFile(bin_index_bin_path, _instance.CompressMbFile);
                        var mbdata = ClassExtensions.DeserializeListFromFile<MaBiaoItem>(bin_data_bin_path, _instance.CompressMbFile);
                        if (File.Exists(bin_index_bin_path) && File.Exists(bin_data_bin_path))
                        {
                            var db = new TrieTreeDb
                            {
                                Root = node,
                                MbItems = mbdata
                            };
                            db.Root?.TrimExcess();
                            _instance.LeadDb.TryAdd(key, db);
                        }
                    }
                }
                //保存单字码表
                if (saveSingleWord)
                {
                    // Single words are saved only when at least one table loaded.
                    // SerializeSingleWord then picks the main and assist entries itself.
                    if (_instance.MainDb != null && _instance.MainDb.Count > 0)
                    {
                        SerializeSingleWord();
                    }
                }
                // An empty MainDb after the binary pass means no usable binary set was found.
                // LoadMb then parses the text files and regenerates the binary files in its own
                // background task. It is called with its default argument, so single words are not
                // saved on this path.
                if (_instance.MainDb?.Count == 0)
                {
                    _instance.LoadMb();
                }
                MbEditor.Current.LoadReset();
                ShardedInternPool.BuildCompleted();
            });

        }
    }

    /// <summary>
    /// Returns null when mb.config.bin is missing or fails to deserialize, and logs the failure
    /// rather than throwing. On success, it also replaces the instance's MabiaoFileConfig, which
    /// SearializeMb later extends and rewrites.
    /// </summary>
    static MabiaoFileConfig LoadConfigBinFile()
    {
        var bin_mb_folder = Path.Combine(BASE_PATH, ActiveSchemeName, BINARY_MB_FOLDER);
        MabiaoFileConfig? fileConfig = null;
        try
        {
            var bin_mb_file_config_path = Path.Combine(bin_mb_folder, MB_FILE_CONFIG_BIN_NAME);
            if (File.Exists(bin_mb_file_config_path))
            {
                fileConfig = bin_mb_file_config_path.DeserializeFromFile<MabiaoFileConfig>(_instance.CompressMbFile);
                _instance.MabiaoFileConfig = fileConfig;
            }
        }
        catch (Exception ex)
        {
            Logger?.Log("恢复config.bin失败," + ex.Message);
        }
        return fileConfig;
    }
    /// <summary>
    /// Work mode 1 path. It opens mb_0_0.db as the main table, mb_0_1.db as the assist table, and
    /// mb_1_&lt;code&gt;.db for each code in LeadKeys, each only if its file exists. OpenDb
    /// receives 0 for main and lead tables and 1 for assist, and lead tables are flagged with
    /// LeadMaBiao and their LeadCode. An exception stops the remaining opens and is logged.
    /// </summary>
    static void InitDbConnection(MabiaoFileConfig? fileConfig)
    {
        try
        {
            var basedb = Path.Combine(BASE_PATH, ActiveSchemeName, BINARY_MB_FOLDER, "mb_0_0.db");
            if (File.Exists(basedb))
            {
                var db = new SqliteDb();
                db.OpenDb(0);
                _instance.MainDb.TryAdd(MAIN_MB_NAME, db);
            }
            var assistdb = Path.Combine(BASE_PATH, ActiveSchemeName, BINARY_MB_FOLDER, "mb_0_1.db");
            if (File.Exists(assistdb))
            {
                var db = new SqliteDb();
                db.OpenDb(1);
                _instance.MainDb.TryAdd(ASSIST_MB_NAME, db);
            }

            // For example, lead code 3 opens mb_1_3.db and registers it in LeadDb under key 3.
            foreach (var item in fileConfig?.LeadKeys)
            {
                var leaddb = Path.Combine(BASE_PATH, ActiveSchemeName, BINARY_MB_FOLDER, "mb_1_" + item + ".db");
                if (File.Exists(leaddb))
                {
                    var db = new SqliteDb();
                    db.LeadCode = item;
                    db.LeadMaBiao = true;
                    db.OpenDb(0);
                    _instance.LeadDb.TryAdd(item, db);
                }
            }
        }
        catch (Exception ex)
        {
            Logger?.Log("初始化sqlitedb失败," + ex.Message);
        }


    }

    /// <summary>
    /// 查找资源库里的config.ini文件，获取码表文件路径
    /// </summary>
    /// <param name="forceLoad">是否强制加载码表</param>
    public static void ReadBasePath(bool forceLoad = true)
    {
        // Reads config.ini from the app package as key=value lines, skipping blank lines and lines
        // starting with '#'; only pz_path is used. For example, pz_path=mb sets BASE_PATH to the
        // app's external files directory for "mb" and CONFIG_FILE_PATH to that path plus /ime.ini.
        // Any failure is swallowed, and BASE_PATH keeps its previous value.
        try
        {
            // The asynchronous package-file open is waited on synchronously through Result.
            using (var stream = FileSystem.OpenAppPackageFileAsync("config.ini").Result)
            {
                using (var sr = new StreamReader(stream))
                {
                    while (!sr.EndOfStream)
                    {
                        var line = sr.ReadLine()!;
                        if (!string.IsNullOrEmpty(line))
                        {
                            if (line.StartsWith('#'))
                                continue;
                            // The line is split on every '=', so a value that itself contains '='
                            // keeps only its first segment in vals[1].
                            var vals = line.Split('=');
                            if (vals[0] == "pz_path")
                            {
                                BASE_PATH = Android.App.Application.Context.GetExternalFilesDir(vals[1])!.AbsolutePath;
                                CONFIG_FILE_PATH = BASE_PATH + "/ime.ini";
                            }
                        }
                    }
                }
            }
           
        }
        catch (Exception ex)
        {

        }

        // The base config loads only when the resolved folder exists and forceLoad is true.
        if (Directory.Exists(BASE_PATH) & forceLoad)
        {
            LoadBaseConfig();
        }
    }

    /// <summary>
    /// 加载脚本
    /// </summary>
    void LoadScripts()
    {
        // Builds script hooks from the scheme's scripts folder. The marked sections of every .jsx
        // file are merged into four hook functions. The .js files are run whole in a Jint engine,
        // then the generated hooks are run, and the engine is wrapped in JsEngine. For example, a
        // .jsx file containing a #beforecut line followed by a statement adds that statement to
        // BeforeCut, ahead of its closing return true.
        try
        {
            var scriptPath = Path.Combine(BASE_PATH, ActiveSchemeName, "scripts");
            // 用于存储每个部分的 StringBuilder 实例
            if (Directory.Exists(scriptPath))
            {
                // Only .jsx files carry marked hook sections. The .js files are executed whole
                // further down.
                var fileNames = Directory.GetFiles(scriptPath, "*.jsx");
                if (fileNames.Length > 0)
                {
                    var builder_beforequery = new StringBuilder();
                    var builder_afterquery = new StringBuilder();
                    var builder_before_cut = new StringBuilder();
                    var builder_after_cut = new StringBuilder();
                    foreach (var file in fileNames)
                    {
                        var query_lines = File.ReadAllLines(file);

                        // The marker state is reset for each file, so a section never carries over
                        // into the next file. Sections with the same marker in different files are
                        // appended to one shared builder, in file order.
                        bool istokened = false;
                        StringBuilder builder = null!;
                        for (int i = 0; i < query_lines.Length; i++)
                        {
                            var line = query_lines[i];
                            if (VALIDTOKENS.Contains(line))
                            {
                                istokened = true;
                                switch (line)
                                {
                                    case "#beforequery":
                                        builder = builder_beforequery;
                                        break;
                                    case "#afterquery":
                                        builder = builder_afterquery;
                                        break;
                                    case "#beforecut":
                                        builder = builder_before_cut;
                                        break;
                                    case "#aftercut":
                                        builder = builder_after_cut;
                                        break;
                                    default:
                                        break;
                                }
                                continue;
                            }
                            // Lines before the first recognised marker are dropped, because
                            // builder is still null at that point.
                            if (istokened && builder != null)
                            {
                                builder.AppendLine(line);
                            }

                        }
                    }
                    // The generated script assigns four functions. BeforeQuery ends with return
                    // text and BeforeCut with return true, so a section that does not return falls
                    // through to those defaults. AfterQuery and AfterCut have no default return.
                    var funcstr = @$"    BeforeQuery = (text, instance) =>
    {{
{builder_beforequery}
        return text;
    }}
    AfterQuery = (text, instance) =>
    {{
{builder_afterquery}
    }}
    BeforeCut = (text, instance) =>
    {{
{builder_before_cut}
    return true;
    }}
    AfterCut = (text, instance) =>
    {{
{builder_after_cut}
    }}
";
                    // AllowClr exposes the executing assembly to scripts, MaBiaoItem is registered
                    // as a type, and httpGet, httpPost, httpPostJson and log are host functions.
                    // httpPostJson is httpPost with a JSON content type header.
                    var engine = new Jint.Engine(cfg =>
                    {
                        cfg.AllowClr(System.Reflection.Assembly.GetExecutingAssembly());
                    })
                    .SetValue("MaBiaoItem", typeof(MaBiaoItem))
                    .SetValue("httpGet", new Func<string, string, string>((url, encoding) =>
                    {
                        return WebRequestUtils.Get(url, encoding);
                    }))
                     .SetValue("httpPost", new Func<string, string, string, string>((url, data, encoding) =>
                     {
                         return WebRequestUtils.Post(url, data, encoding);
                     }))
                     .SetValue("httpPostJson", new Func<string, string, string, string>((url, data, encoding) =>
                     {
                         return WebRequestUtils.Post(url, data, encoding, new() { { "contenttype", "application/json" } });
                     }))
                       .SetValue("log", new Action<object>((o) =>
                       {
                           Console.WriteLine(o.ToString());
                       }));
                    // Plain .js files run before the generated hooks, so the hook bodies can call
                    // helpers those files define.
                    var jsFileNames = Directory.GetFiles(scriptPath, "*.js");
                    foreach (var file in jsFileNames)
                    {
                        var text = File.ReadAllText(file);
                        engine.Execute(text);
                    }
                    engine.Execute(funcstr);
                    Engine = new JsEngine(engine);
                }
                else
                {
                    // Engine is cleared when the folder has no .jsx file, and also below when the
                    // folder is missing, so hooks from an earlier load do not linger.
                    Engine = null!;
                }
            }
            else
            {
                Engine = null!;
            }
            Logger?.Log("加载脚本完成...");
        }
        catch (Exception ex)
        {
            // On an exception, Engine keeps whatever value it had before this call, because it is
            // assigned only after every script has executed.
            Logger?.Log("加载脚本异常!", ex);
        }


    }

    /// <summary>
    /// 删除码表数据库文件
    /// </summary>
    void RemoveSqliteDbFiles()
    {
        // Closes every registered table before deleting all .db files in the scheme's binary
        // folder. A file that fails to delete is skipped and the rest are still attempted. The
        // closed tables remain registered in MainDb and LeadDb.
        foreach (var db in MainDb?.Values ?? [])
        {
            (db as SqliteDb)!.CloseConntection();
        }
        foreach (var db in LeadDb?.Values ?? [])
        {
            (db as SqliteDb)!.CloseConntection();
        }
        var paths = Directory.GetFiles(Path.Combine(BASE_PATH, ActiveSchemeName, BINARY_MB_FOLDER), "*.db");
        foreach (var path in paths)
        {
            if (File.Exists(path))
            {
                try
                {
                    File.Delete(path);
                }
                catch (Exception ex)
                {
                }

            }
        }
    }

    /// <summary>
    /// 加载文本码表
    /// </summary>
    /// <param name="saveSingleWord">是否保存单字码表</param>
    void LoadMb(bool saveSingleWord = false)
    {
        // Re-entrancy guard: a call made while the flag is set only logs and returns. The flag is
        // cleared at the end of the background serialization task, so a new parse is refused until
        // the binary files have been written.
        if (this._mbLoading)
        {
            Logger?.Log("码表正在加载中...");
            return;
        }
        // ReBuild and the BuildCompleted call below bracket the text parse.
        ShardedInternPool.ReBuild();
        this._mbLoading = true;
        // The list of text dictionaries is read first only when it is empty. A null list skips
        // this step, because null?.Count == 0 evaluates to false.
        if (MainMbFiles?.Count == 0)
        {
            LoadMbFile();
        }
        LoadDict(false);

        MbEditor.Current.LoadReset();
        ShardedInternPool.BuildCompleted();
        // In work mode 1 the lead .db files keep the keys they were loaded under, so their list is
        // written now, before LoadConfig applies [lead_map] to LeadKeys.
        if (WorkMode != 0)
        {
            var mb_config_path = Path.Combine(BASE_PATH, ActiveSchemeName, BINARY_MB_FOLDER,
               MB_FILE_CONFIG_BIN_NAME);
            this.MabiaoFileConfig.SerializeToFile(mb_config_path, CompressMbFile);
        }
        // Serialization runs in a background task, so the tables are usable as soon as LoadDict
        // returns. Work mode 0 also writes the trie files, while other modes write only the side
        // tables and, on request, the single-word lists.
        Task.Run(() =>
        {
            if (WorkMode == 0)
            {
                SearializeMb();
                SerializeTempMb();
                if (saveSingleWord)
                {
                    SerializeSingleWord();
                }
            }
            else
            {
                SerializeTempMb();
                if (saveSingleWord)
                {
                    SerializeSingleWord();
                }
            }
            this._mbLoading = false;
            Logger?.Log("bin文件生成完成.");
        });
    }

    /// <summary>
    /// 全局锁对象，用于线程同步
    /// </summary>
    private static object _lockObject = new();

    /// <summary>
    /// 主码表
    /// </summary>
    [JsonIgnore]
    public ConcurrentDictionary<string, IMaBiaoDb> MainDb { get; set; }

    /// <summary>
    /// 谐音码表
    /// </summary>
    [JsonIgnore]
    public ConcurrentDictionary<uint, IMaBiaoDb> LeadDb { get; set; }

    /// <summary>
    /// 是否正在编译码表
    /// </summary>
    bool _mbLoading = false;

    /// <summary>
    /// 空码表项,用于异常处理
    /// </summary>
    private static MaBiaoItem _emptyMbItem = new();

    /// <summary>
    /// Set by LoadScripts, and null when no hook scripts were found.
    /// </summary>
    public IEngine Engine { get; set; }

    /// <summary>
    /// 导引符
    /// </summary>
    public const string LeadKeyChar = "'";

    /// <summary>
    /// 全能键
    /// </summary>
    public const string OmniKeyChar = "`";

    /// <summary>
    /// 数字串常量，包含0-9十个数字
    /// </summary>
    public const string NumberList = "1234567890";

    /// <summary>
    /// 金钱数字串常量，包含0-9和小数点
    /// </summary>
    public const string MoneyNumList = "1234567890.";

    /// <summary>
    /// 计算数字串常量，包含0-9、小数点和基本运算符
    /// </summary>
    public const string CalcList = "1234567890.+-*/";

    /// <summary>
    /// 包含数字的英文符号列表
    /// </summary>
    public const string EnSymbolListWithNum = "1234567890,;:.\'<>\"[]|\\/?{}!@#$%^&*()+=-`~_";

    /// <summary>
    /// 英文字符串常量，包含26个小写字母
    /// </summary>
    public const string EnCharList = "abcdefghijklmnopqrstuvwxyz";

    /// <summary>
    /// 英文字符串常量，包含26个小写字母和常用符号
    /// </summary>
    public const string EnList = "abcdefghijklmnopqrstuvwxyz1234567890,;:.\'<>\"[]|\\/?{}!@#$%^&*()+=-`~_";

    /// <summary>
    /// 纯英文符号列表
    /// </summary>
    public const string EnSymbolList = ",;.\'\"[]|\\/?{}!@#$%^&*()+=-`~_";

    /// <summary>
    /// 符号列表常量，包含常用汉字符号、数字和英文符号
    /// </summary>
    public const string SymbolListWithNum = " 1234567890,;.\'\"[]|\\/?{}!@#$%^&*()+=-`~_；：‘’“”《》【】，。、？！￥（）——-……";

    /// <summary>
    /// 主码表名
    /// </summary>
    public const string MAIN_MB_NAME = "main";

    /// <summary>
    /// 单字码表名
    /// </summary>
    public const string ASSIST_MB_NAME = "assist";

    /// <summary>
    /// 双汉名
    /// </summary>
    public const string DEFAULT_DUAL_NAME = "default";

    #region 单例属性

    /// <summary>
    /// Assigned by SetInstace and used by the static loaders and SerializeSingleWord.
    /// </summary>
    private static ConfigManager _instance;

    #endregion

    #region 属性

    #region 静态属性

    /// <summary>
    /// Ten selection keys in on-screen order, 1 through 9 followed by 0.
    /// </summary>
    public static readonly List<string> PageKeys = ["1", "2", "3", "4", "5", "6", "7", "8", "9", "0"];

    /// <summary>
    /// 半角字符列表
    /// </summary>
    public const string BanJiaoList = " +-*/,.#&$'<>%_`^{}()[]:~|abcdefghijklmnopqrstuvwxyz1234567890ABCDEFGHIJKLMNOPQRSTUVWXYZ@\\";

    /// <summary>
    /// 全角字符列表
    /// </summary>
    public const string QuanJiaoList = "　＋－＊／，．＃＆＄＇＜＞％＿｀＾｛｝（）［］：～｜ａｂｃｄｅｆｇｈｉｊｋｌｍｎｏｐｑｒｓｔｕｖｗｘｙｚ１２３４５６７８９０ＡＢＣＤＥＦＧＨＩＪＫＬＭＮＯＰＱＲＳＴＵＶＷＸＹＺ＠＼";

    /// <summary>
    /// 中文符号列表
    /// </summary>
    public const string CnSymbolList = "；：，。？、《》！￥……（）——-【】{}|‘’“”@#%&*-=+1234567890·~";

    /// <summary>
    /// Maps an opening symbol to its closing partner, for example ( to ) and 《 to 》.
    /// </summary>
    public static readonly Dictionary<string, string> PAIR_SYMBOL = new() {
        {"{", "}"},
        {"(", ")"},
        {"[", "]"},
        {"<",">"},
        {"《","》"},
        {"“","\""},
        {"'","'"},
        {"【", "】"},
    };
    #endregion
    #region 配置属性

    /// <summary>
    /// 基础路径
    /// </summary>
    public static string BASE_PATH;
    /// <summary>
    /// Set by ReadBasePath to BASE_PATH followed by /ime.ini.
    /// </summary>
    public static string CONFIG_FILE_PATH;

    /// <summary>
    /// 当前激活的方案
    /// </summary>
    private static string activeSchemeIndex;

    /// <summary>
    /// 数据库加载时间
    /// </summary>
    static DateTime _dbLoadedTime;

    /// <summary>
    /// 配置文件加载时间
    /// </summary>
    static DateTime _configLoadedTime;

    #endregion

    #region 映射

    /// <summary>
    /// 中文符号到英文符号的映射
    /// </summary>
    public static readonly Dictionary<string, string> CN_EN_MAP = new()
    {
        {"，", "," },
        {"。", "." },
        {"【", "[" },
        {"】", "]" },
        {"“", "\""},
        {"”", "\""},
        {"‘", "\'"},
        {"’", "\'"},
        {"；", ";"},
        {"：", ":"},
        {"/", "、"},
        {"「","["},
        {"」","]"},
        {"？", "?" },
        {"！", "!" },
        {"（", "(" },
        {"）", ")" },
        {"￥", "$" },
        {"……", "^" },
        {"《", "<" },
        {"》", ">" },
        {"、", "\\" },
        {"~", "`" },
        {"·", "~" },
    };

    /// <summary>
    /// 英文转中文
    /// </summary>
    public static Dictionary<string, string> EN_CN_MAP = new();

    /// <summary>
    /// ASCII转拼音映射
    /// </summary>
    public static readonly Dictionary<string, int> ASCII_MAP = new()
    {
        {"bang",1},
        {"jiao",2},
        {"jia",3},
        {"jian",4},
        {"jin",5},
        {"jing",6},
        {"jiu",7},
        {"jie",8},
        {"suan",9},
        {"ni",0},
    };

    /// <summary>
    /// 小键盘拼音映射
    /// </summary>
    public static readonly Dictionary<string, int> FCITX_MAP = new()
    {
        {"b",1},
        {"c",2},
        {"d",3},
        {"e",4},
        {"f",5},
        {"g",6},
        {"h",7},
        {"i",8},
        {"j",9},
        {"k",0},
    };

    /// <summary>
    /// 按键映射字典
    /// </summary>
    public static readonly Dictionary<uint, string> KeyMap = new()
    {
        { 62, "SPACE" },         // 空格键
        { 67, "DELETE" },        // 退格键
        { 66, "ENTER" },         // 回车键
        { 160, "^" },             // ^ 或 ! (!是穿透字符)
        { 29, "a" },             // 字母 a
        { 30, "b" },             // 字母 b
        { 31, "c" },             // 字母 c
        { 32, "d" },             // 字母 d
        { 33, "e" },             // 字母 e
        { 34, "f" },             // 字母 f
        { 35, "g" },             // 字母 g
        { 36, "h" },             // 字母 h
        { 37, "i" },             // 字母 i
        { 38, "j" },             // 字母 j
        { 39, "k" },             // 字母 k
        { 40, "l" },             // 字母 l
        { 41, "m" },             // 字母 m
        { 42, "n" },             // 字母 n
        { 43, "o" },             // 字母 o
        { 44, "p" },             // 字母 p
        { 45, "q" },             // 字母 q
        { 46, "r" },             // 字母 r
        { 47, "s" },             // 字母 s
        { 48, "t" },             // 字母 t
        { 49, "u" },             // 字母 u
        { 50, "v" },             // 字母 v
        { 51, "w" },             // 字母 w
        { 52, "x" },             // 字母 x
        { 53, "y" },             // 字母 y
        { 54, "z" },             // 字母 z

        { 7, "0" },              // 数字 0
        { 8, "1" },              // 数字 1
        { 9, "2" },              // 数字 2
        { 10, "3" },             // 数字 3
        { 11, "4" },             // 数字 4
        { 12, "5" },             // 数字 5
        { 13, "6" },             // 数字 6
        { 14, "7" },             // 数字 7
        { 15, "8" },             // 数字 8
        { 16, "9" },             // 数字 9
    };
    #endregion

    #endregion
}
