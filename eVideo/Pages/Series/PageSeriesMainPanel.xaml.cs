/*
 * Code-behind for the paged series tab. First navigation, page changes and sort choices go to the
 * view model exposed as ViewModelLocator.Instance.PageSeriesMainPanel. First navigation also
 * clears the main window background. Sorting writes to the global series order configuration and
 * then jumps to page 1 to reload.
 */
using System;
using System.Windows;
using eVideo.Data;
using eVideo.ViewModel;
using eVideo.MediaCenter;
using System.Windows.Controls;
using EControl.Controls.TabFrame.Interface;

namespace eVideo.Pages
{
    /// <summary>
    /// 媒体主界面
    /// </summary>
    public partial class PageSeriesMainPanel : HandyControl.Controls.SimplePanel, ITabPage
    {
        string ITabPage.Name { get; } = "PageSeriesMainPnael";
        /// <summary>
        /// 标签页首次导航委托
        /// </summary>
        Action<object> ITabPage.NavigateContinueWithInvoke { get; } = (p) =>
        {
            GlobalData.SetMainWindowBackgroud(string.Empty, true, false);
            // Page 1 is loaded only while the collection is empty, so switching back to the tab
            // keeps the current page.
            if(ViewModelLocator.Instance.PageSeriesMainPanel.PageJumpHelper.Collection.Count==0)
            {
                ViewModelLocator.Instance.PageSeriesMainPanel.Jump(1);
            }
        };
        /// <summary>
        /// 构造一个媒体主界面
        /// </summary>
        public PageSeriesMainPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 页码更新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Pagination_PageUpdated(object sender, HandyControl.Data.FunctionEventArgs<int> e)
        {
            // Unlike the photo panel, this has no null check on PageJumpHelper and no scroll to
            // top after a page change.
            ViewModelLocator.Instance.PageSeriesMainPanel.PageJumpHelper.PageUpdatedCmd.Execute(e);
        }

        #region 视图操作
        /// <summary>
        /// 主界面滚动到顶端
        /// </summary>
        private void UIGotoTop_Click(object sender, RoutedEventArgs e)
        {
            SetMainVideoScrollToTop();
        }
        /// <summary>
        /// 主界面滚动到顶端
        /// </summary>
        public void SetMainVideoScrollToTop()
        {
            // If no ScrollViewer is found inside the items control, this does nothing.
            EControl.Tools.Helper.VisualHelper.GetChild<ScrollViewer>(UIVirtualItemsControls)?.ScrollToTop();
        }

        /// <summary>
        /// 选择排序方式
        /// </summary>
        private void UISortBtn_Click(object sender, RoutedEventArgs e)
        {
            UISortPopup.IsOpen = true;
        }

        /// <summary>
        /// 选择排序字段（再次选择同一字段时切换升序/降序）
        /// </summary>
        private void UISelectOrder_Click(object sender, RoutedEventArgs e)
        {
            var config = GlobalData.OrderByConfig.OrderConfigSeries;
            var field = (string)((FrameworkElement)sender).Tag;
            // Example: "A" Desc becomes Asc when "A" is clicked again, and any other field starts
            // at Desc. This reads the old OrderField, so it runs before the assignment below.
            config.OrderByType = config.OrderField == field && config.OrderByType == SqlSugar.OrderByType.Desc ? SqlSugar.OrderByType.Asc : SqlSugar.OrderByType.Desc;
            config.OrderField = field;
            UISortPopup.IsOpen = false;
            // Reloads from page 1 so the new order applies from the first item.
            ViewModelLocator.Instance.PageSeriesMainPanel.Jump(1);
        }
        #endregion
    }
}
