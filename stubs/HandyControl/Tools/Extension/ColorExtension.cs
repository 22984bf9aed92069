// 替身（stand-in）：HandyControl 包（程序集 HandyControl，命名空间 HandyControl.Tools.Extension）的颜色扩展方法。
using System.Globalization;
using System.Windows.Media;

namespace HandyControl.Tools.Extension
{
    /// <summary>
    /// 颜色扩展方法
    /// </summary>
    public static class ColorExtension
    {
        /// <summary>
        /// 颜色转为 #AARRGGBB 形式的十六进制字符串
        /// </summary>
        public static string ToHex(this Color color) =>
            string.Format(CultureInfo.InvariantCulture, "#{0:X2}{1:X2}{2:X2}{3:X2}", color.A, color.R, color.G, color.B);
    }
}
