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
            EControl.Tools.Helper.VisualHelper.GetChild<ScrollViewer>(UIVirtualItemsControls)?.ScrollToTop();
        }

        /// <summary>
        /// 选择排序方式
        /// </summary>
        private void UISortBtn_Click(object sender, RoutedEventArgs e)
        {
            UISortPopup.IsOpen = true;
        }
        #endregion
    }
}
