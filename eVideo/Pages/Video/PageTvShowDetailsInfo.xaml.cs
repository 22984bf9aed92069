/*
 * Shows a TV show's details page. When the page is navigated to with a video id, it clears the
 * previous show's state. Then, inside a wait dialog, it loads the video and its stored show info,
 * and re-reads the show from its folder when the saved folder write times no longer match the
 * disk. The results are pushed to the view model through Application.Current.Dispatcher.Invoke.
 * Season and episode item templates are picked from config at construction and can be swapped
 * later. Wheel scrolling over inner item controls also moves the main scroll viewer, and the
 * season strip can be dragged horizontally using a stored last mouse point.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using EControl.Controls.TabFrame.Interface;
using eVideo.Data;
using eVideo.Data.Enum.Base;
using eVideo.MediaCenter;
using eVideo.Tools.Extension;
using eVideo.Tools.Helper;
using eVideo.UserControl;
using HandyControl.Controls;
using static eVideo.Server.Db;

namespace eVideo.Pages;

/// <summary>
/// 剧集详情页面
/// </summary>
public partial class PageTvShowDetailsInfo : SimplePanel, ITabPage
{
    public string Name => nameof(PageTvShowDetailsInfo);
    /// <summary>
    /// Last mouse position inside the season scroll viewer. It is set on mouse down and refreshed
    /// after every move with the left button held, so each move scrolls by the distance since the
    /// previous event rather than since the press.
    /// </summary>
    private Point SeasonScrollviewerMousePoint;

    public PageTvShowDetailsInfoViewModel ViewModel { get; set; }

    public PageTvShowDetailsInfo()
    {
        InitializeComponent();

        // The same instance becomes the DataContext, so relative binding paths such as
        // PageJumpHelper.Collection in SetEpisodeViewMode resolve against this view model.
        DataContext = ViewModel = new PageTvShowDetailsInfoViewModel(this);

        // Runs after InitializeComponent because both setters use named elements from the XAML.
        SetEpisodeViewMode(GlobalData.Config.TvShowEpisodeViewMode);
        SetSeasonViewMode(GlobalData.Config.TvShowSeasonViewMode);

        UISeasonItemsControl.PreviewMouseWheel += (sender, e) =>
        {
            // Wheel Delta is positive when rolling up, so subtracting it scrolls the outer viewer
            // up; one notch of 120 moves it 120 units.
            UIMainScrollViewer.ScrollToVerticalOffset(UIMainScrollViewer.VerticalOffset - e.Delta);
        };
    }

    /// <summary>
    /// 设置季显示模式
    /// </summary>
    /// <param name="viewMode"></param>
    public void SetSeasonViewMode(TvShowSeasonViewMode viewMode)
    {
        // The template is built in code from the item type alone; Easy picks the compact season
        // item, and any other mode picks the full one.
        UISeasonItemsControl.ItemTemplate = new DataTemplate()
        {
            VisualTree = new FrameworkElementFactory(viewMode == TvShowSeasonViewMode.Easy ? typeof(SeasonEasyViewItem) : typeof(SeasonViewItem))
        };
    }

    /// <summary>
    /// 设置集显示模式
    /// </summary>
    /// <param name="viewMode"></param>
    public void SetEpisodeViewMode(TvShowEpisodeViewMode viewMode)
    {
        // Cleared first so an unmatched mode falls through the default case and leaves the episode
        // area empty instead of showing the old control.
        UIEpisodeControl.Content = null;
        switch (viewMode)
        {
            case TvShowEpisodeViewMode.List:
                UIEpisodeControl.Content = new EpisodeDataGrid();
                break;
            case TvShowEpisodeViewMode.Cover:
            case TvShowEpisodeViewMode.Easy:
            case TvShowEpisodeViewMode.Detail:
                VirtualizingItemsControl virtualizingItemsControl = new VirtualizingItemsControl();
                // The path is relative to the inherited DataContext, so the items are the pager's
                // current page collection rather than the whole season.
                virtualizingItemsControl.SetBinding(VirtualizingItemsControl.ItemsSourceProperty, $"PageJumpHelper.Collection");
                virtualizingItemsControl.PreviewMouseWheel += (sender, e) =>
                {
                    UIMainScrollViewer.ScrollToVerticalOffset(UIMainScrollViewer.VerticalOffset - e.Delta);
                };
                virtualizingItemsControl.ItemTemplate = new DataTemplate()
                {
                    VisualTree = new FrameworkElementFactory(viewMode == TvShowEpisodeViewMode.Easy ? typeof(EpisodeEasyViewItem) : typeof(EpisodeViewItem))
                };
                UIEpisodeControl.Content = virtualizingItemsControl;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 得到了焦点时继续进行的操作
    /// </summary>
    public Action<object> NavigateContinueWithInvoke
    {
        // The getter builds a new async lambda on each access. The parameter is converted to an
        // int, and 0 is treated as an unknown video, which leads back one page.
        get => async (p) =>
        {
            int id = ConvertHelper.ConvertToInt32(p);
            if (id == 0)
            {
                GlobalData.ShowMainWindowGrowlMessage("视频不存在或已删除", MessageboxImageType.Error);
                GlobalTabPage.Instance.GoBackWithNoGoForward();
                return;
            }

            UIMainScrollViewer.ScrollToTop();

            // Returning to the show already loaded keeps all state and only restores the window
            // background.
            if (ViewModel.CurrentVideo?.ID == id)
            {
                // The last argument is true when poster and background point to the same image.
                GlobalData.SetMainWindowBackgroud(ViewModel.CurrentVideo.ImageBackground, false, ViewModel.CurrentVideo?.Image == ViewModel.CurrentVideo?.ImageBackground);
                return;
            }

            // State is reset before loading so the previous show's seasons, episodes and
            // recommendations are not visible while the wait dialog runs.
            ViewModel.CurrentVideo = null;
            ViewModel.CurrentSeason?.Episodes?.Clear();
            ViewModel.CurrentSeason = null;
            ViewModel.CurrentTvShowInfo?.Seasons?.Clear();
            ViewModel.CurrentTvShowInfo = null;
            ViewModel.PageJumpHelper.Collection?.Clear();
            ViewModel.RecommendVideos?.Clear();
            ViewModel.RecommendVideos = null;
            ViewModel.RecommendVideosVisibility = Visibility.Collapsed;
            ViewModel.PrimaryDirectorVisibility = Visibility.Collapsed;
            ViewModel.SeasonVisibility = Visibility.Collapsed;
            ViewModel.EpisodeVisibility = Visibility.Collapsed;

            await UserControl.Dialog.ShowWaitDialogAsync(async () =>
            {
                var video = MainDb.GetVideo(id);

                if (video == null)
                {
                    GlobalData.ShowMainWindowGrowlMessage("视频不存在或已删除", MessageboxImageType.Error);
                    GlobalTabPage.Instance.GoBackWithNoGoForward();
                    return;
                }

                Application.Current.Dispatcher.Invoke(() =>
                {
                    // The Small setting gives a portrait 220x315 poster border; every other
                    // setting gives landscape 315x220.
                    if (GlobalData.Config.VideoViewItemWidth == VideoViewItemWidth.Small)
                    {
                        UI_Poster_Border.Width = 220;
                        UI_Poster_Border.Height = 315;
                    }
                    else
                    {
                        UI_Poster_Border.Width = 315;
                        UI_Poster_Border.Height = 220;
                    }
                });

                video.FetchVideoImage(VideoGetImagePathMode.Poster | VideoGetImagePathMode.Background | VideoGetImagePathMode.Logo);
                GlobalData.SetMainWindowBackgroud(video.ImageBackground, false, video?.Image == video?.ImageBackground);
                var tvshowinfo = TvShowInfoDb.GetTvShowInfo(id);

                //tvshowinfo目录和季目录一起核查是否有更改，有更改则重新获取
                if (tvshowinfo != null && GlobalData.Config.IsAutoReGetTvShow)
                {
                    if (Directory.Exists(tvshowinfo.FolderPath))
                    {
                        string time = tvshowinfo.FolderLastWriteTime;
                        // The stored time is compared as a string in the sortable "s" format, so
                        // only changes at one-second precision or coarser count as a difference.
                        if (time != new DirectoryInfo(tvshowinfo.FolderPath).LastWriteTime.ToString("s"))
                        {
                            tvshowinfo = null;
                        }
                    }
                    // If the show folder already differed, tvshowinfo is null and this check is
                    // skipped. Otherwise a single changed season folder discards the whole cached
                    // info.
                    if (tvshowinfo?.Seasons?.Any() == true)
                    {
                        foreach (var season in tvshowinfo?.Seasons)
                        {
                            if (Directory.Exists(season.FolderPath))
                            {
                                string time = season.FolderLastWriteTime;
                                if (time != new DirectoryInfo(season.FolderPath).LastWriteTime.ToString("s"))
                                {
                                    tvshowinfo = null;
                                    break;
                                }
                            }
                        }
                    }
                }

                if (tvshowinfo == null)
                {
                    try
                    {
                        // On an exception the message is shown as a growl, and tvshowinfo keeps
                        // whatever value it had.
                        tvshowinfo = VideoCenter.GetTvShowInfo(video.Path, false, true);
                        if (tvshowinfo != null)
                        {
                            TvShowInfoDb.SaveTvShowInfo(tvshowinfo, video);
                        }
                    }
                    catch (Exception ex)
                    {
                        GlobalData.ShowMainWindowGrowlMessage(ex.Message, MessageboxImageType.Error);
                    }
                }

                tvshowinfo.FetchTvShowPoster();

                if (tvshowinfo?.Seasons?.Any() == true)
                {
                    foreach (var item in tvshowinfo.Seasons)
                    {
                        // Seasons with no poster of their own fall back to the show's video
                        // poster.
                        if (item.Poster.IsNothing())
                        {
                            item.Poster = video.Image;
                        }
                    }
                }

                Application.Current.Dispatcher.Invoke(() =>
                {
                    ViewModel.CurrentVideo = video;
                    ViewModel.CurrentTvShowInfo = tvshowinfo;
                    ViewModel.SetVideoPosterByTvShowFirstEpisode();
                    ViewModel.GetPersons();
                    ViewModel.GetRecommends();
                    ViewModel.CurrentSeason = ViewModel.CurrentTvShowInfo?.Seasons?.FirstOrDefault();
                });

                // CurrentSeason is read on the dispatcher into a local, so the awaited page jump
                // below runs outside any Invoke call.
                bool CurrentSeasonIsNull = false;
                Application.Current.Dispatcher.Invoke(() =>
                {
                    CurrentSeasonIsNull = ViewModel.CurrentSeason == null;
                });

                if (!CurrentSeasonIsNull)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        ViewModel.CurrentSeason.IsChecked = true;
                    });
                    // Loads page 1 of the selected first season's episodes into
                    // PageJumpHelper.Collection.
                    await ViewModel.PageJumpHelper.JumpAsync(1);
                }

                Application.Current.Dispatcher.Invoke(() =>
                {
                    ViewModel.RecommendVideosVisibility = ViewModel.RecommendVideos?.Any() == true ? Visibility.Visible : Visibility.Collapsed;
                    // The season strip appears only with two or more seasons, so a single-season
                    // show hides it.
                    ViewModel.SeasonVisibility = (ViewModel.CurrentTvShowInfo?.Seasons?.Count() ?? 0) > 1 ? Visibility.Visible : Visibility.Collapsed;
                    ViewModel.EpisodeVisibility = ViewModel.CurrentSeason?.Episodes?.Any() == true ? Visibility.Visible : Visibility.Collapsed;
                });

            }, Application.Current.MainWindow);
        };
    }

    private void UIPagination_PageUpdated(object sender, HandyControl.Data.FunctionEventArgs<int> e)
    {
        ViewModel.PageJumpHelper.PageUpdatedCmd.Execute(e);
        // After a page change, the main viewer's offset is capped at 400 in Easy season mode and
        // at 600 otherwise. For example, an offset of 900 in Easy mode becomes 400, and an offset
        // of 300 is left unchanged.
        int height = GlobalData.Config.TvShowSeasonViewMode == TvShowSeasonViewMode.Easy ? 400 : 600;

        if (UIMainScrollViewer.VerticalOffset > height)
        {
            UIMainScrollViewer.ScrollToVerticalOffset(height);
        }
    }

    protected override void OnInitialized(EventArgs e)
    {
        base.OnInitialized(e);
        // Handlers are attached after base initialization, once the named season scroll viewer
        // exists.
        UISeasonScrollViewer.PreviewMouseDown += UIMovieThumbsScrollViewer_PreviewMouseDown;
        UISeasonScrollViewer.PreviewMouseMove += UIMovieThumbsScrollViewer_PreviewMouseMove;
    }

    private void UIMovieThumbsScrollViewer_PreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
        SeasonScrollviewerMousePoint = e.GetPosition(UISeasonScrollViewer);
    }

    private void UIMovieThumbsScrollViewer_PreviewMouseMove(object sender, MouseEventArgs e)
    {
        if (e.LeftButton == MouseButtonState.Pressed)
        {
            Point p = e.GetPosition(UISeasonScrollViewer);
            double offset = UISeasonScrollViewer.HorizontalOffset;
            // Movement is inverted and multiplied by 10: dragging 5 units right lowers the
            // horizontal offset by 50, so the content follows the pointer faster than it moves.
            UISeasonScrollViewer.ScrollToHorizontalOffset(offset - ((p.X - SeasonScrollviewerMousePoint.X) * 10));
            SeasonScrollviewerMousePoint = e.GetPosition(UISeasonScrollViewer);
        }
    }
}
