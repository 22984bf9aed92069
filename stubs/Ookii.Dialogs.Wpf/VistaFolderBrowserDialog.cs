// 替身（stand-in）：Ookii.Dialogs.Wpf 包（程序集 Ookii.Dialogs.Wpf，命名空间 Ookii.Dialogs.Wpf）的 VistaFolderBrowserDialog，
// 交给 Microsoft.Win32.OpenFolderDialog。
using System.IO;
using Microsoft.Win32;

namespace Ookii.Dialogs.Wpf
{
    /// <summary>
    /// 文件夹选择对话框
    /// </summary>
    public sealed class VistaFolderBrowserDialog
    {
        /// <summary>选中的文件夹；打开前设置时作为初始文件夹</summary>
        public string SelectedPath { get; set; } = "";

        /// <summary>对话框说明（显示为标题）</summary>
        public string Description { get; set; } = "";

        /// <summary>是否允许多选</summary>
        public bool Multiselect { get; set; }

        /// <summary>
        /// 显示对话框；确定时返回 true 并更新 SelectedPath
        /// </summary>
        public bool? ShowDialog()
        {
            var dialog = new OpenFolderDialog
            {
                Title = Description ?? "",
                Multiselect = Multiselect,
            };
            if (!string.IsNullOrWhiteSpace(SelectedPath) && Directory.Exists(SelectedPath))
                dialog.InitialDirectory = SelectedPath;

            var result = dialog.ShowDialog();
            if (result == true)
                SelectedPath = dialog.FolderName;
            return result;
        }
    }
}
