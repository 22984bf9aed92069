// 替身（stand-in）：HandyControl 包（程序集 HandyControl，命名空间 HandyControl.Controls）的 NumericUpDown（数值框）。
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace HandyControl.Controls
{
    /// <summary>
    /// 数值框：可输入数字，或用上下按钮、方向键、滚轮按 1 增减
    /// </summary>
    [TemplatePart(Name = TextBoxPartName, Type = typeof(System.Windows.Controls.TextBox))]
    [TemplatePart(Name = UpPartName, Type = typeof(ButtonBase))]
    [TemplatePart(Name = DownPartName, Type = typeof(ButtonBase))]
    public class NumericUpDown : Control
    {
        private const string TextBoxPartName = "PART_TextBox";
        private const string UpPartName = "PART_Up";
        private const string DownPartName = "PART_Down";
        /// <summary>
        /// The step is fixed at 1 in this stub, whereas HandyControl's NumericUpDown exposes it as
        /// the Increment property.
        /// </summary>
        private const double Increment = 1;

        private System.Windows.Controls.TextBox _textBox;
        private ButtonBase _up;
        private ButtonBase _down;

        static NumericUpDown()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(NumericUpDown), new FrameworkPropertyMetadata(typeof(NumericUpDown)));
        }

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(double), typeof(NumericUpDown),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((NumericUpDown)d).UpdateText(), CoerceValue));

        /// <summary>
        /// 当前值（限定在 <see cref="Minimum"/> 与 <see cref="Maximum"/> 之间）
        /// </summary>
        public double Value
        {
            get => (double)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(
            nameof(Minimum), typeof(double), typeof(NumericUpDown),
            new PropertyMetadata(double.MinValue, (d, e) => d.CoerceValue(ValueProperty)));

        /// <summary>
        /// 最小值
        /// </summary>
        public double Minimum
        {
            get => (double)GetValue(MinimumProperty);
            set => SetValue(MinimumProperty, value);
        }

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(
            nameof(Maximum), typeof(double), typeof(NumericUpDown),
            new PropertyMetadata(double.MaxValue, (d, e) => d.CoerceValue(ValueProperty)));

        /// <summary>
        /// 最大值
        /// </summary>
        public double Maximum
        {
            get => (double)GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }

        private static object CoerceValue(DependencyObject d, object value)
        {
            var control = (NumericUpDown)d;
            double v = (double)value;
            if (double.IsNaN(v)) return control.Minimum > double.MinValue ? control.Minimum : 0.0;
            return Math.Max(control.Minimum, Math.Min(control.Maximum, v));
        }

        public override void OnApplyTemplate()
        {
            if (_textBox != null) { _textBox.KeyDown -= TextBox_KeyDown; _textBox.LostKeyboardFocus -= TextBox_LostKeyboardFocus; }
            if (_up != null) _up.Click -= Up_Click;
            if (_down != null) _down.Click -= Down_Click;

            base.OnApplyTemplate();

            _textBox = GetTemplateChild(TextBoxPartName) as System.Windows.Controls.TextBox;
            _up = GetTemplateChild(UpPartName) as ButtonBase;
            _down = GetTemplateChild(DownPartName) as ButtonBase;

            if (_textBox != null) { _textBox.KeyDown += TextBox_KeyDown; _textBox.LostKeyboardFocus += TextBox_LostKeyboardFocus; }
            if (_up != null) _up.Click += Up_Click;
            if (_down != null) _down.Click += Down_Click;
            UpdateText();
        }

        private void Up_Click(object sender, RoutedEventArgs e) => Value += Increment;

        private void Down_Click(object sender, RoutedEventArgs e) => Value -= Increment;

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (e.Key == Key.Up) { CommitText(); Value += Increment; e.Handled = true; }
            else if (e.Key == Key.Down) { CommitText(); Value -= Increment; e.Handled = true; }
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            if (!IsKeyboardFocusWithin) return;
            Value += e.Delta > 0 ? Increment : -Increment;
            e.Handled = true;
        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter) return;
            CommitText();
            e.Handled = true;
        }

        private void TextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e) => CommitText();

        /// <summary>
        /// 把输入框里的数字写回 Value，输入无效时恢复显示当前值
        /// </summary>
        private void CommitText()
        {
            if (_textBox != null && double.TryParse(_textBox.Text.Trim(), NumberStyles.Float, CultureInfo.CurrentCulture, out double value))
            {
                Value = value;
            }
            UpdateText();
        }

        private void UpdateText()
        {
            // The value is shown with the current culture's default number format here, whereas
            // HandyControl can format it with ValueFormat and DecimalPlaces.
            if (_textBox != null) _textBox.Text = Value.ToString(CultureInfo.CurrentCulture);
        }
    }
}
