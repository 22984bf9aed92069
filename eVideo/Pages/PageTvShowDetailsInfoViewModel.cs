/*
 * Backs a TV show details page by holding the current video, its show info, the selected season
 * and a paged view of that season's episodes, and it raises a change notification on each property
 * set so the bound view refreshes. Two commands do the heavier work: one re-reads the show info
 * from the video's path, and the other generates episode thumbnails under a cancellable dialog.
 * Choosing a season through SetSeasonCommand always returns paging to page 1. The pagination
 * helper reads its episodes from CurrentSeason each time it is queried, so a season must be set
 * before Jump shows anything.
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
using eVideo.Data.Enum.Base;
using eVideo.MediaCenter;
using static eVideo.Server.Db;
using eVideo.Server.Models;
using eVideo.Server.Models.Json;
using eVideo.Tools.Extension;
using eVideo.Tools.Helper;
using eVideo.UserControl;
using eVideo.ViewModel;
using HandyControl.Controls;
using Dialog = eVideo.UserControl.Dialog;
using MessageBox = HandyControl.Controls.MessageBox;

namespace eVideo.Pages;

public class PageTvShowDetailsInfoViewModel : ObservableRecipient
{
    public PageTvShowDetailsInfo PageView { get; set; }

    public PageTvShowDetailsInfoViewModel(PageTvShowDetailsInfo page)
    {
        this.PageView = page;
        // The helper is built here so Jump can use it. Its delegates read CurrentSeason only when
        // called, so creating it before any season is chosen is fine.
        InitializePageJumpHelper();
    }

    private Video _CurrentVideo;

    public Video CurrentVideo
    {
        get => _CurrentVideo;
        set
        {
            _CurrentVideo = value;
            this.OnPropertyChanged("CurrentVideo");
        }
    }

    private TvShowInfo _CurrentTvShowInfo;

    public TvShowInfo CurrentTvShowInfo
    {
        get => _CurrentTvShowInfo;
        set
        {
            _CurrentTvShowInfo = value;
            this.OnPropertyChanged("CurrentTvShowInfo");
        }
    }


    private Season _CurrentSeason;

    public Season CurrentSeason
    {
        get => _CurrentSeason;
        set
        {
            _CurrentSeason = value;
            this.OnPropertyChanged("CurrentSeason");
        }
    }


    private Person _PrimaryDirector;

    public Person PrimaryDirector
    {
        get => _PrimaryDirector;
        set
        {
            _PrimaryDirector = value;
            this.OnPropertyChanged("PrimaryDirector");
        }
    }

    public void GetPersons()
    {
        // Dispatcher.Invoke runs the lookup synchronously on the UI thread, so this can be called
        // from a worker thread. The director area is collapsed when no person is found for the
        // first director name.
        Application.Current.Dispatcher.Invoke(() =>
        {
            PrimaryDirector =
                PersonDb.GetPersonByName(CurrentVideo.Directors.FirstOrDefault(), true, "导演");
            PrimaryDirectorVisibility = PrimaryDirector == null ? Visibility.Collapsed : Visibility.Visible;
        });
    }

    private ObservableCollection<Video> _RecommendVideos;

    public ObservableCollection<Video> RecommendVideos
    {
        get => _RecommendVideos;
        set
        {
            _RecommendVideos = value;
            this.OnPropertyChanged("RecommendVideos");
        }
    }

    public void GetRecommends()
    {
        // Returns early and leaves RecommendVideos untouched when the config turns recommendations
        // off.
        if (!GlobalData.Config.IsShowVideoDetailsPageRecommend)
        {
            return;
        }

        Application.Current.Dispatcher.Invoke(() =>
        {
            RecommendVideos?.Clear();
            RecommendVideos = null;
            RecommendVideos = new ObservableCollection<Video>();
            // The final collection comes from MainDb, based on the current video with a count
            // argument of 10.
            RecommendVideos = MainDb.GetReCommendVideos(CurrentVideo, 10);
        });
    }

    private Visibility _RecommendVisibility;

    public Visibility RecommendVideosVisibility
    {
        get => _RecommendVisibility;
        set
        {
            _RecommendVisibility = value;
            this.OnPropertyChanged("RecommendVideosVisibility");
        }
    }

    private Visibility _PrimaryDirectorVisibility;

    public Visibility PrimaryDirectorVisibility
    {
        get => _PrimaryDirectorVisibility;
        set
        {
            _PrimaryDirectorVisibility = value;
            this.OnPropertyChanged("PrimaryDirectorVisibility");
        }
    }

    private Visibility _SeasonVisibility;

    public Visibility SeasonVisibility
    {
        get => _SeasonVisibility;
        set
        {
            _SeasonVisibility = value;
            this.OnPropertyChanged("SeasonVisibility");
        }
    }

    private Visibility _EpisodeVisibility;

    public Visibility EpisodeVisibility
    {
        get => _EpisodeVisibility;
        set
        {
            _EpisodeVisibility = value;
            this.OnPropertyChanged("EpisodeVisibility");
        }
    }

    /// <summary>
    /// 重新获取剧集
    /// </summary>
    public ICommand ReGetTvShowInfoCommand => new Lazy<RelayCommand>(() => new RelayCommand(async () =>
    {
        // The fetch runs inside a wait dialog. If no info is found for CurrentVideo.Path, an error
        // growl is shown and CurrentTvShowInfo keeps its old value.
        await Dialog.ShowWaitDialogAsync(() =>
            {
                TvShowInfo tvShowInfo =
                    VideoCenter.GetTvShowInfo(CurrentVideo.Path);
                if (tvShowInfo == null)
                {
                    GlobalData.ShowMainWindowGrowlMessage("获取剧集失败，请检查目录及内容是否正确！",
                        MessageboxImageType.Error);
                    return;
                }

                // The info is stored against the current video, and the show poster is fetched
                // afterwards.
                TvShowInfoDb.SaveTvShowInfo(tvShowInfo, CurrentVideo);
                tvShowInfo.FetchTvShowPoster();

                if (tvShowInfo?.Seasons is { Count: > 0 })
                {
                    // Any season without a poster falls back to the TV show video's own image, so
                    // every season has something to show.
                    foreach (var tvshowSeason in tvShowInfo.Seasons)
                    {
                        //如果获取到的剧季没有海报，则将电视剧视频目录的图片指定给剧季
                        if (tvshowSeason.Poster.IsNothing())
                        {
                            tvshowSeason.Poster = CurrentVideo.Image;
                        }
                    }
                }

                // The property change and the command must run on the UI thread. Passing null to
                // SetSeasonCommand selects the first season and shows page 1 of its episodes.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    CurrentTvShowInfo = tvShowInfo;
                    GlobalData.ShowMainWindowGrowlMessage("已重新获取剧集信息",
                        MessageboxImageType.Success);
                    SetSeasonCommand.Execute(null);
                });
            }, Application.Current.MainWindow
            , "正在获取剧集列表！");
    })).Value;

    /// <summary>
    /// 重新生成剧集缩略图
    /// </summary>
    public ICommand ReGetTvShowThumbnalCommand => new Lazy<RelayCommand>(() =>
        new RelayCommand(() =>
        {
            // Stops here when the play-only lock check returns true.
            if (GlobalData.IsLockOnlyPlayAndTips()) return;
            if (CurrentTvShowInfo?.Seasons?.Count == 0)
            {
                return;
            }

            // Yes keeps episodes that already have covers, No regenerates all of them, and Cancel
            // aborts before any work starts.
            var msgResult =
                MessageBox.Show("是否跳过已存在封面的集？选择否则全部重新生成。", "生成剧集缩略图",
                    MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
            if (msgResult == MessageBoxResult.Cancel)
            {
                return;
            }

            bool ignoreExistsImage = msgResult is MessageBoxResult.Yes;

            // The dialog supplies the cancellation token passed to thumbnail generation. Any
            // exception in this block is shown in an error box.
            Dialog.ShowCancelDialog((CancelToken) =>
            {
                try
                {
                    VideoCenter.GetTvShowThumbnail(CurrentTvShowInfo,
                        ignoreExistsImage, CancelToken);
                    // The show info is saved after generation so the new episode posters are
                    // stored, and then the video poster fallback runs.
                    TvShowInfoDb.SaveTvShowInfo(CurrentTvShowInfo, CurrentVideo);
                    GlobalData.ShowMainWindowGrowlMessage("已生成剧集缩略图",
                        MessageboxImageType.Success);
                    SetVideoPosterByTvShowFirstEpisode();
                }
                catch (Exception e)
                {
                    MessageBox.Error(e.ToString());
                }
            }, Application.Current.MainWindow, "正在生成缩略图");
        })).Value;

    /// <summary>
    /// 根据电视剧剧集的第一集设置视频海报
    /// </summary>
    public void SetVideoPosterByTvShowFirstEpisode()
    {
        // Acts only when the video's image file is missing on disk. It then uses the first episode
        // of the first season, or an empty string if any link in that chain is null.
        if (!File.Exists(CurrentVideo.Image))
        {
            CurrentVideo.Image =
                CurrentTvShowInfo?.Seasons?.FirstOrDefault()?.Episodes?.FirstOrDefault()?.Poster ?? "";
            if (!String.IsNullOrWhiteSpace(CurrentVideo.Image))
            {
                try
                {
                    var coverPath = AppPathInfo.GetVideoItemImagePathByID(
                        VideoGetImagePathMode.Poster, CurrentVideo.ID);
                    // Copies the image to the ID-based poster path unless it is already that path.
                    // The config's IsZipCover flag is passed through with it.
                    if (coverPath != CurrentVideo.Image)
                    {
                        ImageHelper.SaveToSkia(CurrentVideo.Image, coverPath,
                            GlobalData.Config.IsZipCover);
                    }

                    //修改前界面的视频对象
                    var videocurrentpanelvideo =
                        ViewModelLocator.Instance.PageVideoMainPanelViewModel.PageJumpHelper.Collection
                            ?.FirstOrDefault(i => i.ID == CurrentVideo.ID);

                    // Finds the same video in the main panel's paged collection by ID and resets
                    // its poster path, so that list can show the new cover.
                    videocurrentpanelvideo?.SetVideoPosterDefaultPath();
                }
                catch (Exception e)
                {
                }
            }
        }
    }

    /// <summary>
    /// 设置剧季
    /// </summary>
    public ICommand SetSeasonCommand => new Lazy<RelayCommand<Season>>(() =>
        new RelayCommand<Season>((season) =>
        {
            // A null parameter picks the first season, or null when the show has no seasons. An
            // explicit season is also marked as checked.
            if (season == null)
            {
                CurrentSeason = CurrentTvShowInfo?.Seasons?.FirstOrDefault() ?? null;
            }
            else
            {
                CurrentSeason = season;
                CurrentSeason.IsChecked = true;
            }

            // If the season's poster exists on disk, it becomes the video's image.
            if (File.Exists(CurrentSeason?.Poster))
            {
                CurrentVideo.Image = CurrentSeason.Poster;
            }

            // Always restarts at page 1 so the episode pages match the newly chosen season.
            Jump(1);
        })).Value;

    #region 分页跳转帮助类

    /// <summary>
    /// Pages through the episodes of CurrentSeason, with the page size taken from config.
    /// </summary>
    public PaginationPageJumpHelper.CollectionSourceJumpHelper<Episode> PageJumpHelper { get; set; }

    /// <summary>
    /// 跳转到指定页
    /// </summary>
    /// <param name="index"></param>
    public void Jump(int index)
    {
        // Returns without paging when no season is selected or the season has zero episodes.
        if (CurrentSeason is null || CurrentSeason?.Episodes?.Count == 0) return;
        PageJumpHelper.JumpShowWaitDialogAsync(index);
    }

    private void InitializePageJumpHelper()
    {
        // The first delegate supplies the current season's episodes, or an empty collection when
        // there is none. The second supplies the per-page count from
        // VideoCollecitonOnceLoadNumber.
        PageJumpHelper = new PaginationPageJumpHelper.CollectionSourceJumpHelper<Episode>(
            () => { return CurrentSeason?.Episodes ?? new ObservableCollection<Episode>(); },
            () => { return GlobalData.Config.VideoCollecitonOnceLoadNumber; },
            Application.Current.MainWindow);
    }

    #endregion
}
