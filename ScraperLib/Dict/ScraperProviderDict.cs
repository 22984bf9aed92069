using ScraperLib.Model.Enums;
using ScraperLib.Model.Interface;
using ScraperLib.RestHttpClient;
using ScraperLib.Scrapers.A4k;
using ScraperLib.Scrapers.AniList;
using ScraperLib.Scrapers.Assrt;
using ScraperLib.Scrapers.Baidu;
using ScraperLib.Scrapers.Bangumi;
using ScraperLib.Scrapers.Bilibili;
using ScraperLib.Scrapers.GFriends;
using ScraperLib.Scrapers.Huo720;
using ScraperLib.Scrapers.KuGou;
using ScraperLib.Scrapers.KuWo;
using ScraperLib.Scrapers.MaoYan;
using ScraperLib.Scrapers.MiNi4k;
using ScraperLib.Scrapers.MTime;
using ScraperLib.Scrapers.NetEasy;
using ScraperLib.Scrapers.QQ;
using ScraperLib.Scrapers.Shooter;
using ScraperLib.Scrapers.So360;
using ScraperLib.Scrapers.TianApi;
using ScraperLib.Scrapers.TMDb;
using ScraperLib.Scrapers.WMDb;
using static ScraperLib.Model.Enums.ScraperMediaType;

namespace ScraperLib.Dict
{
    /// <summary>
    /// 服务提供者 → 刮削器类及其所支持的媒体类型（豆瓣没有刮削器）
    /// </summary>
    internal static class ScraperProviderDict
    {
        internal record Entry(ScraperServerProvider Provider, Func<MyHttpClient, ScraperAbstract> Create, ScraperMediaType[] MediaTypes);

        /// <summary>按此顺序列出；排在前面的是缺省</summary>
        internal static readonly IReadOnlyList<Entry> Entries =
        [
            new(ScraperServerProvider.TMDb, h => new TMDbScarper(h), [Movie, TvShow, Person, Series]),
            new(ScraperServerProvider.TianApi, h => new TianApiScraper(h), [Person]),
            new(ScraperServerProvider.So360, h => new So360Scraper(h), [Movie, TvShow, Person]),
            new(ScraperServerProvider.MiNi4k, h => new MiNi4kScraper(h), [Movie, TvShow, Person]),
            new(ScraperServerProvider.BaiDuBaiKe, h => new BaiKeScraper(h), [Movie, TvShow, Person, Book, Album]),
            new(ScraperServerProvider.Bangumi, h => new BangumiScraper(h), [Movie, TvShow]),
            new(ScraperServerProvider.Bilibili, h => new BilibiliScraper(h), [Movie, TvShow, Comic]),
            new(ScraperServerProvider.AniList, h => new AniListScraper(h), [Movie, TvShow]),
            new(ScraperServerProvider.Shooter, h => new ShooterScraper(h), [SubTitle]),
            new(ScraperServerProvider.MaoYan, h => new MaoYanScraper(h), [Movie, TvShow]),
            new(ScraperServerProvider.Huo720, h => new Huo720Scraper(h), [Movie, TvShow]),
            new(ScraperServerProvider.GFriends, h => new GFriendsScraper(h), [Person]),
            new(ScraperServerProvider.MTime, h => new MTimeScraper(h), [Movie, TvShow, Person]),
            new(ScraperServerProvider.WMDb, h => new WMDbScraper(h), [Movie, TvShow]),
            new(ScraperServerProvider.KuGou, h => new KuGouScraper(h), [Music]),
            new(ScraperServerProvider.KuWo, h => new KuWoScraper(h), [Music]),
            new(ScraperServerProvider.NetEasy, h => new NetEasyScraper(h), [Music, Album, Person, Book]),
            new(ScraperServerProvider.Tencent, h => new QQScraper(h), [Music, Book, Comic]),
            new(ScraperServerProvider.Assrt, h => new AssrtScraper(h), [SubTitle]),
            new(ScraperServerProvider.A4k, h => new A4kScraper(h), [SubTitle]),
        ];

        /// <summary>支持某媒体类型的条目</summary>
        internal static IEnumerable<Entry> For(ScraperMediaType mediaType) => Entries.Where(i => i.MediaTypes.Contains(mediaType));
    }
}
