/*
 * Describes the JSON from the same 360kan search API when it returns a person, found at
 * data.artist. Data here is nested inside SearchPersonObject, so it does not clash with the
 * top-level Data used for title searches.
 */
namespace ScraperLib.Scrapers.So360.Model
{
    public class SearchPersonObject
    {
        public int code { get; set; }
        public string msg { get; set; }
        public Data data { get; set; }
        public class Data
        {
            public Artist artist { get; set; }
        }

    }

    public class Artist
    {
        public string cover { get; set; }
        public string title { get; set; }
        public string url { get; set; }
        public string alias { get; set; }
        public string area { get; set; }
        public string birth { get; set; }
        /// <summary>
        /// Mapped to Person.Constellation by So360Scraper.
        /// </summary>
        public string xingzuo { get; set; }
        public string blood { get; set; }
        public string height { get; set; }
        public string weight { get; set; }
        public string desc { get; set; }
    }

}
