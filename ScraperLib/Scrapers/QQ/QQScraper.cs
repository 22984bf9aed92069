/*
 * Scrapes music, books and comics from several web endpoints through the base scraper's HTTP
 * client. Music search returns songs whose mid becomes OriginalId, and GetMusic later uses that
 * mid to fetch lyrics. Books are read from a JSON list in a single request. Comics need an HTML
 * search followed by a detail page keyed by the result's relative link. GetHttpRequestHeaders
 * extends the base headers with fixed values.
 */
using HtmlAgilityPack;
using Newtonsoft.Json.Linq;
using ScraperLib.Model.Enums;
using ScraperLib.Model.General.Object;
using ScraperLib.Model.Interface;
using ScraperLib.RestHttpClient;
using ScraperLib.Tools;
namespace ScraperLib.Scrapers.QQ
{
    internal class QQScraper : ScraperAbstract
    {
        public override ScraperServerProvider ScraperServerProvider => ScraperServerProvider.Tencent;
        public QQScraper(RestHttpClient.MyHttpClient httpClient) : base(httpClient)
        {

        }

        /// <summary>
        /// QQ音乐搜索 - 歌曲
        /// </summary>
        private const string QQSearchMusicUrl = "https://c.y.qq.com/splcloud/fcgi-bin/smartbox_new.fcg?key=";
        /// <summary>
        /// QQ音乐搜索 - 歌词
        /// </summary>
        private const string QQGetLyricUrl = "https://c.y.qq.com/lyric/fcgi-bin/fcg_query_lyric_new.fcg";

        private const string QQAlbumConverUrl = "http://y.gtimg.cn/music/photo_new/T002R180x180M000";

        /// <summary>
        /// Starts from the base headers and sets each value through the indexer, so a header the
        /// base already defines is replaced rather than duplicated or rejected.
        /// </summary>
        public override Dictionary<string, string> GetHttpRequestHeaders()
        {
            var headers = base.GetHttpRequestHeaders();
            headers["Referer"] = "https://y.qq.com";
            headers["Cookie"] = "pgv_pvi=22038528; pgv_si=s3156287488; pgv_pvid=5535248600; yplayer_open=1; ts_last=y.qq.com/portal/player.html; ts_uid=4847550686; yq_index=0; qqmusic_fromtag=66; player_exist=1";
            headers["User-Agent"] = "QQ%E9%9F%B3%E4%B9%90/54409 CFNetwork/901.1 Darwin/17.6.0 (x86_64)";
            headers["Accept"] = "*/*";
            headers["Accept-Language"] = "zh-CN,zh;q=0.8,gl;q=0.6,zh-TW;q=0.4";
            headers["Connection"] = "keep-alive";
            headers["Content-Type"] = "application/x-www-form-urlencoded";
            return headers;
        }


        /// <summary>
        /// 搜索音乐
        /// </summary>
        /// <returns></returns>
        /// <exception cref="ArgumentException"></exception>
        private Model.SearchObj Search(string keyt, int page = 1, int limit = 20)
        {
            // The escaped keyword is appended directly because the search URL already ends with
            // key=.
            string url = QQSearchMusicUrl + Uri.EscapeDataString(keyt);
            return GetHttpClient(true).GetJson<Model.SearchObj>(url);
        }


        /// <summary>
        /// 获取歌词
        /// </summary>
        private Music GetLyric(Music music)
        {
            // OriginalId must hold the song mid that SearchMusic stored.
            string param = $"songmid={music.OriginalId}&format=json&nobase64=1";
            var url = QQGetLyricUrl + "?" + param;
            var data = GetHttpClient(true).GetJson<Model.LyricObj>(url);
           // A null response leaves both lyric fields as empty strings rather than null.
           music.OriginalLyric = data?.lyric ?? "";
           music.Translatelyric = data?.trans ?? "";
            return music;
        }

        public override List<Music> SearchMusic(string keyt)
        {
            var data = Search(keyt);
            // A null response, a nonzero code or a song count of zero or less throws, with the
            // code (if any) in the message.
            if (data == null || data?.code != 0 || data?.data?.song?.count <= 0)
            {
                throw new Exception($"获取数据失败\n\n{data?.code}");
            }

            var list = new List<Music>();
            foreach (var item in data.data.song.itemlist)
            {
                // A missing singer becomes a single 未知 artist. The cover URL is built from the
                // song mid, so mid abc gives a path ending in /abc.jpg.
                list.Add(new Music()
                {
                     Title = item.name,
                     OriginalId = item.mid,
                     Artists = [item.singer ?? "未知"],
                     PosterUrl = QQAlbumConverUrl +"/"+item.mid+ ".jpg"
                });
            }

            return list;
        }

