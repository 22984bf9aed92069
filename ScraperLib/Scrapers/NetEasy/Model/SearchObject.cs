/*
 * JSON shapes for the cloud search response. One class serves song, album and artist searches; the
 * scraper reads songs after a type 1 search, albums after type 10 and artists after type 100. A
 * code other than 200 makes each search throw with msg.
 */
namespace ScraperLib.Scrapers.NetEasy.Model
{
    public class Searchobject
    {
        public Result result { get; set; }
        public int code { get; set; }
        public string msg { get; set; }
    }

    public class Result
    {
        public Song[] songs { get; set; }
        public album[] albums { get; set; }
        public Artist[] artists { get; set; }
    }

    public class Song
    {
        public string name { get; set; }
        public int id { get; set; }
        /// <summary>
        /// ar lists the song's artists and al its album. SearchMusic takes every artist name but
        /// only the first artist's id.
        /// </summary>
        public Artist[] ar { get; set; }
        public object[] alia { get; set; }
        public album al { get; set; }
    }
    public class Artist
    {
        public int id { get; set; }
        public string name { get; set; }
        public object[] tns { get; set; }
        /// <summary>
        /// SearchPerson joins these values with "/" into Person.OhterName.
        /// </summary>
        public object[] alias { get; set; }
        public string picUrl { get; set; }
    }
    /// <summary>
    /// Used both for a song's album and for the album search results. picUrl becomes the poster and
    /// description the intro.
    /// </summary>
    public class album
    {
        public string name { get; set; }
        public int id { get; set; }
        public string type { get; set; }
        public int size { get; set; }
        public long picId { get; set; }
        public string blurPicUrl { get; set; }
        public string picUrl { get; set; }
        public long publishTime { get; set; }
        public string description { get; set; }
        public string briefDesc { get; set; }
        public Artist artist { get; set; }
    }
}
