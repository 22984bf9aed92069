/*
 * Shows the current lyric in a topmost window whose size, position, font and colors come from
 * GlobalData.MusicConfig, and writes size, position and lock state back there as they change.
 * While unlocked, the user can drag the body to move it and drag named edge elements to resize it
 * through a WM_SYSCOMMAND size message. Locking passes extra extended-style flags to
 * WindowStyleHelper and opens a separate LyricUnlockWindow that owns a reference to this window.
 * The window handle source is captured at SourceInitialized, and the resize handlers are attached
 * at Loaded, so resizing works only after both events.
 */
using eVideo.Data;
using eVideo.Tools;
using eVideo.Tools.Helper;
using eVideo.ViewModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;

namespace eVideo.Window
{
    /// <summary>
    /// LyricShowWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LyricShowWindow : System.Windows.Window
    {
        #region User32.dll

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        #endregion //User32.dll

        /// <summary>
        /// Passed by ref on every WindowStyleHelper.SetWindowStyle call, so each lock or unlock
        /// call reads and updates the same stored value.
        /// </summary>
        private IntPtr OldValueGetWindowLong;

        /// <summary>
        /// Non-null only while locked; SetLock creates it on lock and clears it on unlock.
        /// </summary>
        public LyricUnlockWindow? LyricUnlockWindow { get; private set; }

        /// <summary>
        /// Values 1 to 8 are added to SC_SIZE (0xF000) in ResizeWindow, so they must keep the Win32
        /// sizing-edge numbering. Member names must match the resize element names minus their
        /// "Resize" prefix, because ResizePressed parses them.
        /// </summary>
        public enum ResizeDirection
        {
            Left = 1,
            Right = 2,
            Top = 3,
            TopLeft = 4,
            TopRight = 5,
            Bottom = 6,
            BottomLeft = 7,
            BottomRight = 8,
        }

        #region Win32

        public const int WM_SYSCOMMAND = 0x112;
        /// <summary>
        /// Stays null until SourceInitialized runs, so ResizeWindow must not be called before then.
        /// </summary>
        public System.Windows.Interop.HwndSource HwndSource = null!;

        #endregion //Win32

        public Dictionary<ResizeDirection, Cursor> cursors = new() {
            { ResizeDirection.Top , Cursors.SizeNS },
            { ResizeDirection.Bottom , Cursors.SizeNS },
            { ResizeDirection.Left , Cursors.SizeWE },
            { ResizeDirection.Right , Cursors.SizeWE },
            { ResizeDirection.TopLeft , Cursors.SizeNWSE },
            { ResizeDirection.BottomRight , Cursors.SizeNWSE },
            { ResizeDirection.TopRight , Cursors.SizeNESW },
            { ResizeDirection.BottomLeft , Cursors.SizeNESW },
        };

        public LyricShowWindow()
        {
            InitializeComponent();

            SourceInitialized += VcreditWindowBehindCode_SourceInitialized;
            Loaded += VcreditWindowBehindCode_Loaded;
            MouseMove += VcreditWindowBehindCode_MouseMove;

            Topmost = true;

            // Runs before the window is shown, so the stored size and position apply from the
            // first frame.
            this.SetConfig();
        }

        public void SetConfig()
        {
            this.Width = GlobalData.MusicConfig.LyricWindowWidth;
            this.Height = GlobalData.MusicConfig.LyricWindowHeight;
            this.Left = GlobalData.MusicConfig.LyricWindowLeft;
            this.Top = GlobalData.MusicConfig.LyricWindowTop;

            UIShowCurrentLyricTxt.FontFamily = GlobalData.MusicConfig.LyricWindowFontFamily ?? this.FontFamily;
            UIShowCurrentLyricTxt.FontSize = GlobalData.MusicConfig.LyricWindowFontSize;
            // The 90 degree angle makes the gradient run top to bottom, from the first configured
            // color to the second.
            UIShowCurrentLyricTxt.Fill = new LinearGradientBrush(GlobalData.MusicConfig.LyricWindowFontColor1, GlobalData.MusicConfig.LyricWindowFontColor2, 90);
        }

        public void SetLock(bool isLock)
        {
            // Saved first, so the lock guards in the mouse and resize handlers see the new state
            // immediately.
            GlobalData.MusicConfig.IsLyricLock = isLock;

            if (isLock)
            {
                WindowStyleHelper.SetWindowStyle(this, WindowStyleHelper.ExtendedWindowStyles.WS_EX_NoShowInAltTab | WindowStyleHelper.ExtendedWindowStyles.WS_EX_MousePenetration, ref OldValueGetWindowLong);

                // Reuses an existing unlock window, so locking twice does not open a second one.
                this.LyricUnlockWindow = this.LyricUnlockWindow ?? new LyricUnlockWindow(this);
                this.LyricUnlockWindow.Show();
            }
            else
            {
                WindowStyleHelper.SetWindowStyle(this, WindowStyleHelper.ExtendedWindowStyles.WS_EX_NoShowInAltTab, ref OldValueGetWindowLong);

                this.LyricUnlockWindow?.Close();
                // Cleared after closing so the next lock builds a new unlock window instead of
                // showing a closed one.
                this.LyricUnlockWindow = null;
            }
        }

        protected override void OnContentRendered(EventArgs e)
        {
            // Reapplies the saved lock state once content has rendered, when the window handle
            // exists for the style change.
            this.SetLock(GlobalData.MusicConfig.IsLyricLock);
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            this.LyricUnlockWindow?.Close();
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            GlobalData.MusicConfig.LyricWindowWidth = sizeInfo.NewSize.Width;
            GlobalData.MusicConfig.LyricWindowHeight = sizeInfo.NewSize.Height;
        }

        protected override void OnLocationChanged(EventArgs e)
        {
            if (Left < 0)
            {
                Left = 20;
            }

            // Horizontal clamping uses the work area width; for example, width 1920, window 800
            // wide at Left 1600 gives 1600 + 400 > 1920, so Left becomes 1920 - 800 - 20 = 1100.
            if (this.Left + this.Width / 2 > System.Windows.SystemParameters.WorkArea.Width)
            {
                this.Left = System.Windows.SystemParameters.WorkArea.Width - this.Width - 20;
            }

            if (Top < 0)
            {
                Top = 20;
            }

            // Vertical clamping uses the full primary screen height, not the work area, and
            // triggers once more than half the window is below it.
            if (this.Top + this.Height / 2 > System.Windows.SystemParameters.FullPrimaryScreenHeight)
            {
                this.Top = System.Windows.SystemParameters.FullPrimaryScreenHeight - this.Height - 20;
            }

            GlobalData.MusicConfig.LyricWindowLeft = Left;
            GlobalData.MusicConfig.LyricWindowTop = Top;
        }

        protected override void OnPreviewMouseMove(System.Windows.Input.MouseEventArgs e)
        {
            // Locked windows get no hover mask.
            if (GlobalData.MusicConfig.IsLyricLock)
            {
                return;
            }

            var s = this.TryFindResource("DarkMaskBrush") as System.Windows.Media.Brush;

            if (s != null)
            {
                this.Background = s;
            }
        }

        protected override void OnMouseLeave(System.Windows.Input.MouseEventArgs e)
        {
            // Restores transparency whenever the pointer leaves, whether locked or not.
            this.Background = System.Windows.Media.Brushes.Transparent;
        }

        protected override void OnPreviewMouseDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            if (GlobalData.MusicConfig.IsLyricLock)
            {
                return;
            }

            // Presses on the resize grid or toolbar are left to those controls so resizing and
            // buttons are not turned into a window drag.
            if (!this.UIResizeGrid.IsMouseOver && !this.UIToolBar.IsMouseOver)
            {
                if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
                {
                    this.DragMove();
                }
            }
        }

