// 替身（stand-in）：HandyControl 包（程序集 HandyControl，命名空间 HandyControl.Controls）的附加属性 InfoElement.Placeholder。
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace HandyControl.Controls
{
    /// <summary>
    /// 输入控件的附加信息
    /// </summary>
    public static class InfoElement
    {
        public static readonly DependencyProperty PlaceholderProperty = DependencyProperty.RegisterAttached(
            "Placeholder", typeof(string), typeof(InfoElement), new PropertyMetadata(null, OnPlaceholderChanged));

        /// <summary>
        /// 设置占位提示文字（文本框、密码框为空时以灰字显示）
        /// </summary>
        public static void SetPlaceholder(DependencyObject element, string value) => element.SetValue(PlaceholderProperty, value);

        public static string GetPlaceholder(DependencyObject element) => (string)element.GetValue(PlaceholderProperty);

        private static void OnPlaceholderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not Control control) return;
            if (e.OldValue == null && e.NewValue != null)
            {
                control.Loaded += (s, a) => PlaceholderAdorner.Attach(control);
                if (control is PasswordBox passwordBox) passwordBox.PasswordChanged += (s, a) => PlaceholderAdorner.Refresh(control);
                else if (control is System.Windows.Controls.Primitives.TextBoxBase textBox) textBox.TextChanged += (s, a) => PlaceholderAdorner.Refresh(control);
                if (control.IsLoaded) PlaceholderAdorner.Attach(control);
            }
            PlaceholderAdorner.Refresh(control);
        }
    }

    /// <summary>
    /// 输入框为空时在其上画占位文字
    /// </summary>
    internal sealed class PlaceholderAdorner : Adorner
    {
        private PlaceholderAdorner(UIElement adornedElement) : base(adornedElement)
        {
            IsHitTestVisible = false;
        }

        public static void Attach(Control control)
        {
            var layer = AdornerLayer.GetAdornerLayer(control);
            if (layer == null) return;
            var adorners = layer.GetAdorners(control);
            if (adorners != null)
            {
                foreach (var adorner in adorners)
                {
                    if (adorner is PlaceholderAdorner) return;
                }
            }
            layer.Add(new PlaceholderAdorner(control));
        }

        public static void Refresh(Control control)
        {
            var adorners = AdornerLayer.GetAdornerLayer(control)?.GetAdorners(control);
            if (adorners == null) return;
            foreach (var adorner in adorners)
            {
                if (adorner is PlaceholderAdorner) adorner.InvalidateVisual();
            }
        }

        /// <summary>
        /// Only TextBox and PasswordBox can show the placeholder in this stub, because any other
        /// control counts as not empty; in HandyControl the placeholder is built into the control
        /// styles, which also cover inputs such as ComboBox.
        /// </summary>
        private static bool IsEmpty(UIElement element) => element switch
        {
            PasswordBox passwordBox => passwordBox.Password.Length == 0,
            System.Windows.Controls.TextBox textBox => string.IsNullOrEmpty(textBox.Text),
            _ => false
        };

        protected override void OnRender(DrawingContext drawingContext)
        {
            var control = (Control)AdornedElement;
            string placeholder = InfoElement.GetPlaceholder(control);
            if (string.IsNullOrEmpty(placeholder) || !IsEmpty(control)) return;
            var text = new FormattedText(
                placeholder,
                CultureInfo.CurrentUICulture,
                control.FlowDirection,
                new Typeface(control.FontFamily, control.FontStyle, control.FontWeight, control.FontStretch),
                control.FontSize,
                Brushes.Gray,
                VisualTreeHelper.GetDpi(control).PixelsPerDip);
            double x = control.BorderThickness.Left + control.Padding.Left + 2;
            double y = (control.ActualHeight - text.Height) / 2;
            drawingContext.DrawText(text, new Point(x, y));
        }
    }
}
