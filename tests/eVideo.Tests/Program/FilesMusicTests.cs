/*
 * Generates short sine-wave audio files with ffmpeg in fresh folders, then calls ScanClient,
 * MusicCenter.GetMusicByFile and Db.MusicDb the way the music folder window does. The tests check
 * tag reading, album merging, re-reading a changed file and reading a CUE sheet. The collection
 * attribute puts these tests in ProgramCollection, and xUnit runs tests of one collection one
 * after another, so they do not run at the same time against the shared databases.
 */
using System.Collections.Concurrent;
using System.Diagnostics;
using eVideo.Data;
using eVideo.Data.Enum.Base;
using eVideo.MediaCenter;
using eVideo.Server;
using eVideo.Tools.Comparer;

namespace eVideo.Tests.Program;

/// <summary>
/// 音乐目录扫描与检查：按 MusicFolderManagerWindow.ScanMusicFolder / Check 的顺序调用扫描、MusicCenter 与 MusicDb。
/// </summary>
[Collection(ProgramCollection.Name)]
public class FilesMusicTests
{
    /// <summary>用 ffmpeg 生成测试文件</summary>
    internal static void Ffmpeg(string arguments)
    {
        // -v error keeps stderr to real errors, and -y lets a later call overwrite an existing
        // file, as the check test does. Stderr is read to the end before WaitForExit so that a
        // full pipe cannot block ffmpeg, and it becomes the failure message.
        var ffmpeg = Process.Start(new ProcessStartInfo("ffmpeg", "-v error -y " + arguments) { RedirectStandardError = true })!;
        var error = ffmpeg.StandardError.ReadToEnd();
        ffmpeg.WaitForExit();
        Assert.True(ffmpeg.ExitCode == 0, error);
    }

