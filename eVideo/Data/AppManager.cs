/*
 * Handles shutdown housekeeping, error logging and memory-based garbage collection as static
 * helpers. SaveByAppExitEvent first closes the music player's media element, then saves music
 * settings and global data, and finally closes and disposes each database handle in turn. Log
 * appends an exception to a time-stamped file in the log folder. GC forces a collection either on
 * demand or once private memory passes a threshold.
 */
using static eVideo.Server.Db;
using System.Diagnostics;
using System.IO;
using System.Windows;

namespace eVideo.Data {
    public class AppManager {
        /// <summary>
        /// 退出
        /// </summary>
        public static void Exit() {
            Application.Current.Shutdown(0);
        }
        public static void SaveByAppExitEvent() {
            //音乐专辑
            try {
                var vmlocal = ViewModel.ViewModelLocator.Instance;
                if (vmlocal == null) return;
                var vm = vmlocal.PageMusicPlayer;
                if (vm == null) return;
                var mediaPlayer = vm.MediaElement;
                if (mediaPlayer == null) return;
                // Blocks until the asynchronous close completes, so the player lets go of its
                // media before settings are saved and databases are closed. Any failure here is
                // swallowed so that the saving steps below still run.
                mediaPlayer.Close().GetAwaiter().GetResult();
            } catch {

            }
            //保存音乐设置
            MediaCenter.MusicCenter.SaveMusicConfig();
            GlobalData.Save();
            MainDb.ORM?.Close();
            MainDb.ORM?.Dispose();

            BaseInfoDb.ORM?.Close();
            BaseInfoDb.ORM?.Dispose();

            //数据库释放
            MovieInfoDb.ORM.Close();//关闭数据库释放
            MovieInfoDb.ORM.Dispose();//关闭数据库释放

            TvShowInfoDb.ORM.Close();//关闭数据库释放
            TvShowInfoDb.ORM.Dispose();//关闭数据库释放

            MusicDb.ORM.Close();
            MusicDb.ORM.Dispose();

            PersonDb.ORM.Close();
            PersonDb.ORM.Dispose();
        }
        /// <summary>
        /// 记录错误日志
        /// </summary>
        /// <param name="e"></param>
        public static void Log(Exception e) {
            // The file name uses the current time down to the second, with no zero padding.
            // Exceptions logged in the same second are appended to one file.
            File.AppendAllText($"{AppPathInfo.AppLogFolder}\\{DateTime.Now:yyyy-M-d-Hms}.log", e.ToString());
        }

        /// <summary>
        /// 垃圾回收
        /// </summary>
        public static void GC(bool RightNowClear = false) {
            //一定超过600M就垃圾回收
            if (RightNowClear || Process.GetCurrentProcess().PrivateMemorySize64 >= 600_000_000) {
                // The threshold is 600,000,000 bytes of private memory, about 572 MiB. Passing
                // true skips the check and collects at once.
                System.GC.Collect();
            }
        }
    }
}
