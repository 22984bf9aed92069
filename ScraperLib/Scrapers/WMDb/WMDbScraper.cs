/*
 * Looks up films and TV shows on the WMDb web API and maps the JSON replies onto the library's
 * Movie and TvShow objects. Keyword searches go through GetSearchHtmlString and detail lookups
 * through GetHtmlString. Both run each reply through ValidateErr before Newtonsoft.Json
 * deserializes it into SearchMovie or MovieObject. Each result is then flattened into a TvShow by
 * one of the two Convert methods. Detail lookups are keyed by the numeric Douban id carried on the
 * search object.
 */
using Newtonsoft.Json;
using ScraperLib.Model.Enums;
using ScraperLib.Model.General.Object;
using ScraperLib.Model.Interface;
using ScraperLib.RestHttpClient;
using ScraperLib.Scrapers.WMDb.Model;
using ScraperLib.Tools;
using System.Net.Http;
using static ScraperLib.Scrapers.WMDb.Model.SearchMovie;
// ReSharper disable StringLiteralTypo

namespace ScraperLib.Scrapers.WMDb
{
    /// <summary>
    /// Holds no state of its own beyond the base class, so each public call makes a fresh HTTP
    /// request.
    /// </summary>
    class WMDbScraper : ScraperAbstract
    {
        public override ScraperServerProvider ScraperServerProvider => ScraperServerProvider.WMDb;

        /// <summary>
        /// int.Parse throws if DouBanId is null or not a plain integer, so callers must pass a
        /// result that already carries a Douban id; movies and shows share the same lookup and
        /// converter.
        /// </summary>
        public override Movie GetMovie(Movie searchMovie)
            => ConvertWMDBMovie(_GetMovie(int.Parse(searchMovie.DouBanId)));

        public override TvShow GetTvShow(TvShow searchTvShow)
            => ConvertWMDBMovie(_GetMovie(int.Parse(searchTvShow.DouBanId)));

        /// <summary>
        /// Both search methods call the same search endpoint with the same defaults, so a movie
        /// search and a show search on one keyword give the same items.
        /// </summary>
        public override List<Movie> SearchMovie(string keyt)
        {
            List<Movie> res = [];
            foreach (var item in _SearchMovie(keyt))
            {
                res.Add(ConvertWMDBSearchMovie(item));
            }
            return res;
        }

        public override List<TvShow> SearchTvShow(string keyt)
        {
            List<TvShow> res = [];
            foreach (var item in _SearchTvShow(keyt))
            {
                res.Add(ConvertWMDBSearchMovie(item));
            }
            return res;
        }

        /// <summary>
        /// ValidateErr compares these against the lowercased reply, which works only because both
        /// are written in lowercase.
        /// </summary>
        private const string ErrorInfo = "only allow one request in 30s";
        private const string ErrorInfo2 = "too many request";
        private const string SearchUrl = "https://api.wmdb.tv/api/v1/movie/search";
        private const string GetMovieUrlOld = "https://movie.querydata.org/api?id=";

        /*============================内部方法=================================*/
        public WMDbScraper(MyHttpClient httpClient) : base(httpClient)
        {
        }

        /// <summary>
        /// 发送搜索HttpWebRequest的GET请求获取HTML代码(仅搜索用)
        /// </summary>
        /// <param name="keyt">搜索关键字</param>
        /// <returns>HTML代码</returns>
        private string GetSearchHtmlString(string keyt, int limit = 30, int skip = 0, string lang = "Cn", int year = 0)
        {
            // Builds the query in the order q, limit, skip, lang, year; with the defaults and
            // keyword "abc" the URL ends in "?q=abc&limit=30&lang=Cn".
            Dictionary<string, string> dict = new Dictionary<string, string>()
            {
                {"q",keyt}
            };
            //设置可选参数
            if (limit != 0)
                dict.Add("limit", limit.ToString());

            // Zero means "not set", so a skip or year of 0 is left out of the query rather than
            // sent.
            if (skip != 0)
                dict.Add("skip", skip.ToString());

            dict.Add("lang", lang);

            if (year != 0)
                dict.Add("year", year.ToString());

            // FormUrlEncodedContent is used only to percent-encode the pairs into a query string,
            // which is then read back synchronously.
            FormUrlEncodedContent content = new(dict);

            //发送请求
            var ResJson = GetHttpClient(true).GetString(SearchUrl + "?" + content.ReadAsStringAsync().Result);
            //验证是否有错误发生
            ValidateErr(ResJson);
            //返回数据
            return ResJson;
        }

        /// <summary>
        /// 发送详细信息的HttpWebRequest的GET请求获取HTML代码(仅获取详细信息用)
        /// </summary>
        /// <param name="url">请求的Url地址</param>
        /// <returns>HTML代码</returns>
        private string GetHtmlString(string url)
        {
            //发送请求
            var ResJson = GetHttpClient(true).GetString(url);
            //验证是否有错误发生
            ValidateErr(ResJson);
            //返回数据
            return ResJson;
        }

