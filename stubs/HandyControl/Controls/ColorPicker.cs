// 替身（stand-in）：HandyControl 包（程序集 HandyControl，命名空间 HandyControl.Controls）的 ColorPicker（取色器）。
// 外观（预览、R/G/B/A 滑块、十六进制输入框、确定/取消）在 Themes/Generic.xaml。
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using HandyControl.Data;
using HandyControl.Tools.Extension;

namespace HandyControl.Controls
{
    /// <summary>
    /// 取色器：用滑块或十六进制值选色，点“确定”引发 <see cref="Confirmed"/>，点“取消”引发 <see cref="Canceled"/>
    /// </summary>
    [TemplatePart(Name = "PART_R", Type = typeof(RangeBase))]
    [TemplatePart(Name = "PART_G", Type = typeof(RangeBase))]
    [TemplatePart(Name = "PART_B", Type = typeof(RangeBase))]
    [TemplatePart(Name = "PART_A", Type = typeof(RangeBase))]
    [TemplatePart(Name = "PART_Hex", Type = typeof(System.Windows.Controls.TextBox))]
    [TemplatePart(Name = "PART_Confirm", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "PART_Cancel", Type = typeof(ButtonBase))]
    public class ColorPicker : Control
    {
        private RangeBase _r, _g, _b, _a;
        private System.Windows.Controls.TextBox _hex;
        private bool _updating;

        static ColorPicker()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ColorPicker), new FrameworkPropertyMetadata(typeof(ColorPicker)));
        }

        public static readonly DependencyProperty SelectedBrushProperty = DependencyProperty.Register(
            nameof(SelectedBrush), typeof(SolidColorBrush), typeof(ColorPicker),
            new FrameworkPropertyMetadata(Brushes.White, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((ColorPicker)d).UpdateParts()));

        /// <summary>
        /// 选中的颜色
        /// </summary>
        public SolidColorBrush SelectedBrush
        {
            get => (SolidColorBrush)GetValue(SelectedBrushProperty);
            set => SetValue(SelectedBrushProperty, value);
        }

        /// <summary>
        /// 点了“确定”（Info 为选中的颜色）
        /// </summary>
        public event EventHandler<FunctionEventArgs<Color>> Confirmed;

        /// <summary>
        /// 点了“取消”
        /// </summary>
        public event EventHandler Canceled;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _r = GetTemplateChild("PART_R") as RangeBase;
            _g = GetTemplateChild("PART_G") as RangeBase;
            _b = GetTemplateChild("PART_B") as RangeBase;
            _a = GetTemplateChild("PART_A") as RangeBase;
            _hex = GetTemplateChild("PART_Hex") as System.Windows.Controls.TextBox;
            foreach (var slider in new[] { _r, _g, _b, _a })
            {
                if (slider == null) continue;
                slider.Minimum = 0;
                slider.Maximum = 255;
                slider.ValueChanged += Slider_ValueChanged;
            }
            if (_hex != null)
            {
                _hex.KeyDown += (s, e) =>
                {
                    if (e.Key == Key.Enter) ApplyHex();
                };
                _hex.LostKeyboardFocus += (s, e) => ApplyHex();
            }
            if (GetTemplateChild("PART_Confirm") is ButtonBase confirm)
            {
                confirm.Click += (s, e) => Confirmed?.Invoke(this, new FunctionEventArgs<Color>(SelectedColor));
            }
            if (GetTemplateChild("PART_Cancel") is ButtonBase cancel)
            {
                cancel.Click += (s, e) => Canceled?.Invoke(this, EventArgs.Empty);
            }
            UpdateParts();
        }

        private Color SelectedColor => SelectedBrush?.Color ?? Colors.White;

        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (_updating) return;
            var color = SelectedColor;
            byte Part(RangeBase slider, byte current) => slider != null ? (byte)Math.Round(slider.Value) : current;
            SelectedBrush = new SolidColorBrush(Color.FromArgb(Part(_a, color.A), Part(_r, color.R), Part(_g, color.G), Part(_b, color.B)));
        }

        private void ApplyHex()
        {
            if (_hex == null) return;
            try
            {
                if (ColorConverter.ConvertFromString(_hex.Text.Trim()) is Color color)
                {
                    SelectedBrush = new SolidColorBrush(color);
                    return;
                }
            }
            catch (Exception ex) when (ex is FormatException || ex is NotSupportedException || ex is ArgumentException)
            {
            }
            UpdateParts();
        }

        private void UpdateParts()
        {
            _updating = true;
            var color = SelectedColor;
            if (_r != null) _r.Value = color.R;
            if (_g != null) _g.Value = color.G;
            if (_b != null) _b.Value = color.B;
            if (_a != null) _a.Value = color.A;
            if (_hex != null) _hex.Text = color.ToHex();
            _updating = false;
        }
    }
}
