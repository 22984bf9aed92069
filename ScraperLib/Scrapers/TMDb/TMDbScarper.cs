/*
 * Adapts the TMDbLib client to the scraper's shared models. The search methods return lists of
 * Movie, TvShow, Person and Series, and the Get methods fetch one item with extra details, then
 * map it through the private Convert methods. Every public search or get calls GetTMDBCofnig
 * first. That call makes sure the TMDb configuration is stored in Configuration.TMDbConfig and
 * applied to the client, because every image URL is built from its size lists. Each async TMDbLib
 * call is blocked on with .Result and takes the cancellation token of the owning HTTP client.
 */
using ScraperLib.RestHttpClient;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ScraperLib.Tools.Extension;
using TMDbLib.Client;
using ScraperLib.Model.Interface;
using ScraperLib.Model.Enums;
using TMDbLib.Utilities.Serializer;
using ScraperLib.Model.General.Object;

namespace ScraperLib.Scrapers.TMDb
{
    class TMDbScarper : ScraperAbstract
    {
        /// <summary>
        /// Builds the TMDbLib client with the configured API key, SSL on, the given host, the
        /// default serializer and the configured proxy. Text and image language both use the same
        /// configured default, so search titles, overviews and image selection share one language.
        /// </summary>
        public TMDbScarper(MyHttpClient httpClient) : base(httpClient)
        {
            TMDbClient = new TMDbLib.Client.TMDbClient(Configuration.TMDB_ApiKey ?? "YOUR_TMDB_API_KEY",
                true, "api.themoviedb.org", default, Configuration.WebProxy)
            {
                DefaultImageLanguage = Configuration.TMDB_DefaultLanguage,
                DefaultLanguage = Configuration.TMDB_DefaultLanguage,
            };
        }


        public override ScraperServerProvider ScraperServerProvider => ScraperServerProvider.TMDb;

        private TMDbClient TMDbClient { get; set; }
       
        /// <summary>
        /// Read fresh from the HTTP client's token source on each access, so cancelling that source
        /// also cancels any TMDb request started with this token.
        /// </summary>
        public CancellationToken CancellationToken => GetHttpClient().CancellationTokenSource.Token;

        /// <summary>
        /// Must run before any image URL is built, since the Convert and search methods index into
        /// Configuration.TMDbConfig.Images. A cached configuration is only applied when the client
        /// has none yet. Otherwise it is fetched synchronously, and any fetch error is swallowed.
        /// Those errors surface only as the single exception thrown below when no configuration was
        /// obtained.
        /// </summary>
        private void GetTMDBCofnig()
        {
            if (Configuration.TMDbConfig != null)
            {
                if (!TMDbClient.HasConfig)
                    TMDbClient.SetConfig(Configuration.TMDbConfig);
            }
            else
            {
                try
                {
                    // Blocking on .Result wraps request failures in an AggregateException, which
                    // the empty catch discards.
                    Configuration.TMDbConfig = TMDbClient.GetConfigAsync().Result;
                    TMDbClient.SetConfig(Configuration.TMDbConfig);
                }
                catch { }
                // Reached after either a successful fetch or a swallowed failure; only a
                // still-null configuration is treated as an error.
                if (Configuration.TMDbConfig == null)
                {
                    throw new Exception("获取配置失败，请确认网络是否正常！");
                }

            }
        }
        /// <summary>
        /// The query is trimmed here, unlike in the other search methods. Only the single page
        /// returned by one call is read, and adult titles are excluded.
        /// </summary>
        public override List<Model.General.Object.Movie> SearchMovie(string keyt)
        {
            GetTMDBCofnig();
            keyt = keyt.Trim();
            var searchMovies = TMDbClient.SearchMovieAsync(keyt, 0, false, 0, null, 0, CancellationToken).Result.Results;
            List<Model.General.Object.Movie> scraperMovies = new List<Model.General.Object.Movie>();
            if (searchMovies != null)
            {
                foreach (var item in searchMovies)
                {
                    // Year keeps only the year of the release date, for example a date of
                    // 1999-03-31 gives "1999"; a missing date leaves Year null. The poster uses
                    // the last entry of the configured size list, so with sizes
                    // ["w92","w500","original"] it picks "original".
                    scraperMovies.Add(new Model.General.Object.Movie
                    {
                        Id = item.Id,
                        Title = item.Title,
                        OhterTitle = item.OriginalTitle,
                        Year = item.ReleaseDate?.ToString("yyyy"),
                        Intro = item.Overview,
                        PosterUrl = TMDbClient.GetImageUrl(Configuration.TMDbConfig.Images.PosterSizes.LastOrDefault(), item.PosterPath).AbsoluteUri,
                    });
                }
            }
            return scraperMovies;
        }

