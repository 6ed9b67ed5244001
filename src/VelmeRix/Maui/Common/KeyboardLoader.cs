/*
 * Builds the input method's on-screen keyboard layouts from skin archives and INI definitions, and
 * keeps the shared color, image and archive caches that those layouts draw from. LoadKeyboards is
 * the entry point. It first reads an optional color-scheme archive: its INI, named colors,
 * animation frames, preview images and script. It then loads the skin INI, builds template keys
 * and status keys through CreateCustomKey, and for each scheme layout clones a template keyboard,
 * applies settings with LoadCopyKeyBoard and places the keys in rows. All state is held in static
 * fields, and IniTools holds one INI at a time, so order matters: color tables are filled before
 * keys are created, and SetBaseValue at the end switches IniTools to the config file. Bitmaps come
 * from LoadBitmapFromFile, which keeps opened archives and extracted image bytes between calls.
 */
using System.Collections.Generic;
using Android.Graphics;
using Android.Content;
using Android.Content.Res;
using VelmeRix.Core.Management;
using SharpCompress.Archives;
using SharpCompress.Archives.Zip;
using SharpCompress.Readers;
using System.IO;
using System;
using System.Linq;
using Path = System.IO.Path;

namespace VelmeRix.Maui.Common;

/// <summary>
/// Every member is static, so all callers share one set of loaded keyboards, color tables and
/// caches.
/// </summary>
internal class KeyboardLoader
{
    /// <summary>
    /// Filled by LoadKeyboards with one keyboard per entry of the scheme section, in the order
    /// IniTools returns those entries. Each load that passes the early-return check replaces it
    /// with a new list.
    /// </summary>
    public static List<CustomKeyboard> Keyboards { get; set; }
    /// <summary>
    /// Values from the type section, each stored one lower than written, so type 3 is kept as 2;
    /// entries that read as the -1 default are dropped.
    /// </summary>
    public static List<int> KeyboardTypes { get; set; }
    /// <summary>
    /// Keys from status_ sections, sorted by section name. The same instances are positioned for,
    /// and appended to, every keyboard that has a status window, so their X and Y end up holding
    /// the values computed for the last such keyboard.
    /// </summary>
    public static List<CustomKey> StatusKeys { get; set; }
    /// <summary>
    /// Name of the last skin that finished loading; LoadKeyboards returns at once when asked for
    /// this name again without forceLoad.
    /// </summary>
    private static string _preFile;
    /// <summary>
    /// Skin file being loaded. LoadBitmapFromFile derives the skin archive name from it, so it must
    /// be set before any skin bitmap is read.
    /// </summary>
    private static string _currentFile;
    /// <summary>
    /// Named color table. The key is a name from a color section and the value is the parsed array,
    /// normally a normal color and a second-state color, since other code reads index 1. The color
    /// scheme and the skin both write into it.
    /// </summary>
    private static Dictionary<string, Color[]> _colors;
    /// <summary>
    /// Image arrays for color entries whose value lists file names; each index lines up with the
    /// color array built from the same entry.
    /// </summary>
    private static Dictionary<string, Bitmap[]> _colorImages;
    /// <summary>
    /// Per-key overrides from the textcolor and smallcolor sections. Each is keyed by a selector
    /// that CreateCustomKey matches: the full section name, prefix_label or prefix_code.
    /// </summary>
    private static Dictionary<string, Color[]> _textColors, _smallTextColor;
    private static Dictionary<string, Color[]> _borderColors;
    /// <summary>
    /// Background colors and images from the backcolor section; icon and image keys also search the
    /// image table by name.
    /// </summary>
    private static Dictionary<string, Color[]> _backColors;
    private static Dictionary<string, Bitmap[]> _backColorImages;
    /// <summary>
    /// Pressed text colors from the textclickcolor section, keyed by the same selectors as the text
    /// colors.
    /// </summary>
    private static Dictionary<string, Color[]> _clickTextColor;
    /// <summary>
    /// Pressed background colors from the clickcolor section; the matching images are kept in
    /// _clickColorImages.
    /// </summary>
    private static Dictionary<string, Color[]> _clickColors;
    private static Dictionary<string, Bitmap[]> _clickColorImages;
    /// <summary>
    /// Opened archives keyed by file name without extension. LoadKeyboards never resets this table,
    /// so an archive opened once is reused across skin loads until ResetState clears it.
    /// </summary>
    private static Dictionary<string, IArchive> _archives = new Dictionary<string, IArchive>();
    /// <summary>
    /// Template keys from key_ sections, keyed by the part after key_; another section copies one
    /// by naming it in its key value.
    /// </summary>
    private static Dictionary<string, CustomKey> _keys;
    /// <summary>
    /// Context from the latest LoadKeyboards call. Dpi2px and Sp2px read display metrics through
    /// it, so a load must have run before they are used.
    /// </summary>
    private static Context _context;
    /// <summary>
    /// Extracted image bytes keyed only by file name, not by archive. Two archives holding files
    /// with the same name therefore share the bytes read first, until the cache is cleared.
    /// </summary>
    private static Dictionary<string, Byte[]> _imageFiles = new Dictionary<string, Byte[]>();
    /// <summary>
    /// Display size in pixels captured at each load. Percentage heights and gaps use _windowHeight;
    /// landscape widths and full-width keyboards use _windowWidth.
    /// </summary>
    private static int _windowHeight, _windowWidth;

    /// <summary>
    /// Log tag for the progress markers written during LoadKeyboards.
    /// </summary>
    public const string TAG = "VelmeRix";
    /// <summary>配色方案中的01.webp文件数据</summary>
    public static byte[] WebpFile { get; private set; }
    /// <summary>配色方案中的01n.webp文件数据（夜间模式）</summary>
    public static byte[] NightWebpFile { get; private set; }

    /// <summary>
    /// Loads the skin named keyboardFileName and rebuilds Keyboards, KeyboardTypes and StatusKeys.
    /// The name is either a loose .ini under skins, read directly, or a name whose .xpa archive
    /// holds the INI. It returns without doing anything when the same file is already loaded and
    /// forceLoad is false. It also returns, after the tables have already been emptied, when
    /// neither the INI nor the archive exists.
    /// </summary>
    public static void LoadKeyboards(Context context, string keyboardFileName, bool forceLoad = false)
    {
        // Only the exact file name is compared, so a rotation or a display change is picked up
        // only when forceLoad is true.
        if (_preFile == keyboardFileName && !forceLoad)
            return;
        _currentFile = keyboardFileName;
        // These are the pixel sizes at load time. All later layout math uses them rather than live
        // values.
        _windowHeight = context.Resources.DisplayMetrics.HeightPixels;
        _windowWidth = context.Resources.DisplayMetrics.WidthPixels;
        _context = context;
        // Each table is replaced with a new object rather than cleared, so a list obtained from an
        // earlier load keeps its old contents.
        Keyboards = [];
        _colors = new Dictionary<string, Color[]>();
        _smallTextColor = new Dictionary<string, Color[]>();
        _textColors = new Dictionary<string, Color[]>();
        _borderColors = [];
        _backColors = new Dictionary<string, Color[]>();
        _colorImages = new Dictionary<string, Bitmap[]>();
        _backColorImages = new Dictionary<string, Bitmap[]>();
        _clickColors = new Dictionary<string, Color[]>();
        _clickColorImages = new Dictionary<string, Bitmap[]>();
        _clickTextColor = new Dictionary<string, Color[]>();
        _keys = new Dictionary<string, CustomKey>();
        KeyboardTypes = [];

        // Orientation is read once. The landscape scaling of status and row keys, and the
        // landscape branch near the end, all use this value.
        var ori = _context.Resources.Configuration.Orientation;
        // For example, skin.ini gives skin.xpa, the archive tried when no loose INI with that name
        // exists.
        string ime_xpa_file_name = Path.GetFileNameWithoutExtension(keyboardFileName) + ".xpa";
        // Log.Error is used only to mark progress; markers 1 to 4 show how far a load got.
        Android.Util.Log.Error(TAG, "LoadKeyboards-1");
        //
        //判断是否激活了配色方案
        //
        var scheme_xpa_file_name = Path.Combine(ConfigManager.BASE_PATH, "skins", ConfigManager.ActiveColorScheme);
        // The active color scheme is a file under skins named by ActiveColorScheme. When it is
        // absent, the skin's own colors and images are used, and WebpFile, NightWebpFile and
        // AnmationScript keep whatever an earlier load set.
        if (File.Exists(scheme_xpa_file_name))
        {
            //找到了配色包方案
            var options = new ReaderOptions();
            // Entry names are decoded with Encoding.Default, which is UTF-8 on current .NET.
            options.ArchiveEncoding.Default = System.Text.Encoding.Default;
            using ZipArchive scheme_archive = ZipArchive.Open(scheme_xpa_file_name, options);
            // Only the first .ini entry in archive order is loaded. IniTools then holds the scheme
            // INI, which ReadColorDefine reads next.
            foreach (var entry in scheme_archive.Entries)
            {
                var ext = System.IO.Path.GetExtension(entry.Key);
                if (ext == ".ini")
                {
                    // The entry is copied fully into memory, and the stream is disposed right
                    // after, so InitFromStream must consume it during the call.
                    MemoryStream ms = new();
                    entry.WriteTo(ms);
                    IniTools.InitFromStream(ms);
                    ms.Dispose();
                    break;
                }
            }

            //读取所有颜色定义
            ReadColorDefine();

            // This must run while the scheme is active, because frames are read from the
            // color-scheme archive. ReadColorDefine, just before it, fills _colors and the image
            // tables from the scheme INI before the skin INI replaces it.
            LoadAnmationFiles();

            // Both are cleared first, so a scheme without preview images reports null instead of
            // the previous scheme's data.
            WebpFile = null; NightWebpFile = null;
            // This search and the two after it match the file name alone, ignoring folders inside
            // the archive, and keep the first match.
            foreach (var entry in scheme_archive.Entries)
            {
                if (System.IO.Path.GetFileName(entry.Key) == "01.webp")
                {
                    MemoryStream ms = new();
                    entry.WriteTo(ms);
                    WebpFile = ms.ToArray();
                    ms.Dispose();
                    break;
                }
            }

            foreach (var entry in scheme_archive.Entries)
            {
                if (System.IO.Path.GetFileName(entry.Key) == "01n.webp")
                {
                    MemoryStream ms = new();
                    entry.WriteTo(ms);
                    NightWebpFile = ms.ToArray();
                    ms.Dispose();
                    break;
                }
            }

            // The script is decoded as UTF-8 and stays empty when the archive has no 01.jsx.
            AnmationScript = string.Empty;
            foreach (var entry in scheme_archive.Entries)
            {
                if (System.IO.Path.GetFileName(entry.Key) == "01.jsx")
                {
                    MemoryStream ms = new();
                    entry.WriteTo(ms);
                    AnmationScript = System.Text.Encoding.UTF8.GetString(ms.ToArray());
                    ms.Dispose();
                    break;
                }
            }
        }

        Android.Util.Log.Error(TAG, "LoadKeyboards-2");
        var xpa_file_name = System.IO.Path.Combine(ConfigManager.BASE_PATH, "skins", ime_xpa_file_name);
        // There are two sources for the skin INI: a loose .ini under skins when keyboardFileName
        // has that extension, otherwise the .xpa with the same base name. The image cache is
        // emptied after the scheme images were read, so skin images requested under the same file
        // name come from the skin archive, not from scheme bytes.
        var ime_xpa_sig_file_name = System.IO.Path.Combine(ConfigManager.BASE_PATH, "skins", keyboardFileName);
        //清除图片缓存
        _imageFiles.Clear();
        //如果存在keyboard目录，那么就从其中读取ini文件
        if (File.Exists(ime_xpa_sig_file_name) && System.IO.Path.GetExtension(keyboardFileName) == ".ini")
        {
            // IniTools now holds the skin INI. Everything from here on reads it, until
            // SetBaseValue switches IniTools to the config file.
            IniTools.Init(ime_xpa_sig_file_name);
        }
        else if (File.Exists(xpa_file_name))
        {
            // The same single-INI rule applies as for the scheme: the first .ini entry in the
            // archive wins.
            var options = new ReaderOptions();
            options.ArchiveEncoding.Default = System.Text.Encoding.Default;
            using ZipArchive skin_archive = ZipArchive.Open(xpa_file_name, options);

            foreach (var entry in skin_archive.Entries)
            {
                var ext = System.IO.Path.GetExtension(entry.Key);
                if (ext == ".ini")
                {
                    MemoryStream ms = new();
                    entry.WriteTo(ms);
                    IniTools.InitFromStream(ms);
                    ms.Dispose();
                    break;
                }
            }
        }
        else
            return;
        Android.Util.Log.Error(TAG, "LoadKeyboards-3");
        //读取键盘类型
        var type_section = IniTools.ReadKeys("type", true);

        // ContainsValue skips keys without a value. A value of 3 is stored as 2, and a value that
        // reads as the -1 default is dropped.
        foreach (var item in type_section)
        {
            if (IniTools.ContainsValue("type", item))
            {
                var type = IniTools.ReadValue<int>("type", item, -1);
                if (type != -1)
                    KeyboardTypes.Add(type - 1);
            }
        }
        //
        //读取所有颜色定义
        //
        var color_section = IniTools.ReadKeys("color");
        // The skin's own color section is merged over what the scheme put into _colors. A value
        // that names an existing color aliases it and overwrites the entry. A literal is added
        // with TryAdd, so it never replaces a name the scheme already defined. Aliases only see
        // names defined before them, either by the scheme or earlier in this section.
        if (color_section != null)
        {
            foreach (var item in color_section)
            {
                var color = IniTools.ReadValue("color", item);
                if (_colors.ContainsKey(color))
                {
                    if (!_colors.TryAdd(item, _colors[color]))
                        _colors[item] = _colors[color];
                }
                else
                {
                    var colors = color.RgbStringToColors();
                    _colors.TryAdd(item, colors);
                }
            }
        }

        // Template keyboard built from the keyboard section; each layout below starts as a clone
        // of it.
        var copyedKeyboard = new CustomKeyboard();
        // Reads the keyboard section onto the template, so its width, default key size, gaps and
        // colors exist before any key template is built from it.
        LoadCopyKeyBoard(context, "keyboard", copyedKeyboard);
        // Emptied after the settings are read, so the template itself carries no keys.
        copyedKeyboard.Keys = [];
        //先读取模板键盘的按钮定义
        var sections = IniTools.ReadSections();
        // Key templates are built before status keys and row keys, because both can copy them
        // through a key value. They are created in section order, so a template can copy only a
        // template created before it.
        if (sections != null)
        {
            foreach (var item in sections)
            {
                if (item.StartsWith("key_"))
                {
                    // Templates are created against the keyboard template, so their inherited
                    // defaults come from the keyboard section; key_space is stored under space.
                    var key = CreateCustomKey(item, copyedKeyboard);
                    var section = item[4..];
                    _keys.Add(section, key);
                }
            }
        }

        // Rebuilt on each load, so status keys never carry over from one skin to the next.
        StatusKeys = [];
        if (sections != null)
        {
            // Sorted by section name in default string order, so status_10 comes before status_2;
            // this order decides how status keys flow from left to right.
            foreach (var item in sections.OrderBy(item => item))
            {
                if (item.StartsWith("status_"))
                {
                    // Passing true makes this key's icons load from the color-scheme archive
                    // instead of the skin archive.
                    var key = CreateCustomKey(item, copyedKeyboard, true);
                    if (ori == Orientation.Landscape)//横屏模式
                    {
                        // The landscape scale is applied on top of the KeyboardHeightScale factor
                        // that CreateCustomKey has already applied.
                        key.Height *= ConfigManager.Current.LandscapeHeightScale;
                    }
                    StatusKeys.Add(key);
                }
            }
        }

        //开始读取方案键盘定义项
        //
        var scheme_section = IniTools.ReadKeys("scheme");
        // Each scheme value names a layout section. Its keys live in sections named
        // layout_row_column, for example qwerty_2_5 for row 2, column 5.
        foreach (var item in scheme_section)
        {
            // x is the flowing cursor for status keys. y starts at 4 for status keys and is
            // replaced by the status height before the rows are placed.
            float x = 0;
            float y = 4; //状态窗口创建完成后从4开始
            var value = IniTools.ReadValue("scheme", item);
            // The clone comes first, then LoadCopyKeyBoard overlays the layout section, so values
            // in the layout section replace the template's.
            var keyboard = copyedKeyboard.CloneKeyboard();
            //读取方案布局
            LoadCopyKeyBoard(context, value, keyboard);
            // The name is the layout section name, not the key under which the scheme section
            // lists it.
            keyboard.Name = value;

            // index counts keys in keyboard.Keys. Here it only marks the first status key; it is
            // reset before the second row pass.
            int index = 0;//第N个按键
            //根据是否有状态窗口，读取状态窗口按钮定义
            if (keyboard.HasStatusWin)
            {
                // min_x is where the next flowing key starts. Right-aligned keys measure from the
                // right edge with status_xpos_sum instead.
                var min_x = 0f;//第一个按钮的起始位置
                var status_xpos_sum = 0f;//l从右往左排列的按钮最大位置和
                foreach (var key in StatusKeys)
                {
                    // Trace with DefaultHGap 4, config PaddingLeft 0, key PaddingLeft 2 and width
                    // 50: x = 4 + 0 + 2 = 6 and min_x = 6. A flowing first key gets X 6 and moves
                    // min_x to 6 + 50 + 4 = 60, where the next flowing key starts.
                    if (index == 0)
                    {
                        if (key.HGap != keyboard.DefaultHGap)
                            x = key.HGap;
                        else
                            x = keyboard.DefaultHGap;

                        x += ConfigManager.Current.PaddingLeft + key.PaddingLeft;//ConfigManager.Current.PaddingLeft用来设置左边无边距
                        min_x = keyboard.DefaultHGap + key.PaddingLeft + ConfigManager.Current.PaddingLeft;
                    }
                    else
                        x = min_x;

                    // Position picks the rule. -1 flows left to right, 0 pins the key at the left
                    // edge without moving min_x, and 1 stacks keys from the right edge. Any other
                    // value leaves X as it was.
                    var pos = key.Position;
                    if (pos == -1)
                    {
                        key.X = x;
                        min_x += key.Width + key.HGap;
                    }
                    else if (pos == 0)
                    {
                        if (key.HGap != keyboard.DefaultHGap)
                            x = key.HGap;
                        else
                            x = keyboard.DefaultHGap;
                        key.X = x + ConfigManager.Current.PaddingLeft;
                    }
                    else if (pos == 1)
                    {
                        //从右往左排列的，会直接计算出X的值
                        key.X = keyboard.Width - key.PaddingRight - ConfigManager.Current.PaddingRight - key.Width - status_xpos_sum;
                        // Trace with keyboard width 1080, config PaddingRight 10, key width 100,
                        // HGap 4 and key PaddingRight 0: the first key gets X = 1080 - 0 - 10 -
                        // 100 - 0 = 970 and the sum becomes 104, so a second key of width 100 gets
                        // X = 866.
                        status_xpos_sum += key.Width + key.HGap + key.PaddingRight;
                    }

                    // Status keys use the start value of 4 plus their own VGap; rows start after
                    // the status height instead.
                    key.Y = y + key.VGap;

                    index++;
                }
            }

            //计算状态窗口的高度
            var status_max_height = 0f;
            // This is computed whether or not the layout has a status window, but used only when
            // it does. Each height is compared with the stored value, which already includes VGap:
            // heights 80 then 82 with VGap 5 give 85 both times, and a later height of 90 gives
            // 95.
            foreach (var key in StatusKeys)
            {
                if (status_max_height < key.Height)
                {
                    status_max_height = key.Height + key.VGap;
                }
            }

            if (keyboard.HasStatusWin)
            {
                // Rows start at the status height itself, not at 4 plus that height, and the
                // keyboard grows by the same amount. The candidate bar takes this height when the
                // layout set none.
                y = status_max_height;
                keyboard.Height += status_max_height;
                keyboard.StatusHeight = status_max_height;
                //设置侯选栏高度
                if (keyboard.CandiHeight == 0)
                    keyboard.CandiHeight = status_max_height;
            }

            // Reset so the second pass can walk keyboard.Keys in the order the first pass added
            // row keys; status keys are appended only after both passes.
            index = 0;
            //读取各按钮定义

            float padding_top = 0;
            //各行剩余宽度
            var row_width_arr = new List<float>();
            //各行自动拉伸按键个数
            var row_autowidth_count = new List<int>();

            // Rows 1 to 7 and columns 1 to 20 are probed. Missing sections are skipped, so a
            // layout may leave gaps in either direction.
            var rows = 7;
            for (var row = 0; row < rows; row++)
            {
                //该行是否有按钮
                var has_btn = false;
                var row_width = 0f;
                var row_autowidth_cnt = 0;
                //各行按键最大高度
                float row_height_max = 0;

                for (var col = 0; col < 20; col++)
                {
                    var key_section = string.Format("{0}_{1}_{2}", value, row + 1, col + 1);
                    // A section counts as present when ReadKeys returns non-null. The second pass
                    // repeats this probe exactly, so both passes visit the same sections in the
                    // same order.
                    if (IniTools.ReadKeys(key_section, true) != null)
                    {
                        var key = CreateCustomKey(key_section, keyboard);
                        has_btn = true;
                        // Landscape scaling happens before the row height and width totals use the
                        // key.
                        if (ori == Orientation.Landscape)//横屏模式
                        {
                            key.Height *= ConfigManager.Current.LandscapeHeightScale;
                        }

                        if (row_height_max < key.Height)
                            row_height_max = key.Height;

                        //如果某个按键宽度设置为0，则认为是自动拉伸
                        if (key.Width == 0)
                            row_autowidth_cnt++;

                        // padding_top is declared outside the row loop, so it holds the largest
                        // VGap seen in this row and all earlier rows. A row with VGap 6 followed
                        // by a row with VGap 4 still advances by 6.
                        if (padding_top < key.VGap)
                            padding_top = key.VGap;

                        // Y is set before the row's height is known, so keys are top-aligned
                        // within their row.
                        key.Y = y + key.VGap;
                        keyboard.Keys.Add(key);

                        // Auto-width keys add only their gap and paddings here, because their
                        // width is still 0; they share whatever width is left over.
                        row_width += key.HGap + key.Width + key.PaddingLeft + key.PaddingRight;
                    }
                }

                //各行自动拉伸按键个数
                row_autowidth_count.Add(row_autowidth_cnt);

                //保存各行剩余宽度
                row_width_arr.Add(keyboard.Width - ConfigManager.Current.PaddingLeft - ConfigManager.Current.PaddingRight - row_width);

                // An empty row still moves y by padding_top, because row_height_max stays 0 while
                // padding_top carries over. Only rows with keys add to the keyboard height.
                y += row_height_max + padding_top;

                if (has_btn)
                    keyboard.Height += row_height_max + padding_top;
            }

            //计算各按键坐标及宽度
            for (var row = 0; row < rows; row++)
            {
                float key_x = 0;
                float min_x = 0;

                //跳过结尾没有按键的某行
                if (row > row_width_arr.Count - 1 || row > row_autowidth_count.Count - 1)
                    break;

                //设置按键宽度                                     
                float right_xpos_sum = 0, spare_width = 0;

                // Trace with keyboard width 1080, config paddings 0, three fixed keys of width 100
                // with HGap 10, plus one auto key with HGap 10: row_width is 340, the spare width
                // is 740, and the auto key receives all 740. Two such auto keys would leave 730
                // and get 365 each.
                spare_width = row_width_arr[row];
                var autowidth_cnt = row_autowidth_count[row];////各行自动拉伸按键个数
                // With no auto keys this divides by zero, giving infinity or NaN. No key receives
                // that value, because avg_width is only assigned to keys whose width is 0, and
                // each such key raised the count above zero.
                float avg_width = spare_width / autowidth_cnt;

                for (var col = 0; col < 20; col++)
                {
                    var key_section = string.Format("{0}_{1}_{2}", value, row + 1, col + 1);
                    if (IniTools.ReadKeys(key_section, true) != null)
                    {
                        // This relies on keyboard.Keys holding this layout's row keys in
                        // first-pass order, starting at index 0. Adding a key between the two
                        // passes would shift every later lookup.
                        var key = keyboard.Keys[index];
                        //如果某个按键宽度设置为0，则认为是自动拉伸
                        if (key.Width == 0) key.Width = avg_width;

                        // Column 1 restarts the cursor from the gap and both paddings. If a row
                        // has no column-1 section, min_x keeps the 0 it was given at the start of the
                        // row, so that row's flowing keys start at X = 0.
                        if (col == 0)
                        {
                            if (key.HGap != keyboard.DefaultHGap)
                                key_x = key.HGap;
                            else
                                key_x = keyboard.DefaultHGap;

                            key_x += ConfigManager.Current.PaddingLeft + key.PaddingLeft;//ConfigManager.Current.PaddingLeft用来设置左边无边距
                            min_x = keyboard.DefaultHGap + key.PaddingLeft + ConfigManager.Current.PaddingLeft;
                        }
                        else
                            key_x = min_x;

                        // The same three position rules apply here as for status keys. A
                        // position-0 key does not advance min_x, so the next flowing key begins where
                        // the previous flowing key ended, not after the pinned key.
                        var pos = key.Position;
                        if (pos == -1)
                        {
                            key.X = key_x;
                            min_x += key.Width + key.HGap;
                        }
                        else if (pos == 0)
                        {
                            if (key.HGap != keyboard.DefaultHGap)
                                key_x = key.HGap;
                            else
                                key_x = keyboard.DefaultHGap;
                            key.X = key_x + ConfigManager.Current.PaddingLeft;
                        }
                        else if (pos == 1)
                        {
                            // Right-aligned keys in rows follow the same right-edge rule as status
                            // keys.
                            key.X = keyboard.Width - key.PaddingRight - ConfigManager.Current.PaddingRight - key.Width - right_xpos_sum;
                            // Only in row 0, after the first right-aligned key, the sum is seeded
                            // with config PaddingRight before the key's own share is added. With
                            // PaddingRight 10, width 100 and HGap 4, the first X is 970, the sum
                            // becomes 114 and the next X is 856. In other rows the sum is 104 and
                            // the next X is 866.
                            if (row == 0 && right_xpos_sum == 0)
                                right_xpos_sum = ConfigManager.Current.PaddingRight;
                            right_xpos_sum += key.Width + key.HGap + key.PaddingRight;
                        }

                        // index advances only for keys that exist, matching the Add calls made in
                        // the first pass.
                        index++;
                    }
                }
            }

            // Status keys go after the row keys, so the leading indices stay the row keys. The
            // shared StatusKeys instances are referenced here, not copied.
            if (keyboard.HasStatusWin)
                keyboard.Keys.AddRange(StatusKeys);


            // In floating landscape mode, LandAppendHeight is added instead of PaddingBottom.
            // CandiYOffset is scaled by height over width: an offset of 20 on a 1080 by 2340
            // landscape window becomes roughly 9 before LandCandiYOffset is added.
            if (ori == Orientation.Landscape && ConfigManager.Current.LandspaceFloat)//横屏模式
            {
                keyboard.Height += ConfigManager.Current.LandAppendHeight;
                keyboard.CandiYOffset = keyboard.CandiYOffset * _windowHeight / _windowWidth + ConfigManager.Current.LandCandiYOffset;
            }
            else
            {
                keyboard.Height += ConfigManager.Current.PaddingBottom;
            }

            Keyboards.Add(keyboard);
        }
        if (Keyboards.Count > 0)
        {
            for (var i = 1; i < Keyboards.Count; i++)
            {
                var kb = Keyboards[i];
                // Keyboards whose height is within 10 pixels of the first keyboard's take its
                // height exactly. A height of 607 against 600 becomes 600, while 612 stays 612.
                if (Math.Abs(kb.Height - Keyboards[0].Height) <= 10)
                    kb.Height = Keyboards[0].Height;
            }
        }

        //记录皮肤配置
        SetBaseValue("skin", "android", keyboardFileName);
        // SetBaseValue, just before this, re-initialized IniTools with the config file, so nothing
        // after it may read the skin INI.
        ConfigManager.ActiveSkinName = keyboardFileName;
        // This is set only after a full load. An early return above leaves the previous name in
        // place, so the next call tries again.
        _preFile = keyboardFileName;
        Android.Util.Log.Error(TAG, "LoadKeyboards-4");
    }


