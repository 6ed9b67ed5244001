namespace VelmeRix.Maui.Converters;

/// <summary>
/// Dictionary/explanation data ([ime] extenddict). Members only for now.
/// </summary>
public static class ExtendDictConverter
{
    public static void Init()
    {
    }
}

/// <summary>
/// Extra candidates derived from a candidate ([ime] extendcandi). Members only for now.
/// </summary>
public static class ExtendCandiConverter
{
    public static void Init()
    {
    }

    public static void ExntendCandi(string chinese, int index)
    {
    }
}

/// <summary>
/// Simplified to traditional conversion ([ime] hans2hant). Members only for now.
/// </summary>
public static class HansConverter
{
    public static void Init()
    {
    }
}
