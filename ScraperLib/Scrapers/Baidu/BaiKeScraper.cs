/*
 * Looks up people, films, TV shows, books and albums in Baidu Baike. A search calls the Baidu
 * suggestion endpoint and turns the typed key, plus each suggested phrase, into a bare object
 * whose Title or Name holds that phrase. The Get methods send that Title or Name to the lemma card
 * API. From the JSON they read the card array of labelled values, the image URL and the abstract
 * text. Card labels such as 作者 or 导演 are matched exactly, and GetCardFirstValue keeps only the
 * first value of a label; movies reuse the TV show lookup.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ScraperLib.Model.Enums;
using ScraperLib.Model.Interface;
using ScraperLib.RestHttpClient;
using ScraperLib.Tools.Extension;
using System;
using System.Collections.Generic;
using System.Linq;
using ScraperLib.Model.General.Object;
using ScraperLib.Model.Helper;

namespace ScraperLib.Scrapers.Baidu
{
    public class BaiKeScraper : ScraperAbstract
    {
        public override ScraperServerProvider ScraperServerProvider => ScraperServerProvider.BaiDuBaiKe;

        const string SUGGEST = "https://www.baidu.com/sugrec?wd=";
        const string SUGGEST_LAST = "&prod=open_baike";

        /// <summary>
        /// The lemma name is appended to the end of this URL as the bk_key value.
        /// </summary>
        const string GET = "http://baike.baidu.com/api/openapi/BaikeLemmaCardApi?appid=YOUR_APP_ID&bk_key=";

        public BaiKeScraper(MyHttpClient httpClient) : base(httpClient)
        { }

        #region Search


        /// <summary>
        /// Works for any type with a parameterless constructor and sets Title and Name through
        /// reflection, so a type with neither property gets objects with nothing set. Example: key
        /// "abc" with suggestions "abc1" and "abc2" returns three items in the order abc, abc1,
        /// abc2.
        /// </summary>
        private List<T> Search<T>(string key) where T : new()
        {
            // Rejects the key when IsNothing reports it, before any request is made.
            if (key.IsNothing())
            {
                throw new Exception("关键词不能为空！");
            }
            string link = SUGGEST + key + SUGGEST_LAST;
            Suggest searchResult = GetHttpClient(true).GetJson<Suggest>(link);
            List<T> list = new();

            {
                
                // The typed key always comes first, even when the suggestion call gives nothing,
                // so the returned list always has at least one item.
                T obj = new T();
                obj.GetType().GetProperty("Title")?.SetValue(obj, key);
                obj.GetType().GetProperty("Name")?.SetValue(obj, key);

                list.Add(obj);
            }

            // A null reply or a missing g array leaves only the key entry.
            if (searchResult != null)
            {
                if (searchResult.g?.Any() == true)
                {
                    foreach (var i in searchResult.g)
                    {
                        T obj = new T();
                        obj.GetType().GetProperty("Title")?.SetValue(obj, i.q);
                        obj.GetType().GetProperty("Name")?.SetValue(obj, i.q);

                        list.Add(obj);
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Each Search override only picks the result type; all of them share the same suggestion
        /// call.
        /// </summary>
        public override List<Person> SearchPerson(string keyt)
        {
            return Search<Person>(keyt);
        }


        public override List<Movie> SearchMovie(string keyt)
        {
            return Search<Movie>(keyt);
        }

        public override List<TvShow> SearchTvShow(string keyt)
        {
            return Search<TvShow>(keyt);
        }

        public override List<Book> SearchBook(string keyt)
        {
            return Search<Book>(keyt);
        }

        public override List<Album> SearchAlbum(string keyt)
        {
            return Search<Album>(keyt);
        }
        #endregion

        #region Get

        /// <summary>
        /// Looks up by searchObject.Name and throws only when GetJson returns null; a reply without
        /// a card still yields a Person with just poster and intro filled.
        /// </summary>
        public override Person GetPerson(Person searchObject)
        {
            JObject searchResult = GetHttpClient(true).GetJson(GET + searchObject.Name);
            Person person = new();
            if (searchResult == null)
            {
                throw new Exception("未找到相关信息！");
            }
            else
            {
                if (searchResult.TryGetValue("card", out JToken card))
                {
                    // cn and en are the value lists of the two name labels; combined with cn
                    // first, they give the primary Name and the slash-joined OhterName.
                    var cn = card.FirstOrDefault(i => i?.Value<string>("name") == "中文名")?.SelectToken("value")?.Values<string>() ?? Array.Empty<string>();
                    var en = card.FirstOrDefault(i => i?.Value<string>("name") == "外文名")?.SelectToken("value")?.Values<string>() ?? Array.Empty<string>();

                    var values = new List<string>();
                    values.AddRange(cn ?? Array.Empty<string>());
                    values.AddRange(en ?? Array.Empty<string>());
                    // Falls back to the searched name when neither name label has a value.
                    person.Name = values?.FirstOrDefault()?.RemoveHtmlTag() ?? searchObject?.Name?.RemoveHtmlTag() ?? "";
                    person.OhterName = string.Join("/", values).RemoveHtmlTag();
                    person.Country = GetCardFirstValue(card, "出生地");
                    person.Profession = GetCardFirstValue(card, "职业");
                    person.Birthday = GetCardFirstValue(card, "出生日期");
                }


                // image and abstract are read even when there is no card; a missing key gives an
                // empty string.
                person.PosterUrl = searchResult.TryGetValue("image", out JToken image1) ? image1.ToString() : "";

                person.Intro = searchResult.TryGetValue("abstract", out JToken _abstract) ? _abstract.ToString() : "";

            }
            return person;
        }

        public override Movie GetMovie(Movie searchObject)
        {
            // Only the title is passed through, and the TvShow result is returned as the Movie.
            return GetTvShow(new TvShow() { Title = searchObject.Title });
        }

        /// <summary>
        /// Looks up by searchObject.Title and maps the film labels onto TvShow fields, one value
        /// per label.
        /// </summary>
        public override TvShow GetTvShow(TvShow searchObject)
        {
            JObject searchResult = GetHttpClient(true).GetJson(GET + searchObject.Title);
            TvShow tvShow = new();
            if (searchResult == null)
            {
                throw new Exception("未找到相关信息！");
            }
            else
            {
                if (searchResult.TryGetValue("card", out JToken card))
                {
                    var cn = card.FirstOrDefault(i => i?.Value<string>("name") == "中文名")?.SelectToken("value")?.Values<string>() ?? Array.Empty<string>();
                    var en = card.FirstOrDefault(i => i?.Value<string>("name") == "外文名")?.SelectToken("value")?.Values<string>() ?? Array.Empty<string>();

                    var values = new List<string>();
                    values.AddRange(cn ?? Array.Empty<string>());
                    values.AddRange(en ?? Array.Empty<string>());
                    // With no name values the searched title is kept. Example: name values [A] and
                    // foreign values [B] give Title "A" and OhterTitle "A/B".
                    tvShow.Title = (values.FirstOrDefault() ?? searchObject.Title).RemoveHtmlTag();
                    tvShow.OhterTitle = string.Join("/", values).RemoveHtmlTag();
                    tvShow.Genres = this.GetCardFirstValue(card, "类型");
                    tvShow.Countrys = this.GetCardFirstValue(card, "制片地区");
                    tvShow.Directors = this.GetCardFirstValue(card, "导演");
                    tvShow.Actors = this.GetCardFirstValue(card, "主演");
                    tvShow.Writers = this.GetCardFirstValue(card, "编剧");
                    tvShow.Languages = this.GetCardFirstValue(card, "对白语言");
                    tvShow.Grade = this.GetCardFirstValue(card, "电影分级");

                    // When the first rating label is absent, the second one is tried and （美国） is
                    // removed from its value; GetCardFirstValue returns an empty string rather
                    // than null, so Replace always has a string to work on.
                    if (tvShow.Grade.IsNothing())
                    {
                        tvShow.Grade = GetCardFirstValue(card, "分级").Replace("（美国）", "");
                    }

                    tvShow.IMDbId = GetCardFirstValue(card, "imdb编码");
                    tvShow.Year = GetCardFirstValue(card, "上映时间");
                }


                tvShow.PosterUrl = searchResult.TryGetValue("image", out JToken image1) ? image1.ToString() : "";

                tvShow.Intro = searchResult.TryGetValue("abstract", out JToken _abstract) ? _abstract.ToString() : "";

            }
            return tvShow;
        }

        /// <summary>
        /// Same flow as GetTvShow, but the primary title comes from the 作品名称 label rather than 中文名.
        /// </summary>
        public override Book GetBook(Book searchObject)
        {
            JObject searchResult = GetHttpClient(true).GetJson(GET + searchObject.Title);
            Book book = new();
            if (searchResult == null)
            {
                throw new Exception("未找到相关信息！");
            }
            else
            {
                if (searchResult.TryGetValue("card", out JToken card))
                {
                    var cn = card.FirstOrDefault(i => i?.Value<string>("name") == "作品名称")?.SelectToken("value")?.Values<string>() ?? Array.Empty<string>();
                    var en = card.FirstOrDefault(i => i?.Value<string>("name") == "外文名")?.SelectToken("value")?.Values<string>() ?? Array.Empty<string>();

                    var values = new List<string>();
                    values.AddRange(cn ?? Array.Empty<string>());
                    values.AddRange(en ?? Array.Empty<string>());
                    book.Title = (values.FirstOrDefault() ?? searchObject.Title).RemoveHtmlTag();
                    book.OhterTitle = string.Join("/", values).RemoveHtmlTag();
                    book.Author = GetCardFirstValue(card, "作者");
                    book.Genre = GetCardFirstValue(card, "文学体裁");
                    book.Year = GetCardFirstValue(card, "首版时间");
                }


                book.PosterUrl = searchResult.TryGetValue("image", out JToken image1) ? image1.ToString() : "";

                book.Intro = searchResult.TryGetValue("abstract", out JToken _abstract) ? _abstract.ToString() : "";

            }
            return book;
        }

        /// <summary>
        /// Albums build no name list: Title is the first value of one label and stays empty when
        /// that label is missing, with no fallback to the searched title.
        /// </summary>
        public override Album GetAlbum(Album searchObject)
        {
            JObject searchResult = GetHttpClient(true).GetJson(GET + searchObject.Title);
            Album album = new();
            if (searchResult == null)
            {
                throw new Exception("未找到相关信息！");
            }
            else
            {
                if (searchResult.TryGetValue("card", out JToken card))
                {
                    album.Title = GetCardFirstValue(card, "中文名");
                    album.Artist = GetCardFirstValue(card, "歌曲原唱");
                    album.Year = GetCardFirstValue(card, "发行时间");
                }


                album.PosterUrl = searchResult.TryGetValue("image", out JToken image1) ? image1.ToString() : "";

                album.Intro = searchResult.TryGetValue("abstract", out JToken _abstract) ? _abstract.ToString() : "";

            }
            return album;
        }


        /// <summary>
        /// Joins every value of the label with slashes, then passes the text through
        /// ToSplitArrayToString and RemoveHtmlTag.
        /// </summary>
        private string GetCardValues(JToken jtoken, string keyt)
        {
            var values = jtoken.FirstOrDefault(i => i?.Value<string>("name") == keyt)?.SelectToken("value")?.Values<string>() ?? Array.Empty<string>();
            return string.Join("/", values).ToSplitArrayToString().RemoveHtmlTag();
        }

        /// <summary>
        /// Finds the first card entry whose name equals keyt exactly and returns its first value
        /// without HTML tags, or an empty string when the label or its values are missing. Example:
        /// an entry with name 导演 and value [X, Y] gives X.
        /// </summary>
        private string GetCardFirstValue(JToken jtoken, string keyt)
        {
            var values = jtoken.FirstOrDefault(i => i?.Value<string>("name") == keyt)?.SelectToken("value")?.Values<string>() ?? Array.Empty<string>();
            return values?.FirstOrDefault()?.RemoveHtmlTag() ?? "";
        }
        #endregion



    }
    /// <summary>
    /// Mirrors the fields of a lemma card reply; Card is one labelled entry of the kind
    /// GetCardFirstValue reads, a name with an array of values.
    /// </summary>
    public class Rootobject
    {
        public int id { get; set; }
        public int subLemmaId { get; set; }
        public int newLemmaId { get; set; }
        public string key { get; set; }
        public string desc { get; set; }
        public string title { get; set; }
        public Card[] card { get; set; }
        public string image { get; set; }
        public string src { get; set; }
        public int imageHeight { get; set; }
        public int imageWidth { get; set; }
        public string isSummaryPic { get; set; }
        public string _abstract { get; set; }
        public long[] moduleIds { get; set; }
        public string url { get; set; }
        public string wapUrl { get; set; }
        public int hasOther { get; set; }
        public string[] catalog { get; set; }
        public string[] wapCatalog { get; set; }
        public string logo { get; set; }
        public string copyrights { get; set; }
        public string customImg { get; set; }
        public object[] redirect { get; set; }
    }

    public class Card
    {
        public string key { get; set; }
        public string name { get; set; }
        public string[] value { get; set; }
        public string[] format { get; set; }
    }

    /// <summary>
    /// Shape of the suggestion reply: q is the queried text and g lists the suggestions, whose q
    /// values become the search results after the typed key.
    /// </summary>
    public class Suggest
    {
        public string q { get; set; }
        public G[] g { get; set; }
    }

    public class G
    {
        public string type { get; set; }
        public string q { get; set; }
    }

}
