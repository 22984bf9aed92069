namespace ScraperLib.Model.General.Object
{
    /// <summary>
    /// 刮削得到的图书
    /// </summary>
    public class Book
    {
        public string Title { get; set; }
        public string OhterTitle { get; set; }
        public string Author { get; set; }
        public string Genre { get; set; }
        public string Year { get; set; }
        public string Intro { get; set; }
        public string PosterUrl { get; set; }
        public string Rating { get; set; }
        public string ISBN { get; set; }
        public string Language { get; set; }
        public string Translator { get; set; }
        /// <summary>出版社</summary>
        public string Press { get; set; }
    }

    /// <summary>
    /// 刮削得到的漫画
    /// </summary>
    public class Comic : Book
    {
        /// <summary>站点内的原始编号或地址</summary>
        public string OriginalId { get; set; }
    }
}
