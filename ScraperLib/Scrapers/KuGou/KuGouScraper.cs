/*
 * Fetches song search results, lyrics and cover art from KuGou's HTTP endpoints and maps them onto
 * the shared Music model. SearchMusic makes one search request and turns each hit into a Music
 * that carries its hash and duration. GetMusic later takes such a Music, finds a lyric candidate
 * by title, duration and hash, downloads and Base64-decodes the lyric, then fetches the album
 * image. The same Music object is changed in place and passed from step to step, so the lyric
 * lookup depends on Hash and Duration having been filled by the search step.
 */
using ScraperLib.Model.Enums;
using ScraperLib.Model.General.Object;
using ScraperLib.Model.Interface;
using ScraperLib.RestHttpClient;
using ScraperLib.Scrapers.KuGou.Model;
using ScraperLib.Scrapers.NetEasy.Model;
using ScraperLib.Tools;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ScraperLib.Scrapers.KuGou
{
    internal class KuGouScraper : ScraperAbstract
    {
        public override ScraperServerProvider ScraperServerProvider => ScraperServerProvider.KuGou;

        const string APISEARCHV3 = "http://mobilecdn.kugou.com/api/v3/search/song?";
        const string APISEARCHLYRIC = "http://lyrics.kugou.com/search?";
        const string APIDOWNLOADLYRIC = "http://lyrics.kugou.com/download?";
        const string APIMUSICDETAILS = "http://m.kugou.com/app/i/getSongInfo.php?";
        public KuGouScraper(MyHttpClient httpClient) : base(httpClient)
        {
        }
        #region 请求方法
        /// <summary>
        /// Requests one page of the v3 song search, where index is the page number and limit the
        /// page size. The keyword is URL-escaped so spaces or "&amp;" cannot break the query
        /// string.
        /// </summary>
        private SearchV3Obj SearchV3(string keyt, int index = 1, int limit = 20)
        {
            string url = $"{APISEARCHV3}keyword={Uri.EscapeDataString(keyt)}&page={index}&pagesize={limit}";
            return GetHttpClient(true).GetJson<SearchV3Obj>(url);
        }
        private Music SearchLyric(Music music)
        {
            string url = $"{APISEARCHLYRIC}ver=1&man=yes&client=pc&keyword={Uri.EscapeDataString(music.Title ?? "")}&duration={music.Duration}&hash={music.Hash}";
            var obj = GetHttpClient(true).GetJson<SearchLyricObj>(url);
            // Only the first candidate is used. If the response or its candidate list is null or
            // empty, both fields become empty strings, which GetLyric treats as "no lyric".
            music.Accesskey = obj?.candidates?.FirstOrDefault()?.accesskey ?? "";
            music.LyricId = obj?.candidates?.FirstOrDefault()?.id ?? "";
            return music;
        }

        /// <summary>
        /// Makes two requests in a fixed order: SearchLyric must run first because the download URL
        /// needs the candidate's id and access key. When either value is blank, OriginalLyric is
        /// left as it was.
        /// </summary>
        private Music GetLyric(Music music)
        {
            music = SearchLyric(music);
            if (!string.IsNullOrWhiteSpace(music.Accesskey) && !string.IsNullOrWhiteSpace(music.LyricId))
            {
                string urlDownload = $"{APIDOWNLOADLYRIC}ver=1&client=pc&id={music.LyricId}&accesskey={music.Accesskey}&fmt=lrc&charset=utf8";
                var objDownload = GetHttpClient(true).GetJson<LyricObj>(urlDownload);
                // The download returns the LRC text Base64-encoded in content. A null content
                // gives an empty lyric instead of calling the decoder.
                music.OriginalLyric = (objDownload?.content != null) ? EncodingConvert.Base64Decode(objDownload?.content ?? "") : "";
            }
            return music;
        }
        private Music GetDetails(Music music)
        {
            var url = $"http://m.kugou.com/app/i/getSongInfo.php?cmd=playInfo&hash={music.Hash}&from=mkugou";
            var obj = GetHttpClient(true).GetJson<MusicInfoObj>(url);
            // Fills the "{size}" placeholder in the album image URL with 400. PosterUrl becomes
            // null if the request or the album_img field is null.
            music.PosterUrl = obj?.album_img?.Replace("{size}", "400");
            return music;
        }
        #endregion
        #region 抓取方法
        public override List<Music> SearchMusic(string keyt)
        {
            var obj = SearchV3(keyt);
            // An empty result is turned into an exception rather than an empty list, so callers
            // see "not found" as an error.
            if (obj == null || obj?.data?.info?.Length <= 0)
            {
                throw new Exception("未找到相关数据");
            }
            var array = new List<Music>();
            // Each hit keeps its hash and duration because the later lyric search sends both.
            foreach (var item in obj.data.info)
            {
                array.Add(new Music()
                {
                    Title = item.songname,
                    Album = item.album_name,
                    AlbumMid = item.album_id,
                    Artists = new string[] { item.singername },
                    Id = item.audio_id,
                    Hash = item.hash,
                    Duration = item.duration
                });
            }
            return array;
        }
        #endregion

        /// <summary>
        /// The lyric lookup runs before the details request, and each step returns the same Music
        /// with more fields set.
        /// </summary>
        public override Music GetMusic(Music searchSeriesObject)
        {
            searchSeriesObject = GetLyric(searchSeriesObject);

            searchSeriesObject = GetDetails(searchSeriesObject);
            return searchSeriesObject;
        }


    }
}