        /// <summary>
        /// Same shape as SearchMovie, but maps show names and first-air dates. The query is passed
        /// untrimmed.
        /// </summary>
        public override List<TvShow> SearchTvShow(string keyt)
        {
            GetTMDBCofnig();
            var searchTvShow = TMDbClient.SearchTvShowAsync(keyt, 0, false, 0, CancellationToken).Result.Results;
            var scraperTvShows = new List<TvShow>();
            if (searchTvShow != null)
            {
                foreach (var item in searchTvShow)
                {
                    scraperTvShows.Add(new TvShow
                    {
                        Id = item.Id,
                        Title = item.Name,
                        OhterTitle = item.OriginalName,
                        Year = item.FirstAirDate?.ToString("yyyy"),
                        Intro = item.Overview,
                        PosterUrl = TMDbClient.GetImageUrl(Configuration.TMDbConfig.Images.PosterSizes.LastOrDefault()??"Original", item.PosterPath,false).AbsoluteUri,
                    });
                }
            }
            return scraperTvShows;
        }

        /// <summary>
        /// Person search includes adult results. Each hit gets only an id, name, short intro and
        /// profile image.
        /// </summary>
        public override List<Person> SearchPerson(string keyt)
        {
            GetTMDBCofnig();
            var searchMoviePeople = TMDbClient.SearchPersonAsync(keyt, 0, true, default, CancellationToken).Result.Results;
            List<Model.General.Object.Person> scraperMoviePeoples = new List<Model.General.Object.Person>();
            if (searchMoviePeople != null)
            {
                foreach (var item in searchMoviePeople)
                {
                    scraperMoviePeoples.Add(new Model.General.Object.Person
                    {
                        Id = item.Id,
                        Name = item.Name,
                        Intro = "作品简介：\n" + item.KnownFor?.FirstOrDefault()?.Overview,
                        PosterUrl = TMDbClient.GetImageUrl(Configuration.TMDbConfig.Images.ProfileSizes.LastOrDefault()??"Original", item.ProfilePath, false).AbsoluteUri,
                    });
                }
            }
            return scraperMoviePeoples;
        }

        /// <summary>
        /// Collections from TMDb are mapped to Series with only id, title and poster; overview and
        /// backdrop are filled in later by GetSeries.
        /// </summary>
        public override List<Model.General.Object.Series> SearchSeries(string keyt)
        {
            GetTMDBCofnig();
            var searchCollections = TMDbClient.SearchCollectionAsync(keyt, 0, CancellationToken).Result.Results;

            var scraperCollections = new List<Model.General.Object.Series>();
            if (searchCollections != null)
            {
                foreach (var item in searchCollections)
                {
                    scraperCollections.Add(new Model.General.Object.Series
                    {
                        Id = item.Id,
                        Title = item.Name,
                        PosterUrl = TMDbClient.GetImageUrl(Configuration.TMDbConfig.Images.PosterSizes.LastOrDefault() ?? "Original", item.PosterPath, false).AbsoluteUri,
                    });
                }
            }
            return scraperCollections;
        }

        public override Model.General.Object.Movie GetMovie(Model.General.Object.Movie searchMovie)
        {
            GetTMDBCofnig();
            // Credits, images and releases are appended to the same request. ConvertTMDBMovie
            // needs them for cast and crew, the logo and the US certification.
            var tmdbMovie = TMDbClient.GetMovieAsync(searchMovie.Id,
                TMDbLib.Objects.Movies.MovieMethods.Credits | TMDbLib.Objects.Movies.MovieMethods.Images | TMDbLib.Objects.Movies.MovieMethods.Releases,
                CancellationToken).Result;

            return ConvertTMDBMovie(tmdbMovie);
        }

