namespace ScraperLib.Model.General.Object
{
    /// <summary>
    /// 刮削得到的字幕
    /// </summary>
    public class Subtitle
    {
        public string Title { get; set; }
        public string OriginalId { get; set; }
        /// <summary>文件格式，如 SRT、ASS、ZIP</summary>
        public string Extension { get; set; }
        public string Language { get; set; }
        public string DownloadUrl { get; set; }
        /// <summary>上传时间</summary>
        public string DateTime { get; set; }
        public string MediaType { get; set; }
    }
}
