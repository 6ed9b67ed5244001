// Stand-in for the phone's screen in app mode: Android's activity manager and MAUI's Android layer (windows,
// handlers, alerts, toasts) for the settings app; a person's taps and answers come as typed commands.
using System.Reflection;
using Android.App;
using Android.Content;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using VelmeRix.Maui.Platforms.Android;
using Application = Android.App.Application;

namespace Device;

public sealed class AppScreen : IDisposable
{
    /// <summary>Android's runtime (dangerous) permissions: the person allows each one asked for.</summary>
    static readonly HashSet<string> RuntimePermissions =
    [
        Android.Manifest.Permission.ReadExternalStorage, Android.Manifest.Permission.WriteExternalStorage,
        Android.Manifest.Permission.ReadPhoneState, Android.Manifest.Permission.ReadSms, "android.permission.RECORD_AUDIO", "android.permission.CAMERA"
    ];

    readonly List<Activity> _activities = [];
    readonly Dictionary<Activity, Microsoft.Maui.Controls.Window> _windows = [];
    readonly List<string> _notes = [];
    int _starts;
    (Page Page, List<string> Lines) _printed;

    /// <summary>The open alert, prompt or action sheet: its text and what an answer does.</summary>
    (string Text, Action<string> Answer)? _dialog;

    /// <summary>Every toast shown, in order.</summary>
    public List<string> Toasts { get; } = [];

    public AppScreen()
    {
        Application.IntentSent += OnIntentSent;
        Application.PermissionsRequested += OnPermissionsRequested;
        CommunityToolkit.Maui.Alerts.Toast.Shown += OnToast;
        Android.Widget.Toast.Shown += OnToast;
        Android.Views.InputMethods.InputMethodManager.PickerShown += OnPickerShown;
        AndroidX.Activity.Result.ActivityResultLauncher.Launched += OnLaunched;
    }

    public void Dispose()
    {
        Application.IntentSent -= OnIntentSent;
        Application.PermissionsRequested -= OnPermissionsRequested;
        CommunityToolkit.Maui.Alerts.Toast.Shown -= OnToast;
        Android.Widget.Toast.Shown -= OnToast;
        Android.Views.InputMethods.InputMethodManager.PickerShown -= OnPickerShown;
        AndroidX.Activity.Result.ActivityResultLauncher.Launched -= OnLaunched;
        if (Microsoft.Maui.Controls.Application.Current is { } app)
            app.RequestedThemeChanged -= OnThemeChanged;
    }

    /// <summary>The activity on top, or null when the app has closed.</summary>
    public Activity Shown => _activities.LastOrDefault(a => !a.IsFinishing);

    public Microsoft.Maui.Controls.Window Window => Shown != null && _windows.TryGetValue(Shown, out var window) ? window : null;

    /// <summary>The page a person sees: the top modal page, else the Shell's page.</summary>
    public Page Page
    {
        get
        {
            var page = Window?.Navigation.ModalStack.LastOrDefault() ?? (Window?.Page as Shell)?.CurrentPage ?? Window?.Page;
            while (page is NavigationPage navigation)
                page = navigation.CurrentPage;
            return page;
        }
    }

    /// <summary>The person taps the app's icon: the launcher activity starts; a second time if the first closed before showing.</summary>
    public void Launch()
    {
        BindInputMethod();
        for (var i = 0; i < 2 && Shown == null; i++)
        {
            if (i > 0)
                Note("~ nothing on screen: the app is opened again");
            Post(() => StartActivity(typeof(MainActivity)));
            Settle();
        }
        if (Microsoft.Maui.Controls.Application.Current is { } app)
            app.RequestedThemeChanged += OnThemeChanged;
    }

    void OnThemeChanged(object sender, AppThemeChangedEventArgs e) =>
        Note($"~ theme: {e.RequestedTheme}");

