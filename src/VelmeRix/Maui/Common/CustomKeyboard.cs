using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Android.Graphics;

namespace VelmeRix.Maui.Common
{
    /// <summary>
    /// 键盘
    /// </summary>
    internal class CustomKeyboard
    {
        /// <summary>
        /// 是否是用户自定义
        /// </summary>
        public bool IsMy { get; set; } = true;

        /// <summary>
        /// 键盘名
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 每个按键的默认宽度 
        /// </summary>
        public float DefaultWidth { get; set; }
        /// <summary>
        /// 每个按键的默认高度
        /// </summary>
        public float DefaultHeight { get; set; }
        /// <summary>
        /// 每个按键的默认横向间隔
        /// </summary>
        public float DefaultHGap{ get; set; } = 1;
        /// <summary>
        /// 每个按键的默认纵向间隔
        /// </summary>
        public float DefaultVGap { get; set; } = 1;
        /// <summary>
        /// 每个按键的默认颜色
        /// </summary>
        public Android.Graphics.Color[] DefaultColor { get; set; }

        /// <summary>
        /// 按键默认背景色
        /// </summary>
        public Android.Graphics.Color[] DefaultBackColor { get; set; }
        /// <summary>
        /// 按键候选区域的文字 X偏移
        /// </summary>
        public float CandiXOffset { get; set; } = 0;


        /// <summary>
        /// 一行候选的最多展示长度
        /// </summary>
        public float CandiMaxLength { get; set; }

        /// <summary>
        /// 展开候选的其他候选颜色
        /// </summary>
        public Android.Graphics.Color[] OtherCandiColor { get; set; }

