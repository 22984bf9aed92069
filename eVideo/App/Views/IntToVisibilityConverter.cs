/*
 * Turns a count into Visibility for WPF bindings, so an element shows only when the count is zero
 * or less; input that cannot become an int collapses it.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace App.Views
{
    internal sealed class IntToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            try
            {
                // A null value converts to 0 and so shows the element, while 3 or "3" collapses
                // it.
                return System.Convert.ToInt32(value) <= 0 ? Visibility.Visible : Visibility.Collapsed;
            }
            catch (Exception)
            {
                return Visibility.Collapsed;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            return null;
        }
    }
}