        public override TvShow GetTvShow(TvShow searchTvShow)
        {
            GetTMDBCofnig();
            // Appends credits, images, external ids and content ratings, which supply actors,
            // logos, IMDb/TVDb ids and the US rating. The language arguments stay at their
            // defaults.
            var tmdbTvShow = TMDbClient.GetTvShowAsync(searchTvShow.Id,
                TMDbLib.Objects.TvShows.TvShowMethods.Credits | TMDbLib.Objects.TvShows.TvShowMethods.Images | TMDbLib.Objects.TvShows.TvShowMethods.ExternalIds | TMDbLib.Objects.TvShows.TvShowMethods.ContentRatings,
                null, default, CancellationToken).Result;

            return ConvertTMDBTvShow(tmdbTvShow);
        }
        public override Person GetPerson(Person searchPerson)
        {
            GetTMDBCofnig();
            // Only the searched item's Id is used; the rest of searchPerson is ignored and rebuilt
            // from the full TMDb record.
            return ConvertTMDBPerson(TMDbClient.GetPersonAsync(searchPerson.Id,
                default, CancellationToken).Result);
        }

        public override Series GetSeries(Series searchSeries)
        {
            GetTMDBCofnig();
            return ConvertTMDBSeries(TMDbClient.GetCollectionAsync(searchSeries.Id, default, CancellationToken).Result);
        }

