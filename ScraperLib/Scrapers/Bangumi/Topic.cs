/*
 * Data shape for a discussion topic, with ids, title, reply count, timestamps and the posting user
 * typed as User from User.cs.
 */
using System.Text.Json.Serialization;

namespace ScraperLib.Scrapers.Bangumi
{
    public class Topic
    {
        public int id { get; set; }
        public string url { get; set; }
        public string title { get; set; }
        public int main_id { get; set; }
        public int timestamp { get; set; }
        public int lastpost { get; set; }
        public int replies { get; set; }
        public User user { get; set; }
    }
}
