/*
 * Looks up subtitles through a JSON API that needs a configured token. SearchSubtitle calls the
 * search endpoint and maps each returned entry to a Subtitle keyed by its numeric id; GetSubtitle
 * then passes that id to the detail endpoint to get the download URL and file extension. Both
 * requests check the token first and put it in the query string. A nonzero status in either
 * response is raised as an exception that carries the status and the server's result text.
 */
using ScraperLib.Model.Enums;
using ScraperLib.Model.General.Object;
using ScraperLib.Model.Interface;
using ScraperLib.Tools;

namespace ScraperLib.Scrapers.Assrt
{
    internal class AssrtScraper : ScraperAbstract
    {
        public override ScraperServerProvider ScraperServerProvider => ScraperServerProvider.Assrt;

        private const string APIADDRESS = "https://api.assrt.net";
        /// <summary>
        /// 搜索字幕
        /// </summary>
        private const string APISEARCH = "/v1/sub/search?";
        /// <summary>
        /// 获取字幕详情
        /// </summary>
        private const string APIGET = "/v1/sub/detail?";

        public AssrtScraper(RestHttpClient.MyHttpClient httpClient) : base(httpClient)
        {

        }

        /// <summary>
        /// 搜索字幕
        /// </summary>
        /// <param name="keyt"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentException"></exception>
        /// <exception cref="Exception"></exception>
        private Model.SearchObject Search(string keyt, int pageIndex = 0, int limit = 15)
        {
            // Keywords shorter than two characters are rejected before any request is made.
            if (keyt?.Length < 2)
            {
                throw new ArgumentException("关键词不得少于2个字符");
            }
            ValidateToken();
            // pos and cnt select the result window; SearchSubtitle uses the defaults, so "ab"
            // requests pos=0 and cnt=15.
            var url = $"{APIADDRESS}{APISEARCH}token={Configuration.Assrt_ApiKey}&q={Uri.EscapeDataString(keyt)}&pos={pageIndex}&cnt={limit}";
            return GetHttpClient(true).GetJson<Model.SearchObject>(url) ?? throw new Exception("未找到相关数据");
        }

        private Model.GetObject Get(string id)
        {
            ValidateToken();
            var url = $"{APIADDRESS}{APIGET}token={Configuration.Assrt_ApiKey}&id={id}";
            // Unlike Search, this method hands a null response back to the caller, which checks
            // for it.
            return GetHttpClient(true).GetJson<Model.GetObject>(url);
        }

        public override List<Subtitle> SearchSubtitle(string keyt)
        {
            var list = new List<Subtitle>();
            var data = Search(keyt);
            if (data == null)
            {
                throw new Exception("获取数据失败");
            }
            // An empty subs array is treated as a failure as well.
            if (data.status != 0 || data.sub?.subs?.Length <= 0)
            {
                throw new Exception($"获取数据失败\n{data.status}\n{data.sub.result}");
            }

            foreach (var item in data.sub.subs)
            {
                // The native name is used when it is set, and the video name when it is null or
                // empty; the numeric id is stored as text for the later detail request.
                list.Add(new Subtitle()
                {
                    Title = string.IsNullOrEmpty(item.native_name) ? item.videoname : item.native_name,
                    Language = item.lang?.desc ?? "未知",
                    OriginalId = item.id.ToString(),
                    Extension = item.subtype,
                    DateTime = item.upload_time
                });
            }


            return list;
        }

        public override Subtitle GetSubtitle(Subtitle searchSeriesObject)
        {
            var data = Get(searchSeriesObject.OriginalId);
            if (data == null)
            {
                throw new Exception("获取数据失败");
            }
            if (data.status != 0)
            {
                throw new Exception($"获取数据失败\n{data.status}\n{data.sub.result}");
            }

            // Only the first detail entry is used. With no entries the URL is empty, and a
            // filename such as "x.srt" gives the extension "SRT".
            searchSeriesObject.DownloadUrl = data?.sub?.subs?.FirstOrDefault()?.url ?? "";
            searchSeriesObject.Extension = Path.GetExtension(data?.sub?.subs?.FirstOrDefault()?.filename ?? "")?.Replace(".", "")?.ToUpper() ?? "未知";

            return searchSeriesObject;
        }

        /// <summary>
        /// Precondition for both requests: a blank token throws before any URL is built.
        /// </summary>
        private void ValidateToken()
        {
            if (string.IsNullOrWhiteSpace(Configuration.Assrt_ApiKey))
            {
                throw new ArgumentException("未设置API Token");
            }
        }

    }
}
