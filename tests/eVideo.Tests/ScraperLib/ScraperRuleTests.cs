using ScraperLib.Model.Enums;
using ScraperLib.Tools;
using ScraperLib.Tools.Extension;
using ScraperConvert = ScraperLib.Tools.Convert;

namespace eVideo.Tests.ScraperLibTests;

/// <summary>刮削工作所依赖的规则</summary>
public class ScraperRuleTests
{
    /// <summary>
    /// Every request throws, so these checks pass only if picking providers never touches the
    /// network.
    /// </summary>
    private static readonly FakeSite Offline = new(_ => throw new HttpRequestException("offline"));

    [Fact]
    public void Provider_ChoiceAndFallback()
    {
        using var book = FakeSite.Client(ScraperMediaType.Book, ScraperServerProvider.DouBan, Offline);
        Assert.Equal([ScraperServerProvider.BaiDuBaiKe, ScraperServerProvider.NetEasy, ScraperServerProvider.Tencent],
            book.ScraperCollection.Select(i => i.ScraperServerProvider));
        Assert.Equal(ScraperServerProvider.BaiDuBaiKe, book.ScraperServerProvider); // 豆瓣无刮削器，TMDB 不支持图书：取第一个
        // A book client must refuse a comic search.
        Assert.Throws<NotSupportedException>(() => book.SearchComic("x"));

        using var person = FakeSite.Client(ScraperMediaType.Person, ScraperServerProvider.DouBan, Offline);
        // For people the same unusable choice falls back to TMDb instead.
        Assert.Equal(ScraperServerProvider.TMDb, person.ScraperServerProvider);

        using var tv = FakeSite.Client(ScraperMediaType.TVShow, ScraperServerProvider.TMDb, Offline);
        // TVShow must be normalized to TvShow.
        Assert.Equal(ScraperMediaType.TvShow, tv.ScraperMediaType);
        // A value cast from the music-only enum must still pick the matching scraper.
        using var songs = FakeSite.Client(ScraperMediaType.Music, (ScraperServerProvider)ScraperLibMusicProvider.KuWo, Offline);
        Assert.Equal(["酷狗", "酷我", "网易云", "QQ"], songs.ScraperCollection.Select(i => i.ScraperProviderName));
        Assert.Equal("酷我", songs.ScraperCollection.Single(i => i.ScraperServerProvider == songs.ScraperServerProvider).ScraperProviderName);
    }

    [Fact]
    public void Headers_PerScraper_AndCancelRenews()
    {
        var site = new FakeSite(url => url.Contains("kuwo")
            ? """{"code":200,"data":{"list":[{"rid":1,"name":"晴天","artist":"周杰伦","albumid":"9"}]}}"""
            : """{"code":200,"result":{"songs":[{"id":2,"name":"晴天"}]}}""");
        using var client = FakeSite.Client(ScraperMediaType.Music, ScraperServerProvider.KuWo, site);

        // The album id arrives as the string "9" and must parse to 9.
        Assert.Equal(9, client.SearchMusic("晴天").Single().AlbumId);
        // Switching provider on the same client must swap headers, so the second request carries
        // no cookie from the first.
        client.ScraperServerProvider = ScraperServerProvider.NetEasy;
        client.SearchMusic("晴天");

        var (kuwo, netEasy) = (site.Requests[0].Headers, site.Requests[1].Headers);
        Assert.Equal("www.kuwo.cn", kuwo.Host);
        Assert.StartsWith("kw_token=", kuwo.GetValues("Cookie").Single());
        Assert.Equal("MC41S9A5DV", kuwo.GetValues("csrf").Single());
        Assert.False(netEasy.Contains("Cookie"));
        Assert.Equal("https://music.163.com/", netEasy.Referrer!.ToString());

        // Cancelling must replace the token source, leaving the client usable.
        var cts = client.HttpClient.CancellationTokenSource;
        cts.Cancel();
        Assert.False(client.HttpClient.CancellationTokenSource.IsCancellationRequested);
    }

    [Fact]
    public void Text_SimplifiedChinese_Unicode_Constellation()
    {
        Assert.Equal("周星驰 刘德华 张国荣 梁朝伟", "周星馳 劉德華 張國榮 梁朝偉".ToSimplifiedChinese());
        Assert.Equal("周星驰 \\x", EncodingConvert.Unicode2String("\\u5468\\u661f\\u9a70 \\x"));
        // Dec 22 and Jan 19 fall in one sign, Jan 20 in the next; (0, 0) gives "".
        Assert.Equal(["巨蟹座", "摩羯座", "摩羯座", "水瓶座", ""],
            new[] { (6, 22), (12, 22), (1, 19), (1, 20), (0, 0) }.Select(d => ScraperConvert.ConvertDateToConstellation(d.Item1, d.Item2)));
        // IsChinese needs every character Chinese; IsHasChinese needs just one.
        Assert.True("周星驰".IsChinese() && !"Stephen 周".IsChinese() && "Stephen 周".IsHasChinese());
    }
}
