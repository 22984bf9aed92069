/*
 * Finds the first descendant of a type in a WPF visual tree, depth first. Each child is tested,
 * then its whole subtree is searched before the next sibling. So a match deep under the first
 * child wins over a direct later child.
 */
using System.Windows;

namespace eVideo.Tools.Helper
{
    /// <summary>
    /// 可视树查找
    /// </summary>
    public static class VisualTreeHelper
    {
        /// <summary>
        /// 在可视树中查找第一个指定类型的子元素（深度优先，不含自身）
        /// </summary>
        /// <typeparam name="T">子元素类型</typeparam>
        /// <param name="parent">父元素</param>
        /// <returns>找到的子元素，未找到返回null</returns>
        public static T FindVisualChildren<T>(DependencyObject parent) where T : DependencyObject
        {
            // A null parent returns null rather than reaching the WPF call.
            if (parent == null)
            {
                return null;
            }
            int count = System.Windows.Media.VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                var child = System.Windows.Media.VisualTreeHelper.GetChild(parent, i);
                if (child is T result)
                {
                    return result;
                }
                var descendant = FindVisualChildren<T>(child);
                if (descendant != null)
                {
                    return descendant;
                }
            }
            return null;
        }
    }
}
