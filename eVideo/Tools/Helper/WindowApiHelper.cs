/*
 * Reads the primary screen's horizontal DPI through GDI. Each DpiX read takes the screen device
 * context, asks for logical pixels per inch, and releases the context, so the value is fetched
 * fresh every time.
 */
using System;
using System.Runtime.InteropServices;

namespace eVideo.Tools.Helper
{
    /// <summary>
    /// Windows 屏幕相关的系统接口
    /// </summary>
    public static class WindowApiHelper
    {
        /// <summary>
        /// The GetDeviceCaps index for logical pixels per inch along the screen width.
        /// </summary>
        private const int LOGPIXELSX = 88;

        [DllImport("user32.dll")]
        private static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        [DllImport("gdi32.dll")]
        private static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

        /// <summary>
        /// 主屏幕
        /// </summary>
        public static ScreenInfo PrimaryScreen { get; } = new ScreenInfo();

        /// <summary>
        /// 屏幕信息
        /// </summary>
        public class ScreenInfo
        {
            /// <summary>
            /// 水平 DPI（100% 缩放时为 96）
            /// </summary>
            public int DpiX
            {
                get
                {
                    IntPtr hdc = GetDC(IntPtr.Zero);
                    try
                    {
                        return GetDeviceCaps(hdc, LOGPIXELSX);
                    }
                    finally
                    {
                        // Released in finally, so every read gives the device context back even if
                        // the query throws.
                        ReleaseDC(IntPtr.Zero, hdc);
                    }
                }
            }
        }
    }
}
