namespace ScraperLib.Scrapers.WMDb.Model
{
    /// <summary>
    /// WMDB 搜索结果的一项（api.wmdb.tv/api/v1/movie/search）
    /// </summary>
    public class SearchMovie
    {
        public string id { get; set; }
        /// <summary>各语言的名称、类型、简介、海报</summary>
        public Data[] data { get; set; }
        public string originalName { get; set; }
        public string alias { get; set; }
        public string year { get; set; }
        /// <summary>
        /// When this is blank or whitespace, the converters use imdbRating instead.
        /// </summary>
        public string doubanRating { get; set; }
        public string imdbRating { get; set; }
        /// <summary>片长（秒）</summary>
        public double duration { get; set; }
        public string doubanId { get; set; }
        public string imdbId { get; set; }

        /// <summary>
        /// The converters read only the first entry, whatever its lang.
        /// </summary>
        public class Data
        {
            public string name { get; set; }
            public string genre { get; set; }
            public string language { get; set; }
            public string country { get; set; }
            public string description { get; set; }
            public string poster { get; set; }
            public string lang { get; set; }
        }
    }

    /// <summary>
    /// WMDB 作品详情（movie.querydata.org/api?id=豆瓣编号）
    /// </summary>
    public class MovieObject : SearchMovie
    {
        public Person[] actor { get; set; }
        public Person[] director { get; set; }
        public Person[] writer { get; set; }

        /// <summary>
        /// A person is kept only when the first name entry has lang "Cn", and that entry's name is
        /// the one used.
        /// </summary>
        public class Person
        {
            /// <summary>各语言的姓名</summary>
            public PersonName[] data { get; set; }
        }

        public class PersonName
        {
            public string lang { get; set; }
            public string name { get; set; }
        }
    }
}
