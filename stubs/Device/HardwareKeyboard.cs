// Stand-in for a hardware keyboard attached to the phone: Android's key dispatch (key events with a device id,
// meta state and auto-repeat of a held key, given to the input method first and then to the app's field), the
// field reporting its cursor to the input method (CursorAnchorInfo), and what a person sees: field, windows, panel.
using Android.Views;
using Android.Views.InputMethods;
using VelmeRix;
using View = Android.Views.View;

namespace Device;

public sealed class HardwareKeyboard
{
    /// <summary>The keyboard's input device id; 0 or more is a hardware keyboard.</summary>
    const int DeviceId = 1;
    /// <summary>Android's key repeat: the first repeat after 500 ms, then one every 50 ms.</summary>
    const int RepeatTimeout = 500, RepeatDelay = 50;
    /// <summary>The field's place on the screen and its font: 44 px full-width characters, 22 px the others, 60 px lines.</summary>
    const int FieldLeft = 40, FieldTop = 300, WideWidth = 44, NarrowWidth = 22, LineHeight = 60;

    readonly HashSet<Keycode> _held = [];
    MetaKeyStates _locks;
    string _reported;

    public KeyboardScreen Screen { get; } = new();

    /// <summary>The keyboard is attached (the configuration's keyboard is QWERTY), then the service starts in a text field.</summary>
    public void Start()
    {
        Android.Content.Res.Resources.System.Configuration.Keyboard = Android.Content.Res.KeyboardType.Qwerty;
        Screen.Start();
    }

    /// <summary>Runs one typed command; returns false for an unknown one.</summary>
    public bool Command(string line)
    {
        var (verb, rest) = line.IndexOf(' ') is var space and > 0 ? (line[..space], line[(space + 1)..]) : (line, "");
        var names = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (verb)
        {
            case "keys":
                foreach (var c in rest)
                {
                    if (!CharKeys.TryGetValue(char.ToLowerInvariant(c), out var key))
                        return false;
                    var shift = char.IsUpper(c) || ShiftedChars.Contains(c);
                    if (shift)
                        Send(KeyEventActions.Down, Keycode.ShiftLeft);
                    Press(key);
                    if (shift)
                        Send(KeyEventActions.Up, Keycode.ShiftLeft);
                }
                return true;
            case "press":
            case "down":
            case "up":
                var keys = names.Select(Key).ToList();
                if (keys.Count == 0 || keys.Contains(Keycode.Unknown))
                    return false;
                foreach (var key in keys)
                {
                    if (verb == "press")
                        Press(key);
                    else
                        Send(verb == "down" ? KeyEventActions.Down : KeyEventActions.Up, key);
                }
                return true;
            case "hold":
                if (names.Length != 2 || Key(names[0]) is not (var held and not Keycode.Unknown) || !int.TryParse(names[1], out var millis))
                    return false;
                Hold(held, millis);
                return true;
            case "candi":
            case "candilong":
                // A finger on the n-th candidate of the floating window: its item view's own touch, click and long click.
                var list = Android.Widget.PopupWindow.Showing.OfType<VelmeRix.Maui.FloatCandiView>()
                    .SelectMany(popup => Descendants(popup.ContentView)).OfType<AndroidX.RecyclerView.Widget.RecyclerView>().FirstOrDefault();
                if (!int.TryParse(rest, out var n) || !KeyboardScreen.TouchItem(list, n, verb == "candilong"))
                    return false;
                Settle();
                return true;
            case "show":
                return true;
            default:
                return Screen.Command(line); // what the phone has beside the keyboard: say, sms, scan, broadcast …
        }
    }

    void Press(Keycode key)
    {
        Send(KeyEventActions.Down, key);
        Send(KeyEventActions.Up, key);
    }

    /// <summary>The key goes down; while held, the clock moves on and Android repeats it; then it comes up.</summary>
    void Hold(Keycode key, int millis)
    {
        var down = Android.OS.Looper.Now;
        Send(KeyEventActions.Down, key);
        var repeat = 0;
        for (var held = 10; held <= millis; held += 10)
        {
            Android.OS.Looper.Advance(TimeSpan.FromMilliseconds(10));
            if (held >= RepeatTimeout && (held - RepeatTimeout) % RepeatDelay == 0)
                Send(KeyEventActions.Down, key, ++repeat, down);
            else
                Settle();
        }
        Send(KeyEventActions.Up, key, 0, down);
    }

