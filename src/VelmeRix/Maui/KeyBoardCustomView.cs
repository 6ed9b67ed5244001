using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using VelmeRix.Core.Management;
using VelmeRix.Maui.Common;
using Context = Android.Content.Context;
using IAttributeSet = Android.Util.IAttributeSet;

namespace VelmeRix.Maui;

/// <summary>
/// The soft keyboard with its candidate bar, inflated from keyboard_view as Resource.Id.keyboard.
/// It draws KeyboardLoader.Keyboards[KeyboardIndex] and turns touches into calls on the InputService.
/// Key codes are character codes (code=q is 113, 32 space, 8 backspace, 10 enter) with these
/// negative ones: -1 shift, -2 lead key (the table is leadkey=), -4 function key (togglefn= script,
/// toggle=N switches to keyboard N counted from 1), -10 a key that does nothing.
/// </summary>
class KeyBoardCustomView : BaseCandiView
{
    private const int KEYCODE_SHIFT = -1;
    private const int KEYCODE_LEAD = -2;
    private const int KEYCODE_FUNCTION = -4;
    private const int KEYCODE_DELETE = 8;
    private const int KEYCODE_ENTER = 10;
    private const int KEYCODE_SPACE = 32;
    /// <summary>
    /// Message ids on this view's own handler; they only tell the two timers apart.
    /// </summary>
    private const int MSG_REPEAT = 3001;
    private const int MSG_LONG_PRESS = 3002;
    /// <summary>
    /// Milliseconds between repeats once a repeat key has been held for the long-press delay.
    /// </summary>
    private const int REPEAT_INTERVAL = 50;
    private const int DEFAULT_LONG_PRESS_TIME = 400;
    private const int DEFAULT_VIBRATE_TIME = 20;

    private readonly Paint _keyPaint = new Paint(PaintFlags.AntiAlias);
    private readonly Paint _textPaint = new Paint(PaintFlags.AntiAlias);
    /// <summary>Keys held down, by pointer id.</summary>
    private readonly Dictionary<int, CustomKey> _downKeys = [];
    /// <summary>Candidate hit areas of the last draw, by position in ImeEngine.CandiList.</summary>
    private readonly List<RectF> _candiRects = [];
    private RectF _prevPageRect, _nextPageRect;
    private Handler _handler;
    /// <summary>The key the repeat and long-press timers run for, and whether they already acted.</summary>
    private CustomKey _timerKey;
    private bool _timerActed;
    /// <summary>Candidate index pressed (-1 none, -2 previous page, -3 next page).</summary>
    private int _candiDownIndex = -1;
    private bool _showCandi;
    private bool _shift, _caps;
    private CustomKey _previewKey;

    public KeyBoardCustomView(Context context, IAttributeSet attrs) : base(context, attrs)
    {
    }

    protected KeyBoardCustomView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
    {
    }

    /// <summary>
    /// Position in KeyboardLoader.Keyboards of the keyboard shown.
    /// </summary>
    public int KeyboardIndex { get; private set; }

    public bool IsNightMode { get; private set; }

    private InputService Service => Context as InputService;

    /// <summary>The keyboard letters return to: the English one in English mode, else the first.</summary>
    private int MainIndex => IsEngMode ? KeyboardLoader.KeyboardTypes[1] : 0;

    /// <summary>Letters are typed in upper case: shift once, or caps lock on an English keyboard.</summary>
    private bool Upper => _shift || (_caps && Keyboard.IsEngMode);

    /// <summary>The candidate bar is the status window, or the top candiheight of a keyboard without one.</summary>
    private float BarHeight => Keyboard.HasStatusWin ? Keyboard.StatusHeight : Keyboard.CandiHeight;

    /// <summary>Without a status window the keys sit below the candidate bar, unless [ime] candiwin=0 hides it.</summary>
    private float KeysTop => Keyboard.HasStatusWin || !ConfigManager.Current.ShowCandiWin ? 0 : Keyboard.CandiHeight;

    /// <summary>[ime] statuswin=0 hides the status window: its keys and the candidates shown over them.</summary>
    private bool StatusHidden => Keyboard.HasStatusWin && !ConfigManager.Current.ShowStatusWin;

