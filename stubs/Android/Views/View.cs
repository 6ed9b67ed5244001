// Stand-in for Android.Views: View, ViewGroup and their layout params, kept as plain objects (properties, children, listeners, touch dispatch).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Java.Lang;

namespace Android.Views
{
    public interface IViewParent : IJavaObject { }

    public interface IViewManager : IJavaObject
    {
        void AddView(View view, ViewGroup.LayoutParams @params);
        void UpdateViewLayout(View view, ViewGroup.LayoutParams @params);
        void RemoveView(View view);
    }

    public interface IWindowManager : IViewManager
    {
        void RemoveViewImmediate(View view);
    }

    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    public enum LayerType { None = 0, Software = 1, Hardware = 2 }

    public enum MeasureSpecMode { Unspecified = 0, Exactly = 1073741824, AtMost = -2147483648 }

    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0, CenterHorizontal = 1, Left = 3, Right = 5, FillHorizontal = 7, CenterVertical = 16, Center = 17,
        Top = 48, Bottom = 80, FillVertical = 112, Fill = 119, Start = 8388611, End = 8388613,
    }

    public partial class View : Java.Lang.Object
    {
        public const int NoId = -1;
        static Handler _mainHandler;
        internal static Handler MainHandler => _mainHandler ??= new Handler(Looper.MainLooper);

        int _minWidth, _minHeight;
        internal int PaddingLeftValue, PaddingTopValue, PaddingRightValue, PaddingBottomValue;
        EventHandler _click;
        EventHandler<LongClickEventArgs> _longClick;
        bool _pressed;

        public View(Context context) { Context = context; }
        /// <summary>
        /// The attributes and style are ignored here, unlike Android's View, which reads padding,
        /// background and visibility from them.
        /// </summary>
        public View(Context context, IAttributeSet attrs) : this(context) { }
        public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context) { }
        public View(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context) { }
        protected View(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Context Context { get; }
        public virtual int Id { get; set; } = NoId;
        public virtual ViewStates Visibility { get; set; }
        public virtual ViewGroup.LayoutParams LayoutParameters { get; set; }
        public IViewParent Parent { get; internal set; }
        public Drawable Background { get; set; }
        public Java.Lang.Object Tag { get; set; }
        public float Alpha { get; set; } = 1f;
        public float Elevation { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Clickable { get; set; }
        public bool LongClickable { get; set; }
        public bool Focusable { get; set; }
        /// <summary>
        /// Always null in this stub, unlike Android, which gives the window token once the view is
        /// attached.
        /// </summary>
        public IBinder ApplicationWindowToken => null;

        public int Left { get; private set; }
        public int Top { get; private set; }
        public int Right { get; private set; }
        public int Bottom { get; private set; }
        public int Width => Right - Left;
        public int Height => Bottom - Top;
        public int MeasuredWidth { get; private set; }
        public int MeasuredHeight { get; private set; }

        public event EventHandler Click
        {
            add { _click += value; Clickable = true; }
            remove { _click -= value; }
        }

        public event EventHandler<LongClickEventArgs> LongClick
        {
            add { _longClick += value; LongClickable = true; }
            remove { _longClick -= value; }
        }

        public event EventHandler<TouchEventArgs> Touch;

        public class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled) { Handled = handled; }
            public bool Handled { get; set; }
        }

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e) { Handled = handled; Event = e; }
            public bool Handled { get; set; }
            public MotionEvent Event { get; }
        }

        public static class MeasureSpec
        {
            const int ModeMask = unchecked((int)0xC0000000);
            public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => (size & ~ModeMask) | ((int)mode & ModeMask);
            public static MeasureSpecMode GetMode(int measureSpec) => (MeasureSpecMode)(measureSpec & ModeMask);
            public static int GetSize(int measureSpec) => measureSpec & ~ModeMask;
        }

        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        public View FindViewById(int id) => id == NoId ? null : FindViewTraversal(id);

        internal virtual View FindViewTraversal(int id) => Id == id ? this : null;

        // Touch: listeners first, then OnTouchEvent; a down+up on a clickable view clicks, one held 500 ms or more long-clicks.
        public virtual bool DispatchTouchEvent(MotionEvent e)
        {
            if (Touch != null && Enabled)
            {
                var args = new TouchEventArgs(true, e);
                Touch(this, args);
                if (args.Handled)
                    return true;
            }
            return OnTouchEvent(e);
        }

        public virtual bool OnTouchEvent(MotionEvent e)
        {
            if (!Clickable && !LongClickable)
                return false;
            if (!Enabled)
                return true;
            switch (e.ActionMasked)
            {
                case MotionEventActions.Down:
                    _pressed = true;
                    break;
                case MotionEventActions.Up:
                    if (_pressed)
                    {
                        _pressed = false;
                        // The long click fires only on release after 500 ms here, unlike Android,
                        // which fires it while the finger is still down.
                        var longPressed = LongClickable && e.EventTime - e.DownTime >= 500 && PerformLongClick();
                        if (!longPressed)
                            PerformClick();
                    }
                    break;
                case MotionEventActions.Cancel:
                    _pressed = false;
                    break;
            }
            return true;
        }

        public virtual bool PerformClick()
        {
            if (_click == null)
                return false;
            _click(this, EventArgs.Empty);
            return true;
        }

        public virtual bool PerformLongClick()
        {
            if (_longClick == null)
                return false;
            var args = new LongClickEventArgs(true);
            _longClick(this, args);
            return args.Handled;
        }

        /// <summary>
        /// These do nothing in this stub; Android schedules a redraw.
        /// </summary>
        public void Invalidate() { }
        public void Invalidate(int l, int t, int r, int b) { }
        public void PostInvalidate() { }
        public void PostInvalidateDelayed(long delayMilliseconds) { }
        public void PostInvalidateOnAnimation() { }

        public bool RemoveCallbacks(IRunnable action)
        {
            MainHandler.RemoveCallbacks(action);
            return true;
        }

        public void SetBackgroundColor(Color color) => Background = new ColorDrawable(color);
        /// <summary>
        /// The layer type is ignored in this stub.
        /// </summary>
        public void SetLayerType(LayerType layerType, Paint paint) { }
        public void SetMinimumWidth(int minWidth) => _minWidth = minWidth;
        public void SetMinimumHeight(int minHeight) => _minHeight = minHeight;

        public void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeftValue = left;
            PaddingTopValue = top;
            PaddingRightValue = right;
            PaddingBottomValue = bottom;
        }

        public void GetLocationOnScreen(int[] location)
        {
            int x = 0, y = 0;
            for (var v = this; v != null; v = v.Parent as View)
            {
                x += v.Left;
                y += v.Top;
            }
            location[0] = x;
            location[1] = y;
        }

        public void Measure(int widthMeasureSpec, int heightMeasureSpec) => OnMeasure(widthMeasureSpec, heightMeasureSpec);

        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
            => SetMeasuredDimension(GetDefaultSize(_minWidth, widthMeasureSpec), GetDefaultSize(_minHeight, heightMeasureSpec));

        protected void SetMeasuredDimension(int measuredWidth, int measuredHeight)
        {
            MeasuredWidth = measuredWidth;
            MeasuredHeight = measuredHeight;
        }

        public static int GetDefaultSize(int size, int measureSpec)
            => MeasureSpec.GetMode(measureSpec) == MeasureSpecMode.Unspecified ? size : MeasureSpec.GetSize(measureSpec);

        public static int ResolveSize(int size, int measureSpec)
        {
            var specSize = MeasureSpec.GetSize(measureSpec);
            return MeasureSpec.GetMode(measureSpec) switch
            {
                MeasureSpecMode.Exactly => specSize,
                MeasureSpecMode.AtMost => System.Math.Min(size, specSize),
                _ => size,
            };
        }

        internal int SuggestedMinimumWidth => _minWidth;
        internal int SuggestedMinimumHeight => _minHeight;

        public void Layout(int l, int t, int r, int b)
        {
            int oldW = Width, oldH = Height;
            var changed = l != Left || t != Top || r != Right || b != Bottom;
            Left = l; Top = t; Right = r; Bottom = b;
            if (Width != oldW || Height != oldH)
                OnSizeChanged(Width, Height, oldW, oldH);
            OnLayout(changed, l, t, r, b);
        }

        protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh) { }
        protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom) { }

        /// <summary>Draws the view and its children (Canvas records what is drawn).</summary>
        public virtual void Draw(Canvas canvas)
        {
            if (Visibility != ViewStates.Visible)
                return;
            OnDraw(canvas);
            DispatchDraw(canvas);
        }

        protected virtual void OnDraw(Canvas canvas) { }
        protected virtual void DispatchDraw(Canvas canvas) { }

        protected virtual void OnAttachedToWindow() { }
        protected virtual void OnDetachedFromWindow() { }
    }

    public abstract class ViewGroup : View, IViewManager, IViewParent
    {
        readonly List<View> _children = new List<View>();
        View _touchTarget;

        public ViewGroup(Context context) : base(context) { }
        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected ViewGroup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public int ChildCount => _children.Count;
        public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;

        public void AddView(View child) => AddView(child, child.LayoutParameters ?? GenerateDefaultLayoutParams());

        public void AddView(View child, LayoutParams @params)
        {
            child.LayoutParameters = @params;
            // A child that already has a parent is added again here without error, unlike Android,
            // which throws IllegalStateException.
            child.Parent = this;
            _children.Add(child);
        }

        public void UpdateViewLayout(View view, LayoutParams @params) => view.LayoutParameters = @params;

        public void RemoveView(View view)
        {
            if (_children.Remove(view))
                view.Parent = null;
            if (_touchTarget == view)
                _touchTarget = null;
        }

        public void RemoveAllViews()
        {
            foreach (var child in _children)
                child.Parent = null;
            _children.Clear();
            _touchTarget = null;
        }

        public void SetClipChildren(bool clipChildren) { }

        protected virtual LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);

        /// <summary>The params a child of this group gets from a layout file.</summary>
        internal virtual LayoutParams GenerateLayoutParams(int width, int height) => new MarginLayoutParams(width, height);

        internal override View FindViewTraversal(int id)
        {
            if (Id == id)
                return this;
            foreach (var child in _children)
            {
                var found = child.FindViewTraversal(id);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>The topmost visible child whose bounds hold the point (in this group's coordinates).</summary>
        internal View ChildUnder(float x, float y)
        {
            for (var i = _children.Count - 1; i >= 0; i--)
            {
                var child = _children[i];
                if (child.Visibility == ViewStates.Visible && x >= child.Left && x < child.Right && y >= child.Top && y < child.Bottom)
                    return child;
            }
            return null;
        }

        public virtual bool OnInterceptTouchEvent(MotionEvent ev) => false;

        public override bool DispatchTouchEvent(MotionEvent e)
        {
            var action = e.ActionMasked;
            bool handled;
            if (action == MotionEventActions.Down)
            {
                _touchTarget = null;
                if (!OnInterceptTouchEvent(e))
                {
                    foreach (var child in ChildrenUnder(e.GetX(), e.GetY()))
                    {
                        if (child.DispatchTouchEvent(e.OffsetCopy(-child.Left, -child.Top)))
                        {
                            _touchTarget = child;
                            break;
                        }
                    }
                }
                handled = _touchTarget != null || base.DispatchTouchEvent(e);
            }
            else if (_touchTarget != null)
                handled = _touchTarget.DispatchTouchEvent(e.OffsetCopy(-_touchTarget.Left, -_touchTarget.Top));
            else
                handled = base.DispatchTouchEvent(e);
            if (action == MotionEventActions.Up || action == MotionEventActions.Cancel)
                _touchTarget = null;
            return handled;
        }

        IEnumerable<View> ChildrenUnder(float x, float y)
        {
            var list = _children.ToArray();
            for (var i = list.Length - 1; i >= 0; i--)
            {
                var child = list[i];
                if (child.Visibility == ViewStates.Visible && x >= child.Left && x < child.Right && y >= child.Top && y < child.Bottom)
                    yield return child;
            }
        }

        protected override void DispatchDraw(Canvas canvas)
        {
            foreach (var child in _children.ToArray())
            {
                canvas.Save();
                canvas.Translate(child.Left, child.Top);
                child.Draw(canvas);
                canvas.Restore();
            }
        }

        // A plain layout pass: a frame stacks its children at the top left, a linear group puts them one after the other.
        internal virtual bool LinearVertical => false;
        internal virtual bool IsLinear => false;

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            int w = 0, h = 0;
            float totalWeight = 0;
            foreach (var child in _children)
            {
                if (child.Visibility == ViewStates.Gone)
                    continue;
                var lp = child.LayoutParameters ?? GenerateDefaultLayoutParams();
                child.Measure(ChildSpec(widthMeasureSpec, lp.Width), ChildSpec(heightMeasureSpec, lp.Height));
                totalWeight += (lp as Android.Widget.LinearLayout.LayoutParams)?.Weight ?? 0;
                var m = lp as MarginLayoutParams;
                int cw = child.MeasuredWidth + (m == null ? 0 : m.LeftMargin + m.RightMargin);
                int ch = child.MeasuredHeight + (m == null ? 0 : m.TopMargin + m.BottomMargin);
                if (IsLinear && LinearVertical) { w = System.Math.Max(w, cw); h += ch; }
                else if (IsLinear) { w += cw; h = System.Math.Max(h, ch); }
                else { w = System.Math.Max(w, cw); h = System.Math.Max(h, ch); }
            }
            // Weighted children of a linear group share the space left along its orientation.
            var axisSpec = LinearVertical ? heightMeasureSpec : widthMeasureSpec;
            var remaining = MeasureSpec.GetSize(axisSpec) - (LinearVertical ? h + PaddingTopValue + PaddingBottomValue : w + PaddingLeftValue + PaddingRightValue);
            if (IsLinear && totalWeight > 0 && MeasureSpec.GetMode(axisSpec) != MeasureSpecMode.Unspecified && remaining > 0)
            {
                foreach (var child in _children)
                {
                    if (child.Visibility == ViewStates.Gone || !(child.LayoutParameters is Android.Widget.LinearLayout.LayoutParams lp) || lp.Weight <= 0)
                        continue;
                    var extra = (int)(remaining * lp.Weight / totalWeight);
                    if (LinearVertical)
                    {
                        child.Measure(ChildSpec(widthMeasureSpec, lp.Width), MeasureSpec.MakeMeasureSpec(child.MeasuredHeight + extra, MeasureSpecMode.Exactly));
                        h += extra;
                    }
                    else
                    {
                        child.Measure(MeasureSpec.MakeMeasureSpec(child.MeasuredWidth + extra, MeasureSpecMode.Exactly), ChildSpec(heightMeasureSpec, lp.Height));
                        w += extra;
                    }
                }
            }
            w = System.Math.Max(w + PaddingLeftValue + PaddingRightValue, SuggestedMinimumWidth);
            h = System.Math.Max(h + PaddingTopValue + PaddingBottomValue, SuggestedMinimumHeight);
            SetMeasuredDimension(ResolveSize(w, widthMeasureSpec), ResolveSize(h, heightMeasureSpec));
        }

        static int ChildSpec(int parentSpec, int childDimension)
        {
            if (childDimension >= 0)
                return MeasureSpec.MakeMeasureSpec(childDimension, MeasureSpecMode.Exactly);
            var mode = MeasureSpec.GetMode(parentSpec);
            if (mode == MeasureSpecMode.Unspecified)
                return MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
            return MeasureSpec.MakeMeasureSpec(MeasureSpec.GetSize(parentSpec), childDimension == LayoutParams.MatchParent ? MeasureSpecMode.Exactly : MeasureSpecMode.AtMost);
        }

        /// <summary>
        /// Gravity and layout_gravity are ignored: children of a frame always go to the top left,
        /// unlike Android's FrameLayout and LinearLayout.
        /// </summary>
        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            int x = PaddingLeftValue, y = PaddingTopValue;
            foreach (var child in _children)
            {
                if (child.Visibility == ViewStates.Gone)
                    continue;
                var m = child.LayoutParameters as MarginLayoutParams;
                int cl = x + (m?.LeftMargin ?? 0), ct = y + (m?.TopMargin ?? 0);
                child.Layout(cl, ct, cl + child.MeasuredWidth, ct + child.MeasuredHeight);
                if (IsLinear && LinearVertical)
                    y = child.Bottom + (m?.BottomMargin ?? 0);
                else if (IsLinear)
                    x = child.Right + (m?.RightMargin ?? 0);
            }
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int FillParent = -1;
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height) { Width = width; Height = height; }

            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }

            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }
            public int RightMargin { get; set; }
            public int BottomMargin { get; set; }

            public void SetMargins(int left, int top, int right, int bottom)
            {
                LeftMargin = left;
                TopMargin = top;
                RightMargin = right;
                BottomMargin = bottom;
            }
        }
    }
}
