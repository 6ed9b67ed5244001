/*
 * Folds per-day dual-code records from the statistics folder into one count file per active
 * scheme. MergeHistory loads the code and count pairs already in that file and adds one to a
 * code's count for each line of each daily file created before today. It deletes those daily files
 * and rewrites the count file with at most MAX_DUAL_COUNT entries, after ordering them by count.
 */
using System.Text;

namespace VelmeRix;

public class DualHistoryTools
{
    /// <summary>
    /// 限制双拼1500个
    /// </summary>
    private const int MAX_DUAL_COUNT = 1500;

    /// <summary>
    /// 合并多天的双拼记录
    /// </summary>
    public static async void MergeHistory()
    {
        // Because the method is async void, callers cannot await the merge or see its exceptions,
        // and every failure ends in the empty catch below.
        if (!ConfigManager.Current.SysDual)
        {
            return;
        }
        try
        {
            var todayNow = DateTime.Now;
            var today = new DateTime(todayNow.Year, todayNow.Month, todayNow.Day, 0, 0, 0);

            var dualMonthFile = Path.Combine(ConfigManager.BASE_PATH, ConfigManager.ActiveSchemeName, "sys-dual.txt");

            var dict = new Dictionary<string, int>();
            if (File.Exists(dualMonthFile))
            {
                var lines = await File.ReadAllLinesAsync(dualMonthFile);
                foreach (var item in lines)
                {
                    var fields = item.Split('\t');
                    // The first line for a code wins, and later duplicates in the merged file are
                    // ignored. A line without a tab makes fields[1] throw, and the catch then ends the
                    // merge before any daily file is touched.
                    if (!dict.ContainsKey(fields[0]))
                    {
                        dict.Add(fields[0], fields[1].ToInt32());
                    }
                }
            }
            var files = Directory.GetFiles(Path.Combine(ConfigManager.BASE_PATH, "statistics"), "dual-d-*.txt");
            foreach (var file in files)
            {
                // Only days that have already ended are merged: run at 09:00, a file created
                // yesterday at 23:50 is counted and deleted, while one created today at 00:10
                // waits for a later run.
                if (File.GetCreationTime(file) < today)
                {
                    var lines = await File.ReadAllLinesAsync(file);
                    foreach (var item in lines)
                    {
                        if (!dict.ContainsKey(item))
                        {
                            dict.Add(item, 1);
                        }
                        else
                        {
                            dict[item]++;
                        }
                    }
                    File.Delete(file);//删除旧的文件
                }
            }
            dict = dict.OrderBy(item => item.Value).ToDictionary();
            dict = dict.Take(MAX_DUAL_COUNT).ToDictionary();
            var sb = new StringBuilder();
            foreach (var item in dict.Keys)
            {
                // Writes the same code, tab, count layout that is parsed at the top, one pair per
                // CRLF-terminated line.
                sb.Append(item).Append('\t').Append(dict[item]).Append("\r\n");
            }
            await File.WriteAllTextAsync(dualMonthFile, sb.ToString() );
        }
        catch (Exception)
        {
        }
    }
}