        /// <summary>
        /// 按键悬浮提示的背景色
        /// </summary>
        public Android.Graphics.Color[] PreviewBackColor { get; set; }
        /// <summary>
        /// 按键悬浮提示的文字色
        /// </summary>
        public Android.Graphics.Color[] PreviewColor { get; set; }
        /// <summary>
        /// 键盘 键区背景图片
        /// </summary>
        public Bitmap[] BackImage { get; set; }
        /// <summary>
        /// 符号键盘功能键文本偏移  
        /// </summary>
        public float SmallXOffset1 { get; set; } = 0;
        /// <summary>
        /// 符号键盘小文本偏移
        /// </summary>
        public float SmallYOffset1 { get; set; } = 0;
        /// <summary>
        /// 符号键盘功能键文本偏移 
        /// </summary>
        public float SmallXOffset2 { get; set; } = 0;
        /// <summary>
        /// 符号键盘功能键文本偏移
        /// </summary>
        public float SmallYOffset2 { get; set; } = 0;
        /// <summary>
        /// 按键边框色
        /// </summary>
        public Android.Graphics.Color[] BtnBorderColor { get; set; }
        /// <summary>
        /// 按键背景色
        /// </summary>
        public Android.Graphics.Color[] BtnBackColor { get; set; }
        /// <summary>
        /// 按键按下后的背景色
        /// </summary>
        public Android.Graphics.Color[] BtnClickColor { get; set; }
        /// <summary>
        /// 按键小文本颜色
        /// </summary>
        public Android.Graphics.Color[] SmallColor { get; set; }
        /// <summary>
        /// 键盘自动大小写
        /// </summary>
        public bool IsUpperMode { get; set; } = false;
        /// <summary>
        /// 调整字母大小写
        /// </summary>
        public bool AdjustSymbol { get; set; } = false;
        /// <summary>
        /// 符号是否成对
        /// </summary>
        public bool PairSymbol { get; set; }
        /// <summary>
        /// 符号开启状态
        /// </summary>
        public bool AutoPairSymbol { get; set; }
        /// <summary>
        /// 键盘自动切换语言 true 为英文
        /// </summary>
        public bool IsEngMode { get; set; } = false;
        /// <summary>
        /// 键盘选中候选颜色
        /// </summary>
        public Android.Graphics.Color[] CandiSelColor { get; set; }
        /// <summary>
        /// 键盘候选编码颜色
        /// </summary>
        public Android.Graphics.Color[] CandiCodeColor { get; set; }
        /// <summary>
        /// Selected-candidate code color for the docked candidate bar, placed between
        /// CandiCodeColor and CandiOrderColor. FloatCandiSelCodeColor is the same-named setting for
        /// the floating window. Like the other color arrays here, it is null until assigned.
        /// </summary>
        public Android.Graphics.Color[] CandiSelCodeColor { get; set; }
        /// <summary>
        /// 键盘候选序号颜色
        /// </summary>
        public Android.Graphics.Color[] CandiOrderColor { get; set; }
        /// <summary>
        /// 键盘选中候选序号颜色
        /// </summary>
        public Android.Graphics.Color[] CandiSelOrderColor { get; set; }
        /// <summary>
        /// 键盘联想候选颜色
        /// </summary>
        public Android.Graphics.Color[] CandiAssocColor { get; set; }
        /// <summary>
        /// 键盘双语候选颜色
        /// </summary>
        public Android.Graphics.Color[] CandiDualColor { get; set; }
        /// <summary>
        /// 键盘候选颜色
        /// </summary>
        public Android.Graphics.Color[] CandiColor { get; set; }
        /// <summary>
        /// 键盘夜间候选颜色
        /// </summary>
        public Android.Graphics.Color[] CandiNightColor { get; set; }
        /// <summary>
        /// 键盘浮动编码颜色
        /// </summary>
        public Android.Graphics.Color[] FloatCodeColor { get; set; }
        /// <summary>
        /// 键盘浮动选中候选颜色
        /// </summary>
        public Android.Graphics.Color[] FloatCandiSelColor { get; set; }
        /// <summary>
        /// 键盘浮动候选编码颜色
        /// </summary>
        public Android.Graphics.Color[] FloatCandiCodeColor { get; set; }
        /// <summary>
        /// 键盘浮动选中候选编码颜色
        /// </summary>
        public Android.Graphics.Color[] FloatCandiSelCodeColor { get; set; }
        /// <summary>
        /// 键盘浮动候选序号颜色
        /// </summary>
        public Android.Graphics.Color[] FloatCandiOrderColor { get; set; }
        /// <summary>
        /// 键盘浮动选中候选序号颜色
        /// </summary>
        public Android.Graphics.Color[] FloatCandiSelOrderColor { get; set; }
        /// <summary>
        /// 键盘浮动联想候选颜色
        /// </summary>
        public Android.Graphics.Color[] FloatCandiAssocColor { get; set; }
        /// <summary>
        /// 键盘浮动双语候选颜色
        /// </summary>
        public Android.Graphics.Color[] FloatCandiDualColor { get; set; }
        /// <summary>
        /// 键盘浮动候选颜色
        /// </summary>
        public Android.Graphics.Color[] FloatCandiColor { get; set; }
        /// <summary>
        /// 键盘夜间浮动候选颜色
        /// </summary>
        public Android.Graphics.Color[] FloatCandiNightColor { get; set; }
        /// <summary>
        /// 按键按下后的 纵向偏移 用于导航键等的效果实现
        /// </summary>
        public float TouchYOffset { get; set; }
        /// <summary>
        /// 按键按下后的 横向偏移 用于导航键等的效果实现
        /// </summary>
        public float TouchXOffset { get; set; }
        /// <summary>
        /// 键盘圆角
        /// </summary>
        public float KeyboardRadius { get; set; }
        /// <summary>
        /// 按键候选区域的文字 Y偏移
        /// </summary>
        public float CandiYOffset { get; set; } = 0;

        /// <summary>
        /// 键盘候选区域的 分割块偏移
        /// </summary>
        public float CandiSpilt { get; set; }
        /// <summary>
        /// 键盘高度
        /// </summary>
        public float Height { get; set; }
        /// <summary>
        /// 键盘宽度
        /// </summary>
        public float Width { get; set; }
        /// <summary>
        /// 键盘按键
        /// </summary>
        public List<CustomKey> Keys { get; set; }
        /// <summary>
        /// 按键圆角率
        /// </summary>
        public float BtnRadius { get; set; }

        /// <summary>
        /// 是否有状态区域
        /// </summary>
        public bool HasStatusWin { get; set; }

        /// <summary>
        /// 键盘候选区域的高度
        /// </summary>
        public float CandiHeight { get; set; }

        /// <summary>
        /// 键盘状态区域高度
        /// </summary>
        public float StatusHeight { get; set; }


        /// <summary>
        /// 英文模式下显示的小文本符号
        /// </summary>
        public bool SpaceShowEngStatus { get; set; }

        /// <summary>
        /// 英文模式下 语言按键的文本大小
        /// </summary>
        public float SpaceEngSize { get; set; }

        /// <summary>
        /// 英文模式下 语言按键的 文本偏移
        /// </summary>
        public float SpaceEngXOffset { get; set; }

        /// <summary>
        /// 英文模式下 语言按键的 文本偏移
        /// </summary>
        public float SpaceEngYOffset { get; set; }

