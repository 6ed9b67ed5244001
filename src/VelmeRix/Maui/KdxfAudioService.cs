using System.Net.WebSockets;
using System.Security.Cryptography;
using Android.Media;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Encoding = System.Text.Encoding;

namespace VelmeRix.Maui;

/// <summary>
/// Speech input ([xfyy] settings): records 16 kHz mono PCM from the microphone until StopRecord, then
/// sends it over a WebSocket to the dictation service at [xfyy] url, commits the text it recognizes and calls
/// the finished callback.
/// </summary>
public static class KdxfAudioService
{
    private const int SampleRate = 16000;
    private const int BufferSize = 1280; //40ms

    private static ConfigManager _config;
    private static AudioRecord _record;
    private static MemoryStream _audio;
    private static Task _recordTask;
    private static InputService _service;
    private static Action _onFinished;

    public static void Init()
    {
        _config = ConfigManager.Current;
    }

    /// <summary>
    /// Drops a recording still running without recognizing it.
    /// </summary>
    public static void Destory()
    {
        _record?.Release();
        _record = null;
        _config = null;
    }

    public static void StartRecord(InputService service, Action onFinished)
    {
        if (_config == null)
        {
            Init();
        }
        _service = service;
        _onFinished = onFinished;
        var audio = _audio = new MemoryStream();
        var record = _record = new AudioRecord(AudioSource.Mic, SampleRate, ChannelIn.Mono, Android.Media.Encoding.Pcm16bit, BufferSize);
        record.StartRecording();
        _recordTask = Task.Run(() =>
        {
            var buffer = new byte[BufferSize];
            int read;
            while ((read = record.Read(buffer, 0, buffer.Length)) > 0)
            {
                audio.Write(buffer, 0, read);
            }
        });
    }

    public static void StopRecord()
    {
        if (_record == null)
        {
            return;
        }
        _record.Stop();
        _recordTask.Wait();
        _record.Release();
        _record = null;
        Recognize(_config, _audio.ToArray(), _service, _onFinished);
    }

    private static async void Recognize(ConfigManager config, byte[] audio, InputService service, Action onFinished)
    {
        string text = null;
        try
        {
            text = await Dictate(config, audio);
        }
        catch (Exception ex)
        {
            ConfigManager.Logger?.Log("语音识别失败," + ex.Message);
        }
        if (!string.IsNullOrEmpty(text))
        {
            service.PushString(text);
        }
        onFinished?.Invoke();
    }

    /// <summary>
    /// Sends the audio in 40 ms frames (status 0 first, 1 the next, 2 the last) and returns the words of the answers
    /// up to the one with status 2; null for an answer with a non-zero code.
    /// </summary>
    private static async Task<string> Dictate(ConfigManager config, byte[] audio)
    {
        using var socket = new ClientWebSocket();
        await socket.ConnectAsync(SignedUri(config), CancellationToken.None);
        for (var offset = 0; offset == 0 || offset < audio.Length; offset += BufferSize)
        {
            await SendFrame(socket, config, offset == 0 ? 0 : 1, Convert.ToBase64String(audio, offset, Math.Min(BufferSize, audio.Length - offset)));
            await Task.Delay(40);
        }
        await SendFrame(socket, config, 2, "");
        var text = "";
        var buffer = new byte[4096];
        using var message = new MemoryStream();
        while (true)
        {
            var received = await socket.ReceiveAsync(buffer, CancellationToken.None);
            message.Write(buffer, 0, received.Count);
            if (!received.EndOfMessage)
            {
                continue;
            }
            var answer = JObject.Parse(Encoding.UTF8.GetString(message.ToArray()));
            message.SetLength(0);
            if ((int)answer["code"] != 0)
            {
                return null;
            }
            text += string.Concat(answer.SelectTokens("data.result.ws[*].cw[*].w"));
            if ((int?)answer.SelectToken("data.status") == 2)
            {
                return text;
            }
        }
    }

    /// <summary>One JSON text frame of audio; the first also carries the app id and the recognition settings.</summary>
    private static Task SendFrame(ClientWebSocket socket, ConfigManager config, int status, string audio)
    {
        var frame = new JObject { ["data"] = new JObject { ["status"] = status, ["format"] = "audio/L16;rate=16000", ["encoding"] = "raw", ["audio"] = audio } };
        if (status == 0)
        {
            frame["common"] = new JObject { ["app_id"] = config.KdxfIatAppId };
            frame["business"] = new JObject { ["language"] = "zh_cn", ["domain"] = "iat", ["accent"] = "mandarin" };
        }
        return socket.SendAsync(Encoding.UTF8.GetBytes(frame.ToString(Formatting.None)), WebSocketMessageType.Text, true, CancellationToken.None);
    }

    /// <summary>
    /// The url with the authorization, date and host query parameters: the host, date and request line signed
    /// with HMAC-SHA256 of appsecret, under appkey.
    /// </summary>
    private static Uri SignedUri(ConfigManager config)
    {
        var url = new Uri(config.KdxfIatUrl);
        var date = DateTime.UtcNow.ToString("r");
        var signature = Convert.ToBase64String(HMACSHA256.HashData(Encoding.UTF8.GetBytes(config.KdxfIatAppSecret),
            Encoding.UTF8.GetBytes($"host: {url.Host}\ndate: {date}\nGET {url.AbsolutePath} HTTP/1.1")));
        var authorization = $"api_key=\"{config.KdxfIatAppKey}\", algorithm=\"hmac-sha256\", headers=\"host date request-line\", signature=\"{signature}\"";
        return new Uri($"{config.KdxfIatUrl}?authorization={Uri.EscapeDataString(Convert.ToBase64String(Encoding.UTF8.GetBytes(authorization)))}" +
            $"&date={Uri.EscapeDataString(date)}&host={Uri.EscapeDataString(url.Host)}");
    }
}
