namespace ScraperLib.Model.General.Object
{
    /// <summary>
    /// 刮削得到的歌曲及其歌词
    /// </summary>
    public class Music
    {
        public int Id { get; set; }
        public string OriginalId { get; set; }
        public string Title { get; set; }
        public string[] Artists { get; set; }
        public int ArtistId { get; set; }
        public string Album { get; set; }
        public int AlbumId { get; set; }
        public string AlbumMid { get; set; }
        /// <summary>时长（秒）</summary>
        public int Duration { get; set; }
        public string Hash { get; set; }
        public string Accesskey { get; set; }
        public string LyricId { get; set; }
        /// <summary>原文歌词（LRC）</summary>
        public string OriginalLyric { get; set; }
        /// <summary>翻译歌词</summary>
        public string Translatelyric { get; set; }
        /// <summary>逐字歌词</summary>
        public string Karaokelyric { get; set; }
        public string PosterUrl { get; set; }
    }

    /// <summary>
    /// 刮削得到的专辑
    /// </summary>
    public class Album
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string Artist { get; set; }
        public string Year { get; set; }
        public string Intro { get; set; }
        public string PosterUrl { get; set; }
    }
}
