/*
 * Opens the containing Explorer window with the given file or folder selected. It builds a shell
 * item ID list from the full path and frees it afterwards, even if opening fails. When no ID list
 * can be made, it falls back to running explorer.exe /select.
 */
using System.IO;

namespace eVideo.Tools.Helper
{
    public partial class OpenFileOrFolderPathHelper
    {
        /// <summary>
        /// 在资源管理器中打开所在文件夹并选中该文件或文件夹
        /// </summary>
        /// <param name="path">文件或文件夹路径</param>
        public static void ExplorerFile(string path)
        {
            if (string.IsNullOrWhiteSpace(path) || (!File.Exists(path) && !Directory.Exists(path)))
            {
                return;
            }
            nint pidl = ILCreateFromPathW(Path.GetFullPath(path));
            if (pidl == 0)
            {
                ProcessStartHelper.Run("explorer.exe", $"/select,\"{Path.GetFullPath(path)}\"");
                return;
            }
            try
            {
                SHOpenFolderAndSelectItems(pidl, 0, 0, 0);
            }
            finally
            {
                ILFree(pidl);
            }
        }
    }
}
