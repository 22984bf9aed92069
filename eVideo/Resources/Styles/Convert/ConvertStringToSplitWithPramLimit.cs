/*
 * A WPF value converter that treats a string as a path, splits it on slashes and backslashes, and
 * joins the first N segments with commas. N comes from the binding parameter and defaults to 1.
 * ConvertBack returns an empty string.
 */
using System.Windows.Data;

namespace eVideo.Resources.Styles.Convert
{
    public class ConvertStringToSplitWithPramLimit : IValueConverter
    {
        public object? Convert(object value, System.Type targetType, object parameter
           , System.Globalization.CultureInfo culture)
        {
            string? str = value as string;
            // A non-string value or a whitespace-only string yields an empty string.
            if (str != null && str.Trim().Length>0)
            {
                string strInt = parameter?.ToString() ?? "1";
                int count, countParam;
                // A null or unparsable parameter gives 1. Zero or a negative count skips the loop
                // and returns "".
                count = int.TryParse(strInt, out countParam) ? countParam : 1;
                str = str.Replace(@"\", "/");//“\”替换为“/”
                // For example, "C:\Movies\a.mp4" with parameter "2" splits into C:, Movies and
                // a.mp4, which gives "C:,Movies".
                var strSplitList = str.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                count = strSplitList.Length <= count ? strSplitList.Length : count;
                string result = "";
                for (int i = 0; i < count; i++)
                {
                    result += strSplitList[i] + ",";
                }
                // Only an empty result lacks the trailing comma, so it is returned unchanged.
                if (!result.EndsWith(","))
                {
                    return result;
                }
                return result.Substring(0, result.Length-1);
            }
            return string.Empty;
        }

        public object? ConvertBack(object value, System.Type targetType, object parameter
            , System.Globalization.CultureInfo culture)
        {
            return string.Empty;
        }

    }
}
