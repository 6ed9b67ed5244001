/*
 * Floats a popup of candidate words near the text cursor. A transparent LinearLayout host holds a
 * code view for the typed buffer and a RecyclerView whose adapter shows the engine's candidate
 * list. ShowCandiList decides whether the popup should appear, loads the adapter and calls SetPos,
 * which measures the host, keeps it within bounds, then shows or moves the popup. The base
 * position comes from UpdateCursorAnchor, which sets positionUpdated, or else from LocationView's
 * screen location; Clean resets that flag. Item views commit a candidate on tap, highlight on
 * touch and, on long press, swap a candidate into first place in the shared list.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Graphics.Fonts;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using VelmeRix.Maui.Common;
using View = Android.Views.View;

namespace VelmeRix.Maui
{
    partial class FloatCandiView : PopupWindow
    {
        /// <summary>
        /// A plain TextView for the typed code; ShowBuffer and Clean set its text and visibility.
        /// </summary>
        public class FloatCandiCodeView : TextView
        {
            public FloatCandiCodeView(Context context) : base(context)
            {

            }

        }

        public partial class FloatCandiItemView : TextView
        {
            private Context _context;
            private InputService _inputService;
            private BaseItem _value;
            /// <summary>
            /// Filled by GetCandiTypeface in the constructor; every path through that method leaves
            /// a value here.
            /// </summary>
            private Typeface? _candiTypeface;

            public FloatCandiItemView(Context context, InputService service) : base(context)
            {
                _context = context;
                _inputService = service;
                Gravity = Android.Views.GravityFlags.CenterVertical | Android.Views.GravityFlags.Left;
                Clickable = true;

                // KeyBoardBlob selects the bold candidate font and, when no font loads, the bold
                // default typeface.
                GetCandiTypeface(ConfigManager.Current.KeyBoardBlob);

                var customKeyboard = KeyboardLoader.Keyboards[0];
                SetPadding(customKeyboard.FloatCandiPaddingLeft,
                        customKeyboard.FloatCandiPaddingTop,
                        customKeyboard.FloatCandiPaddingRight,
                        customKeyboard.FloatCandiPaddingBottom);

                if (_candiTypeface != null)
                    Typeface = _candiTypeface;

            }



            public int Position { get; set; }

            /// <summary>
            /// Becomes true when the bound value is at index 0 of the engine's list, and on touch
            /// down. It becomes false on touch up.
            /// </summary>
            public bool IsSelected { get; set; }

            /// <summary>
            /// Setting a value marks the view as bound, checks whether the value is first in the
            /// engine's current list, then calls DrawValue.
            /// </summary>
            public BaseItem Value
            {
                get { return _value; }
                set
                {
                    _value = value;
                    IsValueSeted = true;
                    // A null list makes the comparison false, and so does a value missing from the
                    // list (IndexOf gives -1).
                    IsSelected = ImeEngine.Current.CandiList?.IndexOf(Value) == 0;
                    DrawValue();

                }
            }

            /// <summary>
            /// False until the first Value assignment. The adapter uses it to attach event handlers
            /// only on a view's first bind.
            /// </summary>
            public bool IsValueSeted { get; set; }



            /// <summary>
            /// Collects font files in this order: the bold or regular candidate font, then each
            /// comma-separated fallback font. Each file is looked up under
            /// BASE_PATH/ActiveSchemeName, and missing files are skipped. The first font that loads
            /// becomes the main family and the rest become fallbacks in list order. For example,
            /// CandiFont "a.ttf" with FallbackFont "b.ttf,c.ttf", where c.ttf is missing, gives
            /// a.ttf as main and b.ttf as fallback. Any exception sets the default typeface and is
            /// logged.
            /// </summary>
            private void GetCandiTypeface(bool isBlob)
            {
                try
                {
                    if (_candiTypeface == null)
                    {
                        var fontFiles = new List<string>();
                        var fontFamilys = new List<FontFamily>();

                        var font = isBlob ? ConfigManager.Current.CandiBlodFont : ConfigManager.Current.CandiFont;
                        if (!string.IsNullOrEmpty(font))
                        {
                            fontFiles.Add(font);
                        }


                        if (!string.IsNullOrEmpty(ConfigManager.Current.FallbackFont))
                        {
                            // Entries are not trimmed. An entry that does not name an existing
                            // file is dropped by the File.Exists check below.
                            var fonts = ConfigManager.Current.FallbackFont.Split(',', StringSplitOptions.None);
                            fontFiles.AddRange(fonts);
                        }

                        if (fontFiles.Count == 0)
                        {
                            _candiTypeface = isBlob
                                ? Typeface.DefaultBold
                                : Typeface.Default;

                            return;
                        }

                        foreach (var fontfile in fontFiles)
                        {
                            var fontPath = System.IO.Path.Combine(ConfigManager.BASE_PATH, ConfigManager.ActiveSchemeName, fontfile);
                            if (File.Exists(fontPath))
                            {
                                var fontFamily = new FontFamily.Builder(new Font.Builder(new Java.IO.File(fontPath)).Build()).Build();
                                fontFamilys.Add(fontFamily);
                            }
                        }

                        // Reached when every listed file was missing, for example when all names
                        // were misspelt.
                        if (fontFamilys.Count == 0)
                        {
                            _candiTypeface = isBlob
                                ? Typeface.DefaultBold
                                : Typeface.Default;

                            return;
                        }


                        var typefaceBuilder = new Typeface.CustomFallbackBuilder(fontFamilys[0]);
                        for (var i = 1; i < fontFamilys.Count; i++)
                        {
                            var fontFamily = fontFamilys[i];
                            typefaceBuilder.AddCustomFallback(fontFamily);
                        }

                        // The system serif family covers characters that none of the loaded fonts
                        // have.
                        _candiTypeface = typefaceBuilder
                            .SetSystemFallback("serif")
                            .Build();

                    }
                }
                catch (Exception e)
                {
                    _candiTypeface = isBlob
                        ? Typeface.DefaultBold
                        : Typeface.Default;
                    ConfigManager.Logger?.Log("获取候选字体失败...", e);
                }
            }

            /// <summary>
            /// Commits the candidate through PushScreen, passing this value's index in the engine's
            /// current list. Does nothing when the list is null or empty.
            /// </summary>
            public void HandleClick(FloatCandiAdapater atapter)
            {
                var candiList = ImeEngine.Current.CandiList;
                if (candiList != null && candiList.Any())
                {
                    _inputService.PushScreen(candiList, candiList.IndexOf(_value), true, "", false, false, true);
                }

            }

            /// <summary>
            /// Runs on every touch event. The adapter marks the event unhandled, so Click and
            /// LongClick still fire after it.
            /// </summary>
            public void HandleTouch(FloatCandiAdapater floatCandiAdapater, MotionEvent? argsEvent)
            {
                if (argsEvent?.Action == MotionEventActions.Down || argsEvent?.Action == MotionEventActions.PointerDown)
                {
                    PerformTouchFeedback();
                    DrawValue();
                    IsSelected = true;
                }

                if (argsEvent?.Action == MotionEventActions.Up || argsEvent?.Action == MotionEventActions.PointerUp)
                {
                    IsSelected = false;
                }
            }

            /// <summary>
            /// Swaps the pressed candidate with the first one. For example, [A,B,C] with C
            /// long-pressed (id 2) becomes [C,B,A]. MoveOrder is told the new order, and the
            /// adapter rebinds every item.
            /// </summary>
            public void HandleLongClick(FloatCandiAdapater adapater)
            {
                // Checked again here because the handler is attached only on a view's first bind.
                // A view bound while AutoMove was on keeps its handler after the setting is turned
                // off.
                if (!ConfigManager.Current.AutoMove)
                    return;

                var candiList = ImeEngine.Current.CandiList;
                if (candiList != null && candiList.Any())
                {
                    var id = candiList.IndexOf(_value);
                    // -1: the value has left the list since this view was bound.
                    if (id > 0)
                    {
                        // Read before index 0 is overwritten, so the old first item can go into
                        // the pressed slot.
                        var firstCandi = candiList.First();
                        candiList[id] = firstCandi;
                        candiList[0] = _value;
                        MbEditor.Current.MoveOrder(_value, firstCandi);
                        adapater.NotifyDataSetChanged();
                    }
                }
            }
        }

        public class FloatCandiAdapater : RecyclerView.Adapter
        {
            /// <summary>
            /// Holds the list reference it is given. When ShowCandiList passes the engine's list,
            /// HandleLongClick's swap edits this same list.
            /// </summary>
            private List<BaseItem> _data;
            private InputService _inputService;

            public FloatCandiAdapater(List<BaseItem> list, InputService service)
            {
                _data = list;
                _inputService = service;
            }

            public void SetData(List<BaseItem> list)
            {
                _data = list;
                NotifyDataSetChanged();
            }

            public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
            {
                if (holder is FloatCandiViewHolder vh)
                {
                    // Recycled views are bound many times. Setting Value below makes IsValueSeted
                    // true, so these handlers are attached once per view; without the check, each
                    // rebind would add another handler.
                    if (!vh.View.IsValueSeted)  //一次性操作
                    {
                        vh.View.Click += (sender, args) =>
                        {
                            vh.View.HandleClick(this);
                        };

                        vh.View.Touch += (sender, args) =>
                        {
                            vh.View.HandleTouch(this, args.Event);
                            // Leaving the touch unhandled lets the view still raise Click and
                            // LongClick.
                            args.Handled = false;
                        };

                        if (ConfigManager.Current.AutoMove)
                        {
                            vh.View.LongClick += (sender, args) =>
                            {
                                vh.View.HandleLongClick(this);
                                // Marking the long press handled stops a Click, and so a commit,
                                // from following it.
                                args.Handled = true;
                            };
                        }
                    }

                    vh.View.Position = position;
                    // Assigning Value refreshes the selection state and redraws the item.
                    vh.View.Value = _data[position];
                }
            }

            public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                // Every holder gets a FloatCandiItemView, so the holder's View property is always
                // set.
                return new FloatCandiViewHolder(new FloatCandiItemView(parent.Context, _inputService));
            }

            /// <summary>
            /// A null list counts as zero items.
            /// </summary>
            public override int ItemCount => _data != null ? _data.Count : 0;
        }

        public class FloatCandiViewHolder : RecyclerView.ViewHolder
        {
            public FloatCandiItemView View { get; set; }

            public FloatCandiViewHolder(View itemView) : base(itemView)
            {
                // View stays null for any other view type.
                if (itemView is FloatCandiItemView view)
                {
                    View = view;
                }
            }
        }

        /// <summary>
        /// Gives every item the same margins from the first loaded keyboard, converted with Dpi2Px.
        /// </summary>
        public class FloatCandiDecoration : RecyclerView.ItemDecoration
        {
            public override void GetItemOffsets(Rect outRect, View view, RecyclerView parent, RecyclerView.State state)
            {
                base.GetItemOffsets(outRect, view, parent, state);

                var customKeyboard = KeyboardLoader.Keyboards[0];

                var marginLeft = customKeyboard.ItemMarginLeft;
                var marginRight = customKeyboard.ItemMarginRight;
                var marginTop = customKeyboard.ItemMarginTop;
                var marginBottom = customKeyboard.ItemMarginBottom;

                outRect.Left = (int)marginLeft.Dpi2Px();
                outRect.Right = (int)marginRight.Dpi2Px();
                outRect.Top = (int)marginTop.Dpi2Px();
                outRect.Bottom = (int)marginBottom.Dpi2Px();
            }
        }

        private Context _context;
        private RecyclerView _candiView;
        private FloatCandiCodeView _codeView;
        private FloatCandiAdapater _adapater;
        private LinearLayoutManager _layoutManager;
        private LinearLayout _host;
        private InputService _inputService;
        /// <summary>
        /// Set by CheckIsNightMode and passed to SetBackGround when the host is built.
        /// </summary>
        private bool _nightMode;



        public const string TAG = "VelmeRix";

        /// <summary>
        /// Sets up a transparent popup that does not take input-method focus and whose size follows
        /// its content. Disabling clipping lets the window extend past the screen edges.
        /// </summary>
        public FloatCandiView(Context context, InputService service) : base(context)
        {
            _context = context;
            _inputService = service;


            SetBackgroundDrawable(new ColorDrawable(Android.Graphics.Color.Transparent));

            ClippingEnabled = false;
            InputMethodMode = Android.Widget.InputMethod.NotNeeded;
            WindowLayoutType = Android.Views.WindowManagerTypes.ApplicationAttachedDialog;
            Width = Android.Views.ViewGroup.LayoutParams.WrapContent;
            Height = Android.Views.ViewGroup.LayoutParams.WrapContent;

            // Must run before ContentView is assigned, because it creates _host.
            CreateHostView(context, service);

            ContentView = _host;



        }

        /// <summary>
        /// Only acts when AutoNightMode is on. With two NightTime entries, night mode starts in the
        /// first three minutes of the first hour and ends in the first three minutes of the second.
        /// For ["22","7"], 22:01 turns it on, 07:02 turns it off, and 23:30 keeps the current
        /// _nightMode, which is false on a new instance. Otherwise the system UI mode decides.
        /// </summary>
        public void CheckIsNightMode()
        {
            if (ConfigManager.Current.AutoNightMode)
            {
                if (ConfigManager.Current.NightTime.Length == 2)
                {
                    var hour = DateTime.Now.Hour;
                    var minute = DateTime.Now.Minute;

                    if (hour == ConfigManager.Current.NightTime[0].ToInt32() && minute < 3)
                    {
                        _nightMode = true;
                        ConfigManager.Current.IsNightMode = _nightMode;
                    }
                    else if (hour == ConfigManager.Current.NightTime[1].ToInt32() && minute < 3)
                    {
                        _nightMode = false;
                        ConfigManager.Current.IsNightMode = _nightMode;
                    }
                }
                else
                {
                    var uiModeManager = _context.GetSystemService(Context.UiModeService) as Android.App.UiModeManager;
                    _nightMode = uiModeManager?.NightMode == Android.App.UiNightMode.Yes;
                    ConfigManager.Current.IsNightMode = _nightMode;
                }
            }

        }

        /// <summary>
        /// Disposes the old host and list before CreateHostView replaces both fields, then rebuilds
        /// them from the current settings and keyboard.
        /// </summary>
        public void ReloadFloatView()
        {
            if (_host != null)
            {
                _host.Dispose();
                _host = null;
            }

            if(_candiView != null)
            {
                _candiView.Dispose();
                _candiView = null;
            }



            CreateHostView(_context, _inputService);
            ContentView = _host;
        }

        #region HostView

        /// <summary>
        /// Refreshes night mode first so SetBackGround gets the current value. FloatCodeType 0
        /// places the code view beside the candidates; any other value stacks it above them.
        /// FloatCandiDirection 0 lays the candidate list out horizontally. The code view starts
        /// hidden, and the adapter starts empty.
        /// </summary>
        public View CreateHostView(Context context, InputService service)
        {
            CheckIsNightMode();

            _host = new LinearLayout(context);
            _host.SetBackgroundColor(Android.Graphics.Color.Transparent);

            var customKeyboard = KeyboardLoader.Keyboards[0];

            _host.SetClipChildren(false);
            _host.Orientation = ConfigManager.Current.FloatCodeType == 0 ? Android.Widget.Orientation.Horizontal : Android.Widget.Orientation.Vertical;

            _codeView = new FloatCandiCodeView(context);
            _codeView.Text = "";
            _codeView.Visibility = ViewStates.Gone;
            _host.AddView(_codeView);

            _candiView = new RecyclerView(context);
            _layoutManager = new LinearLayoutManager(context);
            _adapater = new FloatCandiAdapater([], service);
            _layoutManager.Orientation = ConfigManager.Current.FloatCandiDirection == 0 ? LinearLayoutManager.Horizontal : LinearLayoutManager.Vertical;
            _candiView.SetAdapter(_adapater);
            _candiView.SetLayoutManager(_layoutManager);
            _candiView.AddItemDecoration(new FloatCandiDecoration());

            var candiLayoutParams = new Android.Views.ViewGroup.MarginLayoutParams(Android.Views.ViewGroup.LayoutParams.WrapContent, Android.Views.ViewGroup.LayoutParams.WrapContent);

            // With elevation, FloatShadowMargin is added on all four sides so the shadow fits
            // inside the transparent host, and the X and Y offsets are added to the left and top.
            // For example, a shadow margin of 8 with an X offset of 4 gives a left margin of 12
            // and right and bottom margins of 8.
            if (customKeyboard.FloatCandiElevation > 0)
            {
                _candiView.SetLayerType(LayerType.Hardware, null);
                candiLayoutParams.SetMargins(
                    customKeyboard.FloatShadowMargin + customKeyboard.FloatCandiXOffset,
                    customKeyboard.FloatShadowMargin + customKeyboard.FloatCandiYOffset,
                    customKeyboard.FloatShadowMargin,
                    customKeyboard.FloatShadowMargin);
                _candiView.Elevation = customKeyboard.FloatCandiElevation;
            }
            else
            {
                candiLayoutParams.SetMargins(
                    customKeyboard.FloatCandiXOffset,
                    customKeyboard.FloatCandiYOffset, 0, 0);
            }

            _candiView.LayoutParameters = candiLayoutParams;


            _host.AddView(_candiView);

            if (customKeyboard.FloatCandiMinWidth > 0)
            {
                _candiView.SetMinimumWidth(customKeyboard.FloatCandiMinWidth);
            }

            if (customKeyboard.FloatCandiMinHeight > 0)
            {
                _candiView.SetMinimumHeight(customKeyboard.FloatCandiMinHeight);
            }

            if (customKeyboard.FloatCodeMinWidth > 0)
            {
                _codeView.SetMinWidth(customKeyboard.FloatCodeMinWidth);
            }

            if (customKeyboard.FloatCodeMinHeight > 0)
            {
                _codeView.SetMinHeight(customKeyboard.FloatCodeMinHeight);
            }

            SetBackGround(customKeyboard, _nightMode);


            return _host;
        }

        #endregion

        /// <summary>
        /// The window SetPos shows the popup against. While it is null, a hidden popup is not
        /// shown.
        /// </summary>
        public View ParentView { get; set; }

        /// <summary>
        /// Position source used when no cursor anchor has been accepted. It is cleared if its
        /// screen location cannot be read.
        /// </summary>
        public View LocationView { get; set; }

        #region Buffer

        /// <summary>
        /// Only runs when EmbedMode is 0. A null or empty buffer hides the code view.
        /// </summary>
        public void ShowBuffer(string buffer)
        {
            if (ConfigManager.Current.EmbedMode != 0) return;
            if (!string.IsNullOrEmpty(buffer))
            {
                _codeView.Visibility = ViewStates.Visible;
                _codeView.Text = buffer;
            }
            else
            {
                _codeView.Visibility = ViewStates.Gone;
                _codeView.Text = buffer;
            }

        }

        #endregion

        #region Showfloat

        /// <summary>
        /// Shows the popup or dismisses it. forceShow becomes true when the current text starts
        /// with a ForceShow prefix and is longer than it; for example, prefix "z" forces "zh" but
        /// not "z". A single MaBiaoItem whose Code contains "$!" cancels that. The popup also needs
        /// FloatShowCandiWin, OminiMode or forceShow.
        /// </summary>
        public void ShowCandiList(bool forceReturn = false, bool forceShow = false)
        {
            int validCount;

            if (!forceShow)
            {
                foreach (var prefix in ConfigManager.Current.ForceShow)
                {
                    if (ImeEngine.Current.CurrentText.StartsWith(prefix) && ImeEngine.Current.CurrentText != prefix)
                    {
                        forceShow = true;
                        break;
                    }
                }

                if (ImeEngine.Current.CandiList?.Count == 1
                    && ImeEngine.Current.CandiList[0] is MaBiaoItem item
                    && item.Code != null && item.Code.Contains("$!"))
                {
                    forceShow = false;
                }
            }

            if (!ConfigManager.Current.FloatShowCandiWin && !ImeEngine.Current.OminiMode && !forceShow)
            {
                Dismiss();
                return;
            }

            // Counts MaBiaoItem entries, skipping DualMbItem, that have a code without "$!". Each
            // ShowCandiType digit that matches the current state raises the count above the
            // threshold. For example, with FloatCandiCount 2 and one valid item, the popup is
            // dismissed unless it is forced or a type matches, which makes the count 3.
            validCount = 0;

            if (ImeEngine.Current.CandiList != null)
            {
                foreach (var item in ImeEngine.Current.CandiList)
                {
                    if (item is DualMbItem)
                    {
                        continue;
                    }
                    else if (item is MaBiaoItem maBiaoItem)
                    {
                        if (maBiaoItem.Code != null && !maBiaoItem.Code.Contains("$!"))
                        {
                            validCount += 1;
                        }
                    }
                }

                if (ConfigManager.Current.ShowCandiType.Contains("1")
                    || (ConfigManager.Current.ShowCandiType.Contains("2") && ImeEngine.Current.EmptyMode)
                    || (ConfigManager.Current.ShowCandiType.Contains("3") && ImeEngine.Current.CurrentIemMode == ImeMode.Leader)
                    || (ConfigManager.Current.ShowCandiType.Contains("4") && ImeEngine.Current.OminiMode)
                    || (ConfigManager.Current.ShowCandiType.Contains("5") && ImeEngine.Current.CandiList.Any(item => item is AssocMbItem))
                    || (ConfigManager.Current.ShowCandiType.Contains("6") && ImeEngine.Current.CandiList.Any(item => item is DualMbItem)))
                {
                    validCount = ConfigManager.Current.FloatCandiCount + 1;
                }
            }


            if (validCount < ConfigManager.Current.FloatCandiCount && !forceShow)
            {
                Dismiss();
                return;
            }

            // A null or empty engine list becomes an empty list.
            _adapater.SetData(ImeEngine.Current.CandiList?.Count > 0 ? ImeEngine.Current.CandiList : []);
            // Attaches the adapter again, which HideCandi and Clean detach.
            _candiView.SetAdapter(_adapater);

            // Runs only when no cursor anchor has been accepted since the last Clean. If reading
            // the location throws, the position is (0,0) plus the keyboard's default offsets.
            if (!positionUpdated && LocationView != null)
            {
                var location = new int[2];

                try
                {
                    LocationView.GetLocationOnScreen(location);
                }
                catch (Exception)
                {
                    LocationView = null;
                }

                _preX = location[0];
                _preY = location[1];

                var keyboard = KeyboardLoader.Keyboards[0];
                _preX += keyboard.FloatDefaultXOffset;
                _preY += keyboard.FloatDefaultYOffset;
            }



            SetPos(_preX, _preY);

        }

        /// <summary>
        /// Last base position, from the cursor anchor or LocationView. Later ShowCandiList calls
        /// reuse it.
        /// </summary>
        int _preX;
        int _preY;
        /// <summary>
        /// Bottom limit for the popup, set only by UpdateCursorAnchor; it is 0 until then.
        /// </summary>
        int _maxY;

        /// <summary>
        /// True once a cursor anchor has been accepted. Clean resets it so the next ShowCandiList
        /// reads LocationView again.
        /// </summary>
        bool positionUpdated;

        private float[] _anchor = new float[4];

        /// <summary>
        /// Does nothing when the candidate list is null or empty. Otherwise it measures the host at
        /// its natural size, then moves it above the base point if it would go past _maxY. It also
        /// pulls the popup left if it would pass the screen width, and lays the list out vertically
        /// when it is wider than FloatMaxWidth. FloatXOffset and FloatYOffset are added when the
        /// popup is finally shown or moved.
        /// </summary>
        private void SetPos(int x, int y)
        {
            try
            {
                if (ImeEngine.Current.CandiList == null || ImeEngine.Current.CandiList.Count == 0)
                    return;

                _host.Orientation = ConfigManager.Current.FloatCodeType == 0 ? Android.Widget.Orientation.Horizontal : Android.Widget.Orientation.Vertical;

                // Restores the horizontal layout if an earlier call switched to vertical because
                // of FloatMaxWidth.
                if (ConfigManager.Current.FloatCandiDirection == 0 && _layoutManager.Orientation == LinearLayoutManager.Vertical)
                {
                    _layoutManager.Orientation = LinearLayoutManager.Horizontal;
                    _candiView.SetLayoutManager(_layoutManager);
                }

                var widthMeasureSpec = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
                var heightMeasureSpec = View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);

                _host.Measure(widthMeasureSpec, heightMeasureSpec);

                var tempX = x;
                var customKeyboard = KeyboardLoader.Keyboards[0];

                // For example, y 1500, height 200, check offset 20 and shadow 8 give 1736. With
                // _maxY 1600 the popup moves up by its height and shadow margin, plus the two Y
                // offsets.
                if (y + _host.MeasuredHeight + customKeyboard.FloatCheckYOffset + (customKeyboard.FloatShadowMargin * 2) > _maxY)
                {
                    if (ConfigManager.Current.FloatCandiDirection == 1)
                    {
                        y = (y + ConfigManager.Current.FloatYOffset + ConfigManager.Current.FloatYOffset2) - customKeyboard.FloatShadowMargin - _host.MeasuredHeight;
                    }
                    else
                    {
                        y = (y + ConfigManager.Current.FloatYOffset + ConfigManager.Current.FloatYOffset2) - customKeyboard.FloatShadowMargin - _host.MeasuredHeight;
                    }
                }

                // 避免候选框出现在屏外
                if (x + ConfigManager.Current.FloatXOffset + customKeyboard.FloatCheckXOffset + (customKeyboard.FloatShadowMargin * 2) + _host.MeasuredWidth > _context.Resources?.DisplayMetrics?.WidthPixels)
                {
                    // With screen width 1080, measured width 400 and shadow 8, x plus FloatXOffset
                    // becomes 672, so the right edge ends 8 pixels inside the screen.
                    x = _context.Resources.DisplayMetrics.WidthPixels - customKeyboard.FloatShadowMargin - _host.MeasuredWidth - ConfigManager.Current.FloatXOffset;
                }

                // The host is measured again after the layout switch, and x returns to its value
                // before clamping because the vertical list is narrower. The bottom check is
                // repeated with the new height.
                if ((customKeyboard.FloatShadowMargin * 2) + _host.MeasuredWidth > ConfigManager.Current.FloatMaxWidth)
                {
                    _layoutManager.Orientation = LinearLayoutManager.Vertical;
                    _candiView.SetLayoutManager(_layoutManager);
                    _host.Measure(widthMeasureSpec, heightMeasureSpec);
                    x = tempX;
                    if (y + _host.MeasuredHeight + customKeyboard.FloatCheckYOffset + (customKeyboard.FloatShadowMargin * 2) > _maxY)
                    {
                        y = (y + ConfigManager.Current.FloatYOffset + ConfigManager.Current.FloatYOffset2) - customKeyboard.FloatShadowMargin - _host.MeasuredHeight;
                    }
                }

                if (IsShowing)
                {
                    // Passing -1 for width and height keeps the popup's current size while it
                    // moves.
                    Update(x + ConfigManager.Current.FloatXOffset, y + ConfigManager.Current.FloatYOffset, -1, -1);
                }
                else
                {
                    if (ParentView != null)
                    {
                        ShowAtLocation(ParentView, Android.Views.GravityFlags.Start | Android.Views.GravityFlags.Top, x + ConfigManager.Current.FloatXOffset, y + ConfigManager.Current.FloatYOffset);
                    }

                }


            }
            catch (Exception e)
            {
                // A failure is only logged, and the popup stays as it was.
                ConfigManager.Logger?.Log("显示floatcandi异常", e);
            }
        }

        #endregion

        private void UpdatePosition()
        {
            // Element 0 becomes x and element 3 becomes y. Unlike the LocationView path, no
            // default offsets are added.
            // 注意：cursorAnchorInfo上报的是光标起点的位置，和我们所期望的不太一致。
            // 这里使用光标区域的左上角坐标(floatX， floatY)。
            float floatX = _anchor[0];
            float floatY = _anchor[3];

            // 将悬浮窗置于该位置
            _preX = (int)floatX;
            _preY = (int)floatY;
            // Only updates the stored base position; the popup moves on the next ShowCandiList.
            // The casts truncate, so 120.7 becomes 120.
            Android.Util.Log.Error(TAG, $"app上报的位置:({floatX}, {floatY})");
        }

        /// <summary>
        /// Takes the anchor only when floating candidates are enabled for the current keyboard type
        /// (FloatCondi for on-screen, HardwareFloat for hardware) and FloatCandiFollow is on. The
        /// array is kept by reference. Any other call stores nothing and only writes a log entry.
        /// </summary>
        public void UpdateCursorAnchor(float[] anchor, int maxY)
        {

            if ((ConfigManager.Current.FloatCondi && !_inputService.IsHardwareKeyboard)
                           || ((_inputService.IsHardwareKeyboard && ConfigManager.Current.HardwareFloat)))
            {
                if (ConfigManager.Current.FloatCandiFollow)
                {
                    _anchor = anchor;
                    _maxY = maxY;
                    positionUpdated = true;
                    UpdatePosition();
                    return;
                }
            }

            Android.Util.Log.Error(TAG, "app上报的位置【过滤不处理】");



        }

        #region Btn
        /// <summary>
        /// Empties the list and detaches the adapter but leaves the popup window showing.
        /// ShowCandiList attaches the adapter again.
        /// </summary>
        public void HideCandi()
        {
            _adapater.SetData([]);
            _candiView.SetAdapter(null);
        }

        /// <summary>
        /// With a hardware keyboard, one empty FirstLoad item is kept and the adapter stays
        /// attached; otherwise the list is emptied and detached. Either way the code view is
        /// cleared and the next position comes from LocationView.
        /// </summary>
        public void Clean(bool isHardwareKeyboard, bool hardwareFloat)
        {
            if (isHardwareKeyboard)
            {
                _adapater.SetData([new MaBiaoItem()
                {
                    Code = "",
                    Chinese = "",
                    Index = 0,
                    Type = CandidateItemType.FirstLoad
                }]);
            }
            else
            {
                _adapater.SetData([]);
                _candiView.SetAdapter(null);
            }

            _codeView.Text = "";
            _codeView.Visibility = ViewStates.Gone;
            positionUpdated = false;
        }

        #endregion

        #region Theme

        /// <summary>
        /// Applies the given flag to the background only; _nightMode and the stored setting stay as
        /// they are.
        /// </summary>
        public void ChangeNightMode(bool isNightMode)
        {
            var customKeyboard = KeyboardLoader.Keyboards[0];
            SetBackGround(customKeyboard, isNightMode);
        }

        #endregion
    }
}
