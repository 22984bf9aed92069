namespace ScraperLib.Scrapers.AniList
{
    /// <summary>
    /// AniList 作品详情（Media 查询）的应答
    /// </summary>
    public class GetMediaObj
    {
        public Data data { get; set; }

        public class Data
        {
            public Media Media { get; set; }
        }

        public class Media
        {
            public int id { get; set; }
            /// <summary>
            /// Reuses the title and cover image shapes from SearchObj, so both responses map those
            /// fields the same way.
            /// </summary>
            public SearchObj.Title title { get; set; }
            public SearchObj.Coverimage coverImage { get; set; }
            public string bannerImage { get; set; }
            /// <summary>
            /// All three parts are nullable, so a partial date such as year-only deserializes with
            /// the missing parts left null instead of 0.
            /// </summary>
            public Date startDate { get; set; }
            public string description { get; set; }
            public string[] genres { get; set; }
            public Studios studios { get; set; }
            public Characters characters { get; set; }
        }

        public class Date
        {
            public int? year { get; set; }
            public int? month { get; set; }
            public int? day { get; set; }
        }

        public class Studios
        {
            public Studio[] nodes { get; set; }
        }

        public class Studio
        {
            public int id { get; set; }
            public string name { get; set; }
        }

        public class Characters
        {
            public Edge[] edges { get; set; }
        }

        /// <summary>
        /// Each edge pairs one character role with the voice actors listed for it.
        /// </summary>
        public class Edge
        {
            public string role { get; set; }
            public VoiceActor[] voiceActors { get; set; }
        }

        public class VoiceActor
        {
            public int id { get; set; }
            public Name name { get; set; }
            public string language { get; set; }
        }

        public class Name
        {
            public string full { get; set; }
            public string native { get; set; }
        }
    }
}