        /// <summary>
        /// Color array for the English-mode language-key text, which SpaceEngSize and the offsets
        /// above also size and position. It is null by default and shared with any clone made by
        /// CloneKeyboard.
        /// </summary>
        public Android.Graphics.Color[] SpaceEngColor { get; set; }
        /// <summary>
        /// 按键中间文字 X偏移
        /// </summary>
        public float TextXOffset { get; set; } = 0;

        /// <summary>
        /// 按键中间文字Y偏移
        /// </summary>
        public float TextYOffset { get; set; } = 0;

        /// <summary>
        /// Kept apart from HasStatusWin. Both default to false, and nothing in this class derives
        /// one from the other.
        /// </summary>
        public bool StatusRemoved { get; set; }

        /// <summary>
        /// 该按键是否根据 该行键盘按键数量 动态变化
        /// </summary>
        public bool Blob { get; set; }
        /// <summary>
        /// 安装横屏模式，按键多点触控时，左侧按键是否 展示文本 int 0 关闭 1 开启
        /// </summary>
        public int MultiTouchLeft { get; set; } = 0;
        /// <summary>
        /// 安装横屏模式，按键多点触控时，右侧按键是否 展示文本 int 0 关闭 1 开启
        /// </summary>
        public int MultiTouchRight { get; set; } = 0;

        /// <summary>
        /// 候选栏下 全候选区域的 文本大小
        /// </summary>
        public float AllCandiTextSize { get; set; }
        /// <summary>
        /// 候选栏下 全候选区域的 文本偏移
        /// </summary>
        public float AllCandiXOffset { get; set; }
        /// <summary>
        /// 候选栏下 全候选区域的 文本偏移
        /// </summary>
        public float AllCandiYOffset { get; set; }
        /// <summary>
        /// 候选栏下的子键按键 文本颜色
        /// </summary>
        public Android.Graphics.Color[] SubBtnTextColor { get; set; }
        /// <summary>
        /// 候选栏下的子键按键 背景颜色
        /// </summary>
        public Android.Graphics.Color[] SubBtnBackColor { get; set; }
        /// <summary>
        /// 候选栏下的子键按键 背景图片
        /// </summary>
        public Bitmap[] SubBtnBackImage { get; set; }
        /// <summary>
        /// 候选栏下的子键按键 边框颜色
        /// </summary>
        public Android.Graphics.Color[] SubBtnBorderColor { get; set; }
        /// <summary>
        /// 候选栏下的子键按键 按下背景色
        /// </summary>
        public Android.Graphics.Color[] SubBtnClickColor { get; set; }
        /// <summary>
        /// 候选栏下的子键按键 按下背景图片
        /// </summary>
        public Bitmap[] SubBtnClickImage { get; set; }
        /// <summary>
        /// 全部候选按键文本
        /// </summary>
        public string AllCandiButton { get; set; }
        /// <summary>
        /// 英文模式按键锁定后，切换为中文，再切换英文，英文键盘是否还原为小写
        /// </summary>
        public bool ResetEnFisrtBig { get;  set; } = false;

        /// <summary>
        /// 候选上方小编码文本偏移
        /// </summary>
        public int PreviewXOffset { get;  set; }
        /// <summary>
        /// Y partner of PreviewXOffset, covered by its summary. Both are ints, while most other
        /// text offsets in this class are floats.
        /// </summary>
        public int PreviewYOffset { get;  set; }
        /// <summary>
        /// 滑动音乐
        /// </summary>
        public string Music { get; set; }
        /// <summary>
        /// Null by default. Because it is an array, a clone made by CloneKeyboard shares the same
        /// float[] with the source, so changing one entry changes both.
        /// </summary>
        public float[] Volume { get; set; }
        /// <summary>
        /// 中文双击空格，切换为英文时，直接输入空格
        /// </summary>
        public bool BlockEngJump { get; set; } = false;
        /// <summary>
        /// 该键盘中 会触发自动返回到主键盘的按键 以 代码来区分
        /// </summary>
        public string BloackReturnToMainKeys { get; set; }
        /// <summary>
        /// 键盘是否绘制剪贴板间隔线
        /// </summary>
        public bool ClipDrawLine { get; set; }
        /// <summary>
        /// 剪贴板子按键 的文本偏移
        /// </summary>
        public float ClipXOffset { get; set; }
        /// <summary>
        /// 剪贴板子按键 的文本偏移
        /// </summary>
        public float ClipYOffset { get; set; }
        /// <summary>
        /// 剪贴板子按键 的文本大小
        /// </summary>
        public float ClipTextSize { get; set; }
        /// <summary>
        /// 剪贴板子按键 
        /// </summary>
        public string ClipBtns { get; set; }
        /// <summary>
        /// 全局按键背景图片
        /// </summary>
        public Bitmap[] BtnBackImage { get; set; }
        /// <summary>
        /// 全局按键 按下图片
        /// </summary>
        public Bitmap[] BtnClickImage { get; set; }
        /// <summary>
        /// 键盘默认 按钮按下颜色
        /// </summary>
        public Android.Graphics.Color[] DefaultClickColor { get; set; }

