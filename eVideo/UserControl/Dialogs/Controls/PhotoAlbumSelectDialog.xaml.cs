/*
 * Code-behind for the album picker: it loads its XAML and binds to a new PhotoAlbumSelectDialogVM.
 */
using System.Windows.Controls;

namespace eVideo.UserControl.Dialogs.Controls
{
    /// <summary>
    /// 选择相册对话框（结果为相册的 Guid）
    /// </summary>
    public partial class PhotoAlbumSelectDialog : Border
    {
        public PhotoAlbumSelectDialog()
        {
            InitializeComponent();
            DataContext = new PhotoAlbumSelectDialogVM();
        }
    }
}
