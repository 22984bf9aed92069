using System.Collections;

namespace ScraperLib.Tools
{
    /// <summary>
    /// 刮削结果的转换
    /// </summary>
    public static class Convert
    {
        /// <summary>
        /// 取列表中每项的某个属性，以“/”连接；列表为 null 或没有值时返回 null
        /// </summary>
        public static string? ConvertListPropertyToStringJoin(IEnumerable? list, string propertyName)
        {
            if (list == null)
            {
                return null;
            }
            var values = new List<string>();
            foreach (var item in list)
            {
                // The property is looked up on each item's runtime type, so mixed types are
                // allowed. Items without the property, or with a blank value, are skipped.
                var value = item?.GetType().GetProperty(propertyName)?.GetValue(item)?.ToString();
                if (!string.IsNullOrWhiteSpace(value))
                {
                    values.Add(value.Trim());
                }
            }
            return values.Count == 0 ? null : string.Join("/", values);
        }

        /// <summary>
        /// 由出生月、日得到星座；日期无效时返回空串
        /// </summary>
        public static string ConvertDateToConstellation(int month, int day)
        {
            if (month < 1 || month > 12 || day < 1 || day > 31)
            {
                return "";
            }
            // 每月中换星座的日子，及该月此前的星座（1 月此前为摩羯座）
            int[] edges = [20, 19, 21, 20, 21, 22, 23, 23, 23, 24, 23, 22];
            string[] names = ["摩羯座", "水瓶座", "双鱼座", "白羊座", "金牛座", "双子座", "巨蟹座", "狮子座", "处女座", "天秤座", "天蝎座", "射手座", "摩羯座"];
            // names has 13 entries, so names[month] also works for December: 22 December onward
            // gives names[12], Capricorn again. Example: 21 March is not below 21, so the result
            // is names[3], Aries.
            return day < edges[month - 1] ? names[month - 1] : names[month];
        }

        /// <summary>
        /// 转成整数，不能转换时为 0
        /// </summary>
        public static int ConvertToInt32(string? value)
        {
            return int.TryParse(value?.Trim(), out var result) ? result : 0;
        }

        /// <summary>
        /// 去掉末尾的分隔符“/”
        /// </summary>
        public static string RemoveEnds(this string value)
        {
            // Every trailing slash is removed: "a//" gives "a".
            return value?.TrimEnd('/') ?? "";
        }
    }
}
