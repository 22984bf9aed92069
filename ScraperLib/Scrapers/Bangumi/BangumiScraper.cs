/*
 * Searches an anime catalogue's web API by keyword and loads one subject's full record, mapping
 * the JSON into the library's TvShow model. SearchTvShow and SearchMovie both go through
 * GetSearch, which always asks for the anime subject type. GetTvShow and GetMovie both go through
 * GetSubject, looked up by the numeric id that a search result carries. Both fetches pass the body
 * through EncodingConvert.Unicode2String and turn "\/" into "/" before Newtonsoft fills the
 * lower-case DTO classes at the bottom, whose property names follow the JSON keys. Any failure
 * while loading a subject is swallowed, and the object passed in is returned unchanged.
 */
using Newtonsoft.Json;
using ScraperLib.Model.General.Object;
using ScraperLib.Model.Interface;
using ScraperLib.RestHttpClient;
using ScraperLib.Tools;

namespace ScraperLib.Scrapers.Bangumi
{
    public class BangumiScraper : ScraperAbstract
    {
        public BangumiScraper(MyHttpClient httpClient) : base(httpClient)
        {
        }

        public override Model.Enums.ScraperServerProvider ScraperServerProvider => Model.Enums.ScraperServerProvider.Bangumi;

        /// <summary>
        /// Base address from which every request URL in this class is built.
        /// </summary>
        private const string API = "https://api.bgm.tv";

        public override List<Movie> SearchMovie(string keyt)
        {
            // Movie search reuses the anime search, and each TvShow result is cast to Movie, so
            // both searches return the same items.
            return SearchTvShow(keyt).Cast<Movie>().ToList();
        }

        public override List<TvShow> SearchTvShow(string keyt)
        {
            List<TvShow> tvShows = new();
            // The subject type filter is fixed to Type.Anime, which is sent as its integer value
            // in the query string.
            var searchObj = GetSearch(keyt, Type.Anime);
            // A null response object or a null list yields an empty result list rather than an
            // exception.
            foreach (var item in searchObj?.list ?? Array.Empty<List>())
            {
                // The Chinese name becomes Title and the original name becomes OhterTitle. Id
                // keeps the subject id that GetTvShow later passes to GetSubject, and a result
                // without images gets an empty poster URL.
                tvShows.Add(new TvShow() { Title = item.name_cn, OhterTitle = item.name, Id = item.id, PosterUrl = item.images?.large ?? "", Intro = item.summary });
            }
            return tvShows;
        }

        private SearchObj GetSearch(string keyt, Type type)
        {
            // The keyword is escaped as a path segment; for example, "a b" is sent as a%20b.
            var url = $"{API}/search/subject/{Uri.EscapeDataString(keyt)}?type={(int)type}";
            var results = GetHttpClient(true).GetString(url);
            var json = EncodingConvert.Unicode2String(results).Replace("\\/", "/");
            // The ! only silences the nullable warning; SearchTvShow still guards the result with
            // ?.
            return JsonConvert.DeserializeObject<SearchObj>(json)!;
        }

        private Subject GetSubject(int id)
        {
            // responseGroup=large requests the larger response form of the subject.
            var url = $"{API}/subject/{id}?responseGroup=large";
            var results = GetHttpClient(true).GetString(url);
            var json = EncodingConvert.Unicode2String(results).Replace("\\/", "/");

            // A body containing the quoted text "Not Found" is treated as a missing subject before
            // any parsing is attempted.
            if (json.Contains("\"Not Found\""))
            {
                throw new Exception("无法获取相关信息");
            }

            // A null result throws inside the try, is caught, and ends at the final throw, as does
            // any parse error, so callers see the same message in every failure case.
            try
            {
                return JsonConvert.DeserializeObject<Subject>(json) ?? throw new Exception("无法获取相关信息");
            }
            catch
            {
            }
            throw new Exception("无法获取相关信息");
        }

        public override TvShow GetTvShow(TvShow searchObject)
        {
            try
            {
                // Any exception from GetSubject or from the mapping below is caught at the end,
                // and the caller's search object is returned instead.
                Subject subject = GetSubject(searchObject.Id);

                // Rating becomes empty when the rating block is absent. Genres is a fixed label
                // and is not read from the response.
                TvShow tvShow = new()
                {
                    Title = subject.name_cn,
                    OhterTitle = subject.name,
                    PosterUrl = subject.images?.large ?? "",
                    Intro = subject.summary,
                    Rating = subject.rating?.score.ToString() ?? "",
                    Year = subject.air_date,
                    Genres = "动漫/动画"
                };

                // Each character adds its Chinese name followed by all of its actors' names, so
                // characters and actors are interleaved; for example, A (actors x, y) followed by
                // B (no actors) gives "A/x/y/B".
                var actors = new List<string>();
                if (subject.crt?.Any() == true)
                {
                    foreach (var item in subject.crt)
                    {
                        actors.Add(item.name_cn);
                        actors.AddRange(item?.actors?.Select(i => i.name)?.ToList() ?? new List<string>());
                    }
                }
                // With no characters the joined string is empty.
                tvShow.Actors = String.Join("/", actors);

                var directors = new List<string>();
                if (subject.staff?.Any() == true)
                {
                    // Only staff whose jobs array contains the 导演 label are kept; staff with null
                    // jobs fail the == true test and are skipped.
                    directors.AddRange(subject.staff.Where(i => i.jobs?.Contains("导演") == true).Select(i => i.name).ToList());
                }
                tvShow.Directors = String.Join("/", directors);

                return tvShow;
            }
            catch
            {
            }
            return searchObject;
        }

