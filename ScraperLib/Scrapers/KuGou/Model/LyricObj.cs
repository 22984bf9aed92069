/*
 * JSON shape of the lyric download response; the scraper reads only content, the Base64-encoded
 * lyric text.
 */
namespace ScraperLib.Scrapers.KuGou.Model
{
    internal class LyricObj
    {
        public string content { get; set; }
        public string info { get; set; }
        public int status { get; set; }
        public string charset { get; set; }
        public int error_code { get; set; }
        public string fmt { get; set; }
    }
}
