/*
 * Declares the enums and interfaces shared across the input method, Java-bound Flexbox constant
 * sets, and a menu button that paints itself. The button reads every style value from the first
 * keyboard in Common.KeyboardLoader.Keyboards, both when it is built and on each redraw. A
 * night-mode flag taken from an InputService context picks index 0 or 1 in each paired colour or
 * image setting. Touch events change a pressed flag, and that flag switches the button between its
 * click style and its back style.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Text.Json.Serialization;
using System.Text.Json;
using System.Xml.Serialization;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using Java.Interop;
using Microsoft.Maui.Controls.Compatibility;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Controls;
using Microsoft.Maui;
using Cymeza.IMEWLConverter;
using Cymeza.IMEWLConverter.Builders;
using Cymeza.IMEWLConverter.Entities;
using Cymeza.IMEWLConverter.Generaters;
using Android.Util;
using Java.Lang;
using Java.Util;
using Microsoft.CSharp.RuntimeBinder;
using Android.InputMethodServices;
using Android.Views.InputMethods;
namespace VelmeRix.Maui
{
    // <attr name="showType" format="enum">
    //     <enum name="MainKeyboard" value="0"></enum>
    //     <enum name="Sublayout" value="1"></enum>
    // </attr>
    public enum ShowViewType
    {
        /// <summary>
        /// The implicit values 0 and 1 match the XML attr values listed above, so the order must
        /// stay the same as the attr.
        /// </summary>
        MainKeyboard,
        Sublayout
    }
    // <attr name="subLayoutType" format="enum">
    //     <enum name="AllCandi" value="0"></enum>
    //     <enum name="Clip" value="1"></enum>
    //     <enum name="SpiltClip" value="2"></enum>
    //     <enum name="Symbol" value="3"></enum>
    //     <enum name="TabMenu" value="4"></enum>
    // </attr>
    public enum SubLayoutType
    {
        /// <summary>
        /// AllCandi through TabMenu take 0 to 4 in order, which matches the attr. Inserting or
        /// reordering members would break the mapping for layouts that use the XML values.
        /// </summary>
        AllCandi,
        Clip,
        SpiltClip,
        Symbol,
        TabMenu
    }
}
namespace VelmeRix
{
    /// <summary>
    /// DOWN is an alias with the same value 0 as PUSH_WORD. A switch cannot have a case for both,
    /// and ToString on 0 may print either name.
    /// </summary>
    public enum UserOperation
    {
        //添加了一个字或词到已有Code里
        PUSH_WORD = 0,
        //添加了一个Code，该Code里不包含任何词
        KEYDOWN = 1,
        // Another name for PUSH_WORD: the history reads commits as DOWN.
        DOWN = 0
    }
    public enum CrossInputCommand
    {
        KeyEvent,
        InputText,
        FixInputText
    }
    /// <summary>
    /// Normal and Leader are implicitly 0 and 1, so the explicit Embed = 2 continues the same
    /// sequence.
    /// </summary>
    public enum ImeMode
    {
        Normal,
        Leader,
        Embed = 2
    }
    public enum KeyType
    {
        Enter,
        Backspace
    }
    /// <summary>
    /// The contract for a code-table store: add and remove entries keyed by code and text, cut text
    /// into an EmptyCutModel, and search.
    /// </summary>
    public interface IMaBiaoDb
    {
        int MaxCount { get; }
        void Remove(string code, string chinese);
        void Add(MaBiaoItem item);
        EmptyCutModel Cut(string text);
        /// <summary>
        /// phrase defaults to false (single characters only) and main to true when the caller omits them.
        /// </summary>
        IEnumerable<MaBiaoItem> Search(string text, int maxCount, bool all, bool phrase = false, bool main = true);
    }
    /// <summary>
    /// Each hook receives the running ImeEngine. The Before hooks return a value to their caller,
    /// while the After hooks return nothing.
    /// </summary>
    public interface IEngine
    {
        bool BeforeCut(string text, ImeEngine instance);
        void AfterCut(string text, ImeEngine instance);
        string BeforeQuery(string text, ImeEngine instance);
        void AfterQuery(string text, ImeEngine instance);
    }
    public interface ILogger
    {
        /// <summary>
        /// ex defaults to null, so a caller can log a message with no exception.
        /// </summary>
        void Log(string message, System.Exception ex = null);
    }
}
namespace Cymeza.IMEWLConverter.Entities
{
    /// <summary>
    /// The values are implicit and run from 0 in declaration order. Adding a member anywhere but
    /// the end shifts every later value, which matters if these values are stored.
    /// </summary>
    public enum CodeType
    {
        //自造词
        UserDefinePhrase,
        //搜狗五笔86
        Wubi,
        //搜狗98
        Wubi98,
        //搜狗王码五笔新世纪
        WubiNewAge,
        //搜狗郑码
        Zhengma,
        //搜狗仓颉五代
        Cangjie,
        //未知码
        Unknown,
        //用户自定义码表
        UserDefine,
        //全拼
        Pinyin,
        //永
        Yong,
        QingsongErbi,
        ChaoqiangErbi,
        ChaoqingYinxin,
        //英文
        English,
        //区位
        InnerCode,
        XiandaiErbi,
        //注音
        Zhuyin,
        TerraPinyin,
        //潮音
        Chaoyin,
        //表示词组没有编码
        NoCode
    }
    //词频排序的类型
    public enum SortType
    {
        Default,
        ByWord,
        ByCode,
        ByRank
    }
    public enum OperationSystem
    {
        Windows,
        MacOS,
        Linux
    }
    public enum PinyinType
    {
        //全拼
        FullPinyin,
        //微软双拼
        MsShuangpin,
        //小鹤双拼
        XiaoheShuangpin,
        //智能ABC双拼
        SmartABCShuangpin,
        //自然码
        NatureCode,
        //拼音加加(紫光)
        PinyinJiajia,
        //星空键道，方案由简道发布
        XingkongJiandao,
        //大牛双拼
        DaniuShuangpin,
        XiaolangShuangpin,
        ZiguangShuangpin
    }
    public enum BuildType
    {
        LeftContain,
        RightContain,
        None,
        FullContain
    }
    public enum ChineseTranslate
    {
        NotTrans,
        Trans2Chs,
        Trans2Cht
    }
}
namespace Com.Google.Android.Flexbox
{
    /// <summary>
    /// Register ties each constant to the Java field of that name. The int values here must equal
    /// the Java ones to be passed across the boundary.
    /// </summary>
    [Register("com/google/android/flexbox/AlignContent", "", "Com.Google.Android.Flexbox.IAlignContentInvoker")]
    public interface IAlignContent : Java.Lang.Annotation.IAnnotation, IJavaObject, IDisposable, IJavaPeerable
    {
        [Register("CENTER")] public const int Center = 2;
        [Register("FLEX_END")] public const int FlexEnd = 1;
        [Register("FLEX_START")]    public const int FlexStart = 0;
        [Register("SPACE_AROUND")] public const int SpaceAround = 4;
        [Register("SPACE_BETWEEN")] public const int SpaceBetween = 3;
        [Register("STRETCH")]   public const int Stretch = 5;
    }
}
namespace Com.Google.Android.Flexbox
{
    [Register("com/google/android/flexbox/AlignItems", "", "Com.Google.Android.Flexbox.IAlignItemsInvoker")]
    public interface IAlignItems : Java.Lang.Annotation.IAnnotation, IJavaObject, IDisposable, IJavaPeerable
    {
        [Register("BASELINE")] public const int Baseline = 3;
        [Register("CENTER")] public const int Center = 2;
        [Register("FLEX_END")] public const int FlexEnd = 1;
        [Register("FLEX_START")] public const int FlexStart = 0;
        /// <summary>
        /// Stretch is 4 here but 5 in IAlignContent, so constants from one set cannot stand in for
        /// another.
        /// </summary>
        [Register("STRETCH")] public const int Stretch = 4;
    }
}
namespace Com.Google.Android.Flexbox
{
    [Register("com/google/android/flexbox/AlignSelf", "", "Com.Google.Android.Flexbox.IAlignSelfInvoker")]
    public interface IAlignSelf : Java.Lang.Annotation.IAnnotation, IJavaObject, IDisposable, IJavaPeerable
    {
        /// <summary>
        /// AlignSelf repeats the AlignItems values and adds Auto at -1, outside their 0 to 4 range.
        /// </summary>
        [Register("AUTO")] public const int Auto = -1;
        [Register("BASELINE")] public const int Baseline = 3;
        [Register("CENTER")] public const int Center = 2;
        [Register("FLEX_END")] public const int FlexEnd = 1;
        [Register("FLEX_START")] public const int FlexStart = 0;
        [Register("STRETCH")] public const int Stretch = 4;
    }
}
namespace Com.Google.Android.Flexbox
{
    [Register("com/google/android/flexbox/FlexDirection", "", "Com.Google.Android.Flexbox.IFlexDirectionInvoker")]
    public interface IFlexDirection : Java.Lang.Annotation.IAnnotation, IJavaObject, IDisposable, IJavaPeerable
    {
        [Register("COLUMN")] public const int Column = 2;
        [Register("COLUMN_REVERSE")] public const int ColumnReverse = 3;
        [Register("ROW")] public const int Row = 0;
        [Register("ROW_REVERSE")] public const int RowReverse = 1;
    }
}
namespace Com.Google.Android.Flexbox
{
    [Register("com/google/android/flexbox/FlexWrap", "", "Com.Google.Android.Flexbox.IFlexWrapInvoker")]
    public interface IFlexWrap : Java.Lang.Annotation.IAnnotation, IJavaObject, IDisposable, IJavaPeerable
    {
        [Register("NOWRAP")] public const int Nowrap = 0;
        [Register("WRAP")] public const int Wrap = 1;
        [Register("WRAP_REVERSE")] public const int WrapReverse = 2;
    }
}
namespace Com.Google.Android.Flexbox
{
    [Register("com/google/android/flexbox/JustifyContent", "", "Com.Google.Android.Flexbox.IJustifyContentInvoker")]
    public interface IJustifyContent : Java.Lang.Annotation.IAnnotation, IJavaObject, IDisposable, IJavaPeerable
    {
        [Register("CENTER")] public const int Center = 2;
        [Register("FLEX_END")] public const int FlexEnd = 1;
        [Register("FLEX_START")] public const int FlexStart = 0;
        [Register("SPACE_AROUND")] public const int SpaceAround = 4;
        [Register("SPACE_BETWEEN")] public const int SpaceBetween = 3;
        /// <summary>
        /// SpaceEvenly at 5 appears only in JustifyContent, not in AlignContent.
        /// </summary>
        [Register("SPACE_EVENLY")] public const int SpaceEvenly = 5;
    }
}
namespace VelmeRix.Maui
{
    /// <summary>
    /// A button of the panels' menu, styled from the first keyboard's subbtn* settings: text size
    /// and colour, back colour or image, click colour or image, border, radius, size and padding.
    /// </summary>
    internal class CustomButtonView : Android.Widget.Button
    {
        /// <summary>
        /// The context is kept so that OnDraw can ask an InputService for night mode. Any other
        /// kind of context draws day colours.
        /// </summary>
        Context _context;
        /// <summary>
        /// This flag is set by OnTouchEvent and read by OnDraw to choose the click style over the
        /// back style.
        /// </summary>
        bool _pressed;
        /// <summary>
        /// One anti-aliased paint is reused for fill, border and text, so each drawing step sets
        /// its own style and colour first.
        /// </summary>
        readonly Android.Graphics.Paint _paint = new Android.Graphics.Paint(Android.Graphics.PaintFlags.AntiAlias);

        public CustomButtonView(Context context, SubLayoutType layoutType) : base(context)
        {
            _context = context;
            // The keyboard list needs at least one entry before a button is created, or this index
            // throws.
            var keyboard = Common.KeyboardLoader.Keyboards[0];
            // A size of zero or less leaves the Button's default text size in place.
            if (keyboard.SubBtnTextSize > 0)
            {
                SetTextSize(ComplexUnitType.Sp, keyboard.SubBtnTextSize);
            }
            SetPadding(keyboard.SubBtnPaddingLeft, keyboard.SubBtnPaddingTop, keyboard.SubBtnPaddingRight, keyboard.SubBtnPaddingBottom);
            // A width or height of zero or less falls back to WrapContent.
            LayoutParameters = new LinearLayout.LayoutParams(
                keyboard.SubBtnWidth > 0 ? (int)keyboard.SubBtnWidth : ViewGroup.LayoutParams.WrapContent,
                keyboard.SubBtnHeight > 0 ? (int)keyboard.SubBtnHeight : ViewGroup.LayoutParams.WrapContent);
            Gravity = GravityFlags.Center;
        }

        /// <summary>
        /// Down sets the pressed flag, and Up or Cancel clears it. Move events leave the flag as it
        /// is, and the base call keeps normal click handling.
        /// </summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            if (e.ActionMasked == MotionEventActions.Down || e.ActionMasked == MotionEventActions.Up || e.ActionMasked == MotionEventActions.Cancel)
            {
                _pressed = e.ActionMasked == MotionEventActions.Down;
                Invalidate();
            }
            return base.OnTouchEvent(e);
        }

        protected override void OnDraw(Android.Graphics.Canvas canvas)
        {
            var keyboard = Common.KeyboardLoader.Keyboards[0];
            // The result, 0 for day or 1 for night, indexes every paired SubBtn colour and image
            // array below.
            var night = (_context as InputService)?.CandiViewIsNightMode() == true ? 1 : 0;
            var rect = new Android.Graphics.RectF(0, 0, Width, Height);
            // The click image is used only when its entry for this mode exists; otherwise the back
            // image is used. The colour check on the next line tests only that the array is
            // non-null, not the entry.
            var image = _pressed && keyboard.SubBtnClickImage?[night] != null ? keyboard.SubBtnClickImage : keyboard.SubBtnBackImage;
            var back = _pressed && keyboard.SubBtnClickColor != null ? keyboard.SubBtnClickColor : keyboard.SubBtnBackColor;
            // An image takes priority over a colour and is stretched to fill the whole view. With
            // neither, no background is drawn.
            if (image?[night] != null)
            {
                canvas.DrawBitmap(image[night], null, rect, _paint);
            }
            else if (back != null)
            {
                _paint.SetStyle(Android.Graphics.Paint.Style.Fill);
                _paint.Color = back[night];
                canvas.DrawRoundRect(rect, keyboard.SubBtnRadius, keyboard.SubBtnRadius, _paint);
            }
            // The border is drawn over the background with the same corner radius. A stroke is
            // centred on the edge, so half its width falls outside the view.
            if (keyboard.SubBtnBorderWidth > 0 && keyboard.SubBtnBorderColor != null)
            {
                _paint.SetStyle(Android.Graphics.Paint.Style.Stroke);
                _paint.StrokeWidth = keyboard.SubBtnBorderWidth;
                _paint.Color = keyboard.SubBtnBorderColor[night];
                canvas.DrawRoundRect(rect, keyboard.SubBtnRadius, keyboard.SubBtnRadius, _paint);
            }
            // base.OnDraw is never called, so this text is the only label the button shows.
            if (!string.IsNullOrEmpty(Text))
            {
                _paint.SetStyle(Android.Graphics.Paint.Style.Fill);
                // The text falls back to black when no text colour is set.
                _paint.Color = keyboard.SubBtnTextColor?[night] ?? Android.Graphics.Color.Black;
                // TextSize is in pixels, so an Sp size set in the constructor is already converted
                // here.
                _paint.TextSize = TextSize;
                _paint.TextAlign = Android.Graphics.Paint.Align.Center;
                var metrics = _paint.GetFontMetrics();
                // Subtracting the average of ascent and descent centres the glyphs vertically. For
                // example, height 100, ascent -30 and descent 10 give a baseline of 50 + 10 = 60,
                // so the glyphs span 30 to 70.
                canvas.DrawText(Text, rect.CenterX(), rect.CenterY() - (metrics.Ascent + metrics.Descent) / 2, _paint);
            }
        }
    }
}
