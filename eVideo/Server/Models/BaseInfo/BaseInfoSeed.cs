/*
 * Creates the base-info tables used to translate scraped English names into Chinese and fills each
 * empty one from the built-in pipe-separated arrays. EnsureCreated first lets SqlSugar's CodeFirst
 * build the six tables, then inside a single transaction checks each table and, only when it has
 * no rows, splits every array entry on '|' and inserts one row per entry. The Countries array
 * feeds two tables and Languages feeds two, each mapping a different subset of fields. A failure
 * rolls back every insert made by the call and rethrows the exception.
 */
using SqlSugar;
using System.Linq;

namespace eVideo.Server.Models.BaseInfo
{
    /// <summary>
    /// 基础信息库的初始数据：程序不附带 BaseInfo.db，首次使用时建表并写入刮削窗口翻译所需的常用英文→中文对照
    /// </summary>
    internal static class BaseInfoSeed
    {
        // 国家/地区：两位字母代码|英文名（TMDB 的名称）|中文名；简称放在后面，便于先匹配全称
        private static readonly string[] Countries =
        {
            "CN|China|中国", "HK|Hong Kong|香港", "TW|Taiwan|台湾", "MO|Macao|澳门",
            "US|United States of America|美国", "GB|United Kingdom|英国", "JP|Japan|日本",
            "KR|South Korea|韩国", "KP|North Korea|朝鲜", "FR|France|法国", "DE|Germany|德国",
            "IT|Italy|意大利", "ES|Spain|西班牙", "CA|Canada|加拿大", "AU|Australia|澳大利亚",
            "NZ|New Zealand|新西兰", "IN|India|印度", "RU|Russia|俄罗斯", "TH|Thailand|泰国",
            "SG|Singapore|新加坡", "MY|Malaysia|马来西亚", "ID|Indonesia|印度尼西亚",
            "PH|Philippines|菲律宾", "VN|Vietnam|越南", "TR|Turkey|土耳其", "IR|Iran|伊朗",
            "MX|Mexico|墨西哥", "BR|Brazil|巴西", "AR|Argentina|阿根廷", "SE|Sweden|瑞典",
            "DK|Denmark|丹麦", "NO|Norway|挪威", "FI|Finland|芬兰", "NL|Netherlands|荷兰",
            "BE|Belgium|比利时", "IE|Ireland|爱尔兰", "CH|Switzerland|瑞士", "AT|Austria|奥地利",
            "PL|Poland|波兰", "CZ|Czech Republic|捷克", "HU|Hungary|匈牙利", "GR|Greece|希腊",
            "PT|Portugal|葡萄牙", "IL|Israel|以色列", "EG|Egypt|埃及", "ZA|South Africa|南非",
            "US|USA|美国", "GB|UK|英国",
        };

        // 语言：两位字母代码|英文名|本地名（TMDB 的名称）|中文名
        private static readonly string[] Languages =
        {
            "en|English|English|英语", "zh|Mandarin|普通话|普通话", "cn|Cantonese|广州话 / 廣州話|粤语",
            "ja|Japanese|日本語|日语", "ko|Korean|한국어/조선말|韩语", "fr|French|Français|法语",
            "de|German|Deutsch|德语", "es|Spanish|Español|西班牙语", "it|Italian|Italiano|意大利语",
            "ru|Russian|Pусский|俄语", "pt|Portuguese|Português|葡萄牙语", "hi|Hindi|हिन्दी|印地语",
            "th|Thai|ภาษาไทย|泰语", "ar|Arabic|العربية|阿拉伯语", "nl|Dutch|Nederlands|荷兰语",
            "sv|Swedish|svenska|瑞典语", "da|Danish|Dansk|丹麦语", "no|Norwegian|Norsk|挪威语",
            "fi|Finnish|suomi|芬兰语", "pl|Polish|Polski|波兰语", "tr|Turkish|Türkçe|土耳其语",
            "vi|Vietnamese|Tiếng Việt|越南语", "id|Indonesian|Bahasa indonesia|印尼语",
            "ms|Malay|Bahasa melayu|马来语", "el|Greek|ελληνικά|希腊语", "he|Hebrew|עִבְרִית|希伯来语",
            "fa|Persian|فارسی|波斯语", "cs|Czech|Český|捷克语", "hu|Hungarian|Magyar|匈牙利语",
            "uk|Ukrainian|Український|乌克兰语", "la|Latin|Latin|拉丁语",
        };

