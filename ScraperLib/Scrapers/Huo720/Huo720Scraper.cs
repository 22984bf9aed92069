/*
 * Scrapes huo720.com HTML pages for films and series. A search fetches the results page for the
 * escaped keyword, picks each result card in the main column and maps it to a TvShow whose
 * OriginalId holds the card's relative link. GetMovie and GetTvShow both pass that link to
 * ParseMovie, which appends it to the host and reads the detail page into one TvShow. That TvShow
 * carries titles, poster, genres, intro, background image, credits, rating, Douban and IMDb ids,
 * then year, country, language and extra alias taken from rows by position. Movie searches reuse
 * the TvShow results unchanged.
 */
using ScraperLib.Model.Enums;
using ScraperLib.Model.General.Object;
using ScraperLib.Model.Interface;
using ScraperLib.RestHttpClient;
using ScraperLib.Tools.Extension;
using HtmlAgilityPack;
using System.Text.RegularExpressions;

namespace ScraperLib.Scrapers.Huo720
{
    internal class Huo720Scraper(MyHttpClient httpClient) : ScraperAbstract(httpClient)
    {
        public override ScraperServerProvider ScraperServerProvider => ScraperServerProvider.Huo720;
        /// <summary>
        /// Prefix for the relative detail links kept in OriginalId; it has no trailing slash, and
        /// no separator is added when the two are joined.
        /// </summary>
        private readonly string hosturl = "https://huo720.com";

        private readonly string searchUrl = "https://huo720.com/search/";

        public override List<TvShow> SearchTvShow(string keyt)
        {
            // The keyword is percent-encoded before it is appended, so "a b" becomes "a%20b".
            var document = GetHttpClient(true).GetHtmlDocument(searchUrl + Uri.EscapeDataString(keyt));
            if (document == null)
            {
                throw new Exception("加载文档失败");
            }

            // If the column is missing, the null-conditional makes items null, and
            // HtmlAgilityPack's SelectNodes also returns null when nothing matches. A search with
            // no hits therefore throws here instead of returning an empty list.
            var items = document.DocumentNode?.SelectSingleNode("//div[@class='col-lg-8']")?
                                    .SelectNodes(".//div[@class='mb-4 bg-white rounded-3 shadow-sm border']");
            if (items == null)
            {
                throw new Exception("未找到相关数据");
            }
            else
            {
                List<TvShow> searchTvShows = [];
                foreach (var item in items)
                {
                    searchTvShows.Add(ConvertSearch(item));
                }
                return searchTvShows;
            }
        }

        /// <summary>
        /// Title and OriginalId come from the same link node. A missing link yields an empty Title
        /// but a null OriginalId, which ParseMovie later rejects.
        /// </summary>
        private TvShow ConvertSearch(HtmlNode htmlNode)
        {
            return new TvShow
            {
                PosterUrl = htmlNode.SelectSingleNode(".//img[@class='h-100 rounded-start']")?.GetAttributeValue("src", ""),
                Title = htmlNode.SelectSingleNode(".//a[@class='f16 link-dark']")?.InnerText ?? "",
                OhterTitle = htmlNode.SelectSingleNode(".//div[@class='f14 text-secondary fw-light']")?.InnerText ?? "",
                OriginalId = htmlNode.SelectSingleNode(".//a[@class='f16 link-dark']")?.GetAttributeValue("href", "")
            };
        }

        public override List<Movie> SearchMovie(string keyt)
        {
            // Each TvShow from the search is stored as a Movie, so both search kinds make the same
            // request and parse it the same way.
            return [.. SearchTvShow(keyt)];
        }

        public override Movie GetMovie(Movie searchMovie)
        {
            return ParseMovie(searchMovie.OriginalId);
        }

        public override TvShow GetTvShow(TvShow searchTvShowObject)
        {
            return ParseMovie(searchTvShowObject.OriginalId);
        }



