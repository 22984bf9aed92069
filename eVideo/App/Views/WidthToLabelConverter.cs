/*
 * Picks one of four resource-string labels from a numeric width, using the bands below 480, 480 to
 * 719, 720 to 1079, and 1080 or more.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace App.Views
{
    internal sealed class WidthToLabelConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            int num = 0;
            // Parses the value's text, so a boxed int or a numeric string both work, and null or
            // unparsable text falls back to 0, the lowest band.
            if (value != null && !int.TryParse(value.ToString(), out num))
            {
                num = 0;
            }

            if (num < 480)
            {
                return ResourceStrings.pj(-1785812726);
            }

            if (num < 720)
            {
                return ResourceStrings.pj(-1785812710);
            }

            if (num < 1080)
            {
                return ResourceStrings.pj(-1785812694);
            }

            return ResourceStrings.pj(-1785812678);
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