        // 影视类型：英文名（TMDB）|中文名；组合类型放在前面，以免先匹配到其中的单个类型
        private static readonly string[] Genres =
        {
            "Action & Adventure|动作冒险", "Sci-Fi & Fantasy|科幻奇幻", "War & Politics|战争政治",
            "Science Fiction|科幻", "TV Movie|电视电影", "Action|动作", "Adventure|冒险", "Animation|动画",
            "Comedy|喜剧", "Crime|犯罪", "Documentary|纪录", "Drama|剧情", "Family|家庭", "Fantasy|奇幻",
            "History|历史", "Horror|恐怖", "Music|音乐", "Mystery|悬疑", "Romance|爱情", "Thriller|惊悚",
            "War|战争", "Western|西部", "Kids|儿童", "News|新闻", "Reality|真人秀", "Soap|肥皂剧", "Talk|脱口秀",
        };

        // 城市：城市英文名（小写）|州/省英文名|城市中文名|州/省中文名
        private static readonly string[] Cities =
        {
            "los angeles|california|洛杉矶|加利福尼亚州", "san francisco|california|旧金山|加利福尼亚州",
            "new york city|new york|纽约|纽约州", "chicago|illinois|芝加哥|伊利诺伊州",
            "houston|texas|休斯敦|得克萨斯州", "philadelphia|pennsylvania|费城|宾夕法尼亚州",
            "london|england|伦敦|英格兰", "edinburgh|scotland|爱丁堡|苏格兰",
            "toronto|ontario|多伦多|安大略省", "vancouver|british columbia|温哥华|不列颠哥伦比亚省",
            "sydney|new south wales|悉尼|新南威尔士州", "melbourne|victoria|墨尔本|维多利亚州",
            "paris|île-de-france|巴黎|法兰西岛", "tokyo|tokyo|东京|东京都", "seoul|seoul|首尔|首尔",
            "beijing|beijing|北京|北京", "shanghai|shanghai|上海|上海", "taipei|taiwan|台北|台湾",
        };

        /// <summary>
        /// 建立六张表（已存在则补齐列），表中没有数据时写入初始数据
        /// </summary>
        internal static void EnsureCreated(SqlSugarScope orm)
        {
            // Must come before the Any checks below, because those checks query these tables.
            orm.CodeFirst.InitTables(typeof(CountryCode), typeof(ISO3166), typeof(ISO639), typeof(Language), typeof(VideoGenre), typeof(City));

            // One transaction spans all six tables, so a call either commits all of its seeding or
            // none of it.
            orm.BeginTran();
            try
            {
                // Each table is checked on its own, and a table with even one row is skipped, so
                // entries added to the arrays later never reach a database that is already seeded.
                // Example: "CN|China|中国" splits into Code CN, En China, Cn 中国.
                if (!orm.Queryable<CountryCode>().Any())
                    foreach (var f in Countries.Select(i => i.Split('|')))
                        orm.Insertable(new CountryCode { Code = f[0], En = f[1], Cn = f[2] }).ExecuteCommand();

                // The same country entries are mapped to the ISO 3166 columns; because US and GB
                // each appear twice in the array, this table also gets two rows for each of them.
                if (!orm.Queryable<ISO3166>().Any())
                    foreach (var f in Countries.Select(i => i.Split('|')))
                        orm.Insertable(new ISO3166 { TwoLetterCode = f[0], Name = f[1], SimplifiedChineseName = f[2] }).ExecuteCommand();

                // Field 0, the code, is dropped for this table. Example: "ja|Japanese|日本語|日语"
                // yields En Japanese, Original 日本語, Cn 日语.
                if (!orm.Queryable<Language>().Any())
                    foreach (var f in Languages.Select(i => i.Split('|')))
                        orm.Insertable(new Language { En = f[1], Original = f[2], Cn = f[3] }).ExecuteCommand();

                // ISO 639 rows store the code together with the Chinese name from field 3, not the
                // English name.
                if (!orm.Queryable<ISO639>().Any())
                    foreach (var f in Languages.Select(i => i.Split('|')))
                        orm.Insertable(new ISO639 { Code = f[0], Name = f[3] }).ExecuteCommand();

                // Rows are inserted one at a time in array order, so the combined genres listed
                // first receive lower IDs than the single genres that follow them.
                if (!orm.Queryable<VideoGenre>().Any())
                    foreach (var f in Genres.Select(i => i.Split('|')))
                        orm.Insertable(new VideoGenre { en = f[0], cn = f[1] }).ExecuteCommand();

                // City and state names are stored exactly as written in the array, for example
                // "new york city" with the state "new york".
                if (!orm.Queryable<City>().Any())
                    foreach (var f in Cities.Select(i => i.Split('|')))
                        orm.Insertable(new City { name = f[0], state = f[1], cn_name = f[2], cn_state = f[3] }).ExecuteCommand();

                orm.CommitTran();
            }
            catch
            {
                // Undoes every insert made by this call, then rethrows so the caller still sees
                // the original exception.
                orm.RollbackTran();
                throw;
            }
        }
    }
}