    /// <summary>
    /// A null candidate list counts as empty, because a null compared with 0 is false.
    /// </summary>
    private bool CandiShown => _showCandi && ConfigManager.Current.ShowCandiWin && !StatusHidden && ImeEngine.Current.CandiList?.Count > 0;

    public void InitKeyboard(int index)
    {
        KeyboardIndex = index;
        Keyboard = KeyboardLoader.Keyboards[index];
    }

    public bool ReadIsNightMode()
    {
        return ConfigManager.Current.IsNightMode;
    }

    public void CheckIsNightMode()
    {
        IsNightMode = ReadIsNightMode();
    }

    public override void CleanCandiRegion(bool force = true, bool drawCandi = false)
    {
        // force is not used. The candidates stay hidden unless drawCandi is true.
        _showCandi = drawCandi;
        Invalidate();
    }

    public override void ShowCandiList(bool forceReturn = false)
    {
        _showCandi = true;
        Invalidate();
    }

    /// <param name="index">-1 keeps the current keyboard</param>
    public override void ToggleKeyBoard(int index, bool force = false)
    {
        if (index >= 0)
        {
            InitKeyboard(index);
        }
        // A keyboard marked eng=1 starts English mode; the first keyboard ends it.
        if (Keyboard.IsEngMode)
        {
            IsEngMode = true;
        }
        else if (KeyboardIndex == 0)
        {
            IsEngMode = false;
        }
        // Every switch resets shift to the keyboard's upper=1, so a one-shot shift does not carry
        // over. Caps is cleared only where the keyboard asks for it.
        _shift = Keyboard.IsUpperMode;
        if (Keyboard.ResetEnFisrtBig)
        {
            _caps = false;
        }
        Invalidate();
    }

    public override void ShowClipboard()
    {
    }

    public override void ResetToDefaultState()
    {
        // Timers are cancelled before the held keys are dropped, so no repeat or long press fires
        // afterwards. Caps lock is kept.
        _handler?.RemoveMessages(MSG_REPEAT);
        _handler?.RemoveMessages(MSG_LONG_PRESS);
        foreach (var key in _downKeys.Values)
        {
            key.IsKeyDown = false;
        }
        _downKeys.Clear();
        _candiDownIndex = -1;
        _previewKey = null;
        _shift = false;
        Invalidate();
    }

    public void ReloadKeyBoard()
    {
        ReloadKeyBoard(true);
    }

    public override void ReloadKeyBoard(bool force)
    {
        KeyboardLoader.LoadKeyboards(Context, ConfigManager.ActiveSkinName, force);
        CheckIsNightMode();
        // When the reloaded set has fewer keyboards, this falls back to the first one.
        ToggleKeyBoard(KeyboardIndex < KeyboardLoader.Keyboards.Count ? KeyboardIndex : 0);
    }

    public override void ReloadKeyBoard(int index)
    {
        KeyboardLoader.LoadKeyboards(Context, ConfigManager.ActiveSkinName, true);
        CheckIsNightMode();
        ToggleKeyBoard(index);
    }

    public override void ChangeNightMode()
    {
        IsNightMode = !IsNightMode;
        Invalidate();
    }

    #region 绘制

    protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
    {
        if (Keyboard == null)
        {
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
            return;
        }
        // The height includes KeysTop so the candidate bar above the keys gets space.
        SetMeasuredDimension(ResolveSize((int)Keyboard.Width, widthMeasureSpec), ResolveSize((int)(Keyboard.Height + KeysTop), heightMeasureSpec));
    }

