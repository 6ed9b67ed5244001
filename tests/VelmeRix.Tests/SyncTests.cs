using System.Net;
using System.Net.Http.Headers;
using System.Text;

namespace VelmeRix.Tests;

/// <summary>WebDAV upload, download and sync of the config folder against the local server that `.ci/webdav` starts.</summary>
public class SyncTests
{
    static string Server()
    {
        var url = Environment.GetEnvironmentVariable("VELMERIX_WEBDAV");
        Assert.False(string.IsNullOrEmpty(url), "VELMERIX_WEBDAV is not set: run eval \"$(.ci/webdav start)\" first (.ci/run does)");
        return url;
    }

    // Another device's WebDAV client: reads and changes files on the server.
    static HttpClient Peer()
    {
        var client = new HttpClient();
        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.ASCII.GetBytes("velmerix:velmerix")));
        return client;
    }

    // Boots the phone with a scheme whose user file is `text`, synced to the remote folder `[webdav] basedir` (without it,
    // the config folder's name); returns (config folder, remote folder).
    static (string BasePath, string Remote) BootWithWebDav(string text, string basedir = null)
    {
        var basePath = TestPhone.Boot();
        TestPhone.WriteScheme(basePath, $"[webdav]\nserver={Server()}\nusername=velmerix\npassword=velmerix\nupwhitefilter=*.*\ndownwhitefilter=*.*\n"
            + (basedir == null ? "" : $"basedir={basedir}\n"), ("user.txt", text));
        ConfigManager.Current.LoadConfig();
        return (basePath, basedir ?? Path.GetFileName(basePath));
    }

    [Fact]
    public void UploadPutsConfigOnServerAndDownloadReplacesChangedFile()
    {
        var (basePath, remote) = BootWithWebDav("aa\t工\n");
        var log = new List<string>();
        Assert.True(ConfigManager.Current.UploadConfig(log.Add), string.Join("\n", log));
        using var peer = Peer();
        var url = Server() + remote + "/wubi/user.txt";
        Assert.Equal("aa\t工\n", peer.GetStringAsync(url).Result);

        Assert.Equal(HttpStatusCode.Created, peer.PutAsync(url, new StringContent("aa\t工\nbb\t了\n")).Result.StatusCode);
        Assert.True(ConfigManager.Current.DownloadConfig(log.Add), string.Join("\n", log));

        var local = Path.Combine(basePath, "wubi", "user.txt");
        Assert.Equal("aa\t工\nbb\t了\n", File.ReadAllText(local));
        Assert.Equal("aa\t工\n", File.ReadAllText(local + ".bak"));
    }

    [Fact]
    public void SyncMergesChangedTextFileAndWritesLastSync()
    {
        var (basePath, remote) = BootWithWebDav("aa\t工\nbb\t了\n", "velmerix-" + Guid.NewGuid().ToString("N")[..8]);
        var log = new List<string>();
        Assert.True(ConfigManager.Current.UploadConfig(log.Add), string.Join("\n", log));
        using var peer = Peer();
        var url = Server() + remote + "/wubi/user.txt";
        peer.PutAsync(url, new StringContent("aa\t工\nbb\t了\nwxyz\t你们好呀\n")).Result.EnsureSuccessStatusCode();
        var local = Path.Combine(basePath, "wubi", "user.txt");
        File.AppendAllText(local, "kkkk\t测试\n");

        Assert.True(ConfigManager.Current.SyncConfig(log.Add, false), string.Join("\n", log));

        var merged = "aa\t工\nbb\t了\nkkkk\t测试\nwxyz\t你们好呀\n";
        Assert.Equal(merged, File.ReadAllText(local));
        Assert.Equal(merged, peer.GetStringAsync(url).Result);
        Assert.True(DateTime.TryParse(File.ReadAllText(Path.Combine(basePath, "lastsync")), out _));
    }

    /// <summary>
    /// Job 16: on a fresh install, with only the server, user and password typed on 高级设置, 上传配置 puts the shipped
    /// configuration's text and ini files on the server.
    /// </summary>
    [Fact]
    public void UploadFromTheSyncPageOfAFreshInstall()
    {
        var basePath = TestPhone.BootShipped();
        using var app = new Device.AppScreen();
        app.Launch();
        foreach (var command in new[] { "tap 高级设置", "tap 地  址：", "type " + Server(), "tap 用户名：", "type velmerix", "tap 密  码：", "type velmerix", "tap 上传配置", "no" })
            Assert.True(app.Command(command), command);
        TestPhone.Idle();
        app.Command("show");
        Assert.Contains("上传完成", TestPhone.Printed(app.Print));
        using var peer = Peer();
        Assert.Equal(File.ReadAllText(Path.Combine(basePath, "pinyin", "pinyin.txt")), peer.GetStringAsync(Server() + "velmerix/pinyin/pinyin.txt").Result);
    }
}

