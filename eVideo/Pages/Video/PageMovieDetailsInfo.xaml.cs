/*
 * Code-behind for a movie details tab page that reloads its content whenever it is navigated to
 * with a video id. A new id clears and hides every view model section, then loads the video, its
 * images and its movie info inside a wait dialog, sending UI changes through the application
 * dispatcher. Movie info is read from the local store first; otherwise it is read from the video's
 * path through the media center and saved. Dragging with the left button scrolls the thumbnail
 * strip sideways.
 */
using System;
using System.Windows;
using System.Windows.Input;
using EControl.Controls.TabFrame.Interface;
using eVideo.Data;
using eVideo.Data.Enum.Base;
using static eVideo.Server.Db;
using eVideo.Tools.Extension;
using eVideo.Tools.Helper;

namespace eVideo.Pages
{
    /// <summary>
    ///     PageMovieDetailsInfo.xaml 的交互逻辑
    /// </summary>
    public partial class PageMovieDetailsInfo : ITabPage
    {
        #region 变量
        /// <summary>
        /// Last pointer position inside the thumbnail scroller. It is set on mouse down and
        /// refreshed after each drag step, so each move scrolls by the distance since the previous
        /// event.
        /// </summary>
        Point MovieThubmMousePoint;

        #endregion

        #region 构造函数

        public PageMovieDetailsInfo()
        {
            InitializeComponent();
            // The view model receives the page itself and also serves as the binding context.
            DataContext = ViewModel = new(this);
        }

        #endregion

        #region 属性

        public string Name => "PageMovieDetailsInfo";

        public PageMovieDetailsInfoViewModel ViewModel { get; set; }
        /// <summary>
        /// The navigation parameter is converted to an int with a default of 0, so a missing or
        /// unconvertible id shows an error and goes back without keeping a forward entry.
        /// </summary>
        public Action<object> NavigateContinueWithInvoke => new((p) =>
        {
            var id = ConvertHelper.ConvertToInt32(p, 0);
            if (id == 0)
            {
                GlobalData.ShowMainWindowGrowlMessage("视频不存在或已删除", MessageboxImageType.Error);
                GlobalTabPage.Instance.GoBackWithNoGoForward();
                return;
            }
            // When the same video is already shown, only the window background is restored and
            // nothing is reloaded. The last argument is true when the poster and background images
            // are the same.
            if (ViewModel.CurrentVideo?.ID == id)
            {
                GlobalData.SetMainWindowBackgroud(ViewModel.CurrentVideo.ImageBackground, false, ViewModel.CurrentVideo?.Image == ViewModel.CurrentVideo?.ImageBackground);
                return;
            }

            // Old data is cleared and the sections are hidden before loading, so the previous
            // video's details never show under the new one.
            UIMainScrollViewer.ScrollToTop();
            ViewModel.CurrentVideo = null;
            ViewModel.PrimaryDirector = null;
            ViewModel.CurrentMovieInfo = null;
            ViewModel.MovieThumbs?.Clear();
            ViewModel.MovieEasyIntro = "";
            ViewModel.Actors?.Clear();
            ViewModel.RecommendVideos?.Clear();
            ViewModel.RecommendVideosVisibility = Visibility.Hidden;
            ViewModel.ActorsVisibility = Visibility.Hidden;
            ViewModel.PrimaryDirectorVisibility = Visibility.Hidden;
            ViewModel.MovieThumbsVisibility = Visibility.Hidden;

            //根据电影ID获取电影信息
            UserControl.Dialog.ShowWaitDialog(() =>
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
                    // A configured width of 0 selects a portrait poster box of 220x315. Any other
                    // value selects a landscape box of 315x220.
                    if (GlobalData.Config.VideoViewItemWidth == 0)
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
                video.FetchVideoImage(VideoGetImagePathMode.Poster | VideoGetImagePathMode.Background | VideoGetImagePathMode.Logo);//提取图片
                GlobalData.SetMainWindowBackgroud(video.ImageBackground, false, video?.Image == video?.ImageBackground);

                var movieinfo = MovieInfoDb.GetMovieInfo(id);
                if (movieinfo == null)
                {
                    // Any failure while reading or saving is swallowed, which leaves movieinfo
                    // null and the page showing only the video itself.
                    try
                    {
                        movieinfo = MediaCenter.VideoCenter.GetMovieInfo(video.Path!, true);
                        if (movieinfo != null)
                            MovieInfoDb.SaveMovieInfo(movieinfo, video);
                    }
                    catch { }

                }
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // Both values are assigned before the command and loaders run, so those calls
                    // work on the new video.
                    ViewModel.CurrentVideo = video;
                    ViewModel.CurrentMovieInfo = movieinfo;
                    ViewModel.BuliderMovieInfoCommand.Execute(null);
                    ViewModel.GetMovieThumbs();
                    ViewModel.GetPersons();
                    ViewModel.GetRecommends();

                });
            }, Application.Current.MainWindow, "");
        });

        #endregion

        #region 事件

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // Preview events are used so the scroller sees presses and moves before its child
            // elements can handle them.
            UIMovieThumbsScrollViewer.PreviewMouseDown += UIMovieThumbsScrollViewer_PreviewMouseDown;
            UIMovieThumbsScrollViewer.PreviewMouseMove += UIMovieThumbsScrollViewer_PreviewMouseMove;
        }

        private void UIMovieThumbsScrollViewer_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            MovieThubmMousePoint = e.GetPosition(UIMovieThumbsScrollViewer);
        }

        private void UIMovieThumbsScrollViewer_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                var point = e.GetPosition(UIMovieThumbsScrollViewer);
                var pos = UIMovieThumbsScrollViewer.HorizontalOffset;
                // The drag is amplified tenfold. For example, moving the pointer 3 px right lowers
                // the offset by 30, which pulls earlier thumbnails into view.
                UIMovieThumbsScrollViewer.ScrollToHorizontalOffset(pos - (point.X - MovieThubmMousePoint.X) * 10);
                MovieThubmMousePoint = e.GetPosition(UIMovieThumbsScrollViewer);
            }
        }
        #endregion
    }
}