    protected override void OnDraw(Canvas canvas)
    {
        base.OnDraw(canvas);
        if (Keyboard == null)
        {
            return;
        }
        // Colour and bitmap pairs are indexed 0 for day and 1 for night.
        var night = IsNightMode ? 1 : 0;
        if (Keyboard.DefaultBackColor != null)
        {
            _keyPaint.SetStyle(Paint.Style.Fill);
            _keyPaint.Color = Keyboard.DefaultBackColor[night];
            canvas.DrawRect(new RectF(0, 0, Keyboard.Width, Keyboard.Height + KeysTop), _keyPaint);
        }
        var candiShown = CandiShown;
        foreach (var key in Keyboard.Keys)
        {
            // 候选出现时状态栏按键让位于候选
            if ((candiShown || StatusHidden) && IsStatusKey(key))
            {
                continue;
            }
            DrawKey(canvas, key, night);
        }
        // Hit areas are rebuilt on every draw, and PressAt tests against the last one.
        _candiRects.Clear();
        _prevPageRect = _nextPageRect = null;
        if (candiShown)
        {
            DrawCandidates(canvas, night);
        }
        if (_previewKey != null && ConfigManager.Current.EnablePreview)
        {
            DrawPreview(canvas, _previewKey, night);
        }
    }

    private void DrawKey(Canvas canvas, CustomKey key, int night)
    {
        var rect = KeyRect(key);
        var down = key.IsKeyDown;
        // The pressed image is used only if it has a bitmap for the current mode; otherwise the
        // normal image is drawn.
        var image = down && key.BtnClickImage?[night] != null ? key.BtnClickImage : key.BtnBackImage;
        if (image?[night] != null)
        {
            canvas.DrawBitmap(image[night], null, rect, _keyPaint);
        }
        else
        {
            var back = down && key.BtnClickColor != null ? key.BtnClickColor : key.BackColor;
            if (back != null)
            {
                _keyPaint.SetStyle(Paint.Style.Fill);
                _keyPaint.Color = back[night];
                canvas.DrawRoundRect(rect, key.Radius, key.Radius, _keyPaint);
            }
        }
        if (key.BorderColor != null)
        {
            // 按下时用键盘的边框宽度
            _keyPaint.SetStyle(Paint.Style.Stroke);
            _keyPaint.StrokeWidth = down ? Keyboard.BorderWidth : 1;
            _keyPaint.Color = key.BorderColor[night];
            canvas.DrawRoundRect(rect, key.Radius, key.Radius, _keyPaint);
        }

        var icon = down && key.ClickIcon != null ? key.ClickIcon : key.Icon;
        if (icon?[night] != null)
        {
            var bitmap = icon[night];
            var left = rect.CenterX() - bitmap.Width / 2f + key.IconXOffset;
            var top = rect.CenterY() - bitmap.Height / 2f + key.IconYOffset;
            canvas.DrawBitmap(bitmap, null, new RectF(left, top, left + bitmap.Width, top + bitmap.Height), _keyPaint);
        }
        else if (ConfigManager.Current.HideLabel != 1)
        {
            var label = KeyLabel(key);
            if (!string.IsNullOrEmpty(label))
            {
                var color = down && key.TextClickColor != null ? key.TextClickColor : key.Color;
                _textPaint.Color = color?[night] ?? Color.Black;
                _textPaint.TextSize = key.TextSize;
                _textPaint.TextAlign = Paint.Align.Center;
                canvas.DrawText(label, rect.CenterX() + key.TextXOffset, Baseline(rect.CenterY(), _textPaint) + key.TextYOffset, _textPaint);
            }
        }

        var smallIcon = down && key.SmallClickIcon != null ? key.SmallClickIcon : key.SmallIcon;
        if (smallIcon?[night] != null)
        {
            var bitmap = smallIcon[night];
            var left = rect.Right - bitmap.Width + key.SmallIconXOffset;
            var top = rect.Top + key.SmallIconYOffset;
            canvas.DrawBitmap(bitmap, null, new RectF(left, top, left + bitmap.Width, top + bitmap.Height), _keyPaint);
        }
        else if (key.ShowSmall && !string.IsNullOrEmpty(key.SmallLabel) && ConfigManager.Current.HideSmallLabel != 1)
        {
            _textPaint.Color = key.SmallTextColor?[night] ?? Color.Black;
            _textPaint.TextSize = key.SmallTextSize;
            _textPaint.TextAlign = Paint.Align.Right;
            canvas.DrawText(key.SmallLabel, rect.Right - key.SmallTextSize / 2 + key.SmallXOffset1, rect.Top + key.SmallTextSize + key.SmallYOffset1, _textPaint);
        }
    }

