// Stand-in for what a person does with the keyboard's panels (clipboard, all candidates, symbols) and the
// phone's clipboard: copy a text in another app, tap, long-press, swipe and drag over the panel's items.
using Android.Views;
using AndroidX.RecyclerView.Widget;
using VelmeRix.Maui;
using View = Android.Views.View;

namespace Device;

public sealed partial class KeyboardScreen
{
    /// <summary>The panel commands; false for an unknown one.</summary>
    bool PanelCommand(string verb, string rest)
    {
        var words = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        int n = words.Length > 0 && int.TryParse(words[0], out var number) ? number : 0;
        switch (verb)
        {
            case "copy":
                // Another app copies the text: the clipboard's primary clip changes.
                var clipboard = (Android.Content.ClipboardManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.ClipboardService);
                clipboard.Text = rest;
                return true;
            case "item":
            case "itemlong":
                return TouchItem(Panel("detailView"), n, verb == "itemlong");
            case "tab":
                return TouchItem(Panel("tabView"), n, false);
            case "menu":
                var button = Descendants(Panel("menuView")).OfType<Android.Widget.Button>().FirstOrDefault(b => b.Text == rest);
                return button != null && button.PerformClick();
            case "swipe":
                // The item is swiped away to the left or right (1 is the first item).
                return words.Length == 2 && Service.CurrentItemTouchHelper != null
                    && Service.CurrentItemTouchHelper.SimulateSwipe(n - 1, words[1] == "right" ? ItemTouchHelper.Right : ItemTouchHelper.Left);
            case "drag":
                // A long press on the first item, then the finger moves over to the second and lifts.
                if (words.Length != 2 || !int.TryParse(words[1], out var last))
                    return false;
                var list = Panel("detailView") as RecyclerView;
                var (from, to) = (ItemCentre(list, n), ItemCentre(list, last));
                if (from == null || to == null)
                    return false;
                var down = Android.OS.Looper.Now;
                list.DispatchTouchEvent(MotionEvent.Obtain(down, down, MotionEventActions.Down, from.Value.X, from.Value.Y, 0));
                Android.OS.Looper.Advance(TimeSpan.FromMilliseconds(LongPressMillis));
                list.GetChildAt(n - 1).PerformLongClick();
                list.DispatchTouchEvent(MotionEvent.Obtain(down, Android.OS.Looper.Now, MotionEventActions.Move, from.Value.X, from.Value.Y, 0));
                list.DispatchTouchEvent(MotionEvent.Obtain(down, Android.OS.Looper.Now, MotionEventActions.Move, to.Value.X, to.Value.Y, 0));
                list.DispatchTouchEvent(MotionEvent.Obtain(down, Android.OS.Looper.Now, MotionEventActions.Up, to.Value.X, to.Value.Y, 0));
                return true;
        }
        return false;
    }

    /// <summary>The panel's view with this id name, when the panel is shown.</summary>
    View Panel(string id)
    {
        var sub = Service.InputView?.FindViewById(VelmeRix.Resource.Id.subLayout);
        if (sub == null || sub.Visibility != ViewStates.Visible)
            return null;
        return sub.FindViewById(id switch
        {
            "detailView" => VelmeRix.Resource.Id.detailView,
            "tabView" => VelmeRix.Resource.Id.tabView,
            _ => VelmeRix.Resource.Id.menuView,
        });
    }

    /// <summary>The centre of the n-th item (1 is the first) after a layout pass of the list.</summary>
    static (float X, float Y)? ItemCentre(RecyclerView list, int n)
    {
        if (list == null || n < 1 || n > list.ChildCount)
            return null;
        var spec = Android.Views.View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
        list.Measure(spec, spec);
        list.Layout(0, 0, list.MeasuredWidth, list.MeasuredHeight);
        var child = list.GetChildAt(n - 1);
        return (child.Left + child.Width / 2f, child.Top + child.Height / 2f);
    }

    /// <summary>A finger down on the n-th item and up, at once or after a long press, through the list's touch handling.</summary>
    internal static bool TouchItem(View view, int n, bool longPress)
    {
        if (view is not RecyclerView list || ItemCentre(list, n) is not { } at)
            return false;
        var down = Android.OS.Looper.Now;
        list.DispatchTouchEvent(MotionEvent.Obtain(down, down, MotionEventActions.Down, at.X, at.Y, 0));
        if (longPress)
            Android.OS.Looper.Advance(TimeSpan.FromMilliseconds(LongPressMillis));
        list.DispatchTouchEvent(MotionEvent.Obtain(down, Android.OS.Looper.Now, MotionEventActions.Up, at.X, at.Y, 0));
        return true;
    }

    /// <summary>The shown panel: its tabs, items (pinned or selected marked) and menu buttons.</summary>
    void PrintPanel(TextWriter output)
    {
        if (Panel("detailView") is not RecyclerView list)
            return;
        static string Item(View view) => view is not Android.Widget.TextView text ? "" : (view switch
        {
            CandiItemView<ClipItem> { Value.Pined: true } => "📌",
            CandiItemView<ClipSpiltItem> { Value.IsSelected: true } => "*",
            _ => "",
        }) + text.Text;
        if (Panel("tabView") is RecyclerView { Visibility: ViewStates.Visible } tabs)
            output.WriteLine("panel tabs: " + string.Join(" ", Enumerable.Range(0, tabs.ChildCount).Select(i => tabs.GetChildAt(i)).Select(Item)));
        output.WriteLine("panel: " + string.Join(" ", Enumerable.Range(0, list.ChildCount).Select(i => $"{i + 1}.{Item(list.GetChildAt(i))}")));
        output.WriteLine("panel menu: " + string.Join(" ", Descendants(Panel("menuView")).OfType<Android.Widget.Button>().Select(b => b.Text)));
    }
}