    /// <summary>Runs one typed command; returns false for an unknown one.</summary>
    public bool Command(string line)
    {
        var (verb, rest) = line.IndexOf(' ') is var space and > 0 ? (line[..space], line[(space + 1)..].Trim()) : (line, "");
        switch (verb)
        {
            case "yes" when _dialog != null: Answer("yes"); break;
            case "no" when _dialog != null: Answer("no"); break;
            case "answer" when _dialog != null: Answer(rest); break;
            case "tap" when _dialog != null: Answer(rest); break;
            case "tap": Tap(rest); break;
            case "type" when _dialog != null: Answer(rest); break;
            case "type": Type(rest); break;
            case "toggle": Toggle(rest); break;
            case "pick": Pick(rest); break;
            case "long": LongPress(rest); break;
            case "go": Post(async () => await Shell.Current.GoToAsync(rest)); break;
            case "default-ime" when rest is "on" or "off":
                Phone.SetDefaultInputMethod(rest == "on");
                Note($"~ settings: default input method → {Android.Provider.Settings.Secure.GetString(null, "default_input_method")}");
                BindInputMethod();
                break;
            case "back":
                // A modal page is shown in its own dialog on Android: back goes to it, and closes it unless the page keeps it.
                if (Window?.Navigation.ModalStack.LastOrDefault() is { } modal)
                    Post(() =>
                    {
                        if (!modal.SendBackButtonPressed())
                            modal.Navigation.PopModalAsync();
                    });
                else if (Window == null || !((IWindow)Window).BackButtonClicked())
                {
                    Shown?.Finish();
                    Note("~ the app is closed");
                }
                break;
            case "show": break;
            default: return false;
        }
        Settle();
        return true;
    }

    /// <summary>VelmeRix's input method service, bound while it is the default input method.</summary>
    VelmeRix.Maui.InputService _inputMethod;

    /// <summary>
    /// Android binds the default input method's service at once, in the app's process: it is created and its interface
    /// initialized, without a field; when another keyboard becomes the default, it is unbound and destroyed.
    /// </summary>
    void BindInputMethod()
    {
        var velmerix = Android.Provider.Settings.Secure.GetString(null, "default_input_method") == Phone.ImeId;
        if (velmerix && _inputMethod == null)
        {
            _inputMethod = new VelmeRix.Maui.InputService();
            _inputMethod.OnCreate();
            _inputMethod.OnInitializeInterface();
        }
        else if (!velmerix && _inputMethod != null)
        {
            _inputMethod.OnDestroy();
            _inputMethod = null;
        }
    }

    /// <summary>The system's folder picker, opened by a document-tree launcher: it answers with the picked folder's tree, or nothing.</summary>
    void OnLaunched(AndroidX.Activity.Result.ActivityResultLauncher launcher, Java.Lang.Object input) =>
        _dialog = ("! folder picker  (answer <folder> / no)",
            answer => launcher.Callback.OnActivityResult(answer == "no" ? null : Android.Net.Uri.FromFile(new Java.IO.File(Path.GetFullPath(answer)))));

    void Answer(string answer)
    {
        var (_, complete) = _dialog.Value;
        _dialog = null;
        Post(() => complete(answer));
    }

