/*
 * Queries the MTime front gateway for title and person suggestions, then fills in detail fields
 * for a chosen title. Both searches post the same form to the suggest endpoint and differ only in
 * suggestType. Each suggestion is mapped into a TvShow or a Person. GetTvShow requests the detail
 * endpoint with the OriginalId that a search stored, and overwrites fields on the object it was
 * passed. The movie methods reuse the TV-show paths.
 */
using System.Linq;
using ScraperLib.Model.Enums;
using ScraperLib.Model.General.Object;
using ScraperLib.RestHttpClient;
using ScraperLib.Tools.Extension;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ScraperLib.Scrapers.MTime
{
    public class MTimeScraper : Model.Interface.ScraperAbstract
    {
        /// <summary>
        /// 提示
        /// </summary>
        private const string suggest = @"http://front-gateway.mtime.com/mtime-search/search/suggest2";

        /// <summary>
        /// 通过Id查找详情
        /// </summary>
        private const string details = @"http://front-gateway.mtime.com/library/movie/detail.api?movieId=";

        public MTimeScraper(MyHttpClient httpClient) : base(httpClient)
        {
        }

        public override ScraperServerProvider ScraperServerProvider => ScraperServerProvider.MTime;

        public override List<TvShow> SearchTvShow(string keyt)
        {
            // Here suggestType "1" asks for title results, while SearchPerson sends "2"; pageSize
            // caps each call at 20 suggestions.
            var content = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>
            {
                new("keyword", keyt),
                new("locationId", "0"),
                new("suggestType", "1"),
                new("pageSize", "20"),
                new("except", "0")
            });
            // Blocks on the POST and on the body read with .Result, then walks data.suggestions.
            // If either key is absent the chain throws, and nothing here catches it. A missing
            // field in a suggestion becomes an empty string, and movieId is kept as OriginalId for
            // later use by GetTvShow.
            return JsonConvert.DeserializeObject<JObject>(GetHttpClient(true).PostAsync(suggest, content).Result.Content
                    .ReadAsStringAsync().Result)!.GetValue("data")!.Value<JContainer>("suggestions")!
                    .Values<JContainer>()
                    .Select(i => new TvShow
                    {
                        OriginalId = i.Value<string>("movieId") ?? "",
                        Title = i.Value<string>("titleCn") ?? "",
                        Year = i.Value<string>("year") ?? "",
                        Countrys = i.Value<string>("locationName") ?? "",
                        Genres = i.Value<string>("movieType") ?? "",
                        PosterUrl = i.Value<string>("cover") ?? "",
                        Directors = i.Value<string>("director") ?? ""
                    }).ToList()!;
        }

        public override TvShow GetTvShow(TvShow searchObject)
        {
            // Any exception while fetching or reading the detail is swallowed, so the caller gets
            // its object back, possibly with only the fields assigned before the failure.
            try
            {
                // Takes the data.basic object of the detail response; if data or basic is missing,
                // json is null and the object is returned unchanged.
                var json = GetHttpClient(true).GetJson(details + searchObject.OriginalId).GetValue("data")
                    ?.Value<JContainer>("basic")?.Value<JContainer>()!;
                if (json != null)
                {
                    // When the detail lacks a field, rating, poster, genres, directors and
                    // countries keep their search values, while the other text fields are reset to
                    // empty.
                    searchObject.Rating = json.Value<string>("overallRating") ?? searchObject.Rating;
                    searchObject.OhterTitle = json.Value<string>("nameEn") ?? "";
                    searchObject.PosterUrl = json.Value<string>("img") ?? searchObject.PosterUrl;
                    searchObject.Genres = json.Value<JContainer>("type")?.Values<string>()?.ToStringJoin("/") ??
                                          searchObject.Genres;
                    searchObject.Intro = json.Value<string>("story") ?? "";
                    searchObject.IntroShort = json.Value<string>("commentSpecial") ?? "";
                    // Passes each entry's name, or an empty string for an entry without one, to
                    // ToStringJoin with "/"; if the list itself is missing, the field falls back
                    // to the value after ??.
                    searchObject.Actors = json.Value<JContainer>("actors")?.Values<JContainer>()!
                        .Select(i => i?.Value<string>("name") ?? "").ToStringJoin("/") ?? "";
                    searchObject.Directors = json.Value<JContainer>("directors")?.Values<JContainer>()!
                                                 .Select(i => i?.Value<string>("name") ?? "").ToStringJoin("/") ??
                                             searchObject.Directors;
                    searchObject.Writers = json.Value<JContainer>("writers")?.Values<JContainer>()!
                        .Select(i => i?.Value<string>("name") ?? "").ToStringJoin("/") ?? "";
                    searchObject.Countrys = json.Value<JContainer>("countries")?.Values<JContainer>()!
                        .Select(i => i?.Value<string>("name") ?? "").ToStringJoin("/") ?? searchObject.Countrys;
                    // Only the first stage image's imgUrl is used; with no list or no images the
                    // background URL becomes empty.
                    searchObject.BackgroundImageUrl = json.Value<JContainer>("stageImg")?.Value<JContainer>("list")
                        ?.Values<JContainer>().FirstOrDefault()?.Value<string>("imgUrl") ?? "";
                }
            }
            catch (Exception)
            {
            }
            return searchObject;
        }

        /// <summary>
        /// A movie search is the title search with each result cast to Movie.
        /// </summary>
        public override List<Movie> SearchMovie(string keyt) => SearchTvShow(keyt).Cast<Movie>().ToList();

        /// <summary>
        /// Details come from GetTvShow, so the argument is cast to TvShow first.
        /// </summary>
        public override Movie GetMovie(Movie searchObject) => GetTvShow((TvShow)searchObject);

        public override List<Person> SearchPerson(string keyt)
        {
            // Same form as SearchTvShow but with suggestType "2", and each suggestion is read as a
            // person's name, sex, profession, birth location and birth.
            var content = new FormUrlEncodedContent(new List<KeyValuePair<string, string>>
            {
                new("keyword", keyt),
                new("locationId", "0"),
                new("suggestType", "2"),
                new("pageSize", "20"),
                new("except", "0")
            });
            // Uses the same blocking call and parsing as SearchTvShow, so a reply without data or
            // suggestions throws here as well.
            return JsonConvert.DeserializeObject<JObject>(GetHttpClient(true).PostAsync(suggest, content).Result.Content
                .ReadAsStringAsync().Result).GetValue("data").Value<JContainer>("suggestions").Values<JContainer>()
                .Select(i => new Person
                {
                    Name = i.Value<string>("titleCn") ?? "",
                    OhterName = i.Value<string>("titleEn") ?? "",
                    Sex = i.Value<string>("sex") ?? "",
                    Country = i.Value<string>("birthLocation") ?? "",
                    Profession = i.Value<string>("profession") ?? "",
                    PosterUrl = i.Value<string>("cover") ?? "",
                    Birthday = i.Value<string>("birth") ?? ""
                }).ToList()!;
        }
    }
}
