// 替身（stand-in）：HandyControl 包（程序集 HandyControl，命名空间 HandyControl.Controls）的 Rate（星级评分）。
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using HandyControl.Data;

namespace HandyControl.Controls
{
    /// <summary>
    /// 星级评分：一排 5 颗星，点击第 n 颗把 <see cref="Value"/> 设为 n，值改变时引发 <see cref="ValueChanged"/>
    /// </summary>
    [TemplatePart(Name = PanelPartName, Type = typeof(Panel))]
    public class Rate : Control
    {
        private const string PanelPartName = "PART_Panel";
        /// <summary>
        /// The star count is fixed at five, and Value is clamped to 0 through 5. HandyControl's
        /// Rate takes the count from its Count property and also offers AllowHalf and AllowClear,
        /// which this stub lacks.
        /// </summary>
        private const int StarCount = 5;

        private static readonly Brush StarOnBrush = CreateFrozenBrush(Color.FromRgb(0xF5, 0xA6, 0x23));
        private static readonly Brush StarOffBrush = CreateFrozenBrush(Color.FromRgb(0xC8, 0xC8, 0xC8));

        private Panel _panel;

        static Rate()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Rate), new FrameworkPropertyMetadata(typeof(Rate)));
        }

        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent(
            nameof(ValueChanged), RoutingStrategy.Bubble, typeof(EventHandler<FunctionEventArgs<double>>), typeof(Rate));

        /// <summary>
        /// 评分改变（Info 为新评分）
        /// </summary>
        public event EventHandler<FunctionEventArgs<double>> ValueChanged
        {
            add => AddHandler(ValueChangedEvent, value);
            remove => RemoveHandler(ValueChangedEvent, value);
        }

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(double), typeof(Rate),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged,
                (d, v) => Math.Max(0, Math.Min(StarCount, (double)v))));

        /// <summary>
        /// 评分（0 到 5）
        /// </summary>
        public double Value
        {
            get => (double)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var rate = (Rate)d;
            rate.UpdateStars();
            rate.RaiseEvent(new FunctionEventArgs<double>(ValueChangedEvent, rate) { Info = (double)e.NewValue });
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _panel = GetTemplateChild(PanelPartName) as Panel;
            if (_panel == null) return;
            _panel.Children.Clear();
            for (int i = 1; i <= StarCount; i++)
            {
                int starValue = i;
                var star = new TextBlock
                {
                    Text = "★",
                    Margin = new Thickness(1, 0, 1, 0),
                    Cursor = Cursors.Hand,
                    Background = Brushes.Transparent
                };
                star.MouseLeftButtonUp += (s, e) =>
                {
                    Value = starValue;
                    e.Handled = true;
                };
                _panel.Children.Add(star);
            }
            UpdateStars();
        }

        private void UpdateStars()
        {
            if (_panel == null) return;
            double value = Value;
            for (int i = 0; i < _panel.Children.Count; i++)
            {
                if (_panel.Children[i] is TextBlock star)
                {
                    star.Foreground = i + 0.5 <= value ? StarOnBrush : StarOffBrush;
                }
            }
        }

        private static Brush CreateFrozenBrush(Color color)
        {
            var brush = new SolidColorBrush(color);
            brush.Freeze();
            return brush;
        }
    }
}