    /// <summary>
    /// Candidates of the current page from the left of the bar, as many as fit; the page arrows
    /// sit at its right end.
    /// </summary>
    private void DrawCandidates(Canvas canvas, int night)
    {
        var list = ImeEngine.Current.CandiList;
        var barHeight = BarHeight;
        var hasPrev = ImeEngine.Current.CurrentPage > 0;
        var hasNext = ImeEngine.Current.HasNextPage;
        // One square of bar height is kept per page arrow: width 1080 and bar 120 with both arrows
        // leave 840 for candidates.
        var right = Keyboard.Width - ((hasPrev ? 1 : 0) + (hasNext ? 1 : 0)) * barHeight;
        _textPaint.TextSize = ConfigManager.Current.CandiTextSize > 0 ? ConfigManager.Current.CandiTextSize : barHeight / 2;
        _textPaint.TextAlign = Paint.Align.Left;
        var baseline = Baseline(barHeight / 2, _textPaint);
        var x = Keyboard.CandiXOffset;
        for (var i = 0; i < list.Count; i++)
        {
            var item = list[i];
            var text = CandiText(item);
            var width = _textPaint.MeasureText(text);
            // The first candidate is always drawn, even when too wide. Drawing stops at the first
            // later candidate that does not fit.
            if (i > 0 && x + width > right)
            {
                break;
            }
            // Colour priority: selection colour for the first candidate, then the associate or
            // dual colour, then the candidate colour, then the default.
            var colors = (i == 0 ? Keyboard.CandiSelColor : null)
                ?? (item is AssocMbItem ? Keyboard.CandiAssocColor : item is DualMbItem ? Keyboard.CandiDualColor : null)
                ?? Keyboard.CandiColor ?? Keyboard.DefaultColor;
            _textPaint.Color = colors?[night] ?? Color.Black;
            canvas.DrawText(text, x, baseline, _textPaint);
            // Hit areas reach half the spacing on each side, so a tap in a gap still hits. Entry i
            // of _candiRects is candidate i, because drawing starts at 0 with no skips.
            _candiRects.Add(new RectF(x - Keyboard.CandiSpilt / 2, 0, x + width + Keyboard.CandiSpilt / 2, barHeight));
            x += width + Keyboard.CandiSpilt;
        }

        _textPaint.Color = Keyboard.CandiColor?[night] ?? Keyboard.DefaultColor?[night] ?? Color.Black;
        _textPaint.TextAlign = Paint.Align.Center;
        if (hasPrev)
        {
            _prevPageRect = new RectF(right, 0, right + barHeight, barHeight);
            canvas.DrawText("‹", _prevPageRect.CenterX(), baseline, _textPaint);
            right += barHeight;
        }
        if (hasNext)
        {
            _nextPageRect = new RectF(right, 0, right + barHeight, barHeight);
            canvas.DrawText("›", _nextPageRect.CenterX(), baseline, _textPaint);
        }
    }

    /// <summary>
    /// The pressed key's label, enlarged above it.
    /// </summary>
    private void DrawPreview(Canvas canvas, CustomKey key, int night)
    {
        var label = KeyLabel(key);
        if (string.IsNullOrEmpty(label))
        {
            return;
        }
        var rect = KeyRect(key);
        // The preview has the key's size and sits directly above it before the offsets are
        // applied.
        var preview = new RectF(rect.Left, rect.Top - rect.Height(), rect.Right, rect.Top);
        preview.Offset(Keyboard.PreviewXOffset, Keyboard.PreviewYOffset);
        if (Keyboard.PreviewBackColor != null)
        {
            _keyPaint.SetStyle(Paint.Style.Fill);
            _keyPaint.Color = Keyboard.PreviewBackColor[night];
            canvas.DrawRoundRect(preview, key.Radius, key.Radius, _keyPaint);
        }
        _textPaint.Color = Keyboard.PreviewColor?[night] ?? Color.Black;
        _textPaint.TextSize = ConfigManager.Current.PreviewTextSize > 0 ? ConfigManager.Current.PreviewTextSize : key.TextSize * 1.5f;
        _textPaint.TextAlign = Paint.Align.Center;
        canvas.DrawText(label, preview.CenterX(), Baseline(preview.CenterY(), _textPaint), _textPaint);
    }

