// 替身（stand-in）：VirtualizingWrapPanel 包（程序集 VirtualizingWrapPanel，命名空间 WpfToolkit.Controls）的 GridView。
// 一个以网格（自动换行）排列项的 ListView；选择相关成员（SelectAll、UnselectAll、SelectedItems）继承自 ListView。
using System.Windows;
using System.Windows.Controls;

namespace WpfToolkit.Controls
{
    /// <summary>
    /// 网格排列、可多选的列表
    /// </summary>
    public class GridView : ListView
    {
        static GridView()
        {
            ItemsPanelProperty.OverrideMetadata(typeof(GridView),
                new FrameworkPropertyMetadata(new ItemsPanelTemplate(new FrameworkElementFactory(typeof(VirtualizingWrapPanel)))));
        }

        public GridView()
        {
            // 横向不滚动，面板才会按可见宽度换行
            ScrollViewer.SetHorizontalScrollBarVisibility(this, ScrollBarVisibility.Disabled);
        }
    }
}
