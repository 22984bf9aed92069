using eVideo.Data;
using eVideo.Server;
using eVideo.Server.Models.Config;

namespace eVideo.Tests.Program;

public class StartTests
{
    [Fact]
    public void InitializeDb_OnEmptyDataFolder_CreatesDatabasesAndUpgrades()
    {
        var dir = Directory.CreateTempSubdirectory("evideo").FullName + Path.DirectorySeparatorChar;
        AppContext.SetData("APP_CONTEXT_BASE_DIRECTORY", dir);

        Db.InitializeDb(new DbConfig());
        Db.UpgradeDatabase();

        Assert.True(File.Exists(Db.MainDb.ConnectionString));
        Assert.StartsWith(dir, Db.MainDb.ConnectionString);
        Assert.True(Db.MainDb.ORM.Queryable<eVideo.Server.Models.Patch>().Any());
    }
}
