// 替身（stand-in）：HandyControl 包（程序集 HandyControl，命名空间 HandyControl.Controls）的 SimplePanel 与 SimpleStackPanel。
using System;
using System.Windows;
using System.Windows.Controls;

namespace HandyControl.Controls
{
    /// <summary>
    /// 简单面板：所有子元素叠放，各占满整个区域
    /// </summary>
    public class SimplePanel : Panel
    {
        protected override Size MeasureOverride(Size constraint)
        {
            var size = new Size();
            foreach (UIElement child in InternalChildren)
            {
                if (child == null) continue;
                child.Measure(constraint);
                size.Width = Math.Max(size.Width, child.DesiredSize.Width);
                size.Height = Math.Max(size.Height, child.DesiredSize.Height);
            }
            return size;
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            foreach (UIElement child in InternalChildren)
            {
                child?.Arrange(new Rect(arrangeSize));
            }
            return arrangeSize;
        }
    }

    /// <summary>
    /// 简单堆叠面板：按 <see cref="Orientation"/> 依次排列子元素，相邻元素之间留 <see cref="Spacing"/> 的间距
    /// </summary>
    public class SimpleStackPanel : Panel
    {
        public static readonly DependencyProperty OrientationProperty = StackPanel.OrientationProperty.AddOwner(
            typeof(SimpleStackPanel), new FrameworkPropertyMetadata(Orientation.Vertical, FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>
        /// 排列方向
        /// </summary>
        public Orientation Orientation
        {
            get => (Orientation)GetValue(OrientationProperty);
            set => SetValue(OrientationProperty, value);
        }

        public static readonly DependencyProperty SpacingProperty = DependencyProperty.Register(
            nameof(Spacing), typeof(double), typeof(SimpleStackPanel),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>
        /// 相邻两个可见子元素之间的间距
        /// </summary>
        public double Spacing
        {
            get => (double)GetValue(SpacingProperty);
            set => SetValue(SpacingProperty, value);
        }

        protected override Size MeasureOverride(Size constraint)
        {
            bool horizontal = Orientation == Orientation.Horizontal;
            var childConstraint = horizontal
                ? new Size(double.PositiveInfinity, constraint.Height)
                : new Size(constraint.Width, double.PositiveInfinity);
            double along = 0, across = 0;
            int visible = 0;
            foreach (UIElement child in InternalChildren)
            {
                if (child == null) continue;
                child.Measure(childConstraint);
                if (child.Visibility == Visibility.Collapsed) continue;
                visible++;
                var desired = child.DesiredSize;
                along += horizontal ? desired.Width : desired.Height;
                across = Math.Max(across, horizontal ? desired.Height : desired.Width);
            }
            if (visible > 1) along += Spacing * (visible - 1);
            return horizontal ? new Size(along, across) : new Size(across, along);
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            bool horizontal = Orientation == Orientation.Horizontal;
            double offset = 0;
            foreach (UIElement child in InternalChildren)
            {
                if (child == null || child.Visibility == Visibility.Collapsed) continue;
                var desired = child.DesiredSize;
                if (horizontal)
                {
                    child.Arrange(new Rect(offset, 0, desired.Width, Math.Max(arrangeSize.Height, desired.Height)));
                    offset += desired.Width + Spacing;
                }
                else
                {
                    child.Arrange(new Rect(0, offset, Math.Max(arrangeSize.Width, desired.Width), desired.Height));
                    offset += desired.Height + Spacing;
                }
            }
            return arrangeSize;
        }
    }
}
