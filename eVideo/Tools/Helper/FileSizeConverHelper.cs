/*
 * Reports file and folder sizes from FileInfo lengths, as a gigabyte string, as a number in a
 * chosen binary unit, or as an auto-scaled readable string. Missing paths and I/O errors give "0"
 * or 0 rather than exceptions.
 */
using eVideo.MediaCenter;

namespace eVideo.Tools.Helper
{
    public class FileSizeConverHelper
    {
        /// <summary>
        /// 获取一个文件夹的大小
        /// </summary>
        /// <param name="FilePath">文件路径</param>
        /// <returns></returns>
        internal static string GetVideoFileOrFolderSizeGB(string FilePath)
        {
            try
            {
                double size;
                if (File.Exists(FilePath))
                {
                    var file = new FileInfo(FilePath);
                    // Divides by 1024 three times and formats with two decimals, e.g. 1610612736
                    // bytes gives "1.50".
                    size = file.Length / 1024.0 / 1024.0 / 1024.0;
                    return size.ToString("n2");
                }
                else if (Directory.Exists(FilePath))
                {
                    long dirSize = 0;

                    // For a folder, only the files returned by VideoCenter.GetVideoFileList across
                    // all subfolders are summed.
                    foreach (var item in VideoCenter.GetVideoFileList(FilePath, SearchOption.AllDirectories))
                    {
                        dirSize += new FileInfo(item).Length;
                    }
                    size = dirSize / 1024.0 / 1024.0 / 1024.0;
                    return size.ToString("n2");
                }

            }
            catch (Exception)
            {
            }
            return "0";
        }
        internal static double GetFileSize(string FilePath, SizeType sizeType)
        {
            try
            {
                if (File.Exists(FilePath))
                {
                    var file = new FileInfo(FilePath);
                    // The enum ordinal is the power of 1024, from B = 0 to PB = 5. So MB divides
                    // by 1048576, and B returns the raw byte count.
                    var power = (int)sizeType;
                    return power > 0 ? file.Length / Math.Pow(1024, power) : file.Length;
                }
            }
            catch (Exception)
            {
            }
            return 0;
        }

        /// <summary>
        /// 自动转换文件大小显示
        /// </summary>
        /// <param name="size"></param>
        /// <returns></returns>
        internal static string HumanReadableFilesize(double size)
        {
            string[] units = { "B", "KB", "MB", "GB", "TB", "PB" };
            double mod = 1024.0;
            int i = 0;
            // Divides by 1024 until the value drops below 1024, counting the steps to pick the
            // unit: 1536 becomes 1.5 after one step and is shown as "1.50KB".
            while (size >= mod)
            {
                size /= mod;
                i++;
            }
            return Math.Round(size, 2).ToString("n2") + units[i];
        }

        internal static string HumanReadableFilesize(string filePath)
        {
            try
            {
                if (File.Exists(filePath))
                {
                    var file = new FileInfo(filePath);
                    return HumanReadableFilesize(file.Length);
                }
            }
            catch (Exception)
            {
            }
            return "0";
        }

        internal enum SizeType
        {
            B,
            KB,
            MB,
            GB,
            TB,
            PB,
        }
    }
}
