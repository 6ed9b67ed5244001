// Stand-in for Android.Widget: TextView, Button, layouts, ListView, Space, PopupWindow and Toast as plain views.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public enum Orientation { Horizontal = 0, Vertical = 1 }

    public enum InputMethod { FromFocusable = 0, Needed = 1, NotNeeded = 2 }

    public enum ToastLength { Short = 0, Long = 1 }

    public class TextView : View
    {
        int _minWidth, _minHeight;
        Paint _paint;

        public TextView(Context context) : base(context) { }
        public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected TextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public string Text { get; set; } = "";
        public float TextSize { get; set; } = 14f;
        public GravityFlags Gravity { get; set; }
        public Typeface Typeface { get; set; }

        /// <summary>
        /// The unit is ignored here, unlike Android, which converts the size to pixels by it.
        /// </summary>
        public void SetTextSize(ComplexUnitType unit, float size) => TextSize = size;
        public int CurrentTextColor { get; private set; }
        public void SetTextColor(Color color) => CurrentTextColor = color.ToArgb();
        public void SetMinWidth(int minPixels) => _minWidth = minPixels;
        public void SetMinHeight(int minPixels) => _minHeight = minPixels;

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // Width is characters times text size here, not the font's measured width as on
            // Android.
            var w = (int)((Text?.Length ?? 0) * TextSize) + PaddingLeftValue + PaddingRightValue;
            var h = (int)(TextSize * 1.2f) + PaddingTopValue + PaddingBottomValue;
            SetMeasuredDimension(ResolveSize(Math.Max(w, _minWidth), widthMeasureSpec), ResolveSize(Math.Max(h, _minHeight), heightMeasureSpec));
        }

        protected override void OnDraw(Canvas canvas)
        {
            if (string.IsNullOrEmpty(Text))
                return;
            _paint ??= new Paint();
            _paint.TextSize = TextSize;
            canvas.DrawText(Text, PaddingLeftValue, PaddingTopValue + TextSize, _paint);
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected Button(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class CheckBox : Button
    {
        public CheckBox(Context context) : base(context) { }
        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class Space : View
    {
        public Space(Context context) : base(context) { }
        public Space(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public Orientation Orientation { get; set; }
        public GravityFlags Gravity { get; private set; }

        public void SetGravity(GravityFlags gravity) => Gravity = gravity;

        internal override bool IsLinear => true;
        internal override bool LinearVertical => Orientation == Orientation.Vertical;
        internal override ViewGroup.LayoutParams GenerateLayoutParams(int width, int height) => new LayoutParams(width, height);
        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams()
            => Orientation == Orientation.Horizontal ? new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent) : new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(int width, int height, float weight) : base(width, height) { Weight = weight; }

            public float Weight { get; set; }
        }
    }

    public class ListView : ViewGroup
    {
        public ListView(Context context) : base(context) { }
        public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public Drawable Divider { get; set; }
        internal override bool IsLinear => true;
        internal override bool LinearVertical => true;
    }

    public class PopupWindow : Java.Lang.Object
    {
        static readonly List<PopupWindow> _showing = new List<PopupWindow>();

        /// <summary>Stub-only: the popups shown now, in the order shown.</summary>
        public static IReadOnlyList<PopupWindow> Showing => _showing;

        public PopupWindow() { }
        public PopupWindow(Context context) { }

        public View ContentView { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public bool IsShowing { get; private set; }
        public bool Focusable { get; set; }
        public bool Touchable { get; set; } = true;
        public bool OutsideTouchable { get; set; }
        public bool ClippingEnabled { get; set; } = true;
        public InputMethod InputMethodMode { get; set; }
        public WindowManagerTypes WindowLayoutType { get; set; }
        /// <summary>Stub-only: where the popup was last placed.</summary>
        public int X { get; private set; }
        public int Y { get; private set; }

        public void SetBackgroundDrawable(Drawable background) { }

        /// <summary>
        /// A second call moves a popup already showing here; Android ignores it.
        /// </summary>
        public void ShowAtLocation(View parent, GravityFlags gravity, int x, int y)
        {
            X = x;
            Y = y;
            if (!IsShowing)
                _showing.Add(this);
            IsShowing = true;
        }

        /// <summary>
        /// Applies even to a popup not showing here; Android ignores the update then.
        /// </summary>
        public void Update(int x, int y, int width, int height)
        {
            X = x;
            Y = y;
            if (width >= 0) Width = width;
            if (height >= 0) Height = height;
        }

        public void Dismiss()
        {
            IsShowing = false;
            _showing.Remove(this);
        }
    }

    public class Toast : Java.Lang.Object
    {
        readonly string _text;

        Toast(string text) { _text = text; }

        /// <summary>Stub-only: raised with the text of each toast shown.</summary>
        public static event Action<string> Shown;

        /// <summary>
        /// The duration is ignored.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);

        public void Show() => Shown?.Invoke(_text);
    }
}
