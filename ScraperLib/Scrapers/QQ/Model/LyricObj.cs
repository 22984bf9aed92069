/*
 * Holds the lyric response; GetLyric copies lyric and trans into the original and translated
 * lyrics.
 */
namespace ScraperLib.Scrapers.QQ.Model
{
    internal class LyricObj
    {
        public int retcode { get; set; }
        public int code { get; set; }
        public int subcode { get; set; }
        public string lyric { get; set; }
        public string trans { get; set; }
    }
}
