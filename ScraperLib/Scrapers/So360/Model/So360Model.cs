/*
 * Describes the JSON from the 360kan search API for titles. The code and msg fields form an
 * envelope, and the results sit under data.longData.rows. This Movie type shares its name with the
 * general Movie model, so So360Scraper imports it under the alias So360Movie.
 */
namespace ScraperLib.Scrapers.So360.Model
{
    public class SearchMovieobject
    {
        public int code { get; set; }
        public string msg { get; set; }
        public Data data { get; set; }
    }

    public class Data
    {
        public Longdata longData { get; set; }
        public string sid { get; set; }
        public string cat { get; set; }
        public string plan { get; set; }
        public bool sensitive { get; set; }
    }

    public class Longdata
    {
        /// <summary>
        /// When rows is absent or null, So360Scraper throws a not-found exception.
        /// </summary>
        public Movie[] rows { get; set; }
    }

    public class Movie
    {
        public string cat_id { get; set; }
        public string cat_name { get; set; }
        public string id { get; set; }
        public string en_id { get; set; }
        public string url { get; set; }
        public string cover { get; set; }
        public Coverinfo coverInfo { get; set; }
        public string titleTxt { get; set; }
        public string year { get; set; }
        public string description { get; set; }
        /// <summary>
        /// Area, tag, actor and director arrays are each joined with "/" by the scraper, and a null
        /// array becomes "".
        /// </summary>
        public string[] area { get; set; }
        public string[] tag { get; set; }
        /// <summary>
        /// May be blank, in which case the scraper falls back to coverInfo.score.
        /// </summary>
        public string score { get; set; }
        public string[] actList { get; set; }
        public string[] dirList { get; set; }
    }

    public class Coverinfo
    {
        public string quality { get; set; }
        public string duration { get; set; }
        public string score { get; set; }
        public string txt { get; set; }
    }

}
