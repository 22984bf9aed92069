/*
 * Holds one subtitle entry used by both responses: search reads the names, id, subtype, upload
 * time and language, while detail reads url and filename.
 */
namespace ScraperLib.Scrapers.Assrt.Model
{
    public class Subtitle
    {
        public string filename { get; set; }

        public string native_name { get; set; }

        public int id { get; set; }

        public int down_count { get; set; }

        public int revision { get; set; }

        public string upload_time { get; set; }

        public string url { get; set; }

        public string subtype { get; set; }

        public string title { get; set; }

        public int vote_score { get; set; }

        public string release_site { get; set; }

        public string videoname { get; set; }

        public int view_count { get; set; }

        public Lang lang { get; set; }
    }

    /// <summary>
    /// Only desc is read, as the language label; a missing lang gives 未知.
    /// </summary>
    public class Lang
    {
        public string desc { get; set; }
    }
}
