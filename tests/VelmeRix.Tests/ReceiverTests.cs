using System.Net;
using System.Net.Sockets;
using Device;
using StbImageWriteSharp;
using ZXing;
using ZXing.QrCode;

namespace VelmeRix.Tests;

/// <summary>What reaches the keyboard from outside the field: barcode and OCR results, SMS codes, the unlock broadcast, voice.</summary>
public class ReceiverTests
{
    /// <summary>The shipped configuration with more [ime] and [key] settings and more sections, then the device's keyboard on a text field.</summary>
    static KeyboardScreen StartKeyboard(string imeSettings = "", string keySettings = "", KeyboardScreen screen = null, string sections = "")
    {
        var basePath = TestPhone.BootShipped();
        var ini = Path.Combine(basePath, "pinyin", "ime.android.ini");
        File.WriteAllText(ini, File.ReadAllText(ini).Replace("[ime]\n", "[ime]\n" + imeSettings).Replace("[key]\n", "[key]\n" + keySettings) + sections);
        screen ??= new KeyboardScreen();
        screen.Start();
        TestPhone.Idle();
        return screen;
    }

    /// <summary>Job 18: the camera photographs a QR code; BarCodeActivity decodes it and its broadcast commits the text.</summary>
    [Fact]
    public void ScannedQrCodeIsCommitted()
    {
        var matrix = new BarcodeWriterPixelData { Format = BarcodeFormat.QR_CODE, Options = new QrCodeEncodingOptions { Width = 200, Height = 200, CharacterSet = "UTF-8" } }
            .Write("扫码 https://example.com/a?b=1");
        var png = Path.Combine(Path.GetTempPath(), $"velmerix-qr-{Guid.NewGuid():N}.png");
        using (var stream = File.Create(png))
            new ImageWriter().WritePng(matrix.Pixels, matrix.Width, matrix.Height, ColorComponents.RedGreenBlueAlpha, stream);
        var screen = StartKeyboard();

        Assert.True(screen.Command("scan " + png));
        File.Delete(png);
        Assert.Equal("扫码 https://example.com/a?b=1", screen.Field.Text);
    }

    /// <summary>Job 10: an OCR app's result broadcast reaches CommonMessageReceiver and its text is committed.</summary>
    [Fact]
    public void OcrResultBroadcastIsCommitted()
    {
        var screen = StartKeyboard();
        Assert.True(screen.Command("broadcast com.velmerix.result.ocr ocr=识别的文字"));
        Assert.Equal("识别的文字", screen.Field.Text);
    }

    /// <summary>Job 8: the code of an SMS received is the first candidate when a field opens, and a tap commits it.</summary>
    [Fact]
    public void SmsCodeIsOfferedForQuickPaste()
    {
        var screen = StartKeyboard();
        Assert.True(screen.Command("sms 10690000 【某银行】您的验证码为 482915，5分钟内有效。"));
        Assert.True(screen.Command("open"));
        Assert.Equal("482915", ImeEngine.Current.CandiList[0].Chinese);
        Assert.True(screen.Command("candi 1"));
        Assert.Equal("482915", screen.Field.Text);
    }

    /// <summary>The unlock broadcast reaches BootCompletedReceiver, which starts the FTP server when it is not running.</summary>
    [Fact]
    public void UnlockStartsTheFtpServerWhenItIsNotRunning()
    {
        var screen = StartKeyboard();
        // The FTP server is turned on after the keyboard started: [ime] ftpport written, then the settings reloaded.
        var free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        var port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        var ini = Path.Combine(ConfigManager.BASE_PATH, "pinyin", "ime.android.ini");
        File.WriteAllText(ini, File.ReadAllText(ini).Replace("[ime]\n", $"[ime]\nftpport={port}\n"));
        ConfigManager.Current.LoadConfig("", true, "", true);

        Assert.True(screen.Command("unlock"));
        using var client = new TcpClient();
        Assert.True(SpinWait.SpinUntil(() => { try { client.Connect(IPAddress.Loopback, port); return true; } catch (SocketException) { return false; } }, TimeSpan.FromSeconds(10)));
        Assert.StartsWith("220", new StreamReader(client.GetStream()).ReadLine());
        screen.Service.OnDestroy();
    }

    /// <summary>
    /// Job 10: the voice key records from the microphone; pressed again, the audio goes over a WebSocket to the dictation
    /// service at [xfyy] url and the words it answers are committed. A silent recording commits nothing.
    /// </summary>
    [Fact]
    public void VoiceKeyRecordsAndCommitsTheRecognizedText()
    {
        var server = new Speech.DictationServer(0, "key1", "secret1");
        var keyboard = StartVoiceKeyboard(server.Url);

        Assert.True(keyboard.Command("press f5"));
        Assert.True(keyboard.Command("say 你好"));
        Assert.True(keyboard.Command("press f5"));
        Assert.Equal("你好", keyboard.Screen.Field.Text);
        Assert.Equal("app1", server.AppId);
        Assert.Equal(2 * 4800 * 2, server.Audio.Length);

        Assert.True(keyboard.Command("press f5"));
        Assert.True(keyboard.Command("press f5"));
        Assert.Empty(server.Audio);
        Assert.Equal("你好", keyboard.Screen.Field.Text);
    }

    /// <summary>Job 10: with no dictation service at [xfyy] url, the voice key commits nothing and typing goes on.</summary>
    [Fact]
    public void VoiceKeyWithNoServiceCommitsNothing()
    {
        var closed = new TcpListener(IPAddress.Loopback, 0);
        closed.Start();
        var port = ((IPEndPoint)closed.LocalEndpoint).Port;
        closed.Stop();
        var keyboard = StartVoiceKeyboard($"ws://127.0.0.1:{port}/v2/iat");

        Assert.True(keyboard.Command("press f5"));
        Assert.True(keyboard.Command("say 你好"));
        Assert.True(keyboard.Command("press f5"));
        Assert.True(keyboard.Command("keys nihao"));
        Assert.True(keyboard.Command("press space"));
        Assert.Equal("你好", keyboard.Screen.Field.Text);
    }

    /// <summary>The hardware keyboard with F5 as the voice key and the dictation service at the url.</summary>
    static HardwareKeyboard StartVoiceKeyboard(string url)
    {
        var keyboard = new HardwareKeyboard();
        StartKeyboard(keySettings: "yysb=f5\n", screen: keyboard.Screen, sections: $"[xfyy]\nurl={url}\nappid=app1\nappkey=key1\nappsecret=secret1\n");
        return keyboard;
    }
}
