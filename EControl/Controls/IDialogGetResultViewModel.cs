namespace EControl.Controls;

/// <summary>
/// 由 <see cref="Dialog.ShowGetResult{T}"/> 显示、返回结果的对话框内容的视图模型（内容的 DataContext）
/// </summary>
/// <typeparam name="T">结果内容的类型</typeparam>
public interface IDialogGetResultViewModel<T>
{
    /// <summary>
    /// 显示该内容的对话框，显示时赋值，视图模型用它关闭对话框
    /// </summary>
    Dialog Dialog { get; set; }

    /// <summary>
    /// 对话框关闭时返回给调用者的结果
    /// </summary>
    DialogResult<T> Result { get; }
}
