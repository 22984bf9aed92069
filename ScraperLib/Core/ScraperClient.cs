/*
 * A front for several scrapers of one media type. The constructor asks ScraperProviderDict for the
 * providers of that type, builds each with the same MyHttpClient and selects the first. Every
 * Search and Get method forwards to the selected scraper, and the Get methods reject a null item
 * first. Setting ScraperServerProvider changes the selection with fallbacks. Dispose disposes
 * every scraper and then the HTTP client if it was created here.
 */
using ScraperLib.Dict;
using ScraperLib.Model.Enums;
using ScraperLib.Model.General.Object;
using ScraperLib.Model.Interface;
using ScraperLib.RestHttpClient;

namespace ScraperLib
{
    /// <summary>
    /// 刮削入口：按媒体类型列出可用的刮削器，选定其一后把 Search*/Get* 交给它；所有刮削器共用一个 HTTP 客户端
    /// </summary>
    public class ScraperClient : IDisposable
    {
        private readonly List<ScraperAbstract> _scrapers;
        private readonly bool _ownsHttpClient;
        private ScraperAbstract _current;

        /// <param name="mediaType">要刮削的媒体类型</param>
        /// <param name="httpClient">共用的 HTTP 客户端；为 null 时自建（经 <see cref="Configuration.WebProxy"/>）</param>
        public ScraperClient(ScraperMediaType mediaType, MyHttpClient httpClient = null)
        {
            ScraperMediaType = mediaType;
            _ownsHttpClient = httpClient == null;
            // The client is assigned before the scrapers are built, because each scraper receives
            // it.
            HttpClient = httpClient ?? new MyHttpClient();
            _scrapers = ScraperProviderDict.For(mediaType).Select(i => i.Create(HttpClient)).ToList();
            // With no scraper there would be nothing to forward calls to, so construction fails
            // here.
            if (_scrapers.Count == 0)
            {
                throw new NotSupportedException($"没有支持 {mediaType} 的刮削器");
            }
            _current = _scrapers[0];
        }

        public ScraperMediaType ScraperMediaType { get; }

        /// <summary>共用的 HTTP 客户端，可经其 CancellationTokenSource 取消进行中的请求</summary>
        public MyHttpClient HttpClient { get; }

        /// <summary>支持此媒体类型的刮削器</summary>
        public IEnumerable<ScraperAbstract> ScraperCollection => _scrapers;

        /// <summary>
        /// 选用的服务提供者。所选者不支持此媒体类型（如豆瓣）时改用 TMDB，TMDB 也不支持时用列表中的第一个；读出的是实际选用的
        /// </summary>
        public ScraperServerProvider ScraperServerProvider
        {
            get => _current.ScraperServerProvider;
            // Fallback order is an exact provider match, then TMDb, then the first scraper. E.g.
            // requesting a provider missing from the list while TMDb is present selects TMDb, and
            // the getter then reports TMDb rather than the requested value.
            set => _current = _scrapers.FirstOrDefault(i => i.ScraperServerProvider == value)
                              ?? _scrapers.FirstOrDefault(i => i.ScraperServerProvider == ScraperServerProvider.TMDb)
                              ?? _scrapers[0];
        }

        /// <summary>
        /// Search keywords are passed through unchecked; only the Get methods validate their
        /// argument.
        /// </summary>
        public List<Movie> SearchMovie(string keyt) => _current.SearchMovie(keyt);
        public Movie GetMovie(Movie searchObject) => _current.GetMovie(NotNull(searchObject));

        public List<TvShow> SearchTvShow(string keyt) => _current.SearchTvShow(keyt);
        public TvShow GetTvShow(TvShow searchObject) => _current.GetTvShow(NotNull(searchObject));

        public List<Person> SearchPerson(string keyt) => _current.SearchPerson(keyt);
        public Person GetPerson(Person searchObject) => _current.GetPerson(NotNull(searchObject));

        public List<Series> SearchSeries(string keyt) => _current.SearchSeries(keyt);
        public Series GetSeries(Series searchObject) => _current.GetSeries(NotNull(searchObject));

        public List<Music> SearchMusic(string keyt) => _current.SearchMusic(keyt);
        public Music GetMusic(Music searchObject) => _current.GetMusic(NotNull(searchObject));

        public List<Album> SearchAlbum(string keyt) => _current.SearchAlbum(keyt);
        public Album GetAlbum(Album searchObject) => _current.GetAlbum(NotNull(searchObject));

        public List<Book> SearchBook(string keyt) => _current.SearchBook(keyt);
        public Book GetBook(Book searchObject) => _current.GetBook(NotNull(searchObject));

        public List<Comic> SearchComic(string keyt) => _current.SearchComic(keyt);
        public Comic GetComic(Comic searchObject) => _current.GetComic(NotNull(searchObject));

        public List<Subtitle> SearchSubtitle(string keyt) => _current.SearchSubtitle(keyt);
        public Subtitle GetSubtitle(Subtitle searchObject) => _current.GetSubtitle(NotNull(searchObject));

        /// <summary>
        /// Throws ArgumentNullException naming searchObject before the selected scraper is called.
        /// </summary>
        private static T NotNull<T>(T searchObject) where T : class
            => searchObject ?? throw new ArgumentNullException(nameof(searchObject), "未选择要获取详情的条目");

        public void Dispose()
        {
            // Scrapers are disposed before the shared client they were built with.
            foreach (var scraper in _scrapers)
            {
                scraper.Dispose();
            }
            if (_ownsHttpClient)
            {
                HttpClient.Dispose();
            }
            GC.SuppressFinalize(this);
        }
    }
}
