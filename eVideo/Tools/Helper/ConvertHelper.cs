using eVideo.Tools.Extension;
using System.Collections.ObjectModel;
using System.Text;
using System.Text.RegularExpressions;

namespace eVideo.Tools.Helper
{
    public class ConvertHelper
    {
        internal static string String2Unicode(string source)
        {
            var bytes = Encoding.Unicode.GetBytes(source);
            var stringBuilder = new StringBuilder();
            for (var i = 0; i < bytes.Length; i += 2)
            {
                stringBuilder.AppendFormat("\\u{0}{1}", bytes[i + 1].ToString("x").PadLeft(2, '0'), bytes[i].ToString("x").PadLeft(2, '0'));
            }
            return stringBuilder.ToString();
        }
        internal static string Unicode2String(string source)
        {
            return new Regex("\\\\u([0-9A-F]{4})", RegexOptions.IgnoreCase | RegexOptions.Compiled)
                .Replace(source, x => Convert.ToChar(Convert.ToUInt16(x.Result("$1"), 16)).ToString());
        }

        /// <summary>
        /// 字符串转Md5
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string String2Md5(string str)
        {
            string cl = str;
            string pwd = "";

            // Hashes the UTF-8 bytes and appends each byte as uppercase hex. MD5Helper.Md5 hashes
            // UTF-16 bytes instead, so the two give different strings for the same text.
            System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create();//实例化一个md5对像
            //加密后是一个字节类型的数组，这里要注意编码UTF8/Unicode等的选择　
            byte[] s = md5.ComputeHash(Encoding.UTF8.GetBytes(cl));
            for (int i = 0; i < s.Length; i++)
            {
                // 将得到的字符串使用十六进制类型格式。格式后的字符是小写的字母，如果使用大写（X）则格式后的字符是大写字符 
                pwd = pwd + s[i].ToString("X");

            }

            return pwd;
        }
        /// <summary>
        /// object转double
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        internal static double ConvertToDouble(object value, double defaultvalue = 0)
        {
            try
            {
                return Convert.ToDouble(value);
            }
            catch (Exception)
            {
                return defaultvalue;
            }
        }
        /// <summary>
        /// object转int
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        internal static int ConvertToInt32(object value, int defaultvalue = 0)
        {
            // Same fallback as ConvertToDouble. Fractional numeric values are rounded to even by
            // Convert, so 2.5 becomes 2 and 3.5 becomes 4.
            try
            {
                return Convert.ToInt32(value);
            }
            catch
            {
                return defaultvalue;
            }
        }
        /// <summary>
        /// 分割字符串至 ObservableCollection
        /// </summary>
        /// <param name="value">处理的字符串,注意 空字符串返回的不是null</param>
        /// <returns></returns>
        internal static ObservableCollection<string> StringSplitMultiCollection(string value)
        {
            // Never returns null: blank input comes back from StringSplitMultiArray as one blank
            // item, which the filter drops. Example: "Action / Drama，Sci-Fi" yields Action, Drama
            // and Sci-Fi.
            ObservableCollection<string> SplitArray = new ObservableCollection<string>();
            try
            {
                string[]? splitSymbols = StringSplitMultiArray(value, "/", "\\", "、", ",", "，", ";", "；", "|");

                if (splitSymbols != null)
                {
                    foreach (string item in splitSymbols)
                    {
                        if (!string.IsNullOrWhiteSpace(item))
                        {
                            SplitArray.Add(item.Trim());
                        }
                    }
                }
            }
            catch
            {

            }
            return SplitArray;
        }
        /// <summary>
        /// 分割字符串至 ObservableCollection
        /// </summary>
        /// <param name="value">处理的字符串,注意 空字符串返回的不是null</param>
        /// <param name="splitSymbols">分隔符</param>
        /// <returns></returns>
        internal static ObservableCollection<string> StringSplitMultiCollection(string value, params string[] splitSymbols)
        {
            // With no separators given, the whole trimmed value is the only item, unless it is
            // blank.
            ObservableCollection<string> SplitArray = new ObservableCollection<string>();
            try
            {
                string[]? results = StringSplitMultiArray(value, splitSymbols);

                if (results != null)
                {
                    foreach (string item in results)
                    {
                        if (!string.IsNullOrWhiteSpace(item))
                        {
                            SplitArray.Add(item.Trim());
                        }
                    }
                }
            }
            catch { }
            return SplitArray;
        }
        /// <summary>
        /// 分割字符串
        /// </summary>
        /// <param name="value"></param>
        /// <param name="splitSymbols">分隔符</param>
        /// <returns></returns>
        internal static string[] StringSplitMultiArray(string value, params string[] splitSymbols)
        {
            // Blank input or no separators returns one item holding the value unsplit and
            // untrimmed, with null turned into "". Otherwise only trimmed non-blank pieces are
            // kept, and the array may be empty: "/ /" split on "/" gives none.
            if (string.IsNullOrWhiteSpace(value) || splitSymbols == null || !splitSymbols.Any())
            {
                return new string[] { value ?? "" };
            }
            List<string> SplitArray = new List<string>();
            try
            {
                string[]? valueSplitArray = value.Split(splitSymbols, StringSplitOptions.RemoveEmptyEntries);

                foreach (string item in valueSplitArray)
                {
                    if (!string.IsNullOrWhiteSpace(item))
                    {
                        SplitArray.Add(item.Trim());
                    }
                }
            }
            catch { }
            return SplitArray.ToArray();
        }

