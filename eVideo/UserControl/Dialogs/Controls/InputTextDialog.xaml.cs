/*
 * Code-behind for a text input dialog whose view model is supplied by the caller. Cancel closes
 * the view model's Dialog without touching its Result.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace eVideo.UserControl.Dialogs.Controls
{
    public partial class InputTextDialog : Border
    {
        public InputTextDialog(InputTextDialogViewModel VM)
        {
            InitializeComponent();
            DataContext = VM;
        }

        /// <summary>
        /// 取消：不保存，关闭对话框
        /// </summary>
        private void UICancel_Click(object sender, RoutedEventArgs e)
        {
            (DataContext as InputTextDialogViewModel)?.Dialog?.Close();
        }
    }
}
