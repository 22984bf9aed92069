/*
 * Holds the single navigation frame for the main window plus one lazily created instance of each
 * page. Callers navigate either by PageCode or with a page instance. A page is registered with the
 * frame the first time it is navigated to, and every frame operation is marshalled to the frame's
 * UI thread. A listener on the frame's Content shows the main window's home button whenever a
 * non-home page is displayed.
 */
using EControl.Controls.TabFrame;
using EControl.Controls.TabFrame.Interface;
using eVideo.Data.Enum.Base;
using eVideo.Pages;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace eVideo.Data
{
    /// <summary>
    /// 全局页面导航：主窗口的页面框架（带后退、前进记录）与各页面的实例
    /// </summary>
    public class GlobalTabPage
    {
        /// <summary>
        /// Created on the first read of Instance.
        /// </summary>
        private static GlobalTabPage _Instance;

        /// <summary>
        /// 唯一实例
        /// </summary>
        public static GlobalTabPage Instance => _Instance ??= new GlobalTabPage();

        /// <summary>
        /// Private, so Instance is the only way to obtain the object.
        /// </summary>
        private GlobalTabPage()
        {
            // The frame must exist before the content-change listener below can be attached to it.
            TabFrameControl = new TabFrameControl();
            //离开主页时显示“主页”按钮（主页自己会隐藏它）
            DependencyPropertyDescriptor.FromProperty(ContentControl.ContentProperty, typeof(TabFrameControl))
                .AddValueChanged(TabFrameControl, (s, e) =>
                {
                    // Does nothing when GetMianWindow returns null.
                    if (TabFrameControl.Content is not Pages.HomePage && GlobalData.GetMianWindow() is { } window)
                    {
                        window.UILibarayHome.Visibility = Visibility.Visible;
                    }
                });
        }

        /// <summary>
        /// 页面框架
        /// </summary>
        public TabFrameControl TabFrameControl { get; }

        #region 页面实例（首次使用时创建）

        /// <summary>
        /// Each field stays null until its property is first read, and the same page instance is
        /// then reused on every navigation.
        /// </summary>
        private HomePage _HomePage;
        private PageVideoMainPanel _VideoMainVideoPanelPage;
        private PageWebVideoMainPanel _WebVideoMainPanelPage;
        private PageSeriesMainPanel _SeriesMainPanelPage;
        private PageSeriesDetailsInfo _SeriesDetailsInfoPage;
        private PagePersonMainPanel _PersonMainPanelPage;
        private PagePersonDetailsInfo _PersonDetailsInfoPage;
        private PageMusicMainPanel _MusicMainPanelPage;
        private PageMusicAlbumMainPanel _MusicAlbumMainPanelPage;
        private PageBookMainPanel _BookMainPanelPage;
        private PagePhotoMainPanel _PagePhotoMainPanel;
        private PagePhotoAlbumMainPanel _PhotoAlbumMainPanelPage;
        private PageMovieDetailsInfo _MovieDetailsInfoPage;
        private PageTvShowDetailsInfo _TvShowDetailsInfo;
        private PageWebVideoDetailsInfo _WebVideoDetailsInfoPage;

        /// <summary>主页</summary>
        public HomePage HomePage => _HomePage ??= new HomePage();
        /// <summary>影视库</summary>
        public PageVideoMainPanel VideoMainVideoPanelPage => _VideoMainVideoPanelPage ??= new PageVideoMainPanel();
        /// <summary>网络视频库</summary>
        public PageWebVideoMainPanel WebVideoMainPanelPage => _WebVideoMainPanelPage ??= new PageWebVideoMainPanel();
        /// <summary>系列库</summary>
        public PageSeriesMainPanel SeriesMainPanelPage => _SeriesMainPanelPage ??= new PageSeriesMainPanel();
        /// <summary>系列详情</summary>
        public PageSeriesDetailsInfo SeriesDetailsInfoPage => _SeriesDetailsInfoPage ??= new PageSeriesDetailsInfo();
        /// <summary>明星库</summary>
        public PagePersonMainPanel PersonMainPanelPage => _PersonMainPanelPage ??= new PagePersonMainPanel();
        /// <summary>明星详情</summary>
        public PagePersonDetailsInfo PersonDetailsInfoPage => _PersonDetailsInfoPage ??= new PagePersonDetailsInfo();
        /// <summary>音乐库</summary>
        public PageMusicMainPanel MusicMainPanelPage => _MusicMainPanelPage ??= new PageMusicMainPanel();
        /// <summary>音乐专辑库</summary>
        public PageMusicAlbumMainPanel MusicAlbumMainPanelPage => _MusicAlbumMainPanelPage ??= new PageMusicAlbumMainPanel();
        /// <summary>图书库</summary>
        public PageBookMainPanel BookMainPanelPage => _BookMainPanelPage ??= new PageBookMainPanel();
        /// <summary>照片库</summary>
        public PagePhotoMainPanel PagePhotoMainPanel => _PagePhotoMainPanel ??= new PagePhotoMainPanel();
        /// <summary>相册库</summary>
        public PagePhotoAlbumMainPanel PhotoAlbumMainPanelPage => _PhotoAlbumMainPanelPage ??= new PagePhotoAlbumMainPanel();
        /// <summary>电影详情</summary>
        public PageMovieDetailsInfo MovieDetailsInfoPage => _MovieDetailsInfoPage ??= new PageMovieDetailsInfo();
        /// <summary>剧集详情</summary>
        public PageTvShowDetailsInfo TvShowDetailsInfo => _TvShowDetailsInfo ??= new PageTvShowDetailsInfo();
        /// <summary>网络视频详情</summary>
        public PageWebVideoDetailsInfo WebVideoDetailsInfoPage => _WebVideoDetailsInfoPage ??= new PageWebVideoDetailsInfo();

        /// <summary>
        /// 音乐详情（不在页面框架中，由主窗口显示或关闭时赋值）
        /// </summary>
        public PageMusicDetailsInfo MusicDetailsInfoPage { get; set; }

        #endregion

        /// <summary>
        /// 导航到页面代码对应的页面
        /// </summary>
        /// <param name="code">页面代码</param>
        /// <param name="param">导航参数（详情页为ID等）</param>
        public void NavigatePage(PageCode code, object param = null)
        {
            OnUI(() =>
            {
                // All twelve PageCode values are listed, so the default arm is reached only by an
                // out-of-range value and falls back to the home page. The movie, TV show and web
                // video detail pages have no code and are reached through the ITabPage overload.
                ITabPage page = code switch
                {
                    PageCode.Home => HomePage,
                    PageCode.VideoLib => VideoMainVideoPanelPage,
                    PageCode.WebVideoLib => WebVideoMainPanelPage,
                    PageCode.SeriesLib => SeriesMainPanelPage,
                    PageCode.SeriesDetails => SeriesDetailsInfoPage,
                    PageCode.PersonLib => PersonMainPanelPage,
                    PageCode.PersonDetails => PersonDetailsInfoPage,
                    PageCode.MusicLib => MusicMainPanelPage,
                    PageCode.MusicAlbumLib => MusicAlbumMainPanelPage,
                    PageCode.BookLib => BookMainPanelPage,
                    PageCode.PhotoLib => PagePhotoMainPanel,
                    PageCode.PhotoAlbumLib => PhotoAlbumMainPanelPage,
                    _ => HomePage
                };
                // Already on the UI thread here, so the nested OnUI in the overload runs the
                // action directly.
                NavigatePage(page, param);
            });
        }

        /// <summary>
        /// 导航到页面（首次导航时注册到页面框架）
        /// </summary>
        /// <param name="page">页面实例</param>
        /// <param name="param">导航参数</param>
        public void NavigatePage(ITabPage page, object param = null)
        {
            OnUI(() =>
            {
                // Compared by reference: the page is added when nothing is registered under its
                // Name or a different instance holds that name.
                if (TabFrameControl.GetPage(page.Name) != page)
                {
                    TabFrameControl.AddPage(page);
                }
                // The frame looks the page up by name, so Name must match what was registered
                // above.
                TabFrameControl.Navigate(page.Name, param);
            });
        }

        /// <summary>
        /// 当前显示的是否为该类型的页面
        /// </summary>
        public bool IsCurrentPage<TPage>() where TPage : ITabPage
        {
            // Uses a type test, so derived page types match, and false is returned when
            // CurrentPage is null.
            return TabFrameControl.CurrentPage is TPage;
        }

        /// <summary>
        /// 后退，且不能再前进回到当前页面（当前页面的内容已失效时使用）
        /// </summary>
        public void GoBackWithNoGoForward()
        {
            OnUI(() =>
            {
                // Going back comes first; clearing afterwards removes the forward entries left
                // behind, so the page just left cannot be reached with Forward.
                TabFrameControl.GoBack();
                TabFrameControl.ClearForwardHistory();
            });
        }

        /// <summary>
        /// 清空后退与前进记录（记录中的内容可能已删除时使用）
        /// </summary>
        public void ClearJournal()
        {
            // Clears the back and forward history together.
            OnUI(TabFrameControl.ClearHistory);
        }

        /// <summary>
        /// 在界面线程上执行（页面代码也会在后台任务中调用导航）
        /// </summary>
        private void OnUI(System.Action action)
        {
            // Invoke is synchronous, so a background caller waits until the action finishes on the
            // UI thread and receives any exception it throws.
            if (TabFrameControl.Dispatcher.CheckAccess()) action();
            else TabFrameControl.Dispatcher.Invoke(action);
        }
    }
}
