/*
 * JSON shape returned by the song-info endpoint, filled by the HTTP client's GetJson, so property
 * names must match the response keys. KuGouScraper reads only album_img from it. The nested
 * classes mirror the nested objects of the same response and are not read. Changing or removing
 * fields here only affects deserialization, not the scraper's output, except for album_img.
 */
namespace ScraperLib.Scrapers.KuGou.Model
{
    internal class MusicInfoObj
    {
        public Author[] authors { get; set; }
        public string hash { get; set; }
        public string author_name { get; set; }
        public int sqprivilege { get; set; }
        public int status { get; set; }
        public int audio_id { get; set; }
        public string url { get; set; }
        public int errcode { get; set; }
        public string choricSinger { get; set; }
        public int fileHead { get; set; }
        public int timeLength { get; set; }
        public int bitRate { get; set; }
        public string mvhash { get; set; }
        public string fileName { get; set; }
        public string intro { get; set; }
        /// <summary>
        /// A C# identifier cannot begin with a digit, hence the leading underscore on this and the
        /// similar numeric-prefixed fields.
        /// </summary>
        public int _128privilege { get; set; }
        public string[] backup_url { get; set; }
        public string req_hash { get; set; }
        public string imgUrl { get; set; }
        public int time { get; set; }
        public string area_code { get; set; }
        public string singerName { get; set; }
        /// <summary>
        /// GetDetails replaces a "{size}" placeholder in this URL with 400 and stores the result as
        /// the poster URL.
        /// </summary>
        public string album_img { get; set; }
        public int _320privilege { get; set; }
        public string topic_remark { get; set; }
        public int albumid { get; set; }
        public int ctype { get; set; }
        public int privilege { get; set; }
        public int q { get; set; }
        public string extName { get; set; }
        public int stype { get; set; }
        /// <summary>
        /// Maps the nested trans_param object into Trans_Param; none of its values are used.
        /// </summary>
        public Trans_Param trans_param { get; set; }
        public int album_audio_id { get; set; }
        public int fileSize { get; set; }
        public string topic_url { get; set; }
        public string songName { get; set; }
        public string error { get; set; }
        public int audio_group_id { get; set; }
        public string store_type { get; set; }
        public string singerHead { get; set; }
        /// <summary>
        /// Maps the nested extra object; its alternative hashes and file sizes are not read by the
        /// scraper.
        /// </summary>
        public Extra extra { get; set; }
        public int singerId { get; set; }
        public int publish_self_flag { get; set; }


        /// <summary>
        /// Nested object of the song-info response, kept only so it deserializes.
        /// </summary>
        public class Trans_Param
        {
            public int cpy_grade { get; set; }
            public Classmap classmap { get; set; }
            public int cid { get; set; }
            public int display_rate { get; set; }
            public int cpy_attr0 { get; set; }
            public int pay_block_tpl { get; set; }
            public string appid_block { get; set; }
            public int musicpack_advance { get; set; }
            public int display { get; set; }
            public int cpy_level { get; set; }
        }

        /// <summary>
        /// Single-field object nested inside Trans_Param.
        /// </summary>
        public class Classmap
        {
            public int attr0 { get; set; }
        }

        /// <summary>
        /// Property names carry a leading underscore where the value would otherwise start with a
        /// digit.
        /// </summary>
        public class Extra
        {
            public string _320hash { get; set; }
            public int sqfilesize { get; set; }
            public int _128filesize { get; set; }
            public string sqhash { get; set; }
            public string _128hash { get; set; }
            public int _320filesize { get; set; }
        }

        /// <summary>
        /// One entry of the authors array. KuGouScraper takes artist names from the search results,
        /// not from here.
        /// </summary>
        public class Author
        {
            public string birthday { get; set; }
            public int is_publish { get; set; }
            public string author_name { get; set; }
            public int author_id { get; set; }
            public string language { get; set; }
            public int identity { get; set; }
            public string country { get; set; }
            public string avatar { get; set; }
            public int type { get; set; }
        }
    }
}
