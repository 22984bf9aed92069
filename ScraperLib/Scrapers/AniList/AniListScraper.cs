/*
 * Scrapes anime metadata from the AniList GraphQL endpoint and maps it onto TvShow. The query and
 * its variables travel in the URL, and the JSON reply is deserialized into SearchObj or
 * GetMediaObj. SearchTvShow fills the search template with the keyword and returns light results
 * carrying Id, title, year and poster. GetTvShow takes one of those Ids, fills the detail template
 * and builds a full record. Both send their HTTP requests through GetJsonString, and the movie
 * methods delegate to the TV show methods, so every query asks for type ANIME.
 */
using Newtonsoft.Json;
using ScraperLib.Model.Enums;
using ScraperLib.Model.General.Object;
using ScraperLib.Model.Helper;
using ScraperLib.Model.Interface;
using ScraperLib.RestHttpClient;
using ScraperLib.Tools.Extension;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;

namespace ScraperLib.Scrapers.AniList
{
    public class AniListScraper : ScraperAbstract
    {
        public override ScraperServerProvider ScraperServerProvider => ScraperServerProvider.AniList;

        /// <summary>
        /// GraphQL search template; the only {0} sits inside the variables JSON, and SearchTvShow
        /// replaces it literally with the keyword to ask for the page of media matching that text.
        /// </summary>
        const string SearchLink = "https://graphql.anilist.co/api/v2?query=\r\nquery ($query: String, $type: MediaType) {\r\n  Page {\r\n    media(search: $query, type: $type) {\r\n      id\r\n      title {\r\n        romaji\r\n        english\r\n        native\r\n      }\r\n      coverImage {\r\n        medium\r\n        large\r\n        extraLarge\r\n      }\r\n      startDate {\r\n        year\r\n        month\r\n        day\r\n      }\r\n    }\r\n  }\r\n}&variables={ \"query\":\"{0}\",\"type\":\"ANIME\"}";

        /// <summary>
        /// Detail template keyed by media id; its single {0} is replaced with the numeric Id from a
        /// prior search, and it asks for titles, dates, images, genres, studios, description and
        /// role-sorted characters with their voice actors.
        /// </summary>
        public string AnimeLink = "https://graphql.anilist.co/api/v2?query=\r\nquery($id: Int!, $type: MediaType) {\r\n  Media(id: $id, type: $type) {\r\n    id\r\n    title {\r\n      romaji\r\n      english\r\n      native\r\n      userPreferred\r\n    }\r\n    startDate {\r\n      year\r\n      month\r\n      day\r\n    }\r\n    endDate {\r\n      year\r\n      month\r\n      day\r\n    }\r\n    coverImage {\r\n      medium\r\n      large\r\n      extraLarge\r\n    }\r\n    bannerImage\r\n    format\r\n    type\r\n    status\r\n    episodes\r\n    chapters\r\n    volumes\r\n    season\r\n    seasonYear\r\n    description\r\n    averageScore\r\n    meanScore\r\n    genres\r\n    synonyms\r\n    duration\r\n    tags {\r\n      id\r\n      name\r\n      category\r\n      isMediaSpoiler\r\n    }\r\n    nextAiringEpisode {\r\n      airingAt\r\n      timeUntilAiring\r\n      episode\r\n    }\r\n    studios {\r\n      nodes {\r\n        id\r\n        name\r\n        isAnimationStudio\r\n      }\r\n    }\r\n    characters(sort: [ROLE]) {\r\n      edges {\r\n        node {\r\n          id\r\n          name {\r\n            first\r\n            last\r\n            full\r\n          }\r\n          image {\r\n            medium\r\n            large\r\n          }\r\n        }\r\n        role\r\n        voiceActors {\r\n          id\r\n          name {\r\n            first\r\n            last\r\n            full\r\n            native\r\n          }\r\n          image {\r\n            medium\r\n            large\r\n          }\r\n          language\r\n        }\r\n      }\r\n    }\r\n  }\r\n}&variables={ \"id\":\"{0}\",\"type\":\"ANIME\"}";

