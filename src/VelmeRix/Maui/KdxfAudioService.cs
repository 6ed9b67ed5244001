using Android.Media;
using Speech;

namespace VelmeRix.Maui;

/// <summary>
/// Speech input ([xfyy] settings): records 16 kHz mono PCM from the microphone until StopRecord, then
/// commits the text the dictation service recognizes and calls the finished callback.
/// </summary>
public static class KdxfAudioService
{
    private const int SampleRate = 16000;
    private const int BufferSize = 1280; //40ms

    private static DictationClient _client;
    private static AudioRecord _record;
    private static MemoryStream _audio;
    private static Task _recordTask;
    private static InputService _service;
    private static Action _onFinished;

    public static void Init()
    {
        var config = ConfigManager.Current;
        _client = new DictationClient(config.KdxfIatUrl, config.KdxfIatAppId, config.KdxfIatAppKey, config.KdxfIatAppSecret);
    }

    /// <summary>
    /// Drops a recording still running without recognizing it.
    /// </summary>
    public static void Destory()
    {
        _record?.Release();
        _record = null;
        _client = null;
    }

    public static void StartRecord(InputService service, Action onFinished)
    {
        if (_client == null)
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
        _ = Recognize(_client, _audio.ToArray(), _service, _onFinished);
    }

    private static async Task Recognize(DictationClient client, byte[] audio, InputService service, Action onFinished)
    {
        var text = await client.RecognizeAsync(audio);
        if (!string.IsNullOrEmpty(text))
        {
            service.PushString(text);
        }
        onFinished?.Invoke();
    }
}
