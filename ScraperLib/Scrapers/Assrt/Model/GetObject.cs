/*
 * Maps the detail response; GetSubtitle checks status and reads url and filename from the first
 * entry in sub.subs.
 */
namespace ScraperLib.Scrapers.Assrt.Model
{
    internal class GetObject
    {
        public int status { get; set; }

        public Sub sub { get; set; }

        public class Sub
        {
            public string result { get; set; }

            public string action { get; set; }

            public Subtitle[] subs { get; set; }

        }
    }
}
