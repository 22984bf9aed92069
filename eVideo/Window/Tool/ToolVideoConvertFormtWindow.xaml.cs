/*
 * Converts one video file to another container with FFmpeg through FFMpegCore, either copying the
 * streams or re-encoding them with codecs chosen per format. The start handler checks the paths,
 * reads the duration with FFProbe, then runs the processor with a progress callback and a
 * cancellation token. ConvertCancel also marks that a conversion is running: the cancel button and
 * OnClosing act on it, and the finally block clears and disposes it. A single instance is created
 * on first use and reset when the window closes.
 */
using eVideo.Data;
using eVideo.MediaCenter;
using eVideo.Tools.Extension;
using eVideo.Tools.Helper;
using FFMpegCore;
using FFMpegCore.Enums;
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using MessageBox = HandyControl.Controls.MessageBox;

namespace eVideo.Window
{
    /// <summary>
    /// 视频格式转换：用 FFmpeg 把视频转换为另一种封装格式（可只换封装或重新编码）
    /// </summary>
    public partial class ToolVideoConvertFormtWindow : HandyControl.Controls.Window
    {
        /// <summary>
        /// Cleared in OnClosed so that Instance builds a fresh window after the old one closes.
        /// </summary>
        private static ToolVideoConvertFormtWindow _Instance;

        /// <summary>
        /// 唯一实例（关闭后再次使用时重新创建）
        /// </summary>
        public static ToolVideoConvertFormtWindow Instance => _Instance ??= new ToolVideoConvertFormtWindow();

        /// <summary>
        /// 正在进行的转换的取消标记，未在转换时为 null
        /// </summary>
        private CancellationTokenSource ConvertCancel;

        private ToolVideoConvertFormtWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 选中的目标格式（扩展名，不含点）
        /// </summary>
        private string TargetFormat => (UIFormatCombo.SelectedItem as ComboBoxItem)?.Content?.ToString() ?? "mp4";

        private void UISelectSourceBtn_Click(object sender, RoutedEventArgs e)
        {
            if (VideoCenter.OpenSelectVideoFileDialog(out string path))
            {
                UISourceTxt.Text = path;
                // The target is rebuilt on each source pick, replacing any path typed earlier.
                UITargetTxt.Text = GetDefaultTargetPath(path, TargetFormat);
            }
        }

        private void UIFormatCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // IsLoaded skips selection changes raised while the window is still loading. Without
            // an existing source file, the target box is left alone.
            if (IsLoaded && File.Exists(UISourceTxt.Text))
            {
                UITargetTxt.Text = GetDefaultTargetPath(UISourceTxt.Text, TargetFormat);
            }
        }

        private void UISelectTargetBtn_Click(object sender, RoutedEventArgs e)
        {
            // The dialog starts in the source file's folder when there is one; otherwise an empty
            // initial path is passed.
            string init = File.Exists(UISourceTxt.Text) ? Path.GetDirectoryName(UISourceTxt.Text) + "\\" : "";
            if (DialogHelper.ShowSaveFileDialog(out string path, new[] { TargetFormat }, "保存文件", init))
            {
                // ChangeExtension forces the selected format; for example, "out.avi" picked with
                // mp4 selected becomes "out.mp4".
                UITargetTxt.Text = Path.ChangeExtension(path, TargetFormat);
            }
        }

        /// <summary>
        /// 默认输出路径：源文件同目录同名，扩展名为目标格式；已存在时加序号
        /// </summary>
        private static string GetDefaultTargetPath(string sourcePath, string format)
        {
            string folder = Path.GetDirectoryName(sourcePath) ?? "";
            string name = Path.GetFileNameWithoutExtension(sourcePath);
            string path = Path.Combine(folder, $"{name}.{format}");
            // A counter is added while the name is taken or equals the source. For example, source
            // clip.mkv with mkv selected gives clip(1).mkv, or clip(2).mkv if that also exists.
            for (int i = 1; File.Exists(path) || string.Equals(path, sourcePath, StringComparison.OrdinalIgnoreCase); i++)
            {
                path = Path.Combine(folder, $"{name}({i}).{format}");
            }
            return path;
        }

