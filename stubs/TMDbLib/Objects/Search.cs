// 替身 / stand-in for package TMDbLib (assembly TMDbLib): namespace TMDbLib.Objects.Search, written from its callers.
using Newtonsoft.Json;

namespace TMDbLib.Objects.Search
{
    public class SearchMovie
    {
        [JsonProperty("id")] public int Id { get; set; }
        [JsonProperty("title")] public string Title { get; set; }
        [JsonProperty("original_title")] public string OriginalTitle { get; set; }
        [JsonProperty("release_date")] public DateTime? ReleaseDate { get; set; }
        [JsonProperty("overview")] public string Overview { get; set; }
        [JsonProperty("poster_path")] public string PosterPath { get; set; }
    }

    public class SearchTv
    {
        [JsonProperty("id")] public int Id { get; set; }
        [JsonProperty("name")] public string Name { get; set; }
        [JsonProperty("original_name")] public string OriginalName { get; set; }
        [JsonProperty("first_air_date")] public DateTime? FirstAirDate { get; set; }
        [JsonProperty("overview")] public string Overview { get; set; }
        [JsonProperty("poster_path")] public string PosterPath { get; set; }
    }

    /// <summary>人物搜索结果里的代表作（电影或剧集）</summary>
    public class KnownForItem
    {
        [JsonProperty("id")] public int Id { get; set; }
        [JsonProperty("media_type")] public string MediaType { get; set; }
        [JsonProperty("overview")] public string Overview { get; set; }
    }

    public class SearchPerson
    {
        [JsonProperty("id")] public int Id { get; set; }
        [JsonProperty("name")] public string Name { get; set; }
        [JsonProperty("profile_path")] public string ProfilePath { get; set; }
        /// <summary>
        /// Each entry is read into one flat class holding only id, media type and overview. TMDbLib
        /// instead picks a movie or TV subclass by media_type.
        /// </summary>
        [JsonProperty("known_for")] public List<KnownForItem> KnownFor { get; set; }
    }

    public class SearchCollection
    {
        [JsonProperty("id")] public int Id { get; set; }
        [JsonProperty("name")] public string Name { get; set; }
        [JsonProperty("poster_path")] public string PosterPath { get; set; }
        [JsonProperty("backdrop_path")] public string BackdropPath { get; set; }
    }
}
