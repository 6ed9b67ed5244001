/*
 * Supplies the parts of a RecyclerView of candidate items: an adapter that creates
 * CandiItemView<T> rows, a holder, a decoration that spaces items, and a drag-select touch
 * listener. The adapter forwards each row's click, touch and long-click events with the row's
 * current adapter position. It also keeps selection as a list of positions. The drag listener
 * never touches the adapter; it only reports inclusive (from, to, selected) ranges through
 * OnSelectChange, which has the same shape as SetSelected. A drag starts with
 * SetStartSelectPosition. After that the listener intercepts moves, extends the range to the item
 * under the finger, and auto-scrolls near the list's edges until the finger lifts or a new touch
 * begins.
 */
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Android.Views.Animations;
using AndroidX.RecyclerView.Widget;
using Rect = Android.Graphics.Rect;
using View = Android.Views.View;

namespace VelmeRix.Maui;

/// <summary>
/// Binds _data items to CandiItemView&lt;T&gt; rows and stores selection as adapter positions in
/// _selectedList, not as items, so a selection follows an index rather than content.
/// </summary>
public class CustomAdapater<T>(List<T> list, InputService service) : RecyclerView.Adapter
{
    private List<T> _data = list;
    private InputService _inputService = service;
    private readonly List<int> _selectedList = [];

    /// <summary>
    /// Replaces the backing list and rebinds every row; _selectedList is kept, so its indices then
    /// apply to the new list's items until DeselectAll clears them.
    /// </summary>
    public void SetData(List<T> list)
    {
        _data = list;
        NotifyDataSetChanged();
    }

    public Action<CandiItemView<T>, int>? OnClick { get; set; }
    public Action<CandiItemView<T>, int>? OnLongClick { get; set; }
    public Action<CandiItemView<T>, int, MotionEvent>? OnTouch { get; set; }

    public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
    {
        if (holder is CustomViewHolder<T> customHolder)
        {
            // Handlers are attached only while the view reports IsValueSeted false; this check
            // runs before Value is assigned below, so a recycled view that already holds a value
            // keeps its earlier handlers instead of stacking new ones.
            if (!customHolder.View.IsValueSeted)
            {
                customHolder.View.Click += (sender, args) =>
                {
                    var view = sender as CandiItemView<T>;
                    // The position is read when the event fires, not captured at bind time, so a
                    // holder recycled to another row reports its current row.
                    var pos = holder.AbsoluteAdapterPosition;
                    customHolder.View.HandleClick();
                    OnClick?.Invoke(view!, pos);
                };
                customHolder.View.Touch += (sender, args) =>
                {
                    var view = sender as CandiItemView<T>;
                    var pos = holder.AbsoluteAdapterPosition;
                    customHolder.View.HandleTouch(args.Event);
                    OnTouch?.Invoke(view!, pos, args.Event!);
                    // Leaving the touch unhandled lets the view's own click and long-click
                    // detection still run after this handler.
                    args.Handled = false;
                };
                customHolder.View.LongClick += (sender, args) =>
                {
                    var view = sender as CandiItemView<T>;
                    var pos = holder.AbsoluteAdapterPosition;
                    customHolder.View.HandleLongClick(this, pos);
                    OnLongClick?.Invoke(view!, pos);
                    // Marking the long click handled keeps Android from also raising a click when
                    // the press is released.
                    args.Handled = true;
                };
            }

            customHolder.View.Value = _data[position];

            // Only ClipSpiltItem values carry selection state; the flag is recomputed from
            // _selectedList on every bind, which is how the Notify calls below repaint a row's
            // colour.
            if (_data[position] is ClipSpiltItem selectable)
            {
                selectable.IsSelected = _selectedList.Contains(position);
                customHolder.View.ChangeColor(selectable.IsSelected);
            }
        }
    }

    public List<int> SelectionList => _selectedList;

    public void ToggleSelection(int pos)
    {
        if (_selectedList.Contains(pos))
        {
            _selectedList.Remove(pos);
        }
        else
        {
            _selectedList.Add(pos);
        }

        // Rebinds just this row so OnBindViewHolder refreshes its colour.
        NotifyItemChanged(pos);
    }

