/*
 * Wraps the Ookii Vista-style folder, open-file and save-file dialogs as modal single-selection
 * calls. Each reports the chosen path through an out parameter and returns true only when the user
 * confirms.
 */
using eVideo.Tools.Extension;
using Ookii.Dialogs.Wpf;

namespace eVideo.Tools.Helper
{
    public class DialogHelper
    {
        /// <summary>
        /// 文件夹选择对话框
        /// </summary>
        /// <param name="path"></param>
        /// <param name="title"></param>
        /// <returns></returns>
        public static bool ShowFolderDialog(out string path, string title = "选择文件夹", string init = "")
        {
            VistaFolderBrowserDialog vistaFolderBrowserDialog = new VistaFolderBrowserDialog();
            if (!string.IsNullOrWhiteSpace(init))
            {
                vistaFolderBrowserDialog.SelectedPath = init;
            }
            vistaFolderBrowserDialog.Description = title;
            vistaFolderBrowserDialog.Multiselect = false;
            var result = vistaFolderBrowserDialog.ShowDialog();
            // SelectedPath is copied out even when the dialog is cancelled, so it may hold the
            // initial path; callers must check the return value.
            path = vistaFolderBrowserDialog.SelectedPath;
            return result == true;
        }
        /// <summary>
        /// 文件选择对话框
        /// </summary>
        /// <param name="path"></param>
        /// <param name="title"></param>
        /// <returns></returns>
        public static bool ShowOpenFileDialog(out string path, string[] exts, string title = "选择文件", string init = "")
        {
            // The filter accepts extensions with or without a leading dot: ["jpg", ".png"] first
            // builds "*.jpg;*..png", and replacing ".." gives "文件|*.jpg;*.png".
            VistaOpenFileDialog vistaOpenFileDialog = new VistaOpenFileDialog
            {
                Multiselect = false,
                Title = title,
                Filter = $"文件|*.{string.Join(";*.", exts)}".Replace("..", ".")
            };
            // The initial location is used only when it names an existing folder; a file path or a
            // missing folder leaves the dialog's own default.
            if (!string.IsNullOrWhiteSpace(init) && Directory.Exists(init))
            {
                vistaOpenFileDialog.FileName = init;
            }
            var result = vistaOpenFileDialog.ShowDialog();
            path = vistaOpenFileDialog.FileName;
            return result == true;
        }
        /// <summary>
        /// 文件保存对话框
        /// </summary>
        /// <param name="path"></param>
        /// <param name="title"></param>
        /// <returns></returns>
        public static bool ShowSaveFileDialog(out string path, string[] exts, string title = "保存文件", string init = "")
        {
            //实例化SaveFileDialog类
            VistaSaveFileDialog vistaSaveFileDialog = new VistaSaveFileDialog
            {
                Title = title,
                Filter = $"文件|*.{string.Join(";*.", exts)}".Replace("..", ".")
            };

            // Same filter and initial-folder rules as ShowOpenFileDialog.
            if (!string.IsNullOrWhiteSpace(init) && Directory.Exists(init))
            {
                vistaSaveFileDialog.FileName = init;
            }
            var result = vistaSaveFileDialog.ShowDialog();
            path = vistaSaveFileDialog.FileName;
            return result == true;
        }
    }
}
