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
/// The video library page's channel, folder-channel, search, sort and paging; the video manager's query;
/// video channels; the private lock; a mistake the add-movie job checks for.
/// </summary>
[Collection(ProgramCollection.Name)]
public class LibraryQueryTests
{
    /// <summary>
    /// The query PageVideoMainPanelViewModel.BuilderQuerySQL builds for a channel, a folder channel and a search
    /// (its view model needs WPF to be made), paged as SqlSugarJumpHelper.GetPage pages it.
    /// </summary>
    private static List<Video> Page(VideoChannel channel, FolderChannel folder, string search, int index, int size, out int total, out int pages)
    {
        var where = new Expressionable<Video>();
        where.And(i => i.ID > 0);
        where.AndIF(channel.ChannelLoadType == VideoChannelLoadType.OnlyMovie, i => i.VideoType != VideoDBType.TVShow);
        where.AndIF(channel.ChannelLoadType == VideoChannelLoadType.OnlyTV, i => i.VideoType == VideoDBType.TVShow);
        where.AndIF(channel.IsOnlyLove, i => i.IsLove == true);
        if (!string.IsNullOrEmpty(channel.ChannelMainKeyt))
        {
            var keys = new Expressionable<Video>();
            foreach (var item in channel.ChannelMainKeyt.Split('/'))
                keys = keys.OrIF(!string.IsNullOrWhiteSpace(item?.Trim()), i => i.Genres.ToString().Contains(item.Trim()));
            where.And(keys.ToExpression());
        }
        where.And(new Expressionable<Video>().Or(i => i.Path.StartsWith(folder.FolderPath)).ToExpression());
        if (!string.IsNullOrEmpty(search))
            where.And(i => i.Name.Contains(search) || i.Path.Contains(search) || i.SubNames.ToString().Contains(search));
        total = pages = 0;
        return Db.MainDb.ORM.Queryable<Video>().Where(where.ToExpression()).OrderBy(i => i.ID, OrderByType.Desc).ToPageList(index, size, ref total, ref pages);
    }

    [Fact]
    public void VideoLibrary_ChannelFolderChannelSearchSortAndPaging()
    {
        string root = ProgramData.NewFolder();
        var folder = new FolderChannel { Title = "目录", FolderPath = root, MediaType = MediaType.Movie }; // 文件频道（FolderManager.GetFolderChannel）

        var ids = new List<int>();
        for (int n = 1; n <= 5; n++)
            ids.Add(AddVideo(new Video { VideoType = VideoDBType.Movie, Name = $"片{n}", Path = $"{root}/{n}.mkv", Genres = [n % 2 == 0 ? "纪录片" : "剧情"], IsLove = n == 5 }).ID);
        int tv = AddVideo(new Video { VideoType = VideoDBType.TVShow, Name = "剧", Path = root + "/tv", Genres = ["纪录片"] }).ID;
        AddVideo(new Video { VideoType = VideoDBType.Movie, Name = "片1", Path = ProgramData.NewFolder() + "/1.mkv" });

        var all = VideoChannelCenter.GetOrCreateChannel(false, "全部影片");
        Assert.Equal([tv, ids[4], ids[3]], Page(all, folder, null, 1, 3, out int total, out int pages).Select(i => i.ID));
        Assert.Equal((6, 2), (total, pages));
        Assert.Equal([ids[2], ids[1], ids[0]], Page(all, folder, null, 2, 3, out _, out _).Select(i => i.ID));

        Assert.Equal([ids[3], ids[1]], Page(VideoChannelCenter.GetOrCreateChannel(false, "纪录"), folder, null, 1, 10, out _, out _).Select(i => i.ID).Where(i => i != tv));
        Assert.Equal([tv], Page(VideoChannelCenter.GetOrCreateChannel(false, "剧集"), folder, null, 1, 10, out _, out _).Select(i => i.ID));
        Assert.Equal(5, Page(VideoChannelCenter.GetOrCreateChannel(false, "电影"), folder, null, 1, 10, out _, out _).Count);
        Assert.Equal([ids[4]], Page(VideoChannelCenter.GetOrCreateChannel(false, "最爱"), folder, null, 1, 10, out _, out _).Select(i => i.ID));
        Assert.Equal([ids[2]], Page(all, folder, "片3", 1, 10, out _, out _).Select(i => i.ID));
    }

