/*
 * Maps the search response; SearchSubtitle requires status 0, builds one result per sub.subs entry
 * and reports sub.result on failure.
 */
namespace ScraperLib.Scrapers.Assrt.Model
{
    internal class SearchObject
    {
        public int status { get; set; }

        public Sub sub { get; set; }
        public class Sub
        {
            public string keyword { get; set; }

            public string result { get; set; }

            public Subtitle[] subs { get; set; }

            public string action { get; set; }
        }
    }
}
