using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using System;
using System.Collections.Generic;

namespace VelmeRix.Maui;

/// <summary>
/// Single-line view for the code buffer; an empty buffer hides the candidates area instead of
/// drawing.
/// </summary>
public class CandiCodeView : View
{
   Context _context;
   private int _windowHeight;
   private int _windowWidth;
   private Paint _textPaint;
   public const String TAG = "VelmeRix";
   private string _showBuffer;
   private int _height = 15, _oldHeight = 0, _oldWidth = 0;

   public CandiCodeView(Context context) : base(context)
   {
      this._context = context;
      _windowHeight = context.Resources.DisplayMetrics.HeightPixels;
      _windowWidth = context.Resources.DisplayMetrics.WidthPixels;
      _textPaint = new Paint();
   }


   public void ShowBuffer(string buffer)
   {
      // The service is only reachable when the view was created with the InputService as its
      // context; otherwise the visibility is left unchanged.
      var service = _context as InputService;
      // An empty buffer leaves _showBuffer holding the previous text; only visibility changes, and
      // no redraw is requested.
      if (string.IsNullOrEmpty(buffer))
      {
         if (service != null)
            service.SetCandidatesViewShown(false);
      }
      else
      {
         if (service != null)
            service.SetCandidatesViewShown(true);
         _showBuffer = buffer;
         this.Invalidate();
      }
   }

   protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
   {
      int width = ResolveSize(_windowWidth, widthMeasureSpec);
      // The requested height is 15 px, but the parent's measure spec can override it.
      int height = ResolveSize(_height, heightMeasureSpec);

      // A redraw is requested only when the size actually changed, which avoids an invalidate loop
      // on every measure pass.
      if (width != _oldWidth || height != _oldHeight)
      {
         Invalidate();
      }
      this._oldWidth = width;
      this._oldHeight = height;
      SetMeasuredDimension(width, height);
   }



}

/// <summary>
/// Abstract contract for the candidate bar; the IntPtr constructor is needed so the Java runtime
/// can re-create the managed peer.
/// </summary>
abstract class BaseCandiView : View
{
   protected BaseCandiView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
   {
   }

   public BaseCandiView(Context context) : base(context)
   {
   }

   public BaseCandiView(Context context, IAttributeSet? attrs) : base(context, attrs)
   {
   }

