// 替身（stand-in）：FFME.Windows 包（程序集 ffme.win，命名空间 Unosquare.FFME）的 MediaElement。
// 渲染器不重写：播放交给 WPF 的 System.Windows.Media.MediaPlayer（只出声音，不进可视树）。
// MediaPlayer 属于创建它的调度线程，所有操作都转到该线程执行；Play/Pause/Stop/Close/Open 返回已完成的任务，
// 因为调用方在 UI 线程上用 GetAwaiter().GetResult() 同步等待。
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using Unosquare.FFME.Common;

namespace Unosquare.FFME
{
    /// <summary>
    /// 媒体播放控件（替身：基于 WPF MediaPlayer）
    /// </summary>
    public class MediaElement : INotifyPropertyChanged
    {
        private readonly MediaPlayer player;
        private readonly DispatcherTimer positionTimer;
        private MediaPlaybackState mediaState = MediaPlaybackState.Close;
        private bool isOpen;
        private bool isPlaying;
        private bool isAtEndOfStream;

        /// <summary>播放器建在应用程序的 UI 线程上（没有应用程序时建在当前线程上）</summary>
        public MediaElement()
        {
            var dispatcher = Application.Current?.Dispatcher ?? Dispatcher.CurrentDispatcher;
            player = dispatcher.Invoke(() => new MediaPlayer { Volume = 1.0 });
            player.MediaOpened += (s, e) => OnPropertyChanged(nameof(NaturalDuration));
            player.MediaEnded += (s, e) => OnMediaEnded();
            // A failure here only resets the open, playing and state values, and no event reports
            // the error, whereas FFME's MediaElement raises a MediaFailed event carrying it.
            player.MediaFailed += (s, e) =>
            {
                isOpen = false;
                SetPlaying(false);
                SetState(MediaPlaybackState.Close);
            };
            positionTimer = new DispatcherTimer(DispatcherPriority.Background, player.Dispatcher)
            {
                Interval = TimeSpan.FromMilliseconds(30)
            };
            positionTimer.Tick += (s, e) => OnPropertyChanged(nameof(Position));
        }

        #region 事件
        /// <summary>播放到结尾</summary>
        public event EventHandler MediaEnded;

        /// <summary>媒体已关闭</summary>
        public event EventHandler MediaClosed;

        /// <summary>播放状态已变更</summary>
        public event EventHandler<MediaStateChangedEventArgs> MediaStateChanged;

        /// <summary>属性值已变更（Position 在播放时定时通知）</summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region 设置
        /// <summary>打开媒体后的行为：Play 自动播放，Manual 等待调用 Play</summary>
        public MediaPlaybackState LoadedBehavior { get; set; } = MediaPlaybackState.Play;

        /// <summary>播放到结尾后的行为：Play 从头循环，其他值停在结尾</summary>
        public MediaPlaybackState LoopingBehavior { get; set; } = MediaPlaybackState.Pause;

        /// <summary>渲染选项</summary>
        public RendererOptions RendererOptions { get; } = new RendererOptions();
        #endregion

        #region 状态
        /// <summary>是否正在播放</summary>
        public bool IsPlaying => isPlaying;

        /// <summary>是否已打开媒体</summary>
        public bool IsOpen => isOpen;

        /// <summary>是否已播放到结尾</summary>
        public bool IsAtEndOfStream => isAtEndOfStream;

        /// <summary>当前播放位置</summary>
        public TimeSpan Position
        {
            get => OnPlayer(() => player.Position);
            set
            {
                OnPlayer(() =>
                {
                    player.Position = value;
                    var duration = NaturalDuration;
                    if (!duration.HasValue || value < duration.Value)
                        isAtEndOfStream = false;
                    return true;
                });
                OnPropertyChanged(nameof(Position));
            }
        }

        /// <summary>媒体时长（尚未打开完成时为 null）</summary>
        public TimeSpan? NaturalDuration =>
            OnPlayer(() => player.NaturalDuration.HasTimeSpan ? player.NaturalDuration.TimeSpan : (TimeSpan?)null);