    private static float Baseline(float centerY, Paint paint)
    {
        var metrics = paint.GetFontMetrics();
        // Ascent is negative and descent positive: ascent -40 with descent 10 puts the baseline 15
        // below the centre, which centres the text vertically.
        return centerY - (metrics.Ascent + metrics.Descent) / 2;
    }

    private string CandiText(BaseItem item)
    {
        return item.Chinese.Contains("$cmd") ? ZhiTongCommand.GetCandiContent(Context, item.Chinese) : item.Chinese;
    }

    private RectF KeyRect(CustomKey key)
    {
        // Status keys are placed from the top; the other keys are pushed down by KeysTop.
        var top = key.Y + (IsStatusKey(key) ? 0 : KeysTop);
        return new RectF(key.X, top, key.X + key.Width, top + key.Height);
    }

    private bool IsStatusKey(CustomKey key)
    {
        return Keyboard.HasStatusWin && KeyboardLoader.StatusKeys.Contains(key);
    }

    /// <summary>
    /// The label drawn on a key: a command key's label command, the checked label of an engaged
    /// shift key, the label, or the character of its code; letters follow shift and caps.
    /// </summary>
    private string KeyLabel(CustomKey key)
    {
        if (!string.IsNullOrEmpty(key.LabelCmdStr))
        {
            return ZhiTongCommand.GetCandiContent(Context, key.LabelCmdStr);
        }
        if (key.Code == KEYCODE_SHIFT && (_shift || _caps) && !string.IsNullOrEmpty(key.CheckedLabel))
        {
            return key.CheckedLabel;
        }
        // A key with no label and a code of 0 or less shows nothing.
        var label = key.Label ?? (key.Code > 0 ? KeyText(key, 0) : string.Empty);
        // Only a single letter is upper-cased; longer labels keep their case.
        return Upper && label.Length == 1 && char.IsLetter(label[0]) ? label.ToUpper() : label;
    }

    /// <summary>
    /// The text of the key's n-th code: the character of a code, or the code= entry as written
    /// when it is neither a number nor one character.
    /// </summary>
    private static string KeyText(CustomKey key, int n)
    {
        var code = key.Codes[n];
        // For KEYCODE_DUMMY_UDEF the text comes from PushTexts at the same position.
        return code == (int)LorbenorKeyBoardKeyType.KEYCODE_DUMMY_UDEF ? key.PushTexts[n] : ((char)code).ToString();
    }

    #endregion

    #region 触摸

    public override bool OnTouchEvent(MotionEvent e)
    {
        if (Keyboard == null)
        {
            return false;
        }
        // ActionIndex names the pointer that went down or up in multi-touch events.
        var index = e.ActionIndex;
        var pointerId = e.GetPointerId(index);
        switch (e.ActionMasked)
        {
            case MotionEventActions.Down:
            case MotionEventActions.PointerDown:
                PressAt(pointerId, e.GetX(index), e.GetY(index));
                break;
            case MotionEventActions.Up:
            case MotionEventActions.PointerUp:
                // A candidate is chosen on release, wherever the finger is lifted.
                if (_downKeys.ContainsKey(pointerId))
                {
                    ReleaseKey(pointerId, true);
                }
                else if (_candiDownIndex != -1)
                {
                    TapCandidate(_candiDownIndex);
                }
                break;
            case MotionEventActions.Cancel:
                // Cancel releases everything without acting.
                ResetToDefaultState();
                break;
        }
        // Returning true keeps the rest of the gesture coming to this view.
        return true;
    }

