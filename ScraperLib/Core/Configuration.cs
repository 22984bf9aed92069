using System.Net;

namespace ScraperLib
{
    /// <summary>
    /// 刮削的全局设置：各站点的 API Key、代理、TMDB 语言与缓存的 TMDB 配置
    /// </summary>
    public static class Configuration
    {
        /// <summary>访问网络所用的代理，null 为直连</summary>
        public static IWebProxy? WebProxy { get; set; }

        public static string TMDB_ApiKey { get; set; }

        /// <summary>TMDB 文字与图片的语言</summary>
        public static string TMDB_DefaultLanguage { get; set; } = "zh-CN";

        /// <summary>取到一次后缓存的 TMDB 配置（图片地址与尺寸）</summary>
        public static TMDbLib.Objects.General.TMDbConfig? TMDbConfig { get; set; }

        public static string TianApi_ApiKey { get; set; }

        public static string Assrt_ApiKey { get; set; }

        /// <summary>
        /// FanartTvClient reads this only when constructed with a blank key; later changes do not
        /// affect existing clients.
        /// </summary>
        public static string FanartTv_ApiKey { get; set; }
    }
}