        /// <summary>
        /// 剪贴板子分块左侧 留白
        /// </summary>
        public int ClipSpiltPaddingLeft { get; set; }

        /// <summary>
        /// 剪贴板子分块右侧 留白
        /// </summary>
        public int ClipSpiltPaddingRight { get; set; }

        /// <summary>
        /// 剪贴板子分块Y偏移
        /// </summary>
        public float ClipSpiltYOffset { get; set; }
        /// <summary>
        /// 剪贴板子分块文本大小
        /// </summary>
        public float ClipSpiltTextSize { get; set; }
        /// <summary>
        /// 剪贴板子分块按钮选中颜色
        /// </summary>
        public Android.Graphics.Color[] ClipSpiltBtnCheckColor { get; set; }
        /// <summary>
        /// 剪贴板子分块文本选中颜色
        /// </summary>
        public Android.Graphics.Color[] ClipSpiltTextCheckColor { get; set; }
        /// <summary>
        /// 按键文本大小
        /// </summary>
        public float TextSize { get; set; }
        /// <summary>
        /// 按键小文本大小
        /// </summary>
        public float SmallTextSize { get; set; }
        /// <summary>
        /// Has the same name as CustomKey.BlockReload, but nothing in this class ties the two
        /// together. Each defaults to false and is set on its own.
        /// </summary>
        public bool BlockReload { get; set; }
        /// <summary>
        /// 全候选区域 留白
        /// </summary>
        public int AllCandiPaddingTop { get; set; }
        /// <summary>
        /// Together with AllCandiPaddingTop, these three make up the four padding values for the
        /// full-candidate area. The summary on the top value covers them all, and all four are ints
        /// that default to 0.
        /// </summary>
        public int AllCandiPaddingBottom { get; set; }
        public int AllCandiPaddingLeft { get; set; }
        public int AllCandiPaddingRight { get; set; }
        /// <summary>
        /// 剪贴板子按键 留白
        /// </summary>
        public int ClipPaddingTop { get; set; }
        /// <summary>
        /// Remaining sides of the clipboard sub-key padding begun by ClipPaddingTop; all ints,
        /// default 0.
        /// </summary>
        public int ClipPaddingBottom { get; set; }
        public int ClipPaddingLeft { get; set; }
        public int ClipPaddingRight { get; set; }
        /// <summary>
        /// 剪贴板子分块上下 留白
        /// </summary>
        public int ClipSpiltPaddingTop { get; set; }
        /// <summary>
        /// Bottom partner of ClipSpiltPaddingTop, covered by its summary; also an int that defaults
        /// to 0.
        /// </summary>
        public int ClipSpiltPaddingBottom { get; set; }
        /// <summary>
        /// 剪贴板分块子按键
        /// </summary>
        public string ClipSpiltBtns { get; set; }
        /// <summary>
        /// 符号面板 标签集
        /// </summary>
        public Dictionary<string,string> SymbolTabs { get; set; }
        /// <summary>
        /// 符号 按键面板的 按钮文本偏移
        /// </summary>
        public int SymbolXOffset { get; set; }
        /// <summary>
        /// 符号 按键面板的 按钮文本偏移
        /// </summary>
        public int SymbolYOffset { get; set; }
        /// <summary>
        /// 符号 按键面板的 按钮顶部留白
        /// </summary>
        public int SymbolPaddingTop { get; set; }
        /// <summary>
        /// 符号 按键面板的 按钮底部留白
        /// </summary>
        public int SymbolPaddingBottom { get; set; }
        /// <summary>
        /// 符号 按键面板的 按钮左侧留白
        /// </summary>
        public int SymbolPaddingLeft { get; set; }
        /// <summary>
        /// 符号 按键面板的 按钮右侧留白
        /// </summary>
        public int SymbolPaddingRight { get; set; }
        /// <summary>
        /// 符号 按键面板的 按钮文本大小
        /// </summary>
        public float SymbolTextSize { get; set; }
        /// <summary>
        /// 符号面板按键
        /// </summary>
        public string SymbolBtns { get; set; }
        /// <summary>
        /// 符号面板 按键子面板 按钮文本大小
        /// </summary>
        public float SubBtnTextSize { get; set; }
        /// <summary>
        /// 符号面板标签的文本大小
        /// </summary>
        public float TabTextSize { get; set; }
        /// <summary>
        /// 符号面板标签 顶部留白
        /// </summary>
        public int TabPaddingTop { get; set; }
        /// <summary>
        /// 符号面板标签 底部留白
        /// </summary>
        public int TabPaddingBottom { get; set; }
        /// <summary>
        /// 符号面板标签 左侧留白
        /// </summary>
        public int TabPaddingLeft { get; set; }
        /// <summary>
        /// 符号面板标签 右侧留白
        /// </summary>
        public int TabPaddingRight { get; set; }
        /// <summary>
        /// 符号面板标签 按钮 圆角
        /// </summary>
        public float TabRadius { get; set; }
        /// <summary>
        /// 符号面板子面板 圆角
        /// </summary>
        public float SubContentRadius { get; set; }
        /// <summary>
        /// 符号面标签 背景色
        /// </summary>
        public Android.Graphics.Color[] TabBackColor { get; set; }
        /// <summary>
        /// 符号面板子面板 背景色
        /// </summary>
        public Android.Graphics.Color[] SubContentBackColor { get; set; }
        /// <summary>
        /// 符号测面板背景图片
        /// </summary>
        public Bitmap[] SubContentBackImage { get; set; }
        /// <summary>
        /// 符号面板标签 选中后背景色
        /// </summary>
        public Android.Graphics.Color[] TabCheckedColor { get; set; }
        /// <summary>
        /// 符号面板 子面板 按键 圆角
        /// </summary>
        public float SubBtnRadius { get; set; }
        /// <summary>
        /// 符号面板子按钮宽度
        /// </summary>
        public float SubBtnWidth { get; set; }
        /// <summary>
        /// 符号面板子按钮高度
        /// </summary>
        public float SubBtnHeight { get; set; }
        /// <summary>
        /// 符号面板子按钮内部边距 顶部
        /// </summary>
        public int SubBtnPaddingTop { get; set; }
        /// <summary>
        /// 符号面板子按钮内部边距 底部
        /// </summary>
        public int SubBtnPaddingBottom { get; set; }
        /// <summary>
        /// 符号面板子按钮内部边距 左侧
        /// </summary>
        public int SubBtnPaddingLeft { get; set; }
        /// <summary>
        /// 符号面板子按钮内部边距 右侧
        /// </summary>
        public int SubBtnPaddingRight { get; set; }
        /// <summary>
        /// 符号面板子面板按钮 最小宽度
        /// </summary>
        public float ItemMinWidth { get; set; }
        /// <summary>
        /// 符号面板子面板按钮 最小高度
        /// </summary>
        public float ItemMinHeight { get; set; }
        /// <summary>
        /// 符号面板子面板 按钮背景色
        /// </summary>
        public Android.Graphics.Color[] TabItemColor { get; set; }
        /// <summary>
        /// 符号面板子面板 左侧留白
        /// </summary>
        public int SubPaddingLeft { get; set; }
        /// <summary>
        /// 符号面板子面板 右侧留白
        /// </summary>
        public int SubPaddingRight { get; set; }
        /// <summary>
        /// 符号面板子面板 子按键的文本色
        /// </summary>
        public Android.Graphics.Color[] ItemTextColor { get; set; }
        /// <summary>
        /// 符号面板子面板 底部留白
        /// </summary>
        public int SubPaddingBottom { get; set; }
        /// <summary>
        /// 符号面板子面板 顶部留白
        /// </summary>
        public int SubContentPaddingTop { get; set; }
        /// <summary>
        /// 符号面板子面板 底部留白
        /// </summary>
        public int SubContentPaddingBottom { get; set; }
        /// <summary>
        /// 符号面板子面板 左侧留白
        /// </summary>
        public int SubContentPaddingLeft { get; set; }
        /// <summary>
        /// 符号面板子面板 右侧留白
        /// </summary>
        public int SubContentPaddingRight { get; set; }
        /// <summary>
        /// 符号面板 按键的 偏移
        /// </summary>
        public int SymbolXOffset2 { get; set; }
        /// <summary>
        /// 符号面板 子按钮的 顶部留白
        /// </summary>
        public int SubPaddingTop { get; set; }
        /// <summary>
        /// 符号面板 标签 按钮的 偏移
        /// </summary>
        public int TabXOffset { get; set; }
        /// <summary>
        /// 符号面板 标签 按钮的 偏移
        /// </summary>
        public int TabYOffset { get; set; }
        /// <summary>
        /// 剪贴板子分块 间隔线颜色
        /// </summary>
        public Android.Graphics.Color[] ClipLineColor { get; set; }
        /// <summary>
        /// 命令按键的子按键 外边距 Left
        /// </summary>
        public int ItemMarginLeft { get; set; }
        /// <summary>
        /// 命令按键的子按键 外边距 Right
        /// </summary>
        public int ItemMarginRight { get; set; }
        /// <summary>
        /// 命令按键的子按键 外边距 Top
        /// </summary>
        public int ItemMarginTop { get; set; }
        /// <summary>
        /// 命令按键的子按键 外边距 Bottom
        /// </summary>
        public int ItemMarginBottom { get; set; }
        /// <summary>
        /// 键盘候选区域 全部候选按键的文本颜色
        /// </summary>
        public Android.Graphics.Color[] AllCandiCodeColor { get; set; }
        /// <summary>
        /// 浮动编码区域 编码文本偏移
        /// </summary>
        public int FloatCodeXOffset { get; set; }
        /// <summary>
        /// 浮动编码区域 编码文本 Y偏移
        /// </summary>
        public int FloatCodeYOffset { get; set; }
        /// <summary>
        /// 浮动编码区域 上部留白
        /// </summary>
        public int FloatCodePaddingTop { get; set; }
        /// <summary>
        /// 浮动编码区域 下部留白
        /// </summary>
        public int FloatCodePaddingBottom { get; set; }
        /// <summary>
        /// 浮动编码区域 左侧留白
        /// </summary>
        public int FloatCodePaddingLeft { get; set; }
        /// <summary>
        /// 浮动编码区域 右侧留白
        /// </summary>
        public int FloatCodePaddingRight { get; set; }
        /// <summary>
        /// 浮动编码区域 文本大小
        /// </summary>
        public int FloatCodeTextSize { get; set; }
        /// <summary>
        /// 浮动编码区域背景 圆角
        /// </summary>
        public int FloatCodeBackRadius { get; set; }
        /// <summary>
        /// 浮动候选区域 候选文本偏移
        /// </summary>
        public int FloatCandiXOffset { get; set; }
        /// <summary>
        /// 浮动候选区域 候选文本偏移
        /// </summary>
        public int FloatCandiYOffset { get; set; }
        /// <summary>
        /// 浮动候选区域 背景块 上部留白
        /// </summary>
        public int FloatCandiPaddingTop { get; set; }
        /// <summary>
        /// 浮动候选区域 背景块 下部留白
        /// </summary>
        public int FloatCandiPaddingBottom { get; set; }
        /// <summary>
        /// 浮动候选区域 背景块 左侧留白
        /// </summary>
        public int FloatCandiPaddingLeft { get; set; }
        /// <summary>
        /// 浮动候选区域 背景块 右侧留白
        /// </summary>
        public int FloatCandiPaddingRight { get; set; }
        /// <summary>
        /// 浮动候选区域 候选文本 大小
        /// </summary>
        public int FloatCandiTextSize { get; set; }
        /// <summary>
        /// 浮动候选区域 背景块背景色
        /// </summary>
        public Android.Graphics.Color[] FloatCandiBackgroundColor { get; set; }
        /// <summary>
        /// 浮动编码区域背景块 背景色
        /// </summary>
        public Android.Graphics.Color[] FloatCodeBackgroundColor { get; set; }
        /// <summary>
        /// 浮动候选区域 背景块 圆角
        /// </summary>
        public int FloatCandiBackRadius { get; set; }
        /// <summary>
        /// 浮动候选区域 候选编码文本大小
        /// </summary>
        public int FloatCandiCodeSize { get; set; }
        /// <summary>
        /// 浮动候选区域 候选序号文本大小
        /// </summary>
        public int FloatCandiOrderSize { get; set; }
        /// <summary>
        /// 浮动候选区域 对码序号文本 X偏移
        /// </summary>
        public int FloatCheckXOffset { get; set; }
        /// <summary>
        /// 浮动候选区域 对码序号文本 Y偏移
        /// </summary>
        public int FloatCheckYOffset { get; set; }

