/*
 * Declares the shell32 calls that turn a path into an item ID list, open Explorer on its folder
 * with items selected, and free that list. OpenPath hands each given path in turn to ExplorerFile.
 */
using eVideo.Tools.Extension;
using System.Runtime.InteropServices;

namespace eVideo.Tools.Helper
{
    public partial class OpenFileOrFolderPathHelper
    {
        [DllImport("shell32.dll", ExactSpelling = true)]
        static extern void ILFree(nint pidlList);

        [DllImport("shell32.dll", CharSet = CharSet.Unicode, ExactSpelling = true)]
        static extern nint ILCreateFromPathW(string pszPath);

        [DllImport("shell32.dll", ExactSpelling = true)]
        static extern int SHOpenFolderAndSelectItems(
            nint pidlList,
            uint cild,
            nint children,
            uint dwFlags
        );

        public static void OpenPath(params string[] path)
        {
            foreach (var item in path)
            {
                ExplorerFile(item);
            }
        }
    }
}
