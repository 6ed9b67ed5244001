using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Java.Lang;
using System.Collections.Generic;
using System.Linq;

namespace VelmeRix.Maui.Platforms.Android;

/// <summary>
/// Maps hardware keys to Chinese or English output. Down events start delete auto-repeat, and
/// almost all other handling happens on Up.
/// </summary>
internal class KeyEventHandler
{
   private InputService _service;

   #region 按键映射关系 Dictionary
   /// <summary>
   /// Keys missing from this map fall back to the lowercased Keycode name, such as "a" or "enter",
   /// and the later string checks depend on that.
   /// </summary>
   private static Dictionary<Keycode, string> _keyCharMap = new Dictionary<Keycode, string>()
    {
        {Keycode.ShiftLeft, "lshift"},
        {Keycode.ShiftRight, "rshift"},
        {Keycode.CtrlLeft, "lctrl"},
        {Keycode.CtrlRight, "rctrl"},
        {Keycode.AltLeft, "lalt"},
        {Keycode.AltRight, "ralt"},
        {Keycode.Space, "_"},
        {Keycode.Del, "delete"},
        {Keycode.Grave, "`"},
        {Keycode.Num0, "0"},
        {Keycode.Num1, "1"},
        {Keycode.Num2, "2"},
        {Keycode.Num3, "3"},
        {Keycode.Num4, "4"},
        {Keycode.Num5, "5"},
        {Keycode.Num6, "6"},
        {Keycode.Num7, "7"},
        {Keycode.Num8, "8"},
        {Keycode.Num9, "9"},
        {Keycode.Slash, "、"},
        {Keycode.Semicolon, "；"},
        {Keycode.LeftBracket, "【"},
        {Keycode.RightBracket, "】"},
        {Keycode.Apostrophe, "‘"},
        {Keycode.Equals, "="},
        {Keycode.Plus, "+"},
        {Keycode.Minus, "-"},
        {Keycode.Comma, "，"},
        {Keycode.Period, "。"},
        {Keycode.Backslash, "\\"},
        {Keycode.Escape, "esc"}
    };

   /// <summary>
   /// 使用SHIFT键转化字符的映射关系字典
   /// </summary>
   private static readonly Dictionary<string, string> PAIR_MAP = new Dictionary<string, string>()
        {
            { "；","：" },
            { "‘","“" },
            {"，","《" },
            {"。","》" },
            {"\\","|" },
            {"【","{" },
            {"】","}" },
            {"、","？" },
            {"1","！" },
            {"2","@" },
            {"3","#" },
            {"4","￥" },
            {"5","%" },
            {"6","…" },
            {"7","&" },
            {"8","*" },
            {"9","（" },
            {"0","）" }
        };

   /// <summary>
   /// English shifted forms, keyed by the CN_EN_MAP translation of the Chinese punctuation key.
   /// </summary>
   private static readonly Dictionary<string, string> EN_PAIR_MAP = new Dictionary<string, string>()
        {
            { ";",":" },
            { "'","\"" },
            {",","<" },
            {".",">" },
            {"\\","|" },
            {"[","{" },
            {"]","}" },
            {"/","?" },
            {"1","!" },
            {"2","@" },
            {"3","#" },
            {"4","$" },
            {"5","%" },
            {"6","^" },
            {"7","&" },
            {"8","*" },
            {"9","(" },
            {"0",")" }
        };
   #endregion

   #region 功能性按键的按键码
   public List<Keycode> FUNCTION_KEYCODES = new List<Keycode>()
    {
        Keycode.ShiftLeft,
        Keycode.ShiftRight,
        Keycode.AltLeft,
        Keycode.AltRight,
        Keycode.CtrlLeft,
        Keycode.CtrlRight,
        Keycode.CapsLock,
        Keycode.Tab,
        Keycode.ScrollLock,
        Keycode.MoveHome,
        Keycode.MoveEnd,
        Keycode.Break,
        Keycode.Insert,
        Keycode.PageUp,
        Keycode.PageDown,
        Keycode.F1,
        Keycode.F2,
        Keycode.F3,
        Keycode.F4,
        Keycode.F5,
        Keycode.F6,
        Keycode.F7,
        Keycode.F8,
        Keycode.F9,
        Keycode.F10,
        Keycode.F11,
        Keycode.F12,

        //-----方向
        Keycode.DpadUp,
        Keycode.DpadDown,
        Keycode.DpadLeft,
        Keycode.DpadRight
    };
   #endregion

   Handler _handler;
   const int MSG_REPEAT_DELETE = 2001;
   public KeyEventHandler(InputService service)
   {
      this._service = service;
      if (_handler == null)
      {
         // Each MSG_REPEAT_DELETE message deletes once and reposts itself every 50 ms until the
         // key-up removes it.
         _handler = new Handler((e) =>
         {
            if (e.What == MSG_REPEAT_DELETE)
            {
               _service.DealBack(false);
               Message message = Message.Obtain(_handler, MSG_REPEAT_DELETE);
               _handler?.SendMessageDelayed(message, 50);
            }
         });
      }
   }