        /// <summary>
        /// 浮动编码区域背景 最小宽度
        /// </summary>
        public int FloatCodeMinWidth { get; set; }

        /// <summary>
        /// 浮动编码区域背景 最小高度
        /// </summary>
        public int FloatCodeMinHeight { get; set; }
        /// <summary>
        /// 浮动候选区域背景 最小宽度
        /// </summary>
        public int FloatCandiMinWidth { get; set; }
        /// <summary>
        /// 浮动候选区域背景 最小高度
        /// </summary>
        public int FloatCandiMinHeight { get; set; }
        /// <summary>
        /// 竖排候选区域背景 最小宽度
        /// </summary>
        public float CandiMinWidth { get; set; }
        /// <summary>
        /// 竖排候选区域背景 最小高度
        /// </summary>
        public float CandiMinHeight { get; set; }

        /// <summary>
        /// 默认标签区域背景 最小宽度
        /// </summary>
        public float TabMinWidth { get; set; }
        /// <summary>
        /// 默认标签区域背景 最小高度
        /// </summary>
        public float TabMinHeight { get; set; }
        /// <summary>
        /// 剪贴板分块背景 最小高度
        /// </summary>
        public float ClipMinHeight { get; set; }
        /// <summary>
        /// 浮动候选区域背景 阴影高度
        /// </summary>
        public float FloatCandiElevation { get; set; }
        /// <summary>
        /// 浮动区域背景 背景块间隔
        /// </summary>
        public int FloatShadowMargin { get; set; }
        /// <summary>
        /// 浮动区域背景 背景块 阴影
        /// </summary>
        public int FloatShadowRadius { get; set; }
        /// <summary>
        /// 浮动候选区域背景边框 宽度
        /// </summary>
        public int FloatCandiBorderWidth { get; set; }
        /// <summary>
        /// 浮动候选编码区域背景边框 宽度
        /// </summary>
        public int FloatCodeBorderWidth { get; set; }
        /// <summary>
        /// 浮动候选编码区域背景边框 色
        /// </summary>
        public Android.Graphics.Color[] FloatCodeBorderColor { get; set; }
        /// <summary>
        /// 浮动候选候选区域背景边框 色
        /// </summary>
        public Android.Graphics.Color[] FloatCandiBorderColor { get; set; }
        /// <summary>
        /// 子按键面板 子按键边框宽度
        /// </summary>
        public int SubBtnBorderWidth { get; set; }
        /// <summary>
        /// 键盘按键区域背景色
        /// </summary>
        public Android.Graphics.Color[] KeyRegionBackColor { get; set; }
        /// <summary>
        /// 键盘按键区域背景图片
        /// </summary>
        public Bitmap[] KeyRegionBackImage { get; set; }
        /// <summary>
        /// 键盘状态区域背景色
        /// </summary>
        public Android.Graphics.Color[] StatusBackColor { get; set; }
        /// <summary>
        /// 键盘状态区域背景 背景图片
        /// </summary>
        public Bitmap[] StatusBackImage { get; set; }
        /// <summary>
        /// 键盘状态区域背景 背景圆角
        /// </summary>
        public int StatusRadius { get; set; }
        /// <summary>
        /// 键盘按键区域背景 圆角
        /// </summary>
        public int KeyRegionRadius { get; set; }
        /// <summary>
        /// 键盘状态区域背景 上部内间距
        /// </summary>
        public float StatusPaddingtop { get; set; }
        /// <summary>
        /// 键盘状态区域背景 左侧内间距
        /// </summary>
        public float StatusPaddingLeft { get; set; }
        /// <summary>
        /// 键盘状态区域背景 右侧内间距
        /// </summary>
        public float StatusPaddingRight { get; set; }
        /// <summary>
        /// 键盘按键区域 上侧内间距
        /// </summary>
        public float KeyRegionPaddingTop { get; set; }
        /// <summary>
        /// 键盘按键区域 左侧内间距
        /// </summary>
        public float KeyRegionPaddingLeft { get; set; }
        /// <summary>
        /// 键盘按键区域 右侧内间距
        /// </summary>
        public float KeyRegionPaddingRight { get; set; }
        /// <summary>
        /// 键盘按键区域 下 内间距
        /// </summary>
        public float KeyRegionPaddingBottom { get; set; }
        /// <summary>
        /// 键盘状态区域背景 下部内间距
        /// </summary>
        public float StatusPaddingBottom { get; set; }
        /// <summary>
        /// 横屏空白区域默认X 偏移
        /// </summary>
        public int FloatDefaultXOffset { get; set; }
        /// <summary>
        /// 横屏空白区域默认Y偏移
        /// </summary>
        public int FloatDefaultYOffset { get; set; }
        /// <summary>
        /// 全局按键图片向左右扩展的宽度，一般用于约束 按键的边界动画
        /// </summary>
        public float ImageExtendWidth { get; set; } = 0;
        /// <summary>
        /// 全局按键的 大图标偏移
        /// </summary>
        public float IconYOffset { get; set; } = 0;
        /// <summary>
        /// 全局按键的 大图标偏移
        /// </summary>
        public float IconXOffset { get; set; } = 0;
        /// <summary>
        /// 全局按键的 小图标偏移
        /// </summary>
        public float SmallIconXOffset { get; set; } = 0;
        /// <summary>
        /// 全局按键的 小图标偏移
        /// </summary>
        public float SmallIconYOffset { get; set; } = 0;

