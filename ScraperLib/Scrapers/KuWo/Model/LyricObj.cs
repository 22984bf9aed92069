/*
 * JSON shape of the lyric response; only data.lrclist is read, one entry per lyric line.
 */
namespace ScraperLib.Scrapers.KuWo.Model
{
    internal class LyricObj
    {
        public Data data { get; set; }
        public string msg { get; set; }
        public object msgs { get; set; }
        public string profileid { get; set; }
        public string reqid { get; set; }
        public int status { get; set; }


        public class Data
        {
            public Lrclist[] lrclist { get; set; }
        }

        public class Lrclist
        {
            public string lineLyric { get; set; }
            /// <summary>
            /// Time is kept as a string; GetLyric parses it as seconds and, when parsing fails,
            /// writes the line without a timestamp.
            /// </summary>
            public string time { get; set; }
        }
    }
}
