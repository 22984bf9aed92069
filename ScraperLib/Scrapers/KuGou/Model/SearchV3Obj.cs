/*
 * JSON shape of the v3 song search response. The data.info array holds one entry per song hit.
 */
namespace ScraperLib.Scrapers.KuGou.Model
{
    internal class SearchV3Obj
    {

        public int status { get; set; }
        public int errcode { get; set; }
        public Data data { get; set; }
        public string error { get; set; }
        public class Data
        {
            public int total { get; set; }
            /// <summary>
            /// SearchMusic throws when this array is empty and otherwise maps each element to a
            /// Music.
            /// </summary>
            public Info[] info { get; set; }
        }

        public class Info
        {
            /// <summary>
            /// Copied into Music.Hash, which both the lyric search and the song-info request send.
            /// songname and duration are also sent to the lyric search.
            /// </summary>
            public string hash { get; set; }
            public int sqfilesize { get; set; }
            public int sourceid { get; set; }
            public string songname { get; set; }
            public string album_name { get; set; }
            public string songname_original { get; set; }
            public string sqhash { get; set; }
            public string album_id { get; set; }
            public string othername_original { get; set; }
            public string mvhash { get; set; }
            public string singername { get; set; }
            public int album_audio_id { get; set; }
            public int duration { get; set; }
            public int audio_id { get; set; }
            public string filename { get; set; }
            public int filesize { get; set; }
        }
    }
}