    private void PressAt(int pointerId, float x, float y)
    {
        _candiDownIndex = -1;
        if (CandiShown && y < BarHeight)
        {
            // -1 when no candidate is hit; the page arrows override it.
            _candiDownIndex = _candiRects.FindIndex(rect => rect.Contains(x, y));
            if (_prevPageRect?.Contains(x, y) == true)
            {
                _candiDownIndex = -2;
            }
            else if (_nextPageRect?.Contains(x, y) == true)
            {
                _candiDownIndex = -3;
            }
            // While candidates are shown, a press in the bar never reaches the status keys under
            // it.
            return;
        }
        var key = FindKey(x, y);
        if (key == null)
        {
            return;
        }
        // 新的手指落下时，先完成未松开的按键，除非它允许多点同按
        foreach (var pair in _downKeys.ToList())
        {
            if (!pair.Value.MultiTouch)
            {
                ReleaseKey(pair.Key, true);
            }
        }
        _downKeys[pointerId] = key;
        key.IsKeyDown = true;
        if (ConfigManager.Current.EnablePreview)
        {
            _previewKey = key;
        }
        Feedback(key);
        // RawKeyType 1 sends key down on press and key up on release. Other raw keys send both on
        // tap in OnKey.
        if (key.RawKey != 0 && key.RawKeyType == 1)
        {
            Service.SendKeyDown(key.RawKey);
        }
        _handler ??= new Handler(HandleTimer);
        // Only one key has timers at a time; a new press cancels the previous key's timers.
        _handler.RemoveMessages(MSG_REPEAT);
        _handler.RemoveMessages(MSG_LONG_PRESS);
        _timerKey = key;
        _timerActed = false;
        var delay = ConfigManager.Current.LongPressTime > 0 ? ConfigManager.Current.LongPressTime : DEFAULT_LONG_PRESS_TIME;
        if (key.Repeat)
        {
            // Repeat keys get no long press.
            _handler.SendMessageDelayed(Message.Obtain(_handler, MSG_REPEAT), delay);
        }
        else if (ConfigManager.Current.EnableLongPress)
        {
            _handler.SendMessageDelayed(Message.Obtain(_handler, MSG_LONG_PRESS), delay);
        }
        Invalidate();
    }

    private void ReleaseKey(int pointerId, bool act)
    {
        var key = _downKeys[pointerId];
        _downKeys.Remove(pointerId);
        key.IsKeyDown = false;
        if (_previewKey == key)
        {
            _previewKey = null;
        }
        var acted = false;
        if (_timerKey == key)
        {
            _handler.RemoveMessages(MSG_REPEAT);
            _handler.RemoveMessages(MSG_LONG_PRESS);
            // A key that already repeated or long-pressed is not tapped again on release.
            acted = _timerActed;
            _timerKey = null;
        }
        if (act && !acted)
        {
            OnKey(key);
        }
        if (key.RawKey != 0 && key.RawKeyType == 1)
        {
            Service.SendKeyUp(key.RawKey);
        }
        // Key up is raised even when the key is released without acting.
        Service.RaiseKeyUp(KeyLabel(key));
        Invalidate();
    }

    /// <summary>
    /// Repeat: the held key acts again every 50 ms. Long press: the key's second code, else its
    /// small label, is typed instead of the tap.
    /// </summary>
    private void HandleTimer(Message message)
    {
        var key = _timerKey;
        if (key == null)
        {
            return;
        }
        if (message.What == MSG_REPEAT)
        {
            _timerActed = true;
            OnKey(key);
            _handler.SendMessageDelayed(Message.Obtain(_handler, MSG_REPEAT), REPEAT_INTERVAL);
        }
        else if (message.What == MSG_LONG_PRESS)
        {
            // If neither a second code nor a small label exists, nothing happens here and release
            // taps the key as usual.
            var text = key.Codes?.Count > 1 ? KeyText(key, 1) : key.SmallLabel;
            if (!string.IsNullOrEmpty(text))
            {
                _timerActed = true;
                CommitText(key, text);
            }
        }
    }

    private void TapCandidate(int index)
    {
        _candiDownIndex = -1;
        if (index == -2)
        {
            Service.PrevPage();
        }
        else if (index == -3)
        {
            Service.NextPagce();
        }
        else if (index >= 0 && index < ImeEngine.Current.CandiList?.Count)
        {
            Service.PushScreen(ImeEngine.Current.CandiList, index, true, "", false, false, true);
        }
    }

    private CustomKey FindKey(float x, float y)
    {
        var candiShown = CandiShown;
        foreach (var key in Keyboard.Keys)
        {
            if ((candiShown || StatusHidden) && IsStatusKey(key))
            {
                continue;
            }
            var rect = KeyRect(key);
            // The negative inset grows each area by half its gaps so gaps still hit a key. Where
            // areas overlap, the first key in Keys wins.
            rect.Inset(-key.HGap / 2, -key.VGap / 2);
            if (rect.Contains(x, y))
            {
                return key;
            }
        }
        return null;
    }