        public AniListScraper(MyHttpClient httpClient) : base(httpClient)
        { }

        /// <summary>
        /// Throws when the reply holds no media, so a caller never receives an empty list;
        /// otherwise maps every media item in reply order.
        /// </summary>
        public override List<TvShow> SearchTvShow(string keyt)
        {
            SearchObj searchObj = JsonConvert.DeserializeObject<SearchObj>(GetJsonString(SearchLink.Replace("{0}", keyt)));

            if(searchObj?.data?.Page?.media?.Any() != true)
            {
                throw new Exception("未找到相关数据！");
            }

            List<TvShow> tvShows = new();

            foreach (var i in searchObj?.data?.Page?.media ?? Array.Empty<SearchObj.Medium>())
            {
                // Title is the native title or an empty string, PosterUrl is the large cover, and
                // Year is the int startDate.year turned into text.
                tvShows.Add(new TvShow { Title = i.title?.native ?? "", Id = i.id, Year = i.startDate.year.ToString(), PosterUrl = i.coverImage.large });
            }
            return tvShows;
        }



        /// <summary>
        /// Reads only searchObject.Id from the argument, and throws when the reply has no
        /// data.Media.
        /// </summary>
        public override TvShow GetTvShow(TvShow searchObject)
        {
            GetMediaObj.Media searchResult = JsonConvert.DeserializeObject<GetMediaObj>(GetJsonString(AnimeLink.Replace("{0}", searchObject.Id.ToString())))?.data?.Media;

            if (searchResult != null)
            {
                // Keeps the character edges where at least one listed voice actor has language
                // JAPANESE; each kept edge adds one name, and a missing name becomes an empty
                // string.
                var actors = searchResult.characters?.edges?.Where(i => i.voiceActors?.Any(b => b?.language == "JAPANESE") == true).Select(i => i?.voiceActors?.FirstOrDefault()?.name?.native ?? "") ?? new[] { "" };
                // Writers is filled from the studio names in studios.nodes.
                var writers = searchResult.studios?.nodes?.Select(i => i?.name ?? "") ?? new[] { "" };

                TvShow tvShow = new TvShow
                {
                    Id = searchResult.id,
                    Title = searchResult.title?.native ?? "",
                    OhterTitle = searchResult.title?.english ?? "/" + searchResult.title?.romaji,
                    Genres = string.Join("/", searchResult?.genres ?? new[] { "" }),
                    Actors = string.Join("/", actors),
                    Writers = string.Join("/", writers),
                    PosterUrl = searchResult.coverImage?.extraLarge ?? "",
                    BackgroundImageUrl = searchResult.bannerImage ?? "",
                    Year = searchResult?.startDate?.year.ToString() ?? "",
                    Intro = searchResult.description.RemoveHtmlTag(),
                };
                return tvShow;
            }
            else
            {
                throw new Exception("获取数据失败！");
            }
        }

        /// <summary>
        /// Sends a POST with an empty form body to the full URL, which already carries query and
        /// variables, and blocks on both the request and the body read; the response text is
        /// returned without a status check.
        /// </summary>
        public string GetJsonString(string link)
        {
            var client = GetHttpClient(true);
            using (var content = new FormUrlEncodedContent(Enumerable.Empty<KeyValuePair<string, string>>()))
            {
                using (var response = client.PostAsync(link, content).Result)
                {
                    return response.Content.ReadAsStringAsync().Result;
                }
            }
        }

        public override List<Movie> SearchMovie(string keyt)
        {
            // Reuses the anime search and casts each TvShow to Movie.
            return SearchTvShow(keyt).Cast<Movie>().ToList();
        }

        public override Movie GetMovie(Movie movie)
        {
            // Only the Id is carried over, so a movie lookup runs the same detail query as a TV
            // show.
            return GetTvShow(new TvShow { Id = movie.Id });
        }
    }
}
