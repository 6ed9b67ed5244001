namespace VelmeRix.Maui;

/// <summary>
/// Chinese upper-case amount of a number. Members only for now; the conversion comes with the lead calculator issue.
/// </summary>
public class MoneyConverter
{
    private double _money;

    public MoneyConverter(double money)
    {
        _money = money;
    }

    public string Convert()
    {
        return string.Empty;
    }
}
