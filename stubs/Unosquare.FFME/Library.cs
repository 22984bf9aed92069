// 替身（stand-in）：FFME.Windows 包（程序集 ffme.win，命名空间 Unosquare.FFME）的 Library 设置。
// 替身经 WPF 的 MediaPlayer 播放，不加载 FFmpeg：这两个设置只被保存，供调用方读取。
namespace Unosquare.FFME
{
    /// <summary>
    /// 媒体库全局设置
    /// </summary>
    public static class Library
    {
        /// <summary>FFmpeg 二进制所在文件夹</summary>
        public static string FFmpegDirectory { get; set; } = "";

        /// <summary>是否启用 WPF 多线程视频渲染</summary>
        public static bool EnableWpfMultiThreadedVideo { get; set; }
    }
}
