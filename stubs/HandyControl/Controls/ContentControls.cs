// 替身（stand-in）：HandyControl 包（程序集 HandyControl，命名空间 HandyControl.Controls）的
// GotoTop、Tag、TransitioningContentControl。
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace HandyControl.Controls
{
    /// <summary>
    /// 回到顶部按钮：点击时把 <see cref="Target"/>（未设置时取所在的滚动视图）滚动到顶部
    /// </summary>
    public class GotoTop : Button
    {
        static GotoTop()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GotoTop), new FrameworkPropertyMetadata(typeof(GotoTop)));
        }

        public static readonly DependencyProperty TargetProperty = DependencyProperty.Register(
            nameof(Target), typeof(DependencyObject), typeof(GotoTop), new PropertyMetadata(null));

        /// <summary>
        /// 要滚动的元素（本身或其内部含 ScrollViewer）
        /// </summary>
        public DependencyObject Target
        {
            get => (DependencyObject)GetValue(TargetProperty);
            set => SetValue(TargetProperty, value);
        }

        protected override void OnClick()
        {
            base.OnClick();
            var scrollViewer = Target != null ? FindDescendant(Target) : FindAncestor(this);
            // This stub jumps straight to the top and the button never hides, whereas
            // HandyControl's GotoTop can animate the scroll and auto-hide near the top.
            scrollViewer?.ScrollToTop();
        }

        private static System.Windows.Controls.ScrollViewer FindAncestor(DependencyObject element)
        {
            for (var parent = VisualTreeHelper.GetParent(element); parent != null; parent = VisualTreeHelper.GetParent(parent))
            {
                if (parent is System.Windows.Controls.ScrollViewer scrollViewer) return scrollViewer;
            }
            return null;
        }

        private static System.Windows.Controls.ScrollViewer FindDescendant(DependencyObject element)
        {
            if (element is System.Windows.Controls.ScrollViewer scrollViewer) return scrollViewer;
            if (element is not Visual) return null;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                var found = FindDescendant(VisualTreeHelper.GetChild(element, i));
                if (found != null) return found;
            }
            return null;
        }
    }

    /// <summary>
    /// 标签（圆角边框里的内容）
    /// </summary>
    public class Tag : ContentControl
    {
        static Tag()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Tag), new FrameworkPropertyMetadata(typeof(Tag)));
        }
    }

    /// <summary>
    /// 过渡内容控件：加载、重新显示或内容改变时淡入
    /// </summary>
    public class TransitioningContentControl : ContentControl
    {
        public TransitioningContentControl()
        {
            Loaded += (s, e) => FadeIn();
            IsVisibleChanged += (s, e) =>
            {
                if ((bool)e.NewValue) FadeIn();
            };
        }

        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            if (IsLoaded) FadeIn();
        }

        private void FadeIn()
        {
            // Only a 300 ms fade-in is played here, whereas HandyControl's
            // TransitioningContentControl picks its transition from the TransitionMode property.
            BeginAnimation(OpacityProperty, new DoubleAnimation(0, 1, TimeSpan.FromMilliseconds(300)));
        }
    }
}
