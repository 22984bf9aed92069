// 替身（stand-in）：HandyControl 包（程序集 HandyControl，命名空间 HandyControl.Controls）的 CircleProgressBar（环形进度条）。
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace HandyControl.Controls
{
    /// <summary>
    /// 环形进度条：画一个底环和按 Value 占比的进度弧，中间写百分比
    /// </summary>
    public class CircleProgressBar : RangeBase
    {
        private const double DefaultDiameter = 40;
        /// <summary>
        /// The ring thickness is fixed at 4 in this stub, whereas HandyControl's CircleProgressBar
        /// exposes it as the ArcThickness property.
        /// </summary>
        private const double ArcThickness = 4;

        /// <summary>
        /// The track and arc colours are fixed here instead of coming from a HandyControl theme
        /// style.
        /// </summary>
        private static readonly Brush TrackBrush = CreateFrozenBrush(Color.FromArgb(0x40, 0x80, 0x80, 0x80));
        private static readonly Brush ArcBrush = CreateFrozenBrush(Color.FromRgb(0x32, 0x6C, 0xF3));

        static CircleProgressBar()
        {
            MaximumProperty.OverrideMetadata(typeof(CircleProgressBar), new FrameworkPropertyMetadata(100.0));
        }

        protected override void OnValueChanged(double oldValue, double newValue)
        {
            base.OnValueChanged(oldValue, newValue);
            InvalidateVisual();
        }

        protected override void OnMinimumChanged(double oldMinimum, double newMinimum)
        {
            base.OnMinimumChanged(oldMinimum, newMinimum);
            InvalidateVisual();
        }

        protected override void OnMaximumChanged(double oldMaximum, double newMaximum)
        {
            base.OnMaximumChanged(oldMaximum, newMaximum);
            InvalidateVisual();
        }

        protected override Size MeasureOverride(Size constraint)
        {
            double diameter = Math.Min(constraint.Width, constraint.Height);
            if (double.IsInfinity(diameter)) diameter = DefaultDiameter;
            return new Size(diameter, diameter);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            double diameter = Math.Min(ActualWidth, ActualHeight);
            if (diameter <= ArcThickness) return;
            var center = new Point(ActualWidth / 2, ActualHeight / 2);
            double radius = (diameter - ArcThickness) / 2;

            drawingContext.DrawEllipse(null, new Pen(TrackBrush, ArcThickness), center, radius, radius);

            double range = Maximum - Minimum;
            double ratio = range > 0 ? Math.Max(0, Math.Min(1, (Value - Minimum) / range)) : 0;
            var arcPen = new Pen(ArcBrush, ArcThickness) { StartLineCap = PenLineCap.Round, EndLineCap = PenLineCap.Round };
            if (ratio >= 1)
            {
                drawingContext.DrawEllipse(null, arcPen, center, radius, radius);
            }
            else if (ratio > 0)
            {
                double angle = ratio * 2 * Math.PI;
                var start = new Point(center.X, center.Y - radius);
                var end = new Point(center.X + radius * Math.Sin(angle), center.Y - radius * Math.Cos(angle));
                var figure = new PathFigure { StartPoint = start, IsClosed = false };
                figure.Segments.Add(new ArcSegment(end, new Size(radius, radius), 0, ratio > 0.5, SweepDirection.Clockwise, true));
                drawingContext.DrawGeometry(null, arcPen, new PathGeometry(new[] { figure }));
            }

            // The percentage is always drawn in this stub, whereas HandyControl lets it be hidden
            // with the ShowText property.
            var text = new FormattedText(
                ((int)Math.Round(ratio * 100)).ToString(CultureInfo.InvariantCulture) + "%",
                CultureInfo.CurrentUICulture,
                FlowDirection.LeftToRight,
                new Typeface(FontFamily, FontStyle, FontWeight, FontStretch),
                Math.Max(8, radius * 0.6),
                Foreground ?? Brushes.Black,
                VisualTreeHelper.GetDpi(this).PixelsPerDip);
            drawingContext.DrawText(text, new Point(center.X - text.Width / 2, center.Y - text.Height / 2));
        }

        private static Brush CreateFrozenBrush(Color color)
        {
            var brush = new SolidColorBrush(color);
            brush.Freeze();
            return brush;
        }
    }
}