   public void DealKeyEvent(Keycode keyCode,
  KeyEvent e, out bool handled)
   {
      handled = true;

      string key = keyCode.ToString().ToLower();
      if (_keyCharMap.ContainsKey(keyCode))
      {
         key = _keyCharMap[keyCode];
      }

      var enKey = key;
      // enKey is the English form of a Chinese punctuation key; it is used both for the KeyMap
      // lookup and for the config key lists.
      if (ConfigManager.CN_EN_MAP.ContainsKey(key))
      {
         enKey = ConfigManager.CN_EN_MAP[key];
      }
      // leadKey stays 0 when enKey is not in KeyMap, so the lead-key checks depend on 0 never
      // being a lead key.
      uint leadKey = 0;
      foreach (var cur_key in ConfigManager.KeyMap.Keys)
      {
         if (ConfigManager.KeyMap[cur_key] == enKey)
         {
            leadKey = cur_key;
            break;
         }
      }

      if (e.Action == KeyEventActions.Down)
      {

         if (FUNCTION_KEYCODES.Contains(keyCode))
         {
            handled = false;
            return;
         }
         if (e.IsCtrlPressed)
         {
            handled = false;
            return;
         }
         // Delete acts on key-down so there is no lag, and the first repeat comes after 400 ms. The
         // key's own auto-repeat downs are swallowed, so only one repeat runs.
         if ((key == "back" || key == "delete") && e.RepeatCount == 0)
         {
            _service.DealBack(false);


            //开启消息处理进行长按的重复操作
            _handler.SendMessageDelayed(new Message() { What = MSG_REPEAT_DELETE }, 400);
            return;
         }
      }
      else if (e.Action == KeyEventActions.Up)
      {
         Log.Error(InputService.TAG, "press key");

         // The English toggle fires before the function-key check, so a toggle key that is also in
         // that list still switches modes.
         if (ConfigManager.Current.KEY_ENG.Contains(key))
         {
            _service.CandiView.IsEngMode = !_service.CandiView.IsEngMode;
         }

         if (FUNCTION_KEYCODES.Contains(keyCode))
         {
            handled = false;
            return;
         }
         if (e.IsCtrlPressed)
         {
            handled = false;
            return;
         }

         // Paging keys page only while candidates are shown; otherwise they are typed.
         if (key == "-" && ImeEngine.Current.CandiList?.Count > 0)
         {
            _service.PrevPage();
            return;
         }

         if (key == "+" && ImeEngine.Current.CandiList?.Count > 0)
         {
            _service.NextPagce();
            return;
         }

         // Stopping the repeat on key-up is required; without it the handler keeps reposting the
         // message forever.
         if (key == "back" || key == "delete")
         {
            //停止消息处理进行长按的重复操作
            _handler.RemoveMessages(MSG_REPEAT_DELETE);
            return;
         }
         if (key == "enter")
         {
            _service.DealCommit();
            return;
         }

         // In English mode the toggle key itself is never typed as text.
         if (_service.CandiView != null && _service.CandiView.IsEngMode && !ConfigManager.Current.KEY_ENG.Contains(key))
         {
            if (key == "_")
               key = " ";
            if (e.IsShiftPressed)//若用户按的是大写
            {
               if (ConfigManager.CN_EN_MAP.TryGetValue(key, out string engRst))
               {
                  // EN_PAIR_MAP is looked up with the English form; an unmapped symbol falls back
                  // to key, which is still the Chinese character.
                  if (EN_PAIR_MAP.ContainsKey(engRst))
                  {
                     _service.PushString(EN_PAIR_MAP[engRst]);
                  }
                  else
                  {
                     _service.PushString(key);
                  }
               }
               else
               {
                  _service.PushString(key.ToUpper());
               }
            }
            else
            {
               if (ConfigManager.CN_EN_MAP.TryGetValue(key, out string tmp))
               {
                  _service.PushString(tmp);
               }
               else
               {
                  // The Shift test here is always false, because Shift was already handled above;
                  // only Alt and Ctrl can block this output.
                  if (!e.IsShiftPressed && !e.IsAltPressed && !e.IsCtrlPressed)
                     _service.PushString(e.IsCapsLockOn ? key.ToUpper() : key);
               }
            }
         }
         else if (!ConfigManager.Current.KEY_ENG.Contains(key))
         {
            if (e.IsShiftPressed)//若用户按的是大写
            {
               // A bare Shift press reports IsShiftPressed, so it is skipped here to avoid typing
               // "LSHIFT".
               if (keyCode == Keycode.ShiftLeft
                              || keyCode == Keycode.ShiftRight)
                  return;
               //处理Shift输出直接是符号
               if (PAIR_MAP.ContainsKey(key))
               {
                  _service.PushString(PAIR_MAP[key]);
               }
               else
               {
                  _service.PushString(key.ToUpper());
               }

            }
            else if ("`" == key)
            {
               _service.AppendOmniQuery();
            }
            else if (ConfigManager.Current.KEY_MY.Contains(enKey))
            {
               // key[0] takes only the first character, which is enough because code keys are
               // single letters.
               _service.AppendInputBuffer(key[0]);
            }
            else if (ConfigManager.Current.KEY_PUSH.Contains(enKey)
                                          && ImeEngine.Current.CandiList != null
                                          && ImeEngine.Current.CandiList.Count >= 1)//是上屏键
            {
               _service.PushScreen(ImeEngine.Current.CandiList, 0, true);
            }
            else if (ConfigManager.Current.KEY_PUSH2.Contains(enKey)
               && ImeEngine.Current.CandiList != null
                && ImeEngine.Current.CandiList.Count >= 2)//是上屏键
            {
               _service.PushScreen(ImeEngine.Current.CandiList, 1, true);
            }
            else if (ConfigManager.Current.KEY_PUSH3.Contains(enKey)
               && ImeEngine.Current.CandiList != null
                && ImeEngine.Current.CandiList.Count >= 3)//是上屏键
            {
               _service.PushScreen(ImeEngine.Current.CandiList, 2, true);
            }
            else if (ConfigManager.Current.KEY_PUSH4.Contains(enKey)
               && ImeEngine.Current.CandiList != null
                && ImeEngine.Current.CandiList.Count >= 4)//是上屏键
            {
               _service.PushScreen(ImeEngine.Current.CandiList, 3, true);
            }
            else if (keyCode >= Keycode.Num1
                           && keyCode <= Keycode.Num9
                           && ImeEngine.Current.CandiList != null
                            && ImeEngine.Current.CandiList.Count >= keyCode - Keycode.Num1 + 1)//是上屏键
            {
               _service.PushScreen(ImeEngine.Current.CandiList, keyCode - Keycode.Num1, true);
            }
            else if (ConfigManager.Current.KEY_CLEAN.Contains(enKey))
            {
               _service.ClearScreen();
            }
            else
            {
               // With no pending code, keys are output directly, except for a lead key, which
               // begins a lead-mode code.
               if (string.IsNullOrEmpty(_service.CurrentInputBuffer))
               {
                  if (key == "_")
                  {
                     _service.PushString(" ");
                     return;
                  }

                  //无此次作为进行过滤！
                  if (e.IsShiftPressed)
                  {
                     if (PAIR_MAP.ContainsKey(key))
                     {
                        _service.PushString(PAIR_MAP[key]);
                     }
                     return;
                  }

                  if (ConfigManager.Current.MabiaoFileConfig.LeadKeys.Contains(leadKey))
                  {
                     ImeEngine.Current.CurrentIemMode = ImeMode.Leader;
                     ImeEngine.Current.FirstCharIsLeadKey = true;
                     ImeEngine.Current.FirstKeyCode = leadKey;
                     // The apostrophe is the buffer marker for lead mode; ComputeCode later strips
                     // it through FirstCharIsLeadKey.
                     _service.AppendInputBuffer('\'');
                     return;
                  }
                  _service.PushString(key);
                  return;
               }
               else
               {
                  //确认候选字符
                  if (ConfigManager.Current.KEY_DING.Contains(enKey))
                  {
                     _service.DingString(key);
                     return;
                  }

                  if (ConfigManager.Current.MabiaoFileConfig.LeadKeys.Contains(leadKey))
                  {
                     // The first lead key commits the current top candidate with "'" as the next
                     // input; a repeated lead key while already in lead mode is appended as an
                     // ordinary code character.
                     if (ImeEngine.Current.CurrentIemMode != ImeMode.Leader)
                     {
                        ImeEngine.Current.CurrentIemMode = ImeMode.Leader;
                        ImeEngine.Current.FirstCharIsLeadKey = true;
                        ImeEngine.Current.FirstKeyCode = leadKey;
                        if (ImeEngine.Current.CandiList?.Count > 0)
                        {
                           _service.DingChar('\'', false, true);
                        }
                        else
                        {
                           _service.AppendInputBuffer('\'');
                        }

                     }
                     else
                     {
                        _service.AppendInputBuffer(enKey[0]);
                     }
                     return;
                  }

                  // Punctuation with pending code commits the candidate and the symbol together;
                  // keys not covered here are dropped without any output.
                  if (ConfigManager.EnSymbolList.Contains(enKey))
                  {
                     _service.DingString(key);
                     return;
                  }
               }
            }
         }
      }
   }
}