        /// <summary>
        /// Serves both GetMovie and GetTvShow. A blank id throws before any request, and a
        /// non-blank one is appended to hosturl as is.
        /// </summary>
        private TvShow ParseMovie(string? originalId)
        {
            if (string.IsNullOrWhiteSpace(originalId))
            {
                throw new Exception("无法获取数据ID");
            }

            var document = GetHttpClient(true).GetHtmlDocument(hosturl + originalId) ?? throw new Exception("无法获取相关数据");
    
            // Every lookup below reads from this block, so the detail page is expected to contain
            // it.
            var infoDoc = document.DocumentNode.SelectSingleNode("//div[@class='row py-3']");

            TvShow tvShow = new()
            {
                Title = infoDoc.SelectSingleNode(".//h1")?.InnerText ?? "",
                OhterTitle = infoDoc.SelectSingleNode(".//h2")?.InnerText ?? "",
                PosterUrl = infoDoc.SelectSingleNode(".//img[@class='w-100']").GetAttributeValue("src", ""),
                Genres = string.Join("/", infoDoc.SelectNodes(".//span[@class='ms-3 py-1 px-2 rounded-pill border']")?.Select(i => i.InnerText)?.ToArray() ?? ["未知"]),
                Intro = infoDoc.SelectSingleNode(".//div[@class='pt-lg-2']")?.InnerText ?? infoDoc.SelectSingleNode(".//div[@class='pt-2 plotfull d-none']")?.InnerText ?? ""
            };

            // The leading "//" makes this search the whole document from the root rather than only
            // infoDoc, taking the first matching div.
            var style = infoDoc.SelectSingleNode("//div[@class='mb-3']")?.GetAttributeValue("style", "") ?? "";
            if (!style.IsNothing())
            {
                var pattern = @"\((http.*)\)";
                var match = Regex.Match(style, pattern);
                if (match.Success)
                {
                    tvShow.BackgroundImageUrl = match.Groups[1].Value;
                }
            }

            // Each credit line is classified by the first keyword found (director, then starring,
            // then writer), and its label with the full-width colon is stripped. For example,
            // "导演：X" becomes "X".
            var items = infoDoc.SelectNodes(".//div[@class='view-text']");
            if (items != null)
            {
                foreach (var item in items)
                {
                    if (item?.InnerText != null)
                    {
                        var text = item.InnerText;
                        if (text.Contains("导演"))
                        {
                            tvShow.Directors = item.InnerText.Replace("导演：", "");
                        }
                        else if (text.Contains("主演"))
                        {
                            tvShow.Actors = item.InnerText.Replace("主演：", "");
                        }
                        else if (text.Contains("编剧"))
                        {
                            tvShow.Writers = item.InnerText.Replace("编剧：", "");
                        }
                    }
                }
            }


            //评分
            var rateItems = infoDoc.SelectNodes(".//div[@class='row f12']//div[@class='col-3 col-lg-6 pt-lg-4 pt-2 text-center']");
            if (rateItems != null)
            {
                // Only the first two entries are used: entry 0 gives the Douban rating and id, and
                // entry 1 gives the fallback rating and the IMDb id.
                for (int i = 0; i < rateItems.Count; i++)
                {
                    if (i == 0)
                    {
                        var rate = rateItems.FirstOrDefault()?.SelectSingleNode(".//a[@class='link-light']")?.InnerText ?? "";
                        // A blank rating or the "暂无" placeholder is stored as an empty string, so
                        // the next entry can supply one.
                        tvShow.Rating = string.IsNullOrWhiteSpace(rate) || rate == "暂无" ? "" : rate;
                        // Captures the digits of a Douban subject link, for example
                        // ".../subject/1234/" gives "1234".
                        var regex = Regex.Match(rateItems.FirstOrDefault()?.SelectSingleNode(".//a[@class='link-light']")?.GetAttributeValue("href", "") ?? "", "https://movie.douban.com/subject/([\\d]+)");
                        if (regex.Success)
                        {
                            tvShow.DouBanId = regex.Groups[1].ToString();
                        }
                    }
                    if (i == 1)
                    {
                        // LastOrDefault is the second entry only when there are exactly two. The
                        // whole entry text replaces the rating only when the Douban step left it
                        // empty.
                        tvShow.Rating = string.IsNullOrWhiteSpace(tvShow.Rating) ? rateItems.LastOrDefault()?.InnerText ?? "" : tvShow.Rating;
                        // Captures the "tt"-prefixed IMDb id, for example ".../title/tt0111161"
                        // gives "tt0111161".
                        var regex = Regex.Match(rateItems.LastOrDefault()?.SelectSingleNode(".//a[@class='link-light']")?.GetAttributeValue("href", "") ?? "", "https://www.imdb.com/title/(tt[\\d]+)");
                        if (regex.Success)
                        {
                            tvShow.IMDbId = regex.Groups[1].ToString();
                        }
                    }
                }
            }

            // These rows are read from the whole document and identified only by position. Index 1
            // and any index above 4 are skipped.
            var rows = document.DocumentNode.SelectNodes("//div[@class='p-3 pt-4']/div[@class='pt-1']");

            if (rows != null)
            {
                var count = rows.Count;
                for (int i = 0; i < count; i++)
                {
                    switch (i)
                    {
                        case 0:
                            // Keeps the first four characters as the year, so "2019-05-01" becomes
                            // "2019". Shorter text gives "".
                            tvShow.Year = (rows[i].InnerText?.Length??0) >= 4 ? rows[i].InnerText[..4]:"";
                            break;
                        case 2:
                            // Spaces become slashes, so "A B" becomes "A/B".
                            tvShow.Countrys = rows[i].InnerText?.Replace(" ","/")??"";
                            break;
                        case 3:
                            tvShow.Languages = rows[i].InnerText?.Replace(" ", "/") ?? "";
                            break;
                        case 4:
                            // Appends with a leading "/", so an empty OhterTitle ends up starting
                            // with "/".
                            tvShow.OhterTitle += "/" + rows[i]?.InnerText;
                            break;
                    }   
                }
            }
            return tvShow;
        }
    }
}
