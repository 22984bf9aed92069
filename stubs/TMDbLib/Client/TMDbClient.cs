// 替身 / stand-in for package TMDbLib (assembly TMDbLib): namespace TMDbLib.Client, written from its callers.
// 调用 TMDb v3 web API（https://api.themoviedb.org/3/...），JSON 由 Newtonsoft.Json 解析。
using System.Net;
using Newtonsoft.Json.Linq;
using TMDbLib.Objects.Collections;
using TMDbLib.Objects.General;
using TMDbLib.Objects.Movies;
using TMDbLib.Objects.People;
using TMDbLib.Objects.Search;
using TMDbLib.Objects.TvShows;
using TMDbLib.Utilities.Serializer;

namespace TMDbLib.Client
{
    /// <summary>TMDb v3 API 客户端</summary>
    public class TMDbClient : IDisposable
    {
        private readonly string _apiKey;
        private readonly string _apiRoot;
        private readonly ITMDbSerializer _serializer;
        private HttpClient _http;

        public TMDbClient(string apiKey, bool useSsl = true, string baseUrl = "api.themoviedb.org",
            ITMDbSerializer serializer = null, IWebProxy proxy = null)
        {
            _apiKey = apiKey;
            _apiRoot = $"{(useSsl ? "https" : "http")}://{(string.IsNullOrWhiteSpace(baseUrl) ? "api.themoviedb.org" : baseUrl.TrimEnd('/'))}/3/";
            _serializer = serializer ?? TMDbJsonSerializer.Instance;
            _http = new HttpClient(new HttpClientHandler { Proxy = proxy });
        }

        /// <summary>请求文字内容的语言，如 zh-CN</summary>
        public string DefaultLanguage { get; set; }

        /// <summary>图片语言，如 zh-CN；取图片时另带英文和无文字的</summary>
        public string DefaultImageLanguage { get; set; }

        public TMDbConfig Config { get; private set; }

        public bool HasConfig => Config != null;

        public void SetConfig(TMDbConfig config)
        {
            if (config?.Images == null)
                throw new ArgumentException("配置不含图片地址", nameof(config));
            Config = config;
        }

        public async Task<TMDbConfig> GetConfigAsync(CancellationToken cancellationToken = default)
        {
            var config = await GetAsync<TMDbConfig>("configuration", null, cancellationToken).ConfigureAwait(false);
            SetConfig(config);
            return config;
        }

        /// <summary>由尺寸与文件路径拼出图片地址；需先有配置</summary>
        public Uri GetImageUrl(string size, string filePath, bool useSsl = false)
        {
            if (!HasConfig)
                throw new InvalidOperationException("请先调用 GetConfigAsync 或 SetConfig");
            var root = useSsl ? Config.Images.SecureBaseUrl : Config.Images.BaseUrl;
            return new Uri(root.TrimEnd('/') + "/" + size + filePath);
        }

        public Task<SearchContainer<SearchMovie>> SearchMovieAsync(string query, int page = 0, bool includeAdult = false,
            int year = 0, string region = null, int primaryReleaseYear = 0, CancellationToken cancellationToken = default)
            => GetAsync<SearchContainer<SearchMovie>>("search/movie", new()
            {
                ["query"] = query, ["page"] = PageText(page), ["include_adult"] = includeAdult ? "true" : "false",
                ["year"] = year > 0 ? year.ToString() : null, ["region"] = region,
                ["primary_release_year"] = primaryReleaseYear > 0 ? primaryReleaseYear.ToString() : null,
                ["language"] = DefaultLanguage,
            }, cancellationToken);

        public Task<SearchContainer<SearchTv>> SearchTvShowAsync(string query, int page = 0, bool includeAdult = false,
            int firstAirDateYear = 0, CancellationToken cancellationToken = default)
            => GetAsync<SearchContainer<SearchTv>>("search/tv", new()
            {
                ["query"] = query, ["page"] = PageText(page), ["include_adult"] = includeAdult ? "true" : "false",
                ["first_air_date_year"] = firstAirDateYear > 0 ? firstAirDateYear.ToString() : null,
                ["language"] = DefaultLanguage,
            }, cancellationToken);

        public Task<SearchContainer<SearchPerson>> SearchPersonAsync(string query, int page = 0, bool includeAdult = false,
            string region = null, CancellationToken cancellationToken = default)
            => GetAsync<SearchContainer<SearchPerson>>("search/person", new()
            {
                ["query"] = query, ["page"] = PageText(page), ["include_adult"] = includeAdult ? "true" : "false",
                ["region"] = region, ["language"] = DefaultLanguage,
            }, cancellationToken);

        public Task<SearchContainer<SearchCollection>> SearchCollectionAsync(string query, int page = 0,
            CancellationToken cancellationToken = default)
            => GetAsync<SearchContainer<SearchCollection>>("search/collection", new()
            {
                ["query"] = query, ["page"] = PageText(page), ["language"] = DefaultLanguage,
            }, cancellationToken);

