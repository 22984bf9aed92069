/*
 * Dialog for creating or editing a song list. The passed list is prepared according to the mode,
 * then wrapped together with this window in the view model that becomes the DataContext.
 */
using eVideo.Data.Enum.Base;
using eVideo.Data.Model;
using eVideo.Window.ViewModel;
using HandyControl.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace eVideo.Window
{
    public partial class MusicSongListAddOrEditWindow : HandyControl.Controls.Window
    {
        public EditMode EditMode { get; set; }

        public MusicSongListAddOrEditViewModel VM { get; set; }

        public MusicSongListAddOrEditWindow(SongList songList, EditMode editMode)
        {
            InitializeComponent();
            EditMode = editMode;
            switch (editMode)
            {
                case EditMode.Add:
                    UITitle.Text = "添加歌单";
                    UIDeleteBtn.Visibility = Visibility.Collapsed;
                    // Add mode stamps the caller's own object with a ten-character year-month-day
                    // creation date and a GUID in braced, hyphenated form.
                    songList.CreationDate = DateTime.Now.ToString("yyyy-MM-dd");
                    songList.Guid = Guid.NewGuid().ToString("b");
                    break;
                case EditMode.Edit:
                    UITitle.Text = "编辑歌单信息";
                    break;
            }
            DataContext = VM = new MusicSongListAddOrEditViewModel(songList, this);
        }

    }
}
