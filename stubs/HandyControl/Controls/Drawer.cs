// 替身（stand-in）：HandyControl 包（程序集 HandyControl，命名空间 HandyControl.Controls）的 Drawer（抽屉）。
// 打开时在所在窗口的装饰层上盖一层半透明遮罩，内容停靠在 Dock 指定的一边；点遮罩关闭。
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

namespace HandyControl.Controls
{
    /// <summary>
    /// 抽屉：<see cref="IsOpen"/> 为 true 时把 <see cref="Content"/> 显示在窗口的一侧
    /// </summary>
    [ContentProperty(nameof(Content))]
    public class Drawer : FrameworkElement
    {
        private ElementAdorner _adorner;
        private AdornerLayer _layer;
        private ContentPresenter _presenter;

        public Drawer()
        {
            Loaded += (s, e) =>
            {
                if (IsOpen) Open();
            };
            Unloaded += (s, e) => Close();
        }

        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register(
            nameof(IsOpen), typeof(bool), typeof(Drawer),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsOpenChanged));

        /// <summary>
        /// 是否打开
        /// </summary>
        public bool IsOpen
        {
            get => (bool)GetValue(IsOpenProperty);
            set => SetValue(IsOpenProperty, value);
        }

        public static readonly DependencyProperty DockProperty = DependencyProperty.Register(
            nameof(Dock), typeof(Dock), typeof(Drawer), new PropertyMetadata(Dock.Left));

        /// <summary>
        /// 停靠在窗口的哪一边
        /// </summary>
        public Dock Dock
        {
            get => (Dock)GetValue(DockProperty);
            set => SetValue(DockProperty, value);
        }

        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register(
            nameof(Content), typeof(object), typeof(Drawer), new PropertyMetadata(null, OnContentChanged));

        /// <summary>
        /// 抽屉里的内容
        /// </summary>
        public object Content
        {
            get => GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }

        protected override IEnumerator LogicalChildren =>
            Content != null ? new object[] { Content }.GetEnumerator() : base.LogicalChildren;

        private static void OnContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var drawer = (Drawer)d;
            drawer.RemoveLogicalChild(e.OldValue);
            drawer.AddLogicalChild(e.NewValue);
            if (drawer._presenter != null) drawer._presenter.Content = e.NewValue;
        }

        private static void OnIsOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var drawer = (Drawer)d;
            if ((bool)e.NewValue) drawer.Open();
            else drawer.Close();
        }

        private void Open()
        {
            if (_adorner != null || !IsLoaded) return;
            if (System.Windows.Window.GetWindow(this)?.Content is not UIElement root) return;
            _layer = AdornerLayer.GetAdornerLayer(root);
            if (_layer == null) return;

            var mask = new Border();
            mask.SetResourceReference(Border.BackgroundProperty, "DarkMaskBrush");
            // In this stub the mask is always shown and a click on it always closes the drawer,
            // whereas HandyControl makes both switchable with ShowMask and MaskCanClose.
            mask.MouseLeftButtonDown += (s, e) =>
            {
                IsOpen = false;
                e.Handled = true;
            };

            _presenter = new ContentPresenter { Content = Content };
            var panel = new Border { Child = _presenter, ClipToBounds = true };
            panel.SetResourceReference(Border.BackgroundProperty, "RegionBrush");
            switch (Dock)
            {
                case Dock.Left: panel.HorizontalAlignment = HorizontalAlignment.Left; break;
                case Dock.Right: panel.HorizontalAlignment = HorizontalAlignment.Right; break;
                case Dock.Top: panel.VerticalAlignment = VerticalAlignment.Top; break;
                default: panel.VerticalAlignment = VerticalAlignment.Bottom; break;
            }

            var container = new Grid();
            container.Children.Add(mask);
            container.Children.Add(panel);
            _adorner = new ElementAdorner(root, container);
            // The drawer appears at once in this stub, whereas HandyControl slides the panel in
            // with an animation.
            _layer.Add(_adorner);
        }

        private void Close()
        {
            // Closing removes the adorner immediately here, with no slide-out animation as in
            // HandyControl.
            if (_adorner == null) return;
            _layer?.Remove(_adorner);
            if (_presenter != null) _presenter.Content = null;
            _adorner = null;
            _presenter = null;
            _layer = null;
        }
    }

    /// <summary>
    /// 在装饰层上承载一个元素，铺满被装饰元素
    /// </summary>
    internal sealed class ElementAdorner : Adorner
    {
        private readonly UIElement _child;

        public ElementAdorner(UIElement adornedElement, UIElement child) : base(adornedElement)
        {
            _child = child;
            AddVisualChild(child);
        }

        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index) => _child;

        protected override Size MeasureOverride(Size constraint)
        {
            _child.Measure(AdornedElement.RenderSize);
            return AdornedElement.RenderSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            _child.Arrange(new Rect(finalSize));
            return finalSize;
        }
    }
}
