/*
 * Code-behind for a translation dialog that builds its own view model from the text to translate.
 * Cancel closes the dialog, and Result keeps the original text.
 */
using System.Windows;
using System.Windows.Controls;

namespace eVideo.UserControl.Dialogs.Controls
{
    public partial class TranslateDialog : Border
    {
        public TranslateDialog(string originalStrValue)
        {
            // DataContext is assigned before InitializeComponent, so the XAML bindings find the
            // view model as they load.
            DataContext = new TranslateDialogViewModel(originalStrValue);
            InitializeComponent();
        }

        /// <summary>
        /// 取消：不保存，关闭对话框
        /// </summary>
        private void UICancel_Click(object sender, RoutedEventArgs e)
        {
            (DataContext as TranslateDialogViewModel)?.Dialog?.Close();
        }
    }
}
