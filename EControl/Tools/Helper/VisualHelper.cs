/*
 * Finds elements by type in the visual tree. GetChild walks descendants breadth-first, and
 * GetParent walks ancestors, using the logical parent where there is no visual one.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace EControl.Tools.Helper;

/// <summary>
/// 可视化树帮助类
/// </summary>
public static class VisualHelper
{
    /// <summary>
    /// 查找最近的 <typeparamref name="T"/> 类型子元素（按层逐层查找，不含自身），找不到时返回 null
    /// </summary>
    public static T? GetChild<T>(DependencyObject? parent) where T : DependencyObject
    {
        if (parent == null) return null;
        (parent as FrameworkElement)?.ApplyTemplate();
        var queue = new Queue<DependencyObject>();
        Enqueue(queue, parent);
        while (queue.Count > 0)
        {
            var current = queue.Dequeue();
            // Breadth-first order returns the shallowest match, and at equal depth the one reached
            // first by child index.
            if (current is T found) return found;
            Enqueue(queue, current);
        }
        return null;
    }

    /// <summary>
    /// 查找最近的 <typeparamref name="T"/> 类型父元素（不含自身；可视化树断开处沿逻辑树，如弹出菜单），找不到时返回 null
    /// </summary>
    public static T? GetParent<T>(DependencyObject? child) where T : DependencyObject
    {
        var current = GetParentObject(child);
        while (current != null)
        {
            if (current is T found) return found;
            current = GetParentObject(current);
        }
        return null;
    }

    private static void Enqueue(Queue<DependencyObject> queue, DependencyObject parent)
    {
        // Objects that are neither Visual nor Visual3D are not passed to VisualTreeHelper and add
        // no children.
        if (parent is not (Visual or Visual3D)) return;
        var count = VisualTreeHelper.GetChildrenCount(parent);
        for (var i = 0; i < count; i++)
            queue.Enqueue(VisualTreeHelper.GetChild(parent, i));
    }

    private static DependencyObject? GetParentObject(DependencyObject? child)
    {
        if (child == null) return null;
        var parent = child is Visual or Visual3D ? VisualTreeHelper.GetParent(child) : null;
        // With no visual parent, e.g. at the root of a popup, the logical parent is used instead.
        return parent ?? LogicalTreeHelper.GetParent(child);
    }
}
