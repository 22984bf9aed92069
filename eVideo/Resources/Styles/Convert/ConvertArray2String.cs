/*
 * Converts between a list of strings and one joined string for WPF bindings. Convert joins the
 * items using the binding parameter as the separator, or "/" when the parameter is blank, and
 * ConvertBack splits on that same separator.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace eVideo.Resources.Styles.Convert
{
	class ConvertArray2String : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			string spiltstr = "/";
			if (parameter != null && !string.IsNullOrWhiteSpace(parameter.ToString()))
			{
				spiltstr = parameter.ToString();
			}
			// A string[] or List<string> matches here, before the object[] check below.
			if (value is System.Collections.Generic.IEnumerable<string>)
			{
				return string.Join(spiltstr, value as System.Collections.Generic.IEnumerable<string>);

			}
			if (value is object[])
			{
				var str = (value as object[]);
				// A single element is returned through ToString without any separator. An empty
				// array or any other value type falls through to "".
				if(str.Length > 1)
				return string.Join(spiltstr, str);
				else if(str.Length == 1)
				{
					return str[0].ToString();
				}
			}

			return "";
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value != null && !string.IsNullOrWhiteSpace(value.ToString()))
			{
				string spiltstr = "/";
				if (parameter != null && !string.IsNullOrWhiteSpace(parameter.ToString()))
				{
					spiltstr = parameter.ToString();
				}
				// Empty pieces are dropped, so "a//b" with "/" gives ["a","b"].
				return value.ToString().Split(new string[] { spiltstr }, StringSplitOptions.RemoveEmptyEntries);
			}
			return null;
		}
	}
}
