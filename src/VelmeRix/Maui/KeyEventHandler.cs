/*
 * Turns hardware key events into input-method actions on the InputService. Each key gets a name,
 * either its lowercased Keycode or the _keyCharMap entry, and a vitualKey form through
 * ConfigManager.CN_EN_MAP; both are then matched against configured key lists. Down events mostly
 * decide whether a key passes through to the app, and they start auto-repeat for Backspace and
 * Forward Delete. Text work happens on Up: it toggles English, voice or clear-screen, pages
 * candidates, then either pushes English text directly or drives ImeEngine composition, candidate
 * selection and symbol pairing. English, caps and voice flags are static, so every instance shares
 * them.
 */
using Android;
using Android.Content;
using Android.Content.PM;
using Android.Media;
using Android.OS;
using Android.Views;
using AndroidX.Core.Content;
using Permission = Android.Content.PM.Permission;

namespace VelmeRix.Maui
{
    class KeyEventHandler
    {
        InputService _service;
        /// <summary>
        /// Runs the auto-repeat deletions; its messages are posted on key Down and removed on key
        /// Up.
        /// </summary>
        Handler? _handler;
        private const int MSG_REPEAT_BACKSPACE = 2001;
        private const int MSG_REPEAT_DEL = 2002;
        /// <summary>
        /// Overrides the lowercased Keycode name. Space becomes "_", which later code turns back
        /// into " ", and punctuation maps to full-width forms such as "，" and "。".
        /// </summary>
        private static Dictionary<Keycode, string> _keyCharMap = new()
        {
            { Keycode.ShiftLeft, "lshift" },
            { Keycode.ShiftRight, "rshift" },
            { Keycode.CtrlLeft, "lctrl" },
            { Keycode.CtrlRight, "rctrl" },
            { Keycode.AltLeft, "lalt" },
            { Keycode.AltRight, "ralt" },
            { Keycode.Space, "_" },
            { Keycode.Del, "back" },
            { Keycode.ForwardDel, "delete" },
            { Keycode.Grave, "`" },
            { Keycode.Num0, "0" },
            { Keycode.Num1, "1" },
            { Keycode.Num2, "2" },
            { Keycode.Num3, "3" },
            { Keycode.Num4, "4" },
            { Keycode.Num5, "5" },
            { Keycode.Num6, "6" },
            { Keycode.Num7, "7" },
            { Keycode.Num8, "8" },
            { Keycode.Num9, "9" },
            { Keycode.Slash, "、" },
            { Keycode.Semicolon, "；" },
            { Keycode.LeftBracket, "【" },
            { Keycode.RightBracket, "】" },
            { Keycode.Apostrophe, "‘" },
            { Keycode.Equals, "=" },
            { Keycode.Plus, "+" },
            { Keycode.Minus, "-" },
            { Keycode.Comma, "，" },
            { Keycode.Period, "。" },
            { Keycode.Backslash, "\\" },
            { Keycode.Escape, "esc" },
            { Keycode.Tab, "tab" },
        };
        /// <summary>
        /// Gives the Shift form of a key name in Chinese mode, keyed by the names that _keyCharMap
        /// produces; for example "1" gives "！" and "‘" gives "“".
        /// </summary>
        private static readonly Dictionary<string, string> PAIR_MAP = new()
        {
            { "；", "：" },
            { "‘", "“" },
            { "，", "《" },
            { "-", "——" },
            { "=", "+" },
            { "。", "》" },
            { "\\", "|" },
            { "【", "{" },
            { "】", "}" },
            { "、", "？" },
            { "1", "！"},
            { "2", "@"},
            { "3", "#"},
            { "4", "￥"},
            { "5", "%"},
            { "6", "……"},
            { "7", "&"},
            { "8", "*"},
            { "9", "（"},
            { "0", "）"},
        };

