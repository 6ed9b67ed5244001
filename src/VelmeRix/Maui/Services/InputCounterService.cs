// Own code missing from the first commit: the committed-character counter of the input history (GAPS §2).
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