        /// <summary>
        /// 搜索电影
        /// </summary>
        /// <param name="keyt">搜索关键字</param>
        /// <returns>返回SearchMovieResult</returns>
        private List<SearchMovie>? _SearchMovie(string keyt)
        {
            //解析数据并返回搜索结果
            var original = JsonConvert.DeserializeObject<List<SearchMovie>>(GetSearchHtmlString(keyt));
            if (original == null)
                return null;

            return original.ToList();
        }

        private List<SearchMovie>? _SearchTvShow(string keyt)
        {
            //解析数据并返回搜索结果
            var original = JsonConvert.DeserializeObject<List<SearchMovie>>(GetSearchHtmlString(keyt));
            if (original == null)
                return null;

            return original.ToList();
        }

        /// <summary>
        /// 验证是否有错误发生
        /// </summary>
        /// <param name="htmlStr">HTML代码</param>
        private void ValidateErr(string htmlStr)
        {
            // The blank check runs first, so ToLower is never called on a null reply.
            if (string.IsNullOrWhiteSpace(htmlStr))
                throw new Exception("未找到相关数据！");

            //判断所返回的数据是否符合要求
            //没符合则抛出异常
            if (htmlStr.ToLower().Contains(ErrorInfo) || htmlStr.ToLower().Contains(ErrorInfo2))
                throw new Exception("请求太频繁，请稍后再试！");
        }


        /// <summary>
        /// 获取作品信息
        /// </summary>
        /// <param name="doubanid"></param>
        /// <returns></returns>
        internal MovieObject? _GetMovie(int doubanid)
            => JsonConvert.DeserializeObject<MovieObject>(GetHtmlString(GetMovieUrlOld + doubanid.ToString()));

        /// <summary>
        /// Every language-specific field is taken from the first entry of data, and each falls back
        /// to "" when data or that entry is missing.
        /// </summary>
        private TvShow ConvertWMDBSearchMovie(SearchMovie searchMovie)
        {
            // When originalName and alias are both null, OhterTitle becomes "/". Rating uses the
            // Douban score and falls back to the IMDb score only when the Douban one is blank. A
            // duration of 5400 seconds gives "90 分钟", and 5430 gives "90.5 分钟".
            TvShow res = new()
            {
                OriginalId = searchMovie.id,
                Title = searchMovie.data?.FirstOrDefault()?.name ?? "",
                OhterTitle = searchMovie.originalName + "/" + searchMovie.alias,
                Year = searchMovie.year,
                Genres = searchMovie.data?.FirstOrDefault()?.genre ?? "",
                Languages = searchMovie.data?.FirstOrDefault()?.language?.Replace(",", "/") ?? "",
                Countrys = searchMovie.data?.FirstOrDefault()?.country ?? "",
                Intro = searchMovie.data?.FirstOrDefault()?.description ?? "",
                Rating = string.IsNullOrWhiteSpace(searchMovie.doubanRating)
                ? searchMovie.imdbRating
                : searchMovie.doubanRating,
                Duration = $"{TimeSpan.FromSeconds(searchMovie.duration).TotalMinutes} 分钟",
                DouBanId = searchMovie.doubanId,
                IMDbId = searchMovie.imdbId,
                PosterUrl = searchMovie.data?.FirstOrDefault()?.poster ?? ""
            };
            return res;
        }

        /// <summary>
        /// Same mapping as the search converter, plus actor, director and writer lists built from
        /// the person arrays.
        /// </summary>
        private TvShow ConvertWMDBMovie(MovieObject movie)
        {
            //拼接人名
            string GetPerson(MovieObject.Person[]? peoples)
            {
                var acotrStr = "";

                // Keeps only people whose first data entry is tagged "Cn" and appends each name
                // with a trailing slash. For two such actors A and B the string is "A/B/" before
                // RemoveEnds. People without a "Cn" first entry are dropped, and a null array
                // yields "".
                peoples?
                    .Where(n => n.data?.FirstOrDefault()?.lang == "Cn")?
                    .ToList()?
                    .ForEach(al => acotrStr = acotrStr + al.data?.FirstOrDefault()?.name + "/");
                return acotrStr.RemoveEnds();
            }


            // Languages turns "English,French" into "English/French". Writers is filled by the
            // same GetPerson call as Actors and Directors.
            TvShow res = new()
            {
                OriginalId = movie.id,
                Title = movie.data?.FirstOrDefault()?.name ?? "",
                OhterTitle = movie.originalName + "/" + movie.alias,
                Year = movie.year,
                Genres = movie.data?.FirstOrDefault()?.genre ?? "",
                Languages = movie.data?.FirstOrDefault()?.language?.Replace(",", "/") ?? "",
                Countrys = movie.data?.FirstOrDefault()?.country ?? "",
                Intro = movie.data?.FirstOrDefault()?.description ?? "",
                Rating = string.IsNullOrWhiteSpace(movie.doubanRating)
                ? movie.imdbRating
                : movie.doubanRating,
                Duration = $"{TimeSpan.FromSeconds(movie.duration).TotalMinutes} 分钟",

                Actors = GetPerson(movie.actor),
                Directors = GetPerson(movie.director),
                Writers = GetPerson(movie.writer),

                DouBanId = movie.doubanId,
                IMDbId = movie.imdbId,

                PosterUrl = movie.data?.FirstOrDefault()?.poster ?? ""
            };
            return res;
        }

    }
}
