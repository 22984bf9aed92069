/*
 * Holds the nested shape of an AniList media search result: data wraps a Page, whose media array
 * lists each found title with its id, names, cover image links and start date. The types carry no
 * logic, and callers reach each entry through data, then Page, then media.
 */
namespace ScraperLib.Scrapers.AniList
{
    public class SearchObj
    {
        public Data data { get; set; }

        public class Data
        {
            public Page Page { get; set; }
        }

        public class Page
        {
            public Medium[] media { get; set; }
        }

        public class Medium
        {
            public int id { get; set; }
            public Title title { get; set; }
            public Coverimage coverImage { get; set; }
            public Startdate startDate { get; set; }
        }

        public class Title
        {
            public string romaji { get; set; }
            public string english { get; set; }
            public string native { get; set; }
        }

        public class Coverimage
        {
            public string medium { get; set; }
            public string large { get; set; }
            public string extraLarge { get; set; }
        }

        public class Startdate
        {
            /// <summary>
            /// Each date part is nullable, so a start date may be partly or wholly unknown, and
            /// readers must check for null before building a date.
            /// </summary>
            public int? year { get; set; }
            public int? month { get; set; }
            public int? day { get; set; }
        }
    }
}