        public override Music GetMusic(Music searchSeriesObject)
        {
            searchSeriesObject = GetLyric(searchSeriesObject);

            return searchSeriesObject;
        }



        public override List<Book> SearchBook(string keyt)
        {
            var url = $"https://book.qq.com/api/booksearch/query?keyWord={Uri.EscapeDataString(keyt)}&pageNo=1&pageSize=20";
            // Walks from data to bookList in the JSON and treats each entry as an object.
            var array = GetHttpClient(true).GetJson(url).Value<JContainer>("data")
                .Value<JContainer>("bookList").Values<JContainer>();
            var list = new List<Book>();
            foreach (JContainer arr in array)
            {
                // Missing fields become empty strings, and Genre comes from category3Name. A
                // missing bid falls back to a fixed id so that a cover URL can still be built.
                list.Add(new Book()
                {
                    Title = arr.Value<string>("title") ?? "",
                    Author = arr.Value<string>("author") ?? "",
                    Intro = arr.Value<string>("intro") ?? "",
                    Genre = arr.Value<string>("category3Name") ?? "",
                    PosterUrl = GetBookPoster(arr.Value<string>("bid") ?? "11111")
                });
            }
            return list;
        }

        public override Book GetBook(Book searchObject)
        {
            // Returns the search result unchanged, because every book field this scraper sets is
            // already filled by SearchBook.
            return searchObject;
        }

        /// <summary>
        /// The cover path files the id under a folder named by its last three characters, so bid
        /// 12345 gives folder 345. A bid shorter than three characters makes Substring throw.
        /// </summary>
        private string GetBookPoster(string bid) => $"https://wfqqreader-1252317822.image.myqcloud.com/cover/{bid.Substring(bid.Length - 3)}/{bid}/b_{bid}.jpg";


        public override List<Comic> SearchComic(string keyt)
        {
            string url = $"https://ac.qq.com/Comic/searchList?search={Uri.EscapeDataString(keyt)}";
            // Each li in the results list is one comic: its cover link's href becomes OriginalId
            // and the cover image's data-original attribute becomes the poster.
            var array = GetHttpClient(true).GetHtmlDocument(url)?.DocumentNode?
                .SelectNodes("//ul[@class='mod_book_list mod_all_works_list mod_of']/li");
            ValidateExcetion.ValidateNull(array, "未找到相关数据");
            var list = new List<Comic>();
            foreach (HtmlNode item in array)
            {
                list.Add(new Comic()
                {
                    OriginalId = (item.SelectSingleNode(".//a[@class='mod_book_cover db']")
                        ?.GetAttributeValue("href", "")) ?? "",
                    Title = item.SelectSingleNode(".//h4[@class='mod_book_name']")?.InnerText ?? "",
                    PosterUrl = (item.SelectSingleNode(".//a[@class='mod_book_cover db']//img")
                        ?.GetAttributeValue("data-original", "")) ?? "",
                });
            }
            return list;
        }

        public override Comic GetComic(Comic searchObject)
        {
            // OriginalId is the relative href from SearchComic, so it is appended to the comic
            // path to form the detail URL.
            var url = $"https://ac.qq.com/Comic{searchObject.OriginalId}";
            var data = GetHttpClient(true).GetHtmlDocument(url).DocumentNode.SelectSingleNode("//div[@class='works-intro-text']");
            // When the intro block is missing, the object is returned unchanged. Otherwise the
            // title keeps its old value if the block has no strong element, and the first strong
            // element is used when there is one.
            if (data != null)
            {
                searchObject.Title = data?.SelectSingleNode(".//strong")?.InnerText ?? searchObject.Title;
                searchObject.Rating = data?.SelectSingleNode(".//strong[@class='ui-text-orange']")?.InnerText ?? "";
                // InnerText leaves &nbsp; entities encoded, so they and the author label prefix
                // are removed by hand.
                searchObject.Author = data?.SelectSingleNode(".//span[@class='first']")?.InnerText?.Replace("作者：", "")?.Replace("&nbsp;", "") ?? "";
                searchObject.Intro = data?.SelectSingleNode(".//p[@class='works-intro-short ui-text-gray9']")?.InnerText?.Replace("&nbsp;", "") ?? "";
            }
            return searchObject;
        }
    }
}