   public BaseCandiView(Context context, IAttributeSet? attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
   {
   }

   public BaseCandiView(Context context, IAttributeSet? attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
   {
   }

   public virtual Common.CustomKeyboard Keyboard { get; set; }

   public virtual Android.Content.Res.Orientation Orientation { get; set; }
   public virtual bool IsEngMode { get; set; }

   /// <summary>
   /// 清空候选区域
   /// </summary>
   /// <param name="force">是否强制清除</param>
   /// <param name="drawCandi">是否额外需要将候选区域绘制候选文字</param>
   public abstract void CleanCandiRegion(bool force = true, bool drawCandi = false);

   /// <summary>
   /// 显示候选列表
   /// </summary>
   /// <param name="forceReturn">是否强制候选项重回正屏</param>
   public abstract void ShowCandiList(bool forceReturn = false);

   /// <summary>
   /// 切换到一个指定的键盘
   /// </summary>
   /// <param name="index">目标键盘的位置</param>
   /// <param name="force">是否强制切换</param>
   public abstract void ToggleKeyBoard(int index, bool force = false);

   /// <summary>
   /// 显示软键盘上方的剪切板（仅在启用了的情况下才会显示）
   /// </summary>
   public abstract void ShowClipboard();

   /// <summary>
   /// 显示回退后的默认候选状态
   /// </summary>
   public abstract void ResetToDefaultState();

   /// <summary>
   /// 重新设置装载到当前软键盘
   /// </summary>
   /// <param name="force"></param>
   public abstract void ReloadKeyBoard(bool force);

   /// <summary>
   /// 重新设置装载到当前软键盘
   /// </summary>
   /// <param name="index"></param>
   public abstract void ReloadKeyBoard(int index);

   /// <summary>
   /// 变更夜间模式
   /// </summary>
   public abstract void ChangeNightMode();
}

class CandiView : BaseCandiView
{
   Context _context;
   private bool _clean;
   private int _oldHeight = 0, _oldWidth = 0;
   private Paint _textPaint;
   private Paint _btnBackPaint;
   public const String TAG = "VelmeRix";
   private int _candiIndex;
   private bool _nightMode;
   private Typeface _fallbackType;
   private bool _drawCandi = true;

   protected CandiView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
   {
   }

   public CandiView(Context? context) : base(context)
   {
      this._context = context;

      // Requires KeyboardLoader.Keyboards to be loaded before this view is built, because
      // OnMeasure reads Keyboard sizes.
      this.Keyboard = Common.KeyboardLoader.Keyboards[0];
      _textPaint = new Paint();
      _textPaint.AntiAlias = true;
      _textPaint.TextAlign = Paint.Align.Center;
      // The size of 46 is immediately overwritten by the configured CandiTextSize below.
      _textPaint.TextSize = 46;
      _textPaint.Color = Color.Black;
      _textPaint.SetTypeface(Typeface.DefaultBold);
      _textPaint.TextSize = ConfigManager.Current.CandiTextSize;

      this._btnBackPaint = new Paint();
      this._btnBackPaint.SetStyle(Paint.Style.Fill);
      this._btnBackPaint.Color = Color.Chocolate;
   }

   /// <summary>
   /// The XML-inflation constructors leave the paints and Keyboard unset, so OnMeasure on such an
   /// instance would fail on Keyboard.
   /// </summary>
   public CandiView(Context? context, IAttributeSet? attrs) : base(context, attrs)
   {
   }

   public CandiView(Context? context, IAttributeSet? attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
   {
   }

   public CandiView(Context? context, IAttributeSet? attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
   {
   }

   /// <summary>
   /// 清空候选区域
   /// </summary>
   /// <param name="force">是否强制清除</param>
   /// <param name="drawCandi">是否额外需要将候选区域绘制候选文字</param>
   public override void CleanCandiRegion(bool force = true, bool drawCandi = false)
   {
      // The force argument is ignored; clearing happens only when drawCandi is false, and a call
      // with true does nothing.
      if (!drawCandi)
      {
         _drawCandi = false;
         _clean = true;

         Invalidate(0, 0, Width, Height);
      }
   }
   /// <summary>
   /// 显示候选列表
   /// </summary>
   /// <param name="forceReturn">是否强制候选项重回正屏</param>
   public override void ShowCandiList(bool forceReturn = false)
   {
      // This reverses CleanCandiRegion's flags; the forceReturn argument has no effect here.
      _drawCandi = true;
      _clean = false;
      Invalidate(0, 0, Width, Height);
   }

   /// <summary>
   /// 切换到一个指定的键盘
   /// </summary>
   /// <param name="index">目标键盘的位置</param>
   /// <param name="force">是否强制切换</param>
   public override void ToggleKeyBoard(int index, bool force = false)
   {

   }

   /// <summary>
   /// 显示软键盘上方的剪切板（仅在启用了的情况下才会显示）
   /// </summary>
   public override void ShowClipboard() { }
   /// <summary>
   /// 显示回退后的默认候选状态
   /// </summary>
   public override void ResetToDefaultState()
   {
   }


   /// <summary>
   /// 重新设置装载到当前软键盘
   /// </summary>
   /// <param name="force"></param>
   public override void ReloadKeyBoard(bool force) { }

   /// <summary>
   /// 重新设置装载到当前软键盘
   /// </summary>
   /// <param name="index"></param>
   public override void ReloadKeyBoard(int index) { }
   /// <summary>
   /// 变更夜间模式
   /// </summary>
   public override void ChangeNightMode() { }

   protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
   {
      int width = ResolveSize((int)Keyboard.Width, widthMeasureSpec);
      int height = ResolveSize((int)Keyboard.CandiHeight, heightMeasureSpec);

      if (width != _oldWidth || height != _oldHeight)
      {
         Invalidate();
      }
      this._oldWidth = width;
      this._oldHeight = height;
      SetMeasuredDimension(width, height);
   }

   /// <summary>
   /// Builds the hint text by removing from code the characters at positions the user already
   /// typed. It returns empty unless ImeMode is 2 and hinting is enabled.
   /// </summary>
   private string ComputeCode(string code)
   {
      var typedCode = ImeEngine.Current.CurrentText;
      // A leading lead-key character is not part of the code, so it is removed before positions
      // are compared.
      if (ImeEngine.Current.FirstCharIsLeadKey && !string.IsNullOrEmpty(typedCode))
      {
         typedCode = typedCode.Substring(1);
      }
      string hintCode = string.Empty;
      if (ConfigManager.Current.HintCodeLength != -1 && ConfigManager.Current.ImeMode == 2 && typedCode != null)
      {
         // When HintCodeLength is 1, the hint is always shown; otherwise it appears only once the
         // typed length reaches the configured length.
         if (ConfigManager.Current.HintCodeLength == 1 || typedCode.Length >= ConfigManager.Current.HintCodeLength)
         {
            var keystr = typedCode;
            code = code.Replace("#固", "").Replace("$_", "");
            // Removal runs from right to left so earlier indices stay valid. With typed "ab" and
            // code "abcd", index 1 then index 0 are removed, which gives "cd".
            for (int i = keystr.Length - 1; i >= 0; i--)
            {
               // A backtick is a wildcard position, so its code character stays in the hint.
               if (keystr[i] != '`')
               {
                  if (code.Length > i)
                     code = code.Remove(i, 1);
               }
            }
            hintCode = code;
         }
      }
      return hintCode;
   }
}
