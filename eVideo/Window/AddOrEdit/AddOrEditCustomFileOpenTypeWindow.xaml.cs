/*
 * Dialog for adding or editing a custom file-open type. The constructor builds a view model from
 * the optional item (null when adding) and this window, and binds it as DataContext. Extensions
 * are edited as one text and parsed back on focus loss.
 */
using eVideo.Data.Model;
using HandyControl.Controls;
using System.Windows;
using System.Windows.Controls;

namespace eVideo.Window
{
    /// <summary>
    /// AddOrEditCustomFileOpenTypeWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AddOrEditCustomFileOpenTypeWindow : HandyControl.Controls.Window
    {
        public AddOrEditCustomFileOpenTypeWindowVM VM { get; }

        public AddOrEditCustomFileOpenTypeWindow(CustomFileOpenTypeItem typeItem = null)
        {
            InitializeComponent();
            this.DataContext = VM = new AddOrEditCustomFileOpenTypeWindowVM(typeItem, this);
        }

        /// <summary>
        /// 扩展名输入框：按 / 分隔写回扩展名集合（集合无法由文本绑定直接写回）
        /// </summary>
        private void UIExtendsTxt_LostFocus(object sender, RoutedEventArgs e)
        {
            var text = ((System.Windows.Controls.TextBox)sender).Text ?? "";
            // Empty pieces are dropped and spaces trimmed, e.g. "mp4/ mkv//avi" gives mp4, mkv and
            // avi.
            VM.CurrentObject.Extends = new(text.Split('/', System.StringSplitOptions.RemoveEmptyEntries | System.StringSplitOptions.TrimEntries));
        }
    }
}
