/*
 * Code-behind for the book library tab. It passes navigation, pager and mouse events to the shared
 * book view model from ViewModelLocator and keeps no state of its own. A page change goes through
 * the view model's Jump, and then the list scrolls back to the top. A double click reads a book,
 * and the edit menu opens a modal edit window.
 */
using EControl.Controls.TabFrame.Interface;
using eVideo.Data;
using eVideo.Data.Enum.Base;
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
    /// 图书库主界面：书架、搜索与图书列表
    /// </summary>
    public partial class PageBookMainPanel : HandyControl.Controls.SimplePanel, ITabPage
    {
        string ITabPage.Name => nameof(PageBookMainPanel);

        /// <summary>
        /// 标签页导航后：首次进入时加载书架与图书
        /// </summary>
        Action<object> ITabPage.NavigateContinueWithInvoke => (p) =>
        {
            GlobalData.SetMainWindowBackgroud(string.Empty, true, false);
            // Runs on every navigation into the tab; Initialize decides whether any data is
            // reloaded.
            ViewModelLocator.Instance.PageBookMainPanel.Initialize();
        };

        public PageBookMainPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 页码更新
        /// </summary>
        private void Pagination_PageUpdated(object sender, FunctionEventArgs<int> e)
        {
            // Events are ignored while PageJumpHelper is still null. Example: on page 3, choosing
            // 4 gives e.Info 4, which differs from PageIndexBeFore 3, so page 4 loads.
            var vm = ViewModelLocator.Instance.PageBookMainPanel;
            //跳转后回写页码时也会触发，此时已是当前页
            if (vm.PageJumpHelper == null || e.Info == vm.PageJumpHelper.PageInfo.PageIndexBeFore)
            {
                return;
            }
            vm.Jump(e.Info);
            SetMainScrollToTop();
        }

        /// <summary>
        /// 双击阅读
        /// </summary>
        private void UIBookItem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // ClickCount is 2 only on the second press of a double click, so single clicks do
            // nothing.
            if (e.ClickCount == 2 && sender is FrameworkElement { DataContext: Book book })
            {
                book.PlayCommand.Execute(null);
            }
        }

        /// <summary>
        /// 编辑图书
        /// </summary>
        private void UIEditBookMenu_Click(object sender, RoutedEventArgs e)
        {
            if (sender is not FrameworkElement { DataContext: Book book } || GlobalData.IsLockOnlyPlayAndTips())
            {
                return;
            }
            // The modal dialog gets a copy of the book, not the listed object; ShowDialog blocks
            // until the window closes.
            var window = new Window.BookAddOrEditWindow(EditMode.Edit, book.Clone()) { Owner = Application.Current.MainWindow };
            window.ShowDialog();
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
            // Finds the ScrollViewer inside the items control; if none is found, the call does
            // nothing.
            EControl.Tools.Helper.VisualHelper.GetChild<ScrollViewer>(UIVirtualItemsControls)?.ScrollToTop();
        }
    }
}
