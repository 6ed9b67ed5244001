using System.Collections.Generic;
using Android.Graphics;
using Jint.Native;
using Java.Math;
using Android.OS;

namespace VelmeRix.Maui.Common
{
    /// <summary>
    /// One on-screen key held as a mutable set of properties. Colors, images and icons are stored
    /// as arrays and codes as lists, so CloneKey copies only references to them, not their
    /// contents.
    /// </summary>
    internal class CustomKey
    {
        /// <summary>
        /// 是否是用户自定义
        /// </summary>
        public bool IsMy { get; set; } = true;

        /// <summary>
        /// 按键宽度
        /// </summary>
        public float Width { get; set; }

        /// <summary>
        /// 按键高度
        /// </summary>
        public float Height { get; set; }

        /// <summary>
        /// 按键代码
        /// 若该键为可操作键，则一定有 Code ，其值为正时，在捕捉到该键无长按操作后就可以直接传给 输入接口即可
        /// Code 为负时则有特定的意义：
        /// 当 code 为 -2， 则表示该键为输入法引导键，真实值为 LeadKeyCode 的值，需要代入引导键设定，有正确的引导指令才会输入真实键值
        /// 引导指令标准做法参考九键的组合拼音
        /// Code 为 -3 时，表示该键是宏键，需要代入 标准宏指令 解析，大部分属性都被赋值在 DrawKeyInfo 中，Code 值恒定为 -4
        /// Code 为 -4 时，表示该键是功能键
        /// Code 为 -6 时，表示该键是 数组键，需要代入引导键设定，判断输入引导键是否可以出现该键，去除不存在的数组键 以及 去除 当前按键模式下的多余数组键。
        /// Code 为 -7 时，表示该键是 位操作键，需要代入上次输入的引导键设定，和位操作逻辑来代替组合键的输入。
        /// code 为 -10，表示该键是原组成键，无法进行任何操作
        /// 数组键、组合键和 双语组合建议用 DisplayKeyInfo 来绘制
        /// </summary>
        public int Code { get; set; }

        /// <summary>
        /// 该键的 小文本，函数式键盘为按键小文本，正常键盘为 符号逻辑
        /// </summary>
        public string SmallLabel { get; set; }

        /// <summary>
        /// 按键按下的外侧颜色
        /// </summary>
        public Android.Graphics.Color[] Color { get; set; }

        /// <summary>
        /// 按键按下的内侧边颜色
        /// </summary>
        public Android.Graphics.Color[] BorderColor { get; set; }

        /// <summary>
        /// 按键按下的内侧颜色
        /// </summary>
        public Android.Graphics.Color[] BackColor { get; set; }

        /// <summary>
        /// 该键是否具有 滑动推送功能，默认在函数键盘或正常键盘，为按键喜爱下小文本，为不为 9 时即有用，
        /// 0左上角 1 上面 2 右上角 3 左边 4中间 5 右边 6 做下角，7 下面 8 右下角
        /// 9 则没有滑动推送功能
        /// </summary>
        public int Push { get; set; }

        /// <summary>
        /// 该推送功能代入的按键文本
        /// </summary>
        public List<string> PushTexts { get; set; } = new List<string>();

        /// <summary>
        /// 该键是否为引导键
        /// </summary>
        public bool Lead { get; set; }

        /// <summary>
        /// 引导键载入的按键
        /// </summary>
        public int LeadKeyCode { get; set; }

        /// <summary>
        /// 功能 键上执行的 js 脚本
        /// </summary>
        public string ToggleFunction { get; set; }

        /// <summary>
        /// 按键此时第一顺位代码，一般输出，数组键盘下使用使用，用于后续输入
        /// </summary>
        public List<int> Codes { get; set; }

        /// <summary>
        /// 按键此时显示名称，代入，数组文本，如果该为 null 则， 返回 按键真实码 转为 char 默认显示
        /// </summary>
        public string Label { get; set; }

        /// <summary>
        /// 该键是否是开关状态 1 是 , 0 为正常
        /// </summary>
        public int Toggle { get; set; } = 0;

        /// <summary>
        /// 该按键判定点偏移
        /// </summary>
        public float HGap { get; set; }

        /// <summary>
        /// 该按键判定点偏移
        /// </summary>
        public float VGap { get; set; }

        /// <summary>
        /// 该键 X偏移
        /// </summary>
        public float X { get; set; }

        /// <summary>
        /// 该键 Y偏移
        /// </summary>
        public float Y { get; set; }

        /// <summary>
        /// 是否使用默认的文本大小
        /// </summary>
        public bool UseDefaultTextSize { get; set; }

        /// <summary>
        /// 该键小文本颜色，重写按键颜色
        /// </summary>
        public Android.Graphics.Color[] SmallTextColor { get; set; }

        /// <summary>
        /// 是否值 显示 。，等符号文本，用于简化带有小文本的 符号按键
        /// </summary>
        public bool CombineKey { get; set; }

        /// <summary>
        /// 圆角，覆盖默认圆角
        /// </summary>
        public float Radius { get; set; }

        /// <summary>
        /// 按键按下后的背景色
        /// </summary>
        public Android.Graphics.Color[] BtnClickColor { get; set; }

        /// <summary>
        /// 按键文本，在引导键盘使用
        /// </summary>
        public string DisplayText { get; set; }

        /// <summary>
        /// 按键图标，大图标
        /// </summary>
        public Bitmap[] Icon { get; set; }

        /// <summary>
        /// 长按是否连击
        /// </summary>
        public bool Repeat { get; set; }

        /// <summary>
        /// 该键的 单语键盘文本的左侧留白 和右 边留白
        /// left 和 Right
        /// </summary>
        public int PaddingLeft { get; set; }
        /// <summary>
        /// Right-side partner of PaddingLeft; the summary above covers both.
        /// </summary>
        public int PaddingRight { get; set; }