        private async void UIStartBtn_Click(object sender, RoutedEventArgs e)
        {
            // All inputs are read before the first await, so the run uses the values from the
            // moment of the click.
            string source = UISourceTxt.Text?.Trim();
            string target = UITargetTxt.Text?.Trim();
            string format = TargetFormat;
            bool isCopy = UICopyModeRadio.IsChecked == true;

            if (string.IsNullOrWhiteSpace(source) || !File.Exists(source))
            {
                MessageBox.Error("源视频文件不存在，请重新选择！");
                return;
            }
            if (string.IsNullOrWhiteSpace(target))
            {
                // An empty target is filled with the default path and also shown in the box.
                target = UITargetTxt.Text = GetDefaultTargetPath(source, format);
            }
            // Full paths are compared so a relative path and an absolute path to the same file are
            // caught; case is ignored.
            if (string.Equals(Path.GetFullPath(source), Path.GetFullPath(target), StringComparison.OrdinalIgnoreCase))
            {
                MessageBox.Error("输出文件不能与源文件相同！");
                return;
            }
            if (File.Exists(target) && MessageBox.Ask("输出文件已存在，是否覆盖？", "视频格式转换") != MessageBoxResult.OK)
            {
                return;
            }

            // The controls are locked before the first await, so a second click cannot start
            // another run.
            SetConverting(true);
            UIProgressBar.Value = 0;
            UIStateTxt.Text = "正在读取视频信息...";
            ConvertCancel = new CancellationTokenSource();
            // The run checks and disposes this local copy, while the cancel button and OnClosing
            // read the field.
            var cancel = ConvertCancel;
            try
            {
                // The probed duration lets FFMpegCore turn FFmpeg's progress into a percentage. A
                // failed probe lands in the catch and is reported as a failed conversion.
                var analysis = await FFProbe.AnalyseAsync(source);
                UIStateTxt.Text = "正在转换：" + Path.GetFileName(source);

                // The true argument allows overwriting, which the prompt above has confirmed.
                // Progress arrives off the UI thread, hence Dispatcher.Invoke, and is clamped to
                // the range 0 to 100.
                var processor = FFMpegArguments
                    .FromFileInput(source)
                    .OutputToFile(target, true, options => SetOutputOptions(options, format, isCopy))
                    .NotifyOnProgress(percent => Dispatcher.Invoke(() => UIProgressBar.Value = Math.Min(100, Math.Max(0, percent))), analysis.Duration)
                    .CancellableThrough(cancel.Token);

                await processor.ProcessAsynchronously();

                // Cancelling can end the process without an exception, so both this branch and the
                // catch delete the partial output.
                if (cancel.IsCancellationRequested)
                {
                    TryDeleteFile(target);
                    UIStateTxt.Text = "已取消转换。";
                    return;
                }

                // Progress reports can stop short of 100, so the bar is filled explicitly.
                UIProgressBar.Value = 100;
                UIStateTxt.Text = "转换完成：" + target;
                HandyControl.Controls.Growl.Success("视频格式转换完成！");
            }
            catch (Exception ex)
            {
                // A cancel that shows up as an exception is reported as cancelled, not as an
                // error.
                if (cancel.IsCancellationRequested)
                {
                    TryDeleteFile(target);
                    UIStateTxt.Text = "已取消转换。";
                }
                else
                {
                    UIStateTxt.Text = "转换失败。";
                    MessageBox.Error("转换失败！" + Environment.NewLine + ex.GetAllMessages());
                }
            }
            finally
            {
                // The field is cleared before Dispose, so the cancel button and OnClosing see null
                // and never cancel a disposed source.
                ConvertCancel = null;
                cancel.Dispose();
                SetConverting(false);
            }
        }

