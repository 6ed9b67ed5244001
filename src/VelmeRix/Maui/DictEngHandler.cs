namespace VelmeRix.Maui;

/// <summary>
/// English word source. Members only for now.
/// </summary>
public static class DictEngHandler
{
    public static void Init()
    {
    }
}
