/*
 * Builds folder trees of small text files, each holding its own relative path. It scans them with
 * ScanClient in file or folder mode and checks which paths are reported and which folders the scan
 * index lists as changed. It also checks how an NFO and images are found next to each result, how
 * removed and changed folders are detected, and FolderManager's saved folder lists and channels.
 * The index remembers folders between scans: a second scan of an unchanged tree reports nothing.
 * For this reason each test starts from a new folder from ProgramData.NewFolder.
 */
using System.Collections.Concurrent;
using eVideo.Data;
using eVideo.Data.Enum.Base;
using eVideo.Data.Model;
using eVideo.MediaCenter;
using eVideo.Server.Models;

namespace eVideo.Tests.Program;

/// <summary>
/// 影视目录扫描：ScanClient 以 ScanVideo.StarMovie/StarTvShow 所用的选项扫描，
/// 对每个结果按 ScanVideo.Insert 的方式找 NFO 与海报；目录索引与失效目录检查。
/// </summary>
[Collection(ProgramCollection.Name)]
public class FilesScanTests
{
    /// <summary>
    /// Only the file's name and extension matter to the scan; the content just makes the file
    /// non-empty.
    /// </summary>
    private static string Make(string root, string relative)
    {
        var path = Path.Combine(root, relative);
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        File.WriteAllText(path, relative);
        return path;
    }

    /// <summary>
    /// Both lists are sorted so the assertions do not depend on the order in which the callback
    /// runs. ChangedFolders is read only after the scan task has finished.
    /// </summary>
    private static List<string> Scan(MediaType type, ScanMode mode, string folder, out List<string> changed)
    {
        var found = new ConcurrentBag<string>(); // 回调在多个任务上同时执行
        using var client = new ScanClient(new ScanClientOption(type, mode, found.Add, GlobalConstValue.VideoExtend, new CancellationTokenSource()));
        client.Star([folder]).Wait();
        changed = client.ChangedFolders.Order().ToList();
        return found.Order().ToList();
    }

    [Fact]
    public void ScanMovieFolder_FindsVideosWithTheirNfoAndPoster_ThenOnlyChangedFolders()
    {
        var root = ProgramData.NewFolder();
        var film = Make(root, "Film (2019)/Film.mp4");
        var filmNfo = Make(root, "Film (2019)/Film.nfo");
        var poster = Make(root, "Film (2019)/poster.jpg");
        var fanart = Make(root, "Film (2019)/Film-fanart.jpg");
        var other = Make(root, "Other/other.MKV");
        var otherNfo = Make(root, "Other/movie.nfo");
        Make(root, "Other/notes.txt");
        var clip = Make(root, "Other/Extras/clip.ts");

        var found = Scan(MediaType.Movie, ScanMode.File, root, out var changed);

        // Only video extensions are reported, upper-case .MKV included, while the .nfo, .jpg and
        // .txt files are not. Sorted, the Film folder comes first, and in Other the Extras folder
        // comes before other.MKV.
        Assert.Equal([film, clip, other], found);
        // On a first scan the root and every folder below it count as changed, four in all.
        Assert.Equal(new[] { root, Path.Combine(root, "Film (2019)"), Path.Combine(root, "Other"), Path.Combine(root, "Other", "Extras") }.Order(), changed);
        // ScanVideo.Insert：先 movie.nfo，再同名 nfo，再目录内任一 nfo
        string Nfo(string p) => VideoNfoCenter.GetNFOFilePath(new Video { VideoType = VideoDBType.Movie, Path = p });
        Assert.Equal(filmNfo, Nfo(film));
        Assert.Equal(otherNfo, Nfo(other));
        // clip.ts lies in Extras, which has no NFO of its own. The movie.nfo in the parent Other
        // folder is not used, so the result is an empty string.
        Assert.Equal("", Nfo(clip));
        // poster.jpg and Film-fanart.jpg are found for the film; Other has no poster, so an empty
        // string comes back for it.
        Assert.Equal(poster, VideoCenter.GetTMMVideoImage(film, false, TMMImageRuleType.PosterInSingle));
        Assert.Equal(fanart, VideoCenter.GetTMMVideoImage(film, false, TMMImageRuleType.FanArtInSingle));
        Assert.Equal("", VideoCenter.GetTMMVideoImage(other, false, TMMImageRuleType.PosterInSingle));

        // 索引记下各目录的修改时间：未变动的目录不再扫描
        Assert.Empty(Scan(MediaType.Movie, ScanMode.File, root, out changed));
        // The first scan has recorded every folder's time, so nothing counts as changed on the
        // second.
        Assert.Empty(changed);
        Directory.SetLastWriteTime(Path.Combine(root, "Other"), DateTime.Now.AddHours(-1));
        // Only the folder whose time now differs is scanned again. clip.ts in Extras is not
        // reported again, because Extras itself is unchanged.
        Assert.Equal([other], Scan(MediaType.Movie, ScanMode.File, root, out changed));
        Assert.Equal([Path.Combine(root, "Other")], changed);

        // 处理某个文件时出错（如入库失败）：该目录的任务也算结束，扫描不会一直等下去
        var failing = ProgramData.NewFolder();
        // The callback below throws for every file; the 30-second Wait returning true shows that
        // Star still completes. Task.Run lets the timeout apply even if Star blocked before
        // returning its task.
        Make(failing, "Bad/bad.mp4");
        using var client = new ScanClient(new ScanClientOption(MediaType.Movie, ScanMode.File, _ => throw new IOException("入库失败"), GlobalConstValue.VideoExtend, new CancellationTokenSource()));
        Assert.True(Task.Run(() => client.Star([failing])).Wait(TimeSpan.FromSeconds(30)));
    }