        /// <summary>
        /// Gives the Shift form in English mode, keyed by half-width characters; for example "1"
        /// gives "!" and "/" gives "?".
        /// </summary>
        private static readonly Dictionary<string, string> EN_PAIR_MAP = new()
        {
            { ";", ":" },
            { "'", "\"" },
            { ",", "<" },
            { ".", ">" },
            { "\\", "|" },
            { "[", "{" },
            { "]", "}" },
            { "/", "?" },
            { "1", "!" },
            { "2", "@" },
            { "3", "#" },
            { "4", "$" },
            { "5", "%" },
            { "6", "^" },
            { "7", "&" },
            { "8", "*" },
            { "9", "(" },
            { "0", ")" },
            { "-", "_" },
            { "=", "+" },
        };
        /// <summary>
        /// Holds exactly 24 keys that are passed to the app unhandled, together with the Keycode
        /// ranges tested in DealKeyEvent.
        /// </summary>
        public List<Keycode> FUNCTION_KEYCODES = new List<Keycode>(24)
        {
            Keycode.ShiftLeft,
            Keycode.ShiftRight,
            Keycode.AltLeft,
            Keycode.AltRight,
            Keycode.CtrlLeft,
            Keycode.CtrlRight,
            Keycode.Tab,
            Keycode.ScrollLock,
            Keycode.MoveHome,
            Keycode.MoveEnd,
            Keycode.Break,
            Keycode.Insert,
            Keycode.PageUp,
            Keycode.PageDown,
            Keycode.DpadUp,
            Keycode.DpadDown,
            Keycode.DpadLeft,
            Keycode.DpadRight,
            Keycode.DpadCenter,
            Keycode.VolumeDown,
            Keycode.VolumeUp,
            Keycode.Focus,
            Keycode.Camera,
            Keycode.Home,
        };
        /// <summary>
        /// 是否已使用shift组合
        /// </summary>
        private bool _shiftPush = false;

        /// <summary>
        /// 是否英文
        /// </summary>
        private static bool _isEng = false;
        public static bool IsEng { get => _isEng; }
        /// <summary>
        /// 是否大写英文
        /// </summary>
        private static bool _isCaps = false;
        public static bool IsCaps { get => _isCaps; }
        /// <summary>
        /// Records the last opening quote pushed, or a single digit just committed; the pairing and
        /// digit-then-symbol rules below read it.
        /// </summary>
        private readonly List<string> _prevInput = new List<string>();
        /// <summary>
        /// Maps an opening quote to its closing quote. The first press of a quote key pushes the
        /// opening form, and the next matching press pushes the closing form.
        /// </summary>
        private readonly Dictionary<string, string> PairSymbols = new Dictionary<string, string>
        {
            {"‘","’" },
            {"“","”" }
        };

        private static bool _isYysb = false;
        public static bool IsYysb => _isYysb;
        /// <summary>
        /// Set when a digit follows the lead marker. While it is set, Minus and Plus stop paging,
        /// and CalcList keys can be appended to the buffer.
        /// </summary>
        private bool _numberAfterLead;

        public KeyEventHandler(InputService service) 
        {
            _service = service;
            if (this._handler == null)
            {
                // Each message deletes one character and reposts itself after 50 ms, until key Up
                // removes it. Holding Backspace for 1 s deletes once at press, once at 400 ms,
                // then about 12 more times.
                this._handler = new Handler(message =>
                {
                    switch (message.What)
                    {
                        case MSG_REPEAT_BACKSPACE:
                            _service.DealBack();
                            Message back = Message.Obtain(_handler, MSG_REPEAT_BACKSPACE);
                            _handler?.SendMessageDelayed(back, 50);
                            break;
                        case MSG_REPEAT_DEL:
                            _service.CurrentInputConnection?.DeleteSurroundingText(0, 1);
                            Message del = Message.Obtain(_handler, MSG_REPEAT_DEL);
                            _handler?.SendMessageDelayed(del, 50);
                            break;
                    }
                });
            }
        }


        #region  按键处理

