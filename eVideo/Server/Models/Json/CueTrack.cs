using System;

namespace eVideo.Server.Models.Json
{
    /// <summary>
    /// 整轨音乐（带 .cue 索引）中的一条音轨（存于 Music.CueTracks 的 JSON 中）
    /// </summary>
    public class CueTrack
    {
        // 音轨号
        public int Index { get; set; }
        // 标题
        public string Title { get; set; }
        // 艺术家
        public string Artist { get; set; }
        // 时长
        public TimeSpan TimeIndex { get; set; }
    }
}
