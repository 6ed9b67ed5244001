/*
 * Holds one ini configuration in static fields and offers typed reads plus edits that can be saved
 * back. Init or InitFromStream must run first: both fill _data (lower-cased section to lower-cased
 * key to value), _sectionKeys (keys per section in the order first read) and _lines (the raw
 * text). Reads use only _data and _sectionKeys. DeleteByValue, ClearSections and WriteValue change
 * _data and also rebuild _lines line by line, keeping blank and '#' lines as they were. Save then
 * writes _lines, not _data, to the path Init was given.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace VelmeRix.Maui.Common;
public class IniTools
{
    /// <summary>
    /// Path that Save writes back to. It is set only by Init, and InitFromStream clears it.
    /// </summary>
    static string _configPath;
    /// <summary>
    /// Keys of each section in the order their first occurrence was read; ReadKeys returns these
    /// lists.
    /// </summary>
    static ConcurrentDictionary<string, List<string>> _sectionKeys = null;
    static ConcurrentDictionary<string, ConcurrentDictionary<string, string>> _data;
    /// <summary>
    /// Raw text lines kept so edits can preserve comments, blank lines and layout; each mutator
    /// replaces the list with a rebuilt copy and Save writes it out.
    /// </summary>
    static List<string> _lines = null;


    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="path"></param>
    public static void Init(string path)
    {
        _configPath = path;
        // ReadFile also resets _lines and _sectionKeys, so a second Init replaces all earlier
        // state.
        _data = ReadFile(path);
    }

    /// <summary>
    /// Parses ini text like Init, from the start of stream (an archive entry arrives written to its
    /// end). Save has no file for this text, so _configPath is cleared.
    /// </summary>
    public static void InitFromStream(Stream stream)
    {
        _configPath = null;
        // Rewinding requires a seekable stream; the readers are created with leaveOpen set, so
        // disposing them leaves the stream open for the caller.
        stream.Position = 0;
        using StreamReader lineReader = new StreamReader(stream, Encoding.UTF8, true, 1024, true);
        _lines = new();
        while (lineReader.ReadLine() is { } line)
        {
            _lines.Add(line);
        }
        // The text is read twice, once raw into _lines and once through ReadLines, hence the
        // second rewind.
        stream.Position = 0;
        using StreamReader sr = new StreamReader(stream, Encoding.UTF8, true, 1024, true);
        _sectionKeys = new();
        _data = new();
        ReadLines(sr, _data);
    }

    /// <summary>
    /// 读文件
    /// </summary>
    /// <param name="fileName"></param>
    /// <returns></returns>
    static ConcurrentDictionary<string, ConcurrentDictionary<string, string>> ReadFile(string fileName)
    {
        ConcurrentDictionary<string, ConcurrentDictionary<string, string>> data = new();
        // A missing file gives empty state rather than an error, so WriteValue followed by Save
        // can create the file.
        if (!File.Exists(fileName))
        {
            _lines = new();
            _sectionKeys = new();
            return data;
        }
        _lines = File.ReadAllLines(fileName).ToList();
        _sectionKeys = new();
        using FileStream fs = new FileStream(fileName, FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite);
        using StreamReader sr = new StreamReader(fs, Encoding.UTF8);
        ReadLines(sr, data);
        sr.Close();
        sr.Dispose();
        fs.Close();
        fs.Dispose();
        return data;
    }

    /// <summary>
    /// Parses the ini text of sr into data and _sectionKeys (shared by Init and InitFromStream).
    /// </summary>
    static void ReadLines(StreamReader sr, ConcurrentDictionary<string, ConcurrentDictionary<string, string>> data)
    {
        bool hasSection = false;
        ConcurrentDictionary<string, string> section = null;
        List<string> keys = null;
        // Lines before the first header are ignored, because hasSection starts false.
        while (!sr.EndOfStream)
        {
            string line = sr.ReadLine();
            if (line == null) { continue; }
            string newLine = line.TrimStart();
            // Only '#' marks a comment, and only at the start after leading spaces; a ';' line is
            // parsed like any other.
            if (string.IsNullOrEmpty(newLine) || newLine.StartsWith("#")) { continue; }
            if (hasSection && newLine.Contains("="))
            {
                // The split is at the first '=', and only the start of the line was trimmed: 'Port
                // = 80' gives key 'port ' and value ' 80'.
                int pos = newLine.IndexOf('=');
                string k = newLine.Substring(0, pos).ToLower();
                string v = newLine.Substring(pos + 1);
                // When a key repeats in a section, the first value is kept.
                if (!section.ContainsKey(k))
                    section.TryAdd(k, v);
                if (!keys.Contains(k))
                    keys.Add(k);
            }
            if (newLine.StartsWith("[") && newLine.EndsWith("]"))
            {
                // Every bracket is removed wherever it is, and the name is lower-cased:
                // '[My[Sec]]' gives 'mysec'.
                string newSec = newLine.Replace("[", string.Empty).Replace("]", string.Empty).ToLower();
                // A header whose section was already read turns key capture off, so keys under a
                // repeated header are skipped.
                if (data.TryGetValue(newSec, out section))
                {
                    hasSection = false;
                    continue;
                }
                keys = new List<string>();
                _sectionKeys.TryAdd(newSec, keys);
                section = new();
                data.TryAdd(newSec, section);

                hasSection = true;
            }
        }
    }
    /// <summary>
    /// 删除某个section下的某个值
    /// </summary>
    /// <param name="section"></param>
    /// <param name="value"></param>
    public static void DeleteByValue(string section, string value)
    {
        // The section is looked up exactly as passed, while the text pass below lower-cases header
        // names before comparing, so a lower-case name matches in both.
        if (_data.ContainsKey(section))
        {
            var secData = _data[section];
            // Every key in the section whose value equals value exactly is removed;
            // ConcurrentDictionary allows removing entries during this enumeration.
            foreach (var k in secData.Keys)
            {
                string h = string.Empty;
                if (_data[section].TryGetValue(k, out string val))
                {
                    if (val == value)
                        h = k;
                }
                if (!string.IsNullOrEmpty(h))
                    secData.TryRemove(h, out _);
            }
        }
        List<string> newLines = new();
        bool hasSection = false;
        foreach (string line in _lines)
        {
            string newLine = line.TrimStart();
            if (string.IsNullOrEmpty(newLine))
            {
                newLines.Add(line); continue;
            }

            if (newLine.StartsWith("#")) { newLines.Add(line); continue; }
            if (hasSection && newLine.Contains("="))
            {
                int pos = newLine.IndexOf('=');
                // In the text, any line of the section whose part after the first '=' equals value
                // is dropped, matching how ReadLines splits values.
                if (newLine.Substring(pos + 1) == value)
                    continue;
            }
            // Leaving the section is tested before the header match, so a later header with the
            // same name switches removal back on.
            if (hasSection && newLine.StartsWith("[") && newLine.EndsWith("]"))
            {
                hasSection = false;
            }
            if (newLine.StartsWith("[") && newLine.EndsWith("]") && newLine.Replace("[", string.Empty).Replace("]", string.Empty).ToLower() == section)
            {
                hasSection = true;
            }
            newLines.Add(line);
        }
        _lines = newLines;
    }
    /// <summary>
    /// 保存到文件
    /// </summary>
    public static void Save()
    {
        // Only _lines is written; with no path, as after InitFromStream, File.WriteAllLines
        // throws.
        File.WriteAllLines(_configPath, _lines.ToArray());
    }
    /// <summary>
    /// 清空当前section下的所有值
    /// </summary>
    /// <param name="section"></param>
    public static void ClearSections(string section)
    {
        // An unknown section gets an empty entry in _data, but the text gets no header for it.
        if (_data.ContainsKey(section))
            _data[section].Clear();
        else
        {
            ConcurrentDictionary<string, string> d = new();
            _data.TryAdd(section, d);
        }
        bool delete = false;
        List<string> newLines = new();
        foreach (string line in _lines)
        {
            string newLine = line.TrimStart();
            //过滤空行
            if (string.IsNullOrEmpty(newLine))
            {
                newLines.Add(line); continue;
            }
            //只过滤该section下的key
            if (newLine.StartsWith("#")) { newLines.Add(line); continue; }
            // Inside the section, every non-blank, non-comment line is dropped until the next
            // header; that header is kept because delete is turned off before the add check.
            if (delete)
            {
                //认为属于该section内
                if (newLine.StartsWith("[") && newLine.EndsWith("]"))
                {
                    //遇到下一个section时停止删除
                    delete = false;
                }
            }
            if (!delete)
                newLines.Add(line);
            // The matching header itself was already added above, since delete is set only after
            // it.
            if (newLine.StartsWith("[") && newLine.EndsWith("]") && newLine.Replace("[", string.Empty).Replace("]", string.Empty).ToLower() == section)
            {
                //确定属于该section那么将开始删除
                delete = true;
            }
        }
        _lines = newLines;
    }


    /// <summary>
    /// 写入字符串
    /// </summary>
    /// <param name="section"></param>
    /// <param name="key"></param>
    /// <param name="value"></param>
    public static void WriteValue(string section, string key, string value)
    {
        // Section and key are stored in lower case, as the parse stores them and the reads look
        // them up.
        section = section.ToLower();
        key = key.ToLower();
        if (_data.ContainsKey(section))
        {
            var tempColl = _data[section];
            if (tempColl.ContainsKey(key))
                tempColl[key] = value;
            else
                tempColl.TryAdd(key, value);
        }
        else
        {
            ConcurrentDictionary<string, string> temp = new()
            {
                [key] = value
            };
            _data.TryAdd(section, temp);
        }
        // hasSection here means the value has been written to the text, and append means the pass
        // is inside the target section.
        bool hasSection = false;
        List<string> newLines = new();
        bool append = false;
        // Marks where a new key line goes in newLines: just past the header, then one further per
        // key line of the section. With '[s]' as the third line followed by 'a=1' and 'b=2', it
        // goes 3, 4, 5, so the new line is inserted after 'b=2'. Blank and comment lines are not
        // counted.
        int lastSectionIndex = 0;
        int lineNumber = 0;
        //当前节有该值需要修改
        foreach (string line in _lines)
        {
            lineNumber++;
            string newLine = line.TrimStart();

            if (string.IsNullOrEmpty(newLine))
            {
                newLines.Add(line);
                continue;
            }
            if (newLine.StartsWith("#"))
            {
                newLines.Add(line);
                continue;
            }
            if (append)
            {
                if (newLine.Contains("="))
                {
                    int pos = newLine.IndexOf('=');
                    lastSectionIndex++;
                    string k = newLine.Substring(0, pos).ToLower();
                    // Every line of the section with this key is rewritten as lower-case key, '='
                    // and value, dropping its indentation.
                    if (k == key)
                    {
                        //更新
                        newLines.Add($"{k}={value}");
                        hasSection = true;
                        continue;
                    }

                }
            }
            // Reaching the next header without a match inserts the new line before that header is
            // added.
            if (append && newLine.StartsWith("[") && newLine.EndsWith("]"))
            {
                if (!hasSection)
                {
                    newLines.Insert(lastSectionIndex, $"{key}={value}");
                    lastSectionIndex++;
                    hasSection = true;
                }
                append = false;
            }
            if (newLine.StartsWith("[") && newLine.EndsWith("]") && newLine.Replace("[", string.Empty).Replace("]", string.Empty).ToLower() == section)
            {
                // lineNumber counts lines of _lines; before any insertion, this equals the index
                // just after this header in newLines.
                lastSectionIndex = lineNumber;
                append = true; ;
            }

            newLines.Add(line);
        }
        // The section ran to the end of the text, so the line is inserted there.
        if (append && !hasSection)
        {
            newLines.Insert(lastSectionIndex, $"{key}={value}");
            hasSection = true;
        }
        // No header of the section was found, so a new section is appended at the end.
        if (!hasSection)
        {
            newLines.Add("[" + section + "]");
            newLines.Add(key + "=" + value);
        }
        _lines = newLines;
    }

    /// <summary>
    /// 是否包含值
    /// </summary>
    /// <param name="section"></param>
    /// <param name="key"></param>
    /// <returns></returns>
    public static bool ContainsValue(string section, string key)
    {
        // The section is tried as given, then lower-cased; the key is always lower-cased. A key
        // present with an empty value counts as absent.
        if (_data.ContainsKey(section) || _data.ContainsKey(section.ToLower()))
        {
            string sec = _data.ContainsKey(section) ? section : section.ToLower();
            return _data[sec].ContainsKey(key.ToLower()) && !string.IsNullOrEmpty(_data[sec][key.ToLower()]);
        }
        return false;
    }

    /// <summary>
    /// 读取值
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="section"></param>
    /// <param name="key"></param>
    /// <returns></returns>
    public static T ReadValue<T>(string section, string key)
    {
        // default(T) is null for string and other reference types, and 0 for numbers.
        return ReadValue(section, key, default(T));
    }


    /// <summary>
    /// 读取值
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="section"></param>
    /// <param name="key"></param>
    /// <param name="defaultVal"></param>
    /// <returns></returns>
    public static T ReadValue<T>(string section, string key, T defaultVal)
    {
        if (_data.ContainsKey(section) || _data.ContainsKey(section.ToLower()))
        {
            var tempColl = _data.ContainsKey(section) ? _data[section] : _data[section.ToLower()];
            if (tempColl.ContainsKey(key.ToLower()))
                return (T)System.ComponentModel.TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(tempColl[key.ToLower()]);
            // The default is returned only when the section or key is missing.
            return defaultVal;
        }
        return defaultVal;
    }
    /// <summary>
    /// 读取值
    /// </summary>
    /// <param name="section"></param>
    /// <param name="key"></param>
    /// <returns></returns>
    public static string ReadValue(string section, string key)
    {
        return ReadValue<string>(section, key);
    }
    /// <summary>
    /// 读取所有节点集合
    /// </summary>
    public static string[] ReadSections()
    {
        // Names are lower-case and include sections that WriteValue or ClearSections added;
        // ConcurrentDictionary gives no set order.
        return _data.Keys.ToArray();
    }
    /// <summary>
    /// 读取节点下所有键
    /// </summary>
    /// <param name="section"></param>
    /// <returns></returns>
    public static string[] ReadKeys(string section, bool ordered = true)
    {
        // The lists come from _sectionKeys, which only ReadLines fills, so keys added by
        // WriteValue are not listed.
        if (_sectionKeys.ContainsKey(section) || _sectionKeys.ContainsKey(section.ToLower()))
        {
            string sec = _sectionKeys.ContainsKey(section) ? section : section.ToLower();
            if (ordered)
            {
                // Sorting uses the default string comparer; without ordered, keys come in file
                // order.
                return _sectionKeys[sec].OrderBy(key => key).ToArray();
            }
            return _sectionKeys[sec].ToArray();
        }

        // An unknown section gives null, not an empty array.
        return null;
    }
}
