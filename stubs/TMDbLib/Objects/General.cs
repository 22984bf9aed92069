// 替身 / stand-in for package TMDbLib (assembly TMDbLib): namespace TMDbLib.Objects.General, written from its callers.
using Newtonsoft.Json;

namespace TMDbLib.Objects.General
{
    /// <summary>/configuration 的应答</summary>
    public class TMDbConfig
    {
        [JsonProperty("images")] public ConfigImageTypes Images { get; set; }
    }

    public class ConfigImageTypes
    {
        [JsonProperty("base_url")] public string BaseUrl { get; set; }
        [JsonProperty("secure_base_url")] public string SecureBaseUrl { get; set; }
        [JsonProperty("backdrop_sizes")] public List<string> BackdropSizes { get; set; }
        [JsonProperty("logo_sizes")] public List<string> LogoSizes { get; set; }
        [JsonProperty("poster_sizes")] public List<string> PosterSizes { get; set; }
        [JsonProperty("profile_sizes")] public List<string> ProfileSizes { get; set; }
    }

    /// <summary>分页的搜索结果</summary>
    public class SearchContainer<T>
    {
        [JsonProperty("page")] public int Page { get; set; }
        [JsonProperty("results")] public List<T> Results { get; set; }
        [JsonProperty("total_pages")] public int TotalPages { get; set; }
        [JsonProperty("total_results")] public int TotalResults { get; set; }
    }

    public class Genre
    {
        [JsonProperty("id")] public int Id { get; set; }
        [JsonProperty("name")] public string Name { get; set; }
    }

    public class SpokenLanguage
    {
        [JsonProperty("iso_639_1")] public string Iso_639_1 { get; set; }
        [JsonProperty("name")] public string Name { get; set; }
    }

    public class ProductionCountry
    {
        [JsonProperty("iso_3166_1")] public string Iso_3166_1 { get; set; }
        [JsonProperty("name")] public string Name { get; set; }
    }

    public class Cast
    {
        [JsonProperty("id")] public int Id { get; set; }
        [JsonProperty("name")] public string Name { get; set; }
        [JsonProperty("character")] public string Character { get; set; }
    }

    public class Crew
    {
        [JsonProperty("id")] public int Id { get; set; }
        [JsonProperty("name")] public string Name { get; set; }
        [JsonProperty("department")] public string Department { get; set; }
        [JsonProperty("job")] public string Job { get; set; }
    }

    public class Credits
    {
        [JsonProperty("cast")] public List<Cast> Cast { get; set; }
        [JsonProperty("crew")] public List<Crew> Crew { get; set; }
    }

    public class ImageData
    {
        /// <summary>
        /// Only the path and the language are read. TMDbLib's ImageData also carries width, height,
        /// aspect ratio and vote fields, which this stub drops.
        /// </summary>
        [JsonProperty("file_path")] public string FilePath { get; set; }
        [JsonProperty("iso_639_1")] public string Iso_639_1 { get; set; }
    }

    public class Images
    {
        [JsonProperty("backdrops")] public List<ImageData> Backdrops { get; set; }
        [JsonProperty("logos")] public List<ImageData> Logos { get; set; }
        [JsonProperty("posters")] public List<ImageData> Posters { get; set; }
    }

    public class ExternalIds
    {
        [JsonProperty("imdb_id")] public string ImdbId { get; set; }
        [JsonProperty("tvdb_id")] public string TvdbId { get; set; }
    }
}