        /// <summary>
        /// 转换级别为 ABCDE （美国的：G PG PG-13 R NC-17)
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        internal static string ConvertVideoGradeToABCDE(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return "N";
            }
            // Hyphens are removed, and only the text after the last ASCII or full-width colon is
            // matched. So "us:pg-13" becomes "PG13" and maps to C; a blank label has already
            // returned N above.
            value = value?.Trim()?.ToUpper()?.Replace("-", "") ?? "";
            value = value.Split(new string[] { ":", "：" }, StringSplitOptions.RemoveEmptyEntries).Last();
            // Labels from several rating systems collapse into tiers A to E; anything unrecognised
            // is N.
            switch (value)
            {
                case "A":
                case "普":
                case "I":
                case "U":
                case "G":
                case "TV-Y":
                case "TVY":
                case "TV-Y7":
                case "TVY7":
                case "TV-Y7-FV":
                case "TVY7FV":
                    return "A";
                case "B":
                case "护":
                case "II":
                case "PG":
                case "TV-G":
                case "TVG":
                    return "B";
                case "C":
                case "辅":
                case "IIA":
                case "12A":
                case "12":
                case "PG-13":
                case "PG13":
                case "TV-PG":
                case "TVPG":
                case "TVPGD":
                case "TVPGL":
                case "TVPGS":
                case "TVPGV":
                    return "C";
                case "D":
                case "IIB":
                case "15":
                case "R":
                case "TV-14":
                case "TV14":
                    return "D";
                case "E":
                case "限":
                case "III":
                case "18":
                case "NC-17":
                case "NC17":
                case "TV-MA":
                case "TVMA":
                case "M":
                case "X":
                case "P":
                    return "E";
                default:
                    return "N";
            }
        }
        /// <summary>
        /// 转换级别为 #ARGB 颜色
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        internal static string ConvertVideoGradeToColor(string value)
        {
            // Expects a letter from ConvertVideoGradeToABCDE. N or any other text gets the
            // default, an #AARRGGBB value with low alpha, while the tiers get opaque #RRGGBB
            // colors.
            switch (value)
            {
                case "A":
                    return "#2DB84D";
                case "B":
                    return "#00BCD4";
                case "C":
                    return "#E9AF20";
                case "D":
                    return "#FF5722";
                case "E":
                    return "#DB3340";
                default:
                    return "#4C000000";
            }
        }

        /// <summary>
        /// 转换像素为名称
        /// </summary>
        /// <param name="height"></param>
        /// <returns></returns>
        internal static string ConvertVideoPixelToQuality(int? height)
        {
            // Bands are half-open and checked in rising order of height: 1080 gives FHD, 2048
            // gives 2K, 2160 gives 4K, 4320 or more gives 8K, and null gives SD.
            height = ConvertToInt32(height, 0);
            if (height < 720)
            {
                return "SD";
            }
            if (height < 1080)
            {
                return "HD";
            }
            if (height < 2048)
            {
                return "FHD";
            }
            if (height < 2160)
            {
                return "2K";
            }
            if (height < 2890)
            {
                return "4K";
            }
            if (height < 4320)
            {
                return "6K";
            }
            return "8K";
        }
        /// <summary>
        /// 转换评分为字符串
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        internal static string ConvertVideoRatingToString(double value)
        {
            // Zero or less shows NR, and 10 or more is capped to "10" without a decimal. Values in
            // between get one decimal in the current culture, e.g. 7.46 gives "7.5".
            if (value <= 0)
            {
                return "NR";
            }
            if (value >= 10)
            {
                return "10";
            }
            return value.ToString("n1");
        }
        /// <summary>
        /// 转换评分对应的颜色
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        internal static string ConvertVideoRatingToColor(double? value)
        {
            value = ConvertToDouble(value, 0);
            var color = "#666666";
            // Bands: 0 or less grey, up to 4.0 red, above 4 and below 7 yellow, 7 or more green,
            // so 4.0 is red and 4.5 is yellow. NaN matches no branch and keeps the initial grey.
            if (value <= 0)
            {
                color = "#666666";
            }
            else if (value > 0 && value <= 4.0)
            {
                color = "#D6225E";
            }
            else if (value > 4 && value < 7)
            {
                color = "#D2D531";
            }
            else if (value >= 7.0)
            {
                color = "#21D07A";
            }
            return color;
        }
        /// <summary>
        /// 转换分辨率对应的颜色
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        internal static string ConvertVideoPixelToColor(int? value)
        {
            value = ConvertToInt32(value, 0);
            var color = "#AB47BC";
            // Height bands are below 480, 480–719, 720–1079 and 1080 or more. So 720 takes the
            // third color, and null, counted as 0, takes the first.
            if (value < 480)
            {
                color = "#FFC0C0C0";
            }
            else if (value >= 480 && value < 720)
            {
                color = "#FF8FBC8F";
            }
            else if (value >= 720 && value < 1080)
            {
                color = "#FF008B8B";
            }
            else if (value >= 1080)
            {
                color = "#FF0078D7";
            }
            return color;
        }
    }
}
