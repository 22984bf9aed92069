// 替身 / stand-in for package TMDbLib (assembly TMDbLib): namespaces TMDbLib.Objects.People and TMDbLib.Objects.Collections, written from their callers.
using Newtonsoft.Json;

namespace TMDbLib.Objects.People
{
    [Flags]
    public enum PersonMethods
    {
        /// <summary>
        /// This stub has only Undefined. TMDbLib's PersonMethods defines flags for extras such as
        /// credits and images.
        /// </summary>
        Undefined = 0,
    }

    /// <summary>TMDb 的性别编码：0 未知，1 女，2 男，3 非二元</summary>
    public enum PersonGender
    {
        Unknown = 0,
        Female = 1,
        Male = 2,
        NonBinary = 3,
    }

    public class Person
    {
        [JsonProperty("id")] public int Id { get; set; }
        [JsonProperty("imdb_id")] public string ImdbId { get; set; }
        [JsonProperty("name")] public string Name { get; set; }
        [JsonProperty("also_known_as")] public List<string> AlsoKnownAs { get; set; }
        [JsonProperty("biography")] public string Biography { get; set; }
        [JsonProperty("birthday")] public DateTime? Birthday { get; set; }
        [JsonProperty("gender")] public PersonGender Gender { get; set; }
        [JsonProperty("known_for_department")] public string KnownForDepartment { get; set; }
        [JsonProperty("place_of_birth")] public string PlaceOfBirth { get; set; }
        [JsonProperty("profile_path")] public string ProfilePath { get; set; }
    }
}

namespace TMDbLib.Objects.Collections
{
    [Flags]
    public enum CollectionMethods
    {
        Undefined = 0,
    }

    public class Collection
    {
        /// <summary>
        /// This stub has no Parts list, unlike TMDbLib's Collection, so the movies that belong to a
        /// collection are not read.
        /// </summary>
        [JsonProperty("id")] public int Id { get; set; }
        [JsonProperty("name")] public string Name { get; set; }
        [JsonProperty("overview")] public string Overview { get; set; }
        [JsonProperty("poster_path")] public string PosterPath { get; set; }
        [JsonProperty("backdrop_path")] public string BackdropPath { get; set; }
    }
}
