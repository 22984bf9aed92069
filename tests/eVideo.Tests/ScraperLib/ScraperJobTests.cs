/*
 * Runs one search-and-detail job for each media type against canned responses. Each test checks
 * that the provider's JSON becomes the right model fields and that the requests carry the expected
 * URL, method and body. FakeSite is given a function from request URL to response text, and its
 * Requests list records every request in order, so index 0 is the search and index 1 is the detail
 * or lyric call. FakeSite.Client builds a client for a media type and provider on that site, and
 * the client is disposed at the end of each test.
 */
using ScraperLib.Model.Enums;
using ScraperLib.Model.General.Object;

namespace eVideo.Tests.ScraperLibTests;

/// <summary>每种刮削工作一例：站点的应答变成正确的模型</summary>
public class ScraperJobTests
{
    [Fact]
    public void TvShow_Bangumi_SearchAndDetails()
    {
        // Only URLs containing /search/subject/ get the search list. Every other URL, here the
        // detail call, gets the subject JSON.
        var site = new FakeSite(url => url.Contains("/search/subject/")
            ? """{"results":1,"list":[{"id":328609,"type":2,"name":"ぼっち・ざ・ろっく！","name_cn":"\u5b64\u72ec\u6447\u6eda\uff01","images":{"large":"https:\/\/lain.bgm.tv\/l.jpg"}}]}"""
            : """{"id":328609,"name":"ぼっち・ざ・ろっく！","name_cn":"孤独摇滚！","summary":"后藤一里","air_date":"2022-10-08","rating":{"score":9.1},"crt":[{"name_cn":"后藤一里","actors":[{"name":"青山吉能"}]}],"staff":[{"name":"斎藤圭一郎","jobs":["导演"]},{"name":"はまじあき","jobs":["原作"]}]}""");
        using var client = FakeSite.Client(ScraperMediaType.TvShow, ScraperServerProvider.Bangumi, site);

        var found = Assert.Single(client.SearchTvShow("孤独摇滚"));
        // Title comes from name_cn rather than name, and the escaped slashes in the image URL are
        // unescaped.
        Assert.Equal(("孤独摇滚！", 328609, "https://lain.bgm.tv/l.jpg"), (found.Title, found.Id, found.PosterUrl));
        var show = client.GetTvShow(found);

        // The detail request uses the id from the search result and asks for the large response
        // group.
        Assert.Equal("https://api.bgm.tv/subject/328609?responseGroup=large", site.Requests[1].Url);
        // Actors joins each character's name_cn with its actor's name using a slash. Directors
        // keeps only the staff whose jobs include 导演. The air date is kept whole as Year, and the
        // score becomes the string Rating.
        Assert.Equal(("孤独摇滚！", "后藤一里/青山吉能", "斎藤圭一郎", "9.1", "2022-10-08"),
            (show.Title, show.Actors, show.Directors, show.Rating, show.Year));
    }

    [Fact]
    public void TvShow_AniList_SearchKeepsAnUpcomingShowWithoutYear()
    {
        // Every request gets the same body. The first show has a null start year, and the second
        // has an empty cover but a full date.
        var site = new FakeSite(_ => """{"data":{"Page":{"media":[{"id":1,"title":{"native":"新番"},"coverImage":{"large":"https://s4.anilist.co/l.jpg"},"startDate":{"year":null,"month":null,"day":null}},{"id":2,"title":{"native":"旧番"},"coverImage":{"large":""},"startDate":{"year":2022,"month":10,"day":8}}]}}}""");
        using var client = FakeSite.Client(ScraperMediaType.TvShow, ScraperServerProvider.AniList, site);

        var found = client.SearchTvShow("番");

        // A null year does not drop the show; it gives an empty Year. A full date gives only its
        // year.
        Assert.Equal([("新番", ""), ("旧番", "2022")], found.Select(i => (i.Title, i.Year)));
    }

    [Fact]
    public void Person_So360_DecodesUnicodeAnswer()
    {
        // The title is Unicode-escaped while the other fields are plain text, so the test checks
        // that the escapes are decoded.
        var site = new FakeSite(_ => """{"code":0,"data":{"artist":{"title":"\u5468\u661f\u9a70","alias":"星爷","area":"中国香港","birth":"1962-06-22","xingzuo":"巨蟹座","cover":"https:\/\/p.ssl.qhimg.com\/a.jpg"}}}""");
        using var client = FakeSite.Client(ScraperMediaType.Person, ScraperServerProvider.So360, site);

        var person = client.GetPerson(Assert.Single(client.SearchPerson("周星驰")));

        // OhterName comes from alias, and Constellation comes from xingzuo.
        Assert.Equal(("周星驰", "星爷", "1962-06-22", "巨蟹座", "https://p.ssl.qhimg.com/a.jpg"),
            (person.Name, person.OhterName, person.Birthday, person.Constellation, person.PosterUrl));
    }

