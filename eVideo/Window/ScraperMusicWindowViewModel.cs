/*
 * View model for a music scraping window that lists scraper provider names, searches for tracks,
 * downloads a lyric file and an album cover to temporary paths, and on Save hands those paths back
 * through Result before closing the view. Searches and downloads run as work passed to
 * Dialog.ShowWaitDialog, and their results are assigned through the application dispatcher so
 * bound properties change on the UI thread. Save reads Lyric and Poster, which the download
 * commands fill, so a download must come before Save for anything to be returned.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using eVideo.Data;
using eVideo.Data.Model;
using eVideo.MediaCenter;
using eVideo.Tools;
using eVideo.Tools.Extension;
using eVideo.Tools.Helper;
using eVideo.UserControl;
using HandyControl.Controls;
using HandyControl.Data;
using ScraperLib.Model.General.Object;
using MessageBox = HandyControl.Controls.MessageBox;
using Dialog = eVideo.UserControl.Dialog;

namespace eVideo.Window;

public class ScraperMusicWindowViewModel : ObservableRecipient
{
    private ObservableCollection<string> _ScraperServerProviders;

    private ObservableCollection<Music> _SearchResult;

    private string _Poster;

    private ObservableCollection<LyricItem> _MusicLrcItems;
    public ScraperMusicWindow View { get; set; }


    public bool IsSavePoster { get; set; } = true;
    public bool IsSaveLyric { get; set; } = true;

    /// <summary>
    /// Provider names are read once, here, from ScraperMusicHelper's scraper collection.
    /// MusicLrcItems starts as an empty collection rather than null.
    /// </summary>
    public ScraperMusicWindowViewModel(string keyt, ScraperMusicWindow view)
    {
        MusicLrcItems = new ObservableCollection<LyricItem>();
        View = view;
        ScraperServerProviders = new ObservableCollection<string>(ScraperMusicHelper.Instance.ScraperClient
            .ScraperCollection.Select(i => i.ScraperProviderName));
    }

    public ObservableCollection<string> ScraperServerProviders
    {
        get => _ScraperServerProviders;
        set
        {
            _ScraperServerProviders = value;
            OnPropertyChanged("ScraperServerProviders");
        }
    }

    public ObservableCollection<Music> SearchResult
    {
        get => _SearchResult;
        set
        {
            _SearchResult = value;
            OnPropertyChanged("SearchResult");
        }
    }

    /// <summary>
    /// Each read of this property builds a new Lazy and takes its Value at once, so every access
    /// yields a new command instance.
    /// </summary>
    public ICommand SearchCommand =>
        new Lazy<RelayCommand<string>>(() => new RelayCommand<string>(delegate(string param)
        {
            // The old results are cleared and the property is nulled, so the list stays blank
            // while searching. If the search returns null, it stays null.
            SearchResult?.Clear();
            SearchResult = null;
            Dialog.ShowWaitDialog(delegate
            {
                try
                {
                    var res = ScraperMusicHelper.Instance.SearchMusic(param, true);
                    if (res != null)
                    {
                        Application.Current.Dispatcher.Invoke(delegate
                        {
                            SearchResult = new ObservableCollection<Music>(res);
                        });
                    }
                }
                catch (Exception e)
                {
                    // Any exception from the search is shown with all of its messages, and
                    // SearchResult stays null.
                    MessageBox.Info(e.GetAllMessages());
                }
            }, View, "");
        })).Value;

    public ICommand DownloadLyricCommand =>
        new Lazy<RelayCommand<Music>>(() => new RelayCommand<Music>(delegate(Music param)
        {
            if (param == null)
            {
                MessageBox.Error("请选择一个对象进行下载！");
                return;
            }

            // If ConvertLyricToItems later returns null, MusicLrcItems stays null even though
            // Lyric already holds the new file path.
            MusicLrcItems?.Clear();
            MusicLrcItems = null;
            Dialog.ShowWaitDialog(delegate
            {
                var res = ScraperMusicHelper.Instance.SaveLyric(param, AppPathInfo.GetTempCustomExtFilePath("lrc"));
                // Success is decided by whether the returned path exists on disk, not by whether
                // SaveLyric returned a value.
                if (File.Exists(res))
                {
                    Application.Current.Dispatcher.Invoke(delegate
                    {
                        Lyric = res;
                        var items = MusicCenter.ConvertLyricToItems(res);
                        if (items != null)
                        {
                            MusicLrcItems = items;
                        }
                    });
                }
                else
                {
                    MessageBox.Error("歌词已失效，请更换一个下载！");
                }
            }, View, "");
        })).Value;

    public ICommand DownloadPosterCommand =>
        new Lazy<RelayCommand<Music>>(() => new RelayCommand<Music>(delegate(Music param)
        {
            if (param == null)
            {
                MessageBox.Error("请选择一个对象进行下载！");
                return;
            }

            // Blanking Poster first clears the shown cover during the download. If the download
            // fails, Poster stays empty, so Save will not return a stale cover.
            Poster = "";
            Dialog.ShowWaitDialog(delegate
            {
                var res =
                    ScraperMusicHelper.Instance.SaveAlbumCover(param, AppPathInfo.GetTempCustomExtFilePath("png"));
                if (File.Exists(res))
                {
                    Application.Current.Dispatcher.Invoke(delegate { Poster = res; });
                }
                else
                {
                    MessageBox.Error("封面已失效，请更换一个下载！");
                }
            }, View, "");
        })).Value;

    public string Poster
    {
        get => _Poster;
        set
        {
            _Poster = value;
            OnPropertyChanged("Poster");
        }
    }

    public string Lyric { get; set; } = null;

    public Result Result { get; set; }

    public ObservableCollection<LyricItem> MusicLrcItems
    {
        get => _MusicLrcItems;
        set
        {
            _MusicLrcItems = value;
            OnPropertyChanged("MusicLrcItems");
        }
    }

    public ICommand SaveCommand => new RelayCommand(delegate
    {
        if (!IsSavePoster && !IsSaveLyric)
        {
            MessageBox.Error("至少保存一个内容！");
            return;
        }

        // Unchecked items are overwritten with an empty string on the view model itself, so the
        // earlier path is lost even if Save then fails below.
        Lyric = IsSaveLyric ? Lyric : "";
        Poster = IsSavePoster ? Poster : "";
        // For example, with IsSaveLyric true, no lyric downloaded and IsSavePoster false, both
        // values are blank, so this error shows and the window stays open.
        if (string.IsNullOrWhiteSpace(Poster) && string.IsNullOrWhiteSpace(Lyric))
        {
            MessageBox.Error("未下载或保存任何内容，请确认！");
            return;
        }

        // A non-null Result is what tells the caller that the user saved rather than closed.
        this.Result = new Result();
        Result.LyricPath = Lyric;
        Result.PosterPath = Poster;
        View.Close();
    });

    public ICommand CloseCommand => new RelayCommand(delegate
    {
        // A null Result marks the window as cancelled for the caller.
        this.Result = null;
        View.Close();
    });
}

/// <summary>
/// Each path is either a temporary file from a download or an empty string when that item was not
/// chosen for saving.
/// </summary>
public class Result
{
    public string PosterPath { get; set; }

    public string LyricPath { get; set; }
}
