/*
 * Backs a window that adds, edits or deletes a music album record, with every command working on
 * CurrentAlbum. Each command that finishes sets the window's EditMode before closing it, so
 * whoever opened the window can read that mode to learn the outcome. Save checks the title, copies
 * a chosen poster into the album's own poster path, then inserts or updates the album through
 * MusicDb depending on the mode. The scraper command fills fields from a search result and
 * downloads its poster to a local path, which Save later copies in the same way.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using eVideo.Data;
using eVideo.Data.Enum.Base;
using static eVideo.Server.Db;
using eVideo.Server.Models;
using eVideo.Tools.Extension;
using eVideo.Tools.Helper;
using eVideo.UserControl;
using eVideo.ViewModel;
using HandyControl.Controls;
using ScraperLib.Model.Enums;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using MessageBox = HandyControl.Controls.MessageBox;
using Dialog = eVideo.UserControl.Dialog;

namespace eVideo.Window.ViewModel;

public class MusicAlbumAddOrEditWindowViewModel : ObservableObject
{
    /// <summary>
    /// The owning window; commands read its EditMode and write the outcome there before closing it.
    /// </summary>
    private MusicAlbumAddOrEditWindow View { get; set; }

    public MusicAlbumAddOrEditWindowViewModel(Album album, MusicAlbumAddOrEditWindow view)
    {
        View = view;
        CurrentAlbum = album;
    }

    private Album _CurrentAlbum;

    public Album CurrentAlbum
    {
        get => _CurrentAlbum;
        set
        {
            _CurrentAlbum = value;
            OnPropertyChanged(nameof(CurrentAlbum));
        }
    }
    public ICommand SelectPosterCommand => new Lazy<RelayCommand>(() => new RelayCommand(() =>
    {
        if (ImageHelper.SelectLocalImageFile(out string path, AppPathInfo.MusicCacheFolder))
            CurrentAlbum.Poster = path;
    })).Value;

    public ICommand DeleteCommand => new Lazy<RelayCommand>(() => new RelayCommand(() =>
    {
        // Deletion happens only after the user confirms; any other answer leaves both the album
        // and the window untouched.
        if (MessageBox.Ask("确定删除该专辑？") != MessageBoxResult.OK) return;
        MusicDb.DeleteAlbum(CurrentAlbum);
        View.EditMode = EditMode.Delete;
        View.Close();
    })).Value;

    public ICommand SaveCommand => new Lazy<RelayCommand>(() => new RelayCommand(() =>
    {
        if (string.IsNullOrWhiteSpace(CurrentAlbum.Title))
        {
            MessageBox.Error("专辑名称不能为空！");
            return;
        }

        // The trimmed title is written back before the Add-mode duplicate check, so " Blue "
        // matches an existing "Blue" and is stored without padding.
        CurrentAlbum.Title = CurrentAlbum.Title.Trim();
        if (View.EditMode == EditMode.Add)
        {
            if (MusicDb.GetQueryableAlbum().Any(i => i.Title == CurrentAlbum.Title)
                && MessageBox.Ask("专辑名称已存在，是否继续添加？") != MessageBoxResult.OK)
                return;
        }

        string posterPath = AppPathInfo.GetAlbumPoster(CurrentAlbum);
        // The poster is copied only when it names an existing file other than the album's poster
        // path; blank, missing or already-moved posters are left alone. A copy failure reports and
        // returns before any database write, leaving EditMode unchanged.
        if (!string.IsNullOrWhiteSpace(CurrentAlbum.Poster) && File.Exists(CurrentAlbum.Poster) &&
            CurrentAlbum.Poster != posterPath)
        {
            try
            {
                ImageHelper.SaveToSkia(CurrentAlbum.Poster, posterPath, GlobalData.Config.IsZipCover);
            }
            catch (Exception e)
            {
                MessageBox.Error(e.Message, "保存封面失败");
                return;
            }

            CurrentAlbum.Poster = posterPath;
        }

        if (View.EditMode == EditMode.Add)
        {
            var editableAlbum = MusicDb.GetInsertableAlbum(CurrentAlbum).ExecuteReturnEntity();
            // The entity returned by the insert, not CurrentAlbum itself, is put at the front of
            // the album page's collection.
            ViewModelLocator.Instance.PageMusicAlbumMainPanel.PageJumpHelper.Collection.Insert(0, editableAlbum);
        }
        else if (View.EditMode == EditMode.Edit)
        {
            MusicDb.GetUpdateableAlbum(CurrentAlbum).ExecuteCommand();
        }

        // Reached after an insert, after an update, or with no database write when the mode is
        // neither Add nor Edit.
        View.EditMode = EditMode.Save;
        View.Close();
    })).Value;

    public ICommand CancelCommand => new Lazy<RelayCommand>(() => new RelayCommand(() =>
    {
        View.EditMode = EditMode.Cancel;
        View.Close();
    })).Value;

    public ICommand ScraperCommand => new Lazy<RelayCommand>(() => new RelayCommand(() =>
    {
        ScraperWindow scraperWindow = new(CurrentAlbum.Title!, ScraperMediaType.Album) { Owner = View };
        scraperWindow.ShowDialog();
        if (scraperWindow.Result is ScraperLib.Model.General.Object.Album album)
        {
            CurrentAlbum.Intro = album.Intro;
            CurrentAlbum.Title = album.Title;
            // The existing creation date is kept when the result's Year is empty by IsNothing.
            CurrentAlbum.CreationDate = album.Year.IsNothing() ? CurrentAlbum.CreationDate : album.Year;
            // The album's artists are replaced by the single scraped artist.
            CurrentAlbum.Artists.Clear();
            CurrentAlbum.Artists.Add(album.Artist);

            Dialog.ShowWaitDialog(() =>
            {
                if (ImageHelper.TryDownLoadImage(album.PosterUrl, out string path))
                {
                    // The downloaded path is assigned on the UI dispatcher; because it differs
                    // from the album's poster path, Save copies it there later.
                    Application.Current.Dispatcher.Invoke(() => CurrentAlbum.Poster = path);
                }
            }, View, "正在下载封面！");
        }
    })).Value;
}