/// <summary>The FTP server on the config folder (`[ime] ftpport`), seen by curl as an FTP client on loopback.</summary>
public class FtpServerTests
{
    static string Curl(string url)
    {
        var psi = new System.Diagnostics.ProcessStartInfo("curl", $"-sS --max-time 10 --retry 10 --retry-connrefused {url}") { RedirectStandardOutput = true, RedirectStandardError = true };
        using var curl = System.Diagnostics.Process.Start(psi)!;
        var output = curl.StandardOutput.ReadToEnd();
        var error = curl.StandardError.ReadToEnd();
        curl.WaitForExit();
        Assert.True(curl.ExitCode == 0, $"curl {url}: {error}");
        return output;
    }

    /// <summary>The input method bound once it is the default starts the server; 重启Ftp服务器 on 高级设置 restarts it.</summary>
    [Fact]
    public void FtpClientListsAndFetchesConfigFolderAfterStartAndRestart()
    {
        // The pages' async handlers must not run under xunit's context, which waits for every one of them.
        SynchronizationContext.SetSynchronizationContext(null);
        var free = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
        free.Start();
        var port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        // The shipped configuration (as 初始化 leaves it) gives the keyboard its skins.
        var basePath = TestPhone.BootShipped();
        TestPhone.WriteScheme(basePath, $"[ime]\nftpport={port}\n", ("user.txt", "aa\t工\n"));
        using var app = new Device.AppScreen();
        app.Launch();
        Assert.True(app.Command("default-ime on"));
        Assert.Contains("wubi", Curl($"--list-only ftp://127.0.0.1:{port}/").Split('\n'));

        Assert.True(app.Command("tap 高级设置"));
        Assert.True(app.Command("tap 重启Ftp服务器"));
        Assert.Equal("aa\t工\n", Curl($"ftp://127.0.0.1:{port}/wubi/user.txt"));
        Assert.True(app.Command("back"));
        Assert.True(app.Command("tap 高级设置"));
        Assert.Contains($"重启Ftp服务器 · {port}端口：正在运行", TestPhone.Printed(app.Print));
    }
}

/// <summary>
/// LAN clipboard sync (UDP 53000) and cross-device input (UDP 53100) between this phone and a peer phone (the device
/// program in keyboard mode). They send to every host of each interface, so they run only inside `.ci/lan`.
/// </summary>
public class LanSyncTests
{
    /// <summary>Runs only inside `.ci/lan`: a network namespace holding lo and the veth to the peer alone, so no packet can leave.</summary>
    public sealed class LanFactAttribute : FactAttribute
    {
        public LanFactAttribute()
        {
            var names = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces().Select(n => n.Name).Order();
            if (Environment.GetEnvironmentVariable("VELMERIX_PEER") == null || !names.SequenceEqual(["lo", "vmx0"]))
                Skip = "UDP sync runs only in namespaces cut off from the machine's network: .ci/lan dotnet test --filter LanSyncTests";
        }
    }

    // The shipped package in a config folder, with LAN sync on towards the given peer address.
    static void WriteConfig(string dataDir, string peer)
    {
        var files = Path.Combine(dataDir, "files-external");
        Directory.CreateDirectory(files);
        System.Formats.Tar.TarFile.ExtractToDirectory(Path.Combine(Device.Phone.RawFolder, "velmerix.tar"), files, true);
        var ini = Path.Combine(files, "velmerix", "pinyin", "ime.android.ini");
        File.WriteAllText(ini, File.ReadAllText(ini).Replace("[ime]\n", $"[ime]\nclipsync=1\nclipsyncid=velmerix\ncrossinput=1\ncrossips={peer}\n"));
    }

