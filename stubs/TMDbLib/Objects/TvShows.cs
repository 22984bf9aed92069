// 替身 / stand-in for package TMDbLib (assembly TMDbLib): namespace TMDbLib.Objects.TvShows, written from its callers.
using Newtonsoft.Json;
using TMDbLib.Objects.General;

namespace TMDbLib.Objects.TvShows
{
    /// <summary>随详情一起取回的附加内容（append_to_response）</summary>
    [Flags]
    public enum TvShowMethods
    {
        /// <summary>
        /// This stub has only these four flags. TMDbLib's TvShowMethods defines further extras that
        /// this stub cannot ask for.
        /// </summary>
        Undefined = 0,
        Credits = 1,
        Images = 2,
        ExternalIds = 4,
        ContentRatings = 8,
    }

    public class ContentRating
    {
        [JsonProperty("iso_3166_1")] public string Iso_3166_1 { get; set; }
        [JsonProperty("rating")] public string Rating { get; set; }
    }

    public class ContentRatings
    {
        [JsonProperty("results")] public List<ContentRating> Results { get; set; }
    }

    public class CreatedBy
    {
        [JsonProperty("id")] public int Id { get; set; }
        [JsonProperty("name")] public string Name { get; set; }
    }

    public class SearchTvSeason
    {
        [JsonProperty("id")] public int Id { get; set; }
        [JsonProperty("season_number")] public int SeasonNumber { get; set; }
        [JsonProperty("name")] public string Name { get; set; }
        [JsonProperty("overview")] public string Overview { get; set; }
        [JsonProperty("poster_path")] public string PosterPath { get; set; }
    }

    public class TvShow
    {
        [JsonProperty("id")] public int Id { get; set; }
        [JsonProperty("name")] public string Name { get; set; }
        [JsonProperty("original_name")] public string OriginalName { get; set; }
        [JsonProperty("first_air_date")] public DateTime? FirstAirDate { get; set; }
        [JsonProperty("overview")] public string Overview { get; set; }
        [JsonProperty("tagline")] public string Tagline { get; set; }
        [JsonProperty("vote_average")] public double VoteAverage { get; set; }
        [JsonProperty("episode_run_time")] public List<int> EpisodeRunTime { get; set; }
        [JsonProperty("poster_path")] public string PosterPath { get; set; }
        [JsonProperty("backdrop_path")] public string BackdropPath { get; set; }
        [JsonProperty("genres")] public List<Genre> Genres { get; set; }
        [JsonProperty("spoken_languages")] public List<SpokenLanguage> SpokenLanguages { get; set; }
        [JsonProperty("production_countries")] public List<ProductionCountry> ProductionCountries { get; set; }
        [JsonProperty("created_by")] public List<CreatedBy> CreatedBy { get; set; }
        [JsonProperty("seasons")] public List<SearchTvSeason> Seasons { get; set; }
        [JsonProperty("credits")] public Credits Credits { get; set; }
        [JsonProperty("images")] public Images Images { get; set; }
        [JsonProperty("external_ids")] public ExternalIds ExternalIds { get; set; }
        [JsonProperty("content_ratings")] public ContentRatings ContentRatings { get; set; }
    }
}