    [Fact]
    public void VideoManager_QueryByKeywordGenreYearRangeAndRating()
    {
        string key = U("查");
        var a = AddVideo(new Video { Name = key + "甲", Genres = ["动作", "科幻"], Year = "2005", Rating = 8.5 });
        AddVideo(new Video { Name = key + "乙", Genres = ["动作"], Year = "2015", Rating = 6 });
        AddVideo(new Video { Name = key + "丙", Genres = ["科幻"], Year = "2008", Rating = 9.5 });

        var query = new QueryVideoHelper { WhereKeytword = key, IsOrder = true, OrderByType = OrderByType.Desc };
        Assert.Equal(3, query.GetSugarQueryable().Count());
        query.WhereObj.Type = "科幻";
        query.WhereObj.Year = "2010-2000";
        query.WhereVideoNumber = "9-8";
        Assert.Equal(a.ID, Assert.Single(query.GetSugarQueryable().ToList()).ID);
        query.ReSetWhere();
        Assert.True(query.GetSugarQueryable().Count() >= 3);
    }

    [Fact]
    public void Channels_DefaultBar_EditedChannelFilesLoadInstead_CustomCounted()
    {
        var bar = VideoChannelCenter.GetChanenlDefaultList(false);
        Assert.Equal(VideoChannelCenter.ChannelDefault.Split('/'), bar.Select(i => i.Name));
        Assert.True(bar.Single(i => i.Name == "私密").IsOnlyPrivate);

        // 频道管理保存的文件（VideoChannelCenter.SaveChannel 写入的 JSON；该方法要 WPF）取代默认设置
        string path = AppPathInfo.GetVideoChannelPath("纪录");
        var channel = VideoChannelCenter.GetOrCreateChannel(false, "纪录");
        channel.ChannelMainKeyt = "纪录/自然";
        File.WriteAllText(path, JsonConvert.SerializeObject(channel));
        Assert.Equal("纪录/自然", VideoChannelCenter.GetChanenlDefaultList(true).Single(i => i.Name == "纪录").ChannelMainKeyt);
        File.WriteAllText(path, "{"); // 损坏的文件：用默认设置
        Assert.Equal("纪录/记录", VideoChannelCenter.GetOrCreateChannel(true, "纪录").ChannelMainKeyt);
        File.Delete(path);

        int count = VideoChannelCenter.GetChannelCostomCount();
        var custom = VideoChannelCenter.GetOrCreateCostomDefaultChannel(false);
        custom.Name = U("频道");
        custom.ChannelMainKeyt = "科幻/奇幻";
        path = AppPathInfo.GetVideoChannelCostomPath(custom.Name);
        File.WriteAllText(path, JsonConvert.SerializeObject(custom));
        Assert.Equal(count + 1, VideoChannelCenter.GetChannelCostomCount());
        var loaded = VideoChannelCenter.GetOrCreateCostomDefaultChannel(true, custom.Name);
        Assert.True(loaded.IsCostomChannel);
        Assert.Equal("科幻/奇幻", loaded.ChannelMainKeyt);
        File.Delete(path);
    }

    [Fact]
    public void PrivateLock_SetValidateChangeAndRemove()
    {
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
        Assert.Equal(1, Db.MainDb.ORM.Queryable<User>().Count());

        Db.MainDb.DeleteUserPassword();
        Assert.False(Db.MainDb.UserIsHasPassword());
        Assert.False(Db.MainDb.ValidateUserPassword("new"));
    }

    [Fact]
    public void AddMovie_MissingFile_ReadingItsInfoSaysSo()
    {
        string path = Path.Combine(ProgramData.NewFolder(), "gone.mkv");
        Assert.Null(VideoCenter.GetMovieInfo(path));
        var error = Assert.Throws<ArgumentException>(() => VideoCenter.GetMovieInfo(path, isForce: true));
        Assert.Equal($"{path}文件不存在", error.Message);
    }
}
