/*
 * Starts external processes through Process.Start. OpenUrl either lets the shell open a URL or
 * hands it to cmd's start command without a console window. The Run overloads strip spaces and
 * surrounding quotes from the path. Shell execution is on by default so that documents and folders
 * open in their associated program.
 */
using System.Diagnostics;

namespace eVideo.Tools.Helper
{
    /// <summary>
    /// 启动外部程序、打开文件、文件夹及网址
    /// </summary>
    public static class ProcessStartHelper
    {
        /// <summary>
        /// 用默认浏览器打开网址
        /// </summary>
        /// <param name="url">网址（经命令行打开时，调用方需把 &amp; 转义为 ^&amp;）</param>
        /// <param name="useShellExecute">true：由系统外壳直接打开；false：经命令行 start 打开</param>
        public static void OpenUrl(string url, bool useShellExecute = false)
        {
            if (useShellExecute)
            {
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
            }
            else
            {
                // The URL follows start unquoted and is parsed by cmd. An unescaped & would end
                // the command there, which is why callers must write ^&.
                Process.Start(new ProcessStartInfo("cmd", $"/c start {url}") { UseShellExecute = false, CreateNoWindow = true });
            }
        }

        /// <summary>
        /// 打开文件、文件夹或启动程序
        /// </summary>
        /// <param name="fileName">文件、文件夹或程序路径（可带引号）</param>
        /// <param name="useShellExecute">是否由系统外壳启动（打开文件及文件夹需要）</param>
        public static void Run(string fileName, bool useShellExecute = true)
        {
            Run(fileName, null, useShellExecute);
        }

        /// <summary>
        /// 启动程序并传入参数
        /// </summary>
        /// <param name="fileName">文件、文件夹或程序路径（可带引号）</param>
        /// <param name="arguments">启动参数</param>
        /// <param name="useShellExecute">是否由系统外壳启动（打开文件及文件夹需要）</param>
        public static void Run(string fileName, string arguments, bool useShellExecute = true)
        {
            // For example, "  \"C:\a b\x.exe\" " becomes C:\a b\x.exe. Null arguments become an
            // empty string.
            var info = new ProcessStartInfo(fileName.Trim().Trim('"'))
            {
                Arguments = arguments ?? "",
                UseShellExecute = useShellExecute,
            };
            Process.Start(info);
        }
    }
}