        /// <summary>
        /// 按键点击后自动返回主键盘
        /// </summary>
        public bool AutoReturnMainKeyboard { get; set; } = true;

        /// <summary>
        /// 自动展开候选
        /// </summary>
        public int CandiAutoExpand { get; set; } = 10;

        /// <summary>
        /// 全候选 按键 格子是否与右侧 分割
        /// </summary>
        public bool AllCandiDrawLine { get; set; } = true;

        /// <summary>
        /// 按下后 按键背景颜色
        /// </summary>
        public Android.Graphics.Color[] BackLightColor { get; set; } = new[] { Android.Graphics.Color.Argb(80, 255, 255, 255), Android.Graphics.Color.Argb(80, 255, 255, 255) };

        /// <summary>
        /// 键盘布局设计器可修改键盘布局
        /// </summary>
        public bool ModifyKeyboardMode { get; set; } = true;
        /// <summary>
        /// 按键按下时边框
        /// </summary>
        public int BorderWidth { get; set; } = 3;
        /// <summary>
        /// 复制键盘时，是否自动平铺
        /// </summary>
        public bool AutoTile { get; set; } = true;
        /// <summary>
        /// 复制键盘时 ，是否显示上小下大的模式，还是上下大小
        /// </summary>
        public bool ShowSmall { get; set; } = true;