    /// <summary>
    /// One key event from the keyboard, as Android dispatches it: to the input method first, and when it does not
    /// handle it, to the app's field. Modifier keys set the meta state, Caps Lock toggles on its press.
    /// </summary>
    void Send(KeyEventActions action, Keycode key, int repeat = 0, long downTime = -1)
    {
        if (action == KeyEventActions.Down && repeat == 0)
        {
            _held.Add(key);
            if (key == Keycode.CapsLock)
                _locks ^= MetaKeyStates.CapsLockOn;
        }
        var now = Android.OS.Looper.Now;
        var e = new KeyEvent(downTime < 0 ? now : downTime, now, action, key, repeat, Meta(), DeviceId, 0);
        if (action == KeyEventActions.Up)
            _held.Remove(key);
        var service = Screen.Service;
        // Android's main thread: awaits in the handler come back to it through the main looper.
        var previous = SynchronizationContext.Current;
        SynchronizationContext.SetSynchronizationContext(Phone.MainContext);
        var handled = action == KeyEventActions.Down ? service.OnKeyDown(key, e) : service.OnKeyUp(key, e);
        SynchronizationContext.SetSynchronizationContext(previous);
        if (!handled)
            Screen.Field.SendKeyEvent(e);
        Settle();
    }

    MetaKeyStates Meta()
    {
        var meta = _locks;
        foreach (var (key, state) in Modifiers)
            if (_held.Contains(key))
                meta |= state;
        return meta;
    }

    /// <summary>Runs the work due, then the field reports where its cursor is when the input method watches it and it moved.</summary>
    void Settle()
    {
        Phone.Settle();
        if ((Screen.Field.CursorUpdates & (int)CursorUpdate.Monitor) == 0)
            return;
        var (x, top) = Cursor();
        var state = $"{x},{top}";
        if (state == _reported)
            return;
        _reported = state;
        Screen.Service.OnUpdateCursorAnchorInfo(new CursorAnchorInfo(x, top, top + LineHeight, new Android.Graphics.Matrix()));
        Phone.Settle();
    }

    /// <summary>The cursor's place on the screen: the left of the insertion marker and the top of its line.</summary>
    (float X, float Top) Cursor()
    {
        var before = Screen.Field.Text[..Screen.Field.SelectionStart];
        var line = before.Count(c => c == '\n');
        var column = before[(before.LastIndexOf('\n') + 1)..];
        return (FieldLeft + column.Sum(c => c < 0x1100 ? NarrowWidth : WideWidth), FieldTop + line * LineHeight);
    }

    public void Print(TextWriter output)
    {
        var field = Screen.Field;
        output.WriteLine($"scheme: {ConfigManager.ActiveSchemeName}  skin: {ConfigManager.ActiveSkinName}  hardware keyboard" +
            (VelmeRix.Maui.KeyEventHandler.IsEng ? "  english" : "") + (_locks.HasFlag(MetaKeyStates.CapsLockOn) ? "  caps lock" : ""));
        var composing = field.ComposingStart < 0 ? "" : $"  composing «{field.Text[field.ComposingStart..field.ComposingEnd]}»";
        var (x, top) = Cursor();
        output.WriteLine($"field: «{field.Text}»  cursor {field.SelectionStart} at ({x}, {top}–{top + LineHeight}){composing}");
        var engine = ImeEngine.Current;
        output.WriteLine($"code: «{engine.CurrentText}»  candidates: " +
            string.Join(" ", (engine.CandiList ?? []).Select((item, i) => $"{i + 1}.{item.Chinese}")));
        var input = Screen.Service.InputView;
        if (input != null)
            output.WriteLine("input view: " + string.Join(" ", Drawn(input)));
        PrintWindows(output, x, top);
    }

