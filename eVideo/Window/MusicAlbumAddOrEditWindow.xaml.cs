/*
 * Shows a dialog for adding or editing a music album. The constructor records the mode. In Add
 * mode it replaces the album argument with a new album carrying a creation date and id, hides the
 * delete button and sets the heading. The view model is built last, so it gets the album chosen by
 * the switch.
 */
using eVideo.Data;
using eVideo.Data.Enum.Base;
using eVideo.Server.Models;
using eVideo.Window.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;

namespace eVideo.Window
{
    public partial class MusicAlbumAddOrEditWindow : HandyControl.Controls.Window
    {
        public EditMode EditMode { get; set; }
        public MusicAlbumAddOrEditWindowViewModel VM { get; set; }
        public MusicAlbumAddOrEditWindow(EditMode editMode, Album? album = null)
        {
            InitializeComponent();
            GlobalData.RegisterWindowSizeConfig(this);
            this.EditMode = editMode;
            switch (editMode)
            {
                case EditMode.Add:
                    UITitle.Text = "添加专辑";
                    UIDeleteBtn.Visibility = Visibility.Collapsed;
                    album = new Album();
                    // Stored as text with a four-digit year and a zero-padded month and day.
                    album.CreationDate = DateTime.Now.ToString("yyyy-MM-dd");
                    // The "N" format gives 32 hex digits with no hyphens.
                    album.Guid = Guid.NewGuid().ToString("N");
                    break;
                case EditMode.Edit:
                    UITitle.Text = "编辑专辑信息";
                    break;
                default:
                    break;
            }
            
            // Outside Add mode, the argument passes through unchanged and may be null, since the
            // parameter defaults to null.
            DataContext = VM = new(album, this);
        }
    }
}
