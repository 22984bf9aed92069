/*
 * Adds extended window style bits to a WPF window through the Win32 GetWindowLong/SetWindowLong
 * family in user32. SetWindowStyle gets the native handle and, on its first call, records the
 * window's extended style in the caller's ref variable. It then writes that recorded style ORed
 * with the requested flags. Later calls start from the recorded value, not the current one, so the
 * caller can switch between flag sets, and any flags left out are dropped again.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Interop;

namespace eVideo.Tools.Helper
{
    /// <summary>
    /// 设置窗口扩展样式（鼠标穿透、不在 Alt+Tab 中显示）
    /// </summary>
    public static class WindowStyleHelper
    {
        /// <summary>
        /// 窗口扩展样式
        /// </summary>
        [Flags]
        public enum ExtendedWindowStyles : long
        {
            /// <summary>
            /// 工具窗口
            /// </summary>
            WS_EX_TOOLWINDOW = 0x00000080,
            /// <summary>
            /// 透明（鼠标事件穿透到下层窗口）
            /// </summary>
            WS_EX_TRANSPARENT = 0x00000020,
            /// <summary>
            /// 分层窗口
            /// </summary>
            WS_EX_LAYERED = 0x00080000,
            /// <summary>
            /// 鼠标穿透
            /// </summary>
            WS_EX_MousePenetration = WS_EX_TRANSPARENT | WS_EX_LAYERED,
            /// <summary>
            /// 不在 Alt+Tab 中显示
            /// </summary>
            WS_EX_NoShowInAltTab = WS_EX_TOOLWINDOW,
        }

        /// <summary>
        /// Index passed to the Get/Set functions to select the extended window style.
        /// </summary>
        private const int GWL_EXSTYLE = -20;

        /// <summary>
        /// There are separate 32-bit and pointer-sized imports; SetWindowStyle picks one by
        /// IntPtr.Size.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetWindowLong")]
        private static extern int GetWindowLong32(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", EntryPoint = "GetWindowLongPtr")]
        private static extern IntPtr GetWindowLongPtr64(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        private static extern int SetWindowLong32(IntPtr hWnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll", EntryPoint = "SetWindowLongPtr")]
        private static extern IntPtr SetWindowLongPtr64(IntPtr hWnd, int nIndex, IntPtr dwNewLong);

        /// <summary>
        /// 在窗口原有扩展样式上加上指定样式（再次调用时以首次记录的原样式为准，未给出的样式即被去掉）
        /// </summary>
        /// <param name="window">窗口</param>
        /// <param name="styles">加上的样式</param>
        /// <param name="oldValue">窗口原有扩展样式，首次调用（为0）时记录</param>
        public static void SetWindowStyle(System.Windows.Window window, ExtendedWindowStyles styles, ref IntPtr oldValue)
        {
            // EnsureHandle creates the native window if it does not exist yet, so the style can be
            // applied before the window is shown.
            IntPtr hwnd = new WindowInteropHelper(window).EnsureHandle();
            // Zero means no style has been recorded yet. Once it is filled in, each call replaces
            // the flags added earlier instead of stacking them.
            if (oldValue == IntPtr.Zero)
            {
                oldValue = IntPtr.Size == 8 ? GetWindowLongPtr64(hwnd, GWL_EXSTYLE) : (IntPtr)GetWindowLong32(hwnd, GWL_EXSTYLE);
            }
            // Example: an original style of 0x100 with WS_EX_MousePenetration (0x80020) gives
            // 0x80120.
            long value = (long)oldValue | (long)styles;
            if (IntPtr.Size == 8)
            {
                SetWindowLongPtr64(hwnd, GWL_EXSTYLE, (IntPtr)value);
            }
            else
            {
                // In a 32-bit process the value is narrowed to int; every flag defined above fits
                // in the low 32 bits.
                SetWindowLong32(hwnd, GWL_EXSTYLE, (int)value);
            }
        }
    }
}
