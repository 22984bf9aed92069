// 替身 / stand-in for package TMDbLib (assembly TMDbLib): namespace TMDbLib.Objects.Movies, written from its callers.
using Newtonsoft.Json;
using TMDbLib.Objects.General;

namespace TMDbLib.Objects.Movies
{
    /// <summary>随详情一起取回的附加内容（append_to_response）</summary>
    [Flags]
    public enum MovieMethods
    {
        /// <summary>
        /// This stub defines no flags beyond these three, while TMDbLib's MovieMethods offers many
        /// more extras to append.
        /// </summary>
        Undefined = 0,
        Credits = 1,
        Images = 2,
        Releases = 4,
    }

    public class BelongsToCollection
    {
        [JsonProperty("id")] public int Id { get; set; }
        [JsonProperty("name")] public string Name { get; set; }
        [JsonProperty("poster_path")] public string PosterPath { get; set; }
        [JsonProperty("backdrop_path")] public string BackdropPath { get; set; }
    }

    public class Country
    {
        [JsonProperty("iso_3166_1")] public string Iso_3166_1 { get; set; }
        [JsonProperty("certification")] public string Certification { get; set; }
        [JsonProperty("release_date")] public DateTime? ReleaseDate { get; set; }
    }

    public class Releases
    {
        [JsonProperty("countries")] public List<Country> Countries { get; set; }
    }

    public class Movie
    {
        [JsonProperty("id")] public int Id { get; set; }
        [JsonProperty("imdb_id")] public string ImdbId { get; set; }
        [JsonProperty("title")] public string Title { get; set; }
        [JsonProperty("original_title")] public string OriginalTitle { get; set; }
        [JsonProperty("release_date")] public DateTime? ReleaseDate { get; set; }
        [JsonProperty("overview")] public string Overview { get; set; }
        [JsonProperty("tagline")] public string Tagline { get; set; }
        [JsonProperty("runtime")] public int? Runtime { get; set; }
        [JsonProperty("vote_average")] public double VoteAverage { get; set; }
        [JsonProperty("poster_path")] public string PosterPath { get; set; }
        [JsonProperty("backdrop_path")] public string BackdropPath { get; set; }
        [JsonProperty("genres")] public List<Genre> Genres { get; set; }
        [JsonProperty("spoken_languages")] public List<SpokenLanguage> SpokenLanguages { get; set; }
        [JsonProperty("production_countries")] public List<ProductionCountry> ProductionCountries { get; set; }
        [JsonProperty("belongs_to_collection")] public BelongsToCollection BelongsToCollection { get; set; }
        [JsonProperty("credits")] public Credits Credits { get; set; }
        [JsonProperty("images")] public Images Images { get; set; }
        [JsonProperty("releases")] public Releases Releases { get; set; }
    }
}