    [LanFact]
    public void ClipAndCrossInputTextReachThePeerPhone()
    {
        var peerData = Path.Combine(Path.GetTempPath(), "velmerix-peer-" + Guid.NewGuid().ToString("N"));
        WriteConfig(peerData, "10.53.0.1");
        var psi = new System.Diagnostics.ProcessStartInfo("nsenter", $"-t {Environment.GetEnvironmentVariable("VELMERIX_PEER")} -n -m {Path.Combine(AppContext.BaseDirectory, "Device")} keyboard {peerData}")
        { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
        var printed = new System.Collections.Concurrent.ConcurrentQueue<string>();
        using var peer = System.Diagnostics.Process.Start(psi)!;
        peer.OutputDataReceived += (_, e) => printed.Enqueue(e.Data ?? "");
        peer.ErrorDataReceived += (_, e) => printed.Enqueue(e.Data ?? "");
        peer.BeginOutputReadLine();
        peer.BeginErrorReadLine();
        bool PeerPrints(string text)
        {
            for (var i = 0; i < 50 && !printed.Any(line => line.Contains(text)); i++)
            {
                peer.StandardInput.WriteLine("show");
                Thread.Sleep(200);
            }
            return printed.Any(line => line.Contains(text));
        }
        try
        {
            Assert.True(PeerPrints("keyboard"), string.Join("\n", printed));

            var data = Path.GetDirectoryName(Path.GetDirectoryName(TestPhone.Boot()))!;
            WriteConfig(data, "10.53.0.2");
            var phone = new Device.KeyboardScreen();
            phone.Start();
            // A person copies a text in an app: the clipboard changes under the keyboard.
            ((Android.Content.ClipboardManager)phone.Service.GetSystemService(Android.Content.Context.ClipboardService)).Text = "剪贴板同步";
            Assert.True(PeerPrints("剪贴板同步,接收到10.53.0.1"), string.Join("\n", printed));

            // The table's $cmd(crossinput) entry turns cross-input mode on.
            phone.Command("type zzkr");
            phone.Command("touch 空格");
            Assert.True(phone.Service.CrossInputMode);
            phone.Command("type ai");
            phone.Service.PushScreen(ImeEngine.Current.CandiList, 0);
            Assert.Equal("爱", phone.Field.Text);
            Assert.True(PeerPrints("field: «爱»"), string.Join("\n", printed));
            phone.Service.OnDestroy();
        }
        finally
        {
            if (!peer.HasExited)
                peer.StandardInput.WriteLine("quit");
            if (!peer.WaitForExit(5000))
                peer.Kill();
        }
    }
}

/// <summary>The 高级设置 page's rows for the launcher icon, the user folder and the config folder, tapped in the app.</summary>
public class SyncPageTests
{
    [Fact]
    public void IconUserFolderAndConfigFolderRowsDoWhatTheySay()
    {
        // The pages' async handlers must not run under xunit's context, which waits for every one of them.
        SynchronizationContext.SetSynchronizationContext(null);
        var basePath = TestPhone.Boot();
        TestPhone.WriteScheme(basePath, "[ime]\ncompress=0\n");
        var folder = Path.Combine(Path.GetDirectoryName(basePath)!, "Docs");
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "words.txt"), "aa\t工\n");
        var context = Android.App.Application.Context;
        var icon = new Android.Content.ComponentName(context, Java.Lang.Class.FromType(typeof(VelmeRix.Maui.Platforms.Android.MainActivity)));
        Android.Content.Intent opened = null;
        // The system opens what an intent asks for.
        Action<string, Android.Content.Context, Android.Content.Intent, int> open = (_, _, intent, _) => opened = intent;
        Android.App.Application.IntentSent += open;
        try
        {
            using var app = new Device.AppScreen();
            app.Launch();
            Assert.True(app.Command("tap 高级设置"));
            Assert.IsType<VelmeRix.Maui.Pages.SyncSettingPage>(app.Page);

            Assert.True(app.Command("tap 隐藏图标"));
            Assert.Equal(Android.Content.PM.ComponentEnabledState.Disabled, context.PackageManager.GetComponentEnabledSetting(icon));
            Assert.True(app.Command("tap 显示图标"));
            Assert.Equal(Android.Content.PM.ComponentEnabledState.Enabled, context.PackageManager.GetComponentEnabledSetting(icon));

            // The person picks the folder in the system's folder picker, then opens the picker again and cancels it.
            Assert.True(app.Command("tap 设置用户目录"));
            Assert.True(app.Command("answer " + folder));
            Assert.Equal(["aa\t工"], "$userpath$/words.txt".ReadAllLines());
            // A file of the user folder written again with fewer lines holds only those.
            "$userpath$/words.txt".WriteAllLines(["aa\t工", "bb\t了"]);
            "$userpath$/words.txt".WriteAllLines(["cc\t以"]);
            Assert.Equal(["cc\t以"], "$userpath$/words.txt".ReadAllLines());
            Assert.True(app.Command("tap 设置用户目录"));
            Assert.True(app.Command("no"));
            Assert.True(app.Command("back"));
            Assert.True(app.Command("tap 高级设置"));
            Assert.Contains("设置用户目录 · " + folder, TestPhone.Printed(app.Print));

            Assert.True(app.Command("tap 打开系统目录"));
            Assert.Equal(Android.Content.Intent.ActionView, opened.Action);
            Assert.Equal("content://com.velmerix.ime.fileProvider/root" + basePath, opened.Data.ToString());
        }
        finally
        {
            Android.App.Application.IntentSent -= open;
        }
    }
}
