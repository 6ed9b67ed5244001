using System.Text.RegularExpressions;
using Context = Android.Content.Context;

namespace VelmeRix.Maui;

/// <summary>
/// Runs the $cmd(...) texts of candidates and keys. The text between "$cmd(" and the last ")" is
/// one of:
/// - "name" or "name:argument", name an InputService entry point (case-insensitive): copy, cut,
///   paste, selectall, selectline, deleteall, deletelastpush, deleteonechar, recoveronechar,
///   recoverlastdelete, recover (undoes the last auto-fix), cleanscreen, repeatpush, showclipboard,
///   gourl:url, executescript:path (relative to the scheme folder; its result is committed), crossinput
///   (turns cross-device input mode on or off);
/// - "js:code", JavaScript run on the service's engine (getTime, getClipText, getHistoryInput,
///   setClipText), whose result is committed;
/// - any other text, committed with each {last_N} replaced by history entry N (0 = the newest).
/// </summary>
public static class ZhiTongCommand
{
    private static readonly Regex LastReference = new(@"\{last_(\d+)\}");

    /// <summary>
    /// Runs the command in text and writes the text to commit into output. Returns whether to
    /// commit it, a follow-up code to type (no command gives one), and whether it was an editing
    /// command (nothing committed, no association, not recorded in the history). With execute
    /// false the editing commands are not run and output is their name.
    /// </summary>
    public static (bool IsProcessCommand, string cmdInputCmd, bool clean) ProcessCommand(InputService service, string text, ref string output, bool execute = true)
    {
        var start = text.IndexOf("$cmd(", StringComparison.Ordinal);
        var end = text.LastIndexOf(')');
        if (start < 0 || end < start)
        {
            output = text;
            return (true, string.Empty, false);
        }
        var body = text.Substring(start + 5, end - start - 5);
        var colon = body.IndexOf(':');
        var name = (colon < 0 ? body : body.Substring(0, colon)).ToLowerInvariant();
        var argument = colon < 0 ? string.Empty : body.Substring(colon + 1);

        if (name == "js" || name == "executescript")
        {
            var result = service == null ? string.Empty
                : name == "js" ? service.ExecuteCode(argument)
                : service.ExecuteScript(Path.Combine(ConfigManager.BASE_PATH, ConfigManager.ActiveSchemeName, argument));
            output = result == "undefined" || result == "null" ? string.Empty : result;
            return (output.Length > 0, string.Empty, output.Length == 0);
        }

        Action action = name switch
        {
            "copy" => () => service.Copy(),
            "cut" => () => service.Cut(),
            "paste" => () => service.Paste(),
            "selectall" => () => service.SelectAll(),
            "selectline" => () => service.SelectLine(),
            "deleteall" => () => service.DeleteAll(),
            "deletelastpush" => () => service.DeleteLastPush(),
            "deleteonechar" => () => service.DeleteOneChar(),
            "recoveronechar" => () => service.RecoverOneChar(),
            "recoverlastdelete" => () => service.RecoverLastDelete(),
            "recover" => () => service.Recover(ConfigManager.Current.ReplaceItem, ConfigManager.Current.OriginItem),
            "cleanscreen" => () => service.CleanScreen(),
            "repeatpush" => () => service.RepeatPush(),
            "showclipboard" => () => service.ShowClipboard(ClipTools.ClipItems),
            "showallcandi" => () => service.ShowAllCandiView(),
            "showsymbol" => () => service.ShowSymbolView(),
            "gourl" => () => service.GoUrl(argument),
            "crossinput" => () => service.CrossInputMode = !service.CrossInputMode,
            _ => null
        };
        if (action != null)
        {
            output = body;
            if (execute)
            {
                action();
                output = string.Empty;
            }
            return (false, string.Empty, true);
        }

        output = LastReference.Replace(body, match => HistoryInput.Get(int.Parse(match.Groups[1].Value))?.Chinese ?? string.Empty);
        return (true, string.Empty, false);
    }

    /// <summary>
    /// The text a command commits (its name for an editing command), without running editing
    /// commands. Scripts are run to get their text.
    /// </summary>
    public static string GetCandiContent(Context context, string text)
    {
        var output = string.Empty;
        ProcessCommand(context as InputService ?? GlobalContext.InputService, text, ref output, false);
        return output;
    }
}