    [Fact]
    public void Comic_Bilibili_PostsSearchAndReadsDetails()
    {
        // The search title holds an em highlight tag that must be stripped, and the detail
        // evaluate field is wrapped in an HTML paragraph.
        var site = new FakeSite(url => url.Contains("/Search")
            ? """{"code":0,"data":{"list":[{"id":26470,"title":"<em class=\"keyword\">间谍</em>过家家","vertical_cover":"https://i0.hdslb.com/v.jpg","styles":["搞笑","日常"],"author_name":["远藤达哉"]}]}}"""
            : """{"code":0,"data":{"evaluate":"<p>间谍与杀手</p>","release_time":"2019-07-01"}}""");
        using var client = FakeSite.Client(ScraperMediaType.Comic, ScraperServerProvider.Bilibili, site);

        var comic = Assert.Single(client.SearchComic("间谍"));
        // OriginalId is the numeric id as a string, and the styles list is joined with a slash.
        Assert.Equal(("26470", "间谍过家家", "搞笑/日常", "远藤达哉"), (comic.OriginalId, comic.Title, comic.Genre, comic.Author));
        comic = client.GetComic(comic);

        // The search is sent as a POST. Its body carries key_word with the query percent-encoded
        // as UTF-8.
        Assert.Equal(HttpMethod.Post, site.Requests[0].Method);
        Assert.Contains("key_word=%E9%97%B4%E8%B0%8D", site.Requests[0].Body);
        // The detail body holds only comic_id, taken from OriginalId.
        Assert.Equal("comic_id=26470", site.Requests[1].Body);
        // Intro has the paragraph tags removed.
        Assert.Equal(("间谍与杀手", "2019-07-01"), (comic.Intro, comic.Year));
    }

    [Fact]
    public void Music_NetEasy_SearchAndLyrics()
    {
        // URLs containing /lyric get the lyric JSON, and every other URL gets the song search
        // result.
        var site = new FakeSite(url => url.Contains("/lyric")
            ? """{"code":200,"lrc":{"lyric":"[00:01.00]故事的小黄花"},"tlyric":{"lyric":"[00:01.00]little flower"}}"""
            : """{"code":200,"result":{"songs":[{"id":186016,"name":"晴天","ar":[{"id":6452,"name":"周杰伦"}],"al":{"id":18905,"name":"叶惠美","picUrl":"http://p1.music.126.net/a.jpg"}}]}}""");
        using var client = FakeSite.Client(ScraperMediaType.Music, ScraperServerProvider.NetEasy, site);

        var music = client.GetMusic(Assert.Single(client.SearchMusic("晴天")));

        // Artists is a list built from ar, and AlbumId comes from al.id.
        Assert.Equal(("晴天", "周杰伦", "叶惠美", 18905), (music.Title, music.Artists.Single(), music.Album, music.AlbumId));
        // The lyric request uses the song id from the search and sets the lv, kv and tv flags to
        // 1.
        Assert.Equal("http://music.163.com/api/song/lyric?id=186016&lv=1&kv=1&tv=1", site.Requests[1].Url);
        // lrc fills OriginalLyric, and tlyric fills Translatelyric.
        Assert.Equal(("[00:01.00]故事的小黄花", "[00:01.00]little flower"), (music.OriginalLyric, music.Translatelyric));
    }

    [Fact]
    public void Subtitle_Shooter_ListsFiles()
    {
        // The answer is a JSON array of entries, each with its own Files list.
        var site = new FakeSite(_ => """[{"Desc":"","Delay":0,"Files":[{"Ext":"srt","Link":"https://file.shooter.cn/a.srt"}]}]""");
        using var client = FakeSite.Client(ScraperMediaType.SubTitle, ScraperServerProvider.Shooter, site);

        Subtitle sub = client.GetSubtitle(Assert.Single(client.SearchSubtitle("Kungfu.Hustle.2004.mkv")));

        // Title echoes the file name that was searched for. Extension and DownloadUrl come from
        // the file's Ext and Link.
        Assert.Equal(("Kungfu.Hustle.2004.mkv", "srt", "https://file.shooter.cn/a.srt"), (sub.Title, sub.Extension, sub.DownloadUrl));
    }
}
