/*
 * Describes the star-info API response: a code and msg envelope plus a newslist array, where each
 * entry is one person record that TianApiScraper maps to a Person.
 */
namespace ScraperLib.Scrapers.TianApi.Model
{
    public class starinfoObject
    {
        /// <summary>
        /// TianApiScraper treats 200 as success and throws msg for any other code.
        /// </summary>
        public int code { get; set; }
        public string msg { get; set; }
        public Newslist[] newslist { get; set; }
    }

    public class Newslist
    {
        public string name { get; set; }
        public string sex { get; set; }
        public string nationality { get; set; }
        public string birthDate { get; set; }
        public string occupation { get; set; }
        public string high { get; set; }
        public string weight { get; set; }
        public string desc { get; set; }
        public string nativePlace { get; set; }
        public string school { get; set; }
        public string company { get; set; }
        public string constellation { get; set; }
        public string habit { get; set; }
        public string imageURL { get; set; }
    }
}
