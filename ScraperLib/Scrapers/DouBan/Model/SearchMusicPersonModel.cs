/*
 * Holds one music-person search hit as string fields. The null! initialisers satisfy nullable
 * checks, so each field stays null until it is assigned.
 */
namespace ScraperLib.Scrapers.DouBan.Model
{
    public class SearchMusicPerson
    {
        public const string typeValue = "m";
        public string cn_name { get; set; } = null!;
        public string en_name { get; set; } = null!;
        public string title { get; set; } = null!;
        public string url { get; set; } = null!;
        public string pic { get; set; } = null!;
        public string type { get; set; } = null!;
        public string id { get; set; } = null!;
    }
}
