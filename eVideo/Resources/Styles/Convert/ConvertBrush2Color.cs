/*
 * Converts a brush to a single colour for binding, and converts a colour back into a new solid
 * brush.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media;

namespace eVideo.Resources.Styles.Convert
{
	/// <summary>
	/// 画刷转颜色（渐变画刷取第一个渐变点的颜色），反向为纯色画刷
	/// </summary>
	public class ConvertBrush2Color : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Stops are sorted by Offset, so stops at 0.8 and 0.1 give the 0.1 colour. A Color
			// passes through unchanged. Null, a gradient with no stops or any other brush gives
			// Transparent.
			return value switch
			{
				SolidColorBrush solid => solid.Color,
				GradientBrush gradient when gradient.GradientStops.Count > 0 => gradient.GradientStops.OrderBy(i => i.Offset).First().Color,
				Color color => color,
				_ => Colors.Transparent,
			};
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return value is Color color ? new SolidColorBrush(color) : null;
		}
	}
}
