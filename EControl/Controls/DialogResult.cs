namespace EControl.Controls;

/// <summary>
/// 对话框的结果
/// </summary>
/// <typeparam name="T">结果内容的类型</typeparam>
public class DialogResult<T>
{
    /// <summary>
    /// 是否点击了保存（确定）
    /// </summary>
    public bool IsSave { get; set; }

    /// <summary>
    /// 结果内容
    /// </summary>
    public T ResultContent { get; set; }
}
