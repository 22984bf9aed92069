/*
 * Scrapes subtitles from an HTML site in two steps: SearchSubtitle loads the search page and turns
 * each result item into a Subtitle whose OriginalId is the item's relative link, and GetSubtitle
 * loads the page at that link to fill in the download URL and extension. Both steps parse the
 * pages with HtmlAgilityPack XPath queries, prefix relative links with the shared base address,
 * and throw an exception instead of returning an empty result.
 */
using HtmlAgilityPack;
using ScraperLib.Model.Enums;
using ScraperLib.Model.General.Object;
using ScraperLib.Model.Interface;
using ScraperLib.Tools;

namespace ScraperLib.Scrapers.A4k
{
    internal class A4kScraper : ScraperAbstract
    {
        public override ScraperServerProvider ScraperServerProvider => ScraperServerProvider.A4k;

        private const string APIADDRESS = "https://www.a4k.net";

        private const string SEARCH = "/search?term=";
        public A4kScraper(RestHttpClient.MyHttpClient httpClient) : base(httpClient)
        {

        }
        /// <summary>
        /// 搜索字幕
        /// <para/>支持搜索的网站,a4k
        /// </summary>
        /// <param name="keyt"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"></exception>
        public override List<Subtitle> SearchSubtitle(string keyt)
        {
            if (string.IsNullOrWhiteSpace(keyt))
            {
                throw new ArgumentNullException("关键词不能为空");
            }
            // Trimming and then escaping keeps spaces and reserved characters inside the term
            // value, so " a&b " is sent as a%26b.
            string url = $"{APIADDRESS}{SEARCH}{Uri.EscapeDataString(keyt.Trim())}";
            var html = GetHttpClient(true).GetHtmlDocument(url);
            if (html == null)
            {
                throw new ArgumentNullException("获取数据失败");
            }
            // The null-conditional chain turns a missing document node or result list into null,
            // which the next check reports the same way as an empty list.
            var list = html.DocumentNode?.SelectSingleNode("//ul[@class='ui relaxed divided list']")
                ?.SelectNodes(".//li[@class='item']");
            if (list == null || list.Count <= 0)
            {
                throw new ArgumentNullException("未找到相关数据");
            }
            List<Subtitle> subtitles = [];
            foreach (var item in list)
            {
                // Missing fields fall back to an empty title or 未知, and the date has its line
                // breaks removed. Each language icon's data-content is joined with slashes, so
                // icons A and B give "A/B", while no icons at all give "未知".
                subtitles.Add(new Subtitle()
                {
                    Title = item.SelectSingleNode(".//div[@class='content']//h3")?.InnerText ?? "",
                    OriginalId = item.SelectSingleNode(".//div[@class='content']//h3//a")?.GetAttributeValue("href", ""),
                    DateTime = item.SelectSingleNode(".//div[@class='created']")?.InnerText?.Replace("\n", "")?.Replace("\r", "") ?? "未知",
                    MediaType = item.SelectSingleNode(".//div[@class='type']//small")?.InnerText ?? "未知",
                    Language = string.Join("/", item.SelectNodes(".//div[@class='language']//i")?.Select(i => i.GetAttributeValue("data-content", "未知"))
                        ?? ["未知"])
                });
            }
            return subtitles;
        }
        /// <summary>
        /// 获取字幕的下载链接等信息
        /// </summary>
        /// <param name="searchSeriesObject"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"></exception>
        public override Subtitle GetSubtitle(Subtitle searchSeriesObject)
        {
            // A search result without a link has a null OriginalId and is rejected here.
            if (searchSeriesObject == null || string.IsNullOrWhiteSpace(searchSeriesObject.OriginalId))
            {
                throw new ArgumentNullException("该条字幕已失效，请尝试其他字幕。");
            }
            // OriginalId is the relative href from the search page, so appending it to the base
            // address gives the absolute detail URL.
            string url = APIADDRESS + searchSeriesObject.OriginalId;
            var html = GetHttpClient(true).GetHtmlDocument(url);
            if (html == null)
            {
                throw new ArgumentNullException("获取数据失败");
            }

            // Takes the href of the first green button link; a missing link or attribute becomes
            // an empty string and is reported as a failure.
            var downloadUrl = html.DocumentNode?.SelectSingleNode("//a[@class='ui green button']")?.GetAttributeValue("href", "") ?? "";
            if (string.IsNullOrWhiteSpace(downloadUrl))
            {
                throw new ArgumentNullException("获取数据失败");
            }
            searchSeriesObject.DownloadUrl = APIADDRESS + downloadUrl;
            // The extension comes from the link's path: "/dl/x.zip" gives ".zip" and then "ZIP",
            // while a link without an extension gives an empty string.
            searchSeriesObject.Extension = Path.GetExtension(downloadUrl)?.Replace(".", "")?.ToUpper() ?? "未知";

            return searchSeriesObject;
        }
    }
}
