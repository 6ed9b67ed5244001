namespace VelmeRix.Maui;

/// <summary>
/// Lunar-calendar text of a date. Members only for now; the conversion comes with the lead calculator issue.
/// </summary>
public class ChineseDateTime
{
    private DateTime _date;

    public ChineseDateTime(DateTime date)
    {
        _date = date;
    }

    public string ToChineseString()
    {
        return string.Empty;
    }
}
