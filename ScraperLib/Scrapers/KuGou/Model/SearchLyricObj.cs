/*
 * JSON shape of the lyric search response.
 */
namespace ScraperLib.Scrapers.KuGou.Model
{
    internal class SearchLyricObj
    {
        public string info { get; set; }
        public int errcode { get; set; }
        public string keyword { get; set; }
        public string errmsg { get; set; }
        public int status { get; set; }
        /// <summary>
        /// Lyric candidates in response order. SearchLyric takes only the first one and uses its id
        /// and accesskey to build the download request.
        /// </summary>
        public Candidate[] candidates { get; set; }
        public class Candidate
        {
            public string accesskey { get; set; }
            public string id { get; set; }
            public int duration { get; set; }
            public string song { get; set; }
            public string sounduid { get; set; }
            public string singer { get; set; }
            public string language { get; set; }
        }

    }
}
