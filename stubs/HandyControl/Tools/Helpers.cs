// 替身（stand-in）：HandyControl 包（程序集 HandyControl，命名空间 HandyControl.Tools）的
// ResourceHelper、RegexJudgment、WindowHelper。
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Interop;
using HandyControl.Data;

namespace HandyControl.Tools
{
    /// <summary>
    /// 资源帮助类
    /// </summary>
    public static class ResourceHelper
    {
        /// <summary>
        /// 取得某个皮肤的资源字典（Themes/SkinDefault.xaml、SkinDark.xaml、SkinViolet.xaml）
        /// </summary>
        public static ResourceDictionary GetSkin(SkinType skin) => new ResourceDictionary
        {
            Source = new Uri($"pack://application:,,,/HandyControl;component/Themes/Skin{skin}.xaml")
        };
    }

    /// <summary>
    /// 常用正则判断
    /// </summary>
    public static class RegexJudgment
    {
        // 以 http(s):// 或 ftp:// 开头（或以 www. 开头）的主机名，可带端口、路径、查询串与锚点
        private static readonly Regex UrlRegex = new Regex(
            @"^(?:(?:https?|ftp)://|www\.)(?:[\w-]+\.)*[\w-]+(?::\d{1,5})?(?:[/?#]\S*)?$",
            RegexOptions.IgnoreCase | RegexOptions.CultureInvariant | RegexOptions.Compiled);

        /// <summary>
        /// 判断字符串是否为网址
        /// </summary>
        public static bool IsUrl(string str) => !string.IsNullOrWhiteSpace(str) && UrlRegex.IsMatch(str.Trim());
    }

    /// <summary>
    /// 窗口帮助类
    /// </summary>
    public static class WindowHelper
    {
        /// <summary>
        /// 取得窗口句柄（窗口尚未显示时先创建句柄）
        /// </summary>
        public static IntPtr GetHandle(System.Windows.Window window) => new WindowInteropHelper(window).EnsureHandle();
    }
}
