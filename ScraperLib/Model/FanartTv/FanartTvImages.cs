namespace ScraperLib.Model.FanartTv
{
    /// <summary>
    /// fanart.tv 的一张图片
    /// </summary>
    public class FanartImage
    {
        public string id { get; set; }
        public string url { get; set; }
        public string lang { get; set; }
        public string likes { get; set; }
        /// <summary>季图所属的季（all 为全部）</summary>
        public string season { get; set; }
        public string disc { get; set; }
        public string disc_type { get; set; }
    }

    /// <summary>
    /// fanart.tv v3 电视剧图集（/v3/tv/{tvdb id}）
    /// </summary>
    public class TvImages
    {
        public string name { get; set; }
        public string thetvdb_id { get; set; }
        public FanartImage[] tvposter { get; set; }
        public FanartImage[] seasonposter { get; set; }
        public FanartImage[] showbackground { get; set; }
        public FanartImage[] tvthumb { get; set; }
        public FanartImage[] seasonthumb { get; set; }
        public FanartImage[] tvbanner { get; set; }
        public FanartImage[] seasonbanner { get; set; }
        public FanartImage[] clearlogo { get; set; }
        public FanartImage[] hdtvlogo { get; set; }
        public FanartImage[] clearart { get; set; }
        public FanartImage[] hdclearart { get; set; }
        public FanartImage[] characterart { get; set; }
    }

    /// <summary>
    /// fanart.tv v3 电影图集（/v3/movies/{tmdb id 或 imdb id}）
    /// </summary>
    public class MovieImages
    {
        public string name { get; set; }
        public string tmdb_id { get; set; }
        public string imdb_id { get; set; }
        public FanartImage[] movieposter { get; set; }
        public FanartImage[] moviebackground { get; set; }
        public FanartImage[] moviethumb { get; set; }
        public FanartImage[] hdmovielogo { get; set; }
        public FanartImage[] movielogo { get; set; }
        public FanartImage[] moviebanner { get; set; }
        public FanartImage[] hdmovieclearart { get; set; }
        public FanartImage[] movieart { get; set; }
        public FanartImage[] moviedisc { get; set; }
        /// <summary>电影应答里通常没有；图集窗口把它列入背景图</summary>
        public FanartImage[] tvposter { get; set; }
    }
}
