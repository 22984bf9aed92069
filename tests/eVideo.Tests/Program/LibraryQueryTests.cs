using eVideo.Data;
using eVideo.Data.Enum.Base;
using eVideo.Data.Model;
using eVideo.MediaCenter;
using eVideo.Server;
using eVideo.Server.Models;
using eVideo.Server.QueryHelper;
using Newtonsoft.Json;
using SqlSugar;
using static eVideo.Tests.Program.LibraryMediaTests;

namespace eVideo.Tests.Program;

/// <summary>
/// The video manager's query; video channels; the private lock; a mistake the add-movie job checks for.
/// </summary>
[Collection(ProgramCollection.Name)]
public class LibraryQueryTests
{
    [Fact]
    public void VideoManager_QueryByKeywordGenreYearRangeAndRating()
    {
        string key = U("查");
        var a = AddVideo(new Video { Name = key + "甲", Genres = ["动作", "科幻"], Year = "2005", Rating = 8.5 });
        AddVideo(new Video { Name = key + "乙", Genres = ["动作"], Year = "2015", Rating = 6 });
        AddVideo(new Video { Name = key + "丙", Genres = ["科幻"], Year = "2008", Rating = 9.5 });

        // The keyword limits the results to the three videos made here.
        var query = new QueryVideoHelper { WhereKeytword = key, IsOrder = true, OrderByType = OrderByType.Desc };
        Assert.Equal(3, query.GetSugarQueryable().Count());
        query.WhereObj.Type = "科幻";
        // Bounds may come reversed. "2010-2000" covers 2005 and 2008, and with the genre 科幻 that
        // leaves 甲 and 丙.
        query.WhereObj.Year = "2010-2000";
        // "9-8" keeps 甲 (8.5) and drops 丙 (9.5).
        query.WhereVideoNumber = "9-8";
        Assert.Equal(a.ID, Assert.Single(query.GetSugarQueryable().ToList()).ID);
        query.WhereVideoNumber = "8-9.5"; // 上限带小数
        // With "8-9.5", both 8.5 and 9.5 fall in range, giving 2.
        Assert.Equal(2, query.GetSugarQueryable().Count());
        query.ReSetWhere();
        // ReSetWhere clears the keyword as well. Other tests share the table, hence at least
        // three.
        Assert.True(query.GetSugarQueryable().Count() >= 3);
    }

    [Fact]
    public void Channels_DefaultBar_EditedChannelFilesLoadInstead_CustomCounted()
    {
        var bar = VideoChannelCenter.GetChanenlDefaultList(false);
        // With false, the bar is built from ChannelDefault alone, one channel for each '/' part.
        Assert.Equal(VideoChannelCenter.ChannelDefault.Split('/'), bar.Select(i => i.Name));
        Assert.True(bar.Single(i => i.Name == "私密").IsOnlyPrivate);

        // 频道管理保存的文件（VideoChannelCenter.SaveChannel 写入的 JSON；该方法要 WPF）取代默认设置
        string path = AppPathInfo.GetVideoChannelPath("纪录");
        var channel = VideoChannelCenter.GetOrCreateChannel(false, "纪录");
        channel.ChannelMainKeyt = "纪录/自然";
        File.WriteAllText(path, JsonConvert.SerializeObject(channel));
        // With true, the saved JSON replaces the default key.
        Assert.Equal("纪录/自然", VideoChannelCenter.GetChanenlDefaultList(true).Single(i => i.Name == "纪录").ChannelMainKeyt);
        File.WriteAllText(path, "{"); // 损坏的文件：用默认设置
        // "纪录/记录" is this channel's default key, so getting it back shows the unreadable file was
        // ignored.
        Assert.Equal("纪录/记录", VideoChannelCenter.GetOrCreateChannel(true, "纪录").ChannelMainKeyt);
        File.Delete(path);

        int count = VideoChannelCenter.GetChannelCostomCount();
        var custom = VideoChannelCenter.GetOrCreateCostomDefaultChannel(false);
        custom.Name = U("频道");
        custom.ChannelMainKeyt = "科幻/奇幻";
        path = AppPathInfo.GetVideoChannelCostomPath(custom.Name);
        File.WriteAllText(path, JsonConvert.SerializeObject(custom));
        // Each custom channel JSON file counts once.
        Assert.Equal(count + 1, VideoChannelCenter.GetChannelCostomCount());
        var loaded = VideoChannelCenter.GetOrCreateCostomDefaultChannel(true, custom.Name);
        // A channel loaded from the custom path is flagged as custom.
        Assert.True(loaded.IsCostomChannel);
        Assert.Equal("科幻/奇幻", loaded.ChannelMainKeyt);
        File.Delete(path);
    }

    [Fact]
    public void PrivateLock_SetValidateChangeAndRemove()
    {
        // This clears any password left by other tests so the test starts without one.
        Db.MainDb.DeleteUserPassword();
        Assert.False(Db.MainDb.UserIsHasPassword());

        Db.MainDb.SetUserPassword("一二三");
        Assert.True(Db.MainDb.UserIsHasPassword());
        Assert.True(Db.MainDb.ValidateUserPassword("一二三"));
        Assert.False(Db.MainDb.ValidateUserPassword("一二"));

        // 修改：先验证旧密码
        Assert.True(Db.MainDb.ValidateUserPassword("一二三"));
        Db.MainDb.SetUserPassword("new");
        Assert.True(Db.MainDb.ValidateUserPassword("new"));
        Assert.False(Db.MainDb.ValidateUserPassword("一二三"));
        // A new password replaces the stored one, and the User table keeps a single row.
        Assert.Equal(1, Db.MainDb.ORM.Queryable<User>().Count());

        Db.MainDb.DeleteUserPassword();
        Assert.False(Db.MainDb.UserIsHasPassword());
        // After removal, even the last password no longer validates.
        Assert.False(Db.MainDb.ValidateUserPassword("new"));
    }

    [Fact]
    public void AddMovie_MissingFile_ReadingItsInfoSaysSo()
    {
        string path = Path.Combine(ProgramData.NewFolder(), "gone.mkv");
        // Without isForce a missing file gives null. With it the call throws, and the message
        // names the path.
        Assert.Null(VideoCenter.GetMovieInfo(path));
        var error = Assert.Throws<ArgumentException>(() => VideoCenter.GetMovieInfo(path, isForce: true));
        Assert.Equal($"{path}文件不存在", error.Message);
    }
}