    /// <summary>
    /// tags holds extra ffmpeg arguments placed before the output path, for example -metadata
    /// title=..., so the file carries those tags.
    /// </summary>
    private static string Sine(string path, int seconds, string tags)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        Ffmpeg($"-f lavfi -i sine=duration={seconds} {tags} \"{path}\"");
        return path;
    }

    [Fact]
    public void ScanMusicFolder_ReadsTagsIntoMusic_AndMergesTheAlbum()
    {
        var root = ProgramData.NewFolder();
        // The album name gets a GUID because the music database is shared with other tests, and
        // the queries below filter on it.
        var album = "专辑" + Guid.NewGuid().ToString("N");
        // Track 10 has a title and an artist tag joined with &. Track 2 has neither a title tag
        // nor a second artist.
        Sine(Path.Combine(root, "CD", "Track 10.mp3"), 2, $"-metadata title=十 -metadata artist=甲&乙 -metadata album={album}");
        Sine(Path.Combine(root, "CD", "Track 2.mp3"), 1, $"-metadata artist=丙 -metadata album={album}");

        var files = new ConcurrentBag<string>();
        // The bag is used because the scan callback may be called from several tasks at once.
        using (var scan = new ScanClient(new ScanClientOption(MediaType.Music, ScanMode.File, files.Add, GlobalConstValue.MusicExtend, new CancellationTokenSource())))
            scan.Star([root]).Wait();
        var list = files.ToList();
        // The natural name order puts Track 2 before Track 10, where a plain character comparison
        // would put 10 first. Insert order, and so ID order, follows this.
        list.Sort(new FileNameSysComparer());
        foreach (var file in list)
        {
            // Files already stored under the same path are skipped, so they are not inserted
            // twice.
            if (Db.MusicDb.GetQueryable().Any(i => i.Path == file)) continue;
            var music = MusicCenter.GetMusicByFile(file);
            Db.MusicDb.GetInsertable(music).ExecuteCommand();
            // The track is inserted first, and then InsertAlbum creates its album or merges it
            // into an existing one.
            Db.MusicDb.InsertAlbum(music);
        }

        var stored = Db.MusicDb.GetQueryable().Where(i => i.Album == album).OrderBy(i => i.ID).ToList();
        // Track 2 has no title tag, so its file name without extension is used.
        Assert.Equal(["Track 2", "十"], stored.Select(m => m.Title)); // 无标题时用文件名；按文件名自然顺序加入
        var ten = stored[1];
        // The artist tag joined with & is expected to be split into two artists.
        Assert.Equal(["甲", "乙"], ten.Artists);
        Assert.Equal(Path.Combine(root, "CD"), ten.Folder);
        Assert.Equal(".mp3", ten.ExtenSion);
        // Duration is text in minutes and seconds: the 2-second clip gives 00:02.
        Assert.Equal("00:02", ten.Duration);
        Assert.True(ten.BitRate > 0 && ten.SampleRate > 0);
        var albums = Db.MusicDb.GetQueryableAlbum().Where(a => a.Title == album).ToList();
        // A single album carries the artists of both tracks in insertion order: Track 2's artist
        // first, then the two from Track 10.
        Assert.Equal(["丙", "甲", "乙"], Assert.Single(albums).Artists);
    }

    [Fact]
    public void CheckMusic_ReReadsAChangedFile_AndAMissingFileIsNotUpdated()
    {
        var path = Sine(Path.Combine(ProgramData.NewFolder(), "song.mp3"), 1, "-metadata title=旧名");
        var music = MusicCenter.GetMusicByFile(path);
        // ExecuteReturnIdentity gives the new row's key; it is stored in ID so the later update
        // and lookups find this row.
        music.ID = Db.MusicDb.GetInsertable(music).ExecuteReturnIdentity();

        // ffmpeg rewrites the same file with a new title. The write time is then moved an hour
        // ahead so that it surely differs from the stored LastWriteTime.
        Sine(path, 1, "-metadata title=新名");
        File.SetLastWriteTime(path, DateTime.Now.AddHours(1));
        // The test expects true when the file changed, and the row then holds the new title and
        // the file's new write time.
        Assert.True(Db.MusicDb.UpdateReGetFileInfo(music));

        var updated = Db.MusicDb.GetQueryable().First(i => i.ID == music.ID);
        Assert.Equal("新名", updated.Title);
        // The times are compared in the s format, which drops fractions of a second.
        Assert.Equal(File.GetLastWriteTime(path).ToString("s"), updated.LastWriteTime?.ToString("s"));

        File.Delete(path);
        // With the file gone the call returns false, and the stored row keeps the title it had.
        Assert.False(Db.MusicDb.UpdateReGetFileInfo(updated));
        Assert.Equal("新名", Db.MusicDb.GetQueryable().First(i => i.ID == music.ID).Title);
    }

    [Fact]
    public void WavWithCueSheet_TakesTitleArtistAndTracksFromTheCue()
    {
        // A 6-second WAV with no tags; the CUE file next to it has the same base name.
        var wav = Sine(Path.Combine(ProgramData.NewFolder(), "live.wav"), 6, "");
        // CUE times are minutes:seconds:frames, so track 2 starts 4 seconds in, inside the
        // 6-second file. Only the disc has a performer and a title, track 1 has only a title, and
        // track 2 has only a performer.
        File.WriteAllText(Path.ChangeExtension(wav, ".cue"), """
            PERFORMER "乐队"
            TITLE "现场"
            FILE "live.wav" WAVE
              TRACK 01 AUDIO
                TITLE "开场"
                INDEX 01 00:00:00
              TRACK 02 AUDIO
                PERFORMER "嘉宾"
                INDEX 01 00:04:00
            """);

        var music = MusicCenter.GetMusicByFile(wav);

        // Title and Album are expected to come from the disc TITLE, and Artists from the disc
        // PERFORMER.
        Assert.Equal("现场", music.Title);
        Assert.Equal("现场", music.Album);
        Assert.Equal(["乐队"], music.Artists);
        // A track with no TITLE gets 未知, a track with no PERFORMER takes the disc performer, and
        // Index is the TRACK number.
        Assert.Equal([("开场", "乐队", 1), ("未知", "嘉宾", 2)], music.CueTracks.Select(t => (t.Title, t.Artist, t.Index)));
    }
}
