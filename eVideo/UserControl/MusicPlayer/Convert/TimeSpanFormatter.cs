using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace eVideo.UserControl.MusicPlayer.Convert
{
    /// <summary>
    /// Turns a TimeSpan or a Duration into minute:second text. It is one-way only.
    /// </summary>
    class TimeSpanFormatter : IValueConverter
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
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            TimeSpan? timeSpan;
            var valueT = value;
            if (valueT is TimeSpan)
            {
                timeSpan = (TimeSpan)valueT;
            }
            else if (valueT is Duration)
            {
                var val = (Duration)valueT;
                // Automatic and Forever durations carry no TimeSpan, so they show as empty text.
                if (val.HasTimeSpan)
                    timeSpan = val.TimeSpan;
                else
                    return string.Empty;
            }
            else
            {
                // Null and every other type also show as empty text.
                return string.Empty;
            }

            // TimeSpan.MinValue is a sentinel here and is displayed as "N/A" rather than
            // formatted.
            if (timeSpan.Value == TimeSpan.MinValue) return "N/A";

            if (timeSpan == null) return null;

            // The mm specifier keeps only the minutes component, so hours are dropped: 1:02:05
            // shows "02:05".
            return
                timeSpan.GetValueOrDefault()
                    .ToString(@"mm\:ss");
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
            throw new NotSupportedException();
        }
    }
}
