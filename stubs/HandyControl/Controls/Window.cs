// 替身（stand-in）：HandyControl 包（程序集 HandyControl，命名空间 HandyControl.Controls）的 Window 与 GlowWindow。
// 程序只把它们当作窗口基类，用的都是 System.Windows.Window 的成员，所以这里是普通 WPF 窗口。
namespace HandyControl.Controls
{
    /// <summary>
    /// 窗口基类（替身：普通 WPF 窗口，外观由程序的样式决定）
    /// </summary>
    public class Window : System.Windows.Window
    {
    }

    /// <summary>
    /// 带发光边框的窗口（替身：与 <see cref="Window"/> 相同）
    /// </summary>
    public class GlowWindow : Window
    {
    }
}