        /// <summary>
        /// 设置输出参数：只换封装时复制音视频流，重新编码时按目标格式选用常用编码。
        /// mkv 保留全部流（含字幕）；其他格式多不能装入常见字幕格式，不带字幕
        /// </summary>
        private static void SetOutputOptions(FFMpegArgumentOptions options, string format, bool isCopy)
        {
            // "-map 0" takes every input stream into mkv, while "-sn" drops subtitles for every
            // other format. This applies in copy mode as well.
            options.WithCustomArgument(format == "mkv" ? "-map 0" : "-sn");
            if (isCopy)
            {
                // Copy mode does not re-encode, so FFmpeg fails if the source codecs cannot go
                // into the target container.
                options.CopyChannel();
                return;
            }

            // For example, webm gets VP9 and Opus, flv and avi get H.264 with MP3, and every other
            // format, including mp4, mkv and mov, gets H.264 with AAC.
            switch (format)
            {
                case "webm":
                    options.WithVideoCodec("libvpx-vp9").WithAudioCodec("libopus");
                    break;
                case "flv":
                case "avi":
                    options.WithVideoCodec(VideoCodec.LibX264).WithAudioCodec("libmp3lame");
                    break;
                default:
                    options.WithVideoCodec(VideoCodec.LibX264).WithAudioCodec(AudioCodec.Aac);
                    break;
            }

            if (format == "mkv")
            {
                // Since "-map 0" brings in the subtitle streams, "-c:s copy" keeps them as they
                // are instead of re-encoding them.
                options.WithCustomArgument("-c:s copy");
            }
            else if (format is "mp4" or "mov")
            {
                // Fast start moves the MP4/MOV index to the front of the file, so playback can
                // begin before the whole file is read.
                options.WithFastStart();
            }
        }

        private static void TryDeleteFile(string path)
        {
            try
            {
                // Errors are swallowed so that cleaning up after a cancel never replaces the
                // cancelled status with an error.
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 转换中禁用输入
        /// </summary>
        private void SetConverting(bool isConverting)
        {
            UIStartBtn.IsEnabled = !isConverting;
            UISelectSourceBtn.IsEnabled = !isConverting;
            UISelectTargetBtn.IsEnabled = !isConverting;
            UIFormatCombo.IsEnabled = !isConverting;
            UISourceTxt.IsEnabled = !isConverting;
            UITargetTxt.IsEnabled = !isConverting;
            UICopyModeRadio.IsEnabled = !isConverting;
            UIEncodeModeRadio.IsEnabled = !isConverting;
            // The cancel button always has the opposite state to the other inputs.
            UICancelBtn.IsEnabled = isConverting;
        }

        private void UICancelBtn_Click(object sender, RoutedEventArgs e)
        {
            ConvertCancel?.Cancel();
            // The status reads cancelling until the running conversion reaches its cancelled
            // branch and updates it.
            UIStateTxt.Text = "正在取消...";
        }

        private void UIOpenFolderBtn_Click(object sender, RoutedEventArgs e)
        {
            string target = UITargetTxt.Text?.Trim();
            // Opens the output file if it exists, otherwise its folder if that exists; with
            // neither, nothing happens.
            if (File.Exists(target))
            {
                OpenFileOrFolderPathHelper.OpenPath(target);
            }
            else if (!string.IsNullOrWhiteSpace(target) && Directory.Exists(Path.GetDirectoryName(target)))
            {
                OpenFileOrFolderPathHelper.OpenPath(Path.GetDirectoryName(target));
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // A non-null ConvertCancel means a conversion is running. Declining keeps the window
            // open and the conversion going.
            if (ConvertCancel != null)
            {
                if (MessageBox.Ask("正在转换，是否取消转换并关闭？", "视频格式转换") != MessageBoxResult.OK)
                {
                    e.Cancel = true;
                    return;
                }
                // Cancel only signals the token; the pending start handler then deletes the
                // partial output and restores its state.
                ConvertCancel.Cancel();
            }
            base.OnClosing(e);
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // The identity check stops an older window that closes late from clearing a newer
            // instance.
            if (_Instance == this)
            {
                _Instance = null;
            }
        }
    }
}
