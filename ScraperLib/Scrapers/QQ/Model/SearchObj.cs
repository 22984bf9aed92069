/*
 * Maps the music search response into nested groups named album, mv, singer and song, each with a
 * count and an item list. SearchMusic reads only code, the song count, and the name, mid and
 * singer of each song item.
 */
namespace ScraperLib.Scrapers.QQ.Model
{
    public class SearchObj
    {
        public int code { get; set; }

        public Data data { get; set; }

        public int subcode { get; set; }


        public class Data
        {
            public Album album { get; set; }

            public Mv mv { get; set; }

            public Singer singer { get; set; }

            public Song song { get; set; }
        }

        public class Album
        {
            public int count { get; set; }

            public Itemlist[] itemlist { get; set; }

            public string name { get; set; }

            public int order { get; set; }

            public int type { get; set; }
        }

        /// <summary>
        /// Album items carry pic, where the list item type carries vid instead.
        /// </summary>
        public class Itemlist
        {
            public string docid { get; set; }

            public string id { get; set; }

            public string mid { get; set; }

            public string name { get; set; }

            public string pic { get; set; }

            public string singer { get; set; }
        }

        public class Mv
        {
            public int count { get; set; }

            public list[] itemlist { get; set; }

            public string name { get; set; }

            public int order { get; set; }

            public int type { get; set; }
        }

        /// <summary>
        /// Mv and Song both use this item type, which adds vid to the shared docid, id, mid, name
        /// and singer fields.
        /// </summary>
        public class list
        {
            public string docid { get; set; }

            public string id { get; set; }

            public string mid { get; set; }

            public string name { get; set; }

            public string singer { get; set; }

            public string vid { get; set; }
        }

        public class Singer
        {
            public int count { get; set; }

            /// <summary>
            /// Singer items are left as plain objects, unlike the typed item lists of the other
            /// groups.
            /// </summary>
            public object[] itemlist { get; set; }

            public string name { get; set; }

            public int order { get; set; }

            public int type { get; set; }
        }

        public class Song
        {
            /// <summary>
            /// SearchMusic treats a count of zero or less as no results.
            /// </summary>
            public int count { get; set; }

            public list[] itemlist { get; set; }

            public string name { get; set; }

            public int order { get; set; }

            public int type { get; set; }
        }
    }
}
