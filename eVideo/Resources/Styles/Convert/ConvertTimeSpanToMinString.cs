/*
 * Two-way converter between a duration and a whole-minute label.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Data;

namespace eVideo.Resources.Styles.Convert
{
	/// <summary>
	/// 时长转分钟文字，如 01:45:30 转为 “106分钟”；无时长时为空字符串
	/// </summary>
	public class ConvertTimeSpanToMinString : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is TimeSpan time && time > TimeSpan.Zero)
			{
				// 01:45:30 is 105.5 minutes, and Math.Round rounds halves to even, giving 106.
				// 00:00:20 rounds to 0 and is raised to 1.
				return $"{Math.Max(1, (int)Math.Round(time.TotalMinutes))}分钟";
			}
			return "";
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Reads only the first run of digits: "106分钟" becomes 106 minutes, and text without
			// digits gives zero.
			var match = Regex.Match(value?.ToString() ?? "", @"\d+");
			return match.Success ? TimeSpan.FromMinutes(int.Parse(match.Value)) : TimeSpan.Zero;
		}
	}
}
