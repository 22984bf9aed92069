/*
 * Needs ffmpeg on the PATH. It renders a 60-second 160x120 clip from lavfi test sources, with
 * H.264 video and AAC audio, then checks what MovieNfo.GetMediaInfo reads into MediaPath and
 * FileInfo.
 */
using System.Diagnostics;
using eVideo.NfoLib;

namespace eVideo.Tests.NfoLib;

public class MediaInfoTests
{
    [Fact]
    public void GetMediaInfo_ReadsGeneratedVideo()
    {
        var path = Path.Combine(Directory.CreateTempSubdirectory("media").FullName, "clip.mp4");
        var ffmpeg = Process.Start(new ProcessStartInfo("ffmpeg",
            $"-v error -f lavfi -i testsrc=size=160x120:rate=5 -f lavfi -i sine=sample_rate=8000 -t 60 -c:v libx264 -c:a aac -y \"{path}\"")
        { RedirectStandardError = true })!;
        ffmpeg.WaitForExit();
        // A nonzero exit code means the clip was not written, so the test stops here.
        Assert.Equal(0, ffmpeg.ExitCode);

        var nfo = new MovieNfo();
        nfo.GetMediaInfo(path);

        Assert.Equal(path, nfo.MediaPath);
        Assert.Equal(160, nfo.FileInfo.VideoWidth);
        Assert.Equal(120, nfo.FileInfo.VideoHeight);
        Assert.Equal("h264", nfo.FileInfo.VideoCodec);
        Assert.Equal("aac", nfo.FileInfo.AudioCodec);
        // Duration is expected in whole minutes: 60 seconds gives 1, while DurationInSeconds keeps
        // 60.
        Assert.Equal(1, nfo.FileInfo.Duration);
        Assert.Equal(60, nfo.FileInfo.DurationInSeconds);
    }
}