    public void Select(int pos, bool selected)
    {
        if (selected)
        {
            if (!_selectedList.Contains(pos))
            {
                _selectedList.Add(pos);
            }
        }
        else
        {
            _selectedList.Remove(pos);
        }
        NotifyItemChanged(pos);
    }

    public void DeselectAll()
    {
        _selectedList.Clear();
        NotifyDataSetChanged();
    }

    /// <summary>
    /// Applies one state to the inclusive range start..end; for example start 3 and end 5 touch
    /// positions 3, 4 and 5 and then rebind 3 rows from position 3. Each Contains check scans the
    /// whole list.
    /// </summary>
    public void SetSelected(int start, int end, bool selected)
    {
        for (var i = start; i <= end; i++)
        {
            if (selected)
            {
                if (!_selectedList.Contains(i))
                {
                    _selectedList.Add(i);
                }
            }
            else
            {
                _selectedList.Remove(i);
            }
        }

        NotifyItemRangeChanged(start, end - start + 1);
    }

    public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
    {
        return new CustomViewHolder<T>(new CandiItemView<T>(parent.Context, _inputService));
    }

    public override int ItemCount => _data.Count;
}

public class CustomViewHolder<T> : RecyclerView.ViewHolder
{
    public CandiItemView<T> View { get; set; } = null!;

    public CustomViewHolder(View itemView) : base(itemView)
    {
        // View is set only when the item view is a CandiItemView<T>, otherwise it stays null;
        // OnCreateViewHolder always passes one.
        if (itemView is CandiItemView<T> candiItemView)
        {
            View = candiItemView;
        }
    }
}

public class CustomDecoration(SubLayoutType layoutType) : RecyclerView.ItemDecoration
{
    private SubLayoutType _layoutType = layoutType;

    public override void GetItemOffsets(Rect outRect, View view, RecyclerView parent, RecyclerView.State state)
    {
        base.GetItemOffsets(outRect, view, parent, state);
        // Margins are read from the first loaded keyboard on every call, so a change to its
        // margins takes effect on the next layout pass; an empty Keyboards list would throw here.
        var customKeyboard = Common.KeyboardLoader.Keyboards[0];

        var left = customKeyboard.ItemMarginLeft;
        var right = customKeyboard.ItemMarginRight;
        var top = customKeyboard.ItemMarginTop;
        var bottom = customKeyboard.ItemMarginBottom;

        // The cast drops any fraction of the converted value, e.g. 7.5 becomes 7.
        outRect.Left = (int)left.Dpi2Px();
        outRect.Right = (int)right.Dpi2Px();
        outRect.Top = (int)top.Dpi2Px();
        outRect.Bottom = (int)bottom.Dpi2Px();
    }
}

/// <summary>
/// 拖选功能
/// </summary>
public class DragSelectTouchListener : Java.Lang.Object, RecyclerView.IOnItemTouchListener
{

    /// <summary>
    /// 开始自动滚动的阈值 dp
    /// </summary>
    private int autoScrollDistance = (int)(Resources.System!.DisplayMetrics!.Density * 56);
    /// <summary>
    /// Callbacks posted here run on the main thread.
    /// </summary>
    private Handler autoScrollHandler = new(Looper.MainLooper!);

    /// <summary>
    /// 开始选择
    /// </summary>
    private bool isActive = false;

    /// <summary>
    /// 开始选择 position
    /// </summary>
    private int start = -1;

    /// <summary>
    /// 结束选择 position
    /// </summary>
    private int end = -1;

    private RecyclerView? recyclerView;

    /// <summary>
    /// 顶部滚动边界
    /// </summary>
    private int mTopBound;

    /// <summary>
    /// 底部滚动边界
    /// </summary>
    private int mBottomBound;

    /// <summary>
    /// 是否达到滚动条件
    /// </summary>
    private bool inTopSpot;
    private bool inBottomSpot;

