/*
 * Scrapes a film site's HTML with HtmlAgilityPack XPath queries to search titles and people and to
 * fill in their details. One search results page serves both kinds of search: _SearchVideo keeps
 * items whose link contains movies or shows, and _SearchPerson keeps those containing people.
 * Results store the absolute page URL (OriginalId for videos, Url for people), which GetVideo and
 * _GetPerson later fetch and parse. The movie and TV-show entry points share the same code. Every
 * search throws instead of returning an empty list.
 */
using HtmlAgilityPack;
using ScraperLib.Model.General.Object;
using ScraperLib.Model.Interface;
using ScraperLib.RestHttpClient;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ScraperLib.Scrapers.MiNi4k
{
    public class MiNi4kScraper : ScraperAbstract
    {
        public override Model.Enums.ScraperServerProvider ScraperServerProvider => Model.Enums.ScraperServerProvider.MiNi4k;

        public MiNi4kScraper(MyHttpClient httpClient) : base(httpClient)
        {
        }

        private List<TvShow> _SearchVideo(string keyt)
        {
            // XPath class tests compare the whole attribute string, so the container must carry
            // exactly these four class names in this order.
            HtmlNodeCollection? li = GetHttpClient(true).GetHtmlDocument(UrlSearch + Uri.EscapeDataString(keyt)).DocumentNode?.SelectSingleNode("//*[@class='ui divided unstackable items']")?.SelectNodes(".//li[@class='item']");
            if (li == null)
            {
                throw new Exception("未找到相关数据");
            }

            // li is non-null here, so this throws only for a results page with zero items.
            if (li?.Count <= 0)
            {
                throw new Exception("未找到相关数据");
            }

            List<TvShow> videoS = new List<TvShow>();
            foreach (HtmlNode node in li)
            {
                // Items without a thumbnail link, or with a blank href, are skipped.
                string url = node.SelectSingleNode(".//a[@class='ui tiny image']")?.GetAttributeValue("href", "") ?? "";
                if (string.IsNullOrWhiteSpace(url))
                {
                    continue;
                }

                if (!url.Contains("movies") && !url.Contains("shows"))
                {
                    continue;
                }

                // The relative href and img src are prefixed with the site root, so "/movies/1"
                // becomes root + "/movies/1". A missing img leaves only the root as the poster,
                // and a missing h3 gives a fixed placeholder title.
                videoS.Add(new TvShow { OriginalId = Url + url, Title = node.SelectSingleNode(".//h3")?.InnerText ?? "未知", PosterUrl = Url + node.SelectSingleNode(".//img")?.GetAttributeValue("src", "") });
            }

            // Reached when every item was filtered out, for example when the results contain only
            // people.
            if (videoS?.Count <= 0)
            {
                throw new Exception("未找到相关数据");
            }

            return videoS;
        }

        private List<Person> _SearchPerson(string keyt)
        {
            HtmlNodeCollection? li = GetHttpClient(true).GetHtmlDocument(UrlSearch + Uri.EscapeDataString(keyt)).DocumentNode?.SelectSingleNode("//*[@class='ui divided unstackable items']")?.SelectNodes(".//li[@class='item']");
            if (li == null)
            {
                throw new Exception("未找到相关数据");
            }

            if (li?.Count <= 0)
            {
                throw new Exception("未找到相关数据");
            }

            List<Person> persons = new List<Person>();
            foreach (HtmlNode node in li)
            {
                string url = node.SelectSingleNode(".//a[@class='ui tiny image']")?.GetAttributeValue("href", "") ?? "";
                if (string.IsNullOrWhiteSpace(url))
                {
                    continue;
                }

                // Only links to person pages are kept, the opposite filter to _SearchVideo.
                if (!url.Contains("people"))
                {
                    continue;
                }

                persons.Add(new Person { Url = Url + url, Name = node.SelectSingleNode(".//h3")?.InnerText ?? "未知", PosterUrl = Url + node.SelectSingleNode(".//img")?.GetAttributeValue("src", "") });
            }

            if (persons?.Count <= 0)
            {
                throw new Exception("未找到相关数据");
            }

            return persons;
        }

        private TvShow GetVideo(Movie movie)
        {
            // Fetches the absolute page URL stored in OriginalId by _SearchVideo.
            HtmlNode? htmlNode = GetHttpClient(true).GetHtmlDocument(movie.OriginalId)?.DocumentNode;
            if (htmlNode == null)
            {
                throw new Exception("无法获取该影片信息");
            }

            HtmlNode docNode = htmlNode;

            // Each title div in the people list is classified by its text (导演 for directors, 演员
            // for actors), and the name is the text of its first anchor, or null when it has none.
            var peopleList = docNode?.SelectNodes("//ul[@class='people-list']//div[@class='title']");
            var directors = peopleList?
                .Where(i =>
                {
                    if (i == null)
                    {
                        return false;
                    }

                    return i.InnerText?.Contains("导演") == true;
                })
                .Select(i => i?.SelectSingleNode(".//a")?.InnerText)
                .ToArray();

            var actors = peopleList?
                .Where(i =>
                {
                    if (i == null)
                    {
                        return false;
                    }

                    return i.InnerText?.Contains("演员") == true;
                })
                .Select(i => i?.SelectSingleNode(".//a")?.InnerText)
                .ToArray();

            TvShow sd = new TvShow
            {
                Title = docNode.SelectSingleNode("//span[@class='ch-title']")?.InnerText ?? "",
                OhterTitle = docNode.SelectSingleNode("//div[@class='sub header']")?.InnerText ?? "",
            };
            // Cleanups strip decorations around the values; for example, "(2020)" becomes "2020"
            // and "8.1/10" becomes "8.1".
            sd.Duration = docNode.SelectSingleNode("//span[@class='length duration']")?.InnerText?.Replace("|", "") ?? "";
            sd.Year = docNode.SelectSingleNode("//a[@class='node-year']")?.InnerText?.Replace("(", "")?.Replace(")", "") ?? "";
            // Commas become "/" and spaces and line breaks are removed, so "Drama, Crime" becomes
            // "Drama/Crime". The country text keeps its spaces but drops "|".
            sd.Genres = docNode.SelectSingleNode("//span[@class='genre']")?.InnerText?.Replace(",", "/")?.Replace(" ", "")?.Replace("\n", "")?.Replace("\r", "") ?? "";
            sd.Countrys = docNode.SelectSingleNode("//span[@class='country']")?.InnerText?.Replace(",", "/")?.Replace("|", "")?.Replace("\n", "")?.Replace("\r", "") ?? "";
            sd.Intro = docNode.SelectSingleNode("//div[@class='node-summary']")?.InnerText ?? "";
            sd.Rating = docNode.SelectSingleNode("//div[@class='rate-number']")?.InnerText?.Replace("/10", "") ?? "";
            // Each id is the link's href with the known profile prefix removed; a missing link
            // gives an empty string, and an href with another prefix is kept whole.
            sd.DouBanId = docNode.SelectSingleNode("//a[@class='douban']")?.GetAttributeValue("href", "")?.Replace("https://movie.douban.com/subject/", "") ?? "";
            sd.IMDbId = docNode.SelectSingleNode("//a[@class='imdb']")?.GetAttributeValue("href", "")?.Replace("https://www.imdb.com/title/", "") ?? "";
            sd.PosterUrl = Url + docNode.SelectSingleNode("//div[@class='node-image']//img")?.GetAttributeValue("src", "");
            // A single name is used as is and several are joined with "/". A null name becomes an
            // empty segment, and line breaks are removed after joining.
            sd.Actors = actors == null ? "" : (actors.Length <= 1 ? actors.FirstOrDefault() ?? "" : String.Join("/", actors)).Replace("\n", "").Replace("\r", "");
            sd.Directors = directors == null ? "" : (directors.Length <= 1 ? directors.FirstOrDefault() ?? "" : String.Join("/", directors)).Replace("\n", "").Replace("\r", "");
            return sd;
        }

        /// <summary>
        /// Updates and returns the same Person instance. Name and OhterName keep their earlier
        /// values when the elements are absent, while Profession becomes empty.
        /// </summary>
        private Person _GetPerson(Person person)
        {
            HtmlDocument htmlDocument = GetHttpClient(true).GetHtmlDocument(person.Url) ?? throw new Exception("未找到相关数据");

            person.Name = htmlDocument?.DocumentNode?.SelectSingleNode("//*[@class='ch-title']")?.InnerText ?? person.Name;
            person.OhterName = htmlDocument?.DocumentNode?.SelectSingleNode("//*[@class='en-title']")?.InnerText ?? person.OhterName;
            person.Profession = htmlDocument?.DocumentNode?.SelectSingleNode("//*[@class='people-info']")?.InnerText?.Replace("\n", "") ?? "";

            return person;
        }

        /// <summary>
        /// Site root used to make relative links and image paths absolute.
        /// </summary>
        private const string Url = "https://www.mini4k.com";
        private const string UrlSearch = "https://www.mini4k.com/search?term=";

        public override List<Movie> SearchMovie(string keyt)
        {
            // Copies the TvShow results into a new List<Movie>.
            return new List<Movie>(_SearchVideo(keyt));
        }

        public override List<TvShow> SearchTvShow(string keyt)
        {
            return _SearchVideo(keyt);
        }

        public override List<Person> SearchPerson(string keyt)
        {
            return _SearchPerson(keyt);
        }

        public override Movie GetMovie(Movie searchMovie)
        {
            return GetVideo(searchMovie);
        }

        /// <summary>
        /// Shares GetVideo with GetMovie; both read only OriginalId from the argument and build a
        /// new object.
        /// </summary>
        public override TvShow GetTvShow(TvShow searchTvShowObject)
        {
            return GetVideo(searchTvShowObject);
        }

        public override Person GetPerson(Person searchObject)
        {
            return _GetPerson(searchObject);
        }
    }
}