    /// <summary>The popup windows shown now: where each is (and how far from the cursor), its text drawn, a web panel's page and the scripts it ran.</summary>
    public static void PrintWindows(TextWriter output, float cursorX = float.NaN, float cursorTop = float.NaN)
    {
        foreach (var popup in Android.Widget.PopupWindow.Showing.ToList())
        {
            var place = float.IsNaN(cursorX) ? "" : $" ({popup.X - cursorX:+0;-0;0}, {popup.Y - cursorTop:+0;-0;0} from the cursor)";
            var web = Descendants(popup.ContentView).OfType<Android.Webkit.WebView>().FirstOrDefault();
            output.WriteLine($"{popup.GetType().Name} at ({popup.X}, {popup.Y}){place}: " + (web == null
                ? string.Join(" ", Drawn(popup.ContentView))
                : $"«{web.Url}»  scripts: {string.Join(" ", web.Scripts)}"));
        }
    }

    /// <summary>The texts a view draws, in order.</summary>
    static List<string> Drawn(View view)
    {
        if (view == null)
            return [];
        lock (Android.Graphics.Canvas.TextDrawn)
        {
            Android.Graphics.Canvas.TextDrawn.Clear();
            view.Draw(new Android.Graphics.Canvas());
            return Android.Graphics.Canvas.TextDrawn.Select(text => text.Text).ToList();
        }
    }

    static IEnumerable<View> Descendants(View view)
    {
        if (view == null)
            yield break;
        yield return view;
        if (view is ViewGroup group)
            for (var i = 0; i < group.ChildCount; i++)
                foreach (var child in Descendants(group.GetChildAt(i)))
                    yield return child;
    }

    /// <summary>A key by a typed name: a character on the key, an alias, or the Keycode name.</summary>
    static Keycode Key(string name) =>
        name.Length == 1 && CharKeys.TryGetValue(char.ToLowerInvariant(name[0]), out var key) ? key
        : Aliases.TryGetValue(name, out key) ? key
        : Enum.TryParse(name, true, out key) && !int.TryParse(name, out _) ? key
        : Keycode.Unknown;

    static readonly Dictionary<string, Keycode> Aliases = new(StringComparer.OrdinalIgnoreCase)
    {
        ["space"] = Keycode.Space, ["enter"] = Keycode.Enter, ["backspace"] = Keycode.Del, ["delete"] = Keycode.ForwardDel,
        ["shift"] = Keycode.ShiftLeft, ["rshift"] = Keycode.ShiftRight, ["ctrl"] = Keycode.CtrlLeft, ["alt"] = Keycode.AltLeft,
        ["caps"] = Keycode.CapsLock, ["esc"] = Keycode.Escape,
    };

    static readonly (Keycode Key, MetaKeyStates State)[] Modifiers =
    [
        (Keycode.ShiftLeft, MetaKeyStates.ShiftOn | MetaKeyStates.ShiftLeftOn), (Keycode.ShiftRight, MetaKeyStates.ShiftOn | MetaKeyStates.ShiftRightOn),
        (Keycode.CtrlLeft, MetaKeyStates.CtrlOn | MetaKeyStates.CtrlLeftOn), (Keycode.CtrlRight, MetaKeyStates.CtrlOn | MetaKeyStates.CtrlRightOn),
        (Keycode.AltLeft, MetaKeyStates.AltOn | MetaKeyStates.AltLeftOn), (Keycode.AltRight, MetaKeyStates.AltOn | MetaKeyStates.AltRightOn),
    ];

    /// <summary>The US layout: the key of each character (shifted characters on the key of their unshifted one).</summary>
    static readonly Dictionary<char, Keycode> CharKeys = BuildCharKeys();
    const string ShiftedChars = "~!@#$%^&*()_+{}|:\"<>?";

    static Dictionary<char, Keycode> BuildCharKeys()
    {
        var keys = new Dictionary<char, Keycode> { [' '] = Keycode.Space, ['\n'] = Keycode.Enter };
        for (var c = 'a'; c <= 'z'; c++)
            keys[c] = Keycode.A + (c - 'a');
        for (var c = '0'; c <= '9'; c++)
            keys[c] = keys[")!@#$%^&*("[c - '0']] = Keycode.Num0 + (c - '0');
        var punctuation = new[] { Keycode.Grave, Keycode.Minus, Keycode.Equals, Keycode.LeftBracket, Keycode.RightBracket, Keycode.Backslash,
            Keycode.Semicolon, Keycode.Apostrophe, Keycode.Comma, Keycode.Period, Keycode.Slash };
        for (var i = 0; i < punctuation.Length; i++)
            keys["`-=[]\\;',./"[i]] = keys["~_+{}|:\"<>?"[i]] = punctuation[i];
        return keys;
    }
}
