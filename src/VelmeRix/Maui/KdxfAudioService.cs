namespace VelmeRix.Maui;

/// <summary>
/// Speech input ([xfyy] settings). Members only for now.
/// </summary>
public static class KdxfAudioService
{
    public static void Init()
    {
    }

    public static void Destory()
    {
    }

    public static void StartRecord(InputService service, Action onFinished)
    {
    }

    public static void StopRecord()
    {
    }
}