        public override Movie GetMovie(Movie searchObject)
        {
            // Only the Id is copied into a new TvShow, so if loading fails, the fallback returned
            // is that nearly empty TvShow rather than the caller's movie.
            return GetTvShow(new TvShow() { Id = searchObject.Id });
        }

        public override List<Music> SearchMusic(string keyt)
        {
            return base.SearchMusic(keyt);
        }
    }

    /// <summary>
    /// Top-level search response; list holds the matched subjects that SearchTvShow maps.
    /// </summary>
    public class SearchObj
    {
        public int results { get; set; }
        /// <summary>
        /// List here names a class in this namespace rather than the generic collection;
        /// SearchTvShow reads its name, name_cn, id, images and summary.
        /// </summary>
        public List[] list { get; set; }
    }

    /// <summary>
    /// Full subject record from GetSubject. GetTvShow reads the names, summary, rating, air_date,
    /// images, crt and staff; the other members are filled but not used in this file.
    /// </summary>
    public class Subject
    {
        public int id { get; set; }
        public string url { get; set; }
        public int type { get; set; }
        public string name { get; set; }
        public string name_cn { get; set; }
        public string summary { get; set; }
        public Ep[] eps { get; set; }
        public int eps_count { get; set; }
        public string air_date { get; set; }
        public int air_weekday { get; set; }
        public Rating rating { get; set; }
        public int rank { get; set; }
        public Images images { get; set; }
        /// <summary>
        /// Characters of the subject, each with an optional actors array whose names GetTvShow
        /// appends.
        /// </summary>
        public Crt[] crt { get; set; }
        public Staff[] staff { get; set; }
        public Topic[] topic { get; set; }
        public Blog[] blog { get; set; }
    }

    public class Ep
    {
        public int id { get; set; }
        public string url { get; set; }
        public int type { get; set; }
        public int sort { get; set; }
        public string name { get; set; }
        public string name_cn { get; set; }
        public string duration { get; set; }
        public string airdate { get; set; }
        public int comment { get; set; }
        public string desc { get; set; }
        public string status { get; set; }
    }

    public class Crt
    {
        public int id { get; set; }
        public string url { get; set; }
        public string name { get; set; }
        public string name_cn { get; set; }
        public string role_name { get; set; }
        public Images1 images { get; set; }
        public int comment { get; set; }
        public int collects { get; set; }
        public Info info { get; set; }
        public Actor[] actors { get; set; }
    }

    public class Images1
    {
        public string large { get; set; }
        public string medium { get; set; }
        public string small { get; set; }
        public string grid { get; set; }
    }

    public class Info
    {
        public string name_cn { get; set; }
        public Alias alias { get; set; }
        public string gender { get; set; }
        public string birth { get; set; }
        public string height { get; set; }
        public string weight { get; set; }
        /// <summary>
        /// Non-ASCII property names such as this one bind to JSON keys with the same text.
        /// </summary>
        public string 年龄 { get; set; }
        public string source { get; set; }
    }

    public class Alias
    {
        public string zh { get; set; }
        public string en { get; set; }
        public string _0 { get; set; }
        public string _1 { get; set; }
        public string _2 { get; set; }
        public string 出版物译名 { get; set; }
        public string jp { get; set; }
        public string romaji { get; set; }
    }

    public class Actor
    {
        public int id { get; set; }
        public string url { get; set; }
        public string name { get; set; }
        public Images images { get; set; }
    }

    public class Images
    {
        public string large { get; set; }
        public string medium { get; set; }
        public string small { get; set; }
        public string grid { get; set; }
    }

    public class Staff
    {
        public int id { get; set; }
        public string url { get; set; }
        public string name { get; set; }
        public string name_cn { get; set; }
        public string role_name { get; set; }
        public Images images { get; set; }
        public int comment { get; set; }
        public int collects { get; set; }
        public Info1 info { get; set; }
        /// <summary>
        /// Nullable job list that GetTvShow filters on when picking directors.
        /// </summary>
        public string[]? jobs { get; set; }
    }

    public class Info1
    {
        public string name_cn { get; set; }
        public Alias1 alias { get; set; }
        public string gender { get; set; }
        public string birth { get; set; }
        public string website { get; set; }
        public string source { get; set; }
        public string Twitter { get; set; }
        public string 配偶 { get; set; }
    }

    public class Alias1
    {
        public string jp { get; set; }
        public string kana { get; set; }
        public string romaji { get; set; }
        public string zh { get; set; }
        public string _0 { get; set; }
        public string nick { get; set; }
        public string _1 { get; set; }
    }
}
