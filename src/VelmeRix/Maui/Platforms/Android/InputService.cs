/*
 * Runs an Android input method that picks a keyboard layout for each focused field, shows the
 * keyboard either docked in the normal input window or, when LandspaceFloat is on in landscape, as
 * an overlay view added to the window manager, and turns typed code into committed text. Keys
 * build the code in `buffer`, and ProcessSearch asks ImeEngine.Current for candidates, then
 * decides whether to keep composing, auto-commit, "ding" (commit the previous candidate and
 * restart) or discard the code. PushScreen, AdjustPairSymbol and FixPushScreen commit text, record
 * it in HistoryInput and reset `buffer`. The instance fields `buffer`, `_keyboardIndex`,
 * `_keyboardView`, `_added` and `_prevSymbol` are shared by all these paths. OnInitializeInterface
 * must load config and keyboards before OnStartInput picks `_keyboardIndex`, which
 * OnCreateInputView and AddOrUpdateInputView then use to build the view.
 */
using Android.Annotation;
using Android.Content;
using Android.Graphics;
using Android.Icu.Text;
using Android.InputMethodServices;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Microsoft.Maui.Storage;
using VelmeRix;
using VelmeRix.Maui.Common;
using System.Globalization;

namespace VelmeRix.Maui.Platforms.Android;

/// <summary>
/// Registered as the input method service; the system calls the lifecycle overrides below, while
/// the public methods are called from the keyboard view.
/// </summary>
[global::Android.App.Service(Name = "VelmeRix.Android.InputService")]
public class InputService : InputMethodService
{
    /// <summary>
    /// Layout number picked by OnStartInput from KeyboardLoader.KeyboardTypes and passed to each
    /// new CustomKeyboardView.
    /// </summary>
    private int _keyboardIndex;
    /// <summary>
    /// True while `_keyboardView` is attached directly to the window manager as an overlay; each
    /// add sets it and each RemoveViewImmediate clears it, so AddView is not repeated on an
    /// attached view and removal is not tried on a detached one.
    /// </summary>
    private bool _added;

    public const string TAG = "VelmeRix";
    /// <summary>
    /// Null until OnCreateInputView or AddOrUpdateInputView builds it; methods such as
    /// ProcessSearch call it without a null check and so expect it to exist.
    /// </summary>
    private CustomKeyboardView _keyboardView;
    /// <summary>
    /// The code typed so far, mirrored in the editor as composing text; emptied at each
    /// OnStartInputView and after each commit.
    /// </summary>
    string buffer;

    /// <summary>
    /// Never uses fullscreen extract mode, so the editor stays visible in landscape as well.
    /// </summary>
    public override bool OnEvaluateFullscreenMode()
    {
        return false;
    }


