/*
 * Dialog for adding or editing a photo album, wrapping the album and this window in the view model
 * that becomes the DataContext.
 */
using eVideo.Data.Enum.Base;
using eVideo.Server.Models;
using eVideo.Window.ViewModel;
using HandyControl.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace eVideo.Window
{
    public partial class PhotoAlbumAddOrEditWindow : HandyControl.Controls.Window
    {
        public EditMode EditMode { get; set; }

        public PhotoAlbumAddOrEditWindowViewModel VM { get; set; }

        /// <summary>
        /// In add mode any album argument is discarded and a new one is created. In edit mode the
        /// argument is passed through, so omitting it hands null to the view model.
        /// </summary>
        public PhotoAlbumAddOrEditWindow(EditMode editMode, PhotoAlbum album = null)
        {
            InitializeComponent();
            EditMode = editMode;
            switch (editMode)
            {
                case EditMode.Add:
                    UITitle.Text = "添加相册";
                    UIDeleteBtn.Visibility = Visibility.Collapsed;
                    album = new PhotoAlbum();
                    album.CreationDate = DateTime.Now.ToString("yyyy-MM-dd");
                    // Format N gives 32 hex digits without hyphens or braces, unlike the braced
                    // form used for song lists.
                    album.Guid = Guid.NewGuid().ToString("N");
                    break;
                case EditMode.Edit:
                    UITitle.Text = "编辑专辑信息";
                    break;
            }
            DataContext = VM = new PhotoAlbumAddOrEditWindowViewModel(album, this);
        }

    }
}
