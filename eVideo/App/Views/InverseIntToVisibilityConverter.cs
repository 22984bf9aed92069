/*
 * Reverses the count-to-Visibility mapping: a positive number makes the element Visible, while
 * zero, negatives, null and anything Convert.ToInt32 cannot handle give Collapsed.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace App.Views
{
    public sealed class InverseIntToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            try
            {
                return System.Convert.ToInt32(value) <= 0 ? Visibility.Collapsed : Visibility.Visible;
            }
            catch (Exception)
            {
                // ignored
            }

            // Reached only when the conversion throws, for example on a non-numeric string such as
            // "abc".
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            return null;
        }
    }
}
