/*
 * Data shapes for a blog entry and its author, bound from JSON by matching property names. The
 * author uses its own User1 and Avatar1 types, whose members match User and Avatar in User.cs.
 */
using System.Text.Json.Serialization;

namespace ScraperLib.Scrapers.Bangumi
{
    public class Blog
    {

        public int id { get; set; }
        public string url { get; set; }
        public string title { get; set; }
        public string summary { get; set; }
        public string image { get; set; }
        public int replies { get; set; }
        public int timestamp { get; set; }
        public string dateline { get; set; }
        public User1 user { get; set; }
    }
    public class User1
    {
        public int id { get; set; }
        public string url { get; set; }
        public string username { get; set; }
        public string nickname { get; set; }
        public Avatar1 avatar { get; set; }
        /// <summary>
        /// sign is typed object, so any JSON value binds to it as it is.
        /// </summary>
        public object sign { get; set; }
    }

    public class Avatar1
    {
        public string large { get; set; }
        public string medium { get; set; }
        public string small { get; set; }
    }
}