        /// <summary>
        /// 使该键 在按下时闪烁
        /// </summary>
        public bool Ding { get; set; } = false;

        /// <summary>
        /// 按键按下点击图片
        /// </summary>
        public Bitmap[] BtnClickImage { get; set; }

        /// <summary>
        /// 按键背景图片
        /// </summary>
        public Bitmap[] BtnBackImage { get; set; }

        /// <summary>
        /// 符号键盘功能键文本偏移  
        /// </summary>
        public float SmallXOffset1 { get; set; }
        
        /// <summary>
        /// 符号键盘小文本偏移
        /// </summary>
        public float SmallYOffset1 { get; set; }

        /// <summary>
        /// 符号键盘功能键文本偏移 
        /// </summary>
        public float SmallXOffset2 { get; set; }
        
        /// <summary>
        /// 符号键盘功能键文本偏移
        /// </summary>
        public float SmallYOffset2 { get; set; }

        /// <summary>
        /// 按键中间文字 X偏移
        /// </summary>
        public float TextXOffset { get; set; } = 0;

        /// <summary>
        /// 按键中间文字Y偏移
        /// </summary>
        public float TextYOffset { get; set; } = 0;

        /// <summary>
        /// 该按键是否显示小字
        /// </summary>
        public bool ShowSmall { get; set; }

        /// <summary>
        /// 该按键文本是否根据 该行键盘按键数量 动态变化 
        /// </summary>
        public bool Blob { get; set; }
        /// <summary>
        /// 是否支持 多点
        /// </summary>
        public bool MultiTouch { get; set; }

        /// <summary>
        /// Declared nullable, unlike Codes. It stays null until assigned and, like Codes, is shared
        /// with any clone rather than copied.
        /// </summary>
        public List<int>? Codes1 { get; set; }

        /// <summary>
        /// Same rules as Codes1: null until assigned, and shared by reference with clones.
        /// </summary>
        public List<int>? Codes2 { get; set; }

        public int RawKey { get; set; }
        public int RawKeyType { get; set; }
        /// <summary>
        /// Runtime press state sits beside layout data, so CloneKey copies a key that is currently
        /// down as down.
        /// </summary>
        public bool IsKeyDown { get; set; }

        public string Music { get; set; }

        /// <summary>
        /// 按键的小图标，一般为 emoji或者 用于数组键图标
        /// </summary>
        public Bitmap[] SmallIcon { get; set; }

        /// <summary>
        /// 是否命令按键
        /// </summary>
        public int IsCommand { get; set; }

        /// <summary>
        /// 命令按键的命令字符串
        /// </summary>
        public string CommandStr { get; set; }


        /// <summary>
        /// 点击功能按键时的 颜色
        /// </summary>
        public Android.Graphics.Color[] TextClickColor { get; set; }

        /// <summary>
        /// 检查点式键的路径
        /// </summary>
        public string CheckPath { get; set; }

        /// <summary>
        /// 检查点式键的文本
        /// </summary>
        public string CheckedLabel { get; set; }

        /// <summary>
        /// 该按键点击后自动返回主键盘
        /// </summary>
        public bool AutoReturnMainKeyboard { get; set; }

        public bool IsLeadMy { get; set; } = false;
        public bool BlockReload { get;set; }
        public string LabelCmdStr { get; set; }
        public string UnMatchCommandStr { get; set; }
        public bool UseIcon { get;  set; }
        public float IconXOffset { get; set; } = 0;
        public float IconYOffset { get; set; } = 0;
        public float SmallIconXOffset { get; set; } = 0;
        public float SmallIconYOffset { get; set; } = 0;
        /// <summary>
        /// Like Icon, these arrays are shared between a key and its clones, so changing one element
        /// affects both.
        /// </summary>
        public Bitmap[] ClickIcon { get;  set; }
        public Bitmap[] SmallClickIcon { get;  set; }

        /// <summary>
        /// 按键文本大小
        /// </summary>
        public float TextSize { get; set; } = 46f;

        /// <summary>
        /// 按键小文本大小
        /// </summary>
        public float SmallTextSize { get; set; } = 18f;

        /// <summary>
        /// Defaults to -1, not 0. CloneKey carries the source's value over, so a clone starts at
        /// the same Position.
        /// </summary>
        public int Position { get; set; } = -1;

        /// <summary>
        /// Also starts at -1, and CloneKey copies it unchanged.
        /// </summary>
        public int ShowCandi { get; set; } = -1;

        /// <summary>
        /// Shallow copy built by reflection over every public property. Value types are duplicated,
        /// and every array and list is shared with the source.
        /// </summary>
        public CustomKey CloneKey()
        {
            CustomKey key = new CustomKey();
            // Every public property is both read and written, so each one needs a public setter. A
            // get-only property added later would make SetValue throw on the first clone.
            var props = this.GetType().GetProperties();
            foreach (var prop in props)
            {
                // Reference values are assigned as they are. The clone and the source hold the
                // same Color[], Bitmap[], List<int> and List<string> instances, so editing an
                // element through one shows up in the other. Assigning a new array or list to
                // either one separates them.
                var value = prop.GetValue(this);
                // Overwrites the initializers run by new CustomKey(). For example, the fresh
                // PushTexts list from the constructor is dropped in favour of the source's list.
                prop.SetValue(key, value);
            }
            return key;
        }

        public override string ToString()
        {
            // A null DisplayText becomes an empty string here. DisplayText "A" with Code -4 gives
            // "A--4", and a null DisplayText with Code 97 gives "-97".
            return $"{DisplayText}-{Code}";
        }
    }
}
