/*
 * Holds the native library names, enums and sequential-layout structs that BlurWindowHelper
 * marshals into the window-composition and version calls. The field order in each struct is the
 * native memory order, so reordering, adding or resizing fields changes what the native side
 * reads. ACCENTPOLICY reaches the native call through a pointer inside WINCOMPATTRDATA, with
 * WCA_ACCENT_POLICY as the attribute. RTL_OSVERSIONINFOEX is filled directly by RtlGetVersion.
 */
using System.Runtime.InteropServices;

namespace eVideo.Tools.Helper
{
    class InteropValues
    {
        /// <summary>
        /// 存储动态加载dll文件的信息
        /// </summary>
        internal static class ExternDll
        {
            /// <summary>
            /// user32.dll动态库文件
            /// </summary>
            public const string User32 = "user32.dll";

            /// <summary>
            /// gdi32.dll动态库文件
            /// </summary>
            public const string Gdi32 = "gdi32.dll";

            /// <summary>
            /// gdiPlus.dll动态库文件
            /// </summary>
            public const string GdiPlus = "gdiplus.dll";

            /// <summary>
            /// kernel32.dll动态库文件
            /// </summary>
            public const string Kernel32 = "kernel32.dll";

            /// <summary>
            /// Shell32.dll动态库文件
            /// </summary>
            public const string Shell32 = "shell32.dll";

            /// <summary>
            /// MsImg32.dll动态库文件
            /// </summary>
            public const string MsImg = "msimg32.dll";

            /// <summary>
            /// NTDll.dll动态库文件
            /// </summary>
            public const string NTdll = "ntdll.dll";

            public const string DwmApi = "dwmapi.dll";
        }

        /// <summary>
        /// Its only member is the attribute id that BlurWindowHelper places in
        /// WINCOMPATTRDATA.Attribute. The native call identifies the attribute by this number, so
        /// the value must stay as given.
        /// </summary>
        internal enum WINDOWCOMPOSITIONATTRIB
        {
            /// <summary>
            /// 控制窗体材质形式，默认为0，不使用材质特效，
            /// 设置为1为深灰色混色材质，
            /// 设置为2为作为背景墙，
            /// 设置为3为毛玻璃效果，
            /// 设置为4为亚克力特效。
            /// </summary>
            WCA_ACCENT_POLICY = 19
        }

        /// <summary>
        /// These values travel as 32-bit ints in ACCENTPOLICY.AccentState. EnableBlur chooses
        /// TRANSPARENTGRADIENT, BLURBEHIND or ACRYLICBLURBEHIND according to the OS version, and
        /// DisableBlur sends DISABLED.
        /// </summary>
        internal enum ACCENTSTATE
        {
            /// <summary>
            /// 关闭渲染效果
            /// </summary>
            ACCENT_DISABLED = 0,

            /// <summary>
            /// 使用深灰色混色背景
            /// </summary>
            ACCENT_ENABLE_GRADIENT = 1,

            /// <summary>
            /// 使用渐变和其基础颜色混色成背景
            /// </summary>
            ACCENT_ENABLE_TRANSPARENTGRADIENT = 2,

            /// <summary>
            /// 背景模糊化
            /// </summary>
            ACCENT_ENABLE_BLURBEHIND = 3,

            /// <summary>
            /// Acrylic blur
            /// </summary>
            ACCENT_ENABLE_ACRYLICBLURBEHIND = 4,

            /// <summary>
            /// 非法值
            /// </summary>
            ACCENT_INVALID_STATE = 5
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct WINCOMPATTRDATA
        {
            public WINDOWCOMPOSITIONATTRIB Attribute;
            public IntPtr Data;
            public int DataSize;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct ACCENTPOLICY
        {
            public ACCENTSTATE AccentState;
            public int AccentFlags;
            public uint GradientColor;
            public int AnimationId;
        }

        [StructLayout(LayoutKind.Sequential)]
        internal struct RTL_OSVERSIONINFOEX
        {
            internal uint dwOSVersionInfoSize;
            internal uint dwMajorVersion;
            internal uint dwMinorVersion;
            internal uint dwBuildNumber;
            internal uint dwPlatformId;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            internal string szCSDVersion;
        }
    }
}
