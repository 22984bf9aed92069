/*
 * Code-behind for the directory picker: it loads its XAML and binds to a view model built for the
 * given media type.
 */
using eVideo.Data.Enum.Base;
using System.Windows.Controls;

namespace eVideo.UserControl.Dialogs.Controls
{
    /// <summary>
    /// 选择媒体库目录对话框
    /// </summary>
    public partial class FolderManagerItemSelectDialog : Border
    {
        public FolderManagerItemSelectDialog(MediaType mediaType)
        {
            InitializeComponent();
            DataContext = new FolderManagerItemSelectDialogViewModel(mediaType);
        }
    }
}
