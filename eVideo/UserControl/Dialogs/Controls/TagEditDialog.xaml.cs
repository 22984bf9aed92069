/*
 * Code-behind for the tag editor: it loads its XAML and binds to the view model the caller passes
 * in.
 */
using System.Windows.Controls;

namespace eVideo.UserControl.Dialogs.Controls
{
    /// <summary>
    /// 标签编辑对话框
    /// </summary>
    public partial class TagEditDialog : Border
    {
        public TagEditDialog(TagEditDialogViewModel VM)
        {
            InitializeComponent();
            DataContext = VM;
        }
    }
}