        /// <summary>
        /// List fields such as genres, languages, countries and credits are flattened by joining
        /// each element's Name property. Directors and writers are crew members whose department
        /// contains "Directing" or "Writing".
        /// </summary>
        private Model.General.Object.Movie ConvertTMDBMovie(TMDbLib.Objects.Movies.Movie movie)
        {
            var scraperMovie = new Model.General.Object.Movie
            {
                Id = movie.Id,
                Title = movie.Title,
                OhterTitle = movie.OriginalTitle,
                Year = movie.ReleaseDate?.ToString("yyyy"),
                Genres = Tools.Convert.ConvertListPropertyToStringJoin(movie.Genres, "Name"),
                Languages = Tools.Convert.ConvertListPropertyToStringJoin(movie.SpokenLanguages, "Name"),
                Countrys = Tools.Convert.ConvertListPropertyToStringJoin(movie.ProductionCountries, "Name"),
                Intro = movie.Overview,
                IntroShort = movie.Tagline,
                Rating = movie.VoteAverage.ToString(),
                Grade = movie.Releases?.Countries?.FirstOrDefault(i => i.Iso_3166_1 == "US")?.Certification ?? "NR",
                Duration = movie.Runtime + "分钟",
                Actors = Tools.Convert.ConvertListPropertyToStringJoin(movie.Credits?.Cast, "Name"),
                Directors = Tools.Convert.ConvertListPropertyToStringJoin(movie.Credits?.Crew?.Where(i => i.Department.Contains("Directing")), "Name"),
                Writers = Tools.Convert.ConvertListPropertyToStringJoin(movie.Credits?.Crew?.Where(i => i.Department.Contains("Writing")), "Name"),
                Series = movie.BelongsToCollection?.Name,
                IMDbId = movie.ImdbId,
                TMDbId = movie.Id.ToString(),
                PosterUrl = string.IsNullOrWhiteSpace(movie.PosterPath) ? "" : TMDbClient.GetImageUrl(Configuration.TMDbConfig.Images.PosterSizes.LastOrDefault()??"Original", movie.PosterPath, false).AbsoluteUri,
                BackgroundImageUrl = string.IsNullOrWhiteSpace(movie.BackdropPath) ? "" : TMDbClient.GetImageUrl(Configuration.TMDbConfig.Images.BackdropSizes.LastOrDefault()??"Original", movie.BackdropPath, false).AbsoluteUri,
                LogoImageUrl = movie.Images?.Logos?.Count > 0 ? TMDbClient.GetImageUrl(Configuration.TMDbConfig.Images.LogoSizes?.LastOrDefault() ?? "Original", movie.Images.Logos.FirstOrDefault().FilePath, false).AbsoluteUri : "",
            };
            return scraperMovie;
        }
        /// <summary>
        /// Mirrors ConvertTMDBMovie for shows, adding the TVDb id and a season list. External id
        /// fields fall back to empty strings.
        /// </summary>
        private TvShow ConvertTMDBTvShow(TMDbLib.Objects.TvShows.TvShow tvShow)
        {
            var scraperTvShow = new TvShow
            {
                Id = tvShow.Id,
                Title = tvShow.Name,
                OhterTitle = tvShow.OriginalName,
                Year = tvShow.FirstAirDate?.ToString("yyyy"),
                Genres = Tools.Convert.ConvertListPropertyToStringJoin(tvShow.Genres, "Name"),
                Languages = Tools.Convert.ConvertListPropertyToStringJoin(tvShow.SpokenLanguages, "Name"),
                Countrys = Tools.Convert.ConvertListPropertyToStringJoin(tvShow.ProductionCountries, "Name"),
                Intro = tvShow.Overview,
                IntroShort = tvShow.Tagline,
                Rating = tvShow.VoteAverage.ToString(),
                Grade = tvShow.ContentRatings?.Results?.FirstOrDefault(i => i.Iso_3166_1 == "US")?.Rating ?? "",
                Duration = "单集 " + (tvShow.EpisodeRunTime != null ? string.Join("/", tvShow.EpisodeRunTime) : null) + " 分钟",
                Actors = Tools.Convert.ConvertListPropertyToStringJoin(tvShow.Credits?.Cast, "Name"),
                Directors = Tools.Convert.ConvertListPropertyToStringJoin(tvShow?.CreatedBy, "Name") ??
                Tools.Convert.ConvertListPropertyToStringJoin(tvShow.Credits?.Crew?.Where(i => i.Department.Contains("Directing")), "Name"),
                Writers = Tools.Convert.ConvertListPropertyToStringJoin(tvShow.Credits?.Crew?.Where(i => i.Department.Contains("Writing")), "Name"),
                IMDbId = tvShow.ExternalIds?.ImdbId ?? "",
                TMDbId = tvShow.Id.ToString(),
                TVDbId = tvShow.ExternalIds?.TvdbId ?? "",
                PosterUrl = string.IsNullOrWhiteSpace(tvShow.PosterPath) ? "" : TMDbClient.GetImageUrl(Configuration.TMDbConfig.Images.PosterSizes.LastOrDefault()??"Original", tvShow.PosterPath, false).AbsoluteUri,
                BackgroundImageUrl = string.IsNullOrWhiteSpace(tvShow.BackdropPath) ? "" : TMDbClient.GetImageUrl(Configuration.TMDbConfig.Images.BackdropSizes.LastOrDefault()??"Original", tvShow.BackdropPath, false).AbsoluteUri,
                LogoImageUrl = tvShow.Images?.Logos?.Count > 0 ? TMDbClient.GetImageUrl(Configuration.TMDbConfig.Images.LogoSizes?.LastOrDefault() ?? "Original", tvShow.Images.Logos.FirstOrDefault().FilePath, false).AbsoluteUri : "",
                
            };
            // Seasons stays unassigned when TMDb returns no seasons.
            if (tvShow.Seasons?.Any()==true)
            {
                scraperTvShow.Seasons = new List<Season>();
                foreach (var item in tvShow.Seasons)
                {
                    scraperTvShow.Seasons.Add(new Season
                    {
                        SeasonNumber = item.SeasonNumber,
                        Title = item.Name,
                        OhterTitle = item.SeasonNumber > 0 ? "Season" + item.SeasonNumber.ToString().PadLeft(2, '0') : "Season-Specials",
                        Intro = item.Overview,
                        PosterUrl = TMDbClient.GetImageUrl(Configuration.TMDbConfig.Images.PosterSizes.LastOrDefault()??"Original", item.PosterPath, false).AbsoluteUri,
                    });
                }
            }
            return scraperTvShow;
        }
        /// <summary>
        /// Builds a Person from the full TMDb record, then may swap a non-Chinese name for a
        /// Chinese alias. The AlsoKnownAs list of the passed-in TMDb object is modified in place.
        /// </summary>
        private Person ConvertTMDBPerson(TMDbLib.Objects.People.Person tmdbPerson)
        {
            var person = new
           Model.General.Object.Person
           {
               Id = tmdbPerson.Id,
               Name = tmdbPerson.Name.Trim(),
               Intro = tmdbPerson.Biography,
               Country = tmdbPerson.PlaceOfBirth?.Replace(",", "/"),
               Profession = tmdbPerson.KnownForDepartment?.Replace(",", "/"),
               Birthday = $"{tmdbPerson.Birthday:yyyy-MM-dd}",
               Sex = tmdbPerson.Gender == TMDbLib.Objects.People.PersonGender.Female ? "女" : tmdbPerson.Gender == TMDbLib.Objects.People.PersonGender.Male ? "男" : "未知",
               TMDbId = tmdbPerson.Id.ToString(),
               IMDbId = tmdbPerson.ImdbId,
               Constellation = ScraperLib.Tools.Convert.ConvertDateToConstellation(tmdbPerson.Birthday?.Month ?? 0, tmdbPerson.Birthday?.Day ?? 0),
               PosterUrl = string.IsNullOrWhiteSpace(tmdbPerson.ProfilePath) ? "" : TMDbClient.GetImageUrl(Configuration.TMDbConfig.Images.ProfileSizes.LastOrDefault()??"Original", tmdbPerson.ProfilePath, false).AbsoluteUri,
           };

            #region 名称处理
            //过滤非中文名称
            if (tmdbPerson.AlsoKnownAs == null) tmdbPerson.AlsoKnownAs = new List<string>();
            // Only names that IsChinese rejects are replaced; a name it accepts is kept as given.
            if (!person.Name.IsChinese())
            {
                // Candidates are aliases that contain at least one Chinese character, keeping
                // their original order.
                var olderNames = tmdbPerson.AlsoKnownAs?.Where(x => x?.IsHasChinese() == true).ToList();
                if (olderNames != null && olderNames.Any())
                {
                    var isFind = false;
                    // First pass picks an alias that IsChinese accepts and that also appears in
                    // the biography. The original name is kept as an alias before it is replaced.
                    if (!isFind && !string.IsNullOrWhiteSpace(person.Intro))
                    {
                        foreach (var slug in olderNames)
                        {
                            if (slug.IsChinese() && person.Intro.Contains(slug))
                            {
                                if (!tmdbPerson.AlsoKnownAs.Contains(person.Name))
                                {
                                    tmdbPerson.AlsoKnownAs.Add(person.Name);
                                }
                                person.Name = slug;
                                isFind = true;
                                break;
                            }
                        }
                    }
                    // Second pass relaxes the rule to any candidate found in the biography, such
                    // as mixed-script aliases.
                    if (!isFind && !string.IsNullOrWhiteSpace(person.Intro))
                    {
                        foreach (var slug in olderNames)
                        {
                            if (person.Intro.Contains(slug))
                            {
                                if (!tmdbPerson.AlsoKnownAs.Contains(person.Name))
                                {
                                    tmdbPerson.AlsoKnownAs.Add(person.Name);
                                }
                                person.Name = slug;
                                isFind = true;
                                break;
                            }
                        }
                    }
                    // With no biography match, the last candidate containing Chinese becomes the
                    // name, and the original name is again kept among the aliases.
                    if (!isFind && olderNames != null && olderNames.Any())
                    {
                        if (!tmdbPerson.AlsoKnownAs.Contains(person.Name))
                        {
                            tmdbPerson.AlsoKnownAs.Add(person.Name);
                        }
                        person.Name = olderNames?.LastOrDefault(i => i?.IsHasChinese() == true) ?? person.Name;
                    }
                }
            }
            // Applied to every name, replaced or not, so traditional-script aliases end up
            // simplified.
            person.Name = person.Name.ToSimplifiedChinese();
            // Joins all aliases with "/", including any original name added above, for example
            // "Alias A/Original Name".
            if (tmdbPerson.AlsoKnownAs?.Any() == true)
                person.OhterName = string.Join("/", tmdbPerson.AlsoKnownAs);
            #endregion

            return person;
        }

        /// <summary>
        /// Maps a TMDb collection to Series. Poster and background are empty strings when their
        /// paths are blank.
        /// </summary>
        private Series ConvertTMDBSeries(TMDbLib.Objects.Collections.Collection collection)
        {
            return new Series
            {
                Id = collection.Id,
                Title = collection.Name,
                Intro = collection.Overview,
                PosterUrl = string.IsNullOrWhiteSpace(collection.PosterPath) ? "" : TMDbClient.GetImageUrl(Configuration.TMDbConfig.Images.PosterSizes.LastOrDefault()??"Original", collection.PosterPath, false).AbsoluteUri,
                BackgroundImageUrl = string.IsNullOrWhiteSpace(collection.BackdropPath) ? "" : TMDbClient.GetImageUrl(Configuration.TMDbConfig.Images.PosterSizes.LastOrDefault()??"Original", collection.BackdropPath, false).AbsoluteUri,
            };
        }

        /// <summary>
        /// Disposes the base first and then the TMDb client. The client is set to null, so this
        /// instance cannot run searches or conversions afterwards.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            TMDbClient.Dispose();
            TMDbClient = null;
        }
    }

}
