using CommunityToolkit.Mvvm.ComponentModel;
using System;

namespace eVideo.Server.Models.Json
{
    /// <summary>
    /// 剧集的一集（存于 TvShowInfo.Seasons 的 JSON 中）
    /// </summary>
    public class Episode : ObservableObject
    {
        // 集序号（从1开始）
        public int Index { get; set; }
        // 标题（文件名）
        public string Title { get; set; }
        // 简介
        public string Intro { get; set; }
        // 文件路径
        public string FilePath { get; set; }
        // 文件扩展名
        public string FileExtension { get; set; }
        // 文件大小
        public long FileLength { get; set; }
        // 时长
        public TimeSpan? Duration { get; set; }
        // 视频编码
        public string VideoFormat { get; set; }
        // 音频编码
        public string AudioFormat { get; set; }
        // 字幕编码
        public string SubtitleFormat { get; set; }
        // 画面宽度
        public int Width { get; set; }
        // 画面高度
        public int Height { get; set; }

        /// <summary>
        /// 缩略图路径
        /// </summary>
        public string Poster { get; set => SetProperty(ref field, value); }
    }
}
