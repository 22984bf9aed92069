using System;
using System.Globalization;
using System.Windows.Data;

namespace eVideo.UserControl.MusicPlayer.Convert
{
    /// <summary>
    /// Turns a fraction into whole-percent text for display. It is one-way only.
    /// </summary>
    class PercentageFormatter : IValueConverter
    {
        /// <summary>
        /// Converts a value. 
        /// </summary>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="format"></param>
        /// <param name="culture">The culture to use in the converter.</param>
        public object Convert(object value, Type targetType, object format, CultureInfo culture)
        {
            var val = 0.0;
            // Any value that is not a double, including null or a boxed int, is treated as 0 and
            // shows "0%".
            if (value is double)
            {
                var valT2 = (double)value;
                val = valT2;
            }

            // Math.Round rounds halves to even, so 0.456 becomes 46 and 0.125 becomes 12.
            val = Math.Round(val * 100.0, 0);


            // With no parameter, or at zero, the text is plain, e.g. "46%". With any parameter,
            // the side is prefixed and the number padded to three places, so -0.25 gives "L  25
            // %".
            return format == null || Math.Abs(val) <= double.Epsilon
                ? $"{val,3:0}%".Trim()
                : $"{(val > 0 ? "R" : "L")} {Math.Abs(val),3:0} %".Trim();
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
