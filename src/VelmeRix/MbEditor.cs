namespace VelmeRix;

/// <summary>
/// Stores learned words and candidate moves in the user files of the scheme and in the live main
/// table. Word files (sys-user.txt, sys-autoword.txt) hold "Chinese&lt;TAB&gt;code" lines;
/// sys-reset.txt holds "Chinese&lt;TAB&gt;code&lt;TAB&gt;index" lines giving an entry its rank.
/// </summary>
public class MbEditor
{
    public static MbEditor Current { get; } = new();

    /// <summary>
    /// Runs after every table load: puts the user's and the learned words into the main table and
    /// gives moved entries their ranks again.
    /// </summary>
    public void LoadReset()
    {
        var config = ConfigManager.Current;
        if (config.MainDb == null || !config.MainDb.TryGetValue(ConfigManager.MAIN_MB_NAME, out var main))
        {
            return;
        }
        foreach (var file in new[] { config.SysUserFilePath, config.SysAutoWordFilePath })
        {
            foreach (var fields in ReadLines(file))
            {
                AddToTable(main, new MaBiaoItem { Chinese = fields[0], Code = fields[1], Index = fields.Length > 2 ? fields[2].ToInt32(-1) : -1 });
            }
        }
        foreach (var fields in ReadLines(config.SysResetFilePath).Where(fields => fields.Length > 2))
        {
            foreach (var item in (main.Search(fields[1], int.MaxValue, false, true) ?? []).Where(item => item.Chinese == fields[0]))
            {
                item.Index = fields[2].ToInt32(item.Index);
            }
        }
    }

    /// <summary>
    /// Stores a learned word in file (under the scheme folder) and in the main table.
    /// </summary>
    public void AddItem(MaBiaoItem item, string file, bool flag)
    {
        File.AppendAllText(SchemeFile(file), item.Chinese + "\t" + item.Code.RawCode() + "\n");
        if (ConfigManager.Current.MainDb.TryGetValue(ConfigManager.MAIN_MB_NAME, out var main))
        {
            AddToTable(main, item);
        }
    }

    /// <summary>
    /// promoted was moved to the first place, displaced was there before: promoted gets a rank
    /// before displaced, in the table and in sys-reset.txt.
    /// </summary>
    public void MoveOrder(BaseItem promoted, BaseItem displaced)
    {
        if (promoted is not MaBiaoItem item || displaced is not MaBiaoItem first)
        {
            return;
        }
        item.Index = first.Index - 1;
        var code = item.Code.RawCode();
        var path = SchemeFile(ConfigManager.Current.SysResetFilePath);
        var lines = ReadLines(ConfigManager.Current.SysResetFilePath)
            .Where(fields => !(fields[0] == item.Chinese && fields[1] == code))
            .Select(fields => string.Join("\t", fields))
            .Append(item.Chinese + "\t" + code + "\t" + item.Index);
        File.WriteAllLines(path, lines);
    }

    /// <summary>
    /// Adds the word unless the code already has it. Without its own index it goes after the
    /// table's entries, or at rank [ime] addwordorder when [ime] adddefault is off.
    /// </summary>
    static void AddToTable(IMaBiaoDb db, MaBiaoItem item)
    {
        var code = item.Code.RawCode();
        if ((db.Search(code, int.MaxValue, false, true) ?? []).Any(entry => entry.Chinese == item.Chinese))
        {
            return;
        }
        if (item.Index < 0)
        {
            item.Index = ConfigManager.Current.NewWordUseDefaultPosition ? db.MaxCount : ConfigManager.Current.AddWordOrder;
        }
        db.Add(item);
    }

    static string SchemeFile(string file) => Path.Combine(ConfigManager.BASE_PATH, ConfigManager.ActiveSchemeName, file);

    static IEnumerable<string[]> ReadLines(string file)
    {
        var path = SchemeFile(file);
        if (!File.Exists(path))
        {
            return [];
        }
        return File.ReadAllLines(path).Where(line => !line.StartsWith("--")).Select(line => line.Split('\t')).Where(fields => fields.Length >= 2);
    }
}
