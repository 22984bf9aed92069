/*
 * Code-behind for the music album library tab. It passes pager and click events to the album view
 * model from ViewModelLocator. The first page loads only when the tab is entered with no albums
 * held. Clicking an album hands it to the music library's view model, which lists the album's
 * songs.
 */
using EControl.Controls.TabFrame.Interface;
using eVideo.Data;
using eVideo.Server.Models;
using eVideo.ViewModel;
using HandyControl.Data;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace eVideo.Pages
{
    /// <summary>
    /// 音乐专辑库主界面
    /// </summary>
    public partial class PageMusicAlbumMainPanel : HandyControl.Controls.SimplePanel, ITabPage
    {
        string ITabPage.Name => nameof(PageMusicAlbumMainPanel);

        /// <summary>
        /// 标签页导航后：首次进入时加载第一页
        /// </summary>
        Action<object> ITabPage.NavigateContinueWithInvoke => (p) =>
        {
            GlobalData.SetMainWindowBackgroud(string.Empty, true, false);
            // When the tab is revisited with albums already loaded, the current page stays instead
            // of going back to page 1.
            if (ViewModelLocator.Instance.PageMusicAlbumMainPanel.PageJumpHelper.Collection.Count == 0)
            {
                ViewModelLocator.Instance.PageMusicAlbumMainPanel.Jump(1);
            }
        };

        public PageMusicAlbumMainPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 页码更新
        /// </summary>
        private void Pagination_PageUpdated(object sender, FunctionEventArgs<int> e)
        {
            // A new page number loads through Jump and then the list scrolls to the top; the
            // write-back case below returns early.
            var vm = ViewModelLocator.Instance.PageMusicAlbumMainPanel;
            //跳转后回写页码时也会触发，此时已是当前页
            if (e.Info == vm.PageJumpHelper.PageInfo.PageIndexBeFore)
            {
                return;
            }
            vm.Jump(e.Info);
            SetMainScrollToTop();
        }

        /// <summary>
        /// 打开专辑的歌曲列表
        /// </summary>
        private void UIAlbumItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (sender is FrameworkElement { DataContext: Album album })
            {
                // Handled on button release, so a single click opens the album.
                ViewModelLocator.Instance.PageMusicMainPanel.SetAlbumCommand.Execute(album);
            }
        }

        private void UIGotoTop_Click(object sender, RoutedEventArgs e)
        {
            SetMainScrollToTop();
        }

        /// <summary>
        /// 列表滚动到顶端
        /// </summary>
        public void SetMainScrollToTop()
        {
            EControl.Tools.Helper.VisualHelper.GetChild<ScrollViewer>(UIVirtualItemsControls)?.ScrollToTop();
        }
    }
}
