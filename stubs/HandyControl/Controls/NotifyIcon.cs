// 替身（stand-in）：HandyControl 包（程序集 HandyControl，命名空间 HandyControl.Controls）的 NotifyIcon（托盘图标）。
// 可见时用 Shell_NotifyIcon 在系统托盘放一个程序图标，左键单击引发 Click；Dispose 时移除。
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace HandyControl.Controls
{
    /// <summary>
    /// 托盘图标：Visibility 为 Visible 时显示在系统托盘
    /// </summary>
    public class NotifyIcon : FrameworkElement, IDisposable
    {
        private const int WM_APP_NOTIFY = 0x8000 + 1;
        private const int WM_LBUTTONUP = 0x0202;
        private const int NIM_ADD = 0, NIM_MODIFY = 1, NIM_DELETE = 2;
        private const int NIF_MESSAGE = 1, NIF_ICON = 2, NIF_TIP = 4;

        private HwndSource _messageWindow;
        private IntPtr _iconHandle;
        private bool _extractedIcon;
        private bool _added;
        private bool _disposed;

        static NotifyIcon()
        {
            VisibilityProperty.OverrideMetadata(typeof(NotifyIcon),
                new FrameworkPropertyMetadata(Visibility.Visible, (d, e) => ((NotifyIcon)d).UpdateIcon()));
        }

        public NotifyIcon()
        {
            Loaded += (s, e) => UpdateIcon();
        }

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            nameof(Text), typeof(string), typeof(NotifyIcon), new PropertyMetadata(null, (d, e) => ((NotifyIcon)d).UpdateTip()));

        /// <summary>
        /// 鼠标停在托盘图标上时的提示文字（未设置时用所在窗口的标题）
        /// </summary>
        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public static readonly RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent(
            nameof(Click), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(NotifyIcon));

        /// <summary>
        /// 单击托盘图标
        /// </summary>
        public event RoutedEventHandler Click
        {
            add => AddHandler(ClickEvent, value);
            remove => RemoveHandler(ClickEvent, value);
        }

        private void UpdateIcon()
        {
            if (Visibility == Visibility.Visible && IsLoaded && !_disposed) AddIcon();
            else RemoveIcon();
        }

        private void AddIcon()
        {
            if (_added || !OperatingSystem.IsWindows()) return;
            if (_messageWindow == null)
            {
                // 只收消息的隐藏窗口，接收托盘图标的鼠标回调
                _messageWindow = new HwndSource(new HwndSourceParameters("NotifyIcon") { ParentWindow = new IntPtr(-3), Width = 0, Height = 0, WindowStyle = 0 });
                _messageWindow.AddHook(WndProc);
            }
            if (_iconHandle == IntPtr.Zero)
            {
                // This stub always uses the program file's icon, or the standard application icon
                // when none is extracted, whereas HandyControl's NotifyIcon takes it from its Icon
                // property.
                IntPtr icon = ExtractIcon(IntPtr.Zero, Environment.ProcessPath ?? string.Empty, 0);
                _extractedIcon = icon.ToInt64() > 1;
                _iconHandle = _extractedIcon ? icon : LoadIcon(IntPtr.Zero, new IntPtr(32512));
            }
            var data = CreateData(NIF_MESSAGE | NIF_ICON | NIF_TIP);
            _added = Shell_NotifyIcon(NIM_ADD, ref data);
        }

        private void UpdateTip()
        {
            if (!_added) return;
            var data = CreateData(NIF_TIP);
            Shell_NotifyIcon(NIM_MODIFY, ref data);
        }

        private string GetTip()
        {
            string tip = Text;
            if (string.IsNullOrEmpty(tip)) tip = System.Windows.Window.GetWindow(this)?.Title;
            if (string.IsNullOrEmpty(tip)) tip = AppDomain.CurrentDomain.FriendlyName;
            return tip.Length > 127 ? tip.Substring(0, 127) : tip;
        }

        private void RemoveIcon()
        {
            if (!_added) return;
            var data = CreateData(0);
            Shell_NotifyIcon(NIM_DELETE, ref data);
            _added = false;
        }

        private NOTIFYICONDATA CreateData(int flags) => new NOTIFYICONDATA
        {
            cbSize = Marshal.SizeOf<NOTIFYICONDATA>(),
            hWnd = _messageWindow?.Handle ?? IntPtr.Zero,
            uID = 1,
            uFlags = flags,
            uCallbackMessage = WM_APP_NOTIFY,
            hIcon = _iconHandle,
            szTip = GetTip(),
            szInfo = string.Empty,
            szInfoTitle = string.Empty
        };

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Only a left-button release raises Click in this stub; HandyControl's NotifyIcon also
            // opens its ContextMenu on right-click and raises a double-click event.
            if (msg == WM_APP_NOTIFY && (lParam.ToInt64() & 0xFFFF) == WM_LBUTTONUP)
            {
                RaiseEvent(new RoutedEventArgs(ClickEvent, this));
                handled = true;
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// 移除托盘图标并释放句柄
        /// </summary>
        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            RemoveIcon();
            _messageWindow?.Dispose();
            _messageWindow = null;
            if (_extractedIcon) DestroyIcon(_iconHandle);
            _iconHandle = IntPtr.Zero;
            GC.SuppressFinalize(this);
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct NOTIFYICONDATA
        {
            public int cbSize;
            public IntPtr hWnd;
            public int uID;
            public int uFlags;
            public int uCallbackMessage;
            public IntPtr hIcon;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)] public string szTip;
            public int dwState;
            public int dwStateMask;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)] public string szInfo;
            public int uTimeoutOrVersion;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)] public string szInfoTitle;
            public int dwInfoFlags;
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode, EntryPoint = "Shell_NotifyIconW")]
        private static extern bool Shell_NotifyIcon(int message, ref NOTIFYICONDATA data);

        [DllImport("shell32.dll", CharSet = CharSet.Unicode, EntryPoint = "ExtractIconW")]
        private static extern IntPtr ExtractIcon(IntPtr instance, string file, int index);

        [DllImport("user32.dll", CharSet = CharSet.Unicode, EntryPoint = "LoadIconW")]
        private static extern IntPtr LoadIcon(IntPtr instance, IntPtr iconName);

        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr icon);
    }
}
