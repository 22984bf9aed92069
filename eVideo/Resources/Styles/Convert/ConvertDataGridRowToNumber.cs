/*
 * Multi-value converter that turns a DataGridRow into its 1-based row number as text.
 */
using System.Windows.Controls;
using System.Windows.Data;

namespace eVideo.Resources.Styles.Convert
{
    /// <summary>
    /// 表格行转行号（从1开始）；第二个值为行的数据，行被复用时随之刷新
    /// </summary>
    public class ConvertDataGridRowToNumber : IMultiValueConverter
    {
        public object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // GetIndex returns -1 for a row not in its grid's items, which gives an empty string;
            // index 0 shows "1". values[1] is never read.
            return values?.Length > 0 && values[0] is DataGridRow row && row.GetIndex() >= 0 ? (row.GetIndex() + 1).ToString() : "";
        }

        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
