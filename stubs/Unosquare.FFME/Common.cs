// 替身（stand-in）：FFME.Windows 包（程序集 ffme.win，命名空间 Unosquare.FFME.Common）的播放状态、状态事件参数与渲染选项。
using System;

namespace Unosquare.FFME.Common
{
    /// <summary>
    /// 播放状态
    /// </summary>
    public enum MediaPlaybackState
    {
        /// <summary>由代码控制（加载后不自动播放）</summary>
        Manual,
        /// <summary>播放中</summary>
        Play,
        /// <summary>已关闭</summary>
        Close,
        /// <summary>已暂停</summary>
        Pause,
        /// <summary>已停止</summary>
        Stop,
    }

    /// <summary>
    /// 播放状态变更事件参数
    /// </summary>
    public class MediaStateChangedEventArgs : EventArgs
    {
        public MediaStateChangedEventArgs(MediaPlaybackState mediaState) => MediaState = mediaState;

        /// <summary>当前状态</summary>
        public MediaPlaybackState MediaState { get; }
    }

    /// <summary>
    /// 音频渲染选项（替身经 MediaPlayer 输出音频，这些选项只被保存）
    /// </summary>
    public class RendererOptions
    {
        /// <summary>关闭音频同步</summary>
        public bool AudioDisableSync { get; set; }

        /// <summary>使用旧式音频输出</summary>
        public bool UseLegacyAudioOut { get; set; }
    }
}
