/*
 * Backs a window that adds, edits or deletes a song list in the same way as the album editor, but
 * with no database call: each command sets the window's EditMode and closes the window. Save only
 * checks the title and moves the poster into the list's own poster path. The result is left on
 * CurrentSongList and in the window's EditMode.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using eVideo.Data;
using eVideo.Data.Enum.Base;
using eVideo.Data.Model;
using eVideo.ViewModel;
using HandyControl.Controls;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using eVideo.Tools.Helper;
using MessageBox = HandyControl.Controls.MessageBox;

namespace eVideo.Window.ViewModel;

public class MusicSongListAddOrEditViewModel : ObservableObject
{
    private MusicSongListAddOrEditWindow View { get; set; }

    public MusicSongListAddOrEditViewModel(SongList songList, MusicSongListAddOrEditWindow view)
    {
        View = view;
        CurrentSongList = songList;
    }

    private SongList _CurrentSongList;

    public SongList CurrentSongList
    {
        get => _CurrentSongList;
        set
        {
            _CurrentSongList = value;
            OnPropertyChanged(nameof(CurrentSongList));
        }
    }


    public ICommand SelectPosterCommand => new Lazy<RelayCommand>(() => new RelayCommand(() =>
    {
        if (ImageHelper.SelectLocalImageFile(out string path, AppPathInfo.MusicCacheFolder))
            CurrentSongList.Poster = path;
    })).Value;

    public ICommand DeleteCommand => new Lazy<RelayCommand>(() => new RelayCommand(() =>
    {
        // There is no confirmation or data change here; only the Delete mode is recorded.
        View.EditMode = EditMode.Delete;
        View.Close();
    })).Value;

    public ICommand SaveCommand => new Lazy<RelayCommand>(() => new RelayCommand(() =>
    {
        if (string.IsNullOrWhiteSpace(CurrentSongList.Title))
        {
            MessageBox.Error("歌单名称不能为空！");
            return;
        }

        CurrentSongList.Title = CurrentSongList.Title.Trim();
        // The title is compared after trimming, so padding cannot get round the reserved-name
        // check.
        if (CurrentSongList.Title == "我的最爱")
        {
            MessageBox.Error("歌单名称为系统预留！");
            return;
        }

        // Duplicates are checked only in Add mode, against the song lists loaded in the music main
        // panel, and the user may still choose to continue.
        if (View.EditMode == EditMode.Add &&
            ViewModelLocator.Instance.PageMusicMainPanel.SongListCollection.Any(i => i.Title == CurrentSongList.Title)
            && MessageBox.Ask("歌单名称已存在，是否继续添加？") != MessageBoxResult.OK)
            return;

        // The target path comes from the list's Guid. A blank, missing or already-moved poster is
        // not copied, and a copy failure returns before the Save mode is set.
        string posterPath = AppPathInfo.GetMusicSongListPosterPath(CurrentSongList.Guid);
        if (!string.IsNullOrWhiteSpace(CurrentSongList.Poster) && File.Exists(CurrentSongList.Poster) &&
            CurrentSongList.Poster != posterPath)
        {
            try
            {
                ImageHelper.SaveToSkia(CurrentSongList.Poster, posterPath, GlobalData.Config.IsZipCover);
            }
            catch (Exception e)
            {
                MessageBox.Error(e.Message, "保存封面失败");
                return;
            }

            CurrentSongList.Poster = posterPath;
        }

        View.EditMode = EditMode.Save;
        View.Close();
    })).Value;

    public ICommand CancelCommand => new Lazy<RelayCommand>(() => new RelayCommand(() =>
    {
        View.EditMode = EditMode.Cancel;
        View.Close();
    })).Value;
}
