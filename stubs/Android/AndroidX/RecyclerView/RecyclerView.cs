// Stand-in for AndroidX.RecyclerView.Widget: a RecyclerView that holds a bound ViewHolder (as a child view) for every item of its adapter.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace AndroidX.RecyclerView.Widget
{
    public class RecyclerView : ViewGroup
    {
        public const int NoPosition = -1;

        readonly List<ViewHolder> _holders = new List<ViewHolder>();
        readonly List<ItemDecoration> _decorations = new List<ItemDecoration>();
        readonly List<IOnItemTouchListener> _touchListeners = new List<IOnItemTouchListener>();
        IOnItemTouchListener _interceptingListener;
        Adapter _adapter;
        LayoutManager _layoutManager;

        public RecyclerView(Context context) : base(context) { }
        public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public Adapter GetAdapter() => _adapter;

        /// <summary>Creates and binds a ViewHolder for every item at once and adds their item views as children.</summary>
        public void SetAdapter(Adapter adapter)
        {
            if (adapter != _adapter)
            {
                _adapter?.Views.Remove(this);
                _adapter = adapter;
                _adapter?.Views.Add(this);
                foreach (var holder in _holders)
                    holder.Position = NoPosition;
                _holders.Clear();
                RemoveAllViews();
            }
            Rebind();
        }

        /// <summary>Rebinds every holder, adding or removing holders to match the item count.</summary>
        internal void Rebind()
        {
            var count = _adapter?.ItemCount ?? 0;
            while (_holders.Count > count)
            {
                var last = _holders[_holders.Count - 1];
                _holders.RemoveAt(_holders.Count - 1);
                last.Position = NoPosition;
                RemoveView(last.ItemView);
            }
            for (var i = 0; i < count; i++)
                Bind(i);
        }

        internal void Bind(int position)
        {
            if (position < 0 || position >= (_adapter?.ItemCount ?? 0))
                return;
            while (_holders.Count <= position)
            {
                var holder = _adapter.OnCreateViewHolder(this, 0);
                _holders.Add(holder);
                AddView(holder.ItemView);
            }
            _holders[position].Position = position;
            _adapter.OnBindViewHolder(_holders[position], position);
        }

        public void SetLayoutManager(LayoutManager layout)
        {
            _layoutManager = layout;
            if (layout != null)
                layout.RecyclerView = this;
        }

        public int ItemDecorationCount => _decorations.Count;
        /// <summary>
        /// Decorations are only listed here, while RecyclerView asks them for item offsets and
        /// draws them.
        /// </summary>
        public void AddItemDecoration(ItemDecoration decor) => _decorations.Add(decor);
        public void RemoveItemDecorationAt(int index) => _decorations.RemoveAt(index);

        public void AddOnItemTouchListener(IOnItemTouchListener listener) => _touchListeners.Add(listener);

        public void RemoveOnItemTouchListener(IOnItemTouchListener listener)
        {
            _touchListeners.Remove(listener);
            if (_interceptingListener == listener)
                _interceptingListener = null;
        }

        public View FindChildViewUnder(float x, float y) => ChildUnder(x, y);

        public int GetChildAdapterPosition(View child) => _holders.FirstOrDefault(h => h.ItemView == child)?.Position ?? NoPosition;

        /// <summary>
        /// Any bound position gives its holder here, while RecyclerView gives null for items not
        /// laid out.
        /// </summary>
        public ViewHolder FindViewHolderForAdapterPosition(int position) => position >= 0 && position < _holders.Count ? _holders[position] : null;

        /// <summary>
        /// Both do nothing here, while RecyclerView scrolls; every item is already laid out.
        /// </summary>
        public void ScrollBy(int x, int y) { }
        public void SmoothScrollToPosition(int position) { }

        /// <summary>Item touch listeners see the events first; one that intercepts gets the rest of the gesture.</summary>
        public override bool DispatchTouchEvent(MotionEvent e)
        {
            var action = e.ActionMasked;
            if (action == MotionEventActions.Down)
                _interceptingListener = null;
            if (_interceptingListener == null)
                _interceptingListener = _touchListeners.ToArray().FirstOrDefault(l => l.OnInterceptTouchEvent(this, e));
            else
                _interceptingListener.OnTouchEvent(this, e);
            var intercepted = _interceptingListener != null;
            if (action == MotionEventActions.Up || action == MotionEventActions.Cancel)
                _interceptingListener = null;
            return intercepted || base.DispatchTouchEvent(e);
        }

        internal override bool IsLinear => true;
        internal override bool LinearVertical => (_layoutManager as LinearLayoutManager)?.Orientation != LinearLayoutManager.Horizontal;

        public abstract class Adapter : Java.Lang.Object
        {
            internal readonly List<RecyclerView> Views = new List<RecyclerView>();

            public abstract int ItemCount { get; }
            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
            public abstract void OnBindViewHolder(ViewHolder holder, int position);

            public void NotifyDataSetChanged()
            {
                foreach (var view in Views.ToArray())
                    view.Rebind();
            }

            public void NotifyItemChanged(int position)
            {
                foreach (var view in Views.ToArray())
                    view.Bind(position);
            }

            public void NotifyItemRangeChanged(int positionStart, int itemCount)
            {
                foreach (var view in Views.ToArray())
                    for (var i = positionStart; i < positionStart + itemCount; i++)
                        view.Bind(i);
            }
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            public ViewHolder(View itemView) { ItemView = itemView; }

            public View ItemView { get; }
            internal int Position = NoPosition;
            public int AbsoluteAdapterPosition => Position;
        }

        public abstract class LayoutManager : Java.Lang.Object
        {
            internal RecyclerView RecyclerView;

            public int ChildCount => RecyclerView?.ChildCount ?? 0;
            public int ItemCount => RecyclerView?.GetAdapter()?.ItemCount ?? 0;
        }

        public abstract class ItemDecoration : Java.Lang.Object
        {
            public virtual void GetItemOffsets(Rect outRect, View view, RecyclerView parent, State state) { }
        }

        public class State : Java.Lang.Object { }

        public interface IOnItemTouchListener : IJavaObject
        {
            bool OnInterceptTouchEvent(RecyclerView rv, MotionEvent e);
            void OnTouchEvent(RecyclerView rv, MotionEvent e);
            void OnRequestDisallowInterceptTouchEvent(bool disallowIntercept);
        }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;

        public LinearLayoutManager(Context context) { }

        public int Orientation { get; set; } = Vertical;

        /// <summary>Every item is laid out, so the first and last items count as visible.</summary>
        public int FindFirstCompletelyVisibleItemPosition() => ItemCount > 0 ? 0 : RecyclerView.NoPosition;
        public int FindLastCompletelyVisibleItemPosition() => ItemCount - 1;
    }

    public class GridLayoutManager : LinearLayoutManager
    {
        public GridLayoutManager(Context context, int spanCount) : base(context) { SpanCount = spanCount; }

        public int SpanCount { get; set; }
    }

    public class DividerItemDecoration : RecyclerView.ItemDecoration
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;

        /// <summary>
        /// The orientation is ignored and no divider is drawn, unlike the library class.
        /// </summary>
        public DividerItemDecoration(Context context, int orientation) { }
    }

    public class ItemTouchHelper : RecyclerView.ItemDecoration
    {
        public const int Up = 1, Down = 2, Left = 4, Right = 8, Start = 16, End = 32;
        public const int ActionStateIdle = 0, ActionStateSwipe = 1, ActionStateDrag = 2;

        readonly Callback _callback;
        RecyclerView _recyclerView;

        public ItemTouchHelper(Callback callback) { _callback = callback; }

        /// <summary>
        /// Only stores the view, while ItemTouchHelper also adds itself as decoration and touch
        /// listener; swipes come only through SimulateSwipe.
        /// </summary>
        public void AttachToRecyclerView(RecyclerView recyclerView) => _recyclerView = recyclerView;

        /// <summary>Stub-only: swipes the item at <paramref name="position"/> away in <paramref name="direction"/> (Left, Right…) if the callback allows it.</summary>
        public bool SimulateSwipe(int position, int direction)
        {
            var holder = _recyclerView?.FindViewHolderForAdapterPosition(position);
            if (holder == null)
                return false;
            var flags = _callback.GetMovementFlags(_recyclerView, holder);
            if ((Callback.MakeFlag(ActionStateSwipe, direction) & flags) == 0)
                return false;
            _callback.OnSwiped(holder, direction);
            return true;
        }

        public abstract class Callback : Java.Lang.Object
        {
            public static int MakeFlag(int actionState, int directions) => directions << (actionState * 8);

            public abstract int GetMovementFlags(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder);
            public abstract bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target);
            public abstract void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction);
        }
    }
}
