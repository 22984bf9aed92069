/*
 * JSON shape of the search response. The scraper checks code against 200 and maps each element of
 * data.list to a Music.
 */
using System.Collections.Generic;

namespace ScraperLib.Scrapers.KuWo.Model
{
    public class SearchObj
    {
        public int code { get; set; }
        public long curTime { get; set; }
        public Data data { get; set; }
        public string msg { get; set; }
        public string message { get; set; }
        public string profileId { get; set; }
        public string reqId { get; set; }
        public string tId { get; set; }


        public class Data
        {
            public string total { get; set; }
            /// <summary>
            /// Each element becomes one Music. Its rid is the id used for the lyric request, and
            /// albumpic becomes the poster.
            /// </summary>
            public List[] list { get; set; }
        }

        public class List
        {
            public string musicrid { get; set; }
            public string barrage { get; set; }
            public string artist { get; set; }
            public string pic { get; set; }
            public int isstar { get; set; }
            public int rid { get; set; }
            public int duration { get; set; }
            public string album { get; set; }
            /// <summary>
            /// A string in this response; SearchMusic converts it to an int for Music.AlbumId.
            /// </summary>
            public string albumid { get; set; }
            public int artistid { get; set; }
            public string albumpic { get; set; }
            public string pic120 { get; set; }
            public string name { get; set; }
        }
    }
}
