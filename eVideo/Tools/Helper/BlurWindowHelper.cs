/*
 * Applies or removes a window-composition accent effect on a WPF window through the user32
 * SetWindowCompositionAttribute call. EnableBlur reads the OS version through GetSystemVersionInfo
 * and picks an ACCENTSTATE from it. It then copies an ACCENTPOLICY into unmanaged memory, wraps
 * that pointer in a WINCOMPATTRDATA and passes it with the window handle. DisableBlur follows the
 * same steps with ACCENT_DISABLED. The unmanaged block is allocated and freed within a single
 * call.
 */
using HandyControl.Tools;
using System.Runtime.InteropServices;
using System.Windows;

namespace eVideo.Tools.Helper
{
    class BlurWindowHelper
    {
        [DllImport("user32.dll")]
        private static extern int SetWindowCompositionAttribute(IntPtr hwnd, ref InteropValues.WINCOMPATTRDATA data);
        [DllImport("ntdll.dll")]
        internal static extern int RtlGetVersion(out InteropValues.RTL_OSVERSIONINFOEX lpVersionInformation);

        /// <summary>
        /// The version checks run from newest to oldest because each one uses &gt;=. A system at or
        /// above 1903 matches the first branch and gets blur-behind. A system between 1809 and 1903
        /// falls to the second branch and gets acrylic. If the order were swapped, the 1809 test
        /// would also catch 1903 and later systems and give them acrylic.
        /// </summary>
        internal static void EnableBlur(System.Windows.Window window)
        {
            var OSInfo = GetSystemVersionInfo();
            var accent = new InteropValues.ACCENTPOLICY();
            // The four 32-bit fields of ACCENTPOLICY make this 16 bytes. The same value sizes the
            // unmanaged buffer and fills WINCOMPATTRDATA.DataSize, so the two always agree.
            int accentStructSize = System.Runtime.InteropServices.Marshal.SizeOf(accent);
            accent.AccentFlags = 2;//Flag的值为2，解决多屏幕的显示bug
            if (OSInfo >= HandyControl.Data.SystemVersionInfo.Windows10_1903)//高于Windows10.1903，设置高斯模糊
            {
                accent.AccentState = InteropValues.ACCENTSTATE.ACCENT_ENABLE_BLURBEHIND;
            }
            else if (OSInfo >= HandyControl.Data.SystemVersionInfo.Windows10_1809)//高于Windows10.1809，设置亚克力效果
            {
                accent.AccentState = InteropValues.ACCENTSTATE.ACCENT_ENABLE_ACRYLICBLURBEHIND;
            }
            else if (OSInfo >= HandyControl.Data.SystemVersionInfo.Windows10)
            {
                //Windows10及以上，设置高斯模糊效果
                accent.AccentState = InteropValues.ACCENTSTATE.ACCENT_ENABLE_BLURBEHIND;
            }
            else//非以上效果，仅设置透明渐变
            {
                accent.AccentState = InteropValues.ACCENTSTATE.ACCENT_ENABLE_TRANSPARENTGRADIENT;
            }
            // The last argument is false because the newly allocated block holds no earlier
            // structure that would need releasing.
            var accentPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(accentStructSize);
            System.Runtime.InteropServices.Marshal.StructureToPtr(accent, accentPtr, false);
            var data = new InteropValues.WINCOMPATTRDATA();
            data.Attribute = InteropValues.WINDOWCOMPOSITIONATTRIB.WCA_ACCENT_POLICY;
            data.DataSize = accentStructSize;
            data.Data = accentPtr;
            SetWindowCompositionAttribute(WindowHelper.GetHandle(window), ref data);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(accentPtr);
        }
        /// <summary>
        /// 禁用模糊样式
        /// </summary>
        /// <param name="window"></param>
        internal static void DisableBlur(System.Windows.Window window)
        {
            var OSInfo = GetSystemVersionInfo();
            var accent = new InteropValues.ACCENTPOLICY();
            int accentStructSize = System.Runtime.InteropServices.Marshal.SizeOf(accent);
            // Only AccentState is set here. AccentFlags, GradientColor and AnimationId stay zero,
            // unlike in EnableBlur, which sets the flags to 2.
            accent.AccentState = InteropValues.ACCENTSTATE.ACCENT_DISABLED;
            var accentPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(accentStructSize);
            System.Runtime.InteropServices.Marshal.StructureToPtr(accent, accentPtr, false);
            var data = new InteropValues.WINCOMPATTRDATA();
            data.Attribute = InteropValues.WINDOWCOMPOSITIONATTRIB.WCA_ACCENT_POLICY;
            data.DataSize = accentStructSize;
            data.Data = accentPtr;
            SetWindowCompositionAttribute(WindowHelper.GetHandle(window), ref data);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(accentPtr);
        }

        /// <summary>
        /// 获取系统版本  
        /// </summary> 
        /// <returns>系统版本信息</returns>
        public static HandyControl.Data.SystemVersionInfo GetSystemVersionInfo()
        {
            // RtlGetVersion fills this struct. Its major, minor and build numbers are converted
            // into HandyControl's SystemVersionInfo, which EnableBlur compares against the
            // library's predefined Windows 10 thresholds.
            var osVersionInfo = new InteropValues.RTL_OSVERSIONINFOEX();
            osVersionInfo.dwOSVersionInfoSize = (uint)System.Runtime.InteropServices.Marshal.SizeOf(osVersionInfo);
            //执行RtlGetVersion方法给osVersionInfo赋值
            RtlGetVersion(out osVersionInfo);
            return new HandyControl.Data.SystemVersionInfo((int)osVersionInfo.dwMajorVersion, (int)osVersionInfo.dwMinorVersion,
                (int)osVersionInfo.dwBuildNumber);
        }
    }
}
