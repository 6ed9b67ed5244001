using System.Globalization;

namespace VelmeRix.Maui;

/// <summary>
/// Lunar-calendar text of a date, e.g. 2024-02-10 gives "甲辰年正月初一". ChineseLunisolarCalendar
/// supports 1901-02-19..2101-01-28; the caller offers the text only in that range.
/// </summary>
public class ChineseDateTime
{
    private static readonly ChineseLunisolarCalendar Calendar = new();
    private const string Stems = "甲乙丙丁戊己庚辛壬癸";
    private const string Branches = "子丑寅卯辰巳午未申酉戌亥";
    private static readonly string[] Months = { "正", "二", "三", "四", "五", "六", "七", "八", "九", "十", "冬", "腊" };
    private static readonly string[] Days =
    {
        "初一", "初二", "初三", "初四", "初五", "初六", "初七", "初八", "初九", "初十",
        "十一", "十二", "十三", "十四", "十五", "十六", "十七", "十八", "十九", "二十",
        "廿一", "廿二", "廿三", "廿四", "廿五", "廿六", "廿七", "廿八", "廿九", "三十"
    };

    private DateTime _date;

    public ChineseDateTime(DateTime date)
    {
        _date = date;
    }

    public string ToChineseString()
    {
        var sexagenaryYear = Calendar.GetSexagenaryYear(_date);
        var month = Calendar.GetMonth(_date);
        // In a year with a leap month the months are numbered 1..13: the leap month comes right
        // after the month of the same name, so it and every later month are one higher.
        var leapMonth = Calendar.GetLeapMonth(Calendar.GetYear(_date));
        var isLeap = leapMonth > 0 && month == leapMonth;
        if (leapMonth > 0 && month >= leapMonth)
        {
            month--;
        }
        return $"{Stems[Calendar.GetCelestialStem(sexagenaryYear) - 1]}{Branches[Calendar.GetTerrestrialBranch(sexagenaryYear) - 1]}年"
            + $"{(isLeap ? "闰" : "")}{Months[month - 1]}月{Days[Calendar.GetDayOfMonth(_date) - 1]}";
    }
}
