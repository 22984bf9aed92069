namespace eVideo.Server.Models.Json
{
    /// <summary>
    /// 网络视频的一集（存于 WebVideo.Episodes 的 JSON 中）
    /// </summary>
    public class WebEpisode
    {
        // 标题
        public string Title { get; set; }
        // 播放地址
        public string Url { get; set; }
    }
}