    /// <summary>
    /// Sound ([kb] keymusic, the key's music), vibration ([kb] vibrator, vibratortime,
    /// vibratorstrength), and the service's key-down effects (particles, backlight).
    /// </summary>
    private void Feedback(CustomKey key)
    {
        if (ConfigManager.Current.KeyMusic && !string.IsNullOrEmpty(key.Music))
        {
            var volume = ConfigManager.Current.MusicVolume?[0] ?? Keyboard.Volume?[0] ?? 1f;
            Sound.Play(System.IO.Path.Combine(ConfigManager.BASE_PATH, "skins", key.Music), volume);
        }
        if (ConfigManager.Current.Vibrator > 0)
        {
            var time = ConfigManager.Current.VibratorTime > 0 ? ConfigManager.Current.VibratorTime : DEFAULT_VIBRATE_TIME;
            // CreateOneShot accepts amplitudes of 1 to 255 or DefaultAmplitude, so a setting of 0
            // or less uses the default.
            var strength = ConfigManager.Current.VibratorStrength > 0 ? ConfigManager.Current.VibratorStrength : VibrationEffect.DefaultAmplitude;
            (Context.GetSystemService(Context.VibratorService) as Vibrator)?.Vibrate(VibrationEffect.CreateOneShot(time, strength));
        }
        var rect = KeyRect(key);
        Service.RaiseKeyDown(rect.CenterX(), rect.CenterY(), rect, KeyLabel(key), key.Code);
    }

    #endregion

    #region 按键动作

    /// <summary>
    /// What a tapped key does, by its settings.
    /// </summary>
    private void OnKey(CustomKey key)
    {
        var service = Service;
        // Checks run in a set order: command, shift, function or toggle, raw key, lead, special
        // codes, then text. A key matching several takes the first.
        if (key.IsCommand != 0)
        {
            RunCommand(key);
            AutoReturn(key);
            return;
        }
        if (key.Code == KEYCODE_SHIFT)
        {
            Shift(key);
            Invalidate();
            return;
        }
        if (key.Code == KEYCODE_FUNCTION || key.Toggle > 0)
        {
            if (!string.IsNullOrEmpty(key.ToggleFunction))
            {
                var result = service.ExecuteCode(key.ToggleFunction);
                // A script result of "undefined" is not typed.
                if (!string.IsNullOrEmpty(result) && result != "undefined")
                {
                    service.PushString(result);
                }
            }
            if (key.Toggle > 0)
            {
                // 再按一次目标键盘上的同一切换键回到主键盘
                var target = key.Toggle - 1;
                // toggle=3 targets index 2; tapping it again on keyboard 2 goes back to the main
                // keyboard.
                ToggleKeyBoard(target == KeyboardIndex ? MainIndex : target);
            }
            return;
        }
        if (key.RawKey != 0)
        {
            // Type 1 was already sent on press and release.
            if (key.RawKeyType != 1)
            {
                service.SendKeyDown(key.RawKey);
                service.SendKeyUp(key.RawKey);
            }
            return;
        }
        if (key.Lead || key.Code == KEYCODE_LEAD)
        {
            Lead(key);
            return;
        }
        switch (key.Code)
        {
            case KEYCODE_DELETE:
                service.DealBack();
                return;
            case KEYCODE_ENTER:
                service.DealCommit();
                return;
            case KEYCODE_SPACE:
                // With code typed and candidates shown, space commits the first candidate;
                // otherwise it types a space.
                if (!string.IsNullOrEmpty(service.CurrentInputBuffer) && ImeEngine.Current.CandiList?.Count > 0)
                {
                    service.PushScreen(ImeEngine.Current.CandiList, 0, true, "", false, false, true);
                }
                else
                {
                    service.PushString(" ");
                }
                AutoReturn(key);
                return;
        }
        // Other negative codes and 0 do nothing.
        if (key.Code <= 0 && key.Code != (int)LorbenorKeyBoardKeyType.KEYCODE_DUMMY_UDEF)
        {
            return;
        }
        var text = KeyText(key, 0);
        var upper = Upper;
        // my=1 键入编码（引导模式下 leadmy=1 亦然）；英文键盘、大写和其余按键直接上屏
        var codeKey = key.IsMy && !Keyboard.IsEngMode && !upper
            || key.IsLeadMy && ImeEngine.Current.CurrentIemMode == ImeMode.Leader;
        // Text longer than one character is always committed directly, even on a code key.
        if (codeKey && text.Length == 1)
        {
            if (key.Ding)
            {
                service.DingChar(text[0]);
            }
            else
            {
                service.AppendInputBuffer(text[0]);
            }
        }
        else
        {
            CommitText(key, upper ? text.ToUpper() : text);
        }
        // A one-shot shift is used up by any typed key; caps stays.
        _shift = false;
        AutoReturn(key);
        Invalidate();
    }

