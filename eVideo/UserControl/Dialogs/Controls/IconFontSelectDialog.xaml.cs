/*
 * Code-behind for the icon picker dialog: it loads its XAML and sets a new VM as DataContext. Its
 * cancel handler only closes the Dialog held by that context, and does nothing if either is
 * missing.
 */
using System.Windows;
using System.Windows.Controls;

namespace eVideo.UserControl.Dialogs.Controls
{
    /// <summary>
    /// 选择频道图标对话框：点击图标即选定（结果为图标字符）
    /// </summary>
    public partial class IconFontSelectDialog : Border
    {
        public IconFontSelectDialog()
        {
            InitializeComponent();
            DataContext = new VM();
        }

        /// <summary>
        /// 取消：不选择图标，关闭对话框
        /// </summary>
        private void UICancelBtn_Click(object sender, RoutedEventArgs e)
        {
            (DataContext as VM)?.Dialog?.Close();
        }
    }
}
