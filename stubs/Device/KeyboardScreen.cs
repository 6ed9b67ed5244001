// Stand-in for the phone's screen in keyboard mode: Android's input method manager starting the keyboard
// service (VelmeRix.Maui.InputService) for a text field, and what a person sees of the field and the keyboard.
using Android.Views.InputMethods;
using VelmeRix;
using VelmeRix.Maui;
using VelmeRix.Maui.Common;

namespace Device;

public sealed partial class KeyboardScreen
{
    VelmeRix.Maui.Common.CustomKeyboard _printed;

    public InputService Service { get; private set; }
    public TextFieldConnection Field { get; } = new();
    public EditorInfo Info { get; } = new() { InputType = Android.Text.InputTypes.ClassText, PackageName = "com.example.notes", FieldId = 1 };

    /// <summary>As Android does: the service is created, its interface initialized, then a text field gets focus and the keyboard shows.</summary>
    public void Start()
    {
        // The person allowed the keyboard to read SMS and record audio in the phone's settings.
        lock (Android.App.Application.GrantedPermissions)
            Android.App.Application.GrantedPermissions.UnionWith([Android.Manifest.Permission.ReadSms, Android.Manifest.Permission.RecordAudio]);
        Service = new InputService();
        Service.OnCreate();
        Service.OnInitializeInterface();
        Service.AttachInputField(Info, Field);
        Service.OnStartInput(Info, false);
        Service.SetInputView(Service.OnCreateInputView());
        Service.OnStartInputView(Info, false);
        Phone.Settle();
    }

    /// <summary>Runs one typed command; returns false for an unknown one.</summary>
    public bool Command(string line)
    {
        var (verb, rest) = line.IndexOf(' ') is var space and > 0 ? (line[..space], line[(space + 1)..]) : (line, "");
        switch (verb)
        {
            case "type":
                foreach (var c in rest)
                    Service.AppendInputBuffer(c);
                break;
            case "show":
                break;
            case "touch":
            case "long":
                if (!TouchKey(rest, verb == "long" ? LongPressMillis : 0))
                    return false;
                break;
            case "candi":
                if (!int.TryParse(rest, out var n) || !TapCandidate(n))
                    return false;
                break;
            default:
                if (!PhoneCommand(verb, rest) && !PanelCommand(verb, rest))
                    return false;
                break;
        }
        Phone.Settle();
        return true;
    }

    /// <summary>How long "long" holds a key: past the keyboard's long-press time.</summary>
    const int LongPressMillis = 1000;

    /// <summary>The soft keyboard in the input view.</summary>
    KeyBoardCustomView View => Descendants(Service.InputView).OfType<KeyBoardCustomView>().FirstOrDefault();

    /// <summary>
    /// A finger down at the centre of the key with this label, held, then up, through the view's own
    /// touch handling. While held the clock moves on in small steps, so repeats and long presses fire when due.
    /// </summary>
    bool TouchKey(string label, int holdMillis)
    {
        var view = View;
        var keyboard = view?.Keyboard;
        var key = keyboard?.Keys.FirstOrDefault(k => k.Label == label)
            ?? keyboard?.Keys.FirstOrDefault(k => string.Equals(k.Label, label, StringComparison.OrdinalIgnoreCase));
        if (key == null)
            return false;
        var x = key.X + key.Width / 2;
        var y = key.Y + key.Height / 2 + KeysTop(keyboard);
        var down = Android.OS.Looper.Now;
        view.DispatchTouchEvent(Android.Views.MotionEvent.Obtain(down, down, Android.Views.MotionEventActions.Down, x, y, 0));
        Phone.Settle();
        for (var held = 0; held < holdMillis; held += 10)
        {
            Android.OS.Looper.Advance(TimeSpan.FromMilliseconds(10));
            Phone.Settle();
        }
        view.DispatchTouchEvent(Android.Views.MotionEvent.Obtain(down, Android.OS.Looper.Now, Android.Views.MotionEventActions.Up, x, y, 0));
        return true;
    }

