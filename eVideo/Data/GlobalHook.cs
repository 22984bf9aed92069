/*
 * Wraps one lazily created global input hook that lets media keys control the music player and
 * lets clicks inside a stored screen rectangle reveal the lyric unlock switch. The key handler is
 * attached when the hook is created, while the click handler is added and removed on demand. Both
 * handlers first check whether the WPF dispatcher responds within two seconds and only then
 * marshal the UI action onto it.
 */
using System;
using SharpHook;
using SharpHook.Native;
using eVideo.ViewModel;
using System.Threading.Tasks;
using System.Windows;

namespace eVideo.Data
{
    /// <summary>
    /// 全局钩子
    /// </summary>
    public class GlobalHook
    {
        /// <summary>
        /// 钩子实例
        /// </summary>
        private static SimpleGlobalHook _Instance;
        public static SimpleGlobalHook Instance
        {
            get
            {
                // Created on first access; Initalize therefore attaches the key handler once,
                // since later reads return the cached instance.
                return _Instance ?? (_Instance = Initalize());
            }
        }

        /// <summary>
        /// 初始化键盘钩子
        /// </summary>
        /// <returns></returns>
        private static SimpleGlobalHook Initalize()
        {
            var simpleHook = new SimpleGlobalHook();
            simpleHook.KeyPressed += Hook_KeyPressed;

            return simpleHook;
        }

        /// <summary>
        /// 添加鼠标点击监听事件
        /// </summary>
        public static void AddMusicLyricUnlockEvent()
        {
            // Each call adds another subscription, so calls are balanced by
            // RemoveMusicLyricUnlockEvent.
            Instance.MouseClicked += Hook_MouseClicked;
        }

        /// <summary>
        /// 移除鼠标点击监听事件
        /// </summary>
        public static void RemoveMusicLyricUnlockEvent()
        {
            Instance.MouseClicked -= Hook_MouseClicked;
        }

        /// <summary>
        /// 鼠标点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static async void Hook_MouseClicked(object sender, MouseHookEventArgs e)
        {
            // Clicks are ignored unless the unlock window is open.
            if (GlobalData.MusicConfig.IsLyricUnLockWindowOpen)
            {
                double x = e.Data.X;
                double y = e.Data.Y;

                #region Dpi处理
                try
                {
                    // Hook coordinates are divided by the DPI scale before comparison; at 144 dpi
                    // the scale is 1.5, so a click at (1500, 900) becomes (1000, 600). A failure
                    // reading the DPI leaves coordinates unscaled.
                    int dpiX = eVideo.Tools.Helper.WindowApiHelper.PrimaryScreen.DpiX;
                    if (dpiX > 0 && dpiX != 96)
                    {
                        double dpi = dpiX / 96.00;
                        x = x / dpi;
                        y = y / dpi;
                    }
                }
                catch (Exception)
                {
                }
                #endregion

                // Bounds are strict, so a click exactly on the rectangle's edge does not count.
                if (x > GlobalData.MusicConfig.UnLockWindowRect.X && x < GlobalData.MusicConfig.UnLockWindowRect.X + GlobalData.MusicConfig.UnLockWindowRect.Width)
                {
                    if (y > GlobalData.MusicConfig.UnLockWindowRect.Y && y < GlobalData.MusicConfig.UnLockWindowRect.Y + GlobalData.MusicConfig.UnLockWindowRect.Height)
                    {
                        // Skips the UI action when the dispatcher did not respond in time, instead
                        // of queueing behind a busy thread.
                        if (!await CheckDispatcherHangAsync(Application.Current.Dispatcher))
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                ViewModelLocator.Instance.PageMusicPlayer.LyricShowWindow?.LyricUnlockWindow?.ShowUnlockSwitch();
                            }, System.Windows.Threading.DispatcherPriority.ContextIdle);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 检测UI线程是否响应
        /// </summary>
        /// <param name="dispatcher"></param>
        /// <returns></returns>
        private static async System.Threading.Tasks.Task<bool> CheckDispatcherHangAsync(System.Windows.Threading.Dispatcher dispatcher)
        {
            // Returns true when the dispatcher did not run a tiny queued action within two
            // seconds. After a timeout the action stays queued and may still complete later;
            // TrySetResult accepts that without throwing.
            var tcs = new System.Threading.Tasks.TaskCompletionSource<bool>();

            // 把一个超小操作排到UI线程上执行
            dispatcher.InvokeAsync(() => tcs.TrySetResult(true));

            // 检查是否2秒内执行成功
            var timeout = System.Threading.Tasks.Task.Delay(TimeSpan.FromSeconds(2));
            await System.Threading.Tasks.Task.WhenAny(tcs.Task, timeout);

            return !tcs.Task.IsCompleted; // 未执行完成，说明超时了
        }

        /// <summary>
        /// 键盘监听
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static async void Hook_KeyPressed(object sender, KeyboardHookEventArgs e)
        {
            // Keys are ignored until the music player has been initialized.
            if (GlobalData.MusicConfig.MusicPlayerInitalized)
            {
                if (!await CheckDispatcherHangAsync(Application.Current.Dispatcher))
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // Play passes the opposite of the current playing state to toggle it;
                        // Next, Previous and Stop map to their commands, and any other key does
                        // nothing.
                        if (e.Data.KeyCode is KeyCode.VcMediaPlay)
                        {
                            ViewModelLocator.Instance.PageMusicPlayer.PlayerOrPauseCommand.Execute(!ViewModelLocator.Instance.PageMusicPlayer.MediaElement.IsPlaying);
                        }
                        else if (e.Data.KeyCode is KeyCode.VcMediaNext)
                        {
                            ViewModelLocator.Instance.PageMusicPlayer.NextCommand.Execute(null);
                        }
                        else if (e.Data.KeyCode is KeyCode.VcMediaPrevious)
                        {
                            ViewModelLocator.Instance.PageMusicPlayer.ForeCommand.Execute(null);
                        }
                        else if (e.Data.KeyCode is KeyCode.VcMediaStop)
                        {
                            // Stop returns a task, which is waited on synchronously inside the
                            // dispatcher call.
                            ViewModelLocator.Instance.PageMusicPlayer.MediaElement.Stop().GetAwaiter().GetResult();
                        }
                    });
                }
            }
        }
    }
}