        private void VcreditWindowBehindCode_MouseMove(object sender, MouseEventArgs e)
        {
            if (Mouse.LeftButton != MouseButtonState.Pressed)
            {
                // Resets to the arrow only when the pointer is over an element whose name lacks
                // "Resize", so edge cursors set by ResizePressed persist while hovering them.
                if (e.OriginalSource is FrameworkElement r && !r.Name.Contains("Resize"))
                {
                    this.Cursor = Cursors.Arrow;
                }
            }
        }

        private void VcreditWindowBehindCode_SourceInitialized(object? sender, EventArgs e)
        {
            HwndSource = PresentationSource.FromVisual((System.Windows.Media.Visual)sender!) as System.Windows.Interop.HwndSource;
        }

        private void VcreditWindowBehindCode_Loaded(object sender, RoutedEventArgs e)
        {
            // Each edge handles both MouseMove and MouseDown so the sizing cursor shows on hover
            // and a press or held drag starts resizing.
            ResizeTopLeft.MouseMove += ResizePressed;
            ResizeTopLeft.MouseDown += ResizePressed;

            ResizeTop.MouseMove += ResizePressed;
            ResizeTop.MouseDown += ResizePressed;

            ResizeTopRight.MouseMove += ResizePressed;
            ResizeTopRight.MouseDown += ResizePressed;

            ResizeLeft.MouseMove += ResizePressed;
            ResizeLeft.MouseDown += ResizePressed;

            ResizeRight.MouseMove += ResizePressed;
            ResizeRight.MouseDown += ResizePressed;

            ResizeBottomLeft.MouseMove += ResizePressed;
            ResizeBottomLeft.MouseDown += ResizePressed;

            ResizeBottom.MouseMove += ResizePressed;
            ResizeBottom.MouseDown += ResizePressed;

            ResizeBottomRight.MouseMove += ResizePressed;
            ResizeBottomRight.MouseDown += ResizePressed;
        }

        public void ResizePressed(object sender, MouseEventArgs e)
        {
            if (GlobalData.MusicConfig.IsLyricLock)
            {
                return;
            }

            var r = sender as FrameworkElement;
            // Strips the prefix and parses the rest, for example "ResizeTopLeft" gives "TopLeft",
            // which is 4.
            ResizeDirection direction = (ResizeDirection)Enum.Parse(typeof(ResizeDirection), r.Name.Replace("Resize", ""));
            this.Cursor = cursors[direction];
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                ResizeWindow(direction);
            }
        }

        public void ResizeWindow(ResizeDirection direction)
        {
            // 61440 is SC_SIZE; adding the direction, for example 61440 + 8 for BottomRight, asks
            // Windows to start a system resize from that edge.
            SendMessage(HwndSource.Handle, WM_SYSCOMMAND, (IntPtr)(61440 + (int)direction), IntPtr.Zero);
        }

        private void UICloseBtn_Click(object sender, RoutedEventArgs e)
        {
            // Closes through the player command with false rather than closing the window
            // directly.
            ViewModelLocator.Instance.PageMusicPlayer.ShowLyricWindowCommand.Execute(false);
        }

        private void UILockBtn_Click(object sender, RoutedEventArgs e)
        {
            this.SetLock(true);
        }

        private void UISetingBtn_Click(object sender, RoutedEventArgs e)
        {
            LyricSettingWindow win = new LyricSettingWindow();
            win.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            win.Topmost = true;
            // Modal: blocks here until the settings window closes; Topmost keeps it above this
            // topmost lyric window.
            win.ShowDialog();
        }
    }
}
