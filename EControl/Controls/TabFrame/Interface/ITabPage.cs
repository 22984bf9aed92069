#nullable disable

namespace EControl.Controls.TabFrame.Interface;

/// <summary>
/// 可由 <see cref="TabFrameControl"/> 导航显示的页面
/// </summary>
public interface ITabPage
{
    /// <summary>
    /// 页面名称，注册与导航都以此名称为准
    /// </summary>
    string Name { get; }

    /// <summary>
    /// 页面显示后调用的操作，参数为导航参数（后退、前进时为该记录原来的参数）
    /// </summary>
    Action<object> NavigateContinueWithInvoke { get; }
}
