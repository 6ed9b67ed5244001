using Context = Android.Content.Context;

namespace VelmeRix.Maui;

/// <summary>
/// Runs the $cmd(...) texts of candidates and keys. Members only for now; the commands come in a
/// later issue.
/// </summary>
public static class ZhiTongCommand
{
    /// <summary>
    /// Runs the command in text and writes the text to commit into output. Returns whether to
    /// commit it, a follow-up code to type, and whether it was an editing command.
    /// </summary>
    public static (bool IsProcessCommand, string cmdInputCmd, bool clean) ProcessCommand(InputService service, string text, ref string output, bool execute = true)
    {
        return (false, string.Empty, false);
    }

    /// <summary>
    /// The display text of a command, without side effects.
    /// </summary>
    public static string GetCandiContent(Context context, string text)
    {
        return text;
    }
}