    /// <summary>
    /// 滚动距离，dp
    /// </summary>
    /// 
    private int scrollDistance;
    /// <summary>
    /// DELAY is the repost interval in ms for the handler loop, MAX_SCROLL_DISTANCE caps each
    /// ScrollBy step in pixels, and SCROLL_FECTOR divides the finger's depth into an edge zone to
    /// give scrollDistance.
    /// </summary>
    private int DELAY = 25;
    private int MAX_SCROLL_DISTANCE = 16;
    private int SCROLL_FECTOR = 6;

    /// <summary>
    /// 最后一次 滚动 x/y
    /// </summary>
    private float lastX;
    /// <summary>
    /// 最后一次 滚动 x/y
    /// </summary>
    private float lastY;

    /// <summary>
    /// 最后一次滑动 start/end
    /// </summary>
    private int lastStart = -1;
    /// <summary>
    /// 最后一次滑动 start/end
    /// </summary>
    private int lastEnd = -1;

    /// <summary>
    /// 滚动帮助类
    /// </summary>
    private AndroidX.Core.Widget.ScrollerCompat? scroller;

    /// <summary>
    /// 自动滚动
    /// </summary>
    private Action? action;
    private Java.Lang.Runnable? scrollRunnable;
    private Java.Lang.Runnable? scrollRun;
    /// <summary>
    /// Receives an inclusive range and whether to select or deselect it; only the parts that
    /// changed since the last report are passed.
    /// </summary>
    public Action<int, int, bool>? OnSelectChange;

    public DragSelectTouchListener()
    {
        // The handler loop scrolls one step per DELAY ms and stops rescheduling itself once the
        // finger is in neither edge zone.
        this.action = () =>
        {
            if (!inTopSpot && !inBottomSpot)
            {
                return;
            }
            ScrollBy(scrollDistance);
            autoScrollHandler.PostDelayed(action, DELAY);
        };
        scrollRunnable = new Java.Lang.Runnable(new Action(() =>
        {
            action?.Invoke();
        }));
        // Frame-driven loop: while the scroller's animation is still running it scrolls by the
        // current scrollDistance and reposts itself for the next animation frame; the scroller's
        // position is not used for the amount.
        scrollRun = new Java.Lang.Runnable(new Action(() =>
        {
            if (scroller != null)
            {
                if (scroller.ComputeScrollOffset())
                {
                    ScrollBy(scrollDistance);
                    AndroidX.Core.View.ViewCompat.PostOnAnimation(recyclerView!, scrollRun);
                }
            }
        }));
        Reset();
    }

    public bool OnInterceptTouchEvent(RecyclerView rv, MotionEvent e)
    {
        // Inactive or empty lists are left to RecyclerView; since nothing is intercepted,
        // OnTouchEvent is not called for them.
        if (!isActive || rv.GetAdapter()!.ItemCount == 0)
        {
            return false;
        }

        // 直接按照 整个屏幕的情况去计算吧
        if (e.Action == MotionEventActions.Down || e.Action == MotionEventActions.PointerDown)
        {
            // A new down clears the range and scrolling and makes the listener inactive, so a new
            // gesture needs SetStartSelectPosition again. The gesture is left to the list.
            Reset();
            return false;
        }

        // Returning true below makes RecyclerView route the rest of the gesture to OnTouchEvent;
        // rv is kept for scrolling.
        recyclerView = rv;

        int height = recyclerView!.Height;
        // Bounds are recomputed on each intercept. The top zone begins only 20 px above the list,
        // while the bottom zone is the last autoScrollDistance pixels (56 times density, e.g. 168
        // px at density 3), so a height of 1000 gives a bottom bound of 832.
        mTopBound = -20;
        mBottomBound = height - autoScrollDistance;
        return true;
    }

    public void OnRequestDisallowInterceptTouchEvent(bool disallow)
    {
    }

