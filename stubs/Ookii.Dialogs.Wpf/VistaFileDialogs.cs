// 替身（stand-in）：Ookii.Dialogs.Wpf 包（程序集 Ookii.Dialogs.Wpf，命名空间 Ookii.Dialogs.Wpf）的
// VistaOpenFileDialog / VistaSaveFileDialog，交给 Microsoft.Win32.OpenFileDialog / SaveFileDialog。
using System.IO;
using Microsoft.Win32;

namespace Ookii.Dialogs.Wpf
{
    /// <summary>
    /// 文件对话框的共同部分
    /// </summary>
    public abstract class VistaFileDialog
    {
        /// <summary>对话框标题</summary>
        public string Title { get; set; } = "";

        /// <summary>文件类型筛选，格式同 Microsoft.Win32 对话框（“说明|*.ext;*.ext”）</summary>
        public string Filter { get; set; } = "";

        /// <summary>选中的文件；打开前设置为文件夹时，作为初始文件夹</summary>
        public string FileName { get; set; } = "";

        /// <summary>
        /// 显示对话框；确定时返回 true 并更新 FileName
        /// </summary>
        public bool? ShowDialog()
        {
            FileDialog dialog = CreateDialog();
            dialog.Title = Title ?? "";
            dialog.Filter = Filter ?? "";
            if (!string.IsNullOrWhiteSpace(FileName))
            {
                if (Directory.Exists(FileName))
                {
                    dialog.InitialDirectory = FileName;
                }
                else
                {
                    dialog.FileName = Path.GetFileName(FileName);
                    var folder = Path.GetDirectoryName(FileName);
                    if (!string.IsNullOrEmpty(folder) && Directory.Exists(folder))
                        dialog.InitialDirectory = folder;
                }
            }

            var result = dialog.ShowDialog();
            if (result == true)
                FileName = dialog.FileName;
            return result;
        }

        private protected abstract FileDialog CreateDialog();
    }

    /// <summary>
    /// 打开文件对话框
    /// </summary>
    public sealed class VistaOpenFileDialog : VistaFileDialog
    {
        /// <summary>是否允许多选</summary>
        public bool Multiselect { get; set; }

        private protected override FileDialog CreateDialog() => new OpenFileDialog { Multiselect = Multiselect };
    }

    /// <summary>
    /// 保存文件对话框
    /// </summary>
    public sealed class VistaSaveFileDialog : VistaFileDialog
    {
        private protected override FileDialog CreateDialog() => new SaveFileDialog();
    }
}