        /// <summary>
        /// 锁定状态下，不允许更改的 按键表， 以 key 键 文本 label 为索引
        /// </summary>
        public string LockBtns { get; set; } = "☑ ☒";

        /// <summary>
        /// Copies every layout and theme setting into a new keyboard but returns it with an empty
        /// key list. The copy is shallow. Only Keys gets a new object, so every other
        /// reference-typed setting still points at the source's instance. This includes the Color[]
        /// and Bitmap[] arrays, Volume and the SymbolTabs dictionary. Adding an entry to the
        /// clone's SymbolTabs, or recoloring one slot of its BtnBackColor, changes the source
        /// keyboard too. Assigning a whole new array or dictionary to one side keeps the two apart.
        /// </summary>
        public CustomKeyboard CloneKeyboard()
        {
            // The constructor runs every property initializer first: DefaultHGap 1, DefaultVGap 1,
            // BorderWidth 3, CandiAutoExpand 10, LockBtns, and a new two-entry BackLightColor
            // array of Argb(80, 255, 255, 255), which is white at 80 of 255 alpha, about 31%
            // opaque. The loop below then overwrites all of them with the source's values. None of
            // these defaults survive in the clone, and the clone ends up sharing the source's
            // BackLightColor array instead of owning the fresh one.
            CustomKeyboard keyboard = new CustomKeyboard();
            // Covers all public properties, so a property added later is cloned without changes to
            // this method. This holds only if the property has a public setter; a get-only
            // property would make SetValue throw on the first clone.
            var props = this.GetType().GetProperties();
            foreach (var prop in props)
            {
                // Ints, floats and bools are copied by value. Strings such as Name, ClipBtns,
                // SymbolBtns and LockBtns are shared but cannot be changed in place, so sharing
                // them is harmless. Arrays, lists and the dictionary are shared as described
                // above.
                var value = prop.GetValue(this);
                // On the pass that reaches Keys, this briefly gives the clone the source's own key
                // list. The step after the loop replaces it.
                prop.SetValue(keyboard, value);
            }
            // This must stay after the loop. If moved before it, the loop would put the source's
            // list back. Without this line, the clone and the source would hold one
            // List<CustomKey>, so adding or removing a key on either keyboard would change both.
            // The new list is empty, and keys are not cloned here; a caller that wants them must
            // add them, for example through CustomKey.CloneKey.
            keyboard.Keys = new List<CustomKey>();
            // The returned keyboard always has zero keys, whatever the source held. A source with
            // 30 keys gives a clone with 0, and the source keeps all 30.
            return keyboard;
        }
    }
}
