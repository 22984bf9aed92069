/*
 * JSON shape of the lyric response. The scraper copies lrc, tlyric and klyric text into the
 * original, translated and karaoke lyric fields of Music.
 */
namespace ScraperLib.Scrapers.NetEasy.Model
{
    public class LyricObject
    {
        /// <summary>
        /// These three flags are deserialized but not read.
        /// </summary>
        public bool sgc { get; set; }
        public bool sfy { get; set; }
        public bool qfy { get; set; }
        public Lrc lrc { get; set; }
        public Klyric klyric { get; set; }
        public Tlyric tlyric { get; set; }
        public int code { get; set; }
    }

    /// <summary>
    /// Lrc, Klyric and Tlyric share the same shape: a version number and the lyric text. Only the
    /// text is used.
    /// </summary>
    public class Lrc
    {
        public int version { get; set; }
        public string lyric { get; set; }
    }

    public class Klyric
    {
        public int version { get; set; }
        public string lyric { get; set; }
    }

    public class Tlyric
    {
        public int version { get; set; }
        public string lyric { get; set; }
    }
}