        /// <summary>
        /// Only the Credits, Images and Releases flags become append_to_response entries here,
        /// because this stub's MovieMethods has no other flags. TMDbLib's MovieMethods has many
        /// more flags, each of which it can append.
        /// </summary>
        public Task<Movie> GetMovieAsync(int movieId, MovieMethods extraMethods = MovieMethods.Undefined,
            CancellationToken cancellationToken = default)
        {
            var append = new List<string>();
            if (extraMethods.HasFlag(MovieMethods.Credits)) append.Add("credits");
            if (extraMethods.HasFlag(MovieMethods.Images)) append.Add("images");
            if (extraMethods.HasFlag(MovieMethods.Releases)) append.Add("releases");
            return GetAsync<Movie>($"movie/{movieId}", DetailQuery(append, DefaultLanguage, DefaultImageLanguage), cancellationToken);
        }

        /// <summary>
        /// Only Credits, Images, ExternalIds and ContentRatings become append_to_response entries.
        /// TMDbLib's TvShowMethods has further flags that have no counterpart in this stub.
        /// </summary>
        public Task<TvShow> GetTvShowAsync(int id, TvShowMethods extraMethods = TvShowMethods.Undefined,
            string language = null, string includeImageLanguage = null, CancellationToken cancellationToken = default)
        {
            var append = new List<string>();
            if (extraMethods.HasFlag(TvShowMethods.Credits)) append.Add("credits");
            if (extraMethods.HasFlag(TvShowMethods.Images)) append.Add("images");
            if (extraMethods.HasFlag(TvShowMethods.ExternalIds)) append.Add("external_ids");
            if (extraMethods.HasFlag(TvShowMethods.ContentRatings)) append.Add("content_ratings");
            return GetAsync<TvShow>($"tv/{id}", DetailQuery(append, language ?? DefaultLanguage,
                includeImageLanguage ?? DefaultImageLanguage), cancellationToken);
        }

        /// <summary>
        /// This stub ignores extraMethods and sends only the language, so nothing is appended to
        /// the person request. TMDbLib instead requests the flagged extras together with the
        /// person.
        /// </summary>
        public Task<Person> GetPersonAsync(int personId, PersonMethods extraMethods = PersonMethods.Undefined,
            CancellationToken cancellationToken = default)
            => GetAsync<Person>($"person/{personId}", new() { ["language"] = DefaultLanguage }, cancellationToken);

        /// <summary>
        /// This stub also ignores extraMethods here and sends only the language. TMDbLib adds the
        /// flagged extras to the collection request through append_to_response.
        /// </summary>
        public Task<Collection> GetCollectionAsync(int collectionId, CollectionMethods extraMethods = CollectionMethods.Undefined,
            CancellationToken cancellationToken = default)
            => GetAsync<Collection>($"collection/{collectionId}", new() { ["language"] = DefaultLanguage }, cancellationToken);

        private static string PageText(int page) => page > 0 ? page.ToString() : null;

        private static Dictionary<string, string> DetailQuery(List<string> append, string language, string imageLanguage)
        {
            var query = new Dictionary<string, string> { ["language"] = language };
            if (append.Count > 0) query["append_to_response"] = string.Join(",", append);
            if (append.Contains("images"))
            {
                // 图片按语言筛选：所设语言、英文与不含文字的
                var iso = string.IsNullOrWhiteSpace(imageLanguage) ? null : imageLanguage.Split('-')[0];
                query["include_image_language"] = string.Join(",", new[] { iso, "en", "null" }.Where(i => i != null).Distinct());
            }
            return query;
        }

        private async Task<T> GetAsync<T>(string path, Dictionary<string, string> query, CancellationToken cancellationToken)
        {
            if (_http == null) throw new ObjectDisposedException(nameof(TMDbClient));
            var parts = new List<string> { "api_key=" + Uri.EscapeDataString(_apiKey ?? "") };
            if (query != null)
                parts.AddRange(query.Where(i => !string.IsNullOrEmpty(i.Value))
                    .Select(i => i.Key + "=" + Uri.EscapeDataString(i.Value)));
            using var response = await _http.GetAsync(_apiRoot + path + "?" + string.Join("&", parts), cancellationToken).ConfigureAwait(false);
            var json = await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
            {
                string message = null;
                try { message = JObject.Parse(json).Value<string>("status_message"); } catch { }
                throw new HttpRequestException($"TMDb: {(int)response.StatusCode} {message ?? response.ReasonPhrase}", null, response.StatusCode);
            }
            return _serializer.DeserializeFromString<T>(json);
        }

        public void Dispose()
        {
            _http?.Dispose();
            _http = null;
            GC.SuppressFinalize(this);
        }
    }
}