    /// <summary>
    /// Each of the three loading steps has its own try block, so a failure in one is logged or
    /// ignored and the next still runs.
    /// </summary>
    public override void OnInitializeInterface()
    {
        string file = string.Empty;
        try
        {
            // If Init or ReadValue throws, `file` stays empty and the default name below is used.
            IniTools.Init(ConfigManager.CONFIG_FILE_PATH);
            file = IniTools.ReadValue("keyboard", "active");
        }
        catch (Exception e)
        {
        }

        if (string.IsNullOrEmpty(file)) file = "keyboard.ini";

        try
        {
            // A failure is only logged, and start-up continues with whatever ConfigManager.Current
            // already holds.
            ConfigManager.Current.LoadConfig("", true);

        }
        catch (Exception ex)
        {
            Log.Error(TAG, "加载输入法配置失败!" + ex.Message + "\r\n" + ex.StackTrace);
        }

        try
        {
            // If this fails, KeyboardLoader.KeyboardTypes may stay null, which makes OnStartInput
            // return before picking a layout.
            KeyboardLoader.LoadKeyboards(this, file);
        }
        catch (Exception ex)
        {
            Log.Error(TAG, "加载键盘配置失败!" + ex.Message + "\r\n" + ex.StackTrace);
        }

        //上报输入法，便于统计使用量
        if (ConfigManager.Current.ReportUrl.StartsWith("http"))
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    string androidId = string.Empty;
                    // Builds "35" followed by twelve digits, each being the length of one Build
                    // field modulo 10, in the order shown. For example, a Board string of 13
                    // characters contributes "3". The same device therefore always yields the same
                    // 14-character value.
                    androidId = "35" +
        (global::Android.OS.Build.Board.Length % 10) + (global::Android.OS.Build.Brand.Length % 10) + (global::Android.OS.Build.Device.Length % 10) + (global::Android.OS.Build.Display.Length % 10) + (global::Android.OS.Build.Host.Length % 10) + (global::Android.OS.Build.Id.Length % 10) + (global::Android.OS.Build.Manufacturer.Length % 10) + (global::Android.OS.Build.Model.Length % 10) + (global::Android.OS.Build.Product.Length % 10) + (global::Android.OS.Build.Tags.Length % 10) + (global::Android.OS.Build.Type.Length % 10) + (global::Android.OS.Build.User.Length % 10);
                    // The returned task is not awaited, and the response is never read.
                    var client = new HttpClient();
                    // 发送GET请求  
                    client.GetStringAsync(ConfigManager.Current.ReportUrl + "?uuid=" + androidId);
                }
                catch (Exception ex)
                {
                }
            });
        }

        // The base class is initialised only after config and keyboards are loaded.
        base.OnInitializeInterface();
    }


    /// <summary>
    /// Nothing is picked if the keyboards failed to load; otherwise KeyboardTypes must hold at
    /// least seven entries, since slots 0 to 6 are read.
    /// </summary>
    public override void OnStartInput(EditorInfo info, bool restarting)
    {
        base.OnStartInput(info, restarting);
        if (KeyboardLoader.KeyboardTypes == null)
            return;
        // Password, URI and e-mail text fields are told by the variation of a text-class type, whatever
        // flags are set; the other input types are compared for exact equality.
        var variation = (info.InputType & InputTypes.MaskClass) == InputTypes.ClassText ? info.InputType & InputTypes.MaskVariation : InputTypes.Null;
        // Text fields go by variation first: a password variation takes slot 2, URI slot 6, and
        // e-mail slot 5. Other fields are matched on the whole InputType value, so any added flag
        // makes them miss these tests. Branches are tried in order, and a value listed in more
        // than one takes the first. For example, ClassNumber or TextFlagCapWords gets slot 3,
        // TextFlagCapSentences gets slot 4, ClassDatetime gets slot 1, and an ordinary text field
        // with flags falls through to slot 0.
        if (variation == InputTypes.TextVariationWebPassword || variation == InputTypes.TextVariationVisiblePassword || variation == InputTypes.TextVariationPassword)
            _keyboardIndex = KeyboardLoader.KeyboardTypes[2];
        else if (variation == InputTypes.TextVariationUri)
            _keyboardIndex = KeyboardLoader.KeyboardTypes[6];
        else if (variation == InputTypes.TextVariationEmailAddress || variation == InputTypes.TextVariationWebEmailAddress)
            _keyboardIndex = KeyboardLoader.KeyboardTypes[5];
        else if (info.InputType == InputTypes.TextFlagCapWords || info.InputType == InputTypes.TextFlagCapCharacters || info.InputType == InputTypes.Null || info.InputType == InputTypes.ClassNumber || info.InputType == InputTypes.TextVariationUri || info.InputType == InputTypes.ClassPhone)
            _keyboardIndex = KeyboardLoader.KeyboardTypes[3];
        else if (info.InputType == InputTypes.TextFlagCapWords || info.InputType == InputTypes.TextFlagCapCharacters || info.InputType == InputTypes.TextFlagCapSentences)
            _keyboardIndex = KeyboardLoader.KeyboardTypes[4];
        else if (info.InputType == InputTypes.TextVariationUri || info.InputType == InputTypes.ClassDatetime || info.InputType == InputTypes.Null || info.InputType == InputTypes.TextVariationEmailAddress)
            _keyboardIndex = KeyboardLoader.KeyboardTypes[1];
        else
            _keyboardIndex = KeyboardLoader.KeyboardTypes[0];
    }



    /// <summary>
    /// Always asks for the input view to be shown. In floating landscape, once a view exists, it is
    /// first attached as an overlay if it is not attached yet.
    /// </summary>
    public override bool OnEvaluateInputViewShown()
    {
        if (ConfigManager.Current.LandspaceFloat && _keyboardView != null && Resources.Configuration.Orientation == global::Android.Content.Res.Orientation.Landscape && !_added)
        {
            AddOrUpdateInputView(this.Window.Window);
            _added = true;
        }
        return true;
    }

    /// <summary>
    /// OnFinishInputView is run directly after the hide request, so candidates are cleared and a
    /// floating overlay is detached without waiting for the system callback.
    /// </summary>
    public void HideInputWin()
    {
        RequestHideSelf(HideSoftInputFlags.NotAlways);
        OnFinishInputView(true);
    }

    /// <summary>
    /// On rotation or another configuration change, the composing state is dropped and the layout
    /// reloaded. The overlay is then reconciled with the new orientation: in floating landscape it
    /// is detached if stale and attached if the view should show; in portrait it is removed so the
    /// docked view can take over.
    /// </summary>
    public override void OnConfigurationChanged(global::Android.Content.Res.Configuration newConfig)
    {
        base.OnConfigurationChanged(newConfig);
        this.ClearScreen(false);
        this._keyboardView?.ReloadKeyBoard(true);
        if (ConfigManager.Current.LandspaceFloat && _keyboardView != null && Resources.Configuration.Orientation == global::Android.Content.Res.Orientation.Landscape)
        {
            if (_added == true)
            {
                WindowManagerLayoutParams lp = this.Window.Window.Attributes;
                // The ApplicationOverlay type is set only by AddOrUpdateInputView, so it shows the
                // attributes are still in floating mode; the overlay is removed here only if the
                // input view is not meant to be visible.
                if (lp.Type == WindowManagerTypes.ApplicationOverlay && !IsInputViewShown)
                {
                    _added = false;
                    this.Window.Window.WindowManager.RemoveViewImmediate(_keyboardView);
                }
            }
            if (IsInputViewShown && !_added)
            {
                AddOrUpdateInputView(this.Window.Window);
                _added = true;
            }
            return;
        }
        else if (_added && Resources.Configuration.Orientation == global::Android.Content.Res.Orientation.Portrait)
        {
            // Back in portrait, the overlay must go, because OnCreateInputView then supplies the
            // docked view instead.
            _added = false;
            this.Window.Window.WindowManager.RemoveViewImmediate(_keyboardView);
        }
    }

    public override void OnStartInputView(EditorInfo info, bool restarting)
    {
        // Each new field starts with no code and on keyboard 0.
        buffer = string.Empty;
        if (this._keyboardView != null)
        {
            this._keyboardView.ToggleKeyBoard(0);
        }
        // In floating landscape the overlay replaces the normal window content, so the base call
        // is skipped; otherwise the base class shows the docked view.
        if (!_added && ConfigManager.Current.LandspaceFloat && Resources.Configuration.Orientation == global::Android.Content.Res.Orientation.Landscape)
        {
            AddOrUpdateInputView(this.Window.Window);
            _added = true;
        }
        else
            base.OnStartInputView(info, restarting);
    }

    public override void OnFinishInputView(bool finishingInput)
    {
        // Clears code and candidates without committing, so an unfinished code is left in the
        // editor as it stands.
        this.ClearScreen(false);
        this._keyboardView?.CleanCandiRange();
        // This mirrors OnStartInputView: in floating landscape the overlay is detached instead of
        // calling the base class.
        if (_added && ConfigManager.Current.LandspaceFloat && Resources.Configuration.Orientation == global::Android.Content.Res.Orientation.Landscape)
        {
            _added = false;
            this.Window.Window.WindowManager.RemoveViewImmediate(_keyboardView);
        }
        else
        {
            base.OnFinishInputView(finishingInput);
        }
    }

    /// <summary>
    /// When LandspaceFloat is off, this returns at once, and the base class is not called.
    /// </summary>
    public override void OnConfigureWindow(global::Android.Views.Window win, bool isFullscreen, bool isCandidatesOnly)
    {
        if (!ConfigManager.Current.LandspaceFloat)
            return;
        if (Resources.Configuration.Orientation == global::Android.Content.Res.Orientation.Landscape && ConfigManager.Current.LandspaceFloat)
            //横屏
        {
            // Same reconciliation as in OnConfigurationChanged, but it adds through the window
            // passed in.
            WindowManagerLayoutParams lp = this.Window.Window.Attributes;
            if (_added == true)
            {
                if (lp.Type == WindowManagerTypes.ApplicationOverlay && !IsInputViewShown)
                {
                    _added = false;
                    win.WindowManager.RemoveViewImmediate(_keyboardView);
                }
            }

            if (IsInputViewShown && !_added)
            {
                // AddOrUpdateInputView sets `_added` when it adds the view; returning here also
                // skips the base call.
                AddOrUpdateInputView(win);
                return;
            }
        }
        else
        {
            // Leaving landscape with the overlay attached removes it and skips the base call; only
            // when nothing is attached does the base class configure the window.
            if (_added)
            {
                _added = false;
                this.Window.Window.WindowManager.RemoveViewImmediate(_keyboardView);
                return;
            }
            else
                base.OnConfigureWindow(win, isFullscreen, isCandidatesOnly);
        }
    }

    /// <summary>
    /// Reads and changes the service window's attributes, but adds or updates the view through the
    /// window manager of `win`. The geometry comes from ConfigManager.Current, so positions saved
    /// by MoveKeyboard are reused.
    /// </summary>
    private void AddOrUpdateInputView(global::Android.Views.Window win)
    {
        WindowManagerLayoutParams lp = this.Window.Window.Attributes;

        // A new view is built only while the attributes still hold a non-overlay type, which is
        // the first switch into floating mode. Later calls find ApplicationOverlay and keep the
        // existing view and its state.
        if (lp.Type != WindowManagerTypes.ApplicationOverlay)
        {
            _keyboardView = new CustomKeyboardView(this, _keyboardIndex);
        }
        //横屏
        if (Resources.Configuration.Orientation == global::Android.Content.Res.Orientation.Landscape && ConfigManager.Current.LandspaceFloat)
        {
            lp.X = ConfigManager.Current.LandscapeX;
            lp.Y = ConfigManager.Current.LandscapeY;
            lp.Alpha = ConfigManager.Current.LandscapeAlpha;
            lp.Width = ConfigManager.Current.LandscapeWidth;
            // Height follows the current keyboard, or else the first loaded keyboard. If neither
            // exists, the height is left as it was.
            if (_keyboardView != null && _keyboardView.Keyboard != null)
                lp.Height = _keyboardView.Keyboard.Height;
            else if (KeyboardLoader.Keyboards.Count > 0)
                lp.Height = KeyboardLoader.Keyboards[0].Height;
            lp.Type = WindowManagerTypes.ApplicationOverlay;
        }
        // An already attached view must be moved with UpdateViewLayout, because AddView on a view
        // that already has a parent fails.
        if (!_added)
        {
            win.WindowManager.AddView(_keyboardView, lp);
            _added = true;
        }
        else
            win.WindowManager.UpdateViewLayout(_keyboardView, lp);
    }

    //输入框显示后，自动横屏，键盘布局会错乱，处理该问题
    public override View OnCreateInputView()
    {
        // In floating landscape no view is given to the input window, since the overlay added by
        // AddOrUpdateInputView is used instead.
        if (ConfigManager.Current.LandspaceFloat && Resources.Configuration.Orientation == global::Android.Content.Res.Orientation.Landscape)
            //横屏(浮动)
            return null;

        try
        {
            WindowManagerLayoutParams lp = this.Window.Window.Attributes;
            if (_keyboardView == null)
            {
                _keyboardView = new CustomKeyboardView(this, _keyboardIndex);
            }
            // If the attributes still carry the overlay type from floating mode, a fresh view is
            // built. The attributes are then reset to a docked window at the origin, as wide and
            // tall as the keyboard, and fully opaque.
            if (this.Window.Window.Attributes.Type != WindowManagerTypes.InputMethod)
            {
                _keyboardView = new CustomKeyboardView(this, _keyboardIndex);
                lp.X = 0;
                lp.Y = 0;
                lp.Width = _keyboardView.Keyboard.Width;
                lp.Height = _keyboardView.Keyboard.Height;
                lp.Type = WindowManagerTypes.InputMethod;
                lp.Alpha = 1f;//透明度
                this.Window.Window.Attributes = lp;
            }

            return _keyboardView;
        }
        catch (Exception ex)
        {
            // Any failure while building the view leaves the input window without a view.
            return null;
        }
    }

    /// <summary>
    /// No separate candidates window exists; candidates are drawn by the keyboard view through
    /// ShowCandiList.
    /// </summary>
    public override View OnCreateCandidatesView()
    {
        //显示候选栏的逻辑，自定义实现
        return null;
    }

    /// <summary>
    /// Recent taps of one symbol with their times, used by AdjustPairSymbol to spot double and
    /// triple taps. Backspace, Enter and unrelated symbols empty it.
    /// </summary>
    List<SymbolInputModel> _prevSymbol = new List<SymbolInputModel>();
    /// <summary>
    /// One symbol tap and the time it was made.
    /// </summary>
    class SymbolInputModel
    {
        public SymbolInputModel(string symbol, DateTime inputTime)
        {
            Symbol = symbol;
            InputTime = inputTime;
        }
        public string Symbol { get; set; }
        public DateTime InputTime { get; set; }
    }


    /// <summary>
    /// 处理输入框删除
    /// </summary>
    public void DealBack()
    {
        // Without code being typed, backspace first only dismisses open candidates, then deletes a
        // selection, then deletes text before the cursor. With code pending, it shortens the code
        // instead and leaves the editor text alone.
        _prevSymbol.Clear();
        IInputConnection ic = CurrentInputConnection;
        if (string.IsNullOrEmpty(buffer))
        {
            if (ImeEngine.Current.CandiList != null && ImeEngine.Current.CandiList.Count > 0)
            {
                ImeEngine.Current.CandiList.Clear();
                return;
            }
            //第一优先级 删除选中的内容
            string selectText = CurrentInputConnection.GetSelectedText(GetTextFlags.None);
            if (!string.IsNullOrEmpty(selectText))
            {
                CurrentInputConnection.CommitText("", 1);
                HistoryInput.Clear();//清空操作历史
            }
            else
            {
                // Two chars are read so that a surrogate pair arrives whole. Only the first text
                // element is used, and one Del is sent per char in it. For example, "😀" gives one
                // element of two chars, so two Del events are sent, while "ab" gives "a" and a
                // single Del.
                selectText = CurrentInputConnection.GetTextBeforeCursor(2, GetTextFlags.None);
                if (!string.IsNullOrEmpty(selectText))
                {
                    TextElementEnumerator tee = StringInfo.GetTextElementEnumerator(selectText);
                    int number = 0;
                    while (tee.MoveNext() && number == 0)
                    {
                        char[] emo = tee.Current.ToString().ToCharArray();
                        for (int i = 0; i < emo.Length; i++)
                        {
                            ic.SendKeyEvent(new KeyEvent(KeyEventActions.Down, Keycode.Del));
                            ic.SendKeyEvent(new KeyEvent(KeyEventActions.Up, Keycode.Del));
                        }
                        number++;
                    }
                }
                else
                {
                    // With nothing before the cursor, one Del is still sent, and its effect is
                    // left to the app.
                    ic.SendKeyEvent(new KeyEvent(KeyEventActions.Down, Keycode.Del));
                    ic.SendKeyEvent(new KeyEvent(KeyEventActions.Up, Keycode.Del));
                }
                // The backspace is logged in history as "back" with key code -5.
                HistoryInput.Add(new HistoryInputModel()
                {
                    Operation = UserOperation.PUSH_WORD,
                    KeyChar = "back",
                    KeyCode = -5
                });
            }
        }
        else
        {
            // For example, "abc" becomes "ab" and is searched again. "a" becomes empty, which
            // resets the lead-key state and hides the candidates.
            buffer = buffer.Remove(buffer.Length - 1, 1);
            ic.SetComposingText(buffer, buffer.Length);
            if (!string.IsNullOrEmpty(buffer))
                ProcessSearch();
            else
            {
                ImeEngine.Current.CurrentIemMode = ImeMode.Normal;
                ImeEngine.Current.FirstCharIsLeadKey = false;
                ImeEngine.Current.FirstKeyCode = 0;
                ImeEngine.Current.CandiList.Clear();
                _keyboardView.ShowCandiList(false);
            }
        }
    }

    /// <summary>
    /// Each typed key extends the code and triggers a fresh search.
    /// </summary>
    public void AppendInputBuffer(char input)
    {
        buffer += input.ToString();
        ProcessSearch();
    }


    /// <summary>
    /// Lead-key state is reset first, so the new code is searched in normal mode.
    /// </summary>
    public void ReplaceBuffer(string input)
    {
        buffer = input;
        ImeEngine.Current.CurrentIemMode = ImeMode.Normal;
        ImeEngine.Current.FirstCharIsLeadKey = false;
        ImeEngine.Current.FirstKeyCode = 0;
        ProcessSearch();
    }



    /// <summary>
    /// Searches for the current code, then applies the rules below in order, and the first one that
    /// matches returns: a "$_" forced commit, a dual-index auto-commit, a unique candidate within
    /// ding length, a unique candidate past auto length, no candidate past auto length, a forced
    /// ding, an empty-code clear, and finally the length cap or plain composing.
    /// </summary>
    void ProcessSearch()
    {


        IInputConnection ic = CurrentInputConnection;
        if (!string.IsNullOrEmpty(buffer))
        {
            // Candidates always restart at page 0 when the code changes.
            ImeEngine.Current.CurrentPage = 0;
            ImeEngine.Current.ProcessInput(buffer, "");
        }

        if (ImeEngine.Current.CandiList != null && ImeEngine.Current.CandiList.Count > 0)
            _keyboardView.ShowCandiList(false);

        // A modifier token in the code counts as one key. For example, "lshifta" has 7 chars but
        // counts as 2. Only the first token found, checked in the order shown, is adjusted.
        int codeLength = buffer.Length;
        if (buffer.Contains("lshift"))
        {
            codeLength = buffer.Length - 5;
        }
        else if (buffer.Contains("lctrl"))
        {
            codeLength = buffer.Length - 4;
        }
        else if (buffer.Contains("lalt"))
        {
            codeLength = buffer.Length - 3;
        }

        // A lone candidate whose code ends in "$_" is committed at once, whatever the length
        // settings.
        MaBiaoItem force = null;
        if (ImeEngine.Current.CandiList != null && ImeEngine.Current.CandiList.Count == 1)
        {
            foreach (var item in ImeEngine.Current.CandiList)
            {
                if (item.Code.EndsWith("$_"))
                {
                    force = item;
                    break;
                }
            }
        }

        if (force != null)
        {
            Log.Warn(TAG, "$_强制上屏.....");
            List<MaBiaoItem> list = new List<MaBiaoItem>() { force };
            PushScreen(list, 0, true);
            return;
        }
        // Dual auto-commit needs AutoPush, EnableDual, a code at least DualCodeLength long,
        // AssocIndex[0] equal to 1 or 2, and PushIndex[0] equal to 1. It then commits candidate 0.
        if (ConfigManager.Current.AutoPush && ImeEngine.Current.CandiList != null && ConfigManager.Current.EnableDual && codeLength >= ConfigManager.Current.DualCodeLength)
        {
            if (ImeEngine.Current.AssocIndex[0] == 1 || ImeEngine.Current.AssocIndex[0] == 2)
            {
                if (ImeEngine.Current.PushIndex[0] == 1)
                {
                    Log.Warn(TAG, "自动上屏【双检索唯一自动上屏】.....");
                    PushScreen(ImeEngine.Current.CandiList);
                    return;
                }
            }
        }

        // A single candidate is committed once the code length lies between AutoPushCodeLength and
        // DingCodeLength, inclusive. For example, with both set to 4, the fourth key commits a
        // unique match.
        if (ConfigManager.Current.AutoPush && ImeEngine.Current.CandiList != null && ImeEngine.Current.CandiList.Count == 1 && codeLength >= ConfigManager.Current.AutoPushCodeLength && (codeLength <= ConfigManager.Current.DingCodeLength) && ConfigManager.Current.AutoPushWhenGEMaxLength >= 1)
        {
            Log.Warn(TAG, "自动上屏【不超过顶屏码长】.....");
            PushScreen(ImeEngine.Current.CandiList);
            return;
        }

        // Mode 1 past AutoPushCodeLength commits a now-unique candidate, but only if the previous
        // search also had candidates.
        if (ConfigManager.Current.AutoPush && ImeEngine.Current.CandiList != null && codeLength > ConfigManager.Current.AutoPushCodeLength && ImeEngine.Current.PreCandiList != null && ImeEngine.Current.PreCandiList.Count >= 1 && ImeEngine.Current.CandiList.Count == 1 && ConfigManager.Current.AutoPushWhenGEMaxLength == 1)
        {
            Log.Warn(TAG, "自动上屏【超过顶屏码长】.....");
            PushScreen(ImeEngine.Current.CandiList);
            return;
        }
        //超过顶屏码长，无候选项
        if (ConfigManager.Current.AutoPush && ImeEngine.Current.CandiList != null && codeLength > ConfigManager.Current.AutoPushCodeLength && ImeEngine.Current.PreCandiList != null && ImeEngine.Current.PreCandiList.Count >= 1 && ImeEngine.Current.CandiList.Count == 0 && ConfigManager.Current.AutoPushWhenGEMaxLength == 1)
        {
            // The code has outgrown its match. The first candidate of the previous search is
            // committed, and typing restarts from the last key. For example, with
            // AutoPushCodeLength 4, "abcde" with no candidates commits the candidate for "abcd",
            // then `buffer` becomes "e" and is searched again. PushScreen empties `buffer`, so it
            // is set again afterwards.
            Log.Warn(TAG, "自动顶屏【超过顶屏码长】.....");
            string appendChar = buffer.ToLower().Substring(codeLength - 1);
            PushScreen(ImeEngine.Current.PreCandiList);
            //输入继续，并且要上屏的重新计算编码
            buffer = appendChar;
            ic.SetComposingText(buffer, buffer.Length);
            this.ProcessSearch();
            return;
        }

        // Mode 2 dings as soon as the code is longer than a nonzero DingCodeLength, whatever the
        // current candidates are, using the same commit-and-restart steps.
        if (ConfigManager.Current.AutoDing && ImeEngine.Current.PreCandiList != null && ImeEngine.Current.PreCandiList.Count > 0 && ConfigManager.Current.DingCodeLength != 0 && codeLength > ConfigManager.Current.DingCodeLength && ConfigManager.Current.AutoPushWhenGEMaxLength == 2)
        {
            Log.Warn(TAG, "自动顶屏【强制顶屏】.....");
            string appendChar = buffer.ToLower().Substring(codeLength - 1);
            PushScreen(ImeEngine.Current.PreCandiList);
            //输入继续，并且要上屏的重新计算编码
            buffer = appendChar;
            ic.SetComposingText(buffer, buffer.Length);
            this.ProcessSearch();
            return;
        }
        // An in-range code with no candidates is dropped along with its composing text when
        // EmptyAction is 1 and the mode is not 2.
        if (codeLength >= ConfigManager.Current.AutoPushCodeLength && codeLength <= ConfigManager.Current.DingCodeLength)
        {
            if (ImeEngine.Current.CandiList == null || ImeEngine.Current.CandiList.Count == 0)
            {
                if (ConfigManager.Current.AutoPushWhenGEMaxLength != 2 && ConfigManager.Current.EmptyAction == 1)
                {
                    buffer = string.Empty;
                    Log.Warn(TAG, "空码清屏");
                    _keyboardView.ShowCandiList(false);
                    ic.SetComposingText("", 0);
                    return;
                }
            }
        }
        // At or beyond MaxCleanScreenCount, the code is dropped without updating the composing
        // text. Otherwise the composing text shows the code with the cursor after it.
        if (codeLength >= ConfigManager.Current.MaxCleanScreenCount)
        {
            _keyboardView.ShowCandiList(false);
            buffer = string.Empty;
        }
        else
        {
            _keyboardView.ShowCandiList(false);
            ic.SetComposingText(buffer, 1);
        }
    }

    public void DealCommit()
    {
        // EditorInfo's IME_FLAG_NO_ENTER_ACTION, IME_MASK_ACTION and IME_ACTION_NONE, as ints.
        int flagNoEnterAction = (int)ImeFlags.NoEnterAction;
        int actionMask = (int)ImeAction.ImeMaskAction;
        int actionNone = (int)ImeAction.None;
        IInputConnection ic = CurrentInputConnection;
        _prevSymbol.Clear();
        if (!string.IsNullOrEmpty(buffer))
        {
            // Enter with code pending commits the raw code as text instead of a candidate.
            ic.CommitText(buffer, 1);
            ClearScreen(false);
            return;
        }
        // With no editor info, Enter does nothing.
        if (CurrentInputEditorInfo == null)
            return;
        // A field with action None, or one flagged NoEnterAction, gets a newline.
        if (((int)CurrentInputEditorInfo.ImeOptions & actionMask) == actionNone || ((int)CurrentInputEditorInfo.ImeOptions & flagNoEnterAction) == flagNoEnterAction)
        {
            ic.CommitText("\n", 1);
            ClearScreen(false);
            return;
        }
        // Otherwise the masked action is run. For example, ImeOptions equal to Search combined
        // with flags masks down to Search, so the app runs its search.
        ic.PerformEditorAction((ImeAction)((int)CurrentInputEditorInfo.ImeOptions & actionMask));
    }



    #region 符号
    /// <summary>
    /// Commits a symbol. Pair symbols get both halves with the cursor placed between them when the
    /// keyboard enables PairSymbol. Otherwise repeated taps change the output: symbols listed in
    /// IntelligenceSymbols switch to their English form on a second tap and give three copies on a
    /// third, and pair symbols give the closing half on a second tap.
    /// </summary>
    void AdjustPairSymbol(string item, IInputConnection ic)
    {
        if (string.IsNullOrEmpty(item))
            return;
        string append;
        if (ConfigManager.PAIR_SYMBOL.TryGetValue(item, out append) && this._keyboardView.Keyboard.PairSymbol)
        {
            ic.CommitText(item + append, 1);
            ic.SendKeyEvent(new KeyEvent(KeyEventActions.Down, Keycode.DpadLeft));
        }
        else
        {
            //双击切换为英文符号
            int delay = 1500;
            // The window is measured from the first tap of the sequence, which is _prevSymbol[0].
            DateTime curTime = DateTime.Now;
            if (ConfigManager.CN_EN_MAP.ContainsKey(item) && ConfigManager.Current.IntelligenceSymbols.Contains(ConfigManager.CN_EN_MAP[item]))
            {
                // Second tap of "，" within 1500 ms: the "，" just committed is deleted and its
                // CN_EN_MAP counterpart "," is committed. The list then holds both, so a third tap
                // takes the branch below.
                if (_prevSymbol.Count == 1 && ConfigManager.CN_EN_MAP.ContainsKey(_prevSymbol[0].Symbol) && ConfigManager.Current.IntelligenceSymbols.Contains(ConfigManager.CN_EN_MAP[_prevSymbol[0].Symbol]) && item == _prevSymbol[0].Symbol && ((curTime - _prevSymbol[0].InputTime) <= TimeSpan.FromMilliseconds(delay)))
                {
                    //删除之前的
                    item = ConfigManager.CN_EN_MAP[item];
                    ic.DeleteSurroundingText(1, 0);
                }
                else if (_prevSymbol.Count == 2 && item == _prevSymbol[0].Symbol && ((curTime - _prevSymbol[0].InputTime) <= TimeSpan.FromMilliseconds(delay)))
                {
                    //删除之前的
                    ic.DeleteSurroundingText(1, 0);
                    // Third tap within the window: the "," is deleted, and the tapped symbol is
                    // committed three times. The early return skips the history entry and the
                    // buffer reset below.
                    for (int i = 0; i < 3; i++)
                    {
                        ic.CommitText(item, 1);
                    }
                    _prevSymbol.Add(new SymbolInputModel(item, curTime));
                    return;
                }
                else
                {
                    // Tapping a different symbol restarts the sequence; it is added below as its first
                    // entry.
                    if (_prevSymbol.Count > 0 && item != _prevSymbol[0].Symbol)
                    {
                        _prevSymbol.Clear();
                    }
                }
                _prevSymbol.Add(new SymbolInputModel(item, curTime));
            }
            else if (!_keyboardView.Keyboard.PairSymbol && ConfigManager.PAIR_SYMBOL.TryGetValue(item, out append))
            {
                // When the keyboard has no PairSymbol, a second tap of the same opening symbol,
                // with no time limit, commits its closing half and ends the sequence.
                if (_prevSymbol.Count > 0 && _prevSymbol[0].Symbol == item)
                {
                    item = append;
                    _prevSymbol.Clear();
                }
                else if (_prevSymbol.Count > 2)
                {
                    _prevSymbol.Clear();
                }
                else
                    _prevSymbol.Add(new SymbolInputModel(item, DateTime.Now));
            }
            else if ("1234567890,;.'\"[]|\\/?{}!@#$%^&*()+=-`~_；：‘’“”《》【】，。、？！￥（）—…".Contains(item))
            {
                _prevSymbol.Clear();
            }
            ic.CommitText(item, 1);
        }
        // Each committed symbol is logged, and any code and candidates are dropped.
        HistoryInput.Add(new HistoryInputModel()
        {
            Operation = UserOperation.PUSH_WORD,
            Chinese = item,
            Code = "",
        });
        ImeEngine.Current.CandiList?.Clear();
        buffer = string.Empty;
    }
    #endregion

    public void ReloadKeyboard()
    {
        // Returns the keyboard view to layout 0; the view must already exist.
        _keyboardView.ToggleKeyBoard(0);
    }

    #region 2023-04-24新增的按键功能

    public void RepeatPush()
    {
        // Uses history entry 0, or an empty string when there is none, in which case
        // AdjustPairSymbol does nothing. Going through PushString applies the pair and double-tap
        // rules again.
        string text = HistoryInput.Length > 0 ? HistoryInput.Get(0).Chinese : "";
        PushString(text);
    }

    public void DeleteLastPush()
    {
        // Sends one Del per char of history entry 0, so a surrogate pair costs two.
        string text = HistoryInput.Length > 0 ? HistoryInput.Get(0).Chinese : "";
        DeleteContent(text);
    }

    public void AppendOmniQuery()
    {
        // The backtick is added to the code like any typed key and searched through ProcessSearch.
        buffer += "`";
        ProcessSearch();
    }

    //调整高度
    public void ResizeKeyboard(int height)
    {
        // Only the floating landscape overlay can be resized, and it must already be attached for
        // UpdateViewLayout. The position and width are taken again from config.
        if (!ConfigManager.Current.LandspaceFloat)
            return;
        if (Resources.Configuration.Orientation == global::Android.Content.Res.Orientation.Landscape)
        {
            WindowManagerLayoutParams lp = this.Window.Window.Attributes;
            lp.X = ConfigManager.Current.LandscapeX;
            lp.Y = ConfigManager.Current.LandscapeY;
            lp.Width = ConfigManager.Current.LandscapeWidth;
            lp.Height = height;
            lp.Type = WindowManagerTypes.ApplicationOverlay;
            this.Window.Window.WindowManager.UpdateViewLayout(_keyboardView, lp);
        }

    }

    public void MoveKeyboard(float x, float y)
    {
        if (!ConfigManager.Current.LandspaceFloat)
            return;
        if (Resources.Configuration.Orientation == global::Android.Content.Res.Orientation.Landscape)
        {
            WindowManagerLayoutParams lp = this.Window.Window.Attributes;
            lp.X = (int)x;
            lp.Y = (int)y;
            // The new position is saved to config, so AddOrUpdateInputView places the overlay
            // there next time.
            ConfigManager.Current.LandscapeX = lp.X;
            ConfigManager.Current.LandscapeY = lp.Y;
            lp.Type = WindowManagerTypes.ApplicationOverlay;
            this.Window.Window.WindowManager.UpdateViewLayout(_keyboardView, lp);
        }
    }


    #endregion

    #region 底层提交方法
    //push的时候，不要走底层按键输入码表内容以及所有修饰符。。
    //1、首先内容要上屏
    //2、删除之前已输入码表内容，可以通过GetTextBeforeCursor计算
    //3、然后我们在提交的文本之前，先删除重提交，采用这种策略的原因是GetTextBeforeCursor方法只能取到应用光标之前的内容
    public void FixPushScreen(string deleteItem, string pushItem)
    {
        // Deletes deleteItem.Length chars before the cursor with DeleteSurroundingText, one at a
        // time, then commits pushItem in their place. For example, "你好" causes two deletions.
        // History is reset to this single entry, and `buffer` is emptied.
        IInputConnection ic = CurrentInputConnection;

        if (!string.IsNullOrEmpty(deleteItem))
        {

            //尝试删除之前输入的字符
            int count = deleteItem.Length;
            for (int i = 0; i < count; i++)
            {
                //平板不要使用delete，而要使用deletesurroundingtext
                //动态安装包方式可以使用delete
                ic.DeleteSurroundingText(1, 0);
            }
        }
        ic.CommitText(pushItem, 1);
        //删除历史
        HistoryInput.Clear();
        //统计
        HistoryInput.Add(new HistoryInputModel()
        {
            Operation = UserOperation.PUSH_WORD,
            Chinese = pushItem,
            Code = "",
        });
        buffer = string.Empty;
    }

    public void PushChar(char item)
    {
        // A single char goes through the same symbol handling as a string.
        PushString(item.ToString());
    }

    public void PushString(string item)
    {
        // Lead-key state is reset before the text is committed.
        ImeEngine.Current.CurrentIemMode = ImeMode.Normal;
        ImeEngine.Current.FirstCharIsLeadKey = false;
        ImeEngine.Current.FirstKeyCode = 0;
        IInputConnection ic = CurrentInputConnection;
        AdjustPairSymbol(item, ic);
    }

    public void PushContent(MaBiaoItem item)
    {
        // Wraps one item so it is committed as candidate 0 with association allowed.
        PushScreen(new List<MaBiaoItem>() { item });
    }

    /// <summary>
    /// Commits list[index]. startAssoc allows association afterwards, emptyAppendChar is committed
    /// only when there is no such item, and lead keeps the lead-key state.
    /// </summary>
    public void PushScreen(List<MaBiaoItem> list, int index = 0, bool startAssoc = true, string emptyAppendChar = "", bool lead = false)
    {
        if (!lead)
        {
            ImeEngine.Current.CurrentIemMode = ImeMode.Normal;
            ImeEngine.Current.FirstCharIsLeadKey = false;
            ImeEngine.Current.FirstKeyCode = 0;
        }
        IInputConnection ic = CurrentInputConnection;

        // With no item at index, the candidates are hidden, the code is dropped, and
        // emptyAppendChar is committed if given.
        if (list != null && list.Count > index)
        {
            string chinese = list[index].Chinese;
            buffer = chinese;
            bool processPushScreen = true;
            bool replaceAssoc = false;
            // Text containing "$cmd" goes to ZhiTongCommand.ProcessCommand. It may rewrite
            // `buffer` and decides whether to commit and whether to replace the association.
            if (buffer.Contains("$cmd"))
            {
                (processPushScreen, _, replaceAssoc) = ZhiTongCommand.ProcessCommand(this, buffer, ref buffer);
            }

            // Pair candidates are committed as both halves with the cursor placed between them,
            // and the candidate's own text is logged.
            if (ConfigManager.PAIR_SYMBOL.TryGetValue(buffer, out string append) && this._keyboardView.Keyboard.PairSymbol)
            {
                list.Clear();
                ic.CommitText(buffer + append, 1);
                ic.SendKeyEvent(new KeyEvent(KeyEventActions.Down, Keycode.DpadLeft));
                HistoryInput.Add(new HistoryInputModel()
                {
                    Operation = UserOperation.PUSH_WORD,
                    Chinese = chinese,
                    Code = "",
                });
                buffer = string.Empty;
                return;
            }
            if (processPushScreen)
            {
                //本段代码实现智能修复拼音的功能，Example:
                //1、输入zhuaiguai，可以自动修复为zhuaiguai而不是上屏怪怪，除非实际输入就是“怪怪”
                //2、输入zhunaizai，可以自动修复为zhunaizai，而不是上屏为准没耐着
                //3、输入tuianning，可以自动修复为tuianning，而不是上屏为退暗凝
                //4、输入qiutials，可以自动修复为qiutials，而不是上屏为丘教授（podays）
                //5、输入yanhuiguan，可以自动修复为yanhuiguan，而不是上屏为验会管（gohggu）
                //6、输入yueanying，可以自动修复为yueanying，而不是上屏为越按硬（hehbvpe）

                //7、输入zhuang，可以自动修复为zhuang，而不是上屏为庄 吹（wrcw）*为前码重码（类似sh在杆线式中，有后续码，所以不做支持）
                //8、输入qua，可以自动修复为qua，而不是上屏为趋（hnz）

                //9、输入zhuiping，可以自动修复为zhuiping，而不是上屏为准平（类似sh在杆线式中，没有后续码，那么只能支持）

                //考虑到并不是100%修复成功，所以isFired的作用是用来以用来判断是否已经修复过了
                //isFired=true就是已经修复过了，无需再匹配后续删除了。

                List<string> rebuildQuery = HistoryInput.Concat(ConfigManager.Current.FixHistory, false);
                // Each history string from HistoryInput.Concat is joined to the new text and given
                // to FixTools.AutoFix. The first one reported as fixed is replaced by the fixed
                // text through FixPushScreen, and then the search stops.
                bool isFired = false;
                bool prefixFixed = false;
                if (rebuildQuery != null && ConfigManager.Current.EnableFix)
                {
                    foreach (var item in rebuildQuery)
                    {
                        string pinyinstrQ = FixTools.AutoFix(item + chinese, out bool isFix);
                        if (isFix)
                        {
                            FixPushScreen(item, pinyinstrQ);
                            isFired = true;
                            break;
                        }
                    }
                }

                // The chosen association candidate may delete its prefix before the commit, based on
                // DeletePrefixIndex.
                if (list[index] is AssocMbItem)
                {
                    // AssocIndex and DeletePrefixIndex are read at the candidate's index. When
                    // they allow it, the item's Prefix is deleted and its Chinese text committed
                    // in its place.
                    if (ImeEngine.Current.AssocIndex[index] == 1 || ImeEngine.Current.AssocIndex[index] == 2)
                    {
                        if (ImeEngine.Current.DeletePrefixIndex[index] == 1)
                        {
                            AssocMbItem sItem = list[index] as AssocMbItem;
                            FixPushScreen(sItem.Prefix, sItem.Chinese);
                            prefixFixed = true;
                        }
                    }
                }
                // FixPushScreen already records history, so an entry is added only when neither
                // fix ran.
                if (!isFired && !prefixFixed)
                    HistoryInput.Add(new HistoryInputModel()
                    {
                        Operation = UserOperation.PUSH_WORD,
                        Chinese = chinese,
                        Code = "",
                    });

                // FixPushScreen empties `buffer`, so after a fix this commit adds nothing more.
                ic.CommitText(buffer, 1);
                list.Clear();
                if (replaceAssoc)
                {
                    ImeEngine.Current.CandiList?.Clear();
                    ImeEngine.Current.PreCandiList?.Clear();
                    ReplaceBuffer(buffer);
                    //本次输出仅仅作为中间遍，告诉引擎下一个要匹配的联想是什么，而并非最终输出，所以buffer不清空
                    return;
                }
                else
                {
                    // Association starts from an empty query once the text is committed.
                    if (ConfigManager.Current.EnableAssoc & startAssoc)
                        ImeEngine.Current.StartAssoc("", true);
                }
            }
            else
            {
                // The command declined the commit, so only an empty commit is made, ending any
                // composing text.
                ic.CommitText("", "".Length);
                if (!replaceAssoc)
                {
                    buffer = string.Empty;
                }
                if (replaceAssoc)
                {
                    ImeEngine.Current.CandiList?.Clear();
                    ImeEngine.Current.PreCandiList?.Clear();
                    ReplaceBuffer(buffer);
                    //本次输出仅仅作为中间遍，告诉引擎下一个要匹配的联想是什么，而并非最终输出，所以buffer不清空
                    return;
                }
            }
            // Candidates are hidden and the code dropped after every commit path that reaches
            // here.
            this._keyboardView.ShowCandiList(false);

            buffer = string.Empty;
        }
        else
        {
            this._keyboardView.ShowCandiList(false);

            buffer = string.Empty;
            if (!string.IsNullOrEmpty(emptyAppendChar))
            {
                ic.CommitText(emptyAppendChar, 1);
            }
        }
    }

    /// <summary>
    /// With commit true, an empty commit removes the composing code from the editor. Lifecycle
    /// methods pass false and keep the editor text, resetting only the code, lead-key state and
    /// candidates.
    /// </summary>
    public void ClearScreen(bool commit = true)
    {
        if (commit)
        {
            CurrentInputConnection.CommitText("", "".Length);
        }
        buffer = string.Empty;
        ImeEngine.Current.CurrentIemMode = ImeMode.Normal;
        ImeEngine.Current.FirstCharIsLeadKey = false;
        ImeEngine.Current.FirstKeyCode = 0;
        ImeEngine.Current.FullCandiList = null;
        ImeEngine.Current.CandiList?.Clear();
        this._keyboardView?.ShowCandiList(false);
    }

    public void Copy()
    {
        IInputConnection connection = CurrentInputConnection;
        int COPY = global::Android.Resource.Id.Copy;
        // Asks the editor to run its own Copy menu action.
        connection.PerformContextMenuAction(COPY);
    }

    public void Paste()
    {
        IInputConnection connection = CurrentInputConnection;
        int PASTE = global::Android.Resource.Id.Paste;
        // Asks the editor to run its own Paste menu action.
        connection.PerformContextMenuAction(PASTE);
    }

    public void Cut()

    {
        IInputConnection connection = CurrentInputConnection;
        // Does nothing if the clipboard service is unavailable. Otherwise the selection is read,
        // deleted by an empty commit, and placed on the clipboard, and history is cleared.
        ClipboardManager clipboard = GetSystemService(ClipboardService) as ClipboardManager;
        if (clipboard != null)
        {
            string selectedText = connection.GetSelectedText(GetTextFlags.None);
            connection.CommitText("", 1);
            HistoryInput.Clear();//清空操作历史
            clipboard.Text = selectedText;
        }
    }

    public void SelectAll()

    {
        IInputConnection connection = CurrentInputConnection;
        int SELECT_ALL = global::Android.Resource.Id.SelectAll;
        // Asks the editor to run its own Select All menu action.
        connection.PerformContextMenuAction(SELECT_ALL);
    }

    public void Move(int direction)

    {
        IInputConnection connection = CurrentInputConnection;
        // Direction 2 and 3 map to DPAD_LEFT and DPAD_RIGHT (DPAD_UP + direction). No key is sent at
        // the start or end of the text, so the app cannot move focus away.
        if (direction == 2)
        {
            var ica = connection.GetTextBeforeCursorFormatted(1, GetTextFlags.None);
            if (ica == null || ica.Length() == 0) return;
        }
        else if (direction == 3)
        {
            var ica = connection.GetTextAfterCursorFormatted(1, GetTextFlags.None);
            if (ica == null || ica.Length() == 0) return;
        }
        // Directions 0 and 1 give DPAD_UP and DPAD_DOWN, which are sent with no boundary check.
        connection.SendKeyEvent(new KeyEvent(KeyEventActions.Down, Keycode.DpadUp + direction));
        connection.SendKeyEvent(new KeyEvent(KeyEventActions.Up, Keycode.DpadUp + direction));
    }

    public void SendKeyDown(int keyCode)
    {
        // Key code 0, which is KEYCODE_UNKNOWN, is ignored.
        if (keyCode == 0) return;
        CurrentInputConnection.SendKeyEvent(new KeyEvent(KeyEventActions.Down, (Keycode)keyCode));
    }

    public void SendKeyUp(int keyCode)
    {
        // Key code 0 is ignored here as well, matching SendKeyDown.
        if (keyCode == 0) return;
        CurrentInputConnection.SendKeyEvent(new KeyEvent(KeyEventActions.Up, (Keycode)keyCode));
    }


    public void DeleteContent(string deleteItem)
    {
        // Deletes with Del key events, one per char, unlike FixPushScreen, which uses
        // DeleteSurroundingText.
        IInputConnection ic = CurrentInputConnection;
        if (!string.IsNullOrEmpty(deleteItem))
        {
            int count = deleteItem.Length;
            for (int i = 0; i < count; i++)
            {
                ic.SendKeyEvent(new KeyEvent(KeyEventActions.Down, Keycode.Del));
                ic.SendKeyEvent(new KeyEvent(KeyEventActions.Up, Keycode.Del));
            }
        }
    }
    #endregion

    #region 按键顶屏
    public void DingString(string pushString)
    {
        // When AutoDing is off, the key does nothing. Otherwise the first current candidate is
        // committed, then the symbol goes through AdjustPairSymbol.
        if (ConfigManager.Current.AutoDing)
        {
            IInputConnection ic = this.CurrentInputConnection;
            if (ImeEngine.Current.CandiList != null && ImeEngine.Current.CandiList.Count > 0)
            {
                this.PushScreen(ImeEngine.Current.CandiList);
            }
            Log.Error(TAG, "按键顶屏!");
            this.AdjustPairSymbol(pushString, ic);
        }
    }


    public void DingChar(char rawCode, bool push = false, bool lead = false)
    {
        // When AutoDing is on, the first candidate is committed, keeping lead-key state if `lead`
        // is set. The key then starts a new code, or is committed as a symbol when `push` is set.
        // For example, candidates for "abcd" followed by ';' with push commit the candidate and
        // then ';'. When AutoDing is off, the key only extends the code.
        if (ConfigManager.Current.AutoDing)
        {
            IInputConnection ic = this.CurrentInputConnection;
            if (ImeEngine.Current.CandiList != null && ImeEngine.Current.CandiList.Count > 0)
            {
                this.PushScreen(ImeEngine.Current.CandiList, 0, true, "", lead);
            }
            Log.Error(TAG, "按键顶屏!");
            buffer = rawCode.ToString();
            if (push)
            {
                this.AdjustPairSymbol(buffer, ic);
            }
            else
            {
                ic.SetComposingText(buffer, buffer.Length);
                this.ProcessSearch();
            }
        }
        else
            this.AppendInputBuffer(rawCode);
    }

    #endregion
}
