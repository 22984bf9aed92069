/*
 * Web video management window with the same flow as the library manager: the view model is created
 * on first render, sorted by ID, bound and sent to page 1. Paging ignores the echo event for the
 * current page. A double-click on a row passes the whole selection to EditCommand.
 */
using eVideo.Data;
using eVideo.Pages.ViewModel;
using eVideo.Server.Models;
using HandyControl.Data;
using System;
using System.Windows;
using System.Windows.Input;

namespace eVideo.Window
{
    /// <summary>
    /// 网络视频管理窗口
    /// </summary>
    public partial class WebVideoManageWindow : HandyControl.Controls.Window
    {
        /// <summary>
        /// ViewModel
        /// </summary>
        WebVideoManageViewModel VM;

        public WebVideoManageWindow()
        {
            InitializeComponent();
            GlobalData.RegisterWindowSizeConfig(this);
        }

        protected override void OnContentRendered(EventArgs e)
        {
            base.OnContentRendered(e);
            // VM is created after rendering, so UIPageNavi_PageUpdated returns early while it is
            // still null.
            VM = new(this);
            //排序命令按 ID 升序/降序
            VM.QueryHelper.IsOrder = true;
            DataContext = VM;
            VM.Jump(1);
        }

        /// <summary>
        /// 翻页导航
        /// </summary>
        private void UIPageNavi_PageUpdated(object sender, FunctionEventArgs<int> e)
        {
            //跳转后回写页码时也会触发，此时已是当前页
            if (VM == null || e.Info == VM.PageJumpHelper.PageInfo.PageIndexBeFore)
            {
                return;
            }
            VM.Jump(e.Info);
            // This scrolls back to the first row so a new page starts at the top; it is skipped
            // when the page is empty.
            if (UIDataGrid.Items.Count > 0)
            {
                UIDataGrid.ScrollIntoView(UIDataGrid.Items[0]);
            }
        }

        /// <summary>
        /// 双击编辑
        /// </summary>
        private void UIDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (UIDataGrid.SelectedItem is WebVideo && e.OriginalSource is FrameworkElement { DataContext: WebVideo })
            {
                // SelectedItems is passed rather than the clicked row, so with several rows
                // selected a double-click edits all of them.
                VM.EditCommand.Execute(UIDataGrid.SelectedItems);
            }
        }

        private void UIOpenWhereScreenPanelBtn_Click(object sender, RoutedEventArgs e)
        {
            // The private-only option is hidden while the private lock is on. It is checked again
            // each time the panel opens, so a lock change takes effect on the next open.
            UIOnlyPrivateChk.Visibility = GlobalData.IsPrivateLock ? Visibility.Collapsed : Visibility.Visible;
            UIWhereScreenPanelPopup.IsOpen = true;
        }

        private void UISortBtn_Click(object sender, RoutedEventArgs e)
        {
            UISortPopup.IsOpen = true;
        }
    }
}
