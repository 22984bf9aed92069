using eVideo.Data;
using eVideo.Server;
using eVideo.Server.Models;

namespace eVideo.Tests.Program;

[Collection(ProgramCollection.Name)]
public class StartTests(ProgramData data)
{
    [Fact]
    public void InitializeDb_OnEmptyDataFolder_CreatesEveryDatabaseAndUpgrades()
    {
        // The main database's connection string is a file path, so it must lie inside the
        // fixture's folder.
        Assert.StartsWith(data.Folder, Db.MainDb.ConnectionString);
        Assert.True(File.Exists(Db.MainDb.ConnectionString));
        // 每个副数据库在首次使用时建表
        Assert.False(Db.MusicDb.GetQueryable().Any());
        Assert.False(Db.PersonDb.GetQueryable().Any());
        Assert.False(Db.PhotoDb.GetQueryable().Any());
        Assert.False(Db.MovieInfoDb.GetQueryable().Any());
        Assert.False(Db.TvShowInfoDb.GetQueryable().Any());
        Assert.False(Db.WebVideoDb.GetQueryable().Any());
        Assert.False(Db.BookDb.GetQueryable().Any());
        // These names must match the sub-database file names, and this loop must run after the
        // queries above that make the files exist.
        foreach (var db in new[] { "music", "person", "photo", "movie", "tvshow", "webvideo", "book" })
            Assert.True(File.Exists(AppPathInfo.GetLocalSubDBFilePath(db)), db);
        // 升级补丁已全部登记
        Assert.Equal(7, Db.MainDb.ORM.Queryable<Patch>().Count());
    }
}
