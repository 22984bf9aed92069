/*
 * Scrapes NetEase Cloud Music for songs, albums, artists and lyrics, and the yuedu.163.com search
 * page for books, converting each to the shared models. Song, album and artist searches share one
 * Search call to the cloud search endpoint and differ only in the type number. Each of them throws
 * when its result array is empty or the code is not 200. GetMusic adds original, translated and
 * karaoke lyrics by song id, while GetAlbum, GetPerson and GetBook return their input unchanged.
 * SearchBook requests HTML wrapped in JSON and parses the list items with HtmlAgilityPack XPath
 * queries.
 */
using Newtonsoft.Json.Linq;
using ScraperLib.Model.Enums;
using ScraperLib.Model.General.Object;
using ScraperLib.Model.Interface;
using ScraperLib.RestHttpClient;
using ScraperLib.Scrapers.NetEasy.Model;
using ScraperLib.Tools;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ScraperLib.Scrapers.NetEasy
{
    internal class NetEasyScraper : ScraperAbstract
    {
        public override ScraperServerProvider ScraperServerProvider => ScraperServerProvider.NetEasy;
        const string APIADDRESS = "http://music.163.com";
        const string APISEARCH = "/api/cloudsearch/pc?";
        #region 基础方法
        public NetEasyScraper(MyHttpClient httpClient) : base(httpClient)
        {

        }

        /// <summary>
        /// Adds app-like and browser-like header values on top of the base headers. X-Real-IP gets
        /// a new value from RandomX.GetRandomIp each time this method runs.
        /// </summary>
        public override Dictionary<string, string> GetHttpRequestHeaders()
        {
            var headers = base.GetHttpRequestHeaders();
            headers["Referer"] = "https://music.163.com/";
            headers["User-Agent"] = "Mozilla/5.0 (iPhone; CPU iPhone OS 15_0 like Mac OS X) AppleWebKit/605.1.15 (KHTML, like Gecko) Mobile/15E148 CloudMusic/0.1.1 NeteaseMusic/8.2.30";
            headers["X-Real-IP"] = RandomX.GetRandomIp();
            headers["Accept"] = "*/*";
            headers["Accept-Language"] = "zh-CN,zh;q=0.8,gl;q=0.6,zh-TW;q=0.4";
            headers["Connection"] = "keep-alive";
            headers["Content-Type"] = "application/x-www-form-urlencoded";
            return headers;
        }
        #endregion
        #region 歌曲抓取
        public override List<Music> SearchMusic(string keyt)
        {

            // Type 1 asks the search endpoint for songs.
            var obj = Search(keyt, 1);
            // The emptiness check runs before the code check, so a response with no songs reports
            // "not found" rather than its msg.
            if (obj == null || !(obj?.result?.songs?.Length > 0))
            {
                throw new Exception("未找到相关数据");
            }
            if (obj.code != 200)
            {
                throw new Exception("获取失败\n" + obj.msg);
            }
            var array = new List<Music>();
            foreach (var item in obj.result.songs)
            {
                // Missing album fields fall back to 0 or an empty string, and a missing artist
                // list or name falls back to the placeholder "未知".
                array.Add(new Music()
                {
                    Id = item.id,
                    AlbumId = item.al?.id ?? 0,
                    Album = item.al?.name ?? "",
                    PosterUrl = item.al?.picUrl ?? "",
                    Artists = item.ar?.Select(i => i.name)?.ToArray() ?? new string[] { "未知" },
                    ArtistId = item.ar?.FirstOrDefault()?.id ?? 0,
                    Title = item.name ?? "未知"
                });
            }
            return array;
        }
        #endregion
        #region 详情抓取
        public override Music GetMusic(Music searchSeriesObject)
        {
            searchSeriesObject = GetLyric(searchSeriesObject);
            return searchSeriesObject;
        }
        #endregion
        #region 请求函数
        /// <summary>
        /// The type number selects the result kind, as used by the callers: 1 for songs, 10 for
        /// albums, 100 for artists. A null keyword is sent as empty, and a null response throws
        /// instead of returning null.
        /// </summary>
        Searchobject Search(string keyt, int type)
        {
            string url = $"{APIADDRESS}{APISEARCH}s={Uri.EscapeDataString(keyt ?? "")}&type={type}";
            return GetHttpClient(true).GetJson<Searchobject>(url) ?? throw new Exception("获取数据失败");
        }
        #endregion

      
        #region 歌词抓取
        Music GetLyric(Music music)
        {
            const string APILYRIC = "/api/song/lyric?";
            // The three flags are sent set to 1 along with the song id; the response's lrc, klyric
            // and tlyric parts are then read separately.
            string urlLyric = $"{APIADDRESS}{APILYRIC}id={music.Id}&lv=1&kv=1&tv=1";
            var lyric = GetHttpClient(true).GetJson<LyricObject>(urlLyric);
            // Each missing part becomes an empty string, so all three lyric fields are non-null
            // after this call.
            music.OriginalLyric = lyric?.lrc?.lyric ?? "";
            music.Translatelyric = lyric?.tlyric?.lyric ?? "";
            music.Karaokelyric = lyric?.klyric?.lyric ?? "";
            return music;
        }
        #endregion
        #region 专辑抓取
        public override List<Album> SearchAlbum(string keyt)
        {
            // Type 10 asks the search endpoint for albums.
            var obj = Search(keyt, 10);
            if (obj == null || !(obj?.result?.albums?.Length > 0))
            {
                throw new Exception("未找到相关数据");
            }
            if (obj.code != 200)
            {
                throw new Exception("获取失败\n" + obj.msg);
            }
            var array = new List<Album>();
            foreach (var item in obj.result.albums)
            {
                array.Add(new Album()
                {
                    Id = item.id,
                    PosterUrl = item?.picUrl ?? "",
                    Artist = item?.artist?.name ?? "",
                    Title = item.name ?? "未知",
                    Intro = item.description ?? ""
                });
            }
            return array;
        }

        /// <summary>
        /// No further album detail is fetched; the search result is returned as is.
        /// </summary>
        public override Album GetAlbum(Album searchObject)
        {
            return searchObject;
        }
        #endregion
        #region 艺术家抓取
        public override List<Person> SearchPerson(string keyt)
        {
            // Type 100 asks the search endpoint for artists.
            var obj = Search(keyt, 100);
            if (obj == null || !(obj?.result?.artists?.Length > 0))
            {
                throw new Exception("未找到相关数据");
            }
            if (obj.code != 200)
            {
                throw new Exception("获取失败\n" + obj.msg);
            }
            var array = new List<Person>();
            foreach (var item in obj.result.artists)
            {
                array.Add(new Person()
                {
                    Id = item.id,
                    PosterUrl = item?.picUrl ?? "",
                    Name = item?.name ?? "",
                    OhterName = string.Join("/", item?.alias ?? new object[] { "" })
                });
            }
            return array;
        }

        /// <summary>
        /// No further artist detail is fetched; the input is returned unchanged.
        /// </summary>
        public override Person GetPerson(Person searchObject)
        {
            return searchObject;
        }

        #endregion
        #region 图书抓取
        public override List<Book> SearchBook(string keyt)
        {
            // Books come from a different host. The reply is a JSON object whose html field holds
            // the rendered result list.
            string url = "https://yuedu.163.com/search.do?key=" + Uri.EscapeDataString(keyt ?? "") + "&docType=HTML";
            var obj = GetHttpClient(true).GetJson(url);
            // A reply without an html key is treated as no results.
            if (!obj.ContainsKey("html"))
            {
                throw new Exception("未找到相关数据");
            }
            string html = obj.GetValue("html")?.ToString()!;

            var doc = new HtmlAgilityPack.HtmlDocument();
            doc.LoadHtml(html);
            var bookEntries = new List<Book>();

            // The XPath @class='searchItem' is an exact attribute match, so an li with any extra
            // class is not selected.
            var items = doc.DocumentNode.SelectNodes("//li[@class='searchItem']");
            if (items == null)
            {
                throw new Exception("未找到相关数据[Tag Li]");
            }
            foreach (var item in items)
            {
                // A missing title, author, description or image gives an empty string instead of
                // skipping the item.
                var title = item.SelectSingleNode(".//h5/a")?.InnerText ?? "";
                var author = item.SelectSingleNode(".//p[@class='author']")?.InnerText ?? "";
                var introduction = item.SelectSingleNode(".//p[@class='disc']")?.InnerText ?? "";
                var imageUrl = item.SelectSingleNode(".//img")?.GetAttributeValue("src", "") ?? "";

                bookEntries.Add(new Book { Title = title, Author = author, Intro = introduction, PosterUrl = imageUrl });
            }
            // Throws with a message of its own when no book was collected, separate from the
            // missing-li case above.
            if (!bookEntries.Any())
            {
                throw new Exception("未找到相关数据[Finish]");
            }
            return bookEntries;
        }

        /// <summary>
        /// No further book detail is fetched; the input is returned unchanged.
        /// </summary>
        public override Book GetBook(Book searchObject)
        {
            return searchObject;
        }
        #endregion
    }
}