    #region 动画文件处理
    /// <summary>
    /// Animation frames from the color scheme, in numeric order. Missing numbers are skipped, so a
    /// list index and a file number can differ.
    /// </summary>
    public static List<Bitmap> AnmationFiles { get; private set; }
    public static List<Bitmap> NightAnmationFiles { get; private set; }

    /// <summary>
    /// Written by LoadKeyboards only when a scheme archive exists.
    /// </summary>
    public static string AnmationScript { get; set; }

    /// <summary>
    /// Probes 00.png to 09.png and 00n.png to 09n.png in the color-scheme archive. If 03.png is
    /// missing, 04.png lands at index 3.
    /// </summary>
    private static void LoadAnmationFiles()
    {
        AnmationFiles = [];
        NightAnmationFiles = [];
        for (int i = 0; i < 10; i++)
        {
            // false selects the color-scheme archive in LoadBitmapFromFile.
            Bitmap image = LoadBitmapFromFile(i.ToString("00") + ".png", false);
            if (image != null)
            {
                AnmationFiles.Add(image);
            }
            image = LoadBitmapFromFile(i.ToString("00") + "n.png", false);
            if (image != null)
            {
                NightAnmationFiles.Add(image);
            }
        }
    }
    #endregion

    /// <summary>
    /// Reads named colors and the per-key color sections from whatever INI IniTools holds.
    /// LoadKeyboards calls it while the scheme INI is loaded, so images it names come from the
    /// scheme archive. Entries resolve in order, so a value can refer only to names defined before
    /// it.
    /// </summary>
    private static void ReadColorDefine()
    {
        //读取颜色项
        var color_sections = IniTools.ReadKeys("color");
        if (color_sections != null)
        {
            foreach (var item in color_sections)
            {
                var value = IniTools.ReadValue("color", item);
                if (string.IsNullOrEmpty(value))
                    continue;
                // A dot marks a list of image file names, optionally mixed with plain color
                // strings. For example, a.png,b.png fills imgs[0] and imgs[1], while a.png alone
                // gives a two-slot array with imgs[1] null.
                if (value.Contains("."))//颜色值是图片文件名
                {
                    var arr = value.Split([','], StringSplitOptions.RemoveEmptyEntries);
                    int length = arr.Length;
                    // At least two slots, matching the two-state arrays that other code indexes
                    // with [1].
                    if (length < 2) length = 2;

                    var imgs = new Bitmap[length];
                    var colors = new Color[length];

                    bool hasColor = false;
                    for (var i = 0; i < arr.Length; i++)
                    {
                        var c = arr[i];
                        if (c.Contains("."))
                            imgs[i] = LoadBitmapFromFile(c, false);
                        else
                        {
                            hasColor = true;
                            colors[i] = c.RgbStringToColor();
                        }
                    }
                    _colorImages.TryAdd(item, imgs);
                    // Colors are stored only when some entry was a plain color, and an existing
                    // name is never replaced. A value made only of images therefore leaves the
                    // name out of _colors.
                    if (!_colors.ContainsKey(item) & hasColor)
                        _colors.Add(item, colors);

                }
                else//颜色值直接为颜色字符串
                {
                    //标记某颜色名称对应的图像
                    if (_colorImages.TryGetValue(value, out Bitmap[] images))
                        _colorImages[item] = images;

                    //标记某颜色名称对应的颜色
                    if (_colors.TryGetValue(value, out Color[] colors))
                        _colors[item] = colors;
                    else
                    {
                        // A value is first treated as an earlier name, and both its images and its
                        // colors overwrite this item's entries. Anything else is parsed as a color
                        // string and added with TryAdd, which keeps an entry already present.
                        var color = value.RgbStringToColors();
                        _colors.TryAdd(item, color);
                    }
                }
            }
        }

        //读取按钮文字颜色
        var color_text = IniTools.ReadKeys("textcolor");
        // The textcolor, smallcolor, bordercolor and textclickcolor sections share one rule. The
        // value is an earlier color name or a literal color string. The item is a key selector
        // such as qwerty_1_1, qwerty_a or qwerty_65, which CreateCustomKey matches. TryAdd keeps
        // the first entry for a selector.
        if (color_text != null)
        {
            foreach (var item in color_text)
            {
                var value = IniTools.ReadValue("textcolor", item);
                if (string.IsNullOrEmpty(value))
                    continue;
                //直接为颜色值，存储到颜色列表
                if (_colors.TryGetValue(value, out Color[] colors))//判断是不是已经读取的颜色名称
                    _textColors.TryAdd(item, colors);
                else
                {//直接填入颜色值，否则新加入一个颜色名称和色值
                    var clr = value.RgbStringToColors(false, false);
                    _textColors.TryAdd(item, clr);
                }
            }
        }

        //读取按键左上角小文字的颜色
        var color_small_text = IniTools.ReadKeys("smallcolor");
        // Colors for the small label, resolved by the same rule as the text colors.
        if (color_small_text != null)
        {
            foreach (var item in color_small_text)
            {
                var value = IniTools.ReadValue("smallcolor", item);
                if (string.IsNullOrEmpty(value))
                    continue;
                if (_colors.TryGetValue(value, out Color[] colors))
                    _smallTextColor.TryAdd(item, colors);
                else
                {
                    var clr = value.RgbStringToColors(false, false);
                    _smallTextColor.TryAdd(item, clr);
                }
            }
        }

        //读取按键边线颜色
        var color_border = IniTools.ReadKeys("bordercolor");
        // Border colors per key, resolved by the same rule as the text colors.
        if (color_border != null)
        {

            foreach (var item in color_border)
            {
                var value = IniTools.ReadValue("bordercolor", item);
                if (string.IsNullOrEmpty(value))
                    continue;
                //直接为颜色值，存储到颜色列表
                if (_colors.TryGetValue(value, out Color[] colors))
                    _borderColors.TryAdd(item, colors);
                else
                {
                    var clr = value.RgbStringToColors(false, false);
                    _borderColors.TryAdd(item, clr);
                }
            }
        }

        //读取按钮点击文字颜色
        var click_text_section = IniTools.ReadKeys("textclickcolor");
        // Pressed text colors per key, resolved by the same rule as the text colors.
        if (click_text_section != null)
        {
            foreach (var item in click_text_section)
            {
                var value = IniTools.ReadValue("textclickcolor", item);
                if (string.IsNullOrEmpty(value))
                    continue;
                if (_colors.TryGetValue(value, out Color[] colors))
                    _clickTextColor.TryAdd(item, colors);
                else
                {
                    var clr = value.RgbStringToColors(false, false);
                    _clickTextColor.TryAdd(item, clr);
                }
            }
        }

        //读取按键背景色
        var color_back = IniTools.ReadKeys("backcolor");
        // Background entries use the same image-list rule as the color section. Images are always
        // stored for an item, and colors only when a plain color appears in the list.
        if (color_back != null)
        {
            foreach (var item in color_back)
            {
                var value = IniTools.ReadValue("backcolor", item);
                if (string.IsNullOrEmpty(value))
                    continue;
                //值为图像文件名
                if (value.Contains("."))
                {
                    var arr = value.Split([','], StringSplitOptions.RemoveEmptyEntries);
                    int length = arr.Length;
                    if (length < 2) length = 2;

                    var bgcolors = new Color[length];
                    var bgimgs = new Bitmap[length];

                    bool hasColor = false;
                    for (var i = 0; i < arr.Length; i++)
                    {
                        var c = arr[i];
                        if (c.Contains("."))
                            bgimgs[i] = LoadBitmapFromFile(c, false);
                        else
                        {
                            hasColor = true;
                            bgcolors[i] = c.RgbStringToColor();
                        }
                    }
                    if (!_backColors.ContainsKey(item) & hasColor)
                        _backColors.Add(item, bgcolors);
                    _backColorImages.TryAdd(item, bgimgs);

                }
                else//值为颜色格式 rgb(xx,xx,xx)
                {
                    // A value naming an earlier backcolor image entry reuses those images and
                    // overwrites any images already stored for this item.
                    if (_backColorImages.TryGetValue(value, out Bitmap[] image))
                    {
                        if (!_backColorImages.TryAdd(item, image))
                            _backColorImages[item] = image;
                    }
                    if (_colors.TryGetValue(value, out Color[] colors))
                        _backColors.TryAdd(item, colors);
                    else
                    {
                        var clr = value.RgbStringToColors(false, false);
                        _backColors.TryAdd(item, clr);
                    }
                }
            }
        }

        //读取按钮点击背景色
        var click_section = IniTools.ReadKeys("clickcolor");
        // Pressed backgrounds follow the backcolor rules. ContainsKey checks keep existing
        // entries, except for aliased images, which overwrite.
        if (click_section != null)
        {
            foreach (var item in click_section)
            {
                var value = IniTools.ReadValue("clickcolor", item);
                if (string.IsNullOrEmpty(value))
                    continue;
                if (value.Contains("."))//值为图片文件名
                {
                    var arr = value.Split([','], StringSplitOptions.RemoveEmptyEntries);

                    int length = arr.Length;
                    if (length < 2) length = 2;

                    var bgcolors = new Color[length];
                    var bgimgs = new Bitmap[length];


                    bool hasColor = false;
                    for (var i = 0; i < arr.Length; i++)
                    {
                        var c = arr[i];
                        if (c.Contains("."))
                            bgimgs[i] = LoadBitmapFromFile(c, false);
                        else
                        {
                            hasColor = true;
                            bgcolors[i] = c.RgbStringToColor();
                        }
                    }

                    if (!_clickColors.ContainsKey(item) & hasColor)
                        _clickColors.Add(item, bgcolors);
                    if (!_clickColorImages.ContainsKey(item))
                        _clickColorImages.Add(item, bgimgs);

                }
                else//值为颜色格式 rgb(xx,xx,xx)
                {
                    if (_clickColorImages.TryGetValue(value, out Bitmap[] image))
                    {
                        if (!_clickColorImages.ContainsKey(item))
                            _clickColorImages.Add(item, image);
                        else
                            _clickColorImages[item] = image;
                    }
                    if (_colors.TryGetValue(value, out Color[] colors))
                    {
                        if (!_clickColors.ContainsKey(item))
                            _clickColors.Add(item, colors);
                    }
                    else
                    {
                        var clr = value.RgbStringToColors(false, false);
                        if (!_clickColors.ContainsKey(item))
                            _clickColors.Add(item, clr);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds one key from an INI section. A key value naming a template in _keys clones it; copyed
    /// then means that fields absent from the section keep the template's values, whereas without a
    /// template they take the keyboard's defaults. Color, border, background, small text and
    /// pressed colors are then overridden in turn by per-key entries matched by section name, by
    /// prefix_label and by prefix_code, where prefix is the section name up to its first
    /// underscore. statusKey only switches image loading to the color-scheme archive.
    /// </summary>
    private static CustomKey CreateCustomKey(string section, CustomKeyboard copyedKeyboard, bool statusKey = false)
    {
        CustomKey key = null;

        // Percent heights are taken of the window height, so 8% on a 2340-pixel window gives
        // 187.2. Plain numbers are read as integers and converted from dp.
        void SetKeyHeight(string height)
        {
            if (height.Contains('%'))
            {
                float keyboradH = height.Replace("%", "").ToFloat();
                if (keyboradH == 0)
                    key.Height = copyedKeyboard.DefaultWidth;
                else
                    key.Height = _windowHeight * (keyboradH / 100);
            }
            else
            {
                key.Height = height.ToInt32();
                key.Height = Dpi2px(key.Height);
            }

        }

        bool copyed = false;

        // The template is looked up by the value as written. An unknown name falls back to a new
        // key, with copyed left false.
        if (IniTools.ContainsValue(section, "key"))
        {
            //从按键模板复制按键设置
            var key_template = IniTools.ReadValue(section, "key");
            if (_keys.TryGetValue(key_template, out CustomKey templateKey))
            {
                key = templateKey.CloneKey();
                copyed = true;
            }
            else
                key = new CustomKey();
        }
        else
            key = new CustomKey();

        if (IniTools.ContainsValue(section, "label"))
        {
            key.Label = IniTools.ReadValue(section, "label");
        }

        string firstCodeLabel = string.Empty;
        int firstCode = -1;
        // Each non-blank comma entry is kept as push text and turned into a code. An integer is
        // used as is, a name found in ASCII_MAP is mapped, a single character uses its character
        // code, and anything else gets the KEYCODE_DUMMY_UDEF value.
        if (IniTools.ContainsValue(section, "code"))
        {
            var labels = IniTools.ReadValue(section, "code").Split(',', StringSplitOptions.None);
            key.Codes = [];

            foreach (var c in labels)
            {
                if (!string.IsNullOrEmpty(c.Trim()))
                {
                    key.PushTexts.Add(c.Trim());
                    if (int.TryParse(c.Trim(), out int code))
                        key.Codes.Add(code);
                    else
                    {
                        if (ConfigManager.ASCII_MAP.TryGetValue(c.Trim(), out code))
                        {
                            // The first time an entry is mapped through ASCII_MAP or as a single
                            // character, firstCodeLabel takes the raw first entry, so code a,b
                            // gives a. An all-numeric list leaves it empty.
                            if (string.IsNullOrEmpty(firstCodeLabel))
                                firstCodeLabel = labels[0];

                            key.Codes.Add(code);
                        }
                        else
                        {
                            if (c.Length == 1)
                            {
                                if (string.IsNullOrEmpty(firstCodeLabel))
                                    firstCodeLabel = labels[0];
                                key.Codes.Add((int)c[0]);
                            }
                            else
                                key.Codes.Add((int)LorbenorKeyBoardKeyType.KEYCODE_DUMMY_UDEF);
                        }

                    }
                }
            }

            // The first code becomes Code and firstCode. At least one non-blank entry is required,
            // because Codes[0] is read here.
            key.Code = key.Codes[0];
            firstCode = key.Code;
            // When the codes gave no label, the lowercased first word of Label is used, so Shift
            // Lock gives shift. This selector drives the prefix_label color lookups further down.
            if (string.IsNullOrEmpty(firstCodeLabel) && !string.IsNullOrEmpty(key.Label))
            {
                firstCodeLabel =
                    key.Label.Contains(' ') ? key.Label.Split(' ', StringSplitOptions.None)[0].ToLower() :
                    key.Label.ToLower();
            }
        }
        else if (!copyed)
        {
            // firstCode stays -1 whenever the section has no code value, even for a cloned key, so
            // the prefix_code lookups then use prefix_-1.
            key.Code = -1;
        }

        if (IniTools.ContainsValue(section, "smalllabel"))
        {
            key.SmallLabel = IniTools.ReadValue(section, "smalllabel");
        }

        if (IniTools.ContainsValue(section, "checkpath"))
        {
            key.CheckPath = IniTools.ReadValue(section, "checkpath");
        }

        if (IniTools.ContainsValue(section, "checkedlabel"))
        {
            key.CheckedLabel = IniTools.ReadValue(section, "checkedlabel");

        }

        // Flags like this one are read as integers and are true only for exactly 1.
        if (IniTools.ContainsValue(section, "returnmain"))
        {

            key.AutoReturnMainKeyboard = IniTools.ReadValue<int>(section, "returnmain") == 1;
        }
        else if (!copyed)
        {
            // Without a template, the keyboard-level setting applies; with a template, the
            // template's value is kept.
            key.AutoReturnMainKeyboard = copyedKeyboard.AutoReturnMainKeyboard;
        }

        if (IniTools.ContainsValue(section, "blockreload"))
        {

            key.BlockReload = IniTools.ReadValue<int>(section, "blockreload") == 1;
        }
        else if (!copyed)
        {
            key.BlockReload = copyedKeyboard.BlockReload;
        }


        /******************************************************************************
         *                                                                             
         *   注意：      计算高度和宽度时，会将尺寸放大
         * 
         *******************************************************************************
         */
        if (IniTools.ContainsValue(section, "width"))
        {
            // Percent widths are taken of the keyboard width less the configured side paddings, so
            // 10% of 1080 with paddings 0 gives 108. Plain numbers are whole dp converted with
            // Dpi2px. A width left at 0 makes the key auto-width in the row layout.
            var value = IniTools.ReadValue(section, "width");
            if (value.Contains('%'))
            {
                float x = value.Replace("%", "").ToFloat();
                if (x == 0)
                    key.Width = copyedKeyboard.DefaultWidth;
                else
                    key.Width = (copyedKeyboard.Width - ConfigManager.Current.PaddingLeft - ConfigManager.Current.PaddingRight) * (x / 100);
            }
            else
            {
                key.Width = value.ToInt32();
                key.Width = Dpi2px(key.Width);
            }
        }

        if (IniTools.ContainsValue(section, "height"))
        {
            var value = IniTools.ReadValue(section, "height");
            SetKeyHeight(value);
        }
        else
        {
            // Without its own height, the key takes the height from the section named by its
            // prefix: qwerty for qwerty_2_5, or key for key_space. Failing that, the keyboard
            // default applies unless the key was cloned.
            if (section.Contains('_'))
            {
                var key_template = section.Split('_')[0];
                if (IniTools.ContainsValue(key_template, "height"))
                {
                    var value = IniTools.ReadValue(key_template, "height");
                    SetKeyHeight(value);
                }
                else if (!copyed)
                {
                    key.Height = copyedKeyboard.DefaultHeight;
                }
            }
            else if (!copyed)
            {
                key.Height = copyedKeyboard.DefaultHeight;
            }
        }
        // Scaling is applied to every key here, whichever branch set the height, including a
        // height kept from a template.
        key.Height *= ConfigManager.Current.KeyboardHeightScale;

        if (IniTools.ContainsValue(section, "push"))
        {
            key.Push = IniTools.ReadValue<int>(section, "push");
        }

        if (IniTools.ContainsValue(section, "lead"))
        {
            key.Lead = IniTools.ReadValue<int>(section, "lead") == 1;
        }

        if (IniTools.ContainsValue(section, "leadkey"))
        {
            key.LeadKeyCode = IniTools.ReadValue<int>(section, "leadkey");
        }

        if (IniTools.ContainsValue(section, "toggle"))
        {
            key.Toggle = IniTools.ReadValue<int>(section, "toggle");
        }

        if (IniTools.ContainsValue(section, "togglefn"))
        {
            key.ToggleFunction =
                IniTools.ReadValue(section, "togglefn");
        }

        // Percent gaps are taken of the window height. Plain numbers are read as floats and used
        // as pixels without Dpi2px, unlike width and height.
        if (IniTools.ContainsValue(section, "hgap"))
        {
            var value = IniTools.ReadValue(section, "hgap");
            if (value.Contains('%'))
            {
                float x = value.Replace("%", "").ToFloat();
                if (x == 0)
                    key.HGap = copyedKeyboard.DefaultWidth;
                else
                    key.HGap = _windowHeight * (x / 100);
            }
            else
                key.HGap = IniTools.ReadValue<float>(section, "hgap");
        }
        else if (!copyed)
        {
            key.HGap = copyedKeyboard.DefaultHGap;
        }

        if (IniTools.ContainsValue(section, "vgap"))
        {
            var value = IniTools.ReadValue(section, "vgap");
            if (value.Contains('%'))
            {
                float x = value.Replace("%", "").ToFloat();
                if (x == 0)
                    key.VGap = copyedKeyboard.DefaultWidth;
                else
                    key.VGap = _windowHeight * (x / 100);

            }
            else
                key.VGap = IniTools.ReadValue<float>(section, "vgap");
        }
        else if (!copyed)
        {
            key.VGap = copyedKeyboard.DefaultVGap;
        }

        // The candidate, music and command settings below follow the same pattern: a value in the
        // section wins; otherwise, for some of them, the keyboard's value applies when no template
        // was copied.
        if (IniTools.ContainsValue(section, "showcandi"))
        {
            key.ShowCandi = IniTools.ReadValue<int>(section, "showcandi");
        }

        if (IniTools.ContainsValue(section, "music"))
        {
            key.Music = IniTools.ReadValue(section, "music");
        }
        else if (!copyed)
        {
            key.Music = copyedKeyboard.Music;
        }

        if (IniTools.ContainsValue(section, "combimekey"))
        {
            key.CombineKey = IniTools.ReadValue<int>(section, "combimekey") == 1;
        }

        if (IniTools.ContainsValue(section, "my"))
        {
            key.IsMy = IniTools.ReadValue<int>(section, "my") == 1;
        }
        else if (!copyed)
        {
            key.IsMy = copyedKeyboard.IsMy;
        }

        if (IniTools.ContainsValue(section, "labelcmdstr"))
        {
            key.LabelCmdStr = IniTools.ReadValue(section, "labelcmdstr");
        }

        if (IniTools.ContainsValue(section, "leadmy"))
        {
            key.IsLeadMy = IniTools.ReadValue<int>(section, "leadmy") == 1;
        }

        if (IniTools.ContainsValue(section, "ding"))
        {
            key.Ding = IniTools.ReadValue<int>(section, "ding") == 1;
        }

        if (IniTools.ContainsValue(section, "repeat"))
        {
            key.Repeat = IniTools.ReadValue<int>(section, "repeat") == 1;
        }

        if (IniTools.ContainsValue(section, "multitouch"))
        {
            key.MultiTouch = IniTools.ReadValue<int>(section, "multitouch") == 1;
        }

        if (IniTools.ContainsValue(section, "rawkey"))
        {
            key.RawKey = IniTools.ReadValue<int>(section, "rawkey");
        }

        if (IniTools.ContainsValue(section, "rawkeytype"))
        {
            key.RawKeyType = IniTools.ReadValue<int>(section, "rawkeytype");
        }

        if (IniTools.ContainsValue(section, "textxoffset"))
        {
            // Offsets are read in dp and converted with Dpi2Px. Offsets inherited from the
            // keyboard were already converted when the layout section was read.
            key.TextXOffset = IniTools.ReadValue<float>(section, "textxoffset").Dpi2Px();
        }
        else if (!copyed)
        {
            key.TextXOffset = copyedKeyboard.TextXOffset;
        }

        if (IniTools.ContainsValue(section, "textyoffset"))
        {
            key.TextYOffset = IniTools.ReadValue<float>(section, "textyoffset").Dpi2Px();
        }
        else if (!copyed)
        {
            key.TextYOffset = copyedKeyboard.TextYOffset;
        }

        if (IniTools.ContainsValue(section, "iconxoffset"))
        {
            key.IconXOffset = IniTools.ReadValue<float>(section, "iconxoffset").Dpi2Px();
        }
        else if (!copyed)
        {
            key.IconXOffset = copyedKeyboard.IconXOffset;
        }

        if (IniTools.ContainsValue(section, "iconyoffset"))
        {
            key.IconYOffset = IniTools.ReadValue<float>(section, "iconyoffset").Dpi2Px();
        }
        else if (!copyed)
        {
            key.IconYOffset = copyedKeyboard.IconYOffset;
        }

        if (IniTools.ContainsValue(section, "cmd"))
        {
            key.IsCommand = IniTools.ReadValue<int>(section, "cmd");
        }

        if (IniTools.ContainsValue(section, "cmdstr"))
        {
            key.CommandStr = IniTools.ReadValue<string>(section, "cmdstr");
        }

        if (IniTools.ContainsValue(section, "cmdstr2"))
        {
            key.UnMatchCommandStr = IniTools.ReadValue<string>(section, "cmdstr2");
        }

        if (IniTools.ContainsValue(section, "smallxoffset1"))
        {
            key.SmallXOffset1 = IniTools.ReadValue<float>(section, "smallxoffset1").Dpi2Px();
        }
        else if (!copyed)
        {
            key.SmallXOffset1 = copyedKeyboard.SmallXOffset1;
        }

        if (IniTools.ContainsValue(section, "smallyoffset1"))
        {
            key.SmallYOffset1 = IniTools.ReadValue<float>(section, "smallyoffset1").Dpi2Px();
        }
        else if (!copyed)
        {
            key.SmallYOffset1 = copyedKeyboard.SmallYOffset1;
        }

        if (IniTools.ContainsValue(section, "smallxoffset2"))
        {
            key.SmallXOffset2 = IniTools.ReadValue<float>(section, "smallxoffset2").Dpi2Px();
        }
        else if (!copyed)
        {
            key.SmallXOffset2 = copyedKeyboard.SmallXOffset2;
        }

        if (IniTools.ContainsValue(section, "smallyoffset2"))
        {
            key.SmallYOffset2 = IniTools.ReadValue<float>(section, "smallyoffset2").Dpi2Px();
        }
        else if (!copyed)
        {
            key.SmallYOffset2 = copyedKeyboard.SmallYOffset2;
        }

        if (IniTools.ContainsValue(section, "smalliconxoffset"))
        {
            key.SmallIconXOffset = IniTools.ReadValue<float>(section, "smalliconxoffset").Dpi2Px();
        }
        else if (!copyed)
        {
            key.SmallIconXOffset = copyedKeyboard.SmallIconXOffset;
        }

        if (IniTools.ContainsValue(section, "smalliconyoffset"))
        {
            key.SmallIconYOffset = IniTools.ReadValue<float>(section, "smalliconyoffset").Dpi2Px();

        }
        else if (!copyed)
        {
            key.SmallIconYOffset = copyedKeyboard.SmallIconYOffset;
        }

        if (IniTools.ContainsValue(section, "padleft"))
        {
            // Paddings are raw integers, not converted from dp, and are never inherited from the
            // keyboard.
            key.PaddingLeft = IniTools.ReadValue<int>(section, "padleft");
        }

        if (IniTools.ContainsValue(section, "padright"))
        {
            key.PaddingRight = IniTools.ReadValue<int>(section, "padright");
        }

        // The key color starts from the section's color value, either a named color or a literal.
        // The per-key text color tables can then replace it below, and the last matching selector
        // wins.
        if (IniTools.ContainsValue(section, "color"))
        {
            var color_name = IniTools.ReadValue(section, "color");
            if (_colors.TryGetValue(color_name, out Color[] colors))
            {
                key.Color = colors;
            }
            else
            {
                key.Color = color_name.RgbStringToColors();
            }
        }
        else if (!copyed)
        {
            key.Color = copyedKeyboard.DefaultColor;
        }
        //区分大小写
        if (_textColors.ContainsKey(section))
        {
            // A one-color entry is paired with the keyboard default's second color, so
            // DefaultColor must hold at least two colors. For example, textcolor qwerty_1_1 set to
            // a single red yields red plus DefaultColor[1].
            if (_textColors[section].Length == 1)
            {
                key.Color = new Color[] { _textColors[section][0], copyedKeyboard.DefaultColor[1] };
            }
            else
            {
                key.Color = _textColors[section];
            }
        }
        // Selectors built from the prefix: qwerty_1_1 with label A and code 65 checks qwerty_a and
        // then qwerty_65. An empty label gives qwerty_ with nothing after the underscore.
        var that_section = $"{section.Split('_')[0]}_{firstCodeLabel}";
        if (_textColors.ContainsKey(that_section))
        {
            if (_textColors[that_section].Length == 1)
            {
                key.Color = new Color[] { _textColors[that_section][0], copyedKeyboard.DefaultColor[1] };
            }
            else
            {
                key.Color = _textColors[that_section];
            }
        }
        that_section = $"{section.Split('_')[0]}_{firstCode}";
        if (_textColors.ContainsKey(that_section))
        {
            if (_textColors[that_section].Length == 1)
            {
                key.Color = new Color[] { _textColors[that_section][0], copyedKeyboard.DefaultColor[1] };
            }
            else
            {
                key.Color = _textColors[that_section];
            }
        }

        // Border colors follow the same order: the section value or the keyboard default, then
        // bordercolor entries for the section, prefix_label and prefix_code.
        if (IniTools.ContainsValue(section, "btnbordercolor"))
        {
            var color_name = IniTools.ReadValue(section, "btnbordercolor");
            if (_colors.TryGetValue(color_name, out Color[] colors))
            {
                key.BorderColor = colors;
            }
            else
            {
                key.BorderColor = color_name.RgbStringToColors();
            }
        }
        else if (!copyed)
        {
            key.BorderColor = copyedKeyboard.BtnBorderColor;
        }
        if (_borderColors.ContainsKey(section))
        {
            if (_borderColors[section].Length == 1)
            {
                key.BorderColor = new Color[] { _borderColors[section][0], copyedKeyboard.BtnBorderColor[1] };
            }
            else
            {
                key.BorderColor = _borderColors[section];
            }
        }
        that_section = $"{section.Split('_')[0]}_{firstCodeLabel}";

        if (_borderColors.ContainsKey(that_section))
        {
            if (_borderColors[that_section].Length == 1)
            {
                key.BorderColor = new Color[] { _borderColors[that_section][0], copyedKeyboard.BtnBorderColor[1] };
            }
            else
            {
                key.BorderColor = _borderColors[that_section];
            }
        }
        that_section = $"{section.Split('_')[0]}_{firstCode}";

        if (_borderColors.ContainsKey(that_section))
        {
            if (_borderColors[that_section].Length == 1)
            {
                key.BorderColor = new Color[] { _borderColors[that_section][0], copyedKeyboard.BtnBorderColor[1] };
            }
            else
            {
                key.BorderColor = _borderColors[that_section];
            }
        }

        // A named back color also brings its images: _colorImages first, then _backColorImages,
        // which wins when both hold the name.
        if (IniTools.ContainsValue(section, "btnbackcolor"))
        {
            var color_name = IniTools.ReadValue(section, "btnbackcolor");
            if (_colors.TryGetValue(color_name, out Color[] colors))
            {
                key.BackColor = colors;
            }
            else
            {
                key.BackColor = color_name.RgbStringToColors();
            }

            if (_colorImages.TryGetValue(color_name, out Bitmap[] image))
                key.BtnBackImage = image;

            if (_backColorImages.TryGetValue(color_name, out image))
                key.BtnBackImage = image;
        }
        else if (!copyed)
        {
            // The keyboard's button image is copied only when it has one; otherwise the key keeps
            // the image it started with.
            if (copyedKeyboard.BtnBackImage != null)
                key.BtnBackImage = copyedKeyboard.BtnBackImage;

            key.BackColor = copyedKeyboard.BtnBackColor;
        }

        // Per-key background entries override in the order section, prefix_label, prefix_code.
        // Each stage sets colors, then checks images in _colorImages and then _backColorImages.
        if (_backColors.ContainsKey(section))
        {
            if (_backColors[section].Length == 1)
            {
                key.BackColor = new Color[] { _backColors[section][0], copyedKeyboard.BtnBackColor[1] };
            }
            else
            {
                key.BackColor = _backColors[section];
            }
        }
        // Images found for the section name replace the background image chosen so far; a key
        // without a match keeps it.
        if (_colorImages.TryGetValue(section, out Bitmap[] backImages))
            key.BtnBackImage = backImages;

        if (_backColorImages.TryGetValue(section, out backImages))
            key.BtnBackImage = backImages;

        that_section = $"{section.Split('_')[0]}_{firstCodeLabel}";
        if (_backColors.ContainsKey(that_section))
        {
            if (_backColors[that_section].Length == 1)
            {
                key.BackColor = new Color[] { _backColors[that_section][0], copyedKeyboard.BtnBackColor[1] };
            }
            else
            {
                key.BackColor = _backColors[that_section];
            }
        }
        if (_colorImages.TryGetValue(that_section, out backImages))
            key.BtnBackImage = backImages;

        if (_backColorImages.TryGetValue(that_section, out backImages))
            key.BtnBackImage = backImages;

        that_section = $"{section.Split('_')[0]}_{firstCode}";
        if (_backColors.ContainsKey(that_section))
        {
            if (_backColors[that_section].Length == 1)
            {
                key.BackColor = new Color[] { _backColors[that_section][0], copyedKeyboard.BtnBackColor[1] };
            }
            else
            {
                key.BackColor = _backColors[that_section];
            }
        }
        if (_colorImages.TryGetValue(that_section, out backImages))
            key.BtnBackImage = backImages;

        if (_backColorImages.TryGetValue(that_section, out backImages))
            key.BtnBackImage = backImages;

        // Whether to show the small label comes from the section, otherwise from the keyboard when
        // no template was copied.
        if (IniTools.ContainsValue(section, "small"))
        {
            key.ShowSmall = IniTools.ReadValue<int>(section, "small") == 1;
        }
        else if (!copyed)
        {
            key.ShowSmall = copyedKeyboard.ShowSmall;
        }

        if (IniTools.ContainsValue(section, "blob"))
        {
            key.Blob = IniTools.ReadValue<int>(section, "blob") == 1;
        }
        else if (!copyed)
        {
            key.Blob = copyedKeyboard.Blob;
        }

        // Sizes are in sp and converted with Sp2px. Without a size, the keyboard's size is used,
        // or the configured default when that is 0, and UseDefaultTextSize is set only in that
        // branch.
        if (IniTools.ContainsValue(section, "size"))
        {
            key.TextSize = Sp2px(IniTools.ReadValue<float>(section, "size"));
        }
        else if (!copyed)
        {
            key.TextSize = copyedKeyboard.TextSize == 0 ? ConfigManager.Current.DefaultSize : copyedKeyboard.TextSize;
            key.UseDefaultTextSize = true;
        }

        if (IniTools.ContainsValue(section, "smallsize"))
        {
            key.SmallTextSize = Sp2px(IniTools.ReadValue<float>(section, "smallsize"));
        }
        else if (!copyed)
        {
            key.SmallTextSize = copyedKeyboard.SmallTextSize == 0 ? ConfigManager.Current.SmallTextSize : copyedKeyboard.SmallTextSize;
        }
        // Small text colors go through the same three override stages as text colors, pairing
        // one-color entries with the keyboard's SmallColor[1].
        if (IniTools.ContainsValue(section, "smallcolor"))
        {
            var color_name = IniTools.ReadValue(section, "smallcolor");
            if (_colors.TryGetValue(color_name, out Color[] colors))
            {
                key.SmallTextColor = colors;
            }
            else
                key.SmallTextColor = color_name.RgbStringToColors();

        }
        else if (!copyed)
        {
            key.SmallTextColor = copyedKeyboard.SmallColor;
        }
        if (_smallTextColor.ContainsKey(section))
        {
            if (_smallTextColor[section].Length == 1)
            {
                key.SmallTextColor = new Color[] { _smallTextColor[section][0], copyedKeyboard.SmallColor[1] };
            }
            else
            {
                key.SmallTextColor = _smallTextColor[section];
            }
        }
        that_section = $"{section.Split('_')[0]}_{firstCodeLabel}";

        if (_smallTextColor.ContainsKey(that_section))
        {
            if (_smallTextColor[that_section].Length == 1)
            {
                key.SmallTextColor = new Color[] { _smallTextColor[that_section][0], copyedKeyboard.SmallColor[1] };
            }
            else
            {
                key.SmallTextColor = _smallTextColor[that_section];
            }
        }
        that_section = $"{section.Split('_')[0]}_{firstCode}";

        if (_smallTextColor.ContainsKey(that_section))
        {
            if (_smallTextColor[that_section].Length == 1)
            {
                key.SmallTextColor = new Color[] { _smallTextColor[that_section][0], copyedKeyboard.SmallColor[1] };
            }
            else
            {
                key.SmallTextColor = _smallTextColor[that_section];
            }
        }

        // The radius is a raw float, not converted from dp.
        if (IniTools.ContainsValue(section, "radius"))
        {
            key.Radius = IniTools.ReadValue<float>(section, "radius");
        }
        else if (!copyed)
        {
            key.Radius = copyedKeyboard.BtnRadius;
        }

        // The pressed text color starts from click_color or the keyboard's DefaultClickColor, then
        // the textclickcolor table can override it per key.
        if (IniTools.ContainsValue(section, "click_color"))
        {
            var color_name = IniTools.ReadValue(section, "click_color");
            if (_colors.TryGetValue(color_name, out Color[] colors))
            {
                key.TextClickColor = colors;
            }
            else
                key.TextClickColor = color_name.RgbStringToColors();
        }
        else if (!copyed)
        {
            key.TextClickColor = copyedKeyboard.DefaultClickColor;
        }

        if (_clickTextColor.ContainsKey(section))
        {
            if (_clickTextColor[section].Length == 1)
            {
                key.TextClickColor = new Color[] { _clickTextColor[section][0], copyedKeyboard.DefaultClickColor[1] };
            }
            else
            {
                key.TextClickColor = _clickTextColor[section];
            }
        }
        that_section = $"{section.Split('_')[0]}_{firstCodeLabel}";

        if (_clickTextColor.ContainsKey(that_section))
        {
            if (_clickTextColor[that_section].Length == 1)
            {
                key.TextClickColor = new Color[] { _clickTextColor[that_section][0], copyedKeyboard.DefaultClickColor[1] };
            }
            else
            {
                key.TextClickColor = _clickTextColor[that_section];
            }
        }
        that_section = $"{section.Split('_')[0]}_{firstCode}";

        if (_clickTextColor.ContainsKey(that_section))
        {
            if (_clickTextColor[that_section].Length == 1)
            {
                key.TextClickColor = new Color[] { _clickTextColor[that_section][0], copyedKeyboard.DefaultClickColor[1] };
            }
            else
            {
                key.TextClickColor = _clickTextColor[that_section];
            }
        }

        // For the pressed background, a named color also brings images, from _colorImages only.
        // The per-key clickcolor stages below check _colorImages and then _clickColorImages.
        if (IniTools.ContainsValue(section, "btnclickcolor"))
        {
            var color_name = IniTools.ReadValue(section, "btnclickcolor");
            if (_colors.TryGetValue(color_name, out Color[] colors))
            {
                key.BtnClickColor = colors;
            }
            else
            {
                key.BtnClickColor = color_name.RgbStringToColors();
            }
            if (_colorImages.TryGetValue(color_name, out Bitmap[] image))
                key.BtnClickImage = image;
        }
        else if (!copyed)
        {
            if (copyedKeyboard.BtnClickImage != null)
                key.BtnClickImage = copyedKeyboard.BtnClickImage;

            key.BtnClickColor = copyedKeyboard.BtnClickColor;
        }

        if (_clickColors.ContainsKey(section))
        {
            if (_clickColors[section].Length == 1)
            {
                key.BtnClickColor = new Color[] { _clickColors[section][0], copyedKeyboard.BtnClickColor[1] };
            }
            else
            {
                key.BtnClickColor = _clickColors[section];
            }
        }
        if (_colorImages.TryGetValue(section, out Bitmap[] clickImages))
            key.BtnClickImage = clickImages;

        if (_clickColorImages.TryGetValue(section, out clickImages))
            key.BtnClickImage = clickImages;

        that_section = $"{section.Split('_')[0]}_{firstCodeLabel}";
        if (_clickColors.ContainsKey(that_section))
        {
            if (_clickColors[that_section].Length == 1)
            {
                key.BtnClickColor = new Color[] { _clickColors[that_section][0], copyedKeyboard.BtnClickColor[1] };
            }
            else
            {
                key.BtnClickColor = _clickColors[that_section];
            }
        }
        if (_colorImages.TryGetValue(that_section, out clickImages))
            key.BtnClickImage = clickImages;

        if (_clickColorImages.TryGetValue(that_section, out clickImages))
            key.BtnClickImage = clickImages;

        that_section = $"{section.Split('_')[0]}_{firstCode}";
        if (_clickColors.ContainsKey(that_section))
        {
            if (_clickColors[that_section].Length == 1)
            {
                key.BtnClickColor = new Color[] { _clickColors[that_section][0], copyedKeyboard.BtnClickColor[1] };
            }
            else
            {
                key.BtnClickColor = _clickColors[that_section];
            }
        }
        if (_colorImages.TryGetValue(that_section, out clickImages))
            key.BtnClickImage = clickImages;

        if (_clickColorImages.TryGetValue(that_section, out clickImages))
            key.BtnClickImage = clickImages;

        // An icon first resolves as an image name from the color tables, where _backColorImages
        // wins over _colorImages. Otherwise the value is read as one or more file names through
        // LoadBitmap, from the scheme archive for status keys.
        if (IniTools.ContainsValue(section, "icon"))
        {
            var imgFileName = IniTools.ReadValue(section, "icon");
            bool hasBitmap = false;

            if (_colorImages.TryGetValue(imgFileName, out Bitmap[] bitmaps))
            {
                hasBitmap = true;
                key.Icon = bitmaps;
            }
            if (_backColorImages.TryGetValue(imgFileName, out bitmaps))
            {
                hasBitmap = true;
                key.Icon = bitmaps;
            }
            if (!hasBitmap)
                key.Icon = LoadBitmap(imgFileName, statusKey);
        }

        if (IniTools.ContainsValue(section, "clickicon"))
        {
            var imgFileName = IniTools.ReadValue(section, "clickicon");
            bool hasBitmap = false;

            if (_colorImages.TryGetValue(imgFileName, out Bitmap[] bitmaps))
            {
                hasBitmap = true;
                key.ClickIcon = bitmaps;
            }
            if (_backColorImages.TryGetValue(imgFileName, out bitmaps))
            {
                hasBitmap = true;
                key.ClickIcon = bitmaps;
            }
            if (!hasBitmap)
                key.ClickIcon = LoadBitmap(imgFileName, statusKey);
        }

        if (IniTools.ContainsValue(section, "smallicon"))
        {
            var imgFileName = IniTools.ReadValue(section, "smallicon");
            bool hasBitmap = false;

            if (_colorImages.TryGetValue(imgFileName, out Bitmap[] bitmaps))
            {
                hasBitmap = true;
                key.SmallIcon = bitmaps;
            }

            if (_backColorImages.TryGetValue(imgFileName, out bitmaps))
            {
                hasBitmap = true;
                key.SmallIcon = bitmaps;
            }

            if (!hasBitmap)
                key.SmallIcon = LoadBitmap(imgFileName, statusKey);
        }

        if (IniTools.ContainsValue(section, "smallclickicon"))
        {
            var imgFileName = IniTools.ReadValue(section, "smallclickicon");
            bool hasBitmap = false;

            if (_colorImages.TryGetValue(imgFileName, out Bitmap[] bitmaps))
            {
                hasBitmap = true;
                key.SmallClickIcon = bitmaps;
            }

            if (_backColorImages.TryGetValue(imgFileName, out bitmaps))
            {
                hasBitmap = true;
                key.SmallClickIcon = bitmaps;
            }

            if (!hasBitmap)
                key.SmallClickIcon = LoadBitmap(imgFileName, statusKey);

        }

        // btnclickimage checks only _colorImages before loading files, and replaces any pressed
        // image set by the color stages above.
        if (IniTools.ContainsValue(section, "btnclickimage"))
        {

            var imgFileName = IniTools.ReadValue(section, "btnclickimage");
            if (_colorImages.TryGetValue(imgFileName, out Bitmap[] bitmaps))
                key.BtnClickImage = bitmaps;
            else
                key.BtnClickImage = LoadBitmap(imgFileName, statusKey);

        }


        // btnbackimage comes after every background color stage, so it decides the final
        // background image.
        if (IniTools.ContainsValue(section, "btnbackimage"))
        {
            var imgFileName = IniTools.ReadValue(section, "btnbackimage");
            bool hasBitmap = false;
            if (_colorImages.TryGetValue(imgFileName, out Bitmap[] bitmaps))
            {
                hasBitmap = true;
                key.BtnBackImage = bitmaps;
            }

            if (_backColorImages.TryGetValue(imgFileName, out bitmaps))
            {
                hasBitmap = true;
                key.BtnBackImage = bitmaps;
            }

            if (!hasBitmap)
                key.BtnBackImage = LoadBitmap(imgFileName, statusKey);
        }

        // Without pos, the key keeps the position value a new or cloned key holds; the row layout
        // acts only on -1, 0 and 1.
        if (IniTools.ContainsValue(section, "pos"))
        {
            key.Position = IniTools.ReadValue<int>(section, "pos");
        }

        return key;
    }

    /// <summary>
    /// Applies one INI section's keyboard-level settings to a keyboard. It runs first for the
    /// keyboard section on the template, then for each layout section on a clone. Settings absent
    /// from a section leave the existing value, except Width, CandiSpilt, AutoReturnMainKeyboard,
    /// BlockReload, Blob, PreviewBackColor and PreviewColor, which are always written. It reads
    /// _colors and the image tables, so those must be filled first.
    /// </summary>
    private static void LoadCopyKeyBoard(Context context, string section, CustomKeyboard keyboard)
    {
        // In floating landscape mode, LandscapeWidth sets the width, either as a percent of the
        // window width or as a dp value; 0% means full width, and 50% of 2340 gives 1170.
        // Otherwise the full window width is used.
        if (ConfigManager.Current.LandspaceFloat)
        {
            if (context.Resources?.Configuration?.Orientation == Orientation.Landscape)
            {
                var landscapeWidth = ConfigManager.Current.LandscapeWidth;
                float width = 0;
                if (landscapeWidth.Contains('%'))
                {
                    float x = landscapeWidth.Replace("%", "").ToFloat();
                    if (x == 0)
                        width = _windowWidth;
                    else
                        width = _windowWidth * (x / 100);
                    keyboard.Width = width;
                }
                else
                {
                    width = landscapeWidth.ToFloat();
                    keyboard.Width = Dpi2px(width);
                }

                ConfigManager.Current.LandscapeRawWidth = keyboard.Width;
            }
            else
            {
                keyboard.Width = _windowWidth;
            }
        }
        else
        {
            keyboard.Width = _windowWidth;
        }

        //按键的宽度和高度需要放大
        var default_width = 40F;
        // The default key width is a percent of the width inside the configured paddings, with 0%
        // meaning 40 dp; plain numbers are dp. Without a width value, DefaultWidth is left as it
        // was.
        if (IniTools.ContainsValue(section, "width"))
        {
            var value = IniTools.ReadValue(section, "width");
            if (value.Contains('%'))
            {
                float x = value.Replace("%", "").ToFloat();
                if (x == 0)
                    default_width = Dpi2px(40);
                else
                    default_width = (keyboard.Width - ConfigManager.Current.PaddingLeft - ConfigManager.Current.PaddingRight) * (x / 100);

                keyboard.DefaultWidth = default_width;
            }
            else
            {
                default_width = value.ToFloat();
                keyboard.DefaultWidth = Dpi2px(default_width);
            }
        }

        var default_height = 40F;
        // The default key height is a percent of the window height, with 0% meaning 40 dp, or a
        // plain dp value.
        if (IniTools.ContainsValue(section, "height"))
        {
            var value = IniTools.ReadValue(section, "height");
            if (value.Contains('%'))
            {
                float x = value.Replace("%", "").ToFloat();
                if (x == 0)
                    default_height = Dpi2px(40);
                else
                    default_height = _windowHeight * (x / 100);

                keyboard.DefaultHeight = default_height;
            }
            else
            {
                default_height = IniTools.ReadValue<float>(section, "height");
                keyboard.DefaultHeight = Dpi2px(default_height);
            }

        }

        // symbol_tab is a fixed section, not the one passed in, so every call reads the same tabs.
        // The dictionary is replaced only when that section has entries.
        var join_symbol_tab_section = IniTools.ReadKeys("symbol_tab");
        if (join_symbol_tab_section != null && join_symbol_tab_section.Any())
        {
            keyboard.SymbolTabs = [];
            foreach (var item in join_symbol_tab_section)
            {
                var value = IniTools.ReadValue("symbol_tab", item);
                keyboard.SymbolTabs.Add(item, value);
            }
        }

        if (IniTools.ContainsValue(section, "multitouchleft"))
        {
            keyboard.MultiTouchLeft = IniTools.ReadValue<int>(section, "multitouchleft");

        }

        if (IniTools.ContainsValue(section, "multitouchright"))
        {
            keyboard.MultiTouchRight = IniTools.ReadValue<int>(section, "multitouchright");
        }

        // Candidate bar height in dp; LoadKeyboards later fills it with the status height when it
        // is still 0.
        if (IniTools.ContainsValue(section, "candiheight"))
        {

            int x = IniTools.ReadValue<int>(section, "candiheight");
            keyboard.CandiHeight = Dpi2px(x);
        }

        // The float code and float candidate offsets, paddings, sizes and radii below are stored
        // as raw integers, without dp conversion.
        if (IniTools.ContainsValue(section, "floatcodexoffset"))
        {

            keyboard.FloatCodeXOffset = IniTools.ReadValue<int>(section, "floatcodexoffset");
        }

        if (IniTools.ContainsValue(section, "floatcodeyoffset"))
        {
            keyboard.FloatCodeYOffset = IniTools.ReadValue<int>(section, "floatcodeyoffset");
        }

        if (IniTools.ContainsValue(section, "floatcodepadtop"))
        {
            keyboard.FloatCodePaddingTop = IniTools.ReadValue<int>(section, "floatcodepadtop");
        }

        if (IniTools.ContainsValue(section, "floatcodepadbottom"))
        {
            keyboard.FloatCodePaddingBottom = IniTools.ReadValue<int>(section, "floatcodepadbottom");
        }

        if (IniTools.ContainsValue(section, "floatcodepadleft"))
        {
            keyboard.FloatCodePaddingLeft = IniTools.ReadValue<int>(section, "floatcodepadleft");
        }

        if (IniTools.ContainsValue(section, "floatcodepadright"))
        {
            keyboard.FloatCodePaddingRight = IniTools.ReadValue<int>(section, "floatcodepadright");
        }

        if (IniTools.ContainsValue(section, "floatcodesize"))
        {
            keyboard.FloatCodeTextSize = IniTools.ReadValue<int>(section, "floatcodesize");
        }

        if (IniTools.ContainsValue(section, "floatcodebackradius"))
        {
            keyboard.FloatCodeBackRadius = IniTools.ReadValue<int>(section, "floatcodebackradius");
        }

        if (IniTools.ContainsValue(section, "floatcandixoffset"))
        {
            keyboard.FloatCandiXOffset = IniTools.ReadValue<int>(section, "floatcandixoffset");
        }

        if (IniTools.ContainsValue(section, "floatcandiyoffset"))
        {
            keyboard.FloatCandiYOffset = IniTools.ReadValue<int>(section, "floatcandiyoffset");
        }

        if (IniTools.ContainsValue(section, "floatcandipadtop"))
        {
            keyboard.FloatCandiPaddingTop = IniTools.ReadValue<int>(section, "floatcandipadtop");
        }

        if (IniTools.ContainsValue(section, "floatcandipadbottom"))
        {
            keyboard.FloatCandiPaddingBottom = IniTools.ReadValue<int>(section, "floatcandipadbottom");
        }

        if (IniTools.ContainsValue(section, "floatcandipadleft"))
        {
            keyboard.FloatCandiPaddingLeft = IniTools.ReadValue<int>(section, "floatcandipadleft");
        }

        if (IniTools.ContainsValue(section, "floatcandipadright"))
        {
            keyboard.FloatCandiPaddingRight = IniTools.ReadValue<int>(section, "floatcandipadright");
        }

        if (IniTools.ContainsValue(section, "floatcandisize"))
        {
            keyboard.FloatCandiTextSize = IniTools.ReadValue<int>(section, "floatcandisize");
        }

        if (IniTools.ContainsValue(section, "floatcandicodesize"))
        {
            keyboard.FloatCandiCodeSize = IniTools.ReadValue<int>(section, "floatcandicodesize");
        }

        if (IniTools.ContainsValue(section, "floatcandiordersize"))
        {
            keyboard.FloatCandiOrderSize = IniTools.ReadValue<int>(section, "floatcandiordersize");
        }

        if (IniTools.ContainsValue(section, "floatcandibackradius"))
        {
            keyboard.FloatCandiBackRadius = IniTools.ReadValue<int>(section, "floatcandibackradius");
        }

        if (IniTools.ContainsValue(section, "floatcandielevation"))
        {
            keyboard.FloatCandiElevation = IniTools.ReadValue<int>(section, "floatcandielevation");
        }

        if (IniTools.ContainsValue(section, "floatcandishadowmargin"))
        {
            keyboard.FloatShadowMargin = IniTools.ReadValue<int>(section, "floatcandishadowmargin");
        }

        if (IniTools.ContainsValue(section, "floatcandishadowadius"))
        {
            keyboard.FloatShadowRadius = IniTools.ReadValue<int>(section, "floatcandishadowadius");
        }

        if (IniTools.ContainsValue(section, "floatcandiborderwidth"))
        {
            keyboard.FloatCandiBorderWidth = IniTools.ReadValue<int>(section, "floatcandiborderwidth");
        }

        if (IniTools.ContainsValue(section, "floatcodeborderwidth"))
        {
            keyboard.FloatCodeBorderWidth = IniTools.ReadValue<int>(section, "floatcodeborderwidth");
        }

        if (IniTools.ContainsValue(section, "floatcodeminwidth"))
        {
            // Minimum sizes are the exception: they are converted from dp, then truncated to int.
            keyboard.FloatCodeMinWidth = (int)IniTools.ReadValue<float>(section, "floatcodeminwidth").Dpi2Px();
        }

        if (IniTools.ContainsValue(section, "floatcodeminheight"))
        {
            keyboard.FloatCodeMinHeight = (int)IniTools.ReadValue<float>(section, "floatcodeminheight").Dpi2Px();
        }

        if (IniTools.ContainsValue(section, "floatcandiminwidth"))
        {
            keyboard.FloatCandiMinWidth = (int)IniTools.ReadValue<float>(section, "floatcandiminwidth").Dpi2Px();
        }

        if (IniTools.ContainsValue(section, "floatcandiminheight"))
        {
            keyboard.FloatCandiMinHeight = (int)IniTools.ReadValue<float>(section, "floatcandiminheight").Dpi2Px();
        }

        if (IniTools.ContainsValue(section, "floatdefaultxoffset"))
        {
            keyboard.FloatDefaultXOffset = IniTools.ReadValue<int>(section, "floatdefaultxoffset");
        }

        if (IniTools.ContainsValue(section, "floatdefaultyoffset"))
        {
            keyboard.FloatDefaultYOffset = IniTools.ReadValue<int>(section, "floatdefaultyoffset");
        }

        if (IniTools.ContainsValue(section, "floatcheckxoffset"))
        {
            keyboard.FloatCheckXOffset = IniTools.ReadValue<int>(section, "floatcheckxoffset");
        }

        if (IniTools.ContainsValue(section, "floatcheckyoffset"))
        {
            keyboard.FloatCheckYOffset = IniTools.ReadValue<int>(section, "floatcheckyoffset");
        }

        if (IniTools.ContainsValue(section, "small"))
        {
            keyboard.ShowSmall = IniTools.ReadValue<int>(section, "small") == 1;
        }

        if (IniTools.ContainsValue(section, "autotile"))
        {
            keyboard.AutoTile = IniTools.ReadValue<int>(section, "autotile") == 1;
        }

        if (IniTools.ContainsValue(section, "music"))
        {
            keyboard.Music = IniTools.ReadValue(section, "music");
        }
        // Two comma-separated values set left and right separately, so 0.5,0.8 gives [0.5, 0.8]; a
        // single 0.7 gives [0.7, 0.7].
        if (IniTools.ContainsValue(section, "volume"))
        {
            var volume = IniTools.ReadValue(section, "volume");
            if (volume.Contains(','))
            {
                float left = volume.Split(',')[0].ToFloat();
                float right = volume.Split(',')[1].ToFloat();
                keyboard.Volume = [left, right];
            }
            else
            {
                float x = volume.ToFloat();
                keyboard.Volume = [x, x];
            }
        }

        // Text sizes are in sp, converted with Sp2px.
        if (IniTools.ContainsValue(section, "size"))
        {
            keyboard.TextSize = Sp2px(IniTools.ReadValue<float>(section, "size"));
        }

        if (IniTools.ContainsValue(section, "smallsize"))
        {
            keyboard.SmallTextSize =
                Sp2px(IniTools.ReadValue<float>(section, "smallsize"));
        }

        // Mode flags are true only when set to exactly 1.
        if (IniTools.ContainsValue(section, "my"))
        {
            keyboard.IsMy = IniTools.ReadValue<int>(section, "my") == 1;
        }

        if (IniTools.ContainsValue(section, "eng"))
        {
            keyboard.IsEngMode = IniTools.ReadValue<int>(section, "eng") == 1;
        }

        if (IniTools.ContainsValue(section, "upper"))
        {
            keyboard.IsUpperMode = IniTools.ReadValue<int>(section, "upper") == 1;
        }

        if (IniTools.ContainsValue(section, "pairsymbol"))
        {
            keyboard.PairSymbol = IniTools.ReadValue<int>(section, "pairsymbol") == 1;
        }

        if (IniTools.ContainsValue(section, "autopairsymbol"))
        {
            keyboard.AutoPairSymbol = IniTools.ReadValue<int>(section, "autopairsymbol") == 1;
        }

        if (IniTools.ContainsValue(section, "modifymode"))
        {
            keyboard.ModifyKeyboardMode = IniTools.ReadValue<int>(section, "modifymode") == 1;
        }

        if (IniTools.ContainsValue(section, "adjustsymbol"))
        {
            keyboard.AdjustSymbol = IniTools.ReadValue<int>(section, "adjustsymbol") == 1;
        }

        // The keyboard-level horizontal gap is a percent of the window height, with 0% meaning 0,
        // or raw pixels when it is a plain number.
        if (IniTools.ContainsValue(section, "hgap"))
        {
            var value = IniTools.ReadValue(section, "hgap");
            if (value.Contains('%'))
            {
                float x = value.Replace("%", "").ToFloat();
                if (x == 0)
                    keyboard.DefaultHGap = 0;
                else
                    keyboard.DefaultHGap = _windowHeight * (x / 100);
            }
            else
                keyboard.DefaultHGap = IniTools.ReadValue<float>(section, "hgap");

        }

        if (IniTools.ContainsValue(section, "vgap"))
        {
            var value = IniTools.ReadValue(section, "vgap");
            if (value.Contains('%'))
            {
                float x = value.Replace("%", "").ToFloat();
                if (x == 0)
                    keyboard.DefaultVGap = 0;
                else
                    keyboard.DefaultVGap = _windowHeight * (x / 100);
            }
            else
                keyboard.DefaultVGap = IniTools.ReadValue<float>(section, "vgap");
        }

        //候选栏配置
        var candiXOffset = 5;
        // These values are written only while they are still 0. Because Dpi2px(5) is nonzero, the
        // first call on an object always sets them, and later calls on the same object leave them
        // as they are.
        if (IniTools.ContainsValue(section, "candixoffset"))
        {
            candiXOffset = IniTools.ReadValue<int>(section, "candixoffset");
        }
        if (keyboard.CandiXOffset == 0)
            keyboard.CandiXOffset = Dpi2px(candiXOffset);

        var candiYOffset = 5;
        if (IniTools.ContainsValue(section, "candiyoffset"))
        {
            candiYOffset = IniTools.ReadValue<int>(section, "candiyoffset");
        }
        if (keyboard.CandiYOffset == 0)
            keyboard.CandiYOffset = Dpi2px(candiYOffset);

        // The maximum length goes through Dpi2px like the offsets, so the default of 5 becomes 5
        // times the density plus 0.5.
        var maxLength = 5;
        if (IniTools.ContainsValue(section, "candimaxlen"))
        {
            maxLength =
                IniTools.ReadValue<int>(section, "candimaxlen");
        }
        if (keyboard.CandiMaxLength == 0)
            keyboard.CandiMaxLength = Dpi2px(maxLength);

        var candiSpilt = 20;
        if (IniTools.ContainsValue(section, "candispilt"))
        {
            candiSpilt = IniTools.ReadValue<int>(section, "candispilt");
        }
        // CandiSpilt is rewritten on every call and is 20 dp unless the section gives a value.
        keyboard.CandiSpilt = Dpi2px(candiSpilt);

        // This defaults to true when the section lacks it, so a section without returnmain resets
        // any earlier value on this object; blockreload below resets to false the same way.
        if (IniTools.ContainsValue(section, "returnmain"))
        {
            keyboard.AutoReturnMainKeyboard = IniTools.ReadValue<int>(section, "returnmain") == 1;
        }
        else
        {
            keyboard.AutoReturnMainKeyboard = true;
        }

        if (IniTools.ContainsValue(section, "blockreload"))
        {
            keyboard.BlockReload = IniTools.ReadValue<int>(section, "blockreload") == 1;
        }
        else
        {
            keyboard.BlockReload = false;
        }

        if (IniTools.ContainsValue(section, "previewxoffset"))
        {
            keyboard.PreviewXOffset = IniTools.ReadValue<int>(section, "previewxoffset");
        }

        if (IniTools.ContainsValue(section, "previewyoffset"))
        {
            keyboard.PreviewYOffset = IniTools.ReadValue<int>(section, "previewyoffset");
        }

        if (IniTools.ContainsValue(section, "candiautoexpand"))
        {
            keyboard.CandiAutoExpand = IniTools.ReadValue<int>(section, "candiautoexpand");
        }

        if (IniTools.ContainsValue(section, "allcandixoffset"))
        {
            keyboard.AllCandiXOffset = IniTools.ReadValue<int>(section, "allcandixoffset");
        }

        if (IniTools.ContainsValue(section, "allcandiyoffset"))
        {
            keyboard.AllCandiYOffset = IniTools.ReadValue<int>(section, "allcandiyoffset");
        }

        if (IniTools.ContainsValue(section, "allcandipadtop"))
        {
            keyboard.AllCandiPaddingTop = IniTools.ReadValue<int>(section, "allcandipadtop");
        }

        if (IniTools.ContainsValue(section, "allcandipadbottom"))
        {
            keyboard.AllCandiPaddingBottom = IniTools.ReadValue<int>(section, "allcandipadbottom");
        }

        if (IniTools.ContainsValue(section, "allcandipadleft"))
        {
            keyboard.AllCandiPaddingLeft = IniTools.ReadValue<int>(section, "allcandipadleft");
        }

        if (IniTools.ContainsValue(section, "allcandipadright"))
        {
            keyboard.AllCandiPaddingRight = IniTools.ReadValue<int>(section, "allcandipadright");
        }

        if (IniTools.ContainsValue(section, "allcanditextsize"))
        {

            keyboard.AllCandiTextSize = IniTools.ReadValue<float>(section, "allcanditextsize");
        }

        if (IniTools.ContainsValue(section, "allcandibtn"))
        {

            keyboard.AllCandiButton = IniTools.ReadValue(section, "allcandibtn");
        }

        if (IniTools.ContainsValue(section, "blockengjump"))
        {

            keyboard.BlockEngJump = IniTools.ReadValue<int>(section, "blockengjump") == 1;
        }

        if (IniTools.ContainsValue(section, "blockreturnmainkey"))
        {

            keyboard.BloackReturnToMainKeys = IniTools.ReadValue(section, "blockreturnmainkey");
        }

        if (IniTools.ContainsValue(section, "touchxoffset"))
        {

            keyboard.TouchXOffset = IniTools.ReadValue<float>(section, "touchxoffset").Dpi2Px();
        }

        if (IniTools.ContainsValue(section, "touchyoffset"))
        {

            keyboard.TouchYOffset = IniTools.ReadValue<float>(section, "touchyoffset").Dpi2Px();
        }

        //小字母键
        if (IniTools.ContainsValue(section, "smallxoffset1"))
        {

            keyboard.SmallXOffset1 = IniTools.ReadValue<float>(section, "smallxoffset1").Dpi2Px();
        }

        if (IniTools.ContainsValue(section, "smallyoffset1"))
        {

            keyboard.SmallYOffset1 = IniTools.ReadValue<float>(section, "smallyoffset1").Dpi2Px();
        }

        if (IniTools.ContainsValue(section, "smallxoffset2"))
        {
            keyboard.SmallXOffset2 = IniTools.ReadValue<float>(section, "smallxoffset2").Dpi2Px();
        }

        if (IniTools.ContainsValue(section, "smallyoffset2"))
        {

            keyboard.SmallYOffset2 = IniTools.ReadValue<float>(section, "smallyoffset2").Dpi2Px();
        }

        //icon
        if (IniTools.ContainsValue(section, "iconxoffset"))
        {

            keyboard.IconXOffset = IniTools.ReadValue<float>(section, "iconxoffset").Dpi2Px();
        }

        if (IniTools.ContainsValue(section, "iconyoffset"))
        {

            keyboard.IconYOffset = IniTools.ReadValue<float>(section, "iconyoffset").Dpi2Px();
        }

        if (IniTools.ContainsValue(section, "smalliconxoffset"))
        {

            keyboard.SmallIconXOffset = IniTools.ReadValue<float>(section, "smalliconxoffset").Dpi2Px();

        }

        if (IniTools.ContainsValue(section, "smalliconyoffset"))
        {

            keyboard.SmallIconYOffset = IniTools.ReadValue<float>(section, "smalliconyoffset").Dpi2Px();
        }

        // LoadKeyboards reads this flag to decide whether to place status keys and reserve the
        // status height.
        if (IniTools.ContainsValue(section, "hasstatuswin"))
        {

            keyboard.HasStatusWin = IniTools.ReadValue<int>(section, "hasstatuswin") == 1;
        }

        if (IniTools.ContainsValue(section, "blob"))
        {

            keyboard.Blob = IniTools.ReadValue<int>(section, "blob") == 1;
        }
        else
        {
            // Without its own value, the blob setting comes from the global configuration on every
            // call.
            keyboard.Blob = ConfigManager.Current.KeyBoardBlob;
        }

        if (IniTools.ContainsValue(section, "borderwidth"))
        {

            keyboard.BorderWidth = IniTools.ReadValue<int>(section, "borderwidth");
        }

        if (IniTools.ContainsValue(section, "imageextendwidth"))
        {

            keyboard.ImageExtendWidth = IniTools.ReadValue<int>(section, "imageextendwidth");

        }

        if (IniTools.ContainsValue(section, "enfirstbigreset"))
        {


            keyboard.ResetEnFisrtBig = IniTools.ReadValue<int>(section, "enfirstbigreset") == 1;
        }

        if (IniTools.ContainsValue(section, "spaceengstatus"))
        {

            keyboard.SpaceShowEngStatus = IniTools.ReadValue<int>(section, "spaceengstatus") == 1;
        }

        // The space-bar English status size is in sp; its offsets just below are raw integers.
        if (IniTools.ContainsValue(section, "spaceengsize"))
        {
            keyboard.SpaceEngSize =
                Sp2px(IniTools.ReadValue<float>(section, "spaceengsize"));
        }

        if (IniTools.ContainsValue(section, "spaceengxoffset"))
        {
            keyboard.SpaceEngXOffset = IniTools.ReadValue<int>(section, "spaceengxoffset");
        }

        if (IniTools.ContainsValue(section, "spaceengyoffset"))
        {
            keyboard.SpaceEngYOffset = IniTools.ReadValue<int>(section, "spaceengyoffset");
        }

        //按键文字位置偏移  键盘级设定偏移
        var textXOffset = 0;
        // Keyboard text offsets are whole dp. A value of 0, or a missing one, leaves the current
        // offset, so a section cannot set it back to 0 this way.
        if (IniTools.ContainsValue(section, "textxoffset"))
        {
            textXOffset = IniTools.ReadValue<int>(section, "textxoffset");
        }
        if (textXOffset != 0)
        {
            keyboard.TextXOffset = Dpi2px(textXOffset);
        }

        var textYOffset = 0;
        if (IniTools.ContainsValue(section, "textyoffset"))
        {
            textYOffset = IniTools.ReadValue<int>(section, "textyoffset");
        }
        if (textYOffset != 0)
        {
            keyboard.TextYOffset = Dpi2px(textYOffset);
        }

        //锁定键 x，x，x
        if (IniTools.ContainsValue(section, "lockbtn"))
        {

            // The lock, clip and symbol button lists are kept as raw strings for other code to
            // parse.
            keyboard.LockBtns = IniTools.ReadValue<string>(section, "lockbtn");
        }

        // The clip panel settings below are raw integers and floats, except the split-button Y
        // offset, which is converted from dp.
        if (IniTools.ContainsValue(section, "clipdrawline"))
        {
            keyboard.ClipDrawLine = IniTools.ReadValue<int>(section, "clipdrawline") == 1;
        }

        if (IniTools.ContainsValue(section, "clipxoffset"))
        {
            keyboard.ClipXOffset = IniTools.ReadValue<int>(section, "clipxoffset");
        }

        if (IniTools.ContainsValue(section, "clipyoffset"))
        {
            keyboard.ClipYOffset = IniTools.ReadValue<int>(section, "clipyoffset");
        }

        if (IniTools.ContainsValue(section, "clippadtop"))
        {
            keyboard.ClipPaddingTop = IniTools.ReadValue<int>(section, "clippadtop");

        }

        if (IniTools.ContainsValue(section, "clippadbottom"))
        {
            keyboard.ClipPaddingBottom = IniTools.ReadValue<int>(section, "clippadbottom");
        }

        if (IniTools.ContainsValue(section, "clippadleft"))
        {
            keyboard.ClipPaddingLeft = IniTools.ReadValue<int>(section, "clippadleft");
        }

        if (IniTools.ContainsValue(section, "clippadright"))
        {
            keyboard.ClipPaddingRight = IniTools.ReadValue<int>(section, "clippadright");
        }

        if (IniTools.ContainsValue(section, "cliptextsize"))
        {

            keyboard.ClipTextSize = IniTools.ReadValue<float>(section, "cliptextsize");
        }

        if (IniTools.ContainsValue(section, "clipbtn"))
        {

            keyboard.ClipBtns = IniTools.ReadValue<string>(section, "clipbtn");
        }

        if (IniTools.ContainsValue(section, "clipspiltpadtop"))
        {
            keyboard.ClipSpiltPaddingTop = IniTools.ReadValue<int>(section, "clipspiltpadtop");
        }

        if (IniTools.ContainsValue(section, "clipspiltpadbottom"))
        {
            keyboard.ClipSpiltPaddingBottom = IniTools.ReadValue<int>(section, "clipspiltpadbottom");
        }

        if (IniTools.ContainsValue(section, "clipspiltpadleft"))
        {
            keyboard.ClipSpiltPaddingLeft = IniTools.ReadValue<int>(section, "clipspiltpadleft");
        }

        if (IniTools.ContainsValue(section, "clipspiltpadright"))
        {
            keyboard.ClipSpiltPaddingRight = IniTools.ReadValue<int>(section, "clipspiltpadright");
        }

        if (IniTools.ContainsValue(section, "clipspiltyoffset"))
        {
            keyboard.ClipSpiltYOffset = IniTools.ReadValue<float>(section, "clipspiltyoffset").Dpi2Px();
        }

        if (IniTools.ContainsValue(section, "clipspilttextsize"))
        {
            keyboard.ClipSpiltTextSize = IniTools.ReadValue<float>(section, "clipspilttextsize");
        }

        if (IniTools.ContainsValue(section, "clipspiltbtn"))
        {

            keyboard.ClipSpiltBtns = IniTools.ReadValue<string>(section, "clipspiltbtn");
        }

        // Symbol panel offsets, paddings and text size are stored raw.
        if (IniTools.ContainsValue(section, "symbolxoffset"))
        {

            keyboard.SymbolXOffset = IniTools.ReadValue<int>(section, "symbolxoffset");
        }

        if (IniTools.ContainsValue(section, "symbolxoffset2"))
        {

            keyboard.SymbolXOffset2 = IniTools.ReadValue<int>(section, "symbolxoffset2");
        }

        if (IniTools.ContainsValue(section, "symbolyoffset"))
        {
            keyboard.SymbolYOffset = IniTools.ReadValue<int>(section, "symbolyoffset");
        }

        if (IniTools.ContainsValue(section, "symbolpadtop"))
        {
            keyboard.SymbolPaddingTop = IniTools.ReadValue<int>(section, "symbolpadtop");

        }

        if (IniTools.ContainsValue(section, "symbolpadbottom"))
        {
            keyboard.SymbolPaddingBottom = IniTools.ReadValue<int>(section, "symbolpadbottom");

        }

        if (IniTools.ContainsValue(section, "symbolpadleft"))
        {
            keyboard.SymbolPaddingLeft = IniTools.ReadValue<int>(section, "symbolpadleft");
        }

        if (IniTools.ContainsValue(section, "symbolpadright"))
        {
            keyboard.SymbolPaddingRight = IniTools.ReadValue<int>(section, "symbolpadright");
        }

        if (IniTools.ContainsValue(section, "symboltextsize"))
        {

            keyboard.SymbolTextSize = IniTools.ReadValue<float>(section, "symboltextsize");
        }

        if (IniTools.ContainsValue(section, "symbolbtn"))
        {

            keyboard.SymbolBtns = IniTools.ReadValue<string>(section, "symbolbtn");
        }

        // Tab offsets, paddings, text size and radius are stored raw.
        if (IniTools.ContainsValue(section, "tabxoffset"))
        {
            keyboard.TabXOffset = IniTools.ReadValue<int>(section, "tabxoffset");
        }

        if (IniTools.ContainsValue(section, "tabyoffset"))
        {
            keyboard.TabYOffset = IniTools.ReadValue<int>(section, "tabyoffset");
        }

        if (IniTools.ContainsValue(section, "tabpadleft"))
        {
            keyboard.TabPaddingLeft = IniTools.ReadValue<int>(section, "tabpadleft");

        }

        if (IniTools.ContainsValue(section, "tabpadright"))
        {
            keyboard.TabPaddingBottom = IniTools.ReadValue<int>(section, "tabpadright");
        }

        if (IniTools.ContainsValue(section, "tabpadtop"))
        {
            keyboard.TabPaddingTop = IniTools.ReadValue<int>(section, "tabpadtop");
        }

        if (IniTools.ContainsValue(section, "tabpadright"))
        {
            keyboard.TabPaddingRight = IniTools.ReadValue<int>(section, "tabpadright");

        }

        if (IniTools.ContainsValue(section, "tabtextsize"))
        {

            keyboard.TabTextSize = IniTools.ReadValue<float>(section, "tabtextsize");
        }

        if (IniTools.ContainsValue(section, "tabradius"))
        {

            keyboard.TabRadius = IniTools.ReadValue<float>(section, "tabradius");
        }

        if (IniTools.ContainsValue(section, "subcontentradius"))
        {

            keyboard.SubContentRadius = IniTools.ReadValue<float>(section, "subcontentradius");
        }

        if (IniTools.ContainsValue(section, "subcontentpadleft"))
        {
            keyboard.SubContentPaddingLeft = IniTools.ReadValue<int>(section, "subcontentpadleft");
        }

        if (IniTools.ContainsValue(section, "subcontentpadright"))
        {
            keyboard.SubContentPaddingBottom = IniTools.ReadValue<int>(section, "subcontentpadright");

        }

        if (IniTools.ContainsValue(section, "subcontentpadtop"))
        {
            keyboard.SubContentPaddingTop = IniTools.ReadValue<int>(section, "subcontentpadtop");

        }

        if (IniTools.ContainsValue(section, "subcontentpadbottom"))
        {
            keyboard.SubContentPaddingRight = IniTools.ReadValue<int>(section, "subcontentpadbottom");
        }

        if (IniTools.ContainsValue(section, "subbtntextsize"))
        {

            keyboard.SubBtnTextSize = IniTools.ReadValue<float>(section, "subbtntextsize");
        }

        if (IniTools.ContainsValue(section, "subbtnradius"))
        {

            keyboard.SubBtnRadius = IniTools.ReadValue<float>(section, "subbtnradius");
        }

        if (IniTools.ContainsValue(section, "subbtnborderwidth"))
        {

            keyboard.SubBtnBorderWidth = IniTools.ReadValue<int>(section, "subbtnborderwidth");
        }

        // Sub-button width and height are converted from dp; the sub-button paddings are raw
        // integers.
        if (IniTools.ContainsValue(section, "subbtnwidth"))
        {
            keyboard.SubBtnWidth = IniTools.ReadValue<float>(section, "subbtnwidth").Dpi2Px();
        }

        if (IniTools.ContainsValue(section, "subbtnheight"))
        {
            keyboard.SubBtnHeight = IniTools.ReadValue<float>(section, "subbtnheight").Dpi2Px();
        }

        if (IniTools.ContainsValue(section, "subbtnpadleft"))
        {
            keyboard.SubBtnPaddingLeft = IniTools.ReadValue<int>(section, "subbtnpadleft");
        }

        if (IniTools.ContainsValue(section, "subbtnpadright"))
        {
            keyboard.SubBtnPaddingBottom = IniTools.ReadValue<int>(section, "subbtnpadright");

        }

        if (IniTools.ContainsValue(section, "subbtnpadtop"))
        {
            keyboard.SubBtnPaddingTop = IniTools.ReadValue<int>(section, "subbtnpadtop");

        }

        if (IniTools.ContainsValue(section, "subbtnpadbottom"))
        {
            keyboard.SubBtnPaddingRight = IniTools.ReadValue<int>(section, "subbtnpadbottom");
        }

        // Item, candidate, tab and clip minimum sizes are converted from dp; item margins and sub
        // paddings are raw integers.
        if (IniTools.ContainsValue(section, "itemminwidth"))
        {
            keyboard.ItemMinWidth = IniTools.ReadValue<float>(section, "itemminwidth").Dpi2Px();
        }

        if (IniTools.ContainsValue(section, "itemminheight"))
        {

            keyboard.ItemMinHeight = IniTools.ReadValue<float>(section, "itemminheight").Dpi2Px();
        }

        if (IniTools.ContainsValue(section, "candiminwidth"))
        {
            keyboard.CandiMinWidth = IniTools.ReadValue<float>(section, "candiminwidth").Dpi2Px();
        }

        if (IniTools.ContainsValue(section, "candiminheight"))
        {

            keyboard.CandiMinHeight = IniTools.ReadValue<float>(section, "candiminheight").Dpi2Px();
        }

        if (IniTools.ContainsValue(section, "tabminwidth"))
        {
            keyboard.TabMinWidth = IniTools.ReadValue<float>(section, "tabminwidth").Dpi2Px();
        }

        if (IniTools.ContainsValue(section, "tabminheight"))
        {
            keyboard.TabMinHeight = IniTools.ReadValue<float>(section, "tabminheight").Dpi2Px();

        }

        if (IniTools.ContainsValue(section, "clipminheight"))
        {
            keyboard.ClipMinHeight = IniTools.ReadValue<float>(section, "clipminheight").Dpi2Px();

        }

        if (IniTools.ContainsValue(section, "itemmarginleft"))
        {

            keyboard.ItemMarginLeft = IniTools.ReadValue<int>(section, "itemmarginleft");

        }

        if (IniTools.ContainsValue(section, "itemmarginright"))
        {
            keyboard.ItemMarginRight = IniTools.ReadValue<int>(section, "itemmarginright");

        }

        if (IniTools.ContainsValue(section, "itemmargintop"))
        {

            keyboard.ItemMarginTop = IniTools.ReadValue<int>(section, "itemmargintop");

        }

        if (IniTools.ContainsValue(section, "itemmarginbottom"))
        {
            keyboard.ItemMarginBottom = IniTools.ReadValue<int>(section, "itemmarginbottom");

        }

        if (IniTools.ContainsValue(section, "subpadtop"))
        {
            keyboard.SubPaddingTop = IniTools.ReadValue<int>(section, "subpadtop");

        }

        if (IniTools.ContainsValue(section, "subpadleft"))
        {
            keyboard.SubPaddingLeft = IniTools.ReadValue<int>(section, "subpadleft");

        }

        if (IniTools.ContainsValue(section, "subpadright"))
        {
            keyboard.SubPaddingRight = IniTools.ReadValue<int>(section, "subpadright");

        }

        // A percent is taken of the window height and truncated, so 2% of 2340 gives 46; plain
        // values must be integers.
        if (IniTools.ContainsValue(section, "subpadbottom"))
        {
            var value = IniTools.ReadValue<string>(section, "subpadbottom");
            if (value.Contains('%'))
            {
                float x = value.Replace("%", "").ToFloat();
                keyboard.SubPaddingBottom = (int)(_windowHeight * (x / 100));

            }
            else
                keyboard.SubPaddingBottom = value.ToInt32();
        }

        // Status and key-region paddings are converted from dp.
        if (IniTools.ContainsValue(section, "statuspadtop"))
        {

            keyboard.StatusPaddingtop = IniTools.ReadValue<float>(section, "statuspadtop").Dpi2Px();

        }

        if (IniTools.ContainsValue(section, "statuspadleft"))
        {

            keyboard.StatusPaddingLeft = IniTools.ReadValue<float>(section, "statuspadleft").Dpi2Px();

        }

        if (IniTools.ContainsValue(section, "statuspadright"))
        {
            keyboard.StatusPaddingRight = IniTools.ReadValue<float>(section, "statuspadright").Dpi2Px();

        }

        if (IniTools.ContainsValue(section, "statuspadbottom"))
        {

            keyboard.StatusPaddingBottom = IniTools.ReadValue<float>(section, "statuspadbottom").Dpi2Px();

        }

        if (IniTools.ContainsValue(section, "keyregionpadtop"))
        {

            keyboard.KeyRegionPaddingTop = IniTools.ReadValue<float>(section, "keyregionpadtop").Dpi2Px();

        }

        if (IniTools.ContainsValue(section, "keyregionpadleft"))
        {

            keyboard.KeyRegionPaddingLeft = IniTools.ReadValue<float>(section, "keyregionpadleft").Dpi2Px();

        }

        if (IniTools.ContainsValue(section, "keyregionpadright"))
        {
            keyboard.KeyRegionPaddingRight = IniTools.ReadValue<float>(section, "keyregionpadright").Dpi2Px();

        }

        if (IniTools.ContainsValue(section, "keyregionpadbottom"))
        {

            keyboard.KeyRegionPaddingBottom = IniTools.ReadValue<float>(section, "keyregionpadbottom").Dpi2Px();
        }

        // Colors from here on resolve a name in _colors first and otherwise parse the value as a
        // color string.
        if (IniTools.ContainsValue(section, "floatcodebackcolor"))
        {
            var color_name = IniTools.ReadValue(section, "floatcodebackcolor");
            if (_colors.TryGetValue(color_name, out Color[] colors))
            {
                keyboard.FloatCodeBackgroundColor = colors;
            }
            else
            {
                keyboard.FloatCodeBackgroundColor = color_name.RgbStringToColors();
            }
        }

        if (IniTools.ContainsValue(section, "floatcandibackcolor"))
        {
            var color_name = IniTools.ReadValue(section, "floatcandibackcolor");
            if (_colors.TryGetValue(color_name, out Color[] colors))
            {
                keyboard.FloatCandiBackgroundColor = colors;
            }
            else
            {
                keyboard.FloatCandiBackgroundColor = color_name.RgbStringToColors();
            }
        }

        if (IniTools.ContainsValue(section, "floatcandibordercolor"))
        {
            var color_name = IniTools.ReadValue(section, "floatcandibordercolor");
            if (_colors.TryGetValue(color_name, out Color[] colors))
            {
                keyboard.FloatCandiBorderColor = colors;
            }
            else
            {
                keyboard.FloatCandiBorderColor = color_name.RgbStringToColors();
            }
        }

        if (IniTools.ContainsValue(section, "floatcodebordercolor"))
        {
            var color_name = IniTools.ReadValue(section, "floatcodebordercolor");
            if (_colors.TryGetValue(color_name, out Color[] colors))
            {
                keyboard.FloatCodeBorderColor = colors;
            }
            else
            {
                keyboard.FloatCodeBorderColor = color_name.RgbStringToColors();
            }
        }

        if (IniTools.ContainsValue(section, "allcandicodecolor"))
        {
            var color_name = IniTools.ReadValue(section, "allcandicodecolor");
            if (_colors.TryGetValue(color_name, out Color[] colors))
            {
                keyboard.AllCandiCodeColor = colors;
            }
            else
            {
                keyboard.AllCandiCodeColor = color_name.RgbStringToColors();
            }
        }

        if (IniTools.ContainsValue(section, "cliplinecolor"))
        {
            var color_name = IniTools.ReadValue(section, "cliplinecolor");
            if (_colors.TryGetValue(color_name, out Color[] colors))
            {
                keyboard.ClipLineColor = colors;
            }
            else
            {
                keyboard.ClipLineColor = color_name.RgbStringToColors();
            }
        }

        if (IniTools.ContainsValue(section, "itemtextcolor"))
        {
            var color_name = IniTools.ReadValue(section, "itemtextcolor");
            if (_colors.TryGetValue(color_name, out Color[] colors))
            {
                keyboard.ItemTextColor = colors;
            }
            else
            {
                keyboard.ItemTextColor = color_name.RgbStringToColors();
            }
        }


        if (IniTools.ContainsValue(section, "tabitemcolor"))
        {
            var color_name = IniTools.ReadValue(section, "tabitemcolor");
            if (_colors.TryGetValue(color_name, out Color[] colors))
            {
                keyboard.TabItemColor = colors;
            }
            else
            {
                keyboard.TabItemColor = color_name.RgbStringToColors();
            }
        }

        if (IniTools.ContainsValue(section, "tabbackcolor"))
        {
            var color_name = IniTools.ReadValue(section, "tabbackcolor");
            if (_colors.TryGetValue(color_name, out Color[] colors))
            {
                keyboard.TabBackColor = colors;
            }
            else
            {
                keyboard.TabBackColor = color_name.RgbStringToColors();
            }
        }

        if (IniTools.ContainsValue(section, "subcontentbackcolor"))
        {
            var color_name = IniTools.ReadValue(section, "subcontentbackcolor");
            if (_colors.TryGetValue(color_name, out Color[] colors))
            {
                keyboard.SubContentBackColor = colors;
            }
            else
            {
                keyboard.SubContentBackColor = color_name.RgbStringToColors();
            }
            // The image is reset before the lookup, so a section with a plain color clears an
            // image set earlier on this object.
            keyboard.SubContentBackImage = null;
            if (_colorImages.TryGetValue(color_name, out Bitmap[] image))
                keyboard.SubContentBackImage = image;

            if (_backColorImages.TryGetValue(color_name, out image))
                keyboard.SubContentBackImage = image;
        }

        if (IniTools.ContainsValue(section, "tabcheckedcolor"))
        {
            var color_name = IniTools.ReadValue(section, "tabcheckedcolor");
            if (_colors.TryGetValue(color_name, out Color[] colors))
            {
                keyboard.TabCheckedColor = colors;
            }
            else
            {
                keyboard.TabCheckedColor = color_name.RgbStringToColors();
            }
        }

        if (IniTools.ContainsValue(section, "color"))
        {
            var color_name = IniTools.ReadValue(section, "color");
            if (_colors.TryGetValue(color_name, out Color[] colors))
            {
                keyboard.DefaultColor = colors;
            }
            else
            {
                keyboard.DefaultColor = color_name.RgbStringToColors();
            }
        }

        if (IniTools.ContainsValue(section, "click_color"))
        {
            var color_name = IniTools.ReadValue(section, "click_color");
            if (_colors.TryGetValue(color_name, out Color[] colors))
            {
                keyboard.DefaultClickColor = colors;
            }
            else
            {
                keyboard.DefaultClickColor = color_name.RgbStringToColors();
            }
        }

        if (IniTools.ContainsValue(section, "spaceengcolor"))
        {
            var color_name = IniTools.ReadValue(section, "spaceengcolor");
            if (_colors.TryGetValue(color_name, out Color[] colors))
            {
                keyboard.SpaceEngColor = colors;
            }
            else
            {
                keyboard.SpaceEngColor = color_name.RgbStringToColors();
            }
        }

        if (IniTools.ContainsValue(section, "backcolor"))
        {
            var color_name = IniTools.ReadValue(section, "backcolor");
            if (_colors.TryGetValue(color_name, out Color[] colors))
            {
                keyboard.DefaultBackColor = colors;
            }
            else
            {
                keyboard.DefaultBackColor = color_name.RgbStringToColors();
            }
            // The same reset rule applies; images named here can come from either table, and
            // _backColorImages wins.
            keyboard.BackImage = null;
            if (_colorImages.TryGetValue(color_name, out Bitmap[] image))
                keyboard.BackImage = image;

            if (_backColorImages.TryGetValue(color_name, out image))
                keyboard.BackImage = image;
        }

        if (IniTools.ContainsValue(section, "btnbordercolor"))
        {
            var color_name = IniTools.ReadValue(section, "btnbordercolor");
            if (_colors.TryGetValue(color_name, out Color[] colors))
            {
                keyboard.BtnBorderColor = colors;
            }
            else
            {
                keyboard.BtnBorderColor = color_name.RgbStringToColors();
            }
        }

        if (IniTools.ContainsValue(section, "keyregionbackcolor"))
        {
            var color_name = IniTools.ReadValue(section, "keyregionbackcolor");
            if (_colors.TryGetValue(color_name, out Color[] colors))
            {
                keyboard.KeyRegionBackColor = colors;
            }
            else
            {
                keyboard.KeyRegionBackColor = color_name.RgbStringToColors();
            }
            // The key-region image is looked up only in _colorImages.
            keyboard.KeyRegionBackImage = null;

            if (_colorImages.TryGetValue(color_name, out Bitmap[] image))
                keyboard.KeyRegionBackImage = image;
        }

        if (IniTools.ContainsValue(section, "backlightcolor"))
        {
            var color_name = IniTools.ReadValue(section, "backlightcolor");
            if (_colors.TryGetValue(color_name, out Color[] colors))
            {
                keyboard.BackLightColor = colors;
            }
            else
            {
                keyboard.BackLightColor = color_name.RgbStringToColors();
            }
        }

        if (IniTools.ContainsValue(section, "statusbackcolor"))
        {
            var color_name = IniTools.ReadValue(section, "statusbackcolor");
            if (_colors.TryGetValue(color_name, out Color[] colors))
            {
                keyboard.StatusBackColor = colors;
            }
            else
            {
                keyboard.StatusBackColor = color_name.RgbStringToColors();
            }

            // The status background follows the same reset-then-lookup rule.
            keyboard.StatusBackImage = null;
            if (_colorImages.TryGetValue(color_name, out Bitmap[] image))
                keyboard.StatusBackImage = image;

            if (_backColorImages.TryGetValue(color_name, out image))
                keyboard.StatusBackImage = image;
        }

        if (IniTools.ContainsValue(section, "btnbackcolor"))
        {
            var color_name = IniTools.ReadValue(section, "btnbackcolor");
            if (_colors.TryGetValue(color_name, out Color[] colors))
            {
                keyboard.BtnBackColor = colors;
            }
            else
            {
                keyboard.BtnBackColor = color_name.RgbStringToColors();
            }

            // The button background image follows the same rule, and CreateCustomKey later copies
            // it to keys without their own background.
            keyboard.BtnBackImage = null;
            if (_colorImages.TryGetValue(color_name, out Bitmap[] image))
                keyboard.BtnBackImage = image;

            if (_backColorImages.TryGetValue(color_name, out image))
                keyboard.BtnBackImage = image;
        }

        // backimage runs after backcolor, so its image wins. A name that neither table holds
        // leaves BackImage null.
        if (IniTools.ContainsValue(section, "backimage"))
        {
            var color_name = IniTools.ReadValue(section, "backimage");
            keyboard.BackImage = null;
            if (_colorImages.TryGetValue(color_name, out Bitmap[] image))
                keyboard.BackImage = image;

            if (_backColorImages.TryGetValue(color_name, out image))
                keyboard.BackImage = image;
        }

        if (IniTools.ContainsValue(section, "smallcolor"))
        {
            var color_name = IniTools.ReadValue(section, "smallcolor");
            if (_colors.TryGetValue(color_name, out Color[] colors))
            {
                keyboard.SmallColor = colors;
            }
            else
            {
                keyboard.SmallColor = color_name.RgbStringToColors();
            }
        }

        if (IniTools.ContainsValue(section, "candicolor"))
        {
            var color_name = IniTools.ReadValue(section, "candicolor");
            if (_colors.TryGetValue(color_name, out Color[] colors))
            {
                keyboard.CandiColor = colors;
            }
            else
            {
                keyboard.CandiColor = color_name.RgbStringToColors(true);
            }
        }

        if (IniTools.ContainsValue(section, "floatcandicolor"))
        {
            var color_name = IniTools.ReadValue(section, "floatcandicolor");
            if (_colors.TryGetValue(color_name, out Color[] colors))
            {
                keyboard.FloatCandiColor = colors;
            }
            else
            {
                keyboard.FloatCandiColor = color_name.RgbStringToColors(true);
            }
        }

        if (IniTools.ContainsValue(section, "floatcandinightcolor"))
        {
            var color_name = IniTools.ReadValue(section, "floatcandinightcolor");
            if (_colors.TryGetValue(color_name, out Color[] colors))
            {
                keyboard.FloatCandiNightColor = colors;
            }
            else
            {
                keyboard.FloatCandiNightColor = color_name.RgbStringToColors(true);
            }
        }

        if (IniTools.ContainsValue(section, "floatcandidualcolor"))
        {
            var color_name = IniTools.ReadValue(section, "floatcandidualcolor");
            if (_colors.TryGetValue(color_name, out Color[] colors))
            {
                keyboard.FloatCandiDualColor = colors;
            }
            else
            {
                keyboard.FloatCandiDualColor = color_name.RgbStringToColors(true);
            }
        }

        if (IniTools.ContainsValue(section, "floatcandiassoccolor"))
        {
            var color_name = IniTools.ReadValue(section, "floatcandiassoccolor");
            if (_colors.TryGetValue(color_name, out Color[] colors))
            {
                keyboard.FloatCandiAssocColor = colors;
            }
            else
            {
                keyboard.FloatCandiAssocColor = color_name.RgbStringToColors(true);
            }
        }

        if (IniTools.ContainsValue(section, "floatcandiordercolor"))
        {
            var color_name = IniTools.ReadValue(section, "floatcandiordercolor");
            if (_colors.TryGetValue(color_name, out Color[] colors))
            {
                keyboard.FloatCandiOrderColor = colors;
            }
            else
            {
                keyboard.FloatCandiOrderColor = color_name.RgbStringToColors(true);
            }
        }

        if (IniTools.ContainsValue(section, "floatcandiselordercolor"))
        {
            var color_name = IniTools.ReadValue(section, "floatcandiselordercolor");
            if (_colors.TryGetValue(color_name, out Color[] colors))
            {
                keyboard.FloatCandiSelOrderColor = colors;
            }
            else
            {
                keyboard.FloatCandiSelOrderColor = color_name.RgbStringToColors(true);
            }
        }

        if (IniTools.ContainsValue(section, "floatcandicodecolor"))
        {
            var color_name = IniTools.ReadValue(section, "floatcandicodecolor");
            if (_colors.TryGetValue(color_name, out Color[] colors))
            {
                keyboard.FloatCandiCodeColor = colors;
            }
            else
            {
                keyboard.FloatCandiCodeColor = color_name.RgbStringToColors(true);
            }
        }

        if (IniTools.ContainsValue(section, "floatcandiselcolor"))
        {
            var color_name = IniTools.ReadValue(section, "floatcandiselcolor");
            if (_colors.TryGetValue(color_name, out Color[] colors))
            {
                keyboard.FloatCandiSelColor = colors;
            }
            else
            {
                keyboard.FloatCandiSelColor = color_name.RgbStringToColors(true);
            }
        }

        if (IniTools.ContainsValue(section, "floatcandiselcodecolor"))
        {
            var color_name = IniTools.ReadValue(section, "floatcandiselcodecolor");
            if (_colors.TryGetValue(color_name, out Color[] colors))
            {
                keyboard.FloatCandiSelCodeColor = colors;
            }
            else
            {
                keyboard.FloatCandiSelCodeColor = color_name.RgbStringToColors(true);
            }
        }

        if (IniTools.ContainsValue(section, "floatcodecolor"))
        {
            var color_name = IniTools.ReadValue(section, "floatcodecolor");
            if (_colors.TryGetValue(color_name, out Color[] colors))
            {
                keyboard.FloatCodeColor = colors;
            }
            else
            {
                keyboard.FloatCodeColor = color_name.RgbStringToColors(true);
            }
        }

        if (IniTools.ContainsValue(section, "candicolor"))
        {
            var color_name = IniTools.ReadValue(section, "candicolor");
            if (_colors.TryGetValue(color_name, out Color[] colors))
            {
                keyboard.CandiColor = colors;
            }
            else
            {
                keyboard.CandiColor = color_name.RgbStringToColors(true);
            }
        }

        if (IniTools.ContainsValue(section, "candinightcolor"))
        {
            var color_name = IniTools.ReadValue(section, "candinightcolor");
            if (_colors.TryGetValue(color_name, out Color[] colors))
            {
                keyboard.CandiNightColor = colors;
            }
            else
            {
                keyboard.CandiNightColor = color_name.RgbStringToColors(true);
            }
        }

        if (IniTools.ContainsValue(section, "candidualcolor"))
        {
            var color_name = IniTools.ReadValue(section, "candidualcolor");
            if (_colors.TryGetValue(color_name, out Color[] colors))
            {
                keyboard.CandiDualColor = colors;
            }
            else
            {
                keyboard.CandiDualColor = color_name.RgbStringToColors(false); ;
            }
        }

        if (IniTools.ContainsValue(section, "candiassoccolor"))
        {
            var color_name = IniTools.ReadValue(section, "candiassoccolor");
            if (_colors.TryGetValue(color_name, out Color[] colors))
            {
                keyboard.CandiAssocColor = colors;
            }
            else
            {
                keyboard.CandiAssocColor = color_name.RgbStringToColors(false); ;
            }
        }

        if (IniTools.ContainsValue(section, "othercandicolor"))
        {
            var color_name = IniTools.ReadValue(section, "othercandicolor");
            if (_colors.TryGetValue(color_name, out Color[] colors))
            {
                keyboard.OtherCandiColor = colors;
            }
            else
            {
                keyboard.OtherCandiColor = color_name.RgbStringToColors(false);
            }
        }

        if (IniTools.ContainsValue(section, "candicodecolor"))
        {
            var color_name = IniTools.ReadValue(section, "candicodecolor");
            if (_colors.TryGetValue(color_name, out Color[] colors))
            {
                keyboard.CandiCodeColor = colors;
            }
            else
            {
                keyboard.CandiCodeColor = color_name.RgbStringToColors(false);

            }
        }

        if (IniTools.ContainsValue(section, "candiordercolor"))
        {
            var color_name = IniTools.ReadValue(section, "candiordercolor");
            if (_colors.TryGetValue(color_name, out Color[] colors))
            {
                keyboard.CandiOrderColor = colors;
            }
            else
            {
                keyboard.CandiOrderColor = color_name.RgbStringToColors(false);

            }
        }

        if (IniTools.ContainsValue(section, "candiselcolor"))
        {
            var color_name = IniTools.ReadValue(section, "candiselcolor");
            if (_colors.TryGetValue(color_name, out Color[] colors))
            {
                keyboard.CandiSelColor = colors;
            }
            else
            {
                keyboard.CandiSelColor = color_name.RgbStringToColors(false);

            }
        }

        if (IniTools.ContainsValue(section, "candiselcodecolor"))
        {
            var color_name = IniTools.ReadValue(section, "candiselcodecolor");
            if (_colors.TryGetValue(color_name, out Color[] colors))
            {
                keyboard.CandiSelCodeColor = colors;
            }
            else
            {
                keyboard.CandiSelCodeColor = color_name.RgbStringToColors(false);

            }
        }

        if (IniTools.ContainsValue(section, "candiselordercolor"))
        {
            var color_name = IniTools.ReadValue(section, "candiselordercolor");
            if (_colors.TryGetValue(color_name, out Color[] colors))
            {
                keyboard.CandiSelOrderColor = colors;
            }
            else
            {
                keyboard.CandiSelOrderColor = color_name.RgbStringToColors(false);

            }
        }

        // Button, keyboard, status and key-region radii are stored without dp conversion.
        if (IniTools.ContainsValue(section, "radius"))
        {
            keyboard.BtnRadius = IniTools.ReadValue<float>(section, "radius");
        }

        if (IniTools.ContainsValue(section, "keyboardradius"))
        {
            keyboard.KeyboardRadius = IniTools.ReadValue<float>(section, "keyboardradius");
        }

        if (IniTools.ContainsValue(section, "statusradius"))
        {
            keyboard.StatusRadius = IniTools.ReadValue<int>(section, "statusradius");
        }

        if (IniTools.ContainsValue(section, "keyregionradius"))
        {
            keyboard.KeyRegionRadius = IniTools.ReadValue<int>(section, "keyregionradius");

        }

        if (IniTools.ContainsValue(section, "subbtntextcolor"))
        {
            var color_name = IniTools.ReadValue(section, "subbtntextcolor");
            if (_colors.TryGetValue(color_name, out Color[] colors))
            {
                keyboard.SubBtnTextColor = colors;
            }
            else
            {
                keyboard.SubBtnTextColor = color_name.RgbStringToColors();
            }
        }

        if (IniTools.ContainsValue(section, "btnclickcolor"))
        {
            var color_name =
                    IniTools.ReadValue(section, "btnclickcolor");
            if (_colors.TryGetValue(color_name, out Color[] colors))
            {
                keyboard.BtnClickColor = colors;
            }
            else
            {
                keyboard.BtnClickColor = color_name.RgbStringToColors();
            }

            // The pressed button image looks only in _colorImages, after being reset to null.
            keyboard.BtnClickImage = null;
            if (_colorImages.TryGetValue(color_name, out Bitmap[] image))
                keyboard.BtnClickImage = image;

        }

        if (IniTools.ContainsValue(section, "subbtnbackcolor"))
        {
            var color_name = IniTools.ReadValue(section, "subbtnbackcolor");
            if (_colors.TryGetValue(color_name, out Color[] colors))
            {
                keyboard.SubBtnBackColor = colors;
            }
            else
            {
                keyboard.SubBtnBackColor = color_name.RgbStringToColors();
            }

            // The sub-button background image is not reset first, so it keeps an earlier image
            // when neither table has this name.
            if (_colorImages.TryGetValue(color_name, out Bitmap[] image))
                keyboard.SubBtnBackImage = image;

            if (_backColorImages.TryGetValue(color_name, out image))
                keyboard.SubBtnBackImage = image;
        }

        if (IniTools.ContainsValue(section, "subbtnbordercolor"))
        {
            var color_name = IniTools.ReadValue(section, "subbtnbordercolor");
            if (_colors.TryGetValue(color_name, out Color[] colors))
            {
                keyboard.SubBtnBorderColor = colors;
            }
            else
            {
                keyboard.SubBtnBorderColor = color_name.RgbStringToColors();
            }
        }

        if (IniTools.ContainsValue(section, "subbtnclickcolor"))
        {
            var color_name = IniTools.ReadValue(section, "subbtnclickcolor");
            if (_colors.TryGetValue(color_name, out Color[] colors))
            {
                keyboard.SubBtnClickColor = colors;
            }
            else
            {
                keyboard.SubBtnClickColor = color_name.RgbStringToColors();
            }

            // The sub-button pressed image checks _colorImages, then _clickColorImages, which wins
            // when both hold the name.
            if (_colorImages.TryGetValue(color_name, out Bitmap[] image))
                keyboard.SubBtnClickImage = image;

            if (_clickColorImages.TryGetValue(color_name, out image))
                keyboard.SubBtnClickImage = image;

        }

        if (IniTools.ContainsValue(section, "previewbackcolor"))
        {
            var color_name = IniTools.ReadValue(section, "previewbackcolor");
            if (_colors.TryGetValue(color_name, out Color[] colors))
            {
                keyboard.PreviewBackColor = colors;
            }
            else
            {
                keyboard.PreviewBackColor = color_name.RgbStringToColors();
            }
        }
        else
        {
            // Falls back to the button background: the value this method set above when the
            // section has btnbackcolor, otherwise the value already on the keyboard.
            keyboard.PreviewBackColor = keyboard.BtnBackColor;
        }

        if (IniTools.ContainsValue(section, "clipspiltbtncheckcolor"))
        {
            var color_name = IniTools.ReadValue(section, "clipspiltbtncheckcolor");
            if (_colors.TryGetValue(color_name, out Color[] colors))
            {
                keyboard.ClipSpiltBtnCheckColor = colors;
            }
            else
            {
                keyboard.ClipSpiltBtnCheckColor = color_name.RgbStringToColors();
            }
        }

        if (IniTools.ContainsValue(section, "clipspiltcheckcolor"))
        {
            var color_name = IniTools.ReadValue(section, "clipspiltcheckcolor");
            if (_colors.TryGetValue(color_name, out Color[] colors))
            {
                keyboard.ClipSpiltTextCheckColor = colors;
            }
            else
            {
                keyboard.ClipSpiltTextCheckColor = color_name.RgbStringToColors();
            }
        }

        if (IniTools.ContainsValue(section, "previewcolor"))
        {
            var color_name = IniTools.ReadValue(section, "previewcolor");
            if (_colors.TryGetValue(color_name, out Color[] colors))
            {
                keyboard.PreviewColor = colors;
            }
            else
            {
                keyboard.PreviewColor = color_name.RgbStringToColors();
            }
        }
        else
        {
            // Falls back to the key text color in the same way, so it reflects any color set above
            // in this call.
            keyboard.PreviewColor = keyboard.DefaultColor;
        }

    }

    /// <summary>
    /// Turns an image value into an array with two states. A comma list loads each file and drops
    /// the ones that fail. A single name is loaded once and stored twice, so both index 0 and index
    /// 1 exist. Returns null when nothing loads. Status keys read from the color-scheme archive,
    /// other keys from the skin archive.
    /// </summary>
    private static Bitmap[] LoadBitmap(string imgFileName, bool statusKey = false)
    {
        List<Bitmap> imgs = [];

        if (imgFileName.Contains(','))
        {

            string[] fileNames = imgFileName.Split(',', StringSplitOptions.None);

            foreach (string fileName in fileNames)
            {
                // For a.png,b.png this yields two bitmaps; if b.png fails, the array holds only
                // a.png.
                var bitmap = LoadBitmapFromFile(fileName, !statusKey);
                if (bitmap != null)
                    imgs.Add(bitmap);
            }
        }
        else
        {
            var bitmap = LoadBitmapFromFile(imgFileName, !statusKey);
            if (bitmap != null)
            {
                imgs.Add(bitmap);
                imgs.Add(bitmap);
            }
        }

        if (imgs.Count > 0)
            return [.. imgs];

        return null;
    }

    /// <summary>
    /// Reads one image by file name from the skin archive, or from the color-scheme archive when
    /// skinFile is false. Opened archives stay in _archives and extracted bytes stay in
    /// _imageFiles. Any exception, such as a missing archive or data that cannot be decoded, yields
    /// null.
    /// </summary>
    private static Bitmap LoadBitmapFromFile(string file, bool skinFile = true)
    {
        try
        {
            // The archive key is a base name without extension; for skin images it is the name of
            // the skin file being loaded.
            var name = Path.GetFileNameWithoutExtension(_currentFile);
            if (!skinFile)//皮肤自带图片时
            {
                name = Path.GetFileNameWithoutExtension(ConfigManager.ActiveColorScheme);
            }
            if (!_archives.TryGetValue(name, out IArchive archive))
            {
                var options = new ReaderOptions();
                options.ArchiveEncoding.Default = System.Text.Encoding.Default;

                var file_name = Path.Combine(ConfigManager.BASE_PATH, "skins", name + ".xpa");

                //判断是否启用方案
                if (!skinFile)//皮肤自带图片时
                {
                    // The scheme path uses ActiveColorScheme as given, while the cache key drops
                    // its extension.
                    file_name = Path.Combine(ConfigManager.BASE_PATH, "skins", ConfigManager.ActiveColorScheme);
                }
                ConfigManager.Logger?.Log("加载图片:" + file_name + "------" + file);
                // The archive is opened once, kept in the table for later calls and not disposed
                // here.
                archive = ZipArchive.Open(file_name, options);
                _archives.Add(name, archive);
            }

            //缓存功能
            if (!_imageFiles.TryGetValue(file, out byte[] buffer))
            {
                // The cache key is only the file name, so the first archive to supply a name
                // serves it until the cache is cleared. A name found in no entry is not cached and
                // is searched for again on each call.
                foreach (var entry in archive.Entries)
                {
                    if (Path.GetFileName(entry.Key) == file)
                    {
                        MemoryStream ms = new();
                        entry.WriteTo(ms);
                        buffer = ms.ToArray();
                        ms.Dispose();
                        _imageFiles.Add(file, buffer);
                        break;
                    }
                }
            }
            // Bytes are decoded on each call, so every caller gets its own Bitmap even when the
            // bytes came from the cache.
            if (buffer != null && buffer.Length > 0)
                return BitmapFactory.DecodeByteArray(buffer, 0, buffer.Length);
            else
                return null;

        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Converts dp to pixels using the display density plus 0.5, and returns a float: density 2.75
    /// turns 40 dp into 110.5, and callers that cast to int get 110. It needs _context, which
    /// LoadKeyboards sets.
    /// </summary>
    public static float Dpi2px(float dpValue)
    {
        float scale = _context.Resources.DisplayMetrics.Density;
        return (dpValue * scale + 0.5f);
    }

    /// <summary>
    /// 根据手机的分辨率Sp 的单位 转成为 PX(像素)
    /// </summary>
    /// <param name="spValue"></param>
    /// <returns></returns>
    public static float Sp2px(float spValue)
    {
        // The same conversion with the scaled density, which on Android includes the user's font
        // scale, so text sizes follow that setting.
        float scale = _context.Resources.DisplayMetrics.ScaledDensity;
        return (spValue * scale + 0.5f);
    }

    /// <summary>
    /// 重置状态
    /// </summary>
    public static void ResetState()
    {
        // Clears the image and archive caches and most of the color tables. It needs a prior
        // LoadKeyboards, because the color tables are null until then.
        _imageFiles.Clear();
        _archives.Clear();
        _colors.Clear();
        _smallTextColor.Clear();
        _textColors.Clear();
        _backColors.Clear();
        _borderColors.Clear();
        _backColorImages.Clear();
        _colorImages.Clear();
    }

    public static void SetImeValue(string section, string keyName, string keyVal)
    {
        // Writes one value into ime.android.ini in the active scheme's folder under BASE_PATH, and
        // only if that file exists. IniTools is re-initialized with that file, replacing the INI
        // it held.
        string config_file = Path.Combine(ConfigManager.BASE_PATH, ConfigManager.ActiveSchemeName, "ime.android.ini");
        if (File.Exists(config_file))
        {
            IniTools.Init(config_file);
            IniTools.WriteValue(section, keyName, keyVal);
            IniTools.Save();
        }
    }

    public static void SetBaseValue(string section, string keyName, string keyVal)
    {
        // Does the same for the main config file. LoadKeyboards calls it to record the loaded skin
        // under section skin, key android.
        string config_file = ConfigManager.CONFIG_FILE_PATH;
        if (File.Exists(config_file))
        {
            IniTools.Init(config_file);
            IniTools.WriteValue(section, keyName, keyVal);
            IniTools.Save();
        }
    }
}
