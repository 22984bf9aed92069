using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace ScraperLib.Tools
{
    /// <summary>
    /// 编码转换
    /// </summary>
    public static class EncodingConvert
    {
        private static readonly Regex UnicodeEscape = new(@"\\u([0-9a-fA-F]{4})", RegexOptions.Compiled);

        /// <summary>
        /// 把文本中的 \uXXXX 转义还原为字符
        /// </summary>
        public static string Unicode2String(string source)
        {
            if (string.IsNullOrEmpty(source))
            {
                return source ?? "";
            }
            return UnicodeEscape.Replace(source, m => ((char)int.Parse(m.Groups[1].Value, NumberStyles.HexNumber)).ToString());
        }

        /// <summary>
        /// Base64 解码为 UTF-8 文本
        /// </summary>
        public static string Base64Decode(string base64)
        {
            if (string.IsNullOrEmpty(base64))
            {
                return "";
            }
            // FromBase64String throws FormatException on invalid Base64. Invalid UTF-8 bytes
            // decode to replacement characters.
            return Encoding.UTF8.GetString(System.Convert.FromBase64String(base64));
        }
    }

    /// <summary>
    /// 随机值
    /// </summary>
    public static class RandomX
    {
        /// <summary>
        /// 随机的公网 IPv4 地址（避开 0、10、127 与 224 以上的网段）
        /// </summary>
        public static string GetRandomIp()
        {
            int first;
            do
            {
                // Next's upper bound is exclusive, so the first octet is 1–223 with 10 and 127
                // redrawn. The last octet is 1–254.
                first = Random.Shared.Next(1, 224);
            } while (first is 10 or 127);
            return $"{first}.{Random.Shared.Next(0, 256)}.{Random.Shared.Next(0, 256)}.{Random.Shared.Next(1, 255)}";
        }
    }

    /// <summary>
    /// 校验，不通过时抛出异常
    /// </summary>
    public static class ValidateExcetion
    {
        /// <summary>
        /// 值为 null 时以 <paramref name="message"/> 抛出异常
        /// </summary>
        public static void ValidateNull([System.Diagnostics.CodeAnalysis.NotNull] object? value, string message)
        {
            // The NotNull attribute tells the compiler that value is non-null once this returns.
            if (value == null)
            {
                throw new Exception(message);
            }
        }
    }
}