        /** 键处理  */
        public void DealKeyEvent(Keycode keyCode, KeyEvent e, out bool handled)
        {
            handled = true;
            // Keycode names become lowercase text, so Keycode.A gives "a" and Keycode.Enter gives
            // "enter". Keycode.Num5 becomes "5" through _keyCharMap.
            var keyChar = keyCode.ToString().ToLower();
            if (_keyCharMap.TryGetValue(keyCode, out var charValue))
            {
                keyChar = charValue;
            }

            // vitualKey is the form compared against configured key lists. It equals keyChar
            // unless CN_EN_MAP has an entry for it.
            var vitualKey = keyChar;
            //只有使用这个才行
            if (ConfigManager.CN_EN_MAP.TryGetValue(keyChar, out var enValue))
            {
                vitualKey = enValue;
            }

            // leadKey is the first KeyMap key whose value equals vitualKey, or 0 when none
            // matches. It is later checked against the code table's LeadKeys.
            uint leadKey = 0;
            foreach (var item in ConfigManager.KeyMap.Keys)
            {
                if (ConfigManager.KeyMap[item] == vitualKey)
                {
                    leadKey = item;
                    break;
                }
            }


            //Down按下
            if (e.Action == KeyEventActions.Down)
            {
                //语音
                if (ConfigManager.Current.KEY_YYSB.Contains(vitualKey))
                {

                }
                //隐藏浮窗,不拦截
                else if (keyCode == Keycode.CtrlLeft && ImeEngine.Current.CandiList?.Count > 0)
                {
                    // Left Ctrl with candidates showing only toggles the floating candidate
                    // window, and handled stays true. This test comes before the function-key
                    // check, which would otherwise pass CtrlLeft through.
                    ConfigManager.Current.FloatShowCandiWin = !ConfigManager.Current.FloatShowCandiWin;
                    return;
                }

                //清屏,不拦截此命令
                else if (ConfigManager.Current.KEY_CLEAN.Contains(vitualKey))
                {

                }
                //功能键，放行,比如shift,ctrl,alt组合,功能键
                else if (keyCode >= Keycode.VolumeMute || (keyCode >= Keycode.ButtonA && keyCode <= Keycode.ButtonMode)
                    || (keyCode >= Keycode.F1 && keyCode <= Keycode.F12) || (keyCode >= Keycode.MediaPlayPause && keyCode <= Keycode.Mute)
                || FUNCTION_KEYCODES.Contains(keyCode)
                )
                {
                    // Voice and clear-screen keys matched above never reach this point. Their Down
                    // events are consumed with handled true, and the action runs on Up.
                    handled = false;
                    return;
                }
                //ctrl
                else if (e.IsCtrlPressed)
                {
                    // Ctrl combinations are left to the app on Down as well as on Up.
                    handled = false;
                    return;
                }
                else if (keyChar == "back" && e.RepeatCount == 0)
                {
                    // The first Backspace press deletes once and starts the repeat loop after 400
                    // ms. Later auto-repeat Down events (RepeatCount > 0) match no branch and are
                    // consumed, so only the handler messages drive repetition.
                    _service.DealBack();
                    Message back = Message.Obtain(_handler, MSG_REPEAT_BACKSPACE);
                    _handler.SendMessageDelayed(back, 400);
                    return;
                }
                else if (keyChar == "delete" && e.RepeatCount == 0)
                {
                    // DeleteSurroundingText(0, 1) removes one character after the cursor. Any
                    // other Down event not matched above is consumed without producing text.
                    _service.CurrentInputConnection?.DeleteSurroundingText(0, 1);
                    Message del = Message.Obtain(_handler, MSG_REPEAT_DEL);
                    _handler.SendMessageDelayed(del, 400);
                    return;
                }

            }
            //up
            else if (e.Action == KeyEventActions.Up)
            {
                Android.Util.Log.Error("VelmeRix", "press key");
                //英文 lShift
                if (ConfigManager.Current.KEY_ENG.Contains(keyChar))
                {
                    // Runs before the function-key check, so a KEY_ENG key that is also in
                    // FUNCTION_KEYCODES, such as Shift, is consumed here on Up. English toggles
                    // only if no Shift combination produced text since the last release; the flag
                    // is cleared on every release.
                    if (!_shiftPush)
                    {
                        //切换英文
                        _isEng = !_isEng;

                        //隐藏浮窗
                        _service.CleanFloatCandi();
                    }
                    _shiftPush = false;
                    return;
                }
                //语音
                else if (ConfigManager.Current.KEY_YYSB.Contains(vitualKey))
                {
                    // The same key starts or stops voice recognition, depending on the shared
                    // _isYysb flag.
                    if (_isYysb)
                    {
                        StopYysb();
                    }
                    else
                    {
                        StartYysb();
                    }

                    //隐藏浮窗
                    _service.CleanFloatCandi();
                    return;
                }

                //清屏
                else if (ConfigManager.Current.KEY_CLEAN.Contains(vitualKey))
                {
                    _service.ClearScreen();
                    return;
                }
                //功能键，放行,比如shift,ctrl,alt组合,功能键
                else if (keyCode >= Keycode.VolumeMute || (keyCode >= Keycode.ButtonA && keyCode <= Keycode.ButtonMode)
                    || (keyCode >= Keycode.F1 && keyCode <= Keycode.F12) || (keyCode >= Keycode.MediaPlayPause && keyCode <= Keycode.Mute)
                    || FUNCTION_KEYCODES.Contains(keyCode)
                )
                {
                    // Uses the same pass-through test as on Down, so these keys reach the app on
                    // both edges.
                    handled = false;
                    return;
                }
                else if (e.IsCtrlPressed) { handled = false; return; }
                //上一页
                if (keyCode == Keycode.Minus && !_numberAfterLead || keyCode == Keycode.LeftBracket)
                {
                    // && binds tighter than ||, so this reads as (Minus and not after a lead-key
                    // digit) or LeftBracket. With a modifier held, or with no candidates, the key
                    // falls through to normal handling.
                    if (!e.IsAltPressed && !e.IsCtrlPressed && !e.IsShiftPressed)
                    {
                        if (ImeEngine.Current.CandiList?.Count > 0)
                        {
                            _service.PrevPage();
                            return;
                        }
                    }
                }
                //下一页
                if (keyCode == Keycode.Plus && !_numberAfterLead || keyCode == Keycode.RightBracket)
                {
                    // Next page mirrors previous page, with Plus and RightBracket.
                    if (!e.IsAltPressed && !e.IsCtrlPressed && !e.IsShiftPressed)
                    {
                        if (ImeEngine.Current.CandiList?.Count > 0)
                        {
                            _service.NextPagce();
                            return;
                        }
                    }
                }
                if (keyChar == "back")
                {
                    // Ends the repeat loop started on Down by removing the pending message.
                    _handler?.RemoveMessages(MSG_REPEAT_BACKSPACE);
                    return;
                }
                else if (keyChar == "delete")
                {
                    _handler?.RemoveMessages(MSG_REPEAT_DEL);
                    return;
                }
                else if (keyChar == "enter")
                {
                    // Enter commits through DealCommit and ends any number-after-lead state.
                    _numberAfterLead = false;
                    _service.DealCommit();
                    return;
                }
                else if (e.KeyCode == Keycode.CapsLock)
                {
                    // Caps state is copied from the event's lock state rather than toggled, so it
                    // cannot drift from the keyboard.
                    _isCaps = e.IsCapsLockOn;
                    _service.CleanFloatCandi();
                    return;
                }

                else if (IsEng || e.IsCapsLockOn && !ConfigManager.Current.KEY_ENG.Contains(keyChar))
                {
                    // Taken in English mode, or with Caps Lock on for a key outside KEY_ENG. Space
                    // arrives as "_" and becomes a real space here.
                    _numberAfterLead = false;
                    if (keyChar == "_")
                    {
                        keyChar = " ";
                    }

                    //英文
                    //shift组合,进入英文状态
                    if (e.IsShiftPressed)
                    {
                        // EN_PAIR_MAP gives the shifted symbol, for example "1" gives "!". A
                        // keyChar found in CN_EN_MAP is translated first and then looked up;
                        // without a pair, the untranslated keyChar is pushed. Anything else, such
                        // as a letter, is uppercased. Each path sets _shiftPush so that releasing
                        // Shift does not toggle English.
                        if (EN_PAIR_MAP.TryGetValue(keyChar, out var enShift))
                        {
                            _shiftPush = true;
                            _service.PushString(enShift, true, true);
                            return;
                        }
                        else if (ConfigManager.CN_EN_MAP.TryGetValue(keyChar, out var enTemp))
                        {
                            if (EN_PAIR_MAP.TryGetValue(enTemp, out var enShift2))
                            {
                                _shiftPush = true;
                                _service.PushString(enShift2, true, true);
                                return;
                            }
                            else
                            {
                                _shiftPush = true;
                                _service.PushString(keyChar, true, true);
                                return;
                            }
                        }
                        else
                        {
                            _shiftPush = true;
                            _service.PushString(keyChar.ToUpper(), true, true);
                            return;
                        }
                    }
                    // Unshifted keys push the CN_EN_MAP form if there is one. KEY_PUSHCODE commits
                    // the raw input buffer. Otherwise the name is pushed, uppercased under Caps
                    // Lock; with Alt held nothing is pushed, but the key stays handled.
                    if (ConfigManager.CN_EN_MAP.TryGetValue(keyChar, out var en))
                    {
                        _service.PushString(en, true, true);
                        return;
                    }
                    else if (ConfigManager.Current.KEY_PUSHCODE.Contains(vitualKey))
                    {
                        _service.PushString(_service.CurrentInputBuffer, true, true);
                        return;
                    }

                    else if (!e.IsShiftPressed && !e.IsAltPressed && !e.IsCtrlPressed)
                    {
                        _service.PushString(e.IsCapsLockOn ? keyChar.ToUpper() : keyChar, true, true);
                        return;
                    }
                }
                //没有预输入
                else if (!ConfigManager.Current.KEY_ENG.Contains(keyChar))
                {
                    //shift按下,符号交换
                    if (e.IsShiftPressed && keyCode != Keycode.ShiftLeft && keyCode != Keycode.ShiftRight)
                    {
                        // Chinese Shift combinations push the PAIR_MAP symbol. Shift+' alternates:
                        // if the last _prevInput entry is "“", it pushes "” and clears the record;
                        // otherwise it pushes "“" and records it.
                        _numberAfterLead = false;
                        var value = "";
                        if (PAIR_MAP.TryGetValue(keyChar, out value))
                        {
                            _shiftPush = true;
                            //配对
                            if (PairSymbols.TryGetValue(value, out var newValue))
                            {
                                if (_prevInput.Any())
                                {
                                    if (_prevInput[_prevInput.Count - 1] == value)
                                    {
                                        _service.PushString(newValue, true, true);
                                        _prevInput.Clear();
                                        return;
                                    }
                                }
                                _prevInput.Add(value);
                                _service.PushString(value, true, true);
                                return;
                            }
                            _service.PushString(value, true, true);
                            return;
                        }
                        else
                        {
                            // Keys with no pair, such as letters, are pushed uppercased, and any
                            // pending quote pairing is forgotten.
                            _shiftPush = true;
                            _prevInput.Clear();
                            _service.PushString(keyChar.ToUpper(), true, true);
                            return;
                        }
                    }
                    //反引号按下
                    else if ("`" == keyChar)
                    {
                        //追加浏览器搜索
                        _service.AppendOmniQuery();
                        return;
                    }
                    //追加单字查询
                    else if (ConfigManager.Current.KEY_MY.Contains(vitualKey))
                    {
                        // Appends only the first character of keyChar to the input buffer.
                        _service.AppendInputBuffer(keyChar[0]);
                        return;
                    }
                    else if (string.IsNullOrEmpty(ImeEngine.Current.CurrentText))
                    {
                        // With no composition in progress, a key either commits text directly or
                        // starts a lead-key composition. A digit is kept alone in _prevInput, so a
                        // following NumberChangedSymbols key can tell that it comes right after a
                        // number.
                        _numberAfterLead = false;

                        if (ConfigManager.NumberList.Contains(keyChar))
                        {
                            _prevInput.Clear();
                            _prevInput.Add(keyChar);
                        }

                        if (keyChar == "_")
                        {
                            _service.PushString(" ", true, true);
                        }
                        //对应字符
                        else if (e.IsShiftPressed)
                        {
                            if (PAIR_MAP.TryGetValue(keyChar, out var shiftVakue))
                            {
                                _service.PushString(shiftVakue, true, true);
                            }
                        }
                        //码表首字符
                        else if (ConfigManager.Current.MabiaoFileConfig.LeadKeys.Contains(leadKey) && !ConfigManager.Current.HardwareBlockKeys.Contains(leadKey))
                        {
                            // Starts a composition in Leader mode and records which lead key began
                            // it. The buffer gets an apostrophe marker instead of the key;
                            // MbItemTools.ComputeCode skips that first character when
                            // FirstCharIsLeadKey is set.
                            ImeEngine.Current.CurrentIemMode = ImeMode.Leader;
                            ImeEngine.Current.FirstCharIsLeadKey = true;
                            ImeEngine.Current.FirstKeyCode = leadKey;
                            _service.AppendInputBuffer('\''); ;
                        }
                        else
                        {
                            //修改数字为符号文字
                            if (ConfigManager.Current.NumberChangedSymbols.Contains(vitualKey))
                            {
                                HistoryInputModel? first;
                                HistoryInputModel? second;

                                //判断上次上屏是否数字
                                if (_prevInput.Count == 1 && ConfigManager.NumberList.Contains(_prevInput[0]))
                                {
                                    // Right after a lone digit, the vitualKey form is pushed
                                    // instead of keyChar.
                                    _prevInput.Clear();
                                    _service.PushString(vitualKey, true, true);
                                    return;
                                }
                                _prevInput.Clear();
                                // If history entry 1 is a number and entry 0 equals this
                                // vitualKey, with both Operation values at default, that entry is
                                // replaced by keyChar through FixPushScreen. Pressing the key
                                // again therefore swaps the form.
                                first = HistoryInput.RawGet(0);
                                second = HistoryInput.RawGet(1);

                                //修改历史上屏
                                if (second != null && first != null && second.Operation == default &&
                                        ConfigManager.NumberList.Contains(second.Chinese) && first.Operation == default &&
                                        ConfigManager.Current.NumberChangedSymbols.Contains(first.Chinese) &&
                                        vitualKey == first.Chinese)
                                {
                                    _service.FixPushScreen(first.Chinese, keyChar);
                                    _service.ResetImeEngineState();
                                    return;
                                }
                                _service.PushString(keyChar, true, true);
                            }
                            //符号

                            else if (PairSymbols.TryGetValue(keyChar, out var closingQuote))
                            {
                                // The unshifted quote alternates in the same way: Apostrophe's
                                // name "‘" is pushed and recorded, and the next press pushes "’".
                                if (_prevInput.Any())
                                {
                                    if (_prevInput[_prevInput.Count - 1] == keyChar)
                                    {
                                        _service.PushString(closingQuote, true, true);
                                        _prevInput.Clear();
                                        return;
                                    }
                                }
                                _prevInput.Add(keyChar);
                                _service.PushString(keyChar, true, true);
                            }
                            else
                            {
                                _service.PushString(keyChar, true, true);
                            }
                        }
                    }
                    else
                    {
                        //多字模式-廷续
                        if (ImeEngine.Current.CurrentIemMode == ImeMode.Leader && ImeEngine.Current.CurrentText.Length == 1)
                        {

                            //判断'后的第一个字符是否数字,直接上屏
                            if (ConfigManager.NumberList.Contains(keyChar) || (_numberAfterLead && ConfigManager.CalcList.Contains(vitualKey)))
                            {
                                // A digit typed directly after the lead marker, when CurrentText
                                // has length 1, is appended to the buffer instead of selecting a
                                // candidate. It sets _numberAfterLead; while that is set, CalcList
                                // keys are appended here as well.
                                _numberAfterLead = true;
                                _service.AppendInputBuffer(vitualKey[0]);
                                return;
                            }
                        }
                        //第一个字符数
                        if (ConfigManager.Current.KEY_PUSH.Contains(vitualKey) && ImeEngine.Current.CandiList != null
                            && ImeEngine.Current.CandiList.Count >= 1)
                        {
                            _numberAfterLead = false;
                            // Each configured push key selects one fixed candidate position, 0 to
                            // 3. If the list is shorter, the next test is tried instead.
                            _service.PushScreen(ImeEngine.Current.CandiList, 0, true, "", false, false, true);
                        }
                        //第二个字符数
                        else if (ConfigManager.Current.KEY_PUSH2.Contains(vitualKey) && ImeEngine.Current.CandiList != null
                            && ImeEngine.Current.CandiList.Count >= 2)
                        {
                            _numberAfterLead = false;
                            _service.PushScreen(ImeEngine.Current.CandiList, 1, true, "", false, false, true);
                        }
                        //第三个字符数
                        else if (ConfigManager.Current.KEY_PUSH3.Contains(vitualKey) && ImeEngine.Current.CandiList != null
                            && ImeEngine.Current.CandiList.Count >= 3)
                        {
                            _numberAfterLead = false;
                            _service.PushScreen(ImeEngine.Current.CandiList, 2, true, "", false, false, true);
                        }
                        //第四个字符数
                        else if (ConfigManager.Current.KEY_PUSH4.Contains(vitualKey) && ImeEngine.Current.CandiList != null
                            && ImeEngine.Current.CandiList.Count >= 4)
                        {
                            _numberAfterLead = false;
                            _service.PushScreen(ImeEngine.Current.CandiList, 3, true, "", false, false, true);
                        }
                        //数字键1~9选择候选
                        else if (keyCode >= Keycode.Num1 && keyCode <= Keycode.Num9 
                        && ImeEngine.Current.CandiList != null
                            && ImeEngine.Current.CandiList.Count >= keyCode - Keycode.Num1 + 1)
                        {
                            _numberAfterLead = false;
                            // Num1 to Num9 are consecutive Keycode values, so the subtraction
                            // gives the candidate index. For example, Num3 gives index 2 and needs
                            // at least 3 candidates.
                            _service.PushScreen(ImeEngine.Current.CandiList, keyCode - Keycode.Num1,
                                true, "", false, false, true);
                        }
                        //空格码字上屏
                        else if (ConfigManager.Current.KEY_PUSHCODE.Contains(vitualKey))
                        {
                            _numberAfterLead = false;
                            _service.PushString(_service.CurrentInputBuffer, true, true);
                        }
                        //顶功上屏
                        else if (ConfigManager.Current.KEY_DING.Contains(vitualKey))
                        {
                            _numberAfterLead = false;
                            // Top-commit keys go through DingString with the key's own name.
                            _service.DingString(keyChar);
                        }

                        //码表首字符
                        else if (ConfigManager.Current.MabiaoFileConfig.LeadKeys.Contains(leadKey) && !ConfigManager.Current.HardwareBlockKeys.Contains(leadKey))
                        {
                            // The first lead key in a composition switches to Leader mode. It uses
                            // DingChar('\'') when candidates exist, and otherwise appends the
                            // marker. Once in Leader mode, further lead keys are appended as
                            // vitualKey[0].
                            if (ImeEngine.Current.CurrentIemMode != ImeMode.Leader)
                            {
                                ImeEngine.Current.CurrentIemMode = ImeMode.Leader;
                                ImeEngine.Current.FirstCharIsLeadKey = true;
                                ImeEngine.Current.FirstKeyCode = leadKey;
                                if (ImeEngine.Current.CandiList?.Count > 0)
                                {
                                    _service.DingChar('\'');
                                }
                                else
                                {
                                    _service.AppendInputBuffer('\'');
                                }
                            }
                            else
                            {
                                _service.AppendInputBuffer(vitualKey[0]);
                            }
                        }
                        else if (ConfigManager.EnSymbolListWithNum.Contains(vitualKey))
                        {
                            // Keys matching none of these tests do nothing, but they stay handled.
                            _numberAfterLead = false;
                            _service.DingString(keyChar);
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// 开启语音识别
        /// </summary>
        private void StartYysb()
        {
            // Without the RECORD_AUDIO permission, only a toast is shown and voice mode stays off.
            if (ContextCompat.CheckSelfPermission(_service, Manifest.Permission.RecordAudio) != Permission.Granted)
            {
                Android.Widget.Toast.MakeText(_service, "需要麦克风权限", Android.Widget.ToastLength.Short)?.Show();
                return;
            }
            // The flag is set before recording starts. The completion callback stops voice mode
            // and clears the floating candidates.
            _isYysb = true;
            KdxfAudioService.StartRecord(_service, () =>
            {
                StopYysb();
                _service.CleanFloatCandi();
            });
        }

        //关闭语音识别
        private void StopYysb()
        {
            // Does nothing unless voice mode is active. The flag is cleared before StopRecord, so
            // state reads stopped even if StopRecord throws; the exception is ignored.
            if (_isYysb)
            {
                try
                {
                    _isYysb = false;
                    KdxfAudioService.StopRecord();
               }
                catch (Exception)
                {

                }
            }
        }
    }
}
