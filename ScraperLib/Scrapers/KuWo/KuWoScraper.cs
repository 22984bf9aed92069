/*
 * Searches KuWo's web API for songs and fetches their timed lyrics, mapping both onto the shared
 * Music model. GetHttpRequestHeaders extends the base headers with a fixed cookie, a matching csrf
 * value and browser-like Host, Referer and User-Agent values. SearchMusic produces Music objects
 * whose Id is the song's rid. GetMusic then uses that Id to request the lyric lines and joins them
 * into one LRC-style text.
 */
using Newtonsoft.Json.Linq;
using ScraperLib.Model.Enums;
using ScraperLib.Model.General.Object;
using ScraperLib.Model.Interface;
using ScraperLib.RestHttpClient;
using System;
using System.Collections.Generic;

namespace ScraperLib.Scrapers.KuWo
{
    internal class KuWoScraper : ScraperAbstract
    {
        public override ScraperServerProvider ScraperServerProvider => ScraperServerProvider.KuWo;
        const string APIADDRESS = "http://www.kuwo.cn";
        const string APISEARCH = "/api/www/search/searchMusicBykeyWord?";
        const string APILYRIC = "/newh5/singles/songinfoandlrc?";
        /// <summary>
        /// Starts from the base headers and overwrites the listed keys. The csrf value equals the
        /// kw_token value inside the cookie string, so the two are kept in step.
        /// </summary>
        public override Dictionary<string, string> GetHttpRequestHeaders()
        {
            var headers = base.GetHttpRequestHeaders();
            headers["Cookie"] = "kw_token=MC41S9A5DV;Hm_lvt_cdb524f42f0ce19b169a8071123a4797=1623339177,1623339183;_ga=GA1.2.1195980605.1579367081;Hm_lpvt_cdb524f42f0ce19b169a8071123a4797=1623339982;_gid=GA1.2.747985028.1623339179; _gat=1";
            headers["csrf"] = "MC41S9A5DV";
            headers["Host"] = "www.kuwo.cn";
            headers["Referer"] = "http://www.kuwo.cn/";
            headers["User-Agent"] = "Mozilla/5.0 (Windows NT 10.0; WOW64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/91.0.4472.77 Safari/537.36";
            return headers;
        }
        public KuWoScraper(MyHttpClient httpClient) : base(httpClient)
        {
        }
        /// <summary>
        /// Fetches one page of results, with pn as the page number and rn as the page size. A null
        /// response becomes an exception here, so callers never receive null.
        /// </summary>
        private Model.SearchObj Search(string keyt, int page = 1, int limit = 30)
        {
            string url = $"{APIADDRESS}{APISEARCH}key={Uri.EscapeDataString(keyt)}&pn={page}&rn={limit}&httpsStatus=1";
            return GetHttpClient(true).GetJson<Model.SearchObj>(url) ?? throw new System.Exception("获取数据失败");
        }
        Music GetLyric(Music music)
        {
            // Local helper that turns each line into text. When time parses as a number of seconds
            // it becomes an [mm:ss.fff] prefix, for example "75.5" gives "[01:15.500]". Lines
            // whose time does not parse are appended without a prefix.
            static string GetLyric(Model.LyricObj lyricObj)
            {
                string lyricsText = "";
                foreach (var lrcl in lyricObj.data.lrclist)
                {
                    double timeInSeconds;
                    if (double.TryParse(lrcl.time, out timeInSeconds))
                    {
                        // 转换时间格式
                        TimeSpan timeSpan = TimeSpan.FromSeconds(timeInSeconds);
                        lyricsText += $"[{timeSpan:mm\\:ss\\.fff}]{lrcl.lineLyric}{Environment.NewLine}";
                    }
                    else
                    {
                        lyricsText += lrcl.lineLyric + "\n";
                    }
                }
                return lyricsText;
            }
            string url = $"{APIADDRESS}{APILYRIC}musicId={music.Id}&httpsStatus=1";
            var lyricObj = GetHttpClient(true).GetJson<Model.LyricObj>(url);
            // A failed request or an empty line list leaves the Music unchanged instead of setting
            // an empty lyric.
            if (lyricObj == null || !(lyricObj?.data?.lrclist?.Length > 0))
            {
                return music;
            }
            music.OriginalLyric = GetLyric(lyricObj) ?? "";
            return music;
        }


        public override List<Music> SearchMusic(string keyt)
        {
            var obj = Search(keyt);
            // Throws when the list is empty or the code is not 200, including both the message and
            // msg fields in the exception text.
            if (obj == null || obj?.data?.list.Length <= 0 || obj?.code != 200)
            {
                throw new System.Exception("获取数据失败\n" + obj?.message + "\n" + obj?.msg);
            }
            var array = new List<Music>();
            foreach (var item in obj.data.list)
            {
                array.Add(new Music()
                {
                    Title = item.name,
                    Id = item.rid,
                    Artists = new string[] { item.artist },
                    ArtistId = item.artistid,
                    Album = item.album,
                    PosterUrl = item.albumpic,
                    AlbumId = Tools.Convert.ConvertToInt32(item.albumid)
                });
            }
            return array;
        }

        /// <summary>
        /// Only lyrics are fetched here; poster and album data were already filled during the
        /// search.
        /// </summary>
        public override Music GetMusic(Music searchSeriesObject)
        {
            searchSeriesObject = GetLyric(searchSeriesObject);
            return searchSeriesObject;
        }
    }
}
