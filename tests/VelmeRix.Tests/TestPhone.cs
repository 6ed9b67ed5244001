using Device;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VelmeRix.Tests;

/// <summary>Boots the phone stand-in on a fresh data folder, as the device does, for one test.</summary>
public static class TestPhone
{
    /// <summary>Starts the phone on a new data folder and returns the config folder (BASE_PATH).</summary>
    public static string Boot()
    {
        var data = Path.Combine(Path.GetTempPath(), "velmerix-test-" + Guid.NewGuid().ToString("N"));
        ConfigManager.SetInstace(null);
        ConfigManager.ActiveSchemeName = null; // a fresh process has chosen no scheme yet
        Phone.Start(data);
        var basePath = Path.Combine(data, "files-external", "velmerix");
        Directory.CreateDirectory(basePath);
        return basePath;
    }

    /// <summary>Writes a scheme "wubi" with the given ime.android.ini text and files, and makes it active.</summary>
    public static void WriteScheme(string basePath, string imeAndroidIni, params (string Name, string Text)[] files)
    {
        Directory.CreateDirectory(Path.Combine(basePath, "wubi"));
        File.WriteAllText(Path.Combine(basePath, "ime.ini"), "[scheme]\n1=wubi\n[ime]\nactive=1\n[skin]\nandroid=none.xpa\n[color]\nandroid=none.xp\n");
        File.WriteAllText(Path.Combine(basePath, "wubi", "ime.android.ini"), imeAndroidIni);
        foreach (var (name, text) in files)
            File.WriteAllText(Path.Combine(basePath, "wubi", name), text);
    }
}
