/*
 * Mini player window created on first use as a single instance; its open state is also held by the
 * music player view model and the music config. The close button asks the view model to hide the
 * window so the state stays in step, and closes the window directly only when there is no view
 * model. OnClosed clears the instance and resets the open flags for closes that did not go through
 * the view model.
 */
using eVideo.Data;
using eVideo.ViewModel;
using System;
using System.Windows;
using System.Windows.Input;

namespace eVideo.Window
{
    /// <summary>
    /// 迷你音乐播放器：置顶的小窗口，显示当前歌曲与歌词，可播放/暂停、上一首、下一首
    /// </summary>
    public partial class MusicMiniWindow : HandyControl.Controls.Window
    {
        /// <summary>
        /// This is set back to null in OnClosed, so Instance never returns a closed window, which
        /// WPF cannot show again.
        /// </summary>
        private static MusicMiniWindow _Instance;

        /// <summary>
        /// 唯一实例（关闭后再次使用时重新创建）
        /// </summary>
        public static MusicMiniWindow Instance => _Instance ??= new MusicMiniWindow();

        private MusicMiniWindow()
        {
            InitializeComponent();
            //默认显示在屏幕工作区的右下角
            var workArea = SystemParameters.WorkArea;
            // For example, a 1920×1040 work area and a 300×100 window give Left 1600 and Top 920,
            // 20 pixels in from the corner.
            Left = workArea.Right - Width - 20;
            Top = workArea.Bottom - Height - 20;
        }

        /// <summary>
        /// 按住拖动窗口
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, so the state is checked first.
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        /// <summary>
        /// 关闭迷你播放器（同步播放器的开关状态）
        /// </summary>
        private void UICloseBtn_Click(object sender, RoutedEventArgs e)
        {
            var vm = ViewModelLocator.Instance?.PageMusicPlayer;
            if (vm != null)
            {
                // Closing through the view model command keeps its open flag in step; the window
                // closes itself only when no view model is available.
                vm.ShowMiniWindowCommand.Execute(false);
            }
            else
            {
                Close();
            }
        }

        /// <summary>
        /// 显示并激活主窗口
        /// </summary>
        private void UIShowMainWindowBtn_Click(object sender, RoutedEventArgs e)
        {
            var main = Application.Current?.MainWindow;
            if (main == null)
            {
                return;
            }
            main.Show();
            // Show alone does not restore a minimized window, so the state is reset before
            // Activate brings the window to the front.
            if (main.WindowState == WindowState.Minimized)
            {
                main.WindowState = WindowState.Normal;
            }
            main.Activate();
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

            //不是经播放器命令关闭时（如 Alt+F4），同步开关状态
            var vm = ViewModelLocator.Instance?.PageMusicPlayer;
            if (vm is { MiniWindowIsOpen: true })
            {
                vm.MiniWindowIsOpen = false;
                if (GlobalData.MusicConfig != null)
                {
                    GlobalData.MusicConfig.IsMiniWindowOpen = false;
                }
            }
        }
    }
}
