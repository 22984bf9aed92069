/*
 * Makes a 2-second video with ffmpeg and inserts a Video row for it. It then stores the video's
 * file info and a poster in the program's image cache, and calls ExportNfoWithImages three times:
 * a first export, an export that does not overwrite, and an export after the video file has been
 * deleted. The nine boolean arguments are positional and are passed exactly as shown.
 */
using eVideo.Data;
using eVideo.Data.Enum.Base;
using eVideo.MediaCenter;
using eVideo.NfoLib;
using eVideo.Server;
using eVideo.Server.Models;

namespace eVideo.Tests.Program;

/// <summary>
/// 导出 NFO 及图集：VideoNfoCenter.ExportNfoWithImages 读影片、其文件信息（MovieInfoDb）与缓存的海报，写到影片旁。
/// </summary>
[Collection(ProgramCollection.Name)]
public class FilesNfoTests
{
    [Fact]
    public void ExportNfoWithImages_WritesNfoWithFileInfoAndPosterBesideTheMovie_NotForAMissingFile()
    {
        var folder = ProgramData.NewFolder();
        var path = Path.Combine(folder, "Film.mp4");
        FilesMusicTests.Ffmpeg($"-f lavfi -i testsrc=size=160x120:rate=5 -t 2 -pix_fmt yuv420p \"{path}\"");
        // The ABCDE grade C is set so the test can check how the exported Mpaa is filled.
        var video = new Video
        {
            Name = "流浪地球", VideoType = VideoDBType.Movie, Path = path, Year = "2019", ABCDE = "C",
            Genres = ["科幻"], Actors = ["吴京", "屈楚萧"], GroupName = "流浪地球系列",
        };
        // 与 MainDb.SaveVideoWithMovieInfo 相同：写入影片，再存文件信息与海报
        video.ID = Db.MainDb.ORM.Insertable(video).ExecuteReturnIdentity();
        // Saving the MovieInfo read from the clip gives the NFO the width and height checked
        // below.
        Db.MovieInfoDb.SaveMovieInfo(VideoCenter.GetMovieInfo(path), video);
        // These bytes are arbitrary; they are compared after being copied to poster.jpg.
        byte[] poster = [0xFF, 0xD8, 1, 2, 3];
        File.WriteAllBytes(AppPathInfo.GetVideoItemImagePathByID(VideoGetImagePathMode.Poster, video.ID), poster);

        Assert.True(VideoNfoCenter.ExportNfoWithImages(video, true, false, true, false, true, false, true, false, false));

        // After the first export the folder holds exactly three files, and the NFO is named
        // movie.nfo, not after the video file.
        Assert.Equal(["Film.mp4", "movie.nfo", "poster.jpg"], Directory.GetFiles(folder).Select(Path.GetFileName).Order());
        Assert.Equal(poster, File.ReadAllBytes(Path.Combine(folder, "poster.jpg")));
        var nfo = new MovieNfo();
        Assert.True(nfo.ParseNfo(Path.Combine(folder, "movie.nfo")));
        // The grade C is expected to come out as US:PG-13 in Mpaa, and GroupName is expected as
        // SeriesName.
        Assert.Equal(("流浪地球", 2019, "US:PG-13", "流浪地球系列"), (nfo.Title, nfo.Year, nfo.Mpaa, nfo.SeriesName));
        Assert.Equal(["科幻"], nfo.Genres);
        Assert.Equal(["吴京", "屈楚萧"], nfo.Actors);
        // The size comes from the stored MovieInfo, which is the 160x120 that ffmpeg rendered.
        Assert.Equal((160, 120), (nfo.FileInfo.VideoWidth, nfo.FileInfo.VideoHeight));

        // 不覆盖时已有的海报留着，其后的背景图照样导出
        File.WriteAllBytes(AppPathInfo.GetVideoItemImagePathByID(VideoGetImagePathMode.Background, video.ID), poster);
        // The cached background image is exported next to the movie as thumb.jpg.
        Assert.True(VideoNfoCenter.ExportNfoWithImages(video, false, false, true, false, true, false, false, false, false));
        Assert.Equal(poster, File.ReadAllBytes(Path.Combine(folder, "thumb.jpg")));
        File.Delete(Path.Combine(folder, "thumb.jpg"));

        // 影片文件已不在：不导出
        File.Delete(path);
        File.Delete(Path.Combine(folder, "movie.nfo"));
        // With the video and its NFO deleted, the call returns false and writes nothing; only the
        // poster from the first export is left.
        Assert.False(VideoNfoCenter.ExportNfoWithImages(video, true, false, true, false, true, false, true, false, true));
        Assert.Equal(["poster.jpg"], Directory.GetFiles(folder).Select(Path.GetFileName));
    }
}
