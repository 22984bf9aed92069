/*
 * Fetches one title from Maoyan's mobile detail JSON endpoint. The endpoint is queried only by
 * numeric id, so searching takes a Maoyan id instead of free text and returns a one-item list
 * already filled with all fields. For that reason GetMovie and GetTvShow return their argument
 * unchanged, and SearchMovie reuses the TvShow search.
 */
using ScraperLib.Model.Enums;
using ScraperLib.Model.General.Object;
using ScraperLib.Model.Interface;
using ScraperLib.RestHttpClient;
using ScraperLib.Scrapers.MaoYan.Model;


namespace ScraperLib.Scrapers.MaoYan
{
    internal class MaoYanScraper(MyHttpClient httpClient) : ScraperAbstract(httpClient)
    {
        public override ScraperServerProvider ScraperServerProvider => ScraperServerProvider.MaoYan;

        /// <summary>
        /// The numeric id is appended directly, so id 123 requests "...movieId=123".
        /// </summary>
        private const string MovieDetailsUrl = "https://m.maoyan.com/ajax/detailmovie?movieId=";


        public override Movie GetMovie(Movie searchMovie)
        {
            return searchMovie;
        }

        public override TvShow GetTvShow(TvShow searchTvShow)
        {
            return searchTvShow;
        }

        public override List<Movie> SearchMovie(string keyt)
        {
            return [.. SearchTvShow(keyt)];
        }

        public override List<TvShow> SearchTvShow(string keyt)
        {
            // The keyword is trimmed and must parse as an int, so " 42 " works. Any other text
            // skips the request and throws.
            if (int.TryParse(keyt.Trim(), out int maoyanId))
            {
                var maoYanMovie = _GetMaoYanMovie(maoyanId) ?? throw new Exception("未找到相关信息");
                List<TvShow> tvshows = [new TvShow()
                {
                    Title = maoYanMovie.detailMovie?.nm ?? "",
                    Genres = maoYanMovie.detailMovie?.cat?.Replace(",", "/"),
                    Directors = maoYanMovie.detailMovie?.dir?.Replace(",", "/"),
                    Languages = maoYanMovie.detailMovie?.oriLang?.Replace(",", "/"),
                    Countrys = maoYanMovie.detailMovie?.src?.Replace(",", "/"),
                    Actors = maoYanMovie.detailMovie?.star?.Replace(",", "/"),
                    Rating = maoYanMovie.detailMovie?.sc.ToString(),
                    Intro = maoYanMovie.detailMovie?.dra??"",
                    PosterUrl = maoYanMovie.detailMovie!.img?.Replace("2500x2500%3E", "500x500"),
                    BackgroundImageUrl = maoYanMovie.detailMovie?.videoImg??"",
                    Year = maoYanMovie.detailMovie.frt.Length >= 4 ? maoYanMovie.detailMovie.frt[..4] : maoYanMovie.detailMovie.frt
                }];
                return tvshows;
            }
            throw new Exception("仅支持查询猫眼ID");
        }

        /// <summary>
        /// Returns whatever GetJson yields for the detail URL, and the caller treats null as not
        /// found.
        /// </summary>
        private MaoYanMovie? _GetMaoYanMovie(int maoyanId)
        {
            var movie = GetHttpClient(true).GetJson<MaoYanMovie>(MovieDetailsUrl + maoyanId);
            return movie;
        }
    }
}
