/*
 * Queries the 360kan search API by keyword and reads the response either as a title list or as a
 * single person entry, depending on which search is called. Before JSON parsing, the raw text goes
 * through EncodingConvert.Unicode2String, and escaped "\/" sequences are turned back into "/".
 * Each title row becomes a TvShow, which movie searches return as Movie. Search results are
 * already complete, so the Get methods return their argument unchanged.
 */
using ScraperLib.Model.Enums;
using ScraperLib.Model.General.Object;
using ScraperLib.Model.Interface;
using ScraperLib.RestHttpClient;
using ScraperLib.Scrapers.So360.Model;
using ScraperLib.Tools;
using Newtonsoft.Json;
using Movie = ScraperLib.Model.General.Object.Movie;
using So360Movie = ScraperLib.Scrapers.So360.Model.Movie;


namespace ScraperLib.Scrapers.So360
{
    internal class So360Scraper(MyHttpClient httpClient) : ScraperAbstract(httpClient)
    {
        public override ScraperServerProvider ScraperServerProvider => ScraperServerProvider.So360;

        private const string SearchApiUrl = "https://api.so.360kan.com/index";

        public override Movie GetMovie(Movie searchMovie)
        {
            return searchMovie;
        }

        public override Person GetPerson(Person searchPerson)
        {
            return searchPerson;
        }

        public override TvShow GetTvShow(TvShow searchTvShow)
        {
            return searchTvShow;
        }

        public override List<Movie> SearchMovie(string keyt)
        {
            var so360Movies = _SearchMovie(keyt);
            List<Movie> movies = [];
            // Each converted TvShow is stored in the Movie list, so both search kinds produce the
            // same objects.
            foreach (var item in so360Movies)
            {
                movies.Add(ConvertSo360Movie(item));
            }
            return movies;
        }

        public override List<TvShow> SearchTvShow(string keyt)
        {
            var so360Movies = _SearchMovie(keyt);
            List<TvShow> movies = [];
            foreach (var item in so360Movies)
            {
                movies.Add(ConvertSo360Movie(item));
            }
            return movies;
        }

        public override List<Person> SearchPerson(string keyt)
        {
            var aritsts = _SearchPerson(keyt) ?? throw new Exception("未找到相关数据");
            // The API yields at most one artist, so the list has exactly one entry or an exception
            // is thrown.
            return [ConvertSo360Person(aritsts)];
        }

        private TvShow ConvertSo360Movie(So360Movie movie)
        {
            var tvShow = new TvShow()
            {
                Title = movie.titleTxt,
                Year = movie.year,
            };
            // Null arrays become "", and ["a","b"] becomes "a/b".
            tvShow.Genres = movie.tag == null ? "" : string.Join("/", movie.tag);
            tvShow.Countrys = movie.area == null ? "" : string.Join("/", movie.area);
            tvShow.Intro = movie.description;
            // A blank score falls back to coverInfo.score, then to "0" when that is missing. For
            // example, score "" with cover score "8.1" gives "8.1".
            tvShow.Rating = string.IsNullOrWhiteSpace(movie.score) ? movie.coverInfo?.score ?? "0" : movie.score;
            tvShow.Duration = movie.coverInfo?.duration ?? "";
            tvShow.Actors = movie.actList == null ? "" : string.Join("/", movie.actList);
            tvShow.Directors = movie.dirList == null ? "" : string.Join("/", movie.dirList);
            tvShow.PosterUrl = movie.cover;
            return tvShow;
        }

        private Person ConvertSo360Person(Artist person)
        {
            return new Person()
            {
                Name = person.title,
                OhterName = person.alias,
                Country = person.area,
                Constellation = person.xingzuo,
                Intro = person.desc,
                Birthday = person.birth,
                PosterUrl = person.cover,
            };
        }

        /// <summary>
        /// Network, parsing and missing-row failures all end as the same generic not-found
        /// exception, and the original exception is not kept.
        /// </summary>
        private List<So360Movie> _SearchMovie(string keyt)
        {
            try
            {
                var json = GetSearchHttpString(keyt)!;
                var so360Movieobject = JsonConvert.DeserializeObject<SearchMovieobject>(json);
                var rows = so360Movieobject?.data?.longData?.rows?.ToList();
                if (rows == null)
                {
                    throw new Exception("未找到相关数据");
                }
                return rows!;
            }
            catch
            {
                throw new Exception("未找到相关数据");
            }

        }

        private Artist _SearchPerson(string keyt)
        {
            try
            {
                var json = GetSearchHttpString(keyt)!;
                // Reads the same search response as title searches, but only its data.artist
                // branch.
                var artist = JsonConvert.DeserializeObject<SearchPersonObject>(json)?.data?.artist;
                if (artist == null) throw new Exception("未找到相关数据");
                return artist;
            }
            catch
            {
                throw new Exception("未找到相关数据");
            }
        }

        private string GetSearchHttpString(string keyt)
        {
            return EncodingConvert.Unicode2String(GetHttpClient(true).GetString("https://api.so.360kan.com/index?kw=" + Uri.EscapeDataString(keyt))!).Replace("\\/", "/");
        }
    }
}
