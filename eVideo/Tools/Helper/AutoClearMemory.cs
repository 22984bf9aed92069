/*
 * Frees memory on demand or on a timer. ClearMemory runs a full collection, waits for finalizers,
 * and collects again to reclaim what those finalizers released. On Windows it then asks the OS to
 * trim the process working set. InitalizeAutoClearMemory starts or stops a 30-second timer under a
 * lock, and each tick compares the working set with the stored threshold.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace eVideo.Tools.Helper
{
    /// <summary>
    /// 内存回收：垃圾回收并收缩进程工作集，可按阈值定时自动执行
    /// </summary>
    public static class AutoClearMemory
    {
        /// <summary>
        /// 自动检查的间隔
        /// </summary>
        private static readonly TimeSpan CheckInterval = TimeSpan.FromSeconds(30);

        /// <summary>
        /// Serializes enable and disable so that two callers cannot create two timers.
        /// </summary>
        private static readonly object _Lock = new object();

        private static System.Threading.Timer _Timer;

        /// <summary>
        /// Timer ticks read this value without the lock, so a new threshold applies from the next
        /// tick.
        /// </summary>
        private static long _ThresholdBytes;

        [DllImport("kernel32.dll")]
        private static extern bool SetProcessWorkingSetSize(IntPtr process, IntPtr minimumWorkingSetSize, IntPtr maximumWorkingSetSize);

        /// <summary>
        /// 立即回收内存
        /// </summary>
        public static void ClearMemory()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            if (OperatingSystem.IsWindows())
            {
                using var process = Process.GetCurrentProcess();
                // Passing -1 for both sizes asks Windows to remove as many pages as possible from
                // the working set. The pages are brought back when touched again.
                SetProcessWorkingSetSize(process.Handle, (IntPtr)(-1), (IntPtr)(-1));
            }
        }

        /// <summary>
        /// 开启或关闭自动回收：开启后定时检查，工作集超过阈值时回收
        /// </summary>
        /// <param name="enable">是否开启</param>
        /// <param name="bytes">工作集阈值（字节）</param>
        public static void InitalizeAutoClearMemory(bool enable, long bytes)
        {
            lock (_Lock)
            {
                _ThresholdBytes = bytes;
                if (enable)
                {
                    // ??= keeps an existing timer, so enabling again only updates the threshold.
                    // The first check runs one interval after start.
                    _Timer ??= new System.Threading.Timer(_ => CheckMemory(), null, CheckInterval, CheckInterval);
                }
                else
                {
                    _Timer?.Dispose();
                    _Timer = null;
                }
            }
        }

        private static void CheckMemory()
        {
            using var process = Process.GetCurrentProcess();
            // Strictly greater: with a 500 MB threshold, 600 MB triggers a clear and exactly 500
            // MB does not.
            if (process.WorkingSet64 > _ThresholdBytes)
            {
                ClearMemory();
            }
        }
    }
}