    private void CommitText(CustomKey key, string text)
    {
        if (key.Ding)
        {
            Service.DingString(text);
        }
        else
        {
            Service.PushString(text);
        }
    }

    /// <summary>
    /// Shift: the first tap shifts one letter (a shift key with toggle= switches to that
    /// keyboard, shifted by its upper=1), the second locks caps, the third releases them (and
    /// switches back through toggle=).
    /// </summary>
    private void Shift(CustomKey key)
    {
        // The order matters: shift is checked before caps, so a second tap moves shift to caps.
        if (_shift)
        {
            _shift = false;
            _caps = true;
        }
        else if (_caps)
        {
            _caps = false;
            if (key.Toggle > 0)
            {
                ToggleKeyBoard(key.Toggle - 1);
            }
        }
        else if (key.Toggle > 0)
        {
            ToggleKeyBoard(key.Toggle - 1);
        }
        else
        {
            _shift = true;
        }
    }

    /// <summary>
    /// A lead key starts the lead table of its leadkey= key code, as the hardware lead keys do.
    /// </summary>
    private void Lead(CustomKey key)
    {
        var engine = ImeEngine.Current;
        if (engine.CurrentIemMode != ImeMode.Leader)
        {
            engine.CurrentIemMode = ImeMode.Leader;
            engine.FirstCharIsLeadKey = true;
            engine.FirstKeyCode = (uint)key.LeadKeyCode;
            // With candidates pending, the lead mark goes through DingChar instead of being
            // appended.
            if (engine.CandiList?.Count > 0)
            {
                Service.DingChar('\'');
            }
            else
            {
                Service.AppendInputBuffer('\'');
            }
        }
        else
        {
            // A second lead key in lead mode types its own character.
            Service.AppendInputBuffer(KeyText(key, 0)[0]);
        }
    }

    /// <summary>
    /// A command key (cmd=1) runs cmdstr through ZhiTongCommand, or cmdstr2 when no code is being
    /// typed and it is set; the output is committed when the command says so, and a follow-up
    /// code is typed.
    /// </summary>
    private void RunCommand(CustomKey key)
    {
        var service = Service;
        // cmdstr2 is used only when no code is typed and it is set.
        var command = string.IsNullOrEmpty(service.CurrentInputBuffer) && !string.IsNullOrEmpty(key.UnMatchCommandStr) ? key.UnMatchCommandStr : key.CommandStr;
        // output starts as the command text, and ProcessCommand may replace it.
        var output = command;
        var (commit, inputCmd, _) = ZhiTongCommand.ProcessCommand(service, command, ref output);
        if (commit && !string.IsNullOrEmpty(output))
        {
            service.PushString(output);
        }
        if (!string.IsNullOrEmpty(inputCmd))
        {
            service.ReplaceBuffer(inputCmd);
        }
    }

    /// <summary>
    /// After typing on another keyboard, return to the main one (returnmain=1, not blockreload,
    /// caps not locked).
    /// </summary>
    private void AutoReturn(CustomKey key)
    {
        // The main-index check avoids switching to the keyboard already shown.
        if (key.AutoReturnMainKeyboard && !key.BlockReload && !_caps && KeyboardIndex != MainIndex)
        {
            ToggleKeyBoard(MainIndex);
        }
    }

    #endregion
}
