/*
 * Adds string extension methods: a blank check, an Int32 check and multi-separator splitting that
 * forwards to ConvertHelper.
 */
namespace eVideo.Tools.Extension
{
    public static class StringExtension
    {
        public static bool IsNothing(this string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }
        public static bool IsNumber(this string value)
        {

            // Only text that parses as an Int32 counts, so null, decimals such as "1.5" and values
            // beyond the int range all return false.
            return int.TryParse(value, out _);
        }
        /// <summary>
        /// 按多个分隔符分割字符串（同 ConvertHelper.StringSplitMultiArray）
        /// </summary>
        public static string[] StringSplitMultiArray(this string value, params string[] splitSymbols)
        {
            return Helper.ConvertHelper.StringSplitMultiArray(value, splitSymbols);
        }
        /// <summary>
        /// 分割字符串至 ObservableCollection，未给分隔符时按常用分隔符分割（同 ConvertHelper.StringSplitMultiCollection）
        /// </summary>
        public static System.Collections.ObjectModel.ObservableCollection<string> StringSplitMultiCollection(this string value, params string[] splitSymbols)
        {
            // With no separators given, the ConvertHelper overload that takes none is used, which
            // its summary says splits on common separators.
            return splitSymbols.Length == 0
                ? Helper.ConvertHelper.StringSplitMultiCollection(value)
                : Helper.ConvertHelper.StringSplitMultiCollection(value, splitSymbols);
        }
    }
}
