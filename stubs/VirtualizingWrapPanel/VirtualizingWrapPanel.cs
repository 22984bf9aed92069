// 替身（stand-in）：VirtualizingWrapPanel 包（程序集 VirtualizingWrapPanel，命名空间 WpfToolkit.Controls）的 VirtualizingWrapPanel。
// 替身不做虚拟化：按 WrapPanel 从左到右排列、满行换行（程序的列表是分页加载的，每页条目有限）。
using System.Windows.Controls;

namespace WpfToolkit.Controls
{
    /// <summary>
    /// 自动换行排列子项的面板，用在 ItemsPanelTemplate 中
    /// </summary>
    public class VirtualizingWrapPanel : WrapPanel
    {
    }
}
