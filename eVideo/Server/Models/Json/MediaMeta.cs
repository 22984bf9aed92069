/*
 * Holds the FFProbe analysis of a video file, with the primary streams and full stream lists typed
 * by FFMpegCore, and ToString turns it into a one-line summary.
 */
using FFMpegCore;
using System;
using System.Collections.Generic;
using System.Linq;

namespace eVideo.Server.Models.Json
{
    /// <summary>
    /// 视频文件的媒体信息（FFProbe 分析结果，存于 MovieInfo.MetaData 的 JSON 中）
    /// </summary>
    public class MediaMeta
    {
        // 时长
        public TimeSpan Duration { get; set; }
        // 容器格式
        public MediaFormat Format { get; set; }
        // 主视频流
        public VideoStream PrimaryVideoStream { get; set; }
        // 主音频流
        public AudioStream PrimaryAudioStream { get; set; }
        // 主字幕流
        public SubtitleStream PrimarySubtitleStream { get; set; }
        // 全部视频流
        public List<VideoStream> VideoStreams { get; set; } = new();
        // 全部音频流
        public List<AudioStream> AudioStreams { get; set; } = new();
        // 全部字幕流
        public List<SubtitleStream> SubtitleStreams { get; set; } = new();

        /// <summary>
        /// 简要说明：时长、分辨率与各流编码
        /// </summary>
        public override string ToString()
        {
            // Duration always comes first. The escaped colons are literal separators, and hh
            // prints only the hours component, so whole days are dropped. Example: 1 h 5 min 9 s
            // prints "时长 01:05:09", and the parts are joined with " | ".
            var parts = new List<string> { $"时长 {Duration:hh\\:mm\\:ss}" };
            if (PrimaryVideoStream != null)
                parts.Add($"视频 {PrimaryVideoStream.CodecName?.ToUpper()} {PrimaryVideoStream.Width}x{PrimaryVideoStream.Height}");
            // The audio and subtitle sections are skipped when their lists are null or empty, and
            // a null codec name leaves an empty slot between the slashes.
            if (AudioStreams?.Any() == true)
                parts.Add("音频 " + string.Join("/", AudioStreams.Select(i => i.CodecName?.ToUpper())));
            // Subtitles show their language and fall back to the codec name when no language is
            // set.
            if (SubtitleStreams?.Any() == true)
                parts.Add("字幕 " + string.Join("/", SubtitleStreams.Select(i => i.Language ?? i.CodecName)));
            return string.Join(" | ", parts);
        }
    }
}
