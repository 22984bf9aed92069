/*
 * Describes the JSON returned by Maoyan's movie detail endpoint: a root object wrapping
 * detailMovie, with nested share info and score-distribution entries. The property names match the
 * response's field names directly because there are no mapping attributes. MaoYanScraper reads
 * only a handful of detailMovie's fields.
 */
namespace ScraperLib.Scrapers.MaoYan.Model
{
    public class MaoYanMovie
    {
        /// <summary>
        /// Null when the response has no detail object. The scraper then gives a null Title
        /// fallback chain and fails on the poster and year lines.
        /// </summary>
        public Detailmovie? detailMovie { get; set; }
    }

    public class Detailmovie
    {
        public int availableEpisodes { get; set; }
        public string awardUrl { get; set; }
        public string backgroundColor { get; set; }
        public int bingeWatch { get; set; }
        public int bingeWatchst { get; set; }
        /// <summary>
        /// Comma-separated genres, which the scraper turns into a slash list.
        /// </summary>
        public string cat { get; set; }
        public bool comScorePersona { get; set; }
        public bool commented { get; set; }
        /// <summary>
        /// Comma-separated directors, which become a slash list.
        /// </summary>
        public string dir { get; set; }
        public Distribution[] distributions { get; set; }
        /// <summary>
        /// Plot text, which the scraper stores as Intro.
        /// </summary>
        public string dra { get; set; }
        public int dur { get; set; }
        public bool egg { get; set; }
        public string enm { get; set; }
        public int episodeDur { get; set; }
        public int episodes { get; set; }
        public string filmAlias { get; set; }
        public string fra { get; set; }
        /// <summary>
        /// Release date text; the first four characters become the year.
        /// </summary>
        public string frt { get; set; }
        public bool globalReleased { get; set; }
        public bool guideToWish { get; set; }
        public int id { get; set; }
        /// <summary>
        /// Poster URL; the scraper replaces its size segment to get a smaller image.
        /// </summary>
        public string img { get; set; }
        public int latestEpisode { get; set; }
        public bool modcsSt { get; set; }
        public int movieType { get; set; }
        public bool multiPub { get; set; }
        public string musicName { get; set; }
        public int musicNum { get; set; }
        public string musicStar { get; set; }
        /// <summary>
        /// Title, which falls back to "" in the scraper when missing.
        /// </summary>
        public string nm { get; set; }
        public bool onSale { get; set; }
        public bool onlinePlay { get; set; }
        public int orderSt { get; set; }
        /// <summary>
        /// Comma-separated original languages.
        /// </summary>
        public string oriLang { get; set; }
        public string[] photos { get; set; }
        public int pn { get; set; }
        public bool preScorePersona { get; set; }
        public int proScore { get; set; }
        public int proScoreNum { get; set; }
        public long pubDate { get; set; }
        public string pubDesc { get; set; }
        public string rt { get; set; }
        /// <summary>
        /// Numeric score, which the scraper formats into the Rating string.
        /// </summary>
        public double sc { get; set; }
        public string scm { get; set; }
        public string scoreLabel { get; set; }
        public Shareinfo shareInfo { get; set; }
        public string shootingCty { get; set; }
        public int showst { get; set; }
        public int snum { get; set; }
        /// <summary>
        /// Comma-separated countries or regions.
        /// </summary>
        public string src { get; set; }
        /// <summary>
        /// Comma-separated cast list.
        /// </summary>
        public string star { get; set; }
        public int type { get; set; }
        public string typeDesc { get; set; }
        public string vd { get; set; }
        public string ver { get; set; }
        /// <summary>
        /// Video cover image, which the scraper uses as the background image.
        /// </summary>
        public string videoImg { get; set; }
        public string videoName { get; set; }
        public string videourl { get; set; }
        public int viewedSt { get; set; }
        public int vnum { get; set; }
        public int vodFreeSt { get; set; }
        public bool vodPlay { get; set; }
        public int vodSt { get; set; }
        public int watched { get; set; }
        public int wish { get; set; }
        public int wishst { get; set; }
        public string version { get; set; }
    }

    public class Shareinfo
    {
        public int channel { get; set; }
        public string content { get; set; }
        public string img { get; set; }
        public string title { get; set; }
        public string url { get; set; }
    }

    public class Distribution
    {
        public string movieScoreLevel { get; set; }
        public string proportion { get; set; }
    }

}
