using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace eVideo.UserControl.MusicPlayer.Convert
{
    /// <summary>
    /// Maps a TimeSpan or Duration to seconds as a double, and maps seconds back again.
    /// </summary>
    class TimeSpanToSecondsConverter : IValueConverter
    {
        /// <summary>
        /// Converts a value. 
        /// </summary>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is TimeSpan)
                return ((TimeSpan)value).TotalSeconds;

            // Any other input becomes a default Duration, which has no TimeSpan, so the result is
            // 0.
            var timeSpan = (value is Duration)
                ? (Duration)value
                : new Duration();

            return timeSpan.HasTimeSpan ? timeSpan.TimeSpan.TotalSeconds : 0;
        }

        /// <summary>
        /// Converts a value. 
        /// </summary>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Input that is not a double yields 0d, whatever the target type.
            if (!(value is double))
                return 0d;

            // One second is 10,000,000 ticks, so 2.5 becomes 25,000,000. Convert.ToInt64 rounds to
            // the nearest value and throws on overflow.
            var timeSpan = TimeSpan.FromTicks(System.Convert.ToInt64(10000000 * (double)value));

            if (targetType == typeof(TimeSpan))
                return timeSpan;

            if (targetType == typeof(Duration))
                return new Duration(timeSpan);

            // Other target types get a fresh instance. This is zero for value types, and it throws
            // for types without a parameterless constructor.
            return Activator.CreateInstance(targetType);
        }
    }
}
