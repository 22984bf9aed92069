/*
 * A WPF value converter that joins the first N items of a string collection with commas, taking N
 * from the binding parameter. ConvertBack splits a comma-separated string back into an array.
 */
using System.Collections.ObjectModel;
using System.Windows.Data;

namespace eVideo.Resources.Styles.Convert
{
    public class ConvertStringArrayToSplitWithPramLimit : IValueConverter
    {
        public object? Convert(object value, System.Type targetType, object parameter
          , System.Globalization.CultureInfo culture)
        {
            ObservableCollection<string>? source = value as ObservableCollection<string>;
            if (source != null)
            {
                int takeCount = source.Count;
                int paramTakeCount;
                // The parameter counts only if it parses to a number from 1 to Count, otherwise
                // every item is used. For example, five items with "3" give "a,b,c", while "9",
                // "0" or "abc" give all five.
                if (int.TryParse(parameter?.ToString(), out paramTakeCount) && paramTakeCount > 0 && paramTakeCount <= source.Count)
                {
                    takeCount = paramTakeCount;
                }

                return string.Join(",", source.Take(takeCount));
            }
            // Any value that is not an ObservableCollection<string>, including null, yields an
            // empty string.
            return string.Empty;
        }

        public object? ConvertBack(object value, System.Type targetType, object parameter
            , System.Globalization.CultureInfo culture)
        {
            if (value != null && !string.IsNullOrWhiteSpace(value.ToString()))
            {
                string separator = ",";
                // Empty pieces are dropped, so "a,,b" yields a two-item string[].
                return value.ToString().Split(new[] { separator }, StringSplitOptions.RemoveEmptyEntries);
            }
            return null;
        }

    }
}
