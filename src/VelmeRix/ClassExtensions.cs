/*
 * Groups extension helpers used across the app: MemoryPack persistence with optional GZip,
 * line-based text I/O that sends "$userpath$" paths through a user-granted document tree,
 * display-unit conversions, color-string parsing, and lenient number and hex parsing.
 * SerializeToFile pairs with DeserializeFromFile and DeserializeListFromFile through Compress and
 * DeCompress, and the readers retry with the opposite compression setting when the first attempt
 * throws. WriteAllLines and ReadAllLines both resolve the tree from the "uriTree" value in the
 * "DirPermission" preferences, so that value has to be stored before such paths work. Most helpers
 * swallow exceptions and return null, default or an empty array instead of throwing.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using AndroidX.DocumentFile.Provider;
using Jint;
using MemoryPack;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Trace = System.Diagnostics.Trace;

namespace VelmeRix;

public static class ClassExtensions
{
    #region 类型Trie运算

    /// <summary>
    /// Writes the bytes TrieSerializer produces straight to path; any exception from serializing or
    /// writing is swallowed, so a failed save gives the caller no signal.
    /// </summary>
    public static void SerializeToFile(this TrieNode node, string path,bool compress)
    {
        try
        {
            var data = TrieSerializer.Serialize(node);
            File.WriteAllBytes(path, data);
        }
        catch (Exception) { }
    }

    #endregion

    #region 类型为T的方法扩展

    /// <summary>
    /// MemoryPack bytes are gzipped when compress is true; exceptions are swallowed, so a failed
    /// write leaves the old file or none at all, with no signal to the caller.
    /// </summary>
    public static void SerializeToFile<[DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.All)] T>(this T obj, string path, bool compress)
    {
        try
        {
            var data = MemoryPackSerializer.Serialize(obj);
            if (compress)
            {
                File.WriteAllBytes(path, data.Compress());
            }
            else
            {
                File.WriteAllBytes(path, data);
            }
            
        }
        catch (Exception) { }
        
    }

    /// <summary>
    /// Returns null when the file is missing. The read at the next line sits outside the try, so
    /// I/O errors still propagate; only deserialization failures take the fallback below.
    /// </summary>
    public static List<T> DeserializeListFromFile<[DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.All)] T>(this string path, bool compress) where T : class
    {
        if (!File.Exists(path))
            return null;
        byte[] bytes = File.ReadAllBytes(path);
        List<T> ret = null;
        try
        {
            if (compress)
            {
                ret = MemoryPackSerializer.Deserialize<List<T>>(bytes.DeCompress());
            }
            else
            {
                ret = MemoryPackSerializer.Deserialize<List<T>>(bytes);
            }
        }
        catch (Exception)
        {
            // Retries with the opposite setting, so a file written compressed can be read with
            // compress false and vice versa; DeCompress throws on non-GZip bytes, which is what
            // triggers this path. Null only if both attempts throw.
            try
            {
                if (!compress)
                {
                    ret = MemoryPackSerializer.Deserialize<List<T>>(bytes.DeCompress());
                }
                else
                {
                    ret = MemoryPackSerializer.Deserialize<List<T>>(bytes);
                }
            }
            catch (Exception) { return null; }
        }
        return ret;
    }

    /// <summary>
    /// Same two-attempt scheme as the list reader, for a single object; a missing file or two
    /// failed attempts give null, since T is a class.
    /// </summary>
    public static T DeserializeFromFile<[DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.All)] T>(this string path,bool compress) where T : class
    {
        if (!File.Exists(path))
            return default;
        byte[] bytes = File.ReadAllBytes(path);
        T ret = default;
        try
        {
            if (compress)
            {
                ret = MemoryPackSerializer.Deserialize<T>(bytes.DeCompress());
            }
            else
            {
                ret = MemoryPackSerializer.Deserialize<T>(bytes);
            }

        }
        catch (Exception)
        {
            try
            {
                if (!compress)
                {
                    ret = MemoryPackSerializer.Deserialize<T>(bytes.DeCompress());
                }
                else
                {
                    ret = MemoryPackSerializer.Deserialize<T>(bytes);
                }
            }
            catch (Exception) { return default; }
        }
        return ret;
    } 

    /// <summary>
    /// Non-generic overload: a call without a type argument, such as
    /// path.DeserializeFromFile(true), binds here because T cannot be inferred, and yields a
    /// TrieNode. Any exception, including a failed open, gives null.
    /// </summary>
    public static TrieNode DeserializeFromFile(this string path,bool compress)
    {
        try 
        {
            if (!File.Exists(path))
                return null;
            using var fs = File.Open(path, FileMode.Open);
            return TrieSerializer.Deserialize(fs);
        }
        catch (Exception) 
        {
            return null;
        }
    }

    #endregion

    #region 字符串操作相关

    /// <summary>
    /// 去掉#号后面的字符串和$开头的命令符号
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    public static string RawCode(this string str)
    {
        // The "$_" and "$!" markers are removed before cutting at the first '#', so "ab$_c#x"
        // gives "abc"; a string without '#' is returned whole after the removals.
        return str.Replace("$_", "").Replace("$!", "").Split('#')[0];
    }

    /// <summary>
    /// 处理文件路径
    /// </summary>
    /// <param name="path"></param>
    /// <param name="fileName"></param>
    /// <returns></returns>
    public static string RawFilePath(this string path, string fileName)
    {
        // Only a fileName starting with "$userpath$" replaces path; otherwise path is returned
        // unchanged and fileName is not appended to it.
        if (fileName.StartsWith("$userpath$"))
        {
            path = fileName;
        }
        return path;
    }

    /// <summary>
    /// 写入所有的行
    /// </summary>
    /// <param name="path"></param>
    /// <param name="lines"></param>
    public static void WriteAllLines(this string path, List<string> lines)
    {
        try
        {
            // Paths starting with "$userpath$" are written through the Storage Access Framework
            // tree; the "$userpath$/" prefix is stripped and the rest is used as the display name
            // for FindFile, which matches a direct child of the tree.
            if (path.StartsWith("$userpath$"))
            {
                var pers = Android.App.Application.Context.GetSharedPreferences("DirPermission", FileCreationMode.Private);
                if (pers != null)
                {
                    var uriTree = pers.GetString("uriTree", "");
                    var docTree = DocumentFile.FromTreeUri(Android.App.Application.Context, Android.Net.Uri.Parse(uriTree));
                    var subPath = path.Replace("$userpath$/", "");
                    var doc = docTree.FindFile(subPath);
                    if (doc == null || !doc.Exists())
                    {
                        doc = docTree.CreateFile("*/*", subPath);
                    }
                    // "wt" truncates an existing file, so shorter content leaves no old bytes behind.
                    using (var stream = Android.App.Application.Context.ContentResolver.OpenOutputStream(doc.Uri, "wt"))
                    {
                        using (var sWriter = new StreamWriter(stream, System.Text.Encoding.UTF8))
                        {
                            foreach (var line in lines)
                            {
                                sWriter.WriteLine(line);
                            }
                            sWriter.Flush();
                        }
                    }



                }
            }
            else
            {
                // Ordinary paths overwrite the file; as with the tree branch, any failure is
                // swallowed by the catch below.
                File.WriteAllLines(path, lines);
            }
        }
        catch (Exception) { }
    }

    public static string[] ReadAllLines(this string path)
    {
        try 
        {
            if (path.StartsWith("$userpath$"))
            {
                var pers = Android.App.Application.Context.GetSharedPreferences("DirPermission", FileCreationMode.Private);
                if (pers != null)
                {
                    List<string> lines = new List<string>();
                    var uriTree = pers.GetString("uriTree", "");
                    var docTree = DocumentFile.FromTreeUri(Android.App.Application.Context, Android.Net.Uri.Parse(uriTree));
                    var subPath = path.Replace("$userpath$/", "");
                    var doc = docTree.FindFile(subPath);
                    // If FindFile returns null, this call throws and the catch below yields an
                    // empty array.
                    if (doc.Exists())
                    {
                        using (var stream = Android.App.Application.Context.ContentResolver.OpenInputStream(doc.Uri))
                        {
                            using (var sReader = new StreamReader(stream, System.Text.Encoding.UTF8))
                            {
                                while (!sReader.EndOfStream)
                                {
                                    var line = sReader.ReadLine();
                                    lines.Add(line);
                                }
                                return lines.ToArray();
                            }
                        }
                    }
                }
                // Reached when the preferences are unavailable or the document does not exist.
                return Array.Empty<string>();
            }
            else
            {
                // A missing plain file gives an empty array instead of an exception.
                if (File.Exists(path))
                {
                    return File.ReadAllLines(path);
                }
            }
        }
        catch (Exception) { }
        return Array.Empty<string>();
    }

    /// <summary>
    /// 把sp转换成px
    /// </summary>
    /// <param name="spValue"></param>
    /// <returns></returns>
    public static float Sp2Px(this float spValue)
    {
        float fontScale = Android.App.Application.Context.Resources.DisplayMetrics.ScaledDensity;
        // Adding 0.5 makes a later (int) cast round to nearest: 13sp at a scaled density of 2.5
        // gives 32.5 + 0.5 = 33.
        return (spValue * fontScale + 0.5f);
    }

    /// <summary>
    /// 把dpi转换成px像素
    /// </summary>
    /// <param name="dpValue"></param>
    /// <returns></returns>
    public static float Dpi2Px(this float dpValue)
    {
        float density = Android.App.Application.Context.Resources.DisplayMetrics.Density;
        // Same rounding offset as Sp2Px, using Density instead of ScaledDensity.
        return (dpValue * density + 0.5f);
    }
    public static float Dpi2Px(this int dpValue) => ((float)dpValue).Dpi2Px();

    /// <summary>
    /// 把像素转换成DPi
    /// </summary>
    /// <param name="pxValue"></param>
    /// <returns></returns>
    public static float Px2Dpi(this float pxValue)
    {
        // Example: 100px at density 2.625 gives 38.095, shown as 38 (whole dp, so values typed and re-saved do not drift).
        float density = Android.App.Application.Context.Resources.DisplayMetrics.Density;
        return MathF.Round(pxValue / density);
    }

    /// <summary>
    /// 把sp转换dpi
    /// </summary>
    /// <param name="spValue"></param>
    /// <returns></returns>
    public static float Sp2Dp(this float spValue)
    {
        DisplayMetrics dm = Android.App.Application.Context.Resources.DisplayMetrics;
        // ScaledDensity equals Density when the system font scale is 1, so the value comes back
        // unchanged; at a font scale of 1.3, 10sp gives 13dp.
        return spValue * dm.ScaledDensity / dm.Density;
    }

    /// <summary>
    /// 把字符串转换成颜色数组，返回[0]为自己颜色，[1]为复制的颜色，复制色是与候选词一致或自我色一致
    /// 如果是用户后续要手动指定复制颜色，再添加一个赋值操作即可
    /// </summary>
    /// <param name="color"></param>
    /// <param name="candiColor"></param>
    /// <returns></returns>
    public static Android.Graphics.Color[] RgbStringToColors(this string color, bool candiColor = false, bool copyColor = true)
    {
        // With commas, each non-empty entry becomes one color, so "a,b,c" yields three; a single
        // entry such as "#FF0000," is duplicated unless candiColor is set, so index 1 still
        // exists. copyColor only affects the branch without commas.
        var ret = new List<Android.Graphics.Color>();
        if (color.Contains(','))
        {
            var colors = color.Split(',', StringSplitOptions.RemoveEmptyEntries);
            foreach (var item in colors)
            {
                ret.Add(RgbStringToColor(item));
            }
            if (!candiColor)
            {
                if (colors.Length == 1)
                {
                    ret.Add(RgbStringToColor(colors[0]));
                }
            }
        }
        else
        {
            var c = RgbStringToColor(color);
            ret.Add(c);
            if (copyColor)
            {
                ret.Add(c);
            }
        }
        
        return ret.ToArray();
    }

    /// <summary>
    /// 把字符串转换成颜色
    /// </summary>
    /// <param name="color"></param>
    /// <returns></returns>
    public static Android.Graphics.Color RgbStringToColor(this string color)
    {

        // Strings starting with "#" use Android's own parser; other forms are handled by the
        // branches below.
        if (color.StartsWith("#"))
        {
            return Android.Graphics.Color.ParseColor(color);
        }
        else if (color.StartsWith("0x"))
        {
            // The digits are read as an ARGB number: "0xFF112233" is 0xFF112233, and "0x112233"
            // is 0x00112233.
            return new Android.Graphics.Color(HexStringToInt32(color.Substring(2)));
        }
        else if (color.Contains("."))
        {
            //透明色
            return new Android.Graphics.Color(0);
        }
        else
        {
            // Plain decimal text is read as a signed ARGB value, so "-16777216" is opaque black;
            // text that fails to parse becomes 0, which is fully transparent.
            return new Android.Graphics.Color(ToInt32(color));
        }

    }

    /// <summary>
    /// 字符串数组查询索引
    /// </summary>
    /// <param name="array"></param>
    /// <param name="check"></param>
    /// <returns></returns>
    public static int IndexOf(this string[] array, string check)
    {
        // Uses ordinal string equality and returns the first match, or -1 when none is found.
        for (int i = 0; i < array.Length; i++)
        {
            if (array[i] == check)
                return i;
        };
        return -1;
    }

    /// <summary>
    /// 字符串数组查询索引
    /// </summary>
    /// <param name="array"></param>
    /// <param name="check"></param>
    /// <returns></returns>
    public static int IndexOf(this IEnumerable<string> array, string check)
    {
        // Enumerates the sequence once and counts positions, so it works on lazy sequences without
        // materializing them.
        int i = 0;
        foreach (var item in array)
        {
            if (item == check)
                return i;
            i++;
        };
        return -1;
    }

    /// <summary>
    /// Returns null for a negative index or one past the end, rather than throwing.
    /// </summary>
    public static string Get(this IEnumerable<string> array, int index)
    {
        int i = 0;
        foreach (var item in array)
        {
            if (i == index)
                return item;
            i++;
        };
        return null;
    }

    #endregion

    #region 压缩和解压
    /// <summary>
    /// 压缩
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    public static byte[] Compress(this byte[] data)
    {
        // The GZip stream is closed before ToArray so its footer is written; MemoryStream.ToArray
        // still works after the stream has been disposed.
        using (var ms = new MemoryStream())
        {
            using (var gzip = new System.IO.Compression.GZipStream(ms, System.IO.Compression.CompressionMode.Compress, false))
            {
                gzip.Write(data, 0, data.Length);
                gzip.Close();
                gzip.Dispose();
                return ms.ToArray();
            }
        }
    }
    /// <summary>
    /// 解压
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    public static byte[] DeCompress(this byte[] data)
    {
        // Reads in 1 KB chunks until Read returns 0; the last pass writes zero bytes, which is
        // harmless. Input that is not GZip throws, which the file readers rely on to try their
        // other format.
        using (var ms = new MemoryStream(data))
        {
            ms.Position = 0;
            using (var gzip = new System.IO.Compression.GZipStream(ms, System.IO.Compression.CompressionMode.Decompress))
            {
                byte[] bytes = new byte[1024];
                using (MemoryStream msWriter = new MemoryStream())
                {
                    int read = 0;
                    do
                    {
                        read = gzip.Read(bytes, 0, bytes.Length);
                        msWriter.Write(bytes, 0, read);
                    } while (read > 0);
                    gzip.Close();
                    gzip.Dispose();
                    return msWriter.ToArray();
                }
            }
        }
    }


    #endregion

    #region 字符串处理
    /// <summary>
    /// 处理 Unicode 编码
    /// </summary>
    /// <param name="unicodeStr"></param>
    /// <returns></returns>
    public static string UnicodeDecode(this string unicodeStr)
    {
        // Strings without a backslash-u sequence are returned untouched, which skips the regex.
        if (string.IsNullOrWhiteSpace(unicodeStr) || (!unicodeStr.Contains(@"\u") && !unicodeStr.Contains(@"\U")))
        {
            return unicodeStr;
        }

        return Regex.Replace(
            unicodeStr,
            @"\\[uU](.{4})",
            m => int.TryParse(m.Groups[1].Value, System.Globalization.NumberStyles.HexNumber, null, out var code)
                ? ((char)code).ToString()
                : m.Groups[0].Value,
            RegexOptions.Singleline);
    }

    /// <summary>
    /// Splits on spaces, drops empty pieces and lowercases with the current culture; when
    /// CommaPaged is on, bare "," and "." tokens are dropped, so "A , b" gives ["a","b"].
    /// </summary>
    public static string[] ToKeys(this string key)
    {
        var ret = new List<string>();
        if (string.IsNullOrEmpty(key))
            return ret.ToArray();
        var keys = key.Split(" ", StringSplitOptions.RemoveEmptyEntries);
        foreach (var k in keys) 
        {
            if(!ConfigManager.Current.CommaPaged || (k != "," && k != "."))
            {
                ret.Add(k.ToLower());
            }
        }
        return ret.ToArray();
    }
    /// <summary>
    /// 干掉不需要的字符
    /// </summary>
    /// <param name="code"></param>
    /// <returns></returns>
    public static string CleanCode(this string code)
    {
        // Removes the two '#' marker strings wherever they appear; other text after '#' is kept,
        // unlike RawCode.
        return code.Replace("#固","").Replace("#删","");
    }

    public static string RemoveEscapeChar(this string str)
    {
        return str.Replace("\r", "").Replace("\n", "").Replace("\t", "");
    }

    public static byte[] GetBytes(this string message)
    {
        return Encoding.UTF8.GetBytes(@message);
    }

    public static byte[] GetBytes(this string message, string encoding)
    {
        // A blank encoding name falls back to UTF-8; an unknown name makes Encoding.GetEncoding
        // throw.
        if (string.IsNullOrWhiteSpace(encoding))
        {
            encoding = "UTF-8";
        }
        return Encoding.GetEncoding(encoding).GetBytes(@message);
    }

    #endregion

    #region 类型转换

    /// <summary>
    /// TryParse uses the current culture, so the decimal separator it accepts depends on the device
    /// locale.
    /// </summary>
    public static float ToFloat(this string val,float defaultVal = 0)
    {
        if (!float.TryParse(val, out var result))
            result = defaultVal;
        return result;
    }

    /// <summary>
    /// Values outside 0 to 255, as well as non-numeric text, give the default.
    /// </summary>
    public static byte ToByte(this string val,byte defaultVal = 0)
    {
        if (!byte.TryParse(val, out var result))
            result = defaultVal;
        return result;
    }

    /// <summary>
    /// Reads from offset 0 in machine byte order; arrays shorter than the type's size throw.
    /// </summary>
    public static ushort ToUInt16(this byte[] data)
    {
        return BitConverter.ToUInt16(data, 0);
    }

    public static int ToInt32(this byte[] data)
    {
        return BitConverter.ToInt32(data, 0);
    }

    public static uint ToUInt32(this byte[] data)
    {
        return BitConverter.ToUInt32(data, 0);
    }


    public static string ToHexString(this byte[] data)
    {
        return ToHexString(data, "");
    }

    public static string ToHexString(this byte[] data,string split)
    {
        // BitConverter emits uppercase pairs joined by '-', which are replaced by split: {0x0A,
        // 0xFF} gives "0AFF", or "0A:FF" with ":".
        return BitConverter.ToString(data).Replace("-",split);
    }






    /// <summary>
    /// The default is taken as an int and widened to long.
    /// </summary>
    public static long ToInt64(this string val, int defaultVal = 0)
    {
        if (!long.TryParse(val, out var result))
            result = defaultVal;
        return result;
    }

    public static double ToDouble(this string val,double defaultVal = 0)
    {
        if (!double.TryParse(val, out var result))
            result = defaultVal;
        // A result equal to double.MaxValue, whether parsed or passed in as the default, is turned
        // into 0.
        if (result == double.MaxValue)
            result = 0;
        return result;
    }

    public static int ToInt32(this string val, int defaultVal = 0)
    {
        if (!int.TryParse(val, out var result))
            result = defaultVal;
        return result;
    }

    /// <summary>
    /// The default is null, so callers must check the result before use.
    /// </summary>
    public static IPAddress ToIPAddress(this string val, IPAddress defaultVal = null)
    {
        if (!IPAddress.TryParse(val, out var result))
            result = defaultVal;
        return result;
    }

    public static ushort ToUInt16(this string val, ushort defaultVal = 0)
    {
        if (!ushort.TryParse(val, out var result))
            result = defaultVal;
        return result;
    }

    public static uint ToUInt32(this string val, uint defaultVal = 0)
    {
        if (!uint.TryParse(val, out var result))
            result = defaultVal;
        return result;
    }

    /// <summary>
    /// Spaces are removed and the digits are left-padded with "0" to eight. Pairs become bytes in
    /// string order and are read as a big-endian number, so "01000000" gives 0x01000000 and "1F"
    /// gives 31. Of more than eight digits the last eight count. Any non-hex digit throws.
    /// </summary>
    public static int HexStringToInt32(this string str)
    {
        if (string.IsNullOrEmpty(str)) return 0;
        str = str.Replace(" ", "").PadLeft(8, '0');
        // After padding there are at least eight digits, so at least four bytes are allocated.
        int byteCount = (str.Length % 2 == 0 ? (str.Length / 2) : ((str.Length + 1) / 2));
        var bytearr = new byte[byteCount];

        if (str.Length % 2 != 0)
        {
            str = "0" + str;
        }
        for (int i = 0; i < byteCount; i++)
        {
            bytearr[i] = (byte)Convert.ToInt16(str.Substring(i * 2, 2), 16);
        }
        // Reversing makes the first pair the most significant byte on little-endian machines: "1F"
        // pads to "0000001F", bytes [00,00,00,1F] reverse to [1F,00,00,00], and ToInt32 reads 31.
        if (BitConverter.IsLittleEndian) Array.Reverse(bytearr);
        return BitConverter.ToInt32(bytearr);
    }

    /// <summary>
    /// Pairs become bytes in string order, and BitConverter reads the first eight in machine order.
    /// Fewer than eight bytes (16 hex digits) throws.
    /// </summary>
    public static long HexStringToLong(this string str)
    {
        if (string.IsNullOrEmpty(str)) return 0;
        str = str.Replace(" ", "");
        int byteCount = (str.Length % 2 == 0 ? (str.Length / 2) : ((str.Length + 1) / 2));
        var bytearr = new byte[byteCount];

        if (str.Length % 2 != 0)
        {
            str = "0" + str;
        }
        for (int i = 0; i < byteCount; i++)
        {
            bytearr[i] = (byte)Convert.ToInt16(str.Substring(i * 2, 2), 16);
        }
        // No reversal is done, so on a little-endian machine "0100000000000000" gives 1, not 2^56.
        return BitConverter.ToInt64(bytearr);
    }

    /// <summary>
    /// 字符串转换成byte数组
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    public static byte[] HexStringToBytes(this string str)
    {
        if (string.IsNullOrEmpty(str)) return null;
        str = str.Replace(" ", "");
        // Odd lengths are left-padded with one "0" below, so "ABC" becomes [0x0A, 0xBC]. Any
        // non-hex pair makes Convert.ToInt16 throw.
        int byteCount = (str.Length % 2 == 0 ? (str.Length / 2) : ((str.Length + 1) / 2));
        var bytes = new byte[byteCount];

        if (str.Length % 2 != 0)
        {
            str = "0" + str;
        }
        for (int i = 0; i < byteCount; i++)
        {
            bytes[i] = (byte)Convert.ToInt16(str.Substring(i * 2, 2), 16);
        }
        return bytes;
    }

    public static string ToBase64String(this byte[] data)
    {
        return Convert.ToBase64String(data);
    }

    public static byte[] FromBase64String(this string message)
    {
        // Input that is not valid Base64 throws FormatException.
        return Convert.FromBase64String(@message);
    }
    #endregion
}
