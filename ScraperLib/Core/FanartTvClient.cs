/*
 * Client for the fanart.tv v3 API. Get builds a URL from the endpoint, the escaped id and the API
 * key, downloads JSON through MyHttpClient and maps it onto TvImages or MovieImages. A JSON status
 * of error becomes an exception carrying the service's message.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ScraperLib.Model.FanartTv;
using ScraperLib.RestHttpClient;

namespace ScraperLib
{
    /// <summary>
    /// fanart.tv v3 图集客户端
    /// </summary>
    public class FanartTvClient : IDisposable
    {
        private const string Api = "https://webservice.fanart.tv/v3/";
        private readonly string _apiKey;
        private readonly MyHttpClient _httpClient;
        /// <summary>
        /// Dispose only disposes a client created here; a client passed in stays with the caller.
        /// </summary>
        private readonly bool _ownsHttpClient;

        /// <param name="apiKey">fanart.tv 的 API Key；为空时用 <see cref="Configuration.FanartTv_ApiKey"/></param>
        /// <param name="httpClient">为 null 时自建（经 <see cref="Configuration.WebProxy"/>）</param>
        public FanartTvClient(string apiKey, MyHttpClient httpClient = null)
        {
            // The configured key is read once, at construction, so later changes to Configuration
            // don't affect this instance.
            _apiKey = string.IsNullOrWhiteSpace(apiKey) ? Configuration.FanartTv_ApiKey : apiKey;
            _ownsHttpClient = httpClient == null;
            _httpClient = httpClient ?? new MyHttpClient();
        }

        /// <summary>按 TVDB 编号取电视剧图集</summary>
        public TvImages GetTvImages(string tvdbId) => Get<TvImages>("tv/", tvdbId);

        /// <summary>按 TMDB（或 IMDB）编号取电影图集</summary>
        public MovieImages GetMovieImages(string tmdbId) => Get<MovieImages>("movies/", tmdbId);

        private T Get<T>(string path, string id)
        {
            if (string.IsNullOrWhiteSpace(_apiKey))
            {
                throw new InvalidOperationException("未设置 fanart.tv 的 API Key");
            }
            if (string.IsNullOrWhiteSpace(id))
            {
                throw new ArgumentException("编号不能为空", nameof(id));
            }
            _httpClient.SetRequestHeaders(null);
            var json = _httpClient.GetString($"{Api}{path}{Uri.EscapeDataString(id.Trim())}?api_key={Uri.EscapeDataString(_apiKey)}");
            // A body that deserializes to null, such as a literal "null", is treated as nothing
            // found.
            var obj = JsonConvert.DeserializeObject<JObject>(json) ?? throw new Exception("未找到相关图集");
            if (obj.Value<string>("status") == "error")
            {
                // The service's "error message" field becomes the exception text, with a generic
                // fallback when that field is absent.
                throw new Exception(obj.Value<string>("error message") ?? "未找到相关图集");
            }
            return obj.ToObject<T>();
        }

        public void Dispose()
        {
            if (_ownsHttpClient)
            {
                _httpClient.Dispose();
            }
            GC.SuppressFinalize(this);
        }
    }
}