    [Fact]
    public void ScanTvShowFolder_ReportsEachShowFolderWithContent_AndItsNfo()
    {
        var root = ProgramData.NewFolder();
        // Show A keeps its episode directly in the show folder and has two NFOs; Show B keeps its
        // episode in a season folder.
        var showA = Path.GetDirectoryName(Make(root, "Show A/S01E01.mkv"))!;
        Make(root, "Show A/extra.nfo");
        var showANfo = Make(root, "Show A/tvshow.nfo");
        Make(root, "Show B/Season 1/E01.mkv");
        var showB = Path.Combine(root, "Show B");
        var showBNfo = Make(root, "Show B/show.nfo");
        // The empty folder has no video, so folder mode does not report it.
        Directory.CreateDirectory(Path.Combine(root, "Empty"));

        // Folder mode reports the show folders themselves, not the files or season folders below
        // them.
        var found = Scan(MediaType.TvShow, ScanMode.Folder, root, out _);

        Assert.Equal([showA, showB], found);
        string Nfo(string p) => VideoNfoCenter.GetNFOFilePath(new Video { VideoType = VideoDBType.TVShow, Path = p });
        // Of the two NFOs in Show A, tvshow.nfo is chosen over extra.nfo.
        Assert.Equal(showANfo, Nfo(showA));
        // Show B's only NFO has another name and sits at show level, and it is still found for the
        // show.
        Assert.Equal(showBNfo, Nfo(showB));
    }

    [Fact]
    public void ScanInvalidFoldersByDbIndex_FindsRemovedAndChangedFolders_AndAMissingLibraryFolderIsReported()
    {
        var root = ProgramData.NewFolder();
        Make(root, "A/a.mp4");
        Make(root, "B/b.mp4");
        Make(root, "C/c.mp4");
        // This first scan records A, B and C in the index.
        Scan(MediaType.Movie, ScanMode.File, root, out _);

        Directory.Delete(Path.Combine(root, "A"), true);
        Directory.SetLastWriteTime(Path.Combine(root, "B"), DateTime.Now.AddHours(-1));
        // The root's time is set explicitly so it surely differs from the recorded one. C is left
        // alone, so it should be in neither list.
        Directory.SetLastWriteTime(root, DateTime.Now.AddHours(-1));
        ScanIndex.ScanInvalidFoldersByDbIndex(MediaType.Movie, root, out var invalid, out var changed);

        // Only the deleted folder is reported as invalid.
        Assert.Equal([Path.Combine(root, "A")], invalid);
        Assert.Equal(new[] { root, Path.Combine(root, "B") }.Order(), changed.Order());

        // 整个媒体目录不在了：扫描不报文件，只把它报为变动目录（随后检查其中的失效影片）
        Directory.Delete(root, true);
        // With the root gone, the scan reports no files but lists the root as changed.
        Assert.Empty(Scan(MediaType.Movie, ScanMode.File, root, out changed));
        Assert.Equal([root], changed);
    }

    [Fact]
    public void FolderManager_SavesFolders_AndOffersTheShownOnesAsChannels()
    {
        // These are the program's own settings files. Their text is kept first and restored in
        // finally, or the file is deleted if it did not exist, so the test leaves them as it found
        // them.
        var movieJson = FolderManager.GetFolderManagerJsonPath(MediaType.Movie);
        var tvJson = FolderManager.GetFolderManagerJsonPath(MediaType.TvShow);
        var saved = new[] { movieJson, tvJson }.ToDictionary(p => p, p => File.Exists(p) ? File.ReadAllText(p) : null);
        try
        {
            // The second movie folder sets IsShowChannel to false and leaves IsEnable at its
            // default.
            FolderManager.SaveFolderManagerItems(MediaType.Movie, [
                new FolderManagerItem { FolderPath = "/媒体/电影", FolderName = "电影", IsEnable = true, IsPrivate = true, MediaType = MediaType.Movie },
                new FolderManagerItem { FolderPath = "/媒体/预告", FolderName = "预告", IsShowChannel = false, MediaType = MediaType.Movie }]);
            FolderManager.SaveFolderManagerItems(MediaType.TvShow, [
                new FolderManagerItem { FolderPath = "/媒体/剧集", FolderName = "剧集", IsEnable = true, MediaType = MediaType.TvShow }]);

            var movies = FolderManager.GetFolderManagerItems(MediaType.Movie);
            Assert.Equal(["/媒体/电影", "/媒体/预告"], movies.Select(i => i.FolderPath));
            // The flags read back as saved; IsEnable is false when it was not set.
            Assert.True(movies[0].IsEnable && movies[0].IsPrivate && !movies[1].IsEnable);

            var channels = FolderManager.GetFolderChannel();
            // The trailer folder, with IsShowChannel false, gives no channel. The TV folder does
            // not set IsShowChannel, so it is shown by default. Movie channels come before TV
            // channels.
            Assert.Equal(["电影", "剧集"], channels.Select(c => c.Title));
            Assert.Equal([MediaType.Movie, MediaType.TvShow], channels.Select(c => c.MediaType));
            Assert.Equal([true, false], channels.Select(c => c.IsPrivate));
        }
        finally
        {
            foreach (var (path, text) in saved)
                if (text == null) File.Delete(path); else File.WriteAllText(path, text);
        }
    }
}
