/*
 * Maps any value convertible to bool onto Visible or Collapsed, and falls back to Collapsed when
 * conversion throws; converting back is unsupported and returns null.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace App.Views
{
    /// <summary>
    /// 布尔值转换为可见性
    /// </summary>
    public sealed class BoolToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Non-zero numbers and the string "True" give Visible; strings or types that
                // cannot convert throw and end in Collapsed.
                return System.Convert.ToBoolean(value) ? Visibility.Visible : Visibility.Collapsed;
            }
            catch (Exception)
            {
            }
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
