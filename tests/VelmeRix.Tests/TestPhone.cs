using Device;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VelmeRix.Tests;

/// <summary>Boots the phone stand-in on a fresh data folder, as the device does, for one test.</summary>
public static class TestPhone
{
    /// <summary>Starts the phone on a new data folder and returns the config folder (BASE_PATH).</summary>
    public static string Boot()
    {
        // The previous phone's background work (table loads and caches, scripts, history merges) reads the config
        // folder and the shared instance that this boot replaces: let it end first.
        Idle();
        Work.Value = _last = new();
        var data = Path.Combine(Path.GetTempPath(), "velmerix-test-" + Guid.NewGuid().ToString("N"));
        ConfigManager.SetInstace(null);
        ConfigManager.ActiveSchemeName = null; // a fresh process has chosen no scheme yet
        Phone.Start(data);
        var basePath = Path.Combine(data, "files-external", "velmerix");
        Directory.CreateDirectory(basePath);
        return basePath;
    }

    /// <summary>Boots the phone with the shipped configuration in its config folder, as 初始化 leaves it; returns that folder.</summary>
    public static string BootShipped()
    {
        var basePath = Boot();
        System.Formats.Tar.TarFile.ExtractToDirectory(Path.Combine(Phone.RawFolder, "velmerix.tar"), Path.GetDirectoryName(basePath)!, true);
        return basePath;
    }

    /// <summary>The phone booted last: the work it starts, on any thread, carries it in its execution context.</summary>
    static readonly AsyncLocal<object> Work = new(Switched);
    static object _last;

    /// <summary>Per phone, the threads (Linux thread ids) running its work now.</summary>
    static readonly Dictionary<object, List<int>> Threads = [];

    [ThreadStatic] static int _threadId;

    static int ThreadId => _threadId != 0 ? _threadId : _threadId = int.Parse(File.ReadAllText("/proc/thread-self/stat").Split(' ')[0]);

    static void Switched(AsyncLocalValueChangedArgs<object> change)
    {
        lock (Threads)
        {
            if (change.PreviousValue != null)
                Threads[change.PreviousValue].Remove(ThreadId);
            if (change.CurrentValue != null)
                (Threads.TryGetValue(change.CurrentValue, out var list) ? list : Threads[change.CurrentValue] = []).Add(ThreadId);
        }
    }

    /// <summary>Whether a thread of the phone's, other than this one, is running or waiting for the processor (not blocked or asleep).</summary>
    static bool Working(object phone)
    {
        int[] threads;
        lock (Threads)
            threads = phone != null && Threads.TryGetValue(phone, out var list) ? [.. list] : [];
        return threads.Any(id =>
        {
            if (id == ThreadId)
                return false;
            try
            {
                var stat = File.ReadAllText($"/proc/self/task/{id}/stat");
                return stat[stat.LastIndexOf(')') + 2] is 'R' or 'D';
            }
            catch (IOException)
            {
                return false; // the thread has ended
            }
        });
    }

    /// <summary>
    /// Waits until the work the phone runs in the background (tables loaded from their caches or built and saved,
    /// scripts, history merges) is done: nothing is queued for the thread pool and none of its threads has run
    /// for a while. Its threads that wait for good (a server, a long sleep) are not waited for.
    /// </summary>
    public static void Idle()
    {
        var quiet = 0;
        SpinWait.SpinUntil(() =>
        {
            quiet = ThreadPool.PendingWorkItemCount == 0 && !Working(_last) ? quiet + 1 : 0;
            Thread.Sleep(10);
            return quiet >= 5;
        }, TimeSpan.FromSeconds(60));
    }

    /// <summary>What the device prints of a screen now.</summary>
    public static string Printed(Action<TextWriter> print)
    {
        var output = new StringWriter();
        print(output);
        return output.ToString();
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
