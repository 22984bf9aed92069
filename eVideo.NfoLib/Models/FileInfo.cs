namespace eVideo.NfoLib.Models;

/// <summary>
/// Stream details of one media file, written by NfoBuilder under fileinfo/streamdetails for movies.
/// </summary>
public class FileInfo
{
    /// <summary>
    /// 视频编码
    /// </summary>
    public string? VideoCodec { get; set; }

    /// <summary>
    /// 视频纵横比例 1.78:1
    /// </summary>
    public string? VideoAspect { get; set; }

    /// <summary>
    /// 视频高度
    /// </summary>
    public int VideoHeight { get; set; }
    /// <summary>
    /// 视频宽度
    /// </summary>
    public int VideoWidth { get; set; }


    public double VideoFrameRate { get; set; }



    /// <summary>
    /// 视频长度
    /// </summary>
    public int Duration { get; set; }

    /// <summary>
    /// MovieNfo fills this as Duration * 60, so a Duration of 120 gives 7200.
    /// </summary>
    public int DurationInSeconds { get; set; }


    /// <summary>
    /// 音频编码
    /// </summary>
    public string? AudioCodec { get; set; }

    public int AudioChannels { get; set; }
    
    /// <summary>
    /// 音频语言
    /// </summary>

    public string? AudioLanguage { get; set; }
    /// <summary>
    /// 音频比特率
    /// </summary>
    public long AudioBitRate { get; set; }

    /// <summary>
    /// Written to the NFO as sampleratehz.
    /// </summary>
    public int AudioSampleRateHz { get; set; }
    /// <summary>
    /// 字幕语言
    /// </summary>
    public string? SubtitleLanguage { get; set; }
}
