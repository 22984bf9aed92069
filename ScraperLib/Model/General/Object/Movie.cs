namespace ScraperLib.Model.General.Object
{
    /// <summary>
    /// 刮削得到的电影，多值字段以“/”分隔
    /// </summary>
    public class Movie
    {
        /// <summary>站点内的数字编号</summary>
        public int Id { get; set; }
        /// <summary>站点内的原始编号或地址</summary>
        public string OriginalId { get; set; }
        public string Title { get; set; }
        public string OhterTitle { get; set; }
        public string Year { get; set; }
        public string Intro { get; set; }
        /// <summary>一句话简介（标语）</summary>
        public string IntroShort { get; set; }
        public string Genres { get; set; }
        public string Languages { get; set; }
        public string Countrys { get; set; }
        public string Rating { get; set; }
        /// <summary>分级</summary>
        public string Grade { get; set; }
        public string Duration { get; set; }
        public string Actors { get; set; }
        public string Directors { get; set; }
        public string Writers { get; set; }
        /// <summary>所属系列</summary>
        public string Series { get; set; }
        public string IMDbId { get; set; }
        public string TMDbId { get; set; }
        public string TVDbId { get; set; }
        public string DouBanId { get; set; }
        public string Url { get; set; }
        public string PosterUrl { get; set; }
        public string BackgroundImageUrl { get; set; }
        public string LogoImageUrl { get; set; }
    }

    /// <summary>
    /// 刮削得到的电视剧
    /// </summary>
    public class TvShow : Movie
    {
        public List<Season> Seasons { get; set; }
    }

    /// <summary>
    /// 电视剧的一季
    /// </summary>
    public class Season
    {
        public int SeasonNumber { get; set; }
        public string Title { get; set; }
        /// <summary>季文件名，如 Season01</summary>
        public string OhterTitle { get; set; }
        public string Intro { get; set; }
        public string PosterUrl { get; set; }
    }

    /// <summary>
    /// 刮削得到的系列（合集）
    /// </summary>
    public class Series
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string Intro { get; set; }
        public string PosterUrl { get; set; }
        public string BackgroundImageUrl { get; set; }
    }
}
