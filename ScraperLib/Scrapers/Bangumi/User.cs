/*
 * Data shape for a user and their avatar in three sizes, bound from JSON by property name; Topic
 * refers to this User type.
 */
using System.Text.Json.Serialization;
namespace ScraperLib.Scrapers.Bangumi
{
    public class User
    {
        public int id { get; set; }
        public string url { get; set; }
        public string username { get; set; }
        public string nickname { get; set; }
        public Avatar avatar { get; set; }
        public object sign { get; set; }
    }

    public class Avatar
    {
        public string large { get; set; }
        public string medium { get; set; }
        public string small { get; set; }
    }
}
