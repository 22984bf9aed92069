using eVideo.Server;
using eVideo.Server.Models.Config;

namespace eVideo.Tests.Program;

/// <summary>
/// The program keeps its data beside the executable (AppPathInfo) and opens its databases once (Db.InitializeDb):
/// every test of the program runs in this one collection, on one temporary data folder that starts empty.
/// </summary>
public sealed class ProgramData
{
    public ProgramData()
    {
        // The trailing separator makes the StartsWith checks match only paths inside this folder,
        // not a sibling whose name merely begins the same.
        Folder = Directory.CreateTempSubdirectory("evideo").FullName + Path.DirectorySeparatorChar;
        // This must come before Db.InitializeDb so the database paths resolve into the temporary
        // folder instead of beside the test executable.
        AppContext.SetData("APP_CONTEXT_BASE_DIRECTORY", Folder);
        Db.InitializeDb(new DbConfig());
        Db.UpgradeDatabase();
    }

    public string Folder { get; }

    /// <summary>A new empty folder for a test's own files.</summary>
    public static string NewFolder() => Directory.CreateTempSubdirectory("evideo-files").FullName;
}

[CollectionDefinition(Name)]
public class ProgramCollection : ICollectionFixture<ProgramData>
{
    public const string Name = "program";
}
