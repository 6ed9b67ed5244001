namespace VelmeRix;



/// <summary>
/// 候选词区样式
/// </summary>
public class CandiFormStyle
{
}

/// <summary>
/// 备注区样式
/// </summary>
public class DictStyle
{
}

/// <summary>
/// 状态栏
/// </summary>
public class StatusStyle
{
}
/// <summary>
/// 预编辑区
/// </summary>
public class PreEditStyle
{
}