        /// <summary>音量，0 到 1</summary>
        public double Volume
        {
            // Volume, Position and SpeedRatio are plain properties here that notify through
            // PropertyChanged, whereas in FFME's MediaElement they are dependency properties.
            get => OnPlayer(() => player.Volume);
            set
            {
                OnPlayer(() => player.Volume = Math.Clamp(value, 0.0, 1.0));
                OnPropertyChanged(nameof(Volume));
            }
        }

        /// <summary>播放速率，1 为正常速度</summary>
        public double SpeedRatio
        {
            get => OnPlayer(() => player.SpeedRatio);
            set
            {
                OnPlayer(() => player.SpeedRatio = Math.Max(0.0, value));
                OnPropertyChanged(nameof(SpeedRatio));
            }
        }
        #endregion

        #region 操作
        /// <summary>打开媒体；LoadedBehavior 为 Play 时随即播放</summary>
        public Task<bool> Open(Uri uri) => Task.FromResult(OnPlayer(() =>
        {
            player.Open(uri);
            // IsOpen turns true as soon as MediaPlayer.Open is called, before the media has
            // actually opened, and the result is true even if the file later fails, whereas FFME's
            // Open task reports whether opening succeeded.
            isOpen = true;
            isAtEndOfStream = false;
            SetPlaying(false);
            OnPropertyChanged(nameof(IsOpen));
            SetState(MediaPlaybackState.Stop);
            if (LoadedBehavior == MediaPlaybackState.Play)
                DoPlay();
            return true;
        }));

        /// <summary>播放（在结尾时从头播放）</summary>
        public Task<bool> Play() => Task.FromResult(OnPlayer(DoPlay));

        /// <summary>暂停</summary>
        public Task<bool> Pause() => Task.FromResult(OnPlayer(() =>
        {
            if (!isOpen) return false;
            player.Pause();
            SetPlaying(false);
            SetState(MediaPlaybackState.Pause);
            return true;
        }));

        /// <summary>停止并回到开头</summary>
        public Task<bool> Stop() => Task.FromResult(OnPlayer(() =>
        {
            if (!isOpen) return false;
            player.Stop();
            isAtEndOfStream = false;
            SetPlaying(false);
            SetState(MediaPlaybackState.Stop);
            OnPropertyChanged(nameof(Position));
            return true;
        }));

        /// <summary>关闭媒体并释放文件；关闭后触发 MediaClosed</summary>
        public Task<bool> Close() => Task.FromResult(OnPlayer(() =>
        {
            if (!isOpen) return false;
            player.Close();
            isOpen = false;
            isAtEndOfStream = false;
            SetPlaying(false);
            OnPropertyChanged(nameof(IsOpen));
            SetState(MediaPlaybackState.Close);
            MediaClosed?.Invoke(this, EventArgs.Empty);
            return true;
        }));
        #endregion

        private bool DoPlay()
        {
            if (!isOpen) return false;
            if (isAtEndOfStream)
            {
                player.Position = TimeSpan.Zero;
                isAtEndOfStream = false;
            }
            player.Play();
            SetPlaying(true);
            SetState(MediaPlaybackState.Play);
            return true;
        }

        private void OnMediaEnded()
        {
            isAtEndOfStream = true;
            if (LoopingBehavior == MediaPlaybackState.Play)
            {
                // 单曲循环：从头接着播放
                player.Position = TimeSpan.Zero;
                player.Play();
                isAtEndOfStream = false;
                MediaEnded?.Invoke(this, EventArgs.Empty);
                return;
            }
            SetPlaying(false);
            OnPropertyChanged(nameof(Position));
            MediaEnded?.Invoke(this, EventArgs.Empty);
            // 处理方没有换曲时，停在结尾
            if (isOpen && isAtEndOfStream)
                SetState(MediaPlaybackState.Pause);
        }

        private void SetPlaying(bool playing)
        {
            if (playing) positionTimer.Start(); else positionTimer.Stop();
            if (isPlaying == playing) return;
            isPlaying = playing;
            OnPropertyChanged(nameof(IsPlaying));
        }

        private void SetState(MediaPlaybackState state)
        {
            if (mediaState == state) return;
            mediaState = state;
            MediaStateChanged?.Invoke(this, new MediaStateChangedEventArgs(state));
        }

        private T OnPlayer<T>(Func<T> action) =>
            player.CheckAccess() ? action() : player.Dispatcher.Invoke(action);

        private void OnPropertyChanged(string name) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}
