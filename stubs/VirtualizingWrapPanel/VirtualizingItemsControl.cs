// 替身（stand-in）：VirtualizingWrapPanel 包（程序集 VirtualizingWrapPanel，命名空间 WpfToolkit.Controls）的 VirtualizingItemsControl。
// 模板（Themes/Generic.xaml）把 ItemsPresenter 包在 ScrollViewer 中：程序用 GetChild<ScrollViewer>/GetChild<ScrollBar> 找它。
using System.Windows;
using System.Windows.Controls;

namespace WpfToolkit.Controls
{
    /// <summary>
    /// 带滚动条并开启虚拟化的 ItemsControl
    /// </summary>
    public class VirtualizingItemsControl : ItemsControl
    {
        static VirtualizingItemsControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(VirtualizingItemsControl),
                new FrameworkPropertyMetadata(typeof(VirtualizingItemsControl)));
        }
    }
}
