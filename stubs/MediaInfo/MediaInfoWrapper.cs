// 替身（stand-in）：MediaInfo.Wrapper 包的 MediaInfoWrapper，只含 MovieNfo.GetMediaInfo 读取的成员；
// 真正的读取交给 FFMpegCore 的 FFProbe（需要系统里的 ffprobe）。
using FFMpegCore;
using Microsoft.Extensions.Logging;

namespace MediaInfo;

/// <summary>
/// 媒体文件信息（由 ffprobe 读出）
/// </summary>
public class MediaInfoWrapper
{
    public MediaInfoWrapper(string filePath, ILogger logger)
    {
        try
        {
            var analysis = FFProbe.Analyse(filePath);
            var video = analysis.PrimaryVideoStream;
            var audio = analysis.PrimaryAudioStream;

            Width = video?.Width ?? 0;
            Height = video?.Height ?? 0;
            VideoCodec = video?.CodecName ?? "";
            Framerate = video?.FrameRate ?? 0;
            AspectRatio = video == null ? "" : $"{video.DisplayAspectRatio.Width}:{video.DisplayAspectRatio.Height}";
            // 调用方按“分钟”使用（DurationInSeconds = Duration * 60）
            Duration = (int)Math.Round(analysis.Duration.TotalMinutes);

            AudioCodec = audio?.CodecName ?? "";
            AudioRate = audio?.BitRate ?? 0;
            AudioChannels = audio?.Channels ?? 0;
            AudioSampleRate = audio?.SampleRateHz ?? 0;

            AudioStreams = analysis.AudioStreams.Select(s => new LanguageStream(s.Language)).ToList();
            Subtitles = analysis.SubtitleStreams.Select(s => new LanguageStream(s.Language)).ToList();
            Success = video != null || audio != null;
        }
        catch (Exception ex)
        {
            logger.LogWarning(ex, "ffprobe failed for {File}", filePath);
            Success = false;
        }
    }

    public bool Success { get; }

    public int Width { get; }

    public int Height { get; }

    /// <summary>时长（分钟）</summary>
    public int Duration { get; }

    public string AspectRatio { get; } = "";

    public string VideoCodec { get; } = "";

    public double Framerate { get; }

    public string AudioCodec { get; } = "";

    public long AudioRate { get; }

    public int AudioChannels { get; }

    public int AudioSampleRate { get; }

    public IReadOnlyList<LanguageStream> AudioStreams { get; } = [];

    public IReadOnlyList<LanguageStream> Subtitles { get; } = [];
}

/// <summary>
/// 带语言的流（音轨、字幕）
/// </summary>
public record LanguageStream(string? Language);