    void Tap(string text)
    {
        var target = Find(Page, text, exact: true) ?? Find(Page, text, exact: false);
        switch (target)
        {
            case null:
                Note($"~ nothing to tap: {text}");
                break;
            case EntryCell or InputView:
                _focused = target;
                break;
            case Cell cell when cell.Parent is ListView list:
                Post(() => list.NotifyRowTapped(list.TemplatedItems.IndexOf(cell), cell));
                break;
            case Cell cell:
                Post(() => typeof(Cell).GetMethod("OnTapped", BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(cell, null));
                break;
            case Button button:
                Post(button.SendClicked);
                break;
            case View view:
                foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>())
                    Post(() => typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic)!
                        .Invoke(tap, [view, null]));
                break;
        }
    }

    /// <summary>The text field typed into: the last one tapped, else the page's only one.</summary>
    Element _focused;

    /// <summary>Text typed on the soft keyboard goes in at the field's cursor (an entry cell's text grows at its end).</summary>
    void Type(string text)
    {
        var fields = Inputs(Page).ToList();
        var field = fields.Contains(_focused) ? _focused : fields.Count == 1 ? fields[0] : null;
        Post(() =>
        {
            switch (field)
            {
                case EntryCell cell:
                    cell.Text += text;
                    break;
                case InputView input:
                    var at = Math.Clamp(input.CursorPosition, 0, input.Text?.Length ?? 0);
                    input.Text = (input.Text ?? "").Insert(at, text);
                    input.CursorPosition = at + text.Length;
                    break;
                default:
                    Note("~ no text field to type into (tap one first)");
                    break;
            }
        });
    }

    static IEnumerable<Element> Inputs(Element element) =>
        element is null or VisualElement { IsVisible: false } ? [] :
        element is EntryCell or InputView ? [element] : Children(element).SelectMany(Inputs);

    /// <summary>A switch flipped by a finger: the switch of the row showing the text.</summary>
    void Toggle(string text)
    {
        if ((Find(Page, text, exact: true) ?? Find(Page, text, exact: false)) is SwitchCell cell)
            Post(() => cell.On = !cell.On);
        else
            Note($"~ no switch: {text}");
    }

    /// <summary>A picker opened and one of its items chosen (the first visible picker holding the item).</summary>
    void Pick(string item)
    {
        if (Pickers(Page).FirstOrDefault(picker => picker.Items.Contains(item)) is { } found)
            Post(() => found.SelectedIndex = found.Items.IndexOf(item));
        else
            Note($"~ no picker holds: {item}");
    }

    static IEnumerable<Picker> Pickers(Element element) =>
        element is null or VisualElement { IsVisible: false } ? [] : element is Picker picker ? [picker] : Children(element).SelectMany(Pickers);

    /// <summary>A long press on a row: its context actions open as a menu, answered with tap.</summary>
    void LongPress(string text)
    {
        if ((Find(Page, text, exact: true) ?? Find(Page, text, exact: false)) is Cell { ContextActions.Count: > 0 } cell)
            _dialog = ($"! menu: {text} [{string.Join("/", cell.ContextActions.Select(a => a.Text))}]  (tap <action> / no)",
                answer =>
                {
                    if (cell.ContextActions.FirstOrDefault(action => action.Text == answer) is IMenuItemController action)
                        action.Activate();
                });
        else
            Note($"~ nothing to long-press: {text}");
    }

    /// <summary>The visible cell, button or tappable view showing the text.</summary>
    static Element Find(Element element, string text, bool exact)
    {
        bool Shows(string value) => value != null && (exact ? value == text : value.Contains(text));
        if (element == null || element is VisualElement { IsVisible: false })
            return null;
        switch (element)
        {
            case TextCell cell when Shows(cell.Text) || Shows(cell.Detail):
            case SwitchCell switchCell when Shows(switchCell.Text):
            case EntryCell entryCell when Shows(entryCell.Label):
            case InputView input when Shows(input.Placeholder):
            case Button button when Shows(button.Text):
            case Label label when label.GestureRecognizers.OfType<TapGestureRecognizer>().Any() && Shows(label.Text):
                return element;
            case ViewCell viewCell:
                return Find(viewCell.View, text, exact) ?? (Texts(viewCell.View).Any(Shows) ? viewCell : null);
            case View view when view.GestureRecognizers.OfType<TapGestureRecognizer>().Any() && Texts(view).Any(Shows):
                return view;
        }
        foreach (var child in Children(element))
            if (Find(child, text, exact) is { } found)
                return found;
        return null;
    }

    static IEnumerable<string> Texts(Element element) =>
        (element is Label label ? [label.Text] : Enumerable.Empty<string>()).Concat(Children(element).SelectMany(Texts));

    static IEnumerable<Element> Children(Element element) => element switch
    {
        TableView table => table.Root.SelectMany(section => section),
        ListView list => list.TemplatedItems,
        ViewCell cell => [cell.View],
        _ => ((IVisualTreeElement)element).GetVisualChildren().OfType<Element>()
    };

    /// <summary>Runs the posted work until the command is done, giving new pages their platform part on the way.</summary>
    public void Settle()
    {
        for (var round = 0; round < 10; round++)
        {
            try
            {
                Phone.Settle(() => _dialog != null);
            }
            catch (Exception caught)
            {
                var e = caught is TargetInvocationException { InnerException: { } inner } ? inner : caught;
                // An exception no handler catches ends the app's process, as on Android.
                Note($"~ crash: {e.GetType().Name}: {e.Message} {e.StackTrace?.Split('\n').FirstOrDefault()?.Trim()}");
                _activities.ForEach(activity => activity.Finish());
                _dialog = null;
            }
            // Without a context (as in the device's own run, also under a test runner's): the modal stack sync that new
            // handlers start waits for a platform modal layer that is not here, and nothing waits for it.
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(null);
            try
            {
                if (!Realize())
                    break;
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }
        _starts = 0;
    }

    /// <summary>MAUI's Android layer: the Shell's current content is made, and the window and visible page get handlers.</summary>
    bool Realize()
    {
        var window = Window;
        if (window == null)
            return false;
        if (window.Page is Shell { CurrentItem.CurrentItem.CurrentItem: IShellContentController content } && content.Page == null)
            content.GetOrCreateContent();
        var added = false;
        for (Element element = Page; element != null && element != window; element = element.Parent)
        {
            if (element is VisualElement visual && visual.Handler == null)
            {
                var handler = new PageHandler();
                handler.SetMauiContext(window.Handler.MauiContext);
                visual.Handler = handler;
                added = true;
            }
        }
        return added;
    }

    void OnIntentSent(string kind, Context sender, Intent intent, int requestCode)
    {
        if (kind == "SendBroadcast")
            return;
        var from = sender as Activity;
        var type = intent.Component?.Class?.Type;
        if (type != null && typeof(Activity).IsAssignableFrom(type))
        {
            Post(() =>
            {
                Cover(from);
                StartActivity(type);
            });
            return;
        }
        Post(() =>
        {
            Cover(from);
            if (intent.Action == Android.Provider.Settings.ActionManageOverlayPermission)
            {
                Android.Provider.Settings.OverlayAllowed = true;
                Note("~ settings: display over other apps → allowed");
            }
            else
            {
                Note($"~ opened: {intent.Action} {intent.Data}".TrimEnd());
            }
            if (requestCode >= 0 && from is { IsFinishing: false })
                from.PerformActivityResult(requestCode, Result.Canceled, null);
        });
    }

    /// <summary>A NoHistory activity is finished once another screen covers it.</summary>
    void Cover(Activity activity)
    {
        if (activity != null && !activity.IsFinishing && activity.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true)
            activity.Finish();
    }

    void StartActivity(Type type)
    {
        if (++_starts > 10)
        {
            Note($"~ stopped: activities keep starting each other ({type.Name})");
            return;
        }
        Note($"~ activity: {type.Name}");
        foreach (var old in _activities.Where(a => a.IsFinishing && _windows.ContainsKey(a)).ToList())
        {
            ((IWindow)_windows[old]).Destroying();
            _windows.Remove(old);
        }
        var activity = (Activity)Activator.CreateInstance(type);
        activity.Window = new Android.Views.Window(activity);
        _activities.Add(activity);
        if (activity is MauiAppCompatActivity)
            _windows[activity] = CreateWindow();
        activity.PerformCreate(null);
    }

    /// <summary>What MauiAppCompatActivity.OnCreate does on Android: the app makes its window, which gets its handler.</summary>
    Microsoft.Maui.Controls.Window CreateWindow()
    {
        var services = MauiApplication.Current.Services;
        var context = new MauiContext(new PhoneServices(services, this));
        var window = (Microsoft.Maui.Controls.Window)services.GetRequiredService<IApplication>().CreateWindow(new ActivationState(context));
        var handler = new WindowHandler();
        handler.SetMauiContext(context);
        window.Handler = handler;
        return window;
    }

    void OnPermissionsRequested(Activity activity, string[] permissions, int requestCode) => Post(() =>
    {
        var results = permissions.Select(permission =>
        {
            lock (Application.GrantedPermissions)
            {
                if (RuntimePermissions.Contains(permission))
                    Application.GrantedPermissions.Add(permission);
                return Application.GrantedPermissions.Contains(permission) ? Android.Content.PM.Permission.Granted : Android.Content.PM.Permission.Denied;
            }
        }).ToArray();
        Note("~ permissions asked: " + string.Join(", ", permissions.Select((p, i) => $"{p.Split('.').Last()} {(results[i] == Android.Content.PM.Permission.Granted ? "allowed" : "denied")}")));
        activity.OnRequestPermissionsResult(requestCode, permissions, results);
    });

    void OnPickerShown() => Note("~ input method picker shown: " +
        string.Join(", ", new Android.Views.InputMethods.InputMethodManager().EnabledInputMethodList.Select(info => info.Id)));

    void OnToast(string text)
    {
        lock (Toasts) Toasts.Add(text);
        Note("~ toast: " + text.ReplaceLineEndings(" / "));
    }

    void Note(string line)
    {
        lock (_notes) _notes.Add(line);
    }

    static void Post(Action action) => new Android.OS.Handler(Android.OS.Looper.MainLooper).Post(action);

    /// <summary>Prints what happened since the last print, then the screen: the page and its visible elements, and the open dialog.</summary>
    public void Print(TextWriter output)
    {
        lock (_notes)
        {
            foreach (var note in _notes)
                output.WriteLine(note);
            _notes.Clear();
        }
        var page = Page;
        if (page == null)
        {
            output.WriteLine("(home screen)");
            return;
        }
        var title = string.IsNullOrEmpty(page.Title) ? (page.Parent as ShellContent)?.Title : page.Title;
        var lines = Lines(page).ToList();
        var unchanged = page == _printed.Page && lines.SequenceEqual(_printed.Lines);
        _printed = (page, lines);
        output.WriteLine($"== {title} ({page.GetType().Name}) =={(unchanged ? " (unchanged)" : "")}");
        foreach (var line in unchanged ? [] : lines)
            output.WriteLine("  " + line);
        if (_dialog != null)
            output.WriteLine(_dialog.Value.Text);
    }

    /// <summary>One line per visible element; the children of a horizontal row share a line.</summary>
    static IEnumerable<string> Lines(Element element)
    {
        if (element is VisualElement { IsVisible: false })
            return [];
        switch (element)
        {
            case TableView table:
                return table.Root.SelectMany(section =>
                    (string.IsNullOrEmpty(section.Title) ? [] : new[] { $"-- {section.Title} --" }).Concat(section.SelectMany(Lines)));
            case SwitchCell cell:
                return [$"{cell.Text} [{(cell.On ? "on" : "off")}]"];
            case EntryCell cell:
                return [$"{cell.Label} «{cell.Text}»"];
            case TextCell cell:
                return [string.IsNullOrEmpty(cell.Detail) ? cell.Text : $"{cell.Text} · {cell.Detail}"];
            case Label label:
                return string.IsNullOrEmpty(label.Text) ? [] : [label.Text];
            case Button button:
                return [$"[{button.Text}]"];
            case Microsoft.Maui.Controls.Switch toggle:
                return [$"[{(toggle.IsToggled ? "on" : "off")}]"];
            case Microsoft.Maui.Controls.CheckBox check:
                return [$"[{(check.IsChecked ? "x" : " ")}]"];
            case Picker picker:
                return [$"{picker.Title} ‹{picker.SelectedItem}›"];
            case InputView input:
                return [$"{input.Placeholder} «{input.Text?.ReplaceLineEndings("⏎").Replace("\t", "⇥")}»".TrimStart()];
            case Image image:
                return [$"[img {Path.GetFileName((image.Source as FileImageSource)?.File)}]"];
            case ItemsView { ItemsSource: { } items, ItemTemplate: { } template }:
                // The items as their template shows them (the platform's list would make these views).
                return items.Cast<object>().SelectMany(item =>
                    template.CreateContent() is View view ? Lines(new ContentView { Content = view, BindingContext = item }) : []);
            case StackBase { } stack when stack is HorizontalStackLayout || stack is StackLayout { Orientation: StackOrientation.Horizontal }:
                return Row(stack.Children.OfType<Element>());
            case Grid grid:
                return grid.Children.OfType<Element>().GroupBy(child => Grid.GetRow((BindableObject)child)).OrderBy(row => row.Key)
                    .SelectMany(row => Row(row));
        }
        return Children(element).SelectMany(Lines);
    }

    static IEnumerable<string> Row(IEnumerable<Element> children)
    {
        var line = string.Join("  ", children.SelectMany(Lines));
        return line.Length == 0 ? [] : [line];
    }

    /// <summary>The window's services: the app's, plus the alerts, prompts and action sheets the phone shows.</summary>
    sealed class PhoneServices(IServiceProvider services, AppScreen screen) : IServiceProvider, IKeyedServiceProvider
    {
        public object GetService(Type serviceType) => services.GetService(serviceType);

        public object GetKeyedService(Type serviceType, object serviceKey) => serviceKey switch
        {
            "Microsoft.Maui.Controls.DisplayAlert" => (Func<Page, AlertArguments, Task<bool>>)((_, args) =>
            {
                var answer = new TaskCompletionSource<bool>();
                screen._dialog = ($"! alert: {args.Title} | {args.Message} [{args.Accept}/{args.Cancel}]  (yes / no)",
                    text => answer.SetResult(text == "yes" || text == args.Accept));
                return answer.Task;
            }),
            "Microsoft.Maui.Controls.DisplayPrompt" => (Func<Page, PromptArguments, Task<string>>)((_, args) =>
            {
                var answer = new TaskCompletionSource<string>();
                screen._dialog = ($"! prompt: {args.Title} | {args.Message} «{args.InitialValue}» [{args.Accept}/{args.Cancel}]  (answer <text> / no)",
                    text => answer.SetResult(text == "no" ? null : text));
                return answer.Task;
            }),
            "Microsoft.Maui.Controls.DisplayActionSheet" => (Func<Page, ActionSheetArguments, Task<string>>)((_, args) =>
            {
                var answer = new TaskCompletionSource<string>();
                var buttons = string.Join("/", args.Buttons.Prepend(args.Destruction).Append(args.Cancel).Where(b => b != null));
                screen._dialog = ($"! choose: {args.Title} [{buttons}]  (tap <button>)", text => answer.SetResult(text == "no" ? args.Cancel : text));
                return answer.Task;
            }),
            _ => (services as IKeyedServiceProvider)?.GetKeyedService(serviceType, serviceKey)
        };

        public object GetRequiredKeyedService(Type serviceType, object serviceKey) =>
            GetKeyedService(serviceType, serviceKey) ?? throw new InvalidOperationException($"no service {serviceType} for {serviceKey}");
    }

    /// <summary>The platform part of a window: nothing to draw on a console.</summary>
    sealed class WindowHandler : Microsoft.Maui.Handlers.WindowHandler
    {
        protected override object CreatePlatformElement() => new object();
    }

    /// <summary>The platform part of a page: it lets the page show alerts (IsPlatformEnabled).</summary>
    sealed class PageHandler() : Microsoft.Maui.Handlers.ViewHandler<IView, object>(new PropertyMapper<IView, PageHandler>())
    {
        protected override object CreatePlatformView() => new object();
    }
}
