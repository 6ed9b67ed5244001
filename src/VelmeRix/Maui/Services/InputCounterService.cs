namespace VelmeRix.Maui.Services;

/// <summary>
/// Counts the characters committed since the process started. Kept in memory only.
/// </summary>
public class InputCounterService
{
    private long _count;

    public long Count => Interlocked.Read(ref _count);

    public void AddCount(int chars)
    {
        Interlocked.Add(ref _count, chars);
    }
}
