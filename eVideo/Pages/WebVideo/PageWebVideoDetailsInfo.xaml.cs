/*
 * Shows one web video and a paged, searchable list of its episodes inside a tab frame. Navigation
 * passes the video ID to NavigateContinueWithInvoke, which reuses the current state for the same
 * ID or otherwise reloads the video from the database. The view model pages over the in-memory
 * Episodes list through a collection-source helper. GetEpisode re-reads searchKey on each page
 * load, so search and reset only change that key and jump to page 1.
 */
using eVideo.Data;
using eVideo.Data.Enum.Base;
using static eVideo.Server.Db;
using eVideo.Server.Models;
using eVideo.Server.Models.Json;
using eVideo.Tools.Helper;
using HandyControl.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace eVideo.Pages
{
    /// <summary>
    /// PageWebVideoDetailsInfo.xaml 的交互逻辑
    /// </summary>
    public partial class PageWebVideoDetailsInfo : HandyControl.Controls.SimplePanel, EControl.Controls.TabFrame.Interface.ITabPage
    {
        public string Name => "PageWebVideoDetailsInfo";

        public PageWebVideoDetailsInfoViewModel ViewModel { get; set; }

        public PageWebVideoDetailsInfo()
        {
            InitializeComponent();
            DataContext = ViewModel = new(this);
        }

        public Action<object> NavigateContinueWithInvoke => o =>
        {
            // A missing, non-numeric or zero parameter is an error here rather than a silent
            // no-op.
            if (!int.TryParse(o?.ToString() ?? "0", out int id) || id == 0)
            { throw new Exception("此页面不支持无参数传递"); }
            // Returning to the same video only restores the window background, keeping the current
            // page and search.
            if (ViewModel.CurrentVideo?.ID == id)
            {
                GlobalData.SetMainWindowBackgroud(ViewModel.CurrentVideo.Image, false, false);
                return;
            }
            // The old video and episode list are cleared before the lookup, so a failed lookup
            // leaves no stale data behind.
            ViewModel.CurrentVideo = null;
            ViewModel.PageJumpHelper.Collection.Clear();
            var video = WebVideoDb.GetQueryable().First(i => i.ID == id)
            ?? null;
            if (video is null)
            {
                GlobalData.ShowMainWindowGrowlMessage("视频不存在或已删除", MessageboxImageType.Error);
                // 如果视频不存在，就返回UI上一个页面
                GlobalTabPage.Instance.TabFrameControl.GoBack();
                GlobalTabPage.Instance.ClearJournal();
                return;
            }
            Application.Current.Dispatcher.Invoke(() =>
            {
                // Setting CurrentVideo also resets searchKey, so page 1 shows all of the new
                // video's episodes.
                ViewModel.CurrentVideo = video;
                GlobalData.SetMainWindowBackgroud(video.Image, false, true);
                ViewModel.Jump(1);
            });
        };

        private void UIPlayBtn_Click(object sender, RoutedEventArgs e)
        {
            // The selected episode row, possibly null, is what gets played.
            ViewModel.CurrentVideo.PlayCommand.Execute(UIWebEpisodeListDataGrid.SelectedItem);
        }

        private void Pagination_PageUpdated(object? sender, FunctionEventArgs<int> e)
        {
            ViewModel.PageJumpHelper.PageUpdatedCmd.Execute(e);
            // After the helper loads the new page, the grid scrolls back to its first row.
            if (UIWebEpisodeListDataGrid.Items.Count > 0)
            {
                UIWebEpisodeListDataGrid.ScrollIntoView(UIWebEpisodeListDataGrid.Items[0]);
            }
        }
    }

    public class PageWebVideoDetailsInfoViewModel : CommunityToolkit.Mvvm.ComponentModel.ObservableRecipient
    {
        public PageWebVideoDetailsInfo PageView { get; set; }

        private WebVideo _CurrentVideo;

        public WebVideo CurrentVideo
        {
            get { return _CurrentVideo; }
            // Any video change drops the episode filter, including setting it to null during
            // navigation.
            set { _CurrentVideo = value; searchKey = ""; OnPropertyChanged(nameof(CurrentVideo)); }
        }

        public PageWebVideoDetailsInfoViewModel(PageWebVideoDetailsInfo page)
        {
            PageView = page;
            InitializePageJumpHelper();
        }

        private string searchKey = "";

        /// <summary>
        /// 搜索剧集命令
        /// </summary>
        public ICommand SearchEpisodeCommand => new Lazy<CommunityToolkit.Mvvm.Input.RelayCommand<string>>(() => new(param =>
        {
            // The search is skipped when the term is blank or the video has no episodes.
            if (string.IsNullOrWhiteSpace(param) ||
            CurrentVideo.Episodes?.Any() != true)
            {
                return;
            }
            // A term with no matches still becomes the filter after the message, so the list pages
            // to an empty result until reset.
            if (!CurrentVideo.Episodes.Any(i => i.Title.Contains(param) || i.Url.Contains(param)))
            {
                GlobalData.ShowMainWindowGrowlMessage("未找到相关信息", MessageboxImageType.Info);
            }
            searchKey = param;
            Jump(1);
        })).Value;

        /// <summary>
        /// 搜索内容重置命令
        /// </summary>
        public ICommand ReSetEpisodeCommand => new Lazy<CommunityToolkit.Mvvm.Input.RelayCommand>(() => new(() =>
        {
            searchKey = "";
            Jump(1);
        })).Value;

        public PaginationPageJumpHelper.CollectionSourceJumpHelper<WebEpisode> PageJumpHelper { get; set; }

        public void InitializePageJumpHelper()
        {
            // The source lambda calls GetEpisode on each page load, and the page size is read from
            // the video config at the same time.
            PageJumpHelper = new(
                () =>
                {
                    return GetEpisode();
                },
                () => GlobalData.Config.VideoOnceLoadNumber,
                Application.Current.MainWindow);
        }

        /// <summary>
        /// 跳转并加载
        /// </summary>
        /// <param name="index">页码索引</param>
        public void Jump(int index)
        {
            PageJumpHelper.JumpShowWaitDialogAsync(index);
        }


        public IEnumerable<WebEpisode> GetEpisode()
        {
            // The filter is a case-sensitive substring match on Title or Url; with key "EP01",
            // only episodes containing "EP01" in either field remain.
            if (!string.IsNullOrEmpty(searchKey))
            {
                return (CurrentVideo.Episodes.
                    Where(i => i.Title.Contains(searchKey) || i.Url.Contains(searchKey)));
            }
            return CurrentVideo.Episodes;
        }
    }
}
