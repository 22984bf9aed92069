/*
 * Searches Bilibili for videos, shows, films and comics by keyword and maps the JSON replies onto
 * the library's TvShow, Movie and Comic models. Movie and TV searches share one web search call
 * whose result groups are flattened into a single list, and their detail lookups return the search
 * object unchanged. Comic search posts a form to the manga endpoint and keeps the comic id, which
 * GetComic then posts back to fill in detail fields on the same object. Every request blocks on
 * the HTTP call until it completes.
 */
using HtmlAgilityPack;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ScraperLib.Dict;
using ScraperLib.Model.General.Object;
using ScraperLib.Model.Interface;
using ScraperLib.RestHttpClient;
using ScraperLib.Tools;
using ScraperLib.Tools.Extension;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web;

namespace ScraperLib.Scrapers.Bilibili
{
    public class BilibiliScraper : ScraperAbstract
    {
        public BilibiliScraper(MyHttpClient httpClient) : base(httpClient)
        {
        }

        public override Model.Enums.ScraperServerProvider ScraperServerProvider => Model.Enums.ScraperServerProvider.Bilibili;

        /// <summary>
        /// Requests only the first page of results, and throws when the reply has no "data" object.
        /// Each entry of "result" is a group tagged by "result_type"; only media and video groups
        /// are kept, and their items are flattened into one list in reply order.
        /// </summary>
        private List<Model.General.Object.TvShow> Search(string keyt)
        {
            string url = $"https://api.bilibili.com/x/web-interface/search/all/v2?page=1&keyword={HttpUtility.UrlEncode(keyt)}";
            var respond = GetHttpClient(true).GetJson(url);
            var data = respond.Value<JContainer>("data") ?? throw new Exception("未找到相关数据");
            var results = data.Value<JContainer>("result").Values<JContainer>() ?? throw new Exception("未找到相关数据");
            List<Model.General.Object.TvShow> Medias = new List<Model.General.Object.TvShow>();
            foreach (var item in results)
            {
                string typeStr = item.Value<string>("result_type");
                var lists = typeStr switch
                {
                    "media_bangumi" or "media_ft" => item.Value<JContainer>("data")?.Values<JContainer>(),
                    "video" => item.Value<JContainer>("data")?.Values<JContainer>(),
                    _ => null
                };
                // Skips a group whose "data" is missing (null) as well as one that is empty.
                if (lists?.Any() != true) continue;

                foreach (var mediaInfo in lists)
                {
                    // Video items use a different field set from media items, so they get their
                    // own mapping and skip the media mapping below.
                    if (typeStr == "video")
                    {
                        Medias.Add(new Model.General.Object.TvShow()
                        {
                            Title = mediaInfo.Value<string>("title")?.RemoveHtmlTag() ?? "",
                            Writers = mediaInfo.Value<string>("author") ?? "",
                            PosterUrl = "https:" + mediaInfo.Value<string>("pic"),
                            Genres = mediaInfo.Value<string>("tag") ?? "",
                            Url = mediaInfo.Value<string>("arcurl") ?? "",
                            Intro = mediaInfo.Value<string>("description") ?? ""
                        });
                        continue;
                    }
                    Medias.Add(new Model.General.Object.TvShow()
                    {
                        Title = mediaInfo.Value<string>("title")?.RemoveHtmlTag() ?? "",
                        OhterTitle = mediaInfo.Value<string>("org_title")?.RemoveHtmlTag() ?? "",
                        Actors = mediaInfo.Value<string>("cv")?.ToSplitArrayToString() ?? "",
                        Writers = mediaInfo.Value<string>("staff")?.ToSplitArrayToString() ?? "",
                        PosterUrl = mediaInfo.Value<string>("cover") ?? "",
                        Countrys = mediaInfo.Value<string>("areas") ?? "",
                        Genres = mediaInfo.Value<string>("styles") ?? "",
                        Intro = mediaInfo.Value<string>("desc") ?? "",
                        Url = mediaInfo.Value<string>("url") ?? "",
                        Rating = mediaInfo.Value<JToken>("media_score")?.Value<string>("score") ?? ""
                    });
                }
            }
            return Medias;
        }