    public void StartAutoScroll()
    {
        if (recyclerView == null)
        {
            return;
        }

        InitScroller(recyclerView.Context!);

        // Starts only when no animation is running, so repeated calls during a scroll don't
        // restart it; a pending scrollRun is removed first so only one chain runs.
        if (scroller!.IsFinished)
        {
            recyclerView.RemoveCallbacks(scrollRun);
            // A 5000 px, 100 s animation serves only as a timer that keeps scrollRun reposting;
            // StopAutoScroll ends it earlier.
            scroller.StartScroll(0, scroller.CurrY, 0, 5000, 100000);
            AndroidX.Core.View.ViewCompat.PostOnAnimation(recyclerView, scrollRun);
        }
    }

    private void InitScroller(Context context)
    {
        if (scroller == null)
        {
            scroller = AndroidX.Core.Widget.ScrollerCompat.Create(context, new LinearInterpolator()!);
        }
    }

    public void StopAutoScroll()
    {
        // recyclerView is set whenever scroller exists, because InitScroller runs only after the
        // null check in StartAutoScroll.
        if (scroller != null && !scroller.IsFinished)
        {
            recyclerView!.RemoveCallbacks(scrollRun);
            scroller.AbortAnimation();
        }
    }

    public void OnTouchEvent(RecyclerView rv, MotionEvent e)
    {
        if (!isActive)
        {
            return;
        }

        switch (e.Action)
        {
            case MotionEventActions.Move:
                // While auto-scrolling, the range is updated from ScrollBy instead, using the
                // saved finger position.
                if (!inTopSpot && !inBottomSpot)
                {
                    //正在滚动的时候，不允许滑动选中
                    UpdateSelectedRange(rv, e);
                }
                ProcessAutoScroll(e);
                break;

            case MotionEventActions.Up:
            case MotionEventActions.Cancel:
            case MotionEventActions.PointerUp:
                // Lifting the finger ends the drag; another drag needs SetStartSelectPosition.
                Reset();
                break;
            default:
                break;
        }
    }

    private void UpdateSelectedRange(RecyclerView rv, MotionEvent e)
    {
        UpdateSelectedRange(rv, e.GetX(), e.GetY());
    }

    private void UpdateSelectedRange(RecyclerView rv, float x, float y)
    {
        // FindChildViewUnder finds nothing over gaps such as decoration margins, so the range then
        // keeps its old end.
        View? child = rv.FindChildViewUnder(x, y);
        if (child != null)
        {
            int position = rv.GetChildAdapterPosition(child);
            if (position != RecyclerView.NoPosition)
            {
                // Reports only when the finger reaches a different item, so moving within one row
                // raises no callback.
                if (this.end != position)
                {
                    this.end = position;
                    NotifySelectRangeChange();
                }
            }
        }
    }

    /// <summary>
    /// 计算 滑动的距离
    /// </summary>
    /// <param name="event"></param>
    private void ProcessAutoScroll(MotionEvent @event)
    {
        // Works in pixels relative to the list's top. Above the top, y = -80 gives -(-20 + 80) / 6
        // = -10; at the bottom, with bound 832, y = 900 gives 68 / 6 = 11 by integer division.
        int y = (int)@event.GetY();
        // 顶部边界滑动
        if (y < mTopBound)
        {
            // The finger position is kept so ScrollBy can hit-test again while the finger is still
            // and the content moves beneath it.
            lastX = @event.GetX();
            lastY = @event.GetY();
            // scrollDistance is refreshed on every move, so a deeper finger scrolls faster;
            // StartAutoScroll runs only on entering the zone.
            scrollDistance = -(mTopBound - y) / SCROLL_FECTOR;
            if (!this.inTopSpot)
            {
                this.inTopSpot = true;
                StartAutoScroll();
            }

            return;
        }

        // 底部边界滑动
        if (y > mBottomBound)
        {
            lastX = @event.GetX();
            lastY = @event.GetY();
            scrollDistance = (y - mBottomBound) / SCROLL_FECTOR;
            if (!inBottomSpot)
            {
                inBottomSpot = true;
                StartAutoScroll();
            }

            return;
        }

        // Between the bounds both zones are cleared and scrolling stops.
        inBottomSpot = false;
        inTopSpot = false;
        lastX = 1.1754944e-38f;
        lastY = 1.1754944e-38f;
        StopAutoScroll();
    }

