/*
 * Looks up people by name through the TianApi star-info endpoint, using the API key from
 * Configuration. Every record in a successful response becomes a Person, while a non-success code
 * or any other failure is rethrown as a single exception built from the full message chain. Search
 * already fills each Person, so GetPerson returns its argument unchanged.
 */
using ScraperLib.Model.Enums;
using ScraperLib.Model.General.Object;
using ScraperLib.Model.Interface;
using ScraperLib.RestHttpClient;
using ScraperLib.Scrapers.TianApi.Model;
using ScraperLib.Tools.Extension;


namespace ScraperLib.Scrapers.TianApi
{
    internal class TianApiScraper(MyHttpClient httpClient) : ScraperAbstract(httpClient)
    {
        public override ScraperServerProvider ScraperServerProvider => ScraperServerProvider.TianApi;

        private const string SearchPersonUrl = "http://api.tianapi.com/starinfo/index";


        public override Person GetPerson(Person searchPerson)
        {
            return searchPerson;
        }

        public override List<Person> SearchPerson(string keyt)
        {
            return _SearchPerson(keyt);
        }


        private List<Person> _SearchPerson(string keyt)
        {
            List<Person> people = [];
            try
            {
                // The query carries the configured key and the percent-encoded name, so "a b" is
                // sent as "a%20b".
                var obj = GetHttpClient(true).GetJson<starinfoObject>($"{SearchPersonUrl}?key={Configuration.TianApi_ApiKey}&name={Uri.EscapeDataString(keyt)}")!;
                if (obj.code == 200)
                {
                    // A successful response is expected to carry newslist. A null array ends up in
                    // the catch below like any other failure.
                    foreach (var item in obj.newslist)
                    {
                        people.Add(ConvertTianApiPerson(item));
                    }
                }
                else
                {
                    throw new Exception(obj.msg);
                }
            }
            catch (Exception ex)
            {
                // Also catches the non-200 exception thrown above, so every failure surfaces as
                // one Exception whose message is the text from GetAllMessages.
                throw new Exception(ex.GetAllMessages());
            }
            return people;
        }

        /// <summary>
        /// Copies only the fields Person holds. Height, weight, school and the other record fields
        /// are not carried over.
        /// </summary>
        private Person ConvertTianApiPerson(Newslist newslist)
        {
            return new Person()
            {
                Name = newslist.name,
                Sex = newslist.sex,
                Country = newslist.nationality,
                Birthday = newslist.birthDate,
                PosterUrl = newslist.imageURL,
                Profession = newslist.occupation,
                Intro = newslist.desc,
                Constellation = newslist.constellation,
            };
        }
    }
}