    /// <summary>A tap on the n-th text drawn in the candidate bar (1 is the first).</summary>
    bool TapCandidate(int n)
    {
        var drawn = DrawnBar();
        if (n < 1 || n > drawn.Count)
            return false;
        var keyboard = View.Keyboard;
        var (x, y) = (drawn[n - 1].X + 1, (keyboard.HasStatusWin ? keyboard.StatusHeight : keyboard.CandiHeight) / 2);
        var now = Android.OS.Looper.Now;
        View.DispatchTouchEvent(Android.Views.MotionEvent.Obtain(now, now, Android.Views.MotionEventActions.Down, x, y, 0));
        View.DispatchTouchEvent(Android.Views.MotionEvent.Obtain(now, now, Android.Views.MotionEventActions.Up, x, y, 0));
        return true;
    }

    /// <summary>
    /// Where the view draws the keys: below the candidate bar, unless the keyboard has a status window or
    /// [ime] candiwin=0 hides the bar.
    /// </summary>
    static float KeysTop(VelmeRix.Maui.Common.CustomKeyboard keyboard) =>
        keyboard.HasStatusWin || !ConfigManager.Current.ShowCandiWin ? 0 : keyboard.CandiHeight;

    /// <summary>The texts the view draws in its candidate bar (above its keys), left to right.</summary>
    List<(string Text, float X, float Y)> DrawnBar()
    {
        var view = View;
        if (view?.Keyboard == null)
            return [];
        lock (Android.Graphics.Canvas.TextDrawn)
            Android.Graphics.Canvas.TextDrawn.Clear();
        view.Draw(new Android.Graphics.Canvas());
        var bar = view.Keyboard.HasStatusWin ? view.Keyboard.StatusHeight : KeysTop(view.Keyboard);
        lock (Android.Graphics.Canvas.TextDrawn)
            return Android.Graphics.Canvas.TextDrawn.Where(text => text.Y < bar).ToList();
    }

    /// <summary>The keyboard the service shows now: its index in KeyboardLoader.Keyboards.</summary>
    public int KeyboardIndex => Descendants(Service.InputView).OfType<KeyBoardCustomView>().FirstOrDefault()?.KeyboardIndex ?? -1;

    /// <summary>The entries of the loaded code tables, by table.</summary>
    public static IEnumerable<(string Table, int Entries)> Tables =>
        (ConfigManager.Current.MainDb?.Select(table => (table.Key, table.Value.MaxCount)) ?? [])
        .Concat(ConfigManager.Current.LeadDb?.Select(table => ($"lead {(char)table.Key}", table.Value.MaxCount)) ?? []);

    public void Print(TextWriter output)
    {
        output.WriteLine($"scheme: {ConfigManager.ActiveSchemeName}  skin: {ConfigManager.ActiveSkinName}");
        var composing = Field.ComposingStart < 0 ? "" : $"  composing «{Field.Text[Field.ComposingStart..Field.ComposingEnd]}»";
        output.WriteLine($"field: «{Field.Text}»  cursor {Field.SelectionStart}{composing}");
        var engine = ImeEngine.Current;
        output.WriteLine($"code: «{engine.CurrentText}»  candidates: " +
            string.Join(" ", (engine.CandiList ?? []).Select((item, i) => $"{i + 1}.{item.Chinese}")));
        output.WriteLine("drawn: " + string.Join(" ", DrawnBar().Select(text => text.Text)));
        var index = KeyboardIndex;
        var keyboard = index >= 0 && KeyboardLoader.Keyboards?.Count > index ? KeyboardLoader.Keyboards[index] : null;
        var unchanged = keyboard != null && keyboard == _printed;
        _printed = keyboard;
        output.WriteLine(keyboard == null ? "keyboard: (none shown)" : $"keyboard {index}: {keyboard.Name}{(unchanged ? " (unchanged)" : "")}");
        foreach (var row in unchanged ? [] : keyboard?.Keys.GroupBy(key => key.Y).OrderBy(row => row.Key) ?? Enumerable.Empty<IGrouping<float, CustomKey>>())
            output.WriteLine("  " + string.Join(" ", row.OrderBy(key => key.X).Select(key => string.IsNullOrEmpty(key.Label) ? "·" : key.Label)));
        PrintPanel(output);
        output.WriteLine("tables: " + string.Join(", ", Tables.Select(table => $"{table.Table} {table.Entries}")));
        HardwareKeyboard.PrintWindows(output);
    }

    static IEnumerable<Android.Views.View> Descendants(Android.Views.View view)
    {
        if (view == null)
            yield break;
        yield return view;
        if (view is Android.Views.ViewGroup group)
            for (var i = 0; i < group.ChildCount; i++)
                foreach (var child in Descendants(group.GetChildAt(i)))
                    yield return child;
    }
}