        /// <summary>
        /// Reuses the TV search and casts each item to Movie; ToList runs the cast on every item at
        /// once, so it only succeeds if each TvShow instance is a Movie.
        /// </summary>
        public override List<Movie> SearchMovie(string keyt)
        {
            return Search(keyt).Cast<Movie>().ToList();
        }

        public override List<TvShow> SearchTvShow(string keyt)
        {
            return Search(keyt);
        }

        /// <summary>
        /// The search results already carry every field this scraper maps, so no second request is
        /// made.
        /// </summary>
        public override Movie GetMovie(Movie searchObject)
        {
            return searchObject;
        }

        public override TvShow GetTvShow(TvShow searchObject)
        {
            return searchObject;
        }

        public override List<Comic> SearchComic(string keyt)
        {
            // Asks for page 1 with a page size of 9, so one call covers at most that first page.
            string url = $"https://manga.bilibili.com/twirp/comic.v1.Comic/Search?device=pc&platform=web";
            var reqBody = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("key_word", keyt),
                new KeyValuePair<string, string>("page_num", "1"),
                new KeyValuePair<string, string>("page_size", "9")
            });
            // Blocks on .Result for both the POST and the body read, so the calling thread waits
            // for the whole round trip.
            var response = GetHttpClient(true).PostAsync(url, reqBody).Result.Content.ReadAsStringAsync().Result;
            var respond = JsonConvert.DeserializeObject<JContainer>(response);
            ValidateExcetion.ValidateNull(respond, "未找到相关数据");
            var results = respond.Value<JContainer>("data")?.Value<JContainer>("list")?.Values<JContainer>();
            ValidateExcetion.ValidateNull(results, "未找到相关数据");
            var comics = new List<Comic>();
            foreach (var item in results)
            {
                comics.Add(new Comic()
                {
                    OriginalId = item.Value<string>("id"),
                    Title = item.Value<string>("title")?.RemoveHtmlTag() ?? "",
                    OhterTitle = item.Value<string>("org_title")?.RemoveHtmlTag() ?? "",
                    PosterUrl = item.Value<string>("vertical_cover") ?? "",
                    Genre = item.Value<JContainer>("styles")?.Values<string>()?.ToStringJoin("/")?.RemoveHtmlTag() ?? "",
                    Author = item.Value<JContainer>("author_name")?.Values<string>()?.ToStringJoin("/")?.RemoveHtmlTag() ?? "",
                });
            }
            return comics;
        }

        /// <summary>
        /// Expects OriginalId set by SearchComic. Any failure during the request or parsing is
        /// swallowed and the object is returned as it stands. Fields assigned before the failure
        /// keep their new values.
        /// </summary>
        public override Comic GetComic(Comic searchObject)
        {
            var url = $"https://manga.bilibili.com/twirp/comic.v1.Comic/ComicDetail?device=pc&platform=web";
            var reqBody = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("comic_id", searchObject.OriginalId)
            });
            try
            {
                var response = GetHttpClient(true).PostAsync(url, reqBody).Result.Content.ReadAsStringAsync().Result;
                var respond = JsonConvert.DeserializeObject<JContainer>(response);
                var results = respond.Value<JContainer>("data")?.Value<JContainer>();
                if (results is not null)
                {
                    // These assignments overwrite the values from the search, and a field missing
                    // in the detail reply becomes an empty string.
                    searchObject.PosterUrl = results.Value<string>("vertical_cover") ?? "";
                    searchObject.Intro = results.Value<string>("evaluate")?.RemoveHtmlTag() ?? "";
                    // The release time is stored as the raw string from the reply, not parsed.
                    searchObject.Year = results.Value<string>("release_time") ?? "";
                    searchObject.Genre = results.Value<JContainer>("styles")?.Values<string>()?.ToStringJoin("/")?.RemoveHtmlTag() ?? "";
                    searchObject.Author = results.Value<JContainer>("author_name")?.Values<string>()?.ToStringJoin("/")?.RemoveHtmlTag() ?? "";
                }
            }
            catch { }
            return searchObject;
        }
    }
}
