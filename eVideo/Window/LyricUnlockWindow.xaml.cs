/*
 * Covers a LyricShowWindow with a window of the same position and size that shows an unlock button
 * whenever the mouse moves over it. A one-shot three-second timer hides the button again. The
 * constructor marks the unlock window as open in GlobalData.MusicConfig, stores the covered
 * rectangle there and registers a GlobalHook event. Clicking the button unlocks the lyric window,
 * reverses that shared state and closes.
 */
using eVideo.Data;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace eVideo.Window
{
    /// <summary>
    /// LyricUnlockWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LyricUnlockWindow : System.Windows.Window
    {
        private LyricShowWindow LyricShowWindow;
        /// <summary>
        /// With no synchronizing object set, Elapsed is raised on a worker thread, so it must go
        /// through the dispatcher before touching UI.
        /// </summary>
        private System.Timers.Timer LockTimer;
        public LyricUnlockWindow(LyricShowWindow window)
        {
            InitializeComponent();
            this.LyricShowWindow = window;
            // Shared state set here is undone only in UIUnLockBtn_Click, not in OnClosing.
            GlobalData.MusicConfig.IsLyricUnLockWindowOpen = true;
            GlobalHook.AddMusicLyricUnlockEvent();
            GlobalData.MusicConfig.UnLockWindowRect = new Rect(new Point(window.Left, window.Top), new Size(window.Width, window.Height));
            this.Width = window.Width;
            this.Height = window.Height;
            this.Left = window.Left;
            this.Top = window.Top;
            this.UIUnLockBtn.Visibility = Visibility.Collapsed;

            // Interval is 3 × 1000 ms = 3 s. It starts disabled, and AutoReset false makes each
            // start fire once.
            LockTimer = new System.Timers.Timer() { Enabled = false, Interval = 3 * 1000, AutoReset = false };
            LockTimer.Elapsed += (o, e) =>
            {
                // Any exception while hiding the button is swallowed.
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        this.UIUnLockBtn.Visibility = Visibility.Collapsed;
                    }
                    catch
                    {

                    }

                }, System.Windows.Threading.DispatcherPriority.ContextIdle);
            };
            PreviewMouseMove += LyricUnlockWindow_PreviewMouseMove;
        }

        private void LyricUnlockWindow_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            ShowUnlockSwitch();
        }

        /// <summary>
        /// Public, so callers outside the mouse-move handler can also reveal the button.
        /// </summary>
        public void ShowUnlockSwitch()
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                try
                {
                    this.UIUnLockBtn.Visibility = Visibility.Visible;
                    LockTimer.Start();
                }
                catch
                {

                }

            }, System.Windows.Threading.DispatcherPriority.ContextIdle);
        }
        protected override void OnContentRendered(EventArgs e)
        {
            System.IntPtr windowHandle = System.IntPtr.Zero;
            // Marks the window so it does not appear in the Alt+Tab list.
            Tools.Helper.WindowStyleHelper.SetWindowStyle(this, Tools.Helper.WindowStyleHelper.ExtendedWindowStyles.WS_EX_NoShowInAltTab, ref windowHandle);
        }
        protected override void OnClosing(CancelEventArgs e)
        {
            // Stops a pending hide so it does not run after the window closes.
            LockTimer.Stop();
        }

        private void UIUnLockBtn_Click(object sender, RoutedEventArgs e)
        {
            // Unlocks first, then clears the flag and hook set in the constructor.
            this.LyricShowWindow.SetLock(false);
            GlobalData.MusicConfig.IsLyricUnLockWindowOpen = false;
            GlobalHook.RemoveMusicLyricUnlockEvent();
            this.Close();
        }
    }
}