    /// <summary>
    /// 通知位置改变
    /// </summary> 
    private void NotifySelectRangeChange()
    {
        if (OnSelectChange == null)
        {
            return;
        }
        // Nothing is reported unless both ends of the range are known.
        if (start == RecyclerView.NoPosition || end == RecyclerView.NoPosition)
        {
            return;
        }

        // The anchor may lie above or below the finger, so the range is put in ascending order.
        int newStart = Math.Min(start, end);
        int newEnd = Math.Max(start, end);
        if (lastStart == RecyclerView.NoPosition || lastEnd == RecyclerView.NoPosition)
        {
            if (newEnd - newStart == 1)
            {
                OnSelectChange(newStart, newStart, true);
            }
            else
            {
                OnSelectChange(newStart, newEnd, true);
            }

        }
        else
        {
            // Reports only the difference from the last range. With anchor 5 and last range [5,5],
            // moving to 8 gives (6,8,true), back to 6 gives (7,8,false), and up to 3 gives range
            // [3,5], so (3,4,true) and (6,6,false).
            if (newStart > lastStart)
            {
                OnSelectChange(lastStart, newStart - 1, false);
            }
            else
            {
                if (newStart < lastStart)
                {
                    OnSelectChange(newStart, lastStart - 1, true);
                }
            }

            if (newEnd > lastEnd)
            {
                OnSelectChange(lastEnd + 1, newEnd, true);
            }
            else
            {
                if (newEnd < lastEnd)
                {
                    OnSelectChange(newEnd + 1, lastEnd, false);
                }
            }
        }

        // Kept so the next call reports only what changed.
        lastStart = newStart;
        lastEnd = newEnd;
    }

    private void Reset()
    {
        // Clears the whole drag: inactive, no anchor or range, both edge flags off, pending
        // callbacks removed and the scroller stopped.
        SetIsActive(false);
        start = RecyclerView.NoPosition;
        end = RecyclerView.NoPosition;
        lastStart = RecyclerView.NoPosition;
        lastEnd = RecyclerView.NoPosition;
        autoScrollHandler.RemoveCallbacks(scrollRunnable);
        inTopSpot = false;
        inBottomSpot = false;
        lastX = float.MinValue;
        lastY = float.MinValue;
        StopAutoScroll();
    }

    private void ScrollBy(int distance)
    {
        int dis;
        if (distance > 0)
        {
            // Each step is capped at 16 px either way; a scrollDistance of 30 scrolls 16 and -25
            // scrolls -16.
            dis = Math.Min(distance, MAX_SCROLL_DISTANCE);
        }
        else
        {
            dis = Math.Max(distance, -MAX_SCROLL_DISTANCE);
        }
        recyclerView!.ScrollBy(0, dis);

        if (lastX != float.MinValue && lastY != float.MinValue)
        {
            // A finger past the list's top or bottom edge hits the item at that edge.
            UpdateSelectedRange(recyclerView, lastX, Math.Min(Math.Max(lastY, 0), recyclerView.Height - 1));
        }
    }

    /// <summary>
    /// 设置选择状态
    /// </summary>
    /// <param name="isActive"></param>
    public void SetIsActive(bool isActive)
    {
        this.isActive = isActive;
    }

    /// <summary>
    /// 设置滑动选择起始点
    /// </summary>
    /// <param name="position"></param>
    public void SetStartSelectPosition(int position)
    {
        // Anchors a drag at position: start, end and the last reported range all equal it, so the
        // first move reports only items beyond it, while the anchor itself is reported as selected
        // right away.
        SetIsActive(true);
        this.start = position;
        this.end = position;
        this.lastStart = position;
        this.lastEnd = position;
        OnSelectChange?.Invoke(start, start, true);
    }

    /// <summary>
    /// Releases the handler, the scroller and both runnables; Reset and the scroll loops use them,
    /// so call this only once the listener is detached.
    /// </summary>
    public void Dispose()
    {
        autoScrollHandler.Dispose();
        scroller?.Dispose();
        scrollRunnable!.Dispose();
        scrollRun!.Dispose();
    }
}
